using System;
using System.IO;
using System.Net;
using System.Threading;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シーンの全てを開始するクラス
/// </summary>
public class GSYS : MonoBehaviour
{

	/// <summary>
	/// 処理時間オーバー数
	/// </summary>
	private long error;

	/// <summary>
	/// 画面更新回数
	/// </summary>
	private static int fps;

	/// <summary>
	/// 理想的な処理時間
	/// </summary>
	private static long idealSleep;

	/// <summary>
	/// 描画前の時間
	/// </summary>
	private long oldTime;

	/// <summary>
	/// 描画後の時間
	/// </summary>
	private long newTime;

	/// <summary>
	/// フィールドマネージャ表示フラグ
	/// </summary>
	private static int FieldManagerShowFlag = 0;

	private int fno;
	private int fno2;
	private int offy;
	private int game_init_wait;

	// 3D表示中にアプリ一時停止状態対応
	public static int suspend_camera_disable = 0;

	public static int ev_suspend_resume_flg = 0;

	public static int ev_suspend_resume_scr_wait = 0;

	public static int field_pause_cnt = 0;

	private static int render_wait_flg = 0;

	private static int render_wait_flg_pre = 0;

	private static int pause_draw_cnt = 0;

	private static int pause_draw_fill_cnt = 0;

	private static int on_draw_image = 0;

	private static int render_wait_exec_flg = 0;

	private static int pause_render_flg = 0;

	private static int next_bgm_fukki = 0;

	private static int pause_set_flg = 0;

	public static int draw_pause = 0;

	public static int draw_pause_camera = 0;

	private static int pause_ad_req_init_flg = 0;

	private static int first_ad_req_init_flg = 0;

	public static int FieldManagerOn = 0;

	public static int FieldManagerOnGame = 0;
	private static bool FieldManageBool = false;

	private static int update_wait_cnt = 0;

	private static int old_fps = -1;

	private static int old_set_fps = -1;

	private static int snd_wait = 100;

	public static GameObject[] gobj3d_tbl = new GameObject[169];
	public static GameObject[] cobj_data_obj = new GameObject[300];
	public static Animator[][] obj_animator = new Animator[15][];
	public static Renderer[][] obj_renderer = new Renderer[169][];
	public static Color[] obj_color = new Color[169];
	public static string[] cobj_ply_motion_name = new string[300];
	public static string[] keep_read_fbx_name = new string[300];
	public static byte c_ani_obj_parts_max = 12;

	public static int res_unload_req_pause = 0;
	public static byte res_unload_req_flg = 0;

	public static int not_unload_flg = 0;

	private static int sys_pause_flg = 0;
	private static int sys_pause_cnt = 0;
	public static bool emy_tex_png_flg = false;
	public static int back_bgm = -1;

	public static bool btl_release_tex_flg = false;
	public static bool btl_release_tex_flg2 = false;
	public static bool rupi_active_lock;

	// カメラ非アクティブ化
	public static int focus_pause = 0;
	private static int focus_pause_bgm_wait = 0;
	private static int focus_pause_snd_req = 0;
	// 一時停止ワーク
	private static int focus_status = 0;
	public static int next_pause_on = 0;
	public static int next_pause_wait = 0;

	//eula
	private static AndroidJavaObject eulaAndroid = null;
	public static bool game_btl_flg = false;

	// AssetBundle
	public static AssetBundle assetBundleResources;

	// 経路探索
	private static People people = null;
	private static RouteSearch route_ctrl = null;
	private static int route_map_num = -1;
	private static Pnt.Point2D next_pos = new Pnt.Point2D(0, 0);
	private static Pnt.Point2D before_end_pos = new Pnt.Point2D(0, 0);
	private static Pnt.Point2D goal_pos = new Pnt.Point2D(0, 0);
	public static int map_goal_hit_place = 0;
	public static int next_goal_pos_init = 0;
	public static int route_key_wait = 0;
	private static char[,] root_map = new char[514, 514];
	private static int root_map_worp_set = 0;
	public static char[,] char_map_hit_tbl = {
		{'#', '#', ' ', ' '},
		{' ', ' ', '#', '#'},
		{'#', ' ', '#', ' '},
		{' ', '#', ' ', '#'},
		{'#', '#', '#', ' '},
		{'#', '#', ' ', '#'},
		{'#', ' ', '#', '#'},
		{' ', '#', '#', '#'},
		{'#', ' ', ' ', ' '},
		{' ', '#', ' ', ' '},
		{' ', ' ', '#', ' '},
		{' ', ' ', ' ', '#'}
	};
	private static int map_ride_mode_old = -1;
	private static int root_map_set_flg = 0;
	private static int route_chk_size_half = 25;

	private void OnDestroy()
	{
		exitAssetBundleResources();
	}

	public static void console_on(GSYS my)
	{

	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		//カメラの色を黒にする
		Camera cam = GetComponent<Camera>();
		cam.backgroundColor = Color.Lerp(Color.black, Color.black, 0f);
	}

	//webview
	private WebViewObject webViewObject;
	private static string webView_url;
	private static int webView_ml;
	private static int webView_mt;
	private static int webView_mr;
	private static int webView_md;
	private static int webViewCtrlIdx = 0;
	private static int webViewCtrlSubIdx = 0;

	/// <summary>
	/// 初期設定
	/// </summary>
	private void Start()
	{
		// テキストテーブル読み込み
		XmlUtil.LoadTextFromJsonObject(Path.Combine(Application.streamingAssetsPath, "text.json"));

		Glb.Wk.sys_error_flg = 0;

		fps = Glb.Wk.FPS;
		set_fps(Glb.Wk.FPS);

		Glb.Wk.GameMode = 0;

		Glb.Wk.app_dir = Application.persistentDataPath + Path.DirectorySeparatorChar;
		// The shared-storage folder exists only on the device; elsewhere the app's own folder above is kept.
		if (Application.platform == RuntimePlatform.Android)
			Glb.Wk.app_dir = "/storage/emulated/0/tfworldr2/";

		//共通カメラ
		Glb.Wk.base_camera = GameObject.Find("Main Camera");
		Glb.Wk.main_camear = Glb.Wk.base_camera.GetComponent<Camera>();

		//カメラの色を黒にする
		Glb.Wk.main_camear.backgroundColor = Color.Lerp(Color.black, Color.black, 0f);

		initAssetBundleResources();

		//音初期化
		Velroren.SndDrv.snd_init();
		//初期音色設定
		Velroren.SndDrv.snd_table_set(Glb.GTbl.sample_table, 0, 0, 0);
		Velroren.SndDrv.snd_table_trans();
		Glb.Wk.touch_particle = (ParticleScript)GameObject.Find("TouchParticle").GetComponent("ParticleScript");

		Glb.Wk.game_system = new gameSystem();
		try
		{
			Glb.Wk.game_system.camera = Glb.Wk.main_camear;
			Glb.Wk.game_system.game_sys_init();
		}
		catch (Exception e)
		{

		}
		try
		{
			error = 0;

			// 理想的な処理時間を算出
			idealSleep = 65536000 / fps;
			newTime = (long)(Time.realtimeSinceStartup * 1000) << 16;

			// webview初期化
			try
			{
				webViewInit();
			}
			catch (Exception e)
			{
			}

			console_on(this);
		}
		catch (Exception e)
		{

		};

		initEula();
		eulaInit();
	}

	private void OnPreRender()
	{
		render_wait_flg = 0;
		render_wait_flg_pre = 0;

		if (next_pause_wait > 0)
		{
			next_pause_wait--;
			if (next_pause_wait == 0 && next_pause_on == 2)
			{
				OnApplicationPause(false);
			}
		}
		if (pause_render_flg == 2)
		{
			pause_render_flg = 3;
		}
		if (pause_render_flg == 4)
		{
			pause_render_flg = 5;
			draw_pause = 20;
		}
		render_wait_exec_flg = 0;
	}

	public static void drender_wait()
	{
		int wait_count = 0;

		render_wait_exec_flg = 1;
		for (wait_count = 0; wait_count < 10 && render_wait_exec_flg != 0; ++wait_count)
		{
			Thread.Sleep(10);
			if (render_wait_flg_pre == 0)
			{
				Thread.Sleep(20);
			}
		}

		render_wait_flg = 0;
		render_wait_flg_pre = 0;
		render_wait_exec_flg = 0;
		if (pause_render_flg == 2)	// 停止状態登録
		{
			pause_render_flg = 3;
		}
		if (pause_render_flg == 4)	// 停止解除状態登録
		{
			pause_render_flg = 5;
			draw_pause = 20;
		}
	}

	// Shellの描画終了を受け取ります。
	// OnRenderObject() はカメラに紐付いた毎フレームでの最後の描画が行われた後に呼ばれます。
	void OnRenderObject()
	{
		if (next_pause_on == 1)
		{
			OnApplicationPause(true);
			next_pause_on = 2;
			next_pause_wait = 5;
		}
	}

