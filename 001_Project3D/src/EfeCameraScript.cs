/*
 * Plays a scripted camera move from a table of CamData entries. Each entry starts once its wait
 * has passed and blends over moveTime seconds. Awake captures the default pose and adds
 * req_efe_delay to every wait. Start offsets positions by act_ver or tag_ver according to each
 * mode, and Update walks all entries every frame, writing pose and field of view to the shared
 * game_system fields and, outside "end" entries, to the camera itself. An entry with "end" in
 * either mode blends back to the pose captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class CamData {
	public string PosMode;
	public float camPosX;	// Camera位置X   tag_ver
	public float camPosY;	// Camera位置Y
	public float camPosZ;	// Camera位置Z
	
	public string LookMode;
	public float LookPosX;	// Camera注視X   act_ver
	public float LookPosY;	// Camera注視Y
	public float LookPosZ;	// Camera注視Z

	public float wait;	// 開始待ち時間
	/// <summary>
	/// 20 matches this default, so "end" entries treat both 0 and 20 as no camFov to blend toward.
	/// </summary>
	public float camFov = 20.0f;  // 視野角(画角)
	public float moveTime = 1.0f; // 切り替え動作時間
}

[System.Serializable]
public class cam_set : MonoBehaviour {

	public CamData[] c_dat;
	public GameObject now_cam_obj;
	/// <summary>
	/// Read only in Start, so values assigned after Start no longer move the entries.
	/// </summary>
	public Vector3 act_ver = new Vector3(0,0,0);	// 攻撃者位置
	public Vector3 tag_ver = new Vector3(0,0,0);	// 攻撃対象位置

	private Vector3 kp_pos; // 待機時のCamera位置
	/// <summary>
	/// now_pos, now_look_pos, now_rot and now_fov are one set shared by all entries, and each entry
	/// overwrites them when it first becomes active.
	/// </summary>
	private Vector3 now_pos; // 切り替え開始時の現Camera位置
	private Vector3 now_look_pos; // 切り替え開始時の現Camera見下ろし位置
	private Quaternion kp_rot;	// 待機時の Camera回転
	private Quaternion now_rot; // 切り替え開始時の現Camera回転
	private float kp_fov;	// 待機時の視野角(画角)
	private float now_fov;	// 切り替え開始時の現視野角(画角)
	private float	act_time;	// エフェクト動作時間
	private int		tbl_len;	// 要素数
	/// <summary>
	/// Sized in Start with one slot per entry; once set, that entry is skipped for the rest of the
	/// component's life.
	/// </summary>
	private bool[]	end_flg;	// 動作完了フラグ
	private bool[]	fset_flg;	//  フラグ
	// Use this for initialization
	void Awake () {
		kp_pos = Glb.Wk.game_system.def_cam_pos;
		kp_rot = Glb.Wk.game_system.def_cam_rot;
		kp_fov = Glb.Wk.game_system.field_of_view;
		tbl_len = c_dat.Length;
		for(int	i=0;i<tbl_len;i++){
			// Every entry gets the same delay: with a delay of 0.3, a wait of 0.5 starts at 0.8
			// seconds.
			c_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}
	void Start () {
		// 攻撃者と攻撃対象の位置補正
		for(int	i=0;i<tbl_len;i++){
			if(c_dat[i].PosMode == "act"){
				c_dat[i].camPosX += act_ver.x;
				c_dat[i].camPosY += act_ver.y;
				c_dat[i].camPosZ += act_ver.z;
			} else if(c_dat[i].PosMode == "tag"){
				c_dat[i].camPosX += tag_ver.x;
				c_dat[i].camPosY += tag_ver.y;
				c_dat[i].camPosZ += tag_ver.z;
			}
			if(c_dat[i].LookMode == "act"){
				c_dat[i].LookPosX += act_ver.x;
				c_dat[i].LookPosY += act_ver.y;
				c_dat[i].LookPosZ += act_ver.z;
			} else if(c_dat[i].LookMode == "tag"){
				c_dat[i].LookPosX += tag_ver.x;
				c_dat[i].LookPosY += tag_ver.y;
				c_dat[i].LookPosZ += tag_ver.z;
			}
		}

		// 初期化
		act_time = 0;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}
	
	// Update is called once per frame
	void Update () {
		float ratio;
		// 起動時Camera見下ろし位置座標取得
		Ray ray = now_cam_obj.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		for(int	i=0;i<tbl_len;i++){
			if(c_dat[i].wait <= act_time && !end_flg[i]){
				if(!fset_flg[i]){
					// 開始時の位置と回転の初期化
					if(c_dat[i].wait == 0.0f){
						now_pos = kp_pos;
						now_rot = kp_rot;
						now_fov = kp_fov;
					} else {
						now_pos = Glb.Wk.game_system._cam;
						now_rot = Glb.Wk.game_system._rot;
						now_fov = Glb.Wk.game_system.field_of_view;
					}
					// 現在の注視位置から10m先の見下ろし座標取得
					now_look_pos = ray.GetPoint(10);
					fset_flg[i] = true;
				}
				if(c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end"){	// 前エフェクト終了時の待機位置に戻す
					if(c_dat[i].moveTime != 0){
						// Elapsed time since the entry began over its duration: wait 0.8, moveTime
						// 2 and act_time 1.8 give 0.5.
						ratio = (act_time-c_dat[i].wait)/c_dat[i].moveTime;
					} else {
						ratio = 1.0f;
					}
					if(ratio >= 1.0f){
						ratio = 1.0f;
						if(c_dat[i].LookMode != "off"){
							Glb.Wk.game_system._rot = kp_rot;
						}
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = kp_pos;
						}
						if(c_dat[i].camFov!=0.0f && c_dat[i].camFov!=20.0f){
							Glb.Wk.game_system.field_of_view = c_dat[i].camFov;
							Camera cam_obj = now_cam_obj.GetComponent<Camera>();
							cam_obj.fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(kp_fov != now_fov){
							Glb.Wk.game_system.field_of_view = kp_fov;
						}
						end_flg[i] = true;
					} else {
						if(c_dat[i].LookMode != "off"){
							Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot, kp_rot, ratio);
						}
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, kp_pos, ratio);
						}
						if(c_dat[i].camFov!=0.0f && c_dat[i].camFov!=20.0f){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, ratio);
							Camera cam_obj = now_cam_obj.GetComponent<Camera>();
							cam_obj.fieldOfView = Glb.Wk.game_system.field_of_view;
						} else if(kp_fov != now_fov){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, kp_fov, ratio);
						}
					}
				} else {
					if(c_dat[i].moveTime != 0){
						ratio = (act_time-c_dat[i].wait)/c_dat[i].moveTime;
					} else {
						ratio = 1.0f;
					}
					// Snaps to the exact target and finishes the entry, so a frame that overshoots
					// moveTime never leaves the camera between poses.
					if(ratio >= 1.0f){	// はみ出した時の動作固定
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ);
							Glb.Wk.game_system.field_of_view = c_dat[i].camFov;
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							Camera cam_obj = now_cam_obj.GetComponent<Camera>();
							cam_obj.fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							now_cam_obj.GetComponent<Camera>().transform.LookAt(new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ));
							Glb.Wk.game_system._rot = now_cam_obj.GetComponent<Camera>().transform.rotation;
						}
						ratio = 1.0f;
						end_flg[i] = true;
					} else {
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ), ratio);
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, ratio);
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							Camera cam_obj = now_cam_obj.GetComponent<Camera>();
							cam_obj.fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							// Blends the look point rather than the rotation, from the captured
							// 10-unit point toward the target, and LookAt derives the rotation.
							Vector3 now_pos2 = Vector3.Lerp(now_look_pos, new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ), ratio);
							now_cam_obj.GetComponent<Camera>().transform.LookAt(now_pos2);
							Glb.Wk.game_system._rot = now_cam_obj.GetComponent<Camera>().transform.rotation;
						}
					}
				}
			}
		}
		// Advanced after the loop, so on the first frame act_time is 0 and only entries whose wait
		// is 0 or less start.
		act_time += Time.deltaTime;
	}
}
