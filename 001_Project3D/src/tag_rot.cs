/*
 * Rotates game_system.now_tag_obj through the TRotData steps in r_dat on a clock scaled by
 * ply_speed, each starting after its wait plus req_efe_delay. A step with a nonzero axis turns the
 * object by angle about that axis: about its own axis when only y is set, and otherwise around a
 * child found by matching its name to "body". The first such step saves the rotation and position
 * to return to. A zero-axis step turns the object back toward that saved rotation.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class TRotData {
	public float x;
	public float y;
	public float z;
	public float angle;
	public float time;
	public float wait;
}

[System.Serializable]
public class tag_rot : MonoBehaviour {
	public	TRotData[] r_dat;
	private GameObject kp_act_obj;
	private Quaternion kp_qua;
	private Quaternion now_qua;
	private Vector3 kp_pos;
	private Vector3 now_pos;
	private Vector3 body_pos;
	private float act_time;
	private int tbl_len;
	private bool[] fset_flg;
	private bool[] end_flg;
	private byte[] plus_cnt;
	private Transform[] trans;
	private StringBuilder sb = new StringBuilder();
	private bool body_pos_get_flg;

	void Awake () {
		kp_act_obj = Glb.Wk.game_system.now_tag_obj;

		tbl_len = r_dat.Length;
		for( int i = 0;i < tbl_len;i++ ){
			r_dat [i].wait += Glb.Wk.game_system.req_efe_delay;
		}
		sb.Length = 0;
		sb.Append("body");
	}
	// Use this for initialization
	void Start () {
		act_time = 0;
		body_pos_get_flg = false;

		trans = kp_act_obj.GetComponentsInChildren<Transform>();
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
		plus_cnt = new byte[tbl_len];
	}
	
	// Update is called once per frame
	void Update () {
		for( int i = 0;i < tbl_len;i++ ){
			if (r_dat [i].wait <= act_time) {
				if( end_flg[i] == false ){
					// An axis of (0,0,0) means the object turns back to the saved rotation kp_qua.
					// A time of zero or less counts frames, as an axis step does.
					if( r_dat[i].x == 0 && r_dat[i].y == 0 && r_dat[i].z == 0 ){
						if( fset_flg[i] == false ){
							if( r_dat[i].wait == 0 ){
								now_qua = kp_qua;
							}else{
								now_qua = kp_act_obj.transform.rotation;
							}
							// If no axis step has run yet, the current rotation is saved, so this
							// step has nothing to undo.
							if( body_pos_get_flg == false ){
								kp_qua = kp_act_obj.transform.rotation;
								now_qua = kp_qua;
							}
							fset_flg[i] = true;
						}
						float rate;
						if( r_dat[i].time > 0 ){
							rate = (act_time - r_dat [i].wait) / r_dat[i].time;
						}else{
							plus_cnt[i]++;
							// With time -4, frames 1 to 4 give rates 0.25, 0.5, 0.75 and 1.
							rate = ( -r_dat[i].time <= plus_cnt[i] ) ? 1 : plus_cnt[i] / -r_dat[i].time;
						}
						if( rate >= 1 ){
							rate = 1;
							kp_act_obj.transform.rotation = kp_qua;
							end_flg[i] = true;
						}else{
							kp_act_obj.transform.rotation = Quaternion.Lerp(now_qua , kp_qua , rate );
						}
					}else{
						// If no child matches, body_pos keeps its earlier value, (0,0,0) at first.
						trans = kp_act_obj.GetComponentsInChildren<Transform>();
						for( int j = 0;j < trans.Length;j++ ){
							StringBuilder  cmp_name = new StringBuilder();
							cmp_name.Append(trans[j].gameObject.name);
							if(sb.Equals(cmp_name)){
								body_pos = trans[j].position;
								break;
							}
						}

						if( body_pos_get_flg == false ){
							body_pos_get_flg = true;
							kp_qua = kp_act_obj.transform.rotation;
							kp_pos = kp_act_obj.transform.position;
						}
						float ang = r_dat[i].angle;
						// With time > 0 the object is reset to the saved pose each frame and
						// turned by angle × rate, so the turn is absolute.
						if( r_dat[i].time > 0 ){
							float rate = (act_time - r_dat [i].wait) / r_dat[i].time;
							if( rate >= 1 ){
								rate = 1;
								kp_act_obj.transform.rotation = kp_qua;
								end_flg[i] = true;
							}else{
								ang = r_dat[i].angle * rate;
							}
							kp_act_obj.transform.rotation = kp_qua;
							// Rotate about the object's own axis does not move it, but
							// RotateAround does, so the position is reset only for RotateAround.
							if( !( r_dat[i].x == 0 && r_dat[i].y != 0 && r_dat[i].z == 0 ) ){
								kp_act_obj.transform.position = kp_pos;
							}
						}
						if( r_dat[i].x == 0 && r_dat[i].y != 0 && r_dat[i].z == 0){
							kp_act_obj.transform.Rotate(new Vector3( r_dat[i].x , r_dat[i].y , r_dat[i].z ) , ang );
						}else{
							kp_act_obj.transform.RotateAround ( body_pos,new Vector3( r_dat[i].x , r_dat[i].y , r_dat[i].z ) , ang );
						}

						if( r_dat[i].time > 0 ){
							if( r_dat [i].wait + r_dat[i].time < act_time ){
								end_flg[i] = true;
							}
						}else{
							// With time <= 0 the full angle is added on every frame, so time -3
							// turns the object by three times angle; time 0 turns it once.
							plus_cnt[i]++;
							if( -r_dat[i].time <= plus_cnt[i] ){
								end_flg[i] = true;
							}
						}
					}
				}
			}
		}
		act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
	}
}
