using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// gameSystem の中で使う型 (共有ワーク、傾きセンサー、各種テーブルの要素、列挙)
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// メニュー・キー表示・描画で共有するワーク (gameSystem に 1 つ: shared_data)
	/// </summary>
	public class SHARED_DATA
	{
		public int		_selNum;				// 選択中の番号 (-1: 未選択)
		public int[]	all_img;				// 画像番号ごとのテクスチャ (-1: 未読み込み)
		public sbyte	alpha_mode;
		public int[]	analog_gage_x_w;		// アナログキーごとのゲージ位置
		public int		analog_gage_y;
		public int[]	analog_gage_y_w;
		public long		analog_key_dir_flg;
		public long		analog_key_dir_flg_old;
		public int		analog_key_dir_idx_old;
		public int		back_shake;
		public short	bgm_no;
		public int		crack_flg;
		public int		cut_cen_idx;
		public int		draw_3d_flg;
		public int		draw_counter;
		public int		efe_chr_draw_flg;
		public int		effect_data_num;
		public int		err_code;
		public int		fill_tex_no;
		public int		key_deg;				// アナログキーの角度 (-1: 入力なし)
		public KEY_DISP_OFS[]	key_disp_ofs;	// キー表示位置のずれ
		public int		key_off_stop_cnt;
		public int		key_spr_not_draw;
		public long		menuKeyChk;				// 次のフレームの menuKeyTrg に足すキー
		public int		menu_select_flg;
		public int		not_sel_cnt;
		public int		now_col;
		public int[]	one_draw_efe_idx;
		public int		precious_menu_flg;
		public int		result_menu_flg;
		public int		spr_req_cnt;
		public int		sprite_hanten_flg;		// 1: 次のスプライトを反転
		public int		sys_2d_ofs_x;
		public int		sys_2d_ofs_y;
		public int		sys_flag_3gs;
		public int		sys_key_req_wait;
		public int		sys_spc_col_flg;
		public int[]	sys_tex_font;			// システム文字のテクスチャ
		public int		sys_window_flg;			// ウィンドウ状態のビット
		public int		syswindow_key_on_wait;
		public int		touch_sensor_flg;
		public int		wait_ofs;

		public SHARED_DATA()
		{
			// 画像番号の最大は 80: prologue_img_set loads 62 + j for j < KEY_DIR_1 (up to 76), and
			// menu_stat_ret / menu_stat_img_set free images 79 and 80 (image_delete(app, 80)).
			all_img = new int[81];
			for (int i = 0; i < all_img.Length; i++) {
				all_img[i] = -1;
			}
			// アナログキーは KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4 (key_on_proc の ai = key_idx - KEY_DIR_ANA_ALL)
			analog_gage_x_w = new int[KEY_DIR_ANA_ALL4 - KEY_DIR_ANA_ALL + 1];
			analog_gage_y_w = new int[KEY_DIR_ANA_ALL4 - KEY_DIR_ANA_ALL + 1];
			key_disp_ofs = new KEY_DISP_OFS[1];
			one_draw_efe_idx = new int[35];
			sys_tex_font = new int[17];
			key_deg = -1;
			_selNum = -1;
			fill_tex_no = -1;
		}
	}

	/// <summary>
	/// キー表示位置のずれ
	/// </summary>
	public struct KEY_DISP_OFS
	{
		public short	ofsX;
		public short	ofsY;
	}

	/// <summary>
	/// 傾きセンサーの値 (x == 9999: 値なし)。代入は値のコピー
	/// </summary>
	public struct KATAMUKI
	{
		public float	x;
		public float	y;
		public float	z;
		public int		init_wait;				// 基点を取り直す残りフレーム
	}

	/// <summary>
	/// 傾きからキー入力を作るワーク
	/// </summary>
	public struct KATAMUKI_KEY
	{
		public short	now_degx, now_degy, now_degz;
		public short	base_degx, base_degy, base_degz;
		public short	mv_degx, mv_degy, mv_degz;
		public short	nor_degx, nor_degy, nor_degz;
		public int		_katamuki_key;			// 傾きで押されたキーのビット
		public int		_key_asobix;			// この角度以下は入力としない
		public int		_key_asobiy;
		public Vector3	_katamuki_key_pos;
		public Vector3	_katamuki_key_pos_old;
		public Vector3	_katamuki_key_move_spd;
		public short	_katamuki_power_right_left;
		public short	_katamuki_power_up_down;
	}

	/// <summary>
	/// 起動状態とキー入力のワーク
	/// </summary>
	public struct GameWork
	{
		public int		gameMode;				// 0:初期化 1,2:準備 3:開始 4:実行中
		public long		key;
		public long		key_trg;
		public long		up_key;
		public int		key_dis;
		public int		analog_gage_x;
		public string	msg;
	}

	/// <summary>
	/// ポイントショップのボタン配置 (drawLayoutItem / isKeyOnLayoutItem に渡す)
	/// </summary>
	public class LayoutItem
	{
		public int	key;		// 画面キーの番号 (joyTrg のビット)
		public int	ptn;		// 絵のパターン番号
		public int	x;			// 基準位置からのずれ
		public int	y;

		public LayoutItem(int key, int ptn, int x, int y)
		{
			this.key = key;
			this.ptn = ptn;
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// 足跡
	/// </summary>
	public class FootPrint
	{
		public static List<FootPrint> _list = new List<FootPrint>();

		public int	image;
		public int	x;
		public int	y;

		public FootPrint(int image, int x, int y)
		{
			this.image = image;
			this.x = x;
			this.y = y;
		}
	}

	public struct Pos2Int
	{
		public int	x;
		public int	y;

		public Pos2Int(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// 画像表示の制御 (位置・大きさ・色・アルファ 0..100)
	/// </summary>
	public class ImgCtrl
	{
		public Pos2Int	pos;
		public Pos2Int	sca;
		public int		rgb;
		public int		alp;					// 現在のアルファ
		public int		alpDst;					// 目標のアルファ
		// reqImgCtrl のアルファ変化: 開始アルファ、開始時刻 (Time.realtimeSinceStartup)、秒数、イージング名
		public int		alpSrc;
		public float	tweenStart;
		public float	tweenTime;
		public string	ease;

		/// <summary>
		/// 上位 8 ビットにアルファ (0..255)、下位 24 ビットに色 (fillRectRGB の色)
		/// </summary>
		public int GetRGBA()
		{
			int a = Mathf.Clamp(alp, 0, 100) * 255 / 100;
			return (a << 24) | (rgb & 0xffffff);
		}
	}

	/// <summary>
	/// ダイナミックフォント 1 文字の描画要求
	/// </summary>
	public class FontStrReqPos
	{
		public float	x, y, r, b;				// 左上と右下
		public Color	col;
		public int		flg;
		public string	str;
		public float	cx, cy, cw, ch;			// 要求時のクリップ
		public int		font_idx;
	}

	/// <summary>
	/// モデルのアニメーション指定
	/// </summary>
	public class MANIME
	{
		public string	animation;
		public bool		anime_trg;
	}

	/// <summary>
	/// メニューの処理関数 (ctrl / draw / ret)
	/// </summary>
	public delegate void Delegate(GameLib app);

	public static class CHK_GSYS
	{
		/// <summary>
		/// 動作中の言語 (japan フラグ: 日本語か英語)
		/// </summary>
		public static GameLib.LANGUAGE_TYPE getLanguage()
		{
			return japan ? GameLib.LANGUAGE_TYPE.L_JAPANESE : GameLib.LANGUAGE_TYPE.L_ENGLISH;
		}
	}

	/// <summary>
	/// 共有要求の種類 (twitter_req の mode)
	/// </summary>
	public enum COM_TWITTER_REQ_TYPE
	{
		// gameSystem.PremiumShop.cs: 単発でレア度2 → 1、レア度3 → 2、連続 → 3。gameSystem.MapLoad.cs: 0 はデイリー
		DAILY = 0,
		RARE = 1,
		KADOU_RARE = 2,
		RARE_USELST3 = 3,
		// twitter_req_mode - 4 が 4 件のショップ表 (shop_name, shop_point) の添字
		SHOP_SHARE = 4,
		SHOP_45TH_SHARE = 7,
	}

	/// <summary>
	/// 共有先 (share_flg - 2: 1 番目 TWITTER、2 番目 LINE)
	/// </summary>
	public enum SHARE_TYPE
	{
		TWITTER = 0,
	}

	/// <summary>
	/// sys_save の添字
	/// </summary>
	public enum SYS_SAVE_IDX
	{
		// sys_save[72] が共有の有効フラグ、77..80 がショップ共有済み。その間の 73..76 はほかに使われない:
		// 年 2 バイト (bdat_get 2)、月、日
		TWIYTTER_DAILY_YEAR = 73,
		TWIYTTER_DAILY_MONTH = 75,
		TWIYTTER_DAILY_DAY = 76,
	}

	public static class QUEST_GLOBAL
	{
		/// <summary>
		/// Update_Counter のカウンター番号
		/// </summary>
		public enum COUNTER
		{
			getToBukiCounter,
		}
	}

	/// <summary>
	/// Input_GetButton* のボタン番号 (int で渡す)
	/// </summary>
	public static class Input_Button
	{
		// Input_GetButtonDown: 8 は R、9 は L。gameSystem.FormationMenu.cs ほかで 9 が selOpt--、8 が selOpt++
		public const int Left = 9;
		public const int Right = 8;
	}
}
