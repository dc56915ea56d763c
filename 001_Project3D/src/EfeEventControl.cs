/*
 * Provides XML and JSON file helpers, plus chr_mov, which moves the current acting object through
 * a timed table of MoveData target positions. chr_mov takes the object and its resting position
 * from game_system in Awake and delays every entry by req_efe_delay. In Update it interpolates
 * from each entry's own recorded start toward that entry's target. Its clock is scaled by
 * ply_speed, so a speed of 2 runs every wait and time twice as fast.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;

public class XmlUtil {
	/// <summary>
	/// Creates or truncates the file and returns the same object it was given.
	/// </summary>
	public static T Seialize<T>(string filename, T data) { 
		using (FileStream fs = new FileStream(filename, FileMode.Create)) { 
			XmlSerializer sr = new XmlSerializer(typeof(T)); 
			StreamWriter sw = new StreamWriter (fs, Encoding.UTF8); 
			sr.Serialize (sw, data); 
		} 
		return data;
	} 
 
	public static T Deserialize<T>(string filename) { 
		using (FileStream fs = new FileStream(filename, FileMode.Open)) { 
			XmlSerializer sr = new XmlSerializer(typeof(T)); 
			return (T)sr.Deserialize(fs); 
		} 
	}
	// JSONファイルからテキストを読み込む
	public static void LoadTextFromJsonObject(string filePath) {
		using (StreamReader sr = new StreamReader(filePath, new UTF8Encoding(false))){
			// 読め込むGTEXT.TEXTクラスをセット
			System.Type TextClass = typeof(RENTALIN.TEXT);
			JSONObject obj =  new JSONObject(sr.ReadToEnd());
			foreach (string k in obj.keys) {
				// JSONのキーと同名のプロパティに文字列を設定
				PropertyInfo p = TextClass.GetProperty(k,BindingFlags.Instance|BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
				if( p != null ){
					string str = obj.GetField(k).str;
					// A null target sets the value on a static property.
					p.SetValue(null, str, null);
				}
			}
		}
	}
}

[System.Serializable]
public class MoveData {
	public int mode;	// 動作モード
	public float x;	// X軸方向ベクトル
	public float y; // Y軸方向ベクトル
	public float z;	// Z軸方向ベクトル
	public float wait;	// 開始待ち時間
	public float time;	// 動作時間
}

[System.Serializable]
public class chr_mov : MonoBehaviour {

	public MoveData[] mv_dat;
	private GameObject kp_act_obj;	// 対象者
	private Vector3 kp_pos; // 待機時の対象者座標
	private Vector3 now_pos; // 切り替え開始時の現対象者座標
	private Vector3[] st_pos;
	private float	act_time;	// エフェクト動作時間
	private int		tbl_len;	// 要素数
	private bool[]	fset_flg;
	private bool[]	end_flg;
	// Use this for initialization
	void Awake () {
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;	// 対象者
		// Used as the start only when an entry's shifted wait is exactly zero.
		kp_pos = Glb.Wk.game_system.now_act_ply_pos; // 待機時の対象者座標
		tbl_len = mv_dat.Length;
		for(int	i=0;i<tbl_len;i++){
			mv_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}
	void Start () {
		// 初期化
		act_time = 0;
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
		st_pos = new Vector3[tbl_len];
	}
	
	// Update is called once per frame
	void Update () {
		float ratio;
		for(int	i=0;i<tbl_len;i++){
			if(mv_dat[i].wait <= act_time){
				if(!fset_flg[i]){
					// 開始時の位置と回転の初期化
					if(mv_dat[i].wait == 0.0f){
						now_pos = kp_pos;
					} else {
						if(kp_act_obj != null){
							now_pos = kp_act_obj.transform.position;
						}
					}
					// Each entry keeps its own start, so later overwrites of the shared now_pos do
					// not shift an entry already running.
					st_pos[i] = now_pos;
					fset_flg[i] = true;
				}
				if(!end_flg[i]){
					if(mv_dat[i].time != 0){
						ratio = (act_time-mv_dat[i].wait)/mv_dat[i].time;
					} else {
						ratio = 1.0f;
					}
					// A time of 0 finishes the entry on its first frame, placing the object
					// straight at the target.
					if(ratio >= 1.0f || mv_dat[i].time == 0){	// はみ出した時の動作固定
						ratio = 1.0f;
						end_flg[i] = true;
					}
					if(kp_act_obj != null){
						// x, y and z are absolute world coordinates, not offsets; nothing moves
						// when there was no acting object at Awake.
						kp_act_obj.transform.position = Vector3.Lerp(st_pos[i], new Vector3(mv_dat[i].x, mv_dat[i].y, mv_dat[i].z), ratio);
					}
				}
			}
		}
		act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;	// 補正
	}
}
