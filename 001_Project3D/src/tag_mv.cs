/*
 * Moves game_system.now_tag_obj through the TMoveData steps in mv_dat on a clock scaled by
 * ply_speed. Each step starts once its wait, plus req_efe_delay added in Awake, has passed. It
 * then lerps from the object's position at that moment to (x,y,z) over time seconds.
 */
using UnityEngine;

// このクラスはAwakeのインスペクター反映後のうち、AwakeでScene上のオブジェクトを操作して終わる

// Scene上のオブジェクトがインスペクターに反映されることはない

// インスペクターでScene上のオブジェクトを指定 → Start()かUpdate()で処理（または発生したインスタンスから設定する）

[System.Serializable]
public class TMoveData {
	public int mode;
	public float x;
	public float y;
	public float z;
	public float wait;
	public float time;
}

[System.Serializable]
public class tag_mov : MonoBehaviour {
	public	TMoveData[] mv_dat;
	private GameObject kp_act_obj;
	private Vector3 kp_pos;
	private Vector3 now_pos;
	private Vector3[] st_pos;
	private float act_time;
	private int tbl_len;
	private bool[] fset_flg;
	private bool[] end_flg;

	void Awake(){
		kp_act_obj = Glb.Wk.game_system.now_tag_obj;
		kp_pos = Glb.Wk.game_system.now_tag_pos;

		tbl_len = mv_dat.Length;
		for( int i = 0;i < tbl_len;i++ ){
			mv_dat [i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}
	// Use this for initialization
	void Start () {
		act_time = 0;

		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
		st_pos = new Vector3[tbl_len];
	}

	// Update is called once per frame
	void Update () {
		float w;
		float rate = 1.0f;
		for( int i = 0;i < tbl_len;i++ ){
			if (mv_dat [i].wait <= act_time) {
				if( fset_flg[i] == false ){
					// Only a step whose total wait is zero starts from the saved now_tag_pos
					// instead of the current position.
					if( mv_dat[i].wait == 0 ){
						now_pos = kp_pos;
					}else{
						now_pos = kp_act_obj.transform.position;
					}
					st_pos[i] = now_pos;
					fset_flg[i] = true;
				}
				w = (act_time - mv_dat [i].wait);
				if( end_flg[i] == false ){
						if( mv_dat[i].time != 0 ){
							// For example, wait 1, time 2 and act_time 2 give rate 0.5.
							rate = (act_time - mv_dat [i].wait) / mv_dat [i].time;
						}
						// A time of 0 jumps straight to the target and ends the step.
						if (rate >= 1 || mv_dat [i].time == 0) {
							rate = 1;
							end_flg[i] = true;
						}
						// Steps running at once each set the position, so the later entry in
						// mv_dat wins that frame.
						kp_act_obj.transform.position = Vector3.Lerp (st_pos[i], new Vector3 (mv_dat [i].x,mv_dat [i].y,mv_dat [i].z), rate);
				}
			}
		}
		act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
	}
}
