using UnityEngine;

public class star : MonoBehaviour {

	ParticleSystem ps;

	// Use this for initialization
	void Start () {
		ps = (ParticleSystem)GetComponent("ParticleSystem");
	}
	
	// Update is called once per frame
	void Update () {

		//パーティクル表示中の処理
		if (this.gameObject.layer != Glb.Wk.game_system.end_cam_layer) {
			this.gameObject.layer = Glb.Wk.game_system.end_cam_layer;
		}

		//パーティクル終了時の処理
		if ( ps != null && !(ps.IsAlive())){
			Object.Destroy(this.gameObject);        
		}
	}
}