	/// <summary>
	/// 毎フレーム更新処理
	/// </summary>
	private void Update()
	{
		update_wait_cnt++;
		if (update_wait_cnt >= 10)
		{
			// マップ画像生成待ち解除
			pause_render_flg = 0;	// ポーズ時の読み出し防止フラグリセット
			render_wait_exec_flg = 0;	// ポーズ時の待ち
			if (Glb.Wk.game_system.map_img_set_flg < 0)
			{
				Glb.Wk.game_system.map_img_set_flg = 1;
				Glb.Wk.game_system.map_img_set_cnt = 0;
			}
		}


		// マップ画像生成待ち処理開始
		if (Glb.Wk.game_system != null)
		{
			if (Glb.Wk.game_system.map_img_set_flg == -1)
			{
				Glb.Wk.game_system.btl_fbx_tex_release(Glb.Wk.game_system.gameLibWork);
				Glb.Wk.game_system.map_img_free(Glb.Wk.game_system.gameLibWork);
				Glb.Wk.game_system.map_img_set_flg = -2;
			}
			if (Glb.Wk.game_system.map_img_set_flg < 0 || pause_render_flg != 0 || render_wait_exec_flg != 0)
			{
				if (pause_render_flg > 4)
				{
					pause_render_flg = 0;
				}
				render_wait_flg = 0;
				render_wait_flg_pre = 0;
				render_wait_exec_flg = 0;	// ポーズ時の読み出し防止フラグリセット
				if (Glb.Wk.game_system != null)
				{
					GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
					Glb.Wk.game_system.req_init();
					Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
					Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
					Glb.Wk.game_system.req_flush(1);
					Glb.Wk.game_system.req_end();
					GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
					Glb.Wk.game_system.req_init();
					Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
					Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
					Glb.Wk.game_system.req_flush(1);
					Glb.Wk.game_system.req_end();
				}
				return;
			}
		}
		// マップ画像生成待ち処理終了

		// カメラアクティブ化対応 開始
		if (focus_pause_snd_req == 1 || focus_pause != 0 || (focus_pause_snd_req == 1 && Glb.Wk.mv_req_flg != 0))
		{	// 非アクティブ化中
			// 基本処理停止
			if (Glb.Wk.game_system != null)
			{
				GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
				Glb.Wk.game_system.req_init();
				Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
				Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				Glb.Wk.game_system.req_flush(1);
				Glb.Wk.game_system.req_end();
				GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
				Glb.Wk.game_system.req_init();
				Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
				Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				Glb.Wk.game_system.req_flush(1);
				Glb.Wk.game_system.req_end();
			}
			return;
		}
		// カメラアクティブ化対応 終了
		update_wait_cnt = 0;

		// カメラアクティブ化対応 開始
		if (Glb.Wk.game_system != null && focus_pause_snd_req == 2 && focus_pause == 0)
		{	// 非アクティブ化から復帰
			if (focus_pause_bgm_wait > 0)
			{
				focus_pause_bgm_wait--;
			}
			else
			{
				if (Glb.Wk.game_system != null)
				{
					Glb.Wk.game_system.text_font_reload(1);
				}
				focus_pause_snd_req = 0;
				if (Velroren.SndDrv.init_flg != 0)
				{
					focus_pause_snd_req = -1;
					Velroren.SndDrv.snd_table_trans();
					Velroren.SndDrv.snd_drv_pause(0);	// アクティブ化
					Thread.Sleep(100);
					next_bgm_fukki = 1;
					Glb.Wk.mv_req_flg = 0;
					focus_pause_snd_req = 0;
				}
				return;
			}
		}
		// カメラアクティブ化対応 終了

		if (pause_draw_cnt > 0)
		{
			pause_draw_fill_cnt++;
			// 停止～解除時はくろいえを表示
			pause_draw_cnt--;
			if (Glb.Wk.game_system != null)
			{
				GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
				Glb.Wk.game_system.req_init();
				Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
				Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				Glb.Wk.game_system.req_flush(1);
				Glb.Wk.game_system.req_end();
				GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
				Glb.Wk.game_system.req_init();
				Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
				Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				Glb.Wk.game_system.req_flush(1);
				Glb.Wk.game_system.req_end();
			}
			return;
		}

		int load_bgm_no;
		if (next_bgm_fukki != 0)
		{
			next_bgm_fukki = 0;
			load_bgm_no = Velroren.SndDrv.resume_no;
			if (load_bgm_no == -1)
			{
				if (back_bgm != -1)
				{
					Velroren.SndDrv.snd_resume(back_bgm, 15);
				}
				back_bgm = -1;
			}
			else
			{
				Velroren.SndDrv.snd_resume(load_bgm_no, 15);
			}
		}


		// 画像ロードとポーズの表示 開始
		// マップ画像生成要求が成立して場合は、画像生成して終了
		if (Glb.Wk.game_system != null && Glb.Wk.game_system.map_img_set_flg != 0)
		{
			// マップ画像生成要求成立
			if (Glb.Wk.game_system.map_img_set_cnt == Glb.Def.IMG_MAP_SET_BTL)
			{
				// バトル専用画像解放
				Glb.Wk.game_system.btl_fbx_tex_reset(Glb.Wk.game_system.gameLibWork);
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				Glb.Wk.game_system.map_img_set_cnt++;
			}
			else if (Glb.Wk.game_system.map_img_set(Glb.Wk.game_system.gameLibWork) != 0)
			{
				Glb.Wk.game_system.map_img_set_cnt++;
				if (Glb.Wk.game_system.map_img_set_cnt == Glb.Def.IMG_MAP_SET_MAX)
				{
					Glb.Wk.game_system.map_img_set_flg = 0;
					Glb.Wk.game_system.ueki_time_reset_chk(Glb.Wk.game_system.gameLibWork);
					pause_draw_cnt += 2;
				}
			}
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
			Glb.Wk.game_system.req_init();
			Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
			Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
			Glb.Wk.game_system.req_flush(1);
			Glb.Wk.game_system.req_end();
			GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化
			Glb.Wk.game_system.req_init();
			Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
			Glb.Wk.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
			Glb.Wk.game_system.req_flush(1);
			Glb.Wk.game_system.req_end();
			return;
		}

		// ポーズ時の必ず初回の描画が行われた後にポーズ表示
		if (draw_pause > 0)
		{
			draw_pause--;
			draw_pause_camera = 5;
		}
		if (draw_pause_camera > 0)
		{
			draw_pause_camera--;
		}
		// 画像ロードとポーズの表示 終了

		oldTime = newTime;
		if (Glb.Wk.game_system == null)
		{
			return;
		}

		// 背景表示
		if (Glb.Wk.game_system.gameLibWork.msg_not_clr_cnt > 0)
		{
			Glb.Wk.game_system.gameLibWork.msg_not_clr_cnt--;
		}
		if (draw_pause_camera == 0 && draw_pause == 0 && FieldManagerOn != 0 && focus_pause == 0)
		{
			if (field_pause_cnt > 0)
			{
				field_pause_cnt--;
			}
			else
			{
				if (Glb.Wk.game_system != null)
				{
					Glb.Wk.game_system.g2d_camera_enable(-2);				// ポーズによるカメラ非アクティブ化の復旧
					Glb.Wk.game_system.camera.enabled = true;

					try
					{
						if (FieldManagerShowFlag != 9999)
						{	// バックグラウンド移動前3D背景非表示だった場合も考慮
							if (FieldManagerShowFlag != 0)
							{
								Project3D.FieldManager.ShowFlag = true;
								Project3D.FieldManager.UpdateFlag = true;
							}
							else
							{
								Project3D.FieldManager.ShowFlag = false;
								Project3D.FieldManager.UpdateFlag = false;
							}
						}
						NameInput.ShowFlag = true;
					}
					catch (Exception e)
					{

					}
					try{
						if (Glb.Wk.game_system.gameLibWork.gamPha != 39)
						{
							Glb.Wk.game_system.btl_camera_enable(Glb.Wk.game_system.gameLibWork, true);
						}
					}
					catch (Exception){}

					if (gameSystem.skybox_mat != null)
					{
						RenderSettings.skybox = gameSystem.skybox_mat;
					}
					if (gameSystem.btl_skybox_mat != null)
					{
						RenderSettings.skybox = gameSystem.btl_skybox_mat;
					}
					if (gameSystem.map_skybox_mat != null)
					{
						RenderSettings.skybox = gameSystem.map_skybox_mat;
					}
				}
				FieldManagerOn = 0;
			}
		}


		do
		{
			GSYS.deleteGameObject(0, -1);	// 3Dオブジェクトバッファ初期化

			if(suspend_camera_disable > 0) {
    			suspend_camera_disable--;
			}

			Glb.Wk.game_system.req_init();
			Glb.Wk.game_system.g2d_req_init(Glb.Wk.game_system.layer_zoom[Glb.Wk.game_system.cam_layer], -1);
			if (gameSystem.touch_req_flg > 0)
			{
				gameSystem.touch_req_flg--;
				if (gameSystem.touch_req_flg == 0)
				{
					gameSystem.touch_req_flg = 4000;
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
				}
			}

			// The route search's wait after its reset (route_key_wait, 8 frames) counts down once a frame.
			GSYS.route_ctrl_exec();
			Glb.Wk.GameMode = system_exec(Glb.Wk.GameMode);
			if (res_unload_req_pause > 0)
			{
				res_unload_req_pause--;
			}
			if (res_unload_req_flg != 0 && res_unload_req_pause == 0)
			{
				res_unload_req_flg = 0;
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}
			Glb.Wk.game_system.not_flip_cnt_ctrl();
			Glb.Wk.game_system.req_flush(1);
			Glb.Wk.game_system.req_end();
		} while (Glb.Wk.game_system.not_render_flg != 0);
		Project3D.FieldManager.OnUpdate();

		render_wait_flg = 1;
		render_wait_flg_pre = 1;
		if (Glb.Wk.game_system.coroutine_make_flg != 0)
		{
			coroutine_make();
			Glb.Wk.game_system.coroutine_make_flg = 0;
		}
		newTime = (long)(Time.realtimeSinceStartup * 1000) << 16;

		long sleepTime = idealSleep - (newTime - oldTime) - error;

		if (sleepTime < (2 << 16))
		{
			sleepTime = 2 << 16;
		}

		oldTime = newTime;
		System.Threading.Thread.Sleep((int)(sleepTime >> 16));
		newTime = (long)(Time.realtimeSinceStartup * 1000) << 16;
		error = newTime - oldTime - sleepTime;
	}
	public static void set_fps(int wfps, int ofs = 0, int ema = 0)
	{
		if (old_fps == -1 && wfps > 0)
		{
			old_fps = wfps;
		}
		if (ofs == 9999)
		{
			old_fps = wfps;
			ofs = 0;
		}
		if (wfps == -1)
		{
			wfps = old_fps + ofs;
		}
		if (wfps == -2)
		{
			wfps = old_set_fps;
		}
		if (old_set_fps != wfps || ema != 0)
		{
			old_set_fps = wfps;
			if (Glb.Wk.game_system != null && Glb.Wk.game_system.gameLibWork.sys_save[142] > 2)
			{
				wfps = wfps * 95 / 100;
			}
			fps = wfps;
			// 理想的な処理時間を算出
			idealSleep = 65536000 / wfps;
		}
	}

	private int srnd(int num)
	{
		int ret;
		ret = Glb.Wk.rnd_num / 3;
		Glb.Wk.rnd_num = ((Glb.Wk.rnd_num + 9) >> 1) + (Glb.Wk.rnd_num + 5);
		ret %= num;
		return ret;
	}

	//システムアプリケーションメインループ関数
	private int system_exec(int mode)
	{
		//ゲームメイン
		int ret = mode;
		switch (mode)
		{
			case 0:
				Glb.Wk.game_system.image_set_tbl(17);
				game_init_wait = 0;
				ret = 2;
				break;

			case 2:
				Glb.Wk.game_system.game_exec();
				break;
		}
		webViewCtrl();
		return ret;
	}

	//アプリフォーカスが変わった場合の処理
	void OnApplicationFocus(bool focusStatus)
	{
		OnApplicationFocusSub(focusStatus);
	}

