/*
 * Runs the same timed camera table as cam_set, but each entry's look is given as Euler angles
 * rather than a point, so rotation is blended directly between quaternions. Awake captures the
 * default pose and delays every wait by req_efe_delay, and Start offsets positions by act_ver or
 * tag_ver. Update advances each active entry from one shared start pose, captured when an entry
 * begins. Entries with "end" in either mode blend only the shared game_system pose back to the
 * captured default and do not write the camera transform.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CamData2 {
	public string PosMode;
	public float camPosX;	// Camera位置X   tag_ver
	public float camPosY;	// Camera位置Y
	public float camPosZ;	// Camera位置Z
	
	public string LookMode;
	public float LookAngX;	// Camera回転X
	public float LookAngY;	// Camera回転Y
	public float LookAngZ;	// Camera回転Z

	public float wait;	// 開始待ち時間
	public float camFov = 20.0f;  // 視野角(画角)
	public float moveTime = 1.0f; // 切り替え動作時間
}
[System.Serializable]
public class cam_set2 : MonoBehaviour {

	public CamData2[] c_dat;
	/// <summary>
	/// Needs a Camera component, whose transform and fieldOfView non-"end" entries write on every
	/// active frame.
	/// </summary>
	public GameObject now_cam_obj;	// アクティブCamera
	public Vector3 act_ver = new Vector3(0,0,0);	// 攻撃者位置
	public Vector3 tag_ver = new Vector3(0,0,0);	// 攻撃対象位置

	private Vector3 kp_pos;	// 待機時のCamera位置
	private Vector3 now_pos;	// 切り替え開始時の現Camera位置
	private Quaternion kp_rot;	// 待機時の Camera回転
	private Quaternion now_rot; // 切り替え開始時の現Camera回転
	private float kp_fov;	// 待機時の視野角(画角)
	private float now_fov;	// 切り替え開始時の現視野角(画角)
	private float	act_time;	// エフェクト動作時間
	private int		tbl_len;	// 要素数
	private bool[]	end_flg;	// 動作完了フラグ
	private bool[]	fset_flg;	//  フラグ
	// Use this for initialization
	void Awake () {
		kp_pos = Glb.Wk.game_system.def_cam_pos;	// 待機時のCamera位置
		kp_rot = Glb.Wk.game_system.def_cam_rot;	// 待機時のCamera角度
		kp_fov = Glb.Wk.game_system.field_of_view;	// 待機時のCamera視野角(画角)
		tbl_len = c_dat.Length;
		for(int	i=0;i<tbl_len;i++){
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
		}

		// 初期化
		act_time = 0;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}
	
	// Update is called once per frame
	void Update () {
		float ratio;
		for(int	i=0;i<tbl_len;i++){
			// Active entries run in array order, so when two overlap, the later one's writes in a
			// frame replace the earlier one's.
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
					fset_flg[i] = true;
				}
				if(c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end"){	// 前エフェクト終了時の待機位置に戻す
					if(c_dat[i].moveTime != 0){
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
						// The field of view is restored only if it differed from the default when
						// the entry started.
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
						if(kp_fov != now_fov){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, kp_fov, ratio);
						}
					}
				} else {
					if(c_dat[i].moveTime != 0){
						ratio = (act_time-c_dat[i].wait)/c_dat[i].moveTime;
					} else {
						ratio = 1.0f;
					}
					if(ratio >= 1.0f){	// はみ出した時の動作固定
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ);
							// Mathf.Lerp clamps its factor to 1, so the field of view lands
							// exactly on camFov.
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, ratio);
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							Camera cam_obj = now_cam_obj.GetComponent<Camera>();
							cam_obj.fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							// Stored in the shared rotation and applied to the camera, so both
							// agree once the entry ends.
							Glb.Wk.game_system._rot = Quaternion.Euler(new Vector3(c_dat[i].LookAngX, c_dat[i].LookAngY, c_dat[i].LookAngZ));
							now_cam_obj.GetComponent<Camera>().transform.rotation = Glb.Wk.game_system._rot;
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
							// Quaternion.Lerp from the captured start rotation: a ratio of 0.25
							// turns a quarter of the way toward the target.
							Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot, Quaternion.Euler(new Vector3(c_dat[i].LookAngX, c_dat[i].LookAngY, c_dat[i].LookAngZ)), ratio);
							now_cam_obj.GetComponent<Camera>().transform.rotation = Glb.Wk.game_system._rot;
						}
					}
				}
			}
		}
		// Not scaled by ply_speed, unlike chr_mov, so camera timing follows Time.deltaTime alone.
		act_time += Time.deltaTime;
	}
}
