/*
 * Scales the playback speed of the root and every child particle system by game_system.ply_speed.
 * Once the root system is no longer alive, it destroys the object, decrements req_efe_idx2 and
 * sets the resource unload flag.
 */
using UnityEngine;

public class star4 : MonoBehaviour {

	ParticleSystem ps;

	// Use this for initialization
	void Start () {
		ps = (ParticleSystem)GetComponent("ParticleSystem");


		Transform[] tr = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in tr) {
			ParticleSystem ps = (ParticleSystem)child.gameObject.GetComponent ("ParticleSystem");
			if (ps != null) {
				ps.playbackSpeed *= Glb.Wk.game_system.ply_speed;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if ( ps != null && !(ps.IsAlive())){
			Glb.Wk.game_system.req_efe_idx2--;
			Object.Destroy(this.gameObject);	
			GSYS.res_unload_req_flg = 1;
		}
	}
}