	public static void OnApplicationFocusSub(bool focusStatus)
	{
		if (!focusStatus)
		{
			ev_suspend_resume_flg = 1;
			ev_suspend_resume_scr_wait = 20;
		}

		if (focusStatus && assetBundleResources != null)
		{
			try
			{
				freeAssetBundleResources();
			}
			catch (Exception)
			{ }
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			try
			{
				// アセットデータ再ロード
				initAssetBundleResources();
			}
			catch (Exception)
			{ }
		}

		for (int wait1 = 0; focus_pause_snd_req == -1 && wait1 < 10; wait1++)
		{
			System.Threading.Thread.Sleep(20);
		}
		if (focus_pause_snd_req == -1)
		{
			focus_pause_snd_req = 0;
		}

		if (!focusStatus)
		{
			int android_error_flg = 0;
			// 3Dオブジェクト非表示
			RenderSettings.skybox = null;
			if (focus_pause == 0)
			{
				int FieldMngShowFlag9999 = 0;
				try
				{
					if (!Project3D.FieldManager.ShowFlag)
					{
						FieldMngShowFlag9999 = 1;
					}
				}
				catch (Exception e)
				{
					android_error_flg = 1;
				}
				focus_status = 0;
				focus_pause = 1;
				try
				{

					if (suspend_camera_disable == 0 && not_unload_flg == 0)
					{
						if (FieldManagerOn == 0)
						{
							field_pause_cnt = 20;
							FieldManagerOn = 1;
							FieldManagerOnGame = 1;
							Glb.Wk.game_system.g2d_camera_disable(-3);				// ポーズによるカメラ非アクティブ化
							Glb.Wk.game_system.camera.enabled = false;
							try
							{
								if (Project3D.FieldManager.ShowFlag)
								{
									FieldManagerShowFlag = 1;
								}
								else
								{
									FieldManagerShowFlag = 0;
								}
								Project3D.FieldManager.ShowFlag = false;
								Project3D.FieldManager.UpdateFlag = false;
								NameInput.ShowFlag = false;
							}
							catch (Exception e)
							{
								android_error_flg = 1;
							}
							try{
								Glb.Wk.game_system.btl_camera_enable(Glb.Wk.game_system.gameLibWork, false);
							}
							catch (Exception){}
						}
						if (FieldMngShowFlag9999 != 0)
						{
							FieldManagerShowFlag = 9999;
						}
					}
					else
					{
						try
						{
							if (android_error_flg == 0)
							{
								if (FieldManagerOn == 0)
								{
									if (Project3D.FieldManager.ShowFlag)
									{
										FieldManagerShowFlag = 1;
									}
									else
									{
										FieldManagerShowFlag = 0;
									}
								}
								Project3D.FieldManager.ShowFlag = false;
								Project3D.FieldManager.UpdateFlag = false;
								NameInput.ShowFlag = false;
							}
						}
						catch (Exception e)
						{

						}
						FieldManagerOnGame = 1;
						FieldManagerOn = 1;

						if (not_unload_flg != 0)
						{
							FieldManagerShowFlag = 9999;
						}
						if (FieldMngShowFlag9999 != 0)
						{
							FieldManagerShowFlag = 9999;
						}
					}
				}
				catch (Exception e)
				{
					FieldManagerOn = 0;
				}
				if (Glb.Wk.game_system != null)
				{
					if (focus_pause_snd_req == 0)
					{
						Glb.Wk.game_system.news_window_release();
						Binding.offline_bunner_view_off();
						Velroren.SndDrv.snd_drv_pause(1);
						System.Threading.Thread.Sleep(100);
						if (next_bgm_fukki == 0)
						{
							if (Velroren.SndDrv.resume_no != -1)
							{
								back_bgm = Velroren.SndDrv.resume_no;
								Velroren.SndDrv.resume_no = -1;
							}
							else
							{
								back_bgm = Velroren.SndDrv.old_bgm_no;
							}
						}
						else
						{
							next_bgm_fukki = 0;
						}
						if (Velroren.SndDrv.init_flg != 0)
						{
							Velroren.SndDrv.se_stop(-1);
						}
						Velroren.SndDrv.snd_table_release(1);
						System.Threading.Thread.Sleep(10);
						Velroren.SndDrv.snd_table_release(0);
					}
					focus_pause_snd_req = 1;
				}
			}
		}
		else
		{
			FieldManagerOnGame = 1;
			if (focus_pause != 0)
			{
				focus_status = 1;
				focus_pause = 0;
				focus_pause_bgm_wait = 10;
				if (focus_pause_snd_req == 1)
				{
					focus_pause_snd_req = 2;
				}
			}
		}
	}

	//アプリの一時停止/解除が変わった場合の処理
	void OnApplicationPause(bool pause)
	{
		OnApplicationPauseSub(pause);
	}
	public static void OnApplicationPauseSub(bool pause)
	{
		pause_draw_fill_cnt = 0;
		var wait1 = 0;
		next_pause_on = 0;

		pause_ad_req_init_flg = 1;

		if (pause)
		{
			focus_status = 0;
			pause_render_flg = 1;	// 停止状態移行開始
			if (Glb.Wk.game_system != null)
			{
				Glb.Wk.game_system.map_img_set_flg = -1;	// マップ画像生成待ち
				drender_wait();
				drender_wait();
				drender_wait();
				OnApplicationFocusSub(false);
				pause_render_flg = 2;	// 停止状態移行開始
				drender_wait();
			}
			System.Threading.Thread.Sleep(100);
			if (Glb.Wk.game_system != null && Glb.Wk.game_system.map_img_set_flg == -1)
			{
				Glb.Wk.game_system.btl_fbx_tex_release(Glb.Wk.game_system.gameLibWork);
				Glb.Wk.game_system.map_img_free(Glb.Wk.game_system.gameLibWork);
				Glb.Wk.game_system.map_img_set_flg = -2;
			}
		}
		else
		{
			OnApplicationFocusSub(true);
			focus_status = 1;
			pause_render_flg = 4;	// 停止状態解除開始
			drender_wait();
		}

		pause_draw_cnt = 10;
		render_wait_flg = 0;
		render_wait_flg_pre = 0;

		if (Glb.Wk.game_system != null)
		{
			if (pause)
			{
				if (Glb.Wk.game_system.gameLibWork.suspendTime == 0)
				{
					Glb.Wk.game_system.gameLibWork.suspendTime = Glb.Wk.game_system.currentTimeMillis();
				}
			}
			else
			{
				// 減らされたテクスチャ生成
				if (Glb.Wk.game_system.map_img_set_flg < 0)
				{
					Glb.Wk.game_system.map_img_set_flg = 1;
					Glb.Wk.game_system.map_img_set_cnt = 0;
				}
				if (Glb.Wk.game_system.gameLibWork.startGameTime == 0)
				{
					Glb.Wk.game_system.gameLibWork.suspendTime = 0;
				}
			}
		}

		System.Threading.Thread.Sleep(1);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		Resources.UnloadUnusedAssets();
		System.Threading.Thread.Sleep(2);
		pause_draw_cnt = 3;

		if (pause)
		{
			sys_pause_flg = 1;
		}
		else
		{
			pause_render_flg = 0;
			sys_pause_flg = 0;
		}
		sys_pause_cnt = 1000;
	}

	public static void makeGameObject(int no, string name, string extension = "fbx")
	{
		try
		{
			deleteGameObject(no, 0);
			if (assetBundleResources != null)
			{
				gobj3d_tbl[no] = assetBundleResources.LoadAsset(getFileNameAssetBundleResources(name) + "." + extension) as GameObject;
			}
			else
			{
				gobj3d_tbl[no] = Resources.Load(name) as GameObject;
			}
		}
		catch (Exception e)
		{
		}
	}

	public static void deleteGameObject(int no, int mode)
	{
		if (mode != -1)
		{
			if (gobj3d_tbl[no] != null && mode == 0)
			{
				gobj3d_tbl[no] = null;
				res_unload_req_flg = 1;
				Glb.Wk.game_system.cobj_data_del_flg[no] = false;
				keep_read_fbx_name[no] = "";
				cobj_ply_motion_name[no] = "";
			}
			else if (Glb.Wk.game_system.tex_tbl[no] != null && mode == 1)
			{
				Glb.Wk.game_system.tex_tbl[no] = null;
				res_unload_req_flg = 1;
				Glb.Wk.game_system.cobj_tex_del_flg[no] = false;
				Glb.Wk.game_system.keep_read_tex_name[no] = "";
			}
		}
		else
		{
			int i;
			var is_destroy = 0;
			for (i = 100; i < 300; i++)
			{
				if (Glb.Wk.game_system.cobj_tex_del_flg[i] == true)
				{
					if (Glb.Wk.game_system.tex_tbl[i] != null)
					{
						if (i < 108 || i > 137)
						{
							Resources.UnloadAsset(Glb.Wk.game_system.tex_tbl[i]);
						}
						Glb.Wk.game_system.tex_tbl[i] = null;
						is_destroy = 1;
					}
					Glb.Wk.game_system.cobj_tex_del_flg[i] = false;
					Glb.Wk.game_system.keep_read_tex_name[i] = "";
				}
			}
			for (i = 0; i < 169; i++)
			{
				if (Glb.Wk.game_system.cobj_data_del_flg[i] == true)
				{
					if (gobj3d_tbl[i] != null)
					{
						gobj3d_tbl[i] = null;
						is_destroy = 1;
					}
					if (cobj_data_obj[i] != null)
					{
						if (i < 15)
						{
							obj_animator[i] = null;
						}
						obj_renderer[i] = null;
						obj_color[i] = Color.black;
						Destroy(cobj_data_obj[i]);
						cobj_data_obj[i] = null;
						is_destroy = 1;
					}
					Glb.Wk.game_system.cobj_data_del_flg[i] = false;
					keep_read_fbx_name[i] = "";
					cobj_ply_motion_name[i] = "";
				}
			}
			if (is_destroy != 0)
			{
				res_unload_req_flg = 1;
				emy_tex_png_flg = false;
			}
		}
		return;
	}

	public static int fbx_read_chk(string fname)
	{
		int i;
		var ret = -1;
		for (i = 0; i < 300; i++)
		{
			if (string.Compare(keep_read_fbx_name[i], fname) == 0)
			{
				ret = i;
				break;
			}
		}
		return (ret);
	}

	public static void fbx_data_read(int obj_idx, string fname, string extension = "fbx")
	{
		int data_exsit;
		data_exsit = fbx_read_chk(fname);
		if (data_exsit == -1)
		{
			makeGameObject(obj_idx, fname, extension);
			data_exsit = obj_idx;
			if (gobj3d_tbl[data_exsit] != null)
			{
				keep_read_fbx_name[data_exsit] = fname;
			}
		}
		if (gobj3d_tbl[data_exsit] != null)
		{
			cobj_data_obj[obj_idx] = Instantiate(gobj3d_tbl[data_exsit]);
			setMaterialsAssetBundleResources(cobj_data_obj[obj_idx]);
		}
		Glb.Wk.game_system.cobj_data_del_flg[obj_idx] = false;
		Glb.Wk.game_system.cobj_ani_tim[obj_idx] = 0;
		Glb.Wk.game_system.cobj_ani_st[obj_idx] = 0;
		Glb.Wk.game_system.cobj_ani_stop[obj_idx] = 0;
		Glb.Wk.game_system.cobj_ani_loop_flg[obj_idx] = false;
		Glb.Wk.game_system.cobj_req_cnt[obj_idx] = -1;
		Glb.Wk.game_system.cobj_req_layer[obj_idx] = -1;
		return;
	}

