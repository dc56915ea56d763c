/*
 * Plays sound effects as one-shots on an AudioSource found under the base camera and plays
 * background music on the main camera's AudioSource, using shared static tables where audio_name
 * holds clip entries and audio_data holds loaded clips, both indexed by sound number. snd_init
 * must run first, because se_req and vol_set use audio_se, which it sets. snd_table_set fills
 * audio_name, and then snd_table_trans or bgm_req load clips from Resources by name. While
 * req_wait counts down, BGM requests are kept in resume_no, and snd_drv_ctrl replays them when the
 * count reaches zero, lowering the count by one on each call. Effect sounds go into 30 timed slots
 * that efe_sound_ctrl fires once their time has passed.
 */
using UnityEngine;
using System;
using System.Threading;

namespace Velroren{
public class SndDrv {
	/// <summary>
	/// Only ever counted down, to zero, by snd_drv_ctrl.
	/// </summary>
	public	static	int	snd_req_wait = 0;	// サウンドの抑止カウンタ
	public static AudioClip[]	audio_data = new AudioClip[Glb.Def.SeMax2];
	/// <summary>
	/// Sound number playing on each channel index, or -1 when the channel is idle.
	/// </summary>
	public	static	int	[]	play_snd_no = new int[Glb.Def.ChMax];

	public static AudioTable[] audio_name = new AudioTable[Glb.Def.SoundFileMax];

	// For Sound
	public static int	init_flg = 0;
	public static int	ch_se_cnt = 0;
	public static float se_vol = 1.0f;
	public static float bgm_vol = 1.0f;
	public static float voice_vol = 1.0f;
	public static float bgm_vol_bk = 0;
	public static float jingle_time_start = 0.0f;
	public static float jingle_time_end = 0.0f;
	public	static	AudioSource	audio_se;
	public static int	snd_spc_pause_flg	= 0;	// SE抑止フラグ
	public static int	req_wait = 0;	// リクエスト抑止時間
	public static int	pause_flg = 0;	// キーコンフィグでサウンド停止時
	public static int	resume_no = -1;	// キーコンフィグでサウンド停止時
	public static int	old_bgm_no = -1;// Pause復帰用
	public static int	last_snd_no = -1;	// e.g.ボイスが止まったら戻すBGM
	
	public static int	release_bgm_no = -1;
	public	static	int	req_now_bgm = -1;	// 現在再生中のBGM

	// For Effecter
	public static int[] efe_snd_no = new int[30];
	/// <summary>
	/// Slot i is free when efe_snd_no[i] is -1, and otherwise holds a sound number due to play at
	/// efe_snd_time[i].
	/// </summary>
	public static DateTime[] efe_snd_time = new DateTime[30];

	// 専用テーブル
	private	static int[][] efe_snd_tbl = {
									new int[]{10,1,11,3,12,2}	// 懐柔2回目(next狙い)
								};

	private static string err_msg = null;

	static void Start(){
		snd_init();
	}
	void Update(){
	}