	public static void obj_parent_set(int chr_obj_idx, int wep_obj_idx, string pname)
	{
		int idx;
		if (cobj_data_obj[chr_obj_idx] != null)
		{
			Transform[] objs = cobj_data_obj[chr_obj_idx].GetComponentsInChildren<Transform>();
			int obj_len = objs.Length;
			for (idx = 0; idx < obj_len; idx++)
			{
				if (String.Compare(objs[idx].gameObject.name, pname) == 0)
				{
					if (cobj_data_obj[wep_obj_idx] != null)
					{
						cobj_data_obj[wep_obj_idx].transform.parent = objs[idx];
						cobj_data_obj[wep_obj_idx].transform.rotation = new Quaternion(0, 0, 0, 0);
						cobj_data_obj[wep_obj_idx].transform.localPosition = new Vector3(0.00f, 0, 0);
						cobj_data_obj[wep_obj_idx].transform.localScale = new Vector3(1f, 1f, 1);
					}
					break;
				}
			}
		}
	}

	public static int tex_name_to_no(string name, string prefab_name = null, string parent_name = null)
	{
		int cou;
		int cou1;
		int pos1, pos;
		int len;
		int hit_flg;
		int first_flg;
		string[][] chk = {
		new[] {RENTALIN.TEXT.no3640}
		,new[] {RENTALIN.TEXT.no3641}
		,new[] {RENTALIN.TEXT.no3642}
		,new[] {RENTALIN.TEXT.no3643}
		,new[] {RENTALIN.TEXT.no3644}
		,new[] {RENTALIN.TEXT.no3645}
		,new[] {RENTALIN.TEXT.no3646}
		,new[] {RENTALIN.TEXT.no3647}
		,new[] {RENTALIN.TEXT.no3648}
		,new[] {RENTALIN.TEXT.no3649}
		,new[] {RENTALIN.TEXT.no3650}
		,new[] {RENTALIN.TEXT.no3651}
		,new[] {RENTALIN.TEXT.no3652}
		,new[] {RENTALIN.TEXT.no3653}
		,new[] {RENTALIN.TEXT.no3654}
		,new[] {RENTALIN.TEXT.no3655}
		,new[] {RENTALIN.TEXT.no3656}
		,new[] {RENTALIN.TEXT.no3657}
		,new[] {RENTALIN.TEXT.no3658}
		,new[] {RENTALIN.TEXT.no3659}
		,new[] {RENTALIN.TEXT.no3660}
		,new[] {RENTALIN.TEXT.no3661}
		,new[] {RENTALIN.TEXT.no3662}
		,new[] {RENTALIN.TEXT.no3663}
		,new[] {RENTALIN.TEXT.no3664}
		,new[] {RENTALIN.TEXT.no3665}
		,new[] {RENTALIN.TEXT.no3666}
		,new[] {RENTALIN.TEXT.no3667}
		,new[] {RENTALIN.TEXT.no3668}
		,new[] {RENTALIN.TEXT.no3669}
		,new[] {RENTALIN.TEXT.no3670}
		,new[] {RENTALIN.TEXT.no3671}
		,new[] {RENTALIN.TEXT.no3672}
		,new[] {RENTALIN.TEXT.no3673}
		,new[] {RENTALIN.TEXT.no3674}
		,new[] {RENTALIN.TEXT.no3675}
		,new[] {RENTALIN.TEXT.no3676, RENTALIN.TEXT.no3677}
		,new[] {RENTALIN.TEXT.no3678, RENTALIN.TEXT.no3679}
		,new[] {RENTALIN.TEXT.no3680, RENTALIN.TEXT.no3681}
		,new[] {RENTALIN.TEXT.no3682, RENTALIN.TEXT.no3683}
		,new[] {RENTALIN.TEXT.no3684, RENTALIN.TEXT.no3685}
		,new[] {RENTALIN.TEXT.no3686, RENTALIN.TEXT.no3687}
		,new[] {RENTALIN.TEXT.no3688, RENTALIN.TEXT.no3689}
		,new[] {RENTALIN.TEXT.no3690, RENTALIN.TEXT.no3691}
		,new[] {RENTALIN.TEXT.no3692, RENTALIN.TEXT.no3693}
		,new[] {RENTALIN.TEXT.no3694, RENTALIN.TEXT.no3695}
		,new[] {RENTALIN.TEXT.no3696, RENTALIN.TEXT.no3697}
		,new[] {RENTALIN.TEXT.no3698, RENTALIN.TEXT.no3699}
		,new[] {RENTALIN.TEXT.no3700, RENTALIN.TEXT.no3701}
		,new[] {RENTALIN.TEXT.no3702, RENTALIN.TEXT.no3703}
		,new[] {RENTALIN.TEXT.no3704, RENTALIN.TEXT.no3705}
		,new[] {RENTALIN.TEXT.no3706, RENTALIN.TEXT.no3707, RENTALIN.TEXT.no3708, RENTALIN.TEXT.no3709}
		,new[] {RENTALIN.TEXT.no3710, RENTALIN.TEXT.no3711, RENTALIN.TEXT.no3712}
		,new[] {RENTALIN.TEXT.no3713, RENTALIN.TEXT.no3714}
		,new[] {RENTALIN.TEXT.no3715, RENTALIN.TEXT.no3716, RENTALIN.TEXT.no3717}
		,new[] {RENTALIN.TEXT.no3718, RENTALIN.TEXT.no3719}
		,new[] {RENTALIN.TEXT.no3720, RENTALIN.TEXT.no3721, RENTALIN.TEXT.no3722, RENTALIN.TEXT.no3723, RENTALIN.TEXT.no3724, RENTALIN.TEXT.no3725, RENTALIN.TEXT.no3726}
		,new[] {RENTALIN.TEXT.no3727, RENTALIN.TEXT.no3728, RENTALIN.TEXT.no3729, RENTALIN.TEXT.no3730, RENTALIN.TEXT.no3731}
		,new[] {RENTALIN.TEXT.no3732, RENTALIN.TEXT.no3733, RENTALIN.TEXT.no3734}
		,new[] {RENTALIN.TEXT.no3735, RENTALIN.TEXT.no3736}
		,new[] {RENTALIN.TEXT.no3737, RENTALIN.TEXT.no3738}
		,new[] {RENTALIN.TEXT.no3739, RENTALIN.TEXT.no3740}
		,new[] {RENTALIN.TEXT.no3741, RENTALIN.TEXT.no3742}
		,new[] {RENTALIN.TEXT.no3743, RENTALIN.TEXT.no3744, RENTALIN.TEXT.no3745, RENTALIN.TEXT.no3746}
		,new[] {RENTALIN.TEXT.no3747, RENTALIN.TEXT.no3748, RENTALIN.TEXT.no3749, RENTALIN.TEXT.no3750}
		,new[] {RENTALIN.TEXT.no3751, RENTALIN.TEXT.no3752, RENTALIN.TEXT.no3753, RENTALIN.TEXT.no3754}
		,new[] {RENTALIN.TEXT.no3755, RENTALIN.TEXT.no3756, RENTALIN.TEXT.no3757, RENTALIN.TEXT.no3758}
		,new[] {RENTALIN.TEXT.no3759, RENTALIN.TEXT.no3760, RENTALIN.TEXT.no3761}
		,new[] {RENTALIN.TEXT.no3762, RENTALIN.TEXT.no3763, RENTALIN.TEXT.no3764}
		,new[] {RENTALIN.TEXT.no3765, RENTALIN.TEXT.no3766}
		,new[] {RENTALIN.TEXT.no3767, RENTALIN.TEXT.no3768}
		,new[] {RENTALIN.TEXT.no3769, RENTALIN.TEXT.no3770, RENTALIN.TEXT.no3771}
		,new[] {RENTALIN.TEXT.no3772, RENTALIN.TEXT.no3773}
		,new[] {RENTALIN.TEXT.no3774, RENTALIN.TEXT.no3775}
		,new[] {RENTALIN.TEXT.no3776, RENTALIN.TEXT.no3777}
		,new[] {RENTALIN.TEXT.no3778, RENTALIN.TEXT.no3779}
		,new[] {RENTALIN.TEXT.no3780, RENTALIN.TEXT.no3781}
		,new[] {RENTALIN.TEXT.no3782, RENTALIN.TEXT.no3783}
		,new[] {RENTALIN.TEXT.no3784, RENTALIN.TEXT.no3785, RENTALIN.TEXT.no3786, RENTALIN.TEXT.no3787}
		,new[] {RENTALIN.TEXT.no3788, RENTALIN.TEXT.no3789, RENTALIN.TEXT.no3790, RENTALIN.TEXT.no3791}
		,new[] {RENTALIN.TEXT.no3792, RENTALIN.TEXT.no3793, RENTALIN.TEXT.no3794, RENTALIN.TEXT.no3795}
		,new[] {RENTALIN.TEXT.no3796, RENTALIN.TEXT.no3797}
		,new[] {RENTALIN.TEXT.no3798, RENTALIN.TEXT.no3799}
		,new[] {RENTALIN.TEXT.no3800, RENTALIN.TEXT.no3801}
		,new[] {RENTALIN.TEXT.no3802, RENTALIN.TEXT.no3803}
		,new[] {RENTALIN.TEXT.no3804, RENTALIN.TEXT.no3805, RENTALIN.TEXT.no3806}
		,new[] {RENTALIN.TEXT.no3807, RENTALIN.TEXT.no3808}
		,new[] {RENTALIN.TEXT.no3809, RENTALIN.TEXT.no3810}
		,new[] {RENTALIN.TEXT.no3811, RENTALIN.TEXT.no3812}
		,new[] {RENTALIN.TEXT.no3813, RENTALIN.TEXT.no3814}
		,new[] {RENTALIN.TEXT.no3815, RENTALIN.TEXT.no3816}
		,new[] {RENTALIN.TEXT.no3817, RENTALIN.TEXT.no3818}
		,new[] {RENTALIN.TEXT.no3819, RENTALIN.TEXT.no3820}
		,new[] {RENTALIN.TEXT.no3821, RENTALIN.TEXT.no3822}
		,new[] {RENTALIN.TEXT.no3823, RENTALIN.TEXT.no3824}
		,new[] {RENTALIN.TEXT.no3825, RENTALIN.TEXT.no3826}
		,new[] {RENTALIN.TEXT.no3827, RENTALIN.TEXT.no3828}
		,new[] {RENTALIN.TEXT.no3829, RENTALIN.TEXT.no3830}
		,new[] {RENTALIN.TEXT.no3831, RENTALIN.TEXT.no3832}
		,new[] {RENTALIN.TEXT.no3833, RENTALIN.TEXT.no3834}
		,new[] {RENTALIN.TEXT.no3835, RENTALIN.TEXT.no3836}
		,new[] {RENTALIN.TEXT.no3837, RENTALIN.TEXT.no3838}
		,new[] {RENTALIN.TEXT.no3839, RENTALIN.TEXT.no3840}
		,new[] {RENTALIN.TEXT.no3841, RENTALIN.TEXT.no3842}
		,new[] {RENTALIN.TEXT.no3843, RENTALIN.TEXT.no3844}
		,new[] {RENTALIN.TEXT.no3845, RENTALIN.TEXT.no3846}
		,new[] {RENTALIN.TEXT.no3847, RENTALIN.TEXT.no3848}
		,new[] {RENTALIN.TEXT.no3849, RENTALIN.TEXT.no3850}
		,new[] {RENTALIN.TEXT.no3851, RENTALIN.TEXT.no3852}
		,new[] {RENTALIN.TEXT.no3853, RENTALIN.TEXT.no3854}
		,new[] {RENTALIN.TEXT.no3855, RENTALIN.TEXT.no3856}
		,new[] {RENTALIN.TEXT.no3857, RENTALIN.TEXT.no3858}
		,new[] {RENTALIN.TEXT.no3859, RENTALIN.TEXT.no3860}
		,new[] {RENTALIN.TEXT.no3861, RENTALIN.TEXT.no3862, RENTALIN.TEXT.no3863}
		,new[] {RENTALIN.TEXT.no3864, RENTALIN.TEXT.no3865}
		,new[] {RENTALIN.TEXT.no3866, RENTALIN.TEXT.no3867}
		,new[] {RENTALIN.TEXT.no3868, RENTALIN.TEXT.no3869}
		,new[] {RENTALIN.TEXT.no3870, RENTALIN.TEXT.no3871}
		,new[] {RENTALIN.TEXT.no3872, RENTALIN.TEXT.no3873}
		,new[] {RENTALIN.TEXT.no3874, RENTALIN.TEXT.no3875}
		,new[] {RENTALIN.TEXT.no3876, RENTALIN.TEXT.no3877}
		,new[] {RENTALIN.TEXT.no3878, RENTALIN.TEXT.no3879, RENTALIN.TEXT.no3880, RENTALIN.TEXT.no3881}
		,new[] {RENTALIN.TEXT.no3882, RENTALIN.TEXT.no3883, RENTALIN.TEXT.no3884}
		,new[] {RENTALIN.TEXT.no3885, RENTALIN.TEXT.no3886}
		,new[] {RENTALIN.TEXT.no3887, RENTALIN.TEXT.no3888}
		,new[] {RENTALIN.TEXT.no3889, RENTALIN.TEXT.no3890}
		,new[] {RENTALIN.TEXT.no3891, RENTALIN.TEXT.no3892}
		,new[] {RENTALIN.TEXT.no3893, RENTALIN.TEXT.no3894}
		,new[] {RENTALIN.TEXT.no3895, RENTALIN.TEXT.no3896}
		,new[] {RENTALIN.TEXT.no3897, RENTALIN.TEXT.no3898}
		,new[] {RENTALIN.TEXT.no3899, RENTALIN.TEXT.no3900}
		,new[] {RENTALIN.TEXT.no3901, RENTALIN.TEXT.no3902}
		,new[] {RENTALIN.TEXT.no3903, RENTALIN.TEXT.no3904}
		,new[] {RENTALIN.TEXT.no3905, RENTALIN.TEXT.no3906, RENTALIN.TEXT.no3907}
		,new[] {RENTALIN.TEXT.no3908, RENTALIN.TEXT.no3909, RENTALIN.TEXT.no3910}
		,new[] {RENTALIN.TEXT.no3911, RENTALIN.TEXT.no3912}
		,new[] {RENTALIN.TEXT.no3913, RENTALIN.TEXT.no3914}
		,new[] {RENTALIN.TEXT.no3915, RENTALIN.TEXT.no3916}
		,new[] {RENTALIN.TEXT.no3917, RENTALIN.TEXT.no3918, RENTALIN.TEXT.no3919, RENTALIN.TEXT.no3920}
		,new[] {RENTALIN.TEXT.no3921, RENTALIN.TEXT.no3922, RENTALIN.TEXT.no3923, RENTALIN.TEXT.no3924}
		,new[] {RENTALIN.TEXT.no3925, RENTALIN.TEXT.no3926, RENTALIN.TEXT.no3927}
		,new[] {RENTALIN.TEXT.no3928, RENTALIN.TEXT.no3929}
		,new[] {RENTALIN.TEXT.no3930, RENTALIN.TEXT.no3931}
		,new[] {RENTALIN.TEXT.no3932, RENTALIN.TEXT.no3933, RENTALIN.TEXT.no3934}
		,new[] {RENTALIN.TEXT.no3935, RENTALIN.TEXT.no3936}
		,new[] {RENTALIN.TEXT.no3937, RENTALIN.TEXT.no3938}
		,new[] {RENTALIN.TEXT.no3939, RENTALIN.TEXT.no3940}
		,new[] {RENTALIN.TEXT.no3941, RENTALIN.TEXT.no3942}
		,new[] {RENTALIN.TEXT.no3943, RENTALIN.TEXT.no3944}
		,new[] {RENTALIN.TEXT.no3945, RENTALIN.TEXT.no3946}
		,new[] {RENTALIN.TEXT.no3947, RENTALIN.TEXT.no3948}
		,new[] {RENTALIN.TEXT.no3949, RENTALIN.TEXT.no3950, RENTALIN.TEXT.no3951}
		,new[] {RENTALIN.TEXT.no3952, RENTALIN.TEXT.no3953, RENTALIN.TEXT.no3954}
		,new[] {RENTALIN.TEXT.no3955, RENTALIN.TEXT.no3956, RENTALIN.TEXT.no3957}
		,new[] {RENTALIN.TEXT.no3958, RENTALIN.TEXT.no3959, RENTALIN.TEXT.no3960}
		,new[] {RENTALIN.TEXT.no3961, RENTALIN.TEXT.no3962}
	};
		int[] num = {
		100, 101, 102, 103, 138, 138, 138, 138, 138, 138, 138, 139, 139, 139, 139, 139
		, 139, 139, 140, 140, 140, 140, 140, 140, 140, 141, 141, 141, 141, 141, 141, 141
		, 143, 144, 145, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 158, 159
		, 160, 161, 162, 108, 114, 108, 108, 114, 108, 114, 108, 114, 108, 108, 108, 108
		, 108, 114, 108, 114, 108, 114, 108, 108, 108, 108, 108, 114, 120, 126, 108, 114
		, 120, 108, 114, 120, 126, 108, 114, 108, 108, 114, 120, 108, 108, 114, 108, 114
		, 120, 108, 108, 114, 120, 108, 114, 120, 108, 114, 120, 126, 108, 114, 120, 108
		, 114, 108, 114, 120, 114, 120, 108, 114, 120, 108, 114, 120, 114, 120, 126, 132
		, 108, 114, 120, 108, 114, 108, 114, 120, 120, 126, 108, 114, 120, 108, 114, 120
		, 108, 114, 108, 114, 108, 114, 120, 108, 114, 120, 126, 108
	};

		len = chk.Length;

		pos = name.IndexOf("(Instance)");
		if (pos >= 0)
		{
			name = name.Substring(0, pos);
		}

		if (prefab_name != null)
		{
			pos = prefab_name.IndexOf("(Clone)");
			if (pos >= 0)
			{
				prefab_name = prefab_name.Substring(0, pos);
			}
		}

		for (cou = 0; cou < len; cou++)
		{
			hit_flg = 1;
			first_flg = 1;
			if (prefab_name != null && chk[cou].Length > 1 && chk[cou][1].IndexOf("relation") < 0)
			{	// prefab_nameによるチェック
				for (cou1 = 1; cou1 < chk[cou].Length; cou1++)
				{
					if (prefab_name.Equals(chk[cou][cou1], StringComparison.OrdinalIgnoreCase))
					{
						break;
					}
				}
				if (cou1 >= chk[cou].Length)
				{
					hit_flg = 0;
				}
			}
			if (parent_name != null && chk[cou].Length > 1)
			{	// parent_nameによるチェック
				pos1 = chk[cou][1].IndexOf(":");
				if (pos1 >= 0)
				{
					for (cou1 = 1; cou1 < chk[cou].Length; cou1++)
					{
						string pt;
						if (cou1 == 1)
						{
							pt = chk[cou][cou1].Substring(pos1 + 1);
						}
						else
						{
							pt = chk[cou][cou1];
						}
						if (parent_name.IndexOf(pt) >= 0)
						{
							break;
						}
					}
					if (cou1 >= chk[cou].Length)
					{
						hit_flg = 0;
					}
				}
			}
			if (hit_flg != 0 && name.Equals(chk[cou][0], StringComparison.OrdinalIgnoreCase))
			{
				return num[cou];
			}
		}

		return -1;
	}

	public static void set_material(int cobj_num, int tex_num, int dblend, int flg, int reset_mode)
	{
		int i, j;

		Renderer[] Rs;
		int conv_type = dblend >> 4;

		int data_on = 0;
		int div_mat_compare;
		int noload_edit_flg = 0;

		int col, blend_alpha;

		if (flg == 1) {
			col = 1;
			blend_alpha = 2;
		} else {
			col = 0;
			blend_alpha = 0;
		}


		div_mat_compare = 1;

		if (cobj_data_obj[cobj_num] != null)
		{
			Rs = cobj_data_obj[cobj_num].GetComponentsInChildren<Renderer>(); // Game Object
			for (i = 0; i < Rs.Length; i++)
			{
				Material[] wok_Materials = Rs[i].materials;
				for (j = 0; j < Rs[i].materials.Length; j++)
				{
					if (tex_num != -1)
					{
						if (tex_num >= 0)
						{
							data_on = tex_num;
						}
						else if (tex_num <= -2)
						{
							try
							{
								data_on = tex_name_to_no(Rs[i].materials[j].name, cobj_data_obj[cobj_num].transform.name, Rs[i].transform.parent.name);
							}
							catch (Exception e)
							{
								Debug.LogError("## マテリアル名変換エラー XXXX");
								noload_edit_flg = 1;
							}
							if (data_on >= 0)
							{
								data_on += ((-tex_num) - 2);
							}
						}
					}

					if (data_on >= 0)
					{
						try
						{
							if (Glb.Wk.game_system.tex_tbl[data_on] != null)
							{
								Texture2D Texture = Instantiate(Glb.Wk.game_system.tex_tbl[data_on]);
								wok_Materials[j].SetTexture("_MainTex", Texture);
								wok_Materials[j].SetTexture("_MainTexR", Texture);
								wok_Materials[j].SetTexture("_MainTexL", Texture);
								wok_Materials[j].SetTexture("_MainTexU", Texture);
							}
						}
						catch (Exception e)
						{
							Debug.LogError("## Texture　エラー XXXX");
							noload_edit_flg = 1;
						}
					}
				}
				if (noload_edit_flg == 0)
				{
					Rs[i].materials = wok_Materials;
				}
			}
		}
		return;
	}