	public	static	void	snd_drv_pause(int mode){
		pause_flg = mode;
	}
	public	static	void	snd_resume( int bgm_no,int wait ){
		req_wait = wait;
		resume_no = bgm_no;
	}

/// <summary>
/// Returns before touching the counters while either pause flag is set, so waits freeze during a
/// pause. A resume request is replayed only on the call that finds req_wait at zero.
/// </summary>
public	static	void	snd_drv_ctrl(){
	// サウンドの再生抑止
		if( snd_spc_pause_flg != 0 ) return;
		if( pause_flg != 0 ) return;
		if( req_wait > 0 ) req_wait--;
		if( snd_req_wait > 0 ) snd_req_wait--;
		
		if( req_wait == 0 ){
			if( resume_no != -1 ){
				// resume_no is cleared before the call so that bgm_req's own resume_no check does
				// not store the request again.
				int	temp = resume_no;
				resume_no = -1;
				bgm_req( temp ,0,0,1,0);
				resume_no = -1;
			}
			return;
		}
	}

// データ設定
public	static	void	snd_init(){
	// init_flg makes the setup run once, so later calls leave the tables and volumes as they are.
	if( init_flg == 0 ){
		init_flg = 1;
		ch_se_cnt = 0;
		for( int i = 0;i <Glb.Def.ChMax;i++ )
			play_snd_no[i] = -1;
			
		for (int i = 0; i < Glb.Def.SeMax2; i++) {
			audio_data [i] = null;
			audio_name [i] = null;
		}

		// Holds off se_req and bgm_req for the first five snd_drv_ctrl calls; BGM asked for during
		// that time is kept in resume_no.
		req_wait = 5;
		
		// Sound effects use the AudioSource on the "SEObject" child of base_camera, kept apart
		// from the main camera source that plays BGM.
		GameObject audio_obj = Glb.Wk.base_camera.transform.Find("SEObject").gameObject;
		audio_se = audio_obj.GetComponent<AudioSource>();
		bgm_vol_bk = 0;
		jingle_time_start = 0.0f;
		jingle_time_end = 0.0f;

	}
}

// スクリプトから使用するサウンドマテリアル
public	static	void	snd_table_set(AudioTable[] audio_tbl,int record_start,int st,int ed )
{
	// st and ed both zero mean the whole table.
	if( st == 0 && ed == 0 ){
		st = 0;
		ed = audio_tbl.Length;
	}
	// Copying stops at Glb.Def.SeMax; for example, record_start 5 with three entries fills slots
	// 5, 6 and 7.
	for( ;st < ed && record_start < Glb.Def.SeMax;record_start++,st++ ){
		audio_name[record_start] = audio_tbl[st];
	}
}

public static void	voi_table_set(AudioTable[] audio_tbl,int idx,int num )
{
	int		i;
	for( i = 0;i < num;i++,idx++ ){
		audio_name[idx] = audio_tbl[idx];
	}
}

public	static void	snd_table_trans()
{
	for( int i = 0;i < Glb.Def.SeMax;i++ ){
		if( audio_name[i] == null ) continue;

		try {
			if( audio_name[i].flg == AudioTable.AFLG_NULL ) continue;
			// Only SE entries are loaded here; a BGM entry is loaded only when it is the one that
			// snd_table_release recorded in release_bgm_no.
			if( audio_name[i].flg == AudioTable.AFLG_SE) {
				audio_data [i] = Resources.Load (audio_name [i].name) as AudioClip;
			} else {
				if( release_bgm_no != -1 && release_bgm_no == i ) {
					audio_data [i] = Resources.Load (audio_name [i].name) as AudioClip;
					release_bgm_no = -1;
				}
			}
		} catch ( Exception e)  {
			// A failed load is kept only as text in err_msg, and the loop goes on to the next
			// entry.
			err_msg = e.ToString();
		}
	}
	return;
	
}
// audio_dataの解放
public	static void	snd_table_release( int mode )
{
	int	i;
	for( i = 0;i < Glb.Def.SeMax;i++ ){
		if( audio_data[i] != null ){
			if( audio_name[i].flg == AudioTable.AFLG_BGM && mode != 0 ){	// モードが1なら音楽を解放
				release_bgm_no = i;
			}
			// Mode 0 unloads and clears every loaded clip. Any other mode unloads nothing and only
			// records the index of the last loaded BGM entry.
			if( mode == 0 ) {
				Resources.UnloadAsset (audio_data [i]);
				audio_data[i] = null;
			}
		}
	}
	if( mode == 0 ){	// 音楽は再生中は解放しない。再生終了時のPauseで解放
		Resources.UnloadUnusedAssets();
	}
}
public	static void	snd_dat_release( int idx )
{
	if (audio_data [idx] != null || audio_name [idx] != null) {
		audio_name [idx] = null;
		audio_data [idx] = null;
	}
}

public	static	void	se_stop( int ch )
{
	// These guards apply only to ch >= 0, so a negative channel stops the sound even during a
	// pause or wait.
	if (pause_flg != 0 && ch >= 0) return;
	if( req_wait > 0 && ch >= 0 ){
		if( ch == AudioTable.CH_BGM ){
			resume_no = -1;
		}
		return;
	}
	// Maps a negative channel back to an index, e.g. -1 becomes 0 and -3 becomes 2.
	if( ch < 0 ) ch = ch * -1 - 1;		// 念のため、ゴミ対策
	if( play_snd_no[ch] != -1 ){
		int	no = play_snd_no[ch];
		play_snd_no[ch] = -1;
		old_bgm_no = -1;
		if( ch == AudioTable.CH_BGM ){
			req_now_bgm = -1;
			if( Glb.Wk.main_camear.GetComponent<AudioSource>().isPlaying ){
				Glb.Wk.main_camear.GetComponent<AudioSource>().Pause();
				Glb.Wk.main_camear.GetComponent<AudioSource>().Stop();
			}
			//================================================
			// 再生途中で止めると再生されないので待機を行う(上限あり)
			//================================================
			for( int i = 0;i < 10 && Glb.Wk.main_camear.GetComponent<AudioSource>().isPlaying;i++ ){
				// With the loop bound of 10, this blocks the calling thread for at most 200 ms.
				Thread.Sleep(20);
			}
			// Clearing the clip makes bgm_req's clip check treat the next request as a new track.
			Glb.Wk.main_camear.GetComponent<AudioSource>().clip = null;
			//====================================
			// BGMの時自分で解放する(音楽の解放は止めるだけでは実行されないので強制で行う)
			//====================================
			if(audio_name[no].flg != AudioTable.AFLG_SE){
				Resources.UnloadAsset( audio_data[no] );
				audio_data[no] = null;	// Pauseで解放が出来ない為、ここで解放する
				Resources.UnloadUnusedAssets();
			}
		}
	}
	// Stopping audio_se cuts every one-shot on it. Zeroing only jingle_time_end lets
	// jingle_play_chk start restoring the BGM volume on its next call if a jingle was running.
	if (ch != AudioTable.CH_BGM) {
		jingle_time_end = 0;
		audio_se.Stop ();
	}
}

public	static	void	se_req( int no, int ch )
{
	if (pause_flg != 0) return;
	if( req_wait > 0 ) return;

	if (audio_data [no] != null) {
		//　ジングルを鳴らすときはBGM音量を下げておく
		if( ch == 3){
			jingle_time_start = 0;
			jingle_time_end = 0;
			if( Glb.Wk.main_camear.GetComponent<AudioSource>().isPlaying ){
				jingle_time_start = Time.realtimeSinceStartup;
				jingle_time_end = audio_data[no].length;
				bgm_vol_bk = bgm_vol;
				Glb.Wk.main_camear.GetComponent<AudioSource>().volume = 0.0f;
			}
		}
		audio_se.volume = se_vol;
		audio_se.PlayOneShot (audio_data [no]);
	}
}

public	static	int	get_now_bgm(){ return req_now_bgm; }

public	static	void	bgm_req( int no ,int mode = 0 , int wait = 0 , int loop_flg = 1 , int ema = 0)
{
	GSYS.back_bgm = no;
	// GSYS.back_bgm is set even when the request is then dropped or deferred.
	if( ema != 0 || resume_no != -1 ){
		resume_no = no;
	}
	if( pause_flg != 0 ) return;
	if( wait > 0 ){
		// wait only ever raises req_wait, never shortens a wait already running.
		if( req_wait < wait ) req_wait = wait;
	}
	if( req_wait > 0 ){
		resume_no = no;
		return;
	}

	// Requesting the clip that is already on the main camera source does nothing, so the track
	// does not restart.
	if (Glb.Wk.main_camear.GetComponent<AudioSource>().clip == null || Glb.Wk.main_camear.GetComponent<AudioSource>().clip != (AudioClip)audio_data [no]) {
		// 現在BGMは止める
		last_snd_no = no;
		se_stop( AudioTable.CH_BGM );
		play_snd_no [AudioTable.CH_BGM] = no;
		old_bgm_no = no;
		// The clip is unloaded and then loaded again from Resources, so each new request loads a
		// fresh copy.
		if( audio_data[no] != null ){	// AssetBundleへの対応
			Resources.UnloadAsset( audio_data[no] );
			audio_data[no] = null;
			if( mode == 0 ){
				Resources.UnloadUnusedAssets();
			}
		}

		audio_data[no] = Resources.Load (audio_name[no].name) as AudioClip;
		Glb.Wk.main_camear.GetComponent<AudioSource> ().clip = audio_data[no];
		Glb.Wk.main_camear.GetComponent<AudioSource> ().volume = bgm_vol;

		if (loop_flg != 0) {
			Glb.Wk.main_camear.GetComponent<AudioSource> ().loop = true;
		} else {
			Glb.Wk.main_camear.GetComponent<AudioSource> ().loop = false;
		}
		Glb.Wk.main_camear.GetComponent<AudioSource> ().Play ();
		req_now_bgm = no;
	}

}
public	static	void	vol_set( float vol1,float vol2,float vol3 )
{
	// A negative value leaves that volume as it is.
	if (vol1 >= 0) {
		bgm_vol = vol1;
		Glb.Wk.main_camear.GetComponent<AudioSource> ().volume = bgm_vol;
	}
	if (vol2 >= 0) {
		se_vol = vol2;
		audio_se.volume = se_vol;
	}
}

public	static	void	jingle_play_chk()
{
	// jingle_time_start being nonzero marks a jingle in progress. After the clip length has
	// passed, each call adds bgm_vol_bk/30; with bgm_vol_bk 1.0 that takes about 30 calls to get
	// back to full volume.
	if( jingle_time_start != 0 && Time.realtimeSinceStartup - jingle_time_start >= jingle_time_end ){
		Glb.Wk.main_camear.GetComponent<AudioSource>().volume += bgm_vol_bk / 30;
		if( Glb.Wk.main_camear.GetComponent<AudioSource>().volume >= bgm_vol_bk ){
			Glb.Wk.main_camear.GetComponent<AudioSource>().volume = bgm_vol;
			bgm_vol_bk = 0;
			jingle_time_start = 0;
			jingle_time_end = 0;
		}
	}
}

// =============================================
// エフェクトによるSE呼び出しへの対応
//	公開あり関数
//	efe_sound_init
//	efe_sound_ctrl
//	efe_sound_req
// =============================================
// エフェクターからのSE呼び出し管理データ初期化
public	static	void	efe_sound_init()
{
	for( byte i = 0;i < 30;i++ ){
		efe_snd_no[i] = -1;
	}
}
// エフェクターからのSE呼び出し管理
public	static	void	efe_sound_ctrl()
{
	for( int i = 0;i < 30;i++ ){
		if( efe_snd_no[i] == -1 ) continue;
		// The slot is freed even if se_req drops the sound because of a pause or wait.
		if( DateTime.Compare( efe_snd_time[i] , DateTime.Now ) < 0 ){
			se_req( efe_snd_no[i], AudioTable.CH_SE );
			efe_snd_no[i] = -1;
		}
	}
}

// エフェクターからのSE呼び出しの空き管理番号取得
public	static	int get_efe_snd_ch()
{
	int	i = 0;
	for( i = 0;i < 30;i++ ){
		if( efe_snd_no[i] == -1 ) return( i );
	}
	return( -1 );
}

// エフェクターからのSE呼び出し処理
public	static	void	efe_sound_req( int sno )
{
	if( sno < efe_snd_tbl.Length ){
		// Entries come in pairs of sound number and delay; with the table {10,1,11,3,12,2}, sound
		// 10 plays after 0.1 s, 11 after 0.3 s and 12 after 0.2 s.
		for( int i = 0;i < efe_snd_tbl[sno].Length;i+=2 ){
			int sub_no = efe_snd_tbl[sno][i];
			int snd_wait = -1;
			if( i < efe_snd_tbl[sno].Length-1 ) snd_wait = efe_snd_tbl[sno][i+1];
			if( snd_wait >= 0 && sno >= 0 ){
				// When all 30 slots are busy, get_efe_snd_ch returns -1 and this SE is not queued.
				int	ch = get_efe_snd_ch();
				if( ch < 0 ) continue;
				efe_snd_no[ch] = sub_no;
				efe_snd_time[ch] = DateTime.Now;
				// The delay is in tenths of a second, so 3 becomes 0.3 s.
				efe_snd_time[ch] = efe_snd_time[ch].AddSeconds(snd_wait/10.0f);
			}
		}
	}
}

}
}