	public static void set_material_obj(GameObject obj, int model_idx, int col)
	{
		int i, j;
		Renderer[] Rs;
		Material[] wok_Materials;
		int data = 0;
		int data_col = 0;
		int noload_edit_flg = 0;

		if (obj != null)
		{
			Rs = obj.GetComponentsInChildren<Renderer>(); // Game Object
			for (i = 0; i < Rs.Length; i++)
			{
				wok_Materials = Rs[i].materials;
				for (j = 0; j < Rs[i].materials.Length; j++)
				{
					Texture2D t2d;

					try
					{
						data = tex_name_to_no(Rs[i].materials[j].name, obj.transform.name);
						if (data == 108)
						{
							data_col = 0;
						}
						else
						{
							data_col = 1;
						}
					}
					catch (Exception e)
					{
						Debug.LogError("## マテリアル名変換エラー XXXX");
						noload_edit_flg = 1;
					}

					if (data >= 0 && noload_edit_flg == 0 && data_col < Glb.Wk.game_system.btl_mon_tex_tbl[model_idx][col].Length)
					{
						string out_fname = Glb.Wk.game_system.btl_mon_tex_tbl[model_idx][col][data_col];
						if (assetBundleResources != null)
						{
							t2d = assetBundleResources.LoadAsset(getFileNameAssetBundleResources(out_fname) + ".png") as Texture2D;
						}
						else
						{
							t2d = Resources.Load(out_fname) as Texture2D;
						}
						try
						{
							if (t2d != null)
							{
								wok_Materials[j].SetTexture("_MainTex", t2d);
								wok_Materials[j].SetTexture("_MainTexR", t2d);
								wok_Materials[j].SetTexture("_MainTexL", t2d);
								wok_Materials[j].SetTexture("_MainTexU", t2d);
							}
							else
							{
								noload_edit_flg = 1;
							}
						}
						catch (Exception e)
						{
							Debug.LogError("## Texture　エラー XXXX");
							noload_edit_flg = 1;
						}
					}
				}
				if (noload_edit_flg == 0)
				{
					Rs[i].materials = wok_Materials;
				}
			}
		}
		return;
	}

	//
	// 明示的なコルーチンメイク呼出し
	//
	private void coroutine_make()
	{
		Glb.Wk.game_system.coroutine_pha = 1;
		switch (Glb.Wk.game_system.coroutine_make_flg)
		{
			case 1:
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				StartCoroutine(Glb.Wk.game_system.coroutine_map_res_read(Glb.Wk.game_system.gameLibWork));
				break;
			case 2:
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				Glb.Wk.game_system.coroutine_pha = 2;
				StartCoroutine(Glb.Wk.game_system.coroutine_map_res_read(Glb.Wk.game_system.gameLibWork));
				break;
			case 3:
				StartCoroutine(Glb.Wk.game_system.coroutine_data_download(Glb.Wk.game_system.gameLibWork));
				break;
			case 4:
				StartCoroutine(Glb.Wk.game_system.coroutine_data_chk(Glb.Wk.game_system.gameLibWork));
				break;
			case 5:
				StartCoroutine(Glb.Wk.game_system.coroutine_ver_download(Glb.Wk.game_system.gameLibWork));
				break;
		}
	}

	////////////////////////
	// Webview
	////////////////////////
	private void webViewReqProc(string url, int wl, int wt, int wr, int wd)
	{
		if (webViewObject == null)
		{
			webViewObject = gameObject.AddComponent<WebViewObject>();
			webViewObject.WebViewBundleNameSet(Glb.Wk.game_system.pack_name);
			webViewObject.Init();
			webViewObject.LoadURL(url);
			webViewObject.SetMargins(wl, wt, wr, wd);
			webViewObject.SetScrollable(true);

			webViewObject.SetVisibility(true);

			switch (Application.platform)
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.IPhonePlayer:
					webViewObject.EvaluateJS(
						RENTALIN.TEXT.no3977
						+ RENTALIN.TEXT.no3978
						+ RENTALIN.TEXT.no3979
						+ RENTALIN.TEXT.no3980
						+ RENTALIN.TEXT.no3981
						+ RENTALIN.TEXT.no3982
						+ RENTALIN.TEXT.no3983
						+ RENTALIN.TEXT.no3984
						+ RENTALIN.TEXT.no3985
						+ RENTALIN.TEXT.no3986
						+ RENTALIN.TEXT.no3987
					);
					break;
			}

			webViewObject.EvaluateJS(
					RENTALIN.TEXT.no3988
				+ RENTALIN.TEXT.no3989
				+ RENTALIN.TEXT.no3990
				+ RENTALIN.TEXT.no3991
				+ RENTALIN.TEXT.no3992
			);
		}
	}
	private void webViewExitProc()
	{
		if (webViewObject != null)
		{
			webViewObject.SetVisibility(false);
			Destroy(webViewObject);
			webViewObject = null;
		}
	}
	private void webViewPageUpProc()
	{
	}
	private void webViewPageDownProc()
	{
	}
	private void webViewInit()
	{
		webViewCtrlIdx = 0;
		webViewCtrlSubIdx = 0;
	}
	private void webViewCtrl()
	{
		if (webViewCtrlIdx == 1)
		{
			webViewReqProc(webView_url, webView_ml, webView_mt, webView_mr, webView_md);
			webViewCtrlIdx = 0;
		}
		else if (webViewCtrlIdx == 2)
		{
			webViewExitProc();
			webViewCtrlIdx = 0;
		}
		else if (webViewCtrlSubIdx == 1)
		{
			webViewPageUpProc();
			webViewCtrlSubIdx = 0;
		}
		else if (webViewCtrlSubIdx == 2)
		{
			webViewPageDownProc();
			webViewCtrlSubIdx = 0;
		}
	}
	// *** public 宣言 ***
	public static void webViewReq(string url, int wl, int wt, int wr, int wd)
	{
		webView_url = url;
		webView_ml = wl;
		webView_mt = wt;
		webView_mr = wr;
		webView_md = wd;

		// enforces of effect  for public function.
		// e.g webViewReqProc Call of Other thread.
		webViewCtrlIdx = 1;
	}
	public static void webViewExit()
	{
		webViewCtrlIdx = 2;
	}
	public static void webViewPageUp()
	{
		webViewCtrlSubIdx = 1;
	}
	public static void webViewPageDown()
	{
		webViewCtrlSubIdx = 2;
	}

	////////////////////////
	// Eula                //
	////////////////////////
	private void initEula()
	{
	}
	private void eulaInit()
	{
		try
		{
			if (eulaAndroid == null)
			{
				using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					eulaAndroid = new AndroidJavaObject("org.cocos2d.libcspandroid.Eula", activity );
				}
			}
		}
		catch (Exception e)
		{
		}
	}
	public static bool eulaCheck()
	{
		bool ret = false;
		try
		{
			if (eulaAndroid != null)
			{
				ret = eulaAndroid.Call<bool>("isEULAAccepted");
			}
		}
		catch (Exception e)
		{
		}
		return ret;
	}
	public static void eulaCheckOK()
	{
		if (eulaAndroid != null)
		{
			eulaAndroid.Call("acceptEULA");
		}
	}
	public static string eulaVer()
	{
		string ret = "";
		if (eulaAndroid != null)
		{
			ret = eulaAndroid.Call<string>("eulaVer");
		}
		return ret;
	}
	public static void eulaView()
	{
		using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			using (var eulaDialogClass = new AndroidJavaClass("org.cocos2d.libcspandroid.EulaDialog"))
			{
				eulaDialogClass.CallStatic("showEULA", activity);
			}
		}
	}

	//
	public static void next_map_posi_set_old(int xw, int yw)
	{
		if (route_ctrl != null)
		{
			route_ctrl.route_old_pos.x = xw;
			route_ctrl.route_old_pos.y = yw;
		}
	}
	// Whether the route's point (ox, oy) is reached from (px, py), map units, in a straight line round no wall; true once the route has ended.
	public static bool next_map_posi_straight(int px, int py, int ox, int oy)
	{
		return route_ctrl == null || route_ctrl.isStraight(px / 30, py / 30, ox / 30, oy / 30);
	}

	public static Pnt.Point2D next_map_posi_ctrl(int xw, int yw)
	{
		if (next_goal_pos_init != 0)
		{
			goal_pos.x = goal_pos.y = -1;
		}
		next_pos.x = xw;
		next_pos.y = yw;

		xw /= 30;
		yw /= 30;

		int xw1;
		int yw1;
		if (next_goal_pos_init == 0)
		{
			xw1 = goal_pos.x - xw;
			if (xw1 < 0)
			{
				xw1 *= -1;
			}
			yw1 = goal_pos.y - yw;
			if (yw1 < 0)
			{
				yw1 *= -1;
			}
			if (xw1 <= 2 && yw1 <= 2 && next_goal_pos_init == 0)
			{
				if (goal_pos.x != -1 && goal_pos.y != -1)
				{
					if (root_map[goal_pos.x, goal_pos.y] == '&')
					{
						next_goal_pos_init = 1;
						next_pos.x = goal_pos.x * 30;
						next_pos.y = goal_pos.y * 30;
						return next_pos;
					}
				}
			}
		}

		if (next_goal_pos_init != 0)
		{
			next_pos.x = -1;
			next_pos.y = -1;
			return next_pos;
		}
		if (route_ctrl == null)
		{
			if (goal_pos.x != -1)
			{
				next_goal_pos_init = 1;
				next_pos.x = goal_pos.x * 30;
				next_pos.y = goal_pos.y * 30;
				return next_pos;
			}
			next_pos.x = -1;
			next_pos.y = -1;
			return next_pos;
		}

		if (map_ride_mode_old != 0 || map_goal_hit_place != 0)
		{
			if (goal_pos.x != -1)
			{
				next_pos.x = goal_pos.x * 30;
				next_pos.y = goal_pos.y * 30;

			}
			else
			{
				next_pos.x = -1;
				next_pos.y = -1;
				route_ctrl_init(0);
			}
			return next_pos;
		}

		if (route_ctrl != null)
		{
			if (people.finish_flg == 2)
			{
				if (people.final_goal.x != -1)
				{
					next_pos.x = people.final_goal.x;
					next_pos.y = people.final_goal.y;
				}
				else
				{
					next_pos.x = xw;
					next_pos.y = yw;
				}

				people = null;
				route_ctrl = null;
			}
			else
			{
				next_pos = people.update(xw, yw);
				people.move_add_record(xw, yw, next_pos.x, next_pos.y);
				if(people.finish_flg != 0) {
					people.finish_flg = 2;
				}
			}

			next_pos.x *= 30;
			next_pos.y *= 30;
		}

		return next_pos;
	}

	public static void route_ctrl_exec()
	{
		if (route_key_wait > 0)
		{
			route_key_wait--;
		}
	}

	public static int route_ctrl_init(int mode)
	{
		int b_init = 0;
		if (mode == 3)
		{
			if (route_ctrl != null)
			{
				return 1;
			}
			return 0;
		}
		if (route_ctrl != null)
		{
			route_ctrl = null;
		}
		if (people != null)
		{
			people = null;
		}
		map_goal_hit_place = 0;
		if (mode != 0)
		{

			route_map_num = -1;
			goal_pos.x = goal_pos.y = -1;
			next_goal_pos_init = 0;
			root_map_set_flg = 1;
			route_key_wait = 8;
		}
		return b_init;
	}

	public static int easy_map_chk(int x, int y, int addx, int addy)
	{
		if (x < 0 || y < 0 || map_ride_mode_old == -1)
		{
			return 1;
		}
		if (map_ride_mode_old != 0)
		{
			return 1;
		}
		int worp_mode;

		int bx, by;

		worp_mode = 0; //ワープジャンプ処理

		bx = x;
		by = y;


		x /= 30;
		y /= 30;

		x += addx;
		y += addy;

		int hit_idx = 0;
		if (root_map[x, y] != '#')
		{
			hit_idx++;
		}
		if (root_map[x + 1, y] != '#')
		{
			hit_idx++;
		}
		if (root_map[x, y + 1] != '#')
		{
			hit_idx++;
		}
		if (root_map[x + 1, y + 1] != '#')
		{
			hit_idx++;
		}
		if (hit_idx == 4)
		{
			return 1;
		}

		if (addy > 0)
		{
			worp_mode = 3;
			by++;
		}
		else if (addy < 0)
		{
			worp_mode = 1;
		}
		else if (addx < 0)
		{
			worp_mode = 2;
		}
		else if (addx > 0)
		{
			worp_mode = 0;
		}

		if (Glb.Wk.game_system.ply_jump_chk_sub(Glb.Wk.game_system.gameLibWork, bx, by, (sbyte)worp_mode, 1) != -1)
		{
			return 1;
		}

		return 0;
	}

	public static Pnt.Point2D next_map_posi_get(int px, int py, int ox, int oy, int chrid)
	{
		Pnt.Point2D ret = new Pnt.Point2D(0, 0);
		Pnt.Point2D my_pos = new Pnt.Point2D(0, 0);
		Pnt.Point2D goal_chk = new Pnt.Point2D(0, 0);

		Pnt.Point2D not_chk = new Pnt.Point2D(-1, -1);

		px = px / 60 * 60;
		py = py / 60 * 60;

		if (px == ox && py == oy)
		{
			return not_chk;
		}

		if (route_key_wait > 0)
		{
			return not_chk;
		}

		map_goal_hit_place = 0;


		int map_hit, hit_flg;

		map_hit = hit_flg = 0;

		// 移動先目標を超えた先に歩いた時、nullチェックの抜けが発生する防止処理
		next_goal_pos_init = 0;
		goal_pos.x = goal_pos.y = -1;

		px = px / 30 * 30;
		py = py / 30 * 30;
		ox = ox / 30 * 30;
		oy = oy / 30 * 30;

		not_chk = new Pnt.Point2D(ox, oy);

		int lenx, leny;

		// 設定は項目が多いので先にチェック
		int ride_mode = Glb.Wk.game_system.get_ride_num(Glb.Wk.game_system.gameLibWork);

		int map_changed = 0;
		if (ride_mode != map_ride_mode_old)
		{
			map_ride_mode_old = ride_mode;
			route_map_num = -1;	// マップの再作成フラグ
		}

		// マップ番号が変わっている場合、配置計算をやり直す。同じなら原則スキップする
		if (Glb.Wk.game_system.map_num_get(Glb.Wk.game_system.gameLibWork) != route_map_num || route_map_num == -1)
		{
			map_changed = 1;
			for (lenx = 0; lenx < 514; lenx++)
			{
				for (leny = 0; leny < 514; leny++)
				{
					root_map[lenx, leny] = '#';
				}
			}
		}
		route_map_num = Glb.Wk.game_system.map_num_get(Glb.Wk.game_system.gameLibWork);
		px /= 30;
		py /= 30;
		ox /= 30;
		oy /= 30;
		next_map_posi_set_old(-1, -1);	// 前の位置保存チェック対策

		goal_pos.x = ox;
		goal_pos.y = oy;
		not_chk.x = ox;
		not_chk.y = oy;

		// ワークチェック

		int now_work;

		now_work = Glb.Wk.game_system.map_worp_chk(Glb.Wk.game_system.gameLibWork, (short)(ox * 30), (short)(oy * 30));
		if (now_work != -1 || map_changed != 0)
		{
			map_changed = 0;
			root_map_worp_set = 1;
			root_map_set_flg = 1;
			int len_xx, len_yy, w_px, w_py;

			len_xx = Glb.Wk.game_system.gameLibWork.map_size_x;
			len_yy = Glb.Wk.game_system.gameLibWork.map_size_y;
			lenx = leny = 0;

			// 配置チェック関数の変更　ここから
			do
			{
				for (lenx = 0; lenx < len_xx; lenx++)
				{
					w_px = lenx * 2;
					for (leny = 0; leny < len_yy; leny++)
					{
						int hit_kind = 0;
						hit_flg = 0;
						w_py = leny * 2;
						if (now_work == -1 && route_map_num == 0)
						{
							if (Glb.Wk.game_system.map_worp_chk(Glb.Wk.game_system.gameLibWork, (short)(lenx * 60), (short)(leny * 60)) != -1)
							{
								if ((px * 30) != (lenx * 60) || (py * 30) != (leny * 60))
								{
									hit_kind = 1;
								}
							}
						}
						if (hit_flg == 0)
						{
							map_hit = Glb.Wk.game_system.map_hit_get(Glb.Wk.game_system.gameLibWork, 0, lenx, leny, 0);
							if (lenx < len_xx && leny < len_yy && (Glb.Wk.game_system.gameLibWork.map_dat_height[lenx][leny] & 0x0F) == 14)
							{
								hit_flg = 1;
							}
							else if (map_hit >= Glb.Wk.game_system.gameLibWork.atrWlk[1])
							{
								int check_mode = Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, lenx, leny);
								check_mode = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, check_mode);
								if (check_mode == -1)
								{
									hit_flg = 1;
								}
								else
								{
									hit_flg = check_mode + 10;
								}
							}
							else
							{
								int hit_idx;
								// キャラチェック
								hit_idx = Glb.Wk.game_system.chr_hit_chk3(Glb.Wk.game_system.gameLibWork, 0, (short)(lenx * 60), (short)(leny * 60));

								if (hit_idx >= 0)
								{
									hit_flg = 3;
								}
							}
						}
						if (hit_flg == 0 && hit_kind != 0)
						{
							hit_flg = 2;
						}

						if (hit_flg != 0)
						{
							if (hit_flg >= 10)
							{
								hit_flg -= 10;
								root_map[w_px, w_py] = char_map_hit_tbl[hit_flg, 0];
								root_map[w_px + 1, w_py] = char_map_hit_tbl[hit_flg, 1];
								root_map[w_px, w_py + 1] = char_map_hit_tbl[hit_flg, 2];
								root_map[w_px + 1, w_py + 1] = char_map_hit_tbl[hit_flg, 3];
							}
							else if (hit_flg == 2)
							{
								// 船以外の場合、ワープ地点は通行不可能
								if (route_map_num == 0)
								{
									root_map[w_px, w_py] = '#';
									root_map[w_px, w_py + 1] = '#';
									root_map[w_px + 1, w_py] = '#';
									root_map[w_px + 1, w_py + 1] = '#';
								}
								// 馬の場合、ワープ地点は通行不可能
								else if (map_ride_mode_old == 0)
								{
									root_map[w_px, w_py] = '#';
									root_map[w_px, w_py + 1] = '#';
									root_map[w_px + 1, w_py] = '#';
									root_map[w_px + 1, w_py + 1] = '#';
								}
								else
								{
									root_map[w_px, w_py] = ' ';
									root_map[w_px, w_py + 1] = ' ';
									root_map[w_px + 1, w_py] = ' ';
									root_map[w_px + 1, w_py + 1] = ' ';
								}
							}
							else if (hit_flg == 3)
							{
								// 乗り物
								if (map_ride_mode_old == 0)
								{
									root_map[w_px, w_py] = '&';
									root_map[w_px, w_py + 1] = '&';
									root_map[w_px + 1, w_py] = '&';
									root_map[w_px + 1, w_py + 1] = '&';
								}
								else
								{
									root_map[w_px, w_py] = ' ';
									root_map[w_px, w_py + 1] = ' ';
									root_map[w_px + 1, w_py] = ' ';
									root_map[w_px + 1, w_py + 1] = ' ';
								}
							}
							else if (map_ride_mode_old == 0)
							{
								root_map[w_px, w_py] = '#';
								root_map[w_px, w_py + 1] = '#';
								root_map[w_px + 1, w_py] = '#';
								root_map[w_px + 1, w_py + 1] = '#';
							}
							else
							{
								root_map[w_px, w_py] = ' ';
								root_map[w_px, w_py + 1] = ' ';
								root_map[w_px + 1, w_py] = ' ';
								root_map[w_px + 1, w_py + 1] = ' ';
							}
						}
						else
						{
							root_map[w_px, w_py] = ' ';
							root_map[w_px, w_py + 1] = ' ';
							root_map[w_px + 1, w_py] = ' ';
							root_map[w_px + 1, w_py + 1] = ' ';
						}
					}
				}
			} while (lenx < len_xx || leny < len_yy);

			// 行きどまりの通路封鎖
			for (lenx = 0; lenx < len_xx; lenx++)
			{
				w_px = lenx * 2;
				for (leny = 0; leny < len_yy; leny++)
				{
					int hit_flg_sub = 0;
					w_py = leny * 2;
					if (w_px >= 2 && root_map[w_px - 2, w_py] == ' ')
					{
						hit_flg_sub++;
					}
					if (w_py >= 2 && root_map[w_px, w_py - 2] == ' ')
					{
						hit_flg_sub++;
					}
					if (w_px < 514 && root_map[w_px + 2, w_py] == ' ')
					{
						hit_flg_sub++;
					}
					if (w_py < 514 && root_map[w_px, w_py + 2] == ' ')
					{
						hit_flg_sub++;
					}

					if (hit_flg_sub == 1 && root_map[w_px, w_py] == ' ')
					{
						root_map[w_px, w_py] = '%';
					}
				}
			}
			// 配置チェック関数の変更　ここまで
		}
		if (ox < 0 || oy < 0 || map_ride_mode_old != 0)
		{
			ox *= 30;
			oy *= 30;
			if (ox < 0)
			{
				ox = ox = ox + Glb.Wk.game_system.gameLibWork.map_size_x * 60;
			}
			if (oy < 0)
			{
				oy = oy = oy + Glb.Wk.game_system.gameLibWork.map_size_y * 60;
			}
			route_ctrl_init(0);
			goal_pos.x = ox / 30;
			goal_pos.y = oy / 30;
			not_chk.x = ox;
			not_chk.y = oy;
			return not_chk;
		}

		if (chrid == -1 && (root_map[ox, oy] != ' ' && root_map[ox, oy] != '%' || root_map[ox + 1, oy] != ' ' && root_map[ox + 1, oy] != '%' || root_map[ox, oy + 1] != ' ' && root_map[ox, oy + 1] != '%' || root_map[ox + 1, oy + 1] != ' ' && root_map[ox + 1, oy + 1] != '%'))
		{
			map_goal_hit_place = 1;
			not_chk.x *= -1;
			not_chk.y *= -1;
			return not_chk;
		}

		if (route_ctrl != null)
		{	// 移動キャンセル
			route_ctrl = null;
		}
		if (people != null)
		{
			people = null;
		}
		people = null;
		route_ctrl = null;

		route_ctrl = new RouteSearch(root_map, 512, 512, root_map_set_flg);
		route_ctrl.goal.x = ox;
		route_ctrl.goal.y = oy;
		route_ctrl.first.x = px;
		route_ctrl.first.y = py;

		root_map_set_flg = 0;

		// 移動範囲チェックの初期化 開始
		route_ctrl.st.x = px - route_chk_size_half;
		if (route_ctrl.st.x < 0)
		{
			route_ctrl.st.x = 0;
		}
		route_ctrl.ed.x = px + route_chk_size_half;
		if (route_ctrl.ed.x >= 512)
		{
			route_ctrl.ed.x = 512;
		}
		route_ctrl.st.y = py - route_chk_size_half;
		if (route_ctrl.st.y < 0)
		{
			route_ctrl.st.y = 0;
		}
		route_ctrl.ed.y = py + route_chk_size_half;
		if (route_ctrl.ed.y >= 512)
		{
			route_ctrl.ed.y = 512;
		}
		// 移動範囲チェックの初期化 終了

		people = new People(route_ctrl, px, py, ox, oy, chrid);
		people.old_update_x = -1;
		people.old_update_y = -1;
		people.final_goal.x = ox;
		people.final_goal.y = oy;
		not_chk.x *= 30;
		not_chk.y *= 30;

		return not_chk;
	}

	public static void next_map_old_set(int x, int y)
	{
		if (x % 30 == 0 && y % 30 == 0 && route_ctrl != null)
		{	// 移動先目標を超えた先に歩いた時、nullチェックの抜けが発生する防止処理
			if (people != null)
			{
				people.old_stop_set(x / 30, y / 30);
			}
		}
		return;
	}

	// 現在の値チェック
	public static int check_hensu(int num)
	{
		if (num == 9999)
		{
			if (Glb.Wk.game_system.Scr_lock_chk(Glb.Wk.game_system.gameLibWork) || gameSystem.hit_on_wait != 0)
			{
				if (Glb.Wk.game_system.gameLibWork.mnuFlg == 0)
				{
					return 1;
				}
			}
			return 0;
		}
		int ret = Glb.Wk.game_system.gameLibWork.scr_hensu[num];
		return ret;
	}
	// 現在のフラグチェック
	public static int check_flag(int num)
	{
		int ret = Glb.Wk.game_system.gameLibWork.scr_flg[num];
		return ret;
	}
	// 現在の設定値チェック
	public static int check_sys_save(int num)
	{
		int ret = Glb.Wk.game_system.gameLibWork.sys_save[num];
		return ret;
	}

	static private string getPathAssetBundleResources()
	{
		Binding.exe_plugin_init();
		string path = Binding.mem_path + "assetbundle00.bundle";
		Binding.exe_plugin_end();
		return path;
	}

	// AssetBundle の情報を開放する
	public static void freeAssetBundleResources()
	{
		if (assetBundleResources != null)
		{
			assetBundleResources.Unload(false);
			assetBundleResources = null;
		}
	}

	// AssetBundle の情報を初期化する
	public static void initAssetBundleResources()
	{
		if (assetBundleResources != null)
		{
			freeAssetBundleResources();
		}
		// 初期化
		assetBundleResources = null;
		// パス取得
		string path = getPathAssetBundleResources();
		try
		{
			if (path != null)
			{
				// アセットロード
				assetBundleResources = AssetBundle.LoadFromFile(path);
			}
		}
		catch (Exception)
		{
			if (Glb.Wk.game_system != null && Glb.Wk.game_system.gameLibWork != null && Glb.Wk.game_system.gameLibWork.sys_save != null)
			{
				Glb.Wk.game_system.gameLibWork.sys_save[33] = 0;
			}
		}

	}

	// AssetBundle の情報を開放する
	public static void exitAssetBundleResources()
	{
		try
		{
			if (assetBundleResources != null)
			{
				assetBundleResources.Unload(false);
				assetBundleResources = null;
			}
		}
		catch (Exception)
		{
		}
	}

	// AssetBundle の fileName を取得する
	public static string getFileNameAssetBundleResources(string fname)
	{
		string[] fnames;
		fnames = fname.Split('/');
		if (fnames != null)
		{
			return fnames[fnames.Length - 1];
		}
		return fname;
	}

	// AssetBundle の setSharedMaterials を設定する
	public static void setSharedMaterialsAssetBundleResources(GameObject obj)
	{
		if (obj != null)
		{
			Renderer[] Rs = obj.GetComponentsInChildren<Renderer>();
			if (Rs != null)
			{
				for (int i1 = 0; i1 < Rs.Length; i1++)
				{
					if (Rs[i1].sharedMaterials != null)
					{
						Material[] mats = new Material[Rs[i1].sharedMaterials.Length];
						mats = Rs[i1].sharedMaterials;
						for (int i2 = 0; i2 < Rs[i1].sharedMaterials.Length; i2++)
						{
							mats[i2].shader = Shader.Find(mats[i2].shader.name);
						}
						Rs[i1].sharedMaterials = mats;
					}
				}
			}
		}
	}
	// AssetBundle の setMaterials を設定する
	public static void setMaterialsAssetBundleResources(GameObject obj)
	{
		if (obj != null)
		{
			Renderer[] Rs = obj.GetComponentsInChildren<Renderer>();
			if (Rs != null)
			{
				for (int i1 = 0; i1 < Rs.Length; i1++)
				{
					if (Rs[i1].materials != null)
					{
						Material[] mats = new Material[Rs[i1].materials.Length];
						mats = Rs[i1].materials;
						for (int i2 = 0; i2 < Rs[i1].materials.Length; i2++)
						{
							mats[i2].shader = Shader.Find(mats[i2].shader.name);
						}
						Rs[i1].materials = mats;
					}
				}
			}
		}
	}
	// AssetBundle の setMaterial を設定する
	public static void setMaterialAssetBundleResources(Material mat)
	{
		if (mat != null)
		{
			mat.shader = Shader.Find(mat.shader.name);
		}
	}

	// *** 現クラス関数
	public static int setRecord_fname(string fname, byte[] data, int len)
	{
		FileStream fst = null;
		int selFg;
		int cnt;
		int retc = -1;
		byte[] recbuf = new byte[len];
		System.Buffer.BlockCopy(data, 0, recbuf, 0, len);
		for (cnt = 0; cnt < 5; cnt++)
		{
			selFg = 0;
			try
			{
				fst = new FileStream(fname, FileMode.Create, FileAccess.Write);
				fst.Write(recbuf, 0, len);
				break;
			}
			catch (Exception ex)
			{
				selFg = 1;
			}
			finally
			{
				try
				{
					if (fst != null)
					{
						fst.Close();
						fst.Dispose();
					}
				}
				catch (Exception ex)
				{
					selFg = 1;
				}
			}
			if (selFg == 0)
			{
				break;
			}
		}
		if (cnt >= 5)
		{	// 失敗
			retc = -1;
			return (retc);
		}

		return len;
	}
	public static int net_data_load_fname(string prjname, int idx, byte[] data, int len)
	{
		int len1, read_len;
		int ret = 0;
		try
		{
			string targetUrl = string.Format("https://downloads.example/tfworldr2/net/pakresdl.php?&dt={0}&idx={1}&sel={2}", prjname, idx, 0);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(targetUrl);
			request.Method = "GET";
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			Stream responseStream = response.GetResponseStream();
			using (responseStream)
			{
				len1 = 0;
				for (read_len = len; ; )
				{
					int databyte = responseStream.Read(data, len1, read_len);
					if (databyte == 0)
					{
						break;
					}
					len1 += databyte;
					read_len -= databyte;
				}
				ret = len1;
			}
		}
		catch (WebException ex)
		{
			ret = -1;
		}
		return ret;
	}
	public static int trans_data_load_all(string base_folder, string prjname, int st, int ed)
	{
		int len;
		int idx;
		int ret = 0;
		int rd_len = 10 * 1024 * 1024;
		byte[] rd_data = new byte[rd_len + 1];
		string base_folder1 = base_folder + RENTALIN.TEXT.no4017;
		base_folder1 = base_folder1.Replace(RENTALIN.TEXT.no4018, RENTALIN.TEXT.no4019);
		for (idx = st; idx <= ed; idx++)
		{
			len = net_data_load_fname(RENTALIN.TEXT.no4020 + prjname, idx, rd_data, rd_len);
			if (len >= 1)
			{
				ret++;
				string addname = string.Format("\\pack_c_{0}0.pak", idx);
				setRecord_fname(base_folder1 + addname, rd_data, len);
			}
		}
		len = net_data_load_fname(RENTALIN.TEXT.no4022 + prjname, 0, rd_data, rd_len);
		if (len >= 1)
		{
			ret++;
			setRecord_fname(base_folder1 + "\\pack_idx00.pak", rd_data, len);
		}
		rd_data = null;
		return ret;
	}

}
