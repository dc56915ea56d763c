using System;
using UnityEngine;

public partial class gameSystem : System.Object
{
	// Numbers that stand in place of literals all over gameSystem (each value with its evidence).
	// KEY_DIR_n = n + 14: gameSystem.MapTiles.cs atr_wlk_data {KEY_DIR_9,0,2,KEY_DIR_7,3,..,11,KEY_DIR_SC_UP,KEY_DIR_SC_DN,14,KEY_DIR_1..KEY_DIR_5,KEY_DIR_10..KEY_DIR_13,-1} is a permutation of 0..27 only so.
	public const int KEY_DIR_SC_UP = 12;		// gameSystem.CharaDraw.cs "chr_idx = KEY_DIR_SC_UP;// 12 天使"; 13..18 in gameSystem.MenuParts.cs {KEY_DIR_SC_DN,14,KEY_DIR_1..KEY_DIR_4}
	public const int KEY_DIR_SC_DN = 13;		// gameSystem.MenuParts.cs {KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4} counts 13..18
	public const int KEY_DIR_1 = 15;		// gameSystem.SystemMenu.cs ">> KEY_DIR_SC_UP & KEY_DIR_1" beside "& 0x0fff": a 4-bit mask
	public const int KEY_DIR_2 = 16;		// GameSystem.script.cs "(dat >> KEY_DIR_2) & 0xffff"; gameSystem.FieldMove.cs "(speed * 49152) / 65536" divides by 1L << KEY_DIR_2
	public const int KEY_DIR_3 = 17;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_4 = 18;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_5 = 19;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_6 = 20;		// gameSystem.UguiBridge.cs image_ptn_set_name_png(.., 48, sys03_ptn, 465, 20, 120) is gameSystem.PremiumShop.cs's (.., KEY_DIR_SHARP, sys03_ptn, 465, KEY_DIR_6, KEY_ALL_WORK_IDX)
	public const int KEY_DIR_7 = 21;		// gameSystem.StatusMenu.cs tests joyTrg & _KEY_DIR_7 where gameSystem.NameEntry.cs tests 2097152 (1L << 21)
	public const int KEY_DIR_8 = 22;		// gameSystem.StatusMenu.cs tests joyTrg & _KEY_DIR_8 where gameSystem.NameEntry.cs tests 4194304 (1L << 22)
	public const int KEY_DIR_9 = 23;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_10 = 24;		// gameSystem.BattleHud.cs "y += KEY_DIR_10;// 24;"
	public const int KEY_DIR_11 = 25;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_12 = 26;		// n + 14 (atr_wlk_data above)
	public const int KEY_DIR_13 = 27;		// gameSystem.GameLoop.cs Input.GetKeyDown((KeyCode)KEY_DIR_13) leads to onKeyEventBack: KeyCode.Escape is 27
	public const int KEY_DIR_14 = 28;		// n + 14
	public const int KEY_DIR_15 = 29;		// n + 14
	public const int KEY_DIR_16 = 30;		// gameSystem.Player3D.cs replaces a full cell (60) by KEY_DIR_16: half a cell
	public const int KEY_DIR_17 = 31;		// n + 14
	public const int KEY_DIR_18 = 32;		// GameSystem.script.cs "((temp[2] & 0xffff) << KEY_DIR_18)": the third 16-bit word
	public const int KEY_DIR_19 = 33;		// n + 14
	public const int KEY_DIR_20 = 34;		// n + 14
	public const int KEY_DIR_21 = 35;		// n + 14
	public const int KEY_DIR_22 = 36;		// n + 14
	public const int KEY_DIR_23 = 37;		// n + 14
	public const int KEY_DIR_24 = 38;		// n + 14
	public const int KEY_DIR_25 = 39;		// gameSystem.MapLoad.cs "gamPha != KEY_DIR_25" is the resume block that gameSystem.NameEntry.cs and GSYS.cs write "gamPha != 39"
	public const int KEY_DIR_26 = 40;		// n + 14
	public const int KEY_DIR_27 = 41;		// n + 14
	public const int KEY_DIR_28 = 42;		// n + 14
	public const int KEY_DIR_29 = 43;		// n + 14
	public const int KEY_DIR_30 = 44;		// n + 14
	public const int KEY_DIR_31 = 45;		// n + 14; gameSystem.BattleCamera.cs camera types 45+0..3, 57+0..2, 60+0..1, 62 by party size
	public const int KEY_DIR_MENU = 46;		// gameSystem_sub.cs frees images KEY_DIR_21, KEY_DIR_22, KEY_DIR_MENU, KEY_DIR_ASTER, ... in rising order: between 36 and 47, and 37..45 are taken
	public const int KEY_DIR_ASTER = 47;		// gameSystem.MessageCodes.cs saves a party in scr_flg[KEY_DIR_27 + n] and scr_flg[KEY_DIR_ASTER + n], n < 6: from 47; gameSystem.CharaDraw.cs map monster images KEY_DIR_ASTER.. below KEY_DIR_ANA_ALL2, put_idx < 6
	public const int KEY_DIR_SHARP = 48;		// gameSystem_sub.cs "cc = (char)(cc - 0xff10 + KEY_DIR_SHARP)" turns full-width digits into '0'..'9'
	// Camera types 49..56 lie between 45..48 and 57..62 (gameSystem.BattleCamera.cs) and are the eight named ones below.
	public const int KEY_DIR_MOVE = 49;		// camera type (gameSystem.BattleCamera.cs); no evidence fixes which of 49..56: chosen so that key slot KEY_DIR_MOVE lies below KEY_DIR_MAX
	public const int KEY_DIR_ANA_ALL = 50;		// gameSystem.BattleCockpit.cs dims a command by "ac = KEY_DIR_ANA_ALL" against the normal "ac = 100" (alpha %); gameSystem.MessageCodes.cs "work = KEY_DIR_ANA_ALL; if (..365) work = 100"
	public const int KEY_DIR_ANA_ALL2 = 51;		// analog keys KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4 are one range of 4 (gameSystem.TouchTilt.cs key_idx - KEY_DIR_ANA_ALL indexes 4 gauges)
	public const int KEY_DIR_ANA_ALL3 = 52;		// as KEY_DIR_ANA_ALL2
	public const int KEY_DIR_ANA_ALL4 = 53;		// as KEY_DIR_ANA_ALL2; scr_flg[KEY_DIR_ANA_ALL4] must lie outside the party save scr_flg[47..52]
	public const int KEY_SENSOR_INIT = 54;		// camera type; scr_flg index, so outside 47..52; frees before KEY_DIR_ALL and KEY_DIR_MAX (gameSystem_sub.cs)
	public const int KEY_DIR_ALL = 55;		// camera type; freed between KEY_SENSOR_INIT and KEY_DIR_MAX (gameSystem_sub.cs)
	public const int KEY_DIR_MAX = 56;		// camera type; scr_flg index; gameSystem.ScreenKeys.cs releases key slots 0..KEY_DIR_MAX-1, which takes in the analog slots 50..53
	public const int USER_KEY_BUTTON_MAX = 64;		// gameSystem.SystemMenu.cs {113, 62, 63, USER_KEY_BUTTON_MAX, 65, 66, ..}
	public const int KEY_ALL_WORK_IDX = 120;		// gameSystem.WeaponList.cs {119, KEY_ALL_WORK_IDX, 121, 122, 123}; key slot count in the loops over sys_button_key
	public const int SYS_KEY_BUTTON_ON = 256;		// gameSystem.WarpCheck.cs "(mode & SYS_KEY_BUTTON_ON) != 0 // 256"; gameSystem.TouchTilt.cs "case 256:" for the press
	public const int SYS_KEY_BUTTON_OFF = 512;		// gameSystem.KeyControl.cs key_on_proc_ana takes the release branch on "key_mode==512", callers pass SYS_KEY_BUTTON_OFF; gameSystem.FormationMenu.cs {511, SYS_KEY_BUTTON_OFF, 545}
	public const int SYS_KEY_BUTTON_MOVE = 768;		// gameSystem.KeyControl.cs key_on_proc_ana takes the drag branch on "key_mode==768", callers pass SYS_KEY_BUTTON_MOVE
	public const int SYS_KEY_BUTTON_MOVE_END = 2048;		// gameSystem.FloorMoves.cs tests the same gchr_flg bit as "& 0x800" beside "& SYS_KEY_BUTTON_MOVE_END"
	public const long DEF_KEY_MOVE = 0xC9;		// the four direction bits: gameSystem.NameEntry.cs sets mjoy |= 128 / 64 / 1 / 8; gameSystem.PremiumShop.cs holds "joyCnt & 2249" = 2048 | 0xC9
	public const int E_DIR_4DIR = 512;		// gameSystem.KeyControl.cs eight sectors alternate div4 and div8 over 4096, so E_DIR_4DIR + E_DIR_8DIR = 1024; no evidence splits them: equal halves
	public const int E_DIR_8DIR = 512;		// see E_DIR_4DIR
	public const double PI = Math.PI;		// gameSystem.TouchTilt.cs turns radians into degrees by * 180 / PI
	public const int SYS_TOUCH_MAX = 32;		// touch events kept per frame (gameSystem.GameLoop.cs wraps at it); no evidence for the size: 32
	public const int TOUCH_CTRL_MAX = 2;		// gameSystem.ScreenKeys.cs touch_posi_idx_chk maps every touch to slot 0 or 1
	// Key bits: _KEY_DIR_X = 1L << KEY_DIR_X (key slot X sets bit X): gameSystem.MissionMenu.cs compares tt with _KEY_DIR_14, _KEY_DIR_15, 0x30000000L, _KEY_DIR_16, 0x50000000L; gameSystem.FieldMove.cs divides by _KEY_DIR_2 for "/ 65536".
	public const long _KEY_DIR_0 = 1L << 14;		// slot 14, the first tap key (gameSystem.MenuParts.cs tap_key_get counts from 14)
	public const long _KEY_DIR_2 = 1L << KEY_DIR_2;
	public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public const long _KEY_DIR_7 = 1L << KEY_DIR_7;
	public const long _KEY_DIR_8 = 1L << KEY_DIR_8;
	public const long _KEY_DIR_9 = 1L << KEY_DIR_9;
	public const long _KEY_DIR_14 = 1L << KEY_DIR_14;		// 0x10000000
	public const long _KEY_DIR_15 = 1L << KEY_DIR_15;		// 0x20000000
	public const long _KEY_DIR_16 = 1L << KEY_DIR_16;		// 0x40000000
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_21 = 1L << KEY_DIR_21;
	public const long _KEY_DIR_22 = 1L << KEY_DIR_22;
	public const long _KEY_DIR_23 = 1L << KEY_DIR_23;
	public const long _KEY_DIR_24 = 1L << KEY_DIR_24;
	public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;
	public const long _KEY_DIR_SOFT1 = 256L;		// back key: gameSystem.NameEntry.cs goes back on "joyTrg & 256L" where gameSystem.PremiumShop.cs does on _KEY_DIR_SOFT1; gameSystem.KeyControl.cs press mode (SYS_KEY_BUTTON_ON 256)
	public const long _KEY_DIR_SELECT = 2048L;		// confirm key: gameSystem.NameEntry.cs confirms on "joyTrg & 2048L" where gameSystem.PremiumShop.cs does on _KEY_DIR_SELECT
	public const long _KEY_DIR_CANCEL = 1024L;		// second release mode of gameSystem.KeyControl.cs key_on_proc_ana; no evidence for the value: a key bit no other name or literal uses

	long in_key_work;
	int last_key_pos_on_x;
	int last_key_pos_on_y;
	int old_last_key_pos_on_x;
	int old_last_key_pos_on_y;
	long out_key_work;
	static int sensor_data_in;



	private static int sys_ana_touch_on_flg ;

	private int sys_ana_touch_on_time ;


	private int sys_ana_touch_set_x ;

	private int sys_ana_touch_set_y ;

	private static int sys_ana_touch_set_chk ;

	private static int sys_touch_ana_on_time ;

	private static int sys_touch_ana_off_time ;

	private static int sys_touch_ana_on_call ;

	public long[,] touch_posi_work = new long[TOUCH_CTRL_MAX, 5];		// touch slots (touch_posi_idx_chk), columns 0..4

	public static gameSystem.GameWork gameWork;

	public static gameSystem.KATAMUKI_KEY _katamuki_key_work;

	public static gameSystem.KATAMUKI _sys_katamuki;

	public static gameSystem.KATAMUKI _sys_now_katamuki;

	public long[] sys_on_key_buff = new long[2];		// double buffer (sys_key_buff_idx 0..1)

	public long[] sys_off_key_buff = new long[2];		// double buffer (sys_key_buff_idx 0..1)

	public long[] last_sys_key_buff = new long[TOUCH_CTRL_MAX];		// touch slots (touch_posi_idx_chk)

	public long[] up_sys_key_buff = new long[2];		// touch slots 0..1 (loop i < 2)

	/// <summary>
	/// Per key, [i,0..3] holds x, y, width and height. An x of -1 marks an unused entry.
	/// </summary>
	public long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];		// key slots; columns 0..14

	public int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];		// key slots

	public int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];		// key slots; loops 3 and 2

	/// <summary>
	/// Per slot, [0] and [1] hold the last position and [2] holds the dragged key index, or -1.
	/// </summary>
	public int[,] sys_buton_old_posi = new int[TOUCH_CTRL_MAX, 3];		// touch slots (touch_posi_idx_chk), columns 0..2

	/// <summary>
	/// Selects the handler for each key: 0 none, 1 menu, 2 plain, 3 analog, 4 analog forced on.
	/// </summary>
	public int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];		// key slots

	/// <summary>
	/// Handles a press or drag for one finger slot. A nonzero mode turns keys on or off through the
	/// buffers; mode 0 only collects flags into in_key_work.
	/// </summary>
	public void sys_key_button_move (int x, int y, int mode)
	{
		int i, idx0, idx1, ii, ix, iy, nd, ad, flg;
		int tidx = touch_posi_idx_chk (x, y, mode);
		if (tidx == -1) {
			// タッチスロット外であれば、処理を行わない
			return;
		}

		// While a key request is pending, input is dropped without touching slot state.
		if (this.shared_data.sys_key_req_wait != 0) {
			return ;
		}

		ix = x;
		iy = y;

		flg = 0;

		i = 0;
		nd = -1;
		// The first match by index wins where rectangles overlap. A key whose x is -1 is unused.
		while (i < KEY_ALL_WORK_IDX && nd == -1) {
			if (sys_button_key [i, 0] != -1 && sys_button_key [i, 0] <= ix && ix <= sys_button_key [i, 0] + sys_button_key [i, 2] && sys_button_key [i, 1] <= iy && iy <= (sys_button_key [i, 1] + sys_button_key [i, 3])) {
				// 絶対ヒットケースのみ
				nd = i;
			}
			i++;
		}

		ad = -1;

		// ad is the key this slot held before, set only when the finger has moved to a different
		// key or onto no key. That key is released below.
		if (nd != -1) {
			if (touch_posi_work [tidx, 4] == nd) {
			} else {
				ad = (int)touch_posi_work [tidx, 4];
			}
		} else {
			ad = (int)touch_posi_work [tidx, 4];

			// A slot holding KEY_DIR_MOVE is not released when the finger leaves every key. It is
			// carried into nd below and checked again against its own rectangle.
			if (ad == KEY_DIR_MOVE) {
			} else if (ad == -1) {

				// 新規タッチだったら、キー比較処理を行う
				i = 0;
				// A fresh touch that hits no key sends OFF to every key whose nearest edge is
				// under 320 on both axes. For a key at x 100 with width 50, a touch at x 400 gives
				// idx0 = 400 - 150 = 250, which counts as near.
				while (i < KEY_ALL_WORK_IDX) {
					if (sys_button_key [i, 0] != -1) {
						idx0 = 0;
						idx1 = 0;

						ii = ix;
						if (ii < sys_button_key [i, 0]) {
							idx0 = (int)(sys_button_key [i, 0] - ii);
						} else {
							if (ii > sys_button_key [i, 0] + sys_button_key [i, 2]) {
								idx0 = (int)(ii - (sys_button_key [i, 0] + sys_button_key [i, 2]));
							}
						}

						ii = iy;
						if (ii < sys_button_key [i, 1]) {
							idx1 = (int)(sys_button_key [i, 1] - ii);
						} else {
							if (ii > sys_button_key [i, 1] + sys_button_key [i, 3]) {
								idx1 = (int)(ii - (sys_button_key [i, 1] + sys_button_key [i, 3]));
							}
						}

						if (idx0 < 320 && idx1 < 320) {
							// 近いコマンドが見つかったら、比較処理継続タグをクリアし、近コマンドのloop処理を優先する。
							sys_button_set_move [i, 1, 0] = x;
							sys_button_set_move [i, 1, 1] = y;
							sys_button_set_move [i, 2, 0] = x;
							sys_button_set_move [i, 2, 1] = y;

							switch (sys_key_proc [i]) {
							case 0:
								break;
							case 1:
								this.key_on_proc_menu (i, gameSystem.SYS_KEY_BUTTON_OFF);
								break;
							case 2:
								this.key_on_proc (i, gameSystem.SYS_KEY_BUTTON_OFF);
								break;
							case 3:
								key_on_proc_ana (i, gameSystem.SYS_KEY_BUTTON_OFF);
								break;
							case 4:
								this.key_on_proc_ana_d (i, gameSystem.SYS_KEY_BUTTON_OFF);
								break;
							}
							// The slot's own last ON flags are released together with the key's
							// flag, so a stick flag set through last_sys_key_buff is not left on.
							sys_off_key_buff [sys_key_buff_idx] |= key_idx_flg_tbl [i] | last_sys_key_buff [tidx];
							// スティックのON時メッシュをオフ
							last_sys_key_buff [tidx] = 0;
							// 新規タッチ登録抹消
							sys_button_set_idx [i] = -1;
							// スロットに最後処理メッシュを登録

							sys_buton_old_posi [tidx, 2] = -1;
						}
					}
					i++;
				}
			}
		}

		if (ad == KEY_DIR_MOVE) {
			ad = -1;
			nd = KEY_DIR_MOVE;
		}

		// スロットに最後位置を登録
		sys_buton_old_posi [tidx, 0] = ix;
		sys_buton_old_posi [tidx, 1] = iy;
		sys_buton_old_posi [tidx, 2] = -1;

		// 操作ボタン上にいた場合は優先して操作ボタンをＯＮ処理する
		if (ad != -1 && mode != 0) {
			i = ad;

			sys_button_set_move [i, 1, 0] = x;
			sys_button_set_move [i, 1, 1] = y;
			sys_button_set_move [i, 2, 0] = x;
			sys_button_set_move [i, 2, 1] = y;

			switch (sys_key_proc [i]) {
			case 0:
				break;
			case 1:
				this.key_on_proc_menu (i, gameSystem.SYS_KEY_BUTTON_OFF);
				break;
			case 2:
				this.key_on_proc (i, gameSystem.SYS_KEY_BUTTON_OFF);
				break;
			case 3:
				key_on_proc_ana (i, gameSystem.SYS_KEY_BUTTON_OFF);
				break;
			case 4:
				this.key_on_proc_ana_d (i, gameSystem.SYS_KEY_BUTTON_OFF);
				break;
			}
			sys_off_key_buff [sys_key_buff_idx] |= key_idx_flg_tbl [i] | last_sys_key_buff [tidx];
			// スティックのON時メッシュをオフ
			last_sys_key_buff [tidx] = 0;
			// 新規タッチ登録抹消
			sys_button_set_idx [i] = -1;
			// スロットに最後処理メッシュを登録
			sys_buton_old_posi [tidx, 2] = -1;
		}

		// 今回キーがスティック操作だった場合
		if (nd != -1) {
			i = nd;
			// Edges are inclusive. If x is inside and y is outside, the method returns without the
			// trailing slot update. If x is outside, it falls through to that update.
			if (sys_button_key [i, 0] <= ix && ix <= sys_button_key [i, 0] + sys_button_key [i, 2]) {
				if (sys_button_key [i, 1] <= iy && iy <= sys_button_key [i, 1] + sys_button_key [i, 3]) {
					if (mode != 0) {
						// touchMain ON
						if ((key_idx_flg_tbl [i] & gameSystem._KEY_DIR_MOVE) != 0) {
							if (sys_button_set_idx [i] == -1 || !((sys_button_set_idx [i] & gameSystem.SYS_KEY_BUTTON_MOVE) != 0)) {
								sys_key_button_on (ix, iy, mode);
								return;
							}
						}
						// どっちかがスティックだったら
						if (((key_idx_flg_tbl [i] & _KEY_DIR_MOVE) != 0) || (sys_button_set_idx [i] != -1 && (sys_button_set_idx [i] & gameSystem.SYS_KEY_BUTTON_MOVE) != 0)) {
							sys_on_key_buff [sys_key_buff_idx] |= key_idx_flg_tbl [i];
							last_sys_key_buff [tidx] = key_idx_flg_tbl [i];
							// 新規タッチ登録
							sys_button_set_idx [i] = gameSystem.SYS_KEY_BUTTON_MOVE;
							// 現在値登録
							sys_button_set_move [i, 2, 0] = x;
							sys_button_set_move [i, 2, 1] = y;
							switch (sys_key_proc [i]) {
							case 0:
								break;
							case 1:
								this.key_on_proc_menu (i, gameSystem.SYS_KEY_BUTTON_MOVE);
								break;
							case 2:
								this.key_on_proc (i, gameSystem.SYS_KEY_BUTTON_MOVE);
								break;
							case 3:
								key_on_proc_ana (i, gameSystem.SYS_KEY_BUTTON_MOVE);
								break;
							case 4:
								this.key_on_proc_ana_d (i, gameSystem.SYS_KEY_BUTTON_MOVE);
								break;
							}
							// The slot remembers the dragged key so a release outside every
							// rectangle can still find and release it.
							sys_buton_old_posi [tidx, 2] = i;
						}
						return;
					}
					// touchMain OFF
					in_key_work |= key_idx_flg_tbl [i];
					return;
				} else {
					return;
				}
			}
		}

		// スロットに最後処理メッシュを登録
		if (mode != 0) {
			sys_buton_old_posi [tidx, 0] = ix;
			sys_buton_old_posi [tidx, 1] = iy;
			sys_buton_old_posi [tidx, 2] = -1;
		}
	}

	public void sys_key_button_off (int x, int y, int mode)
	{
		int i, idx0, idx1, ii, ix, iy, nd;
		int tidx = touch_posi_idx_chk (x, y, mode);
		if (tidx == -1) {
			// スロット開放済みであれば、処理を行わない
			return;
		}

		if (this.shared_data.sys_key_req_wait != 0) {
			return ;
		}

		ix = x;
		iy = y;

		// スロットに最後処理メッシュを登録
		if (mode != 0) {
			sys_buton_old_posi [tidx, 0] = ix;
			sys_buton_old_posi [tidx, 1] = iy;
		}


		i = 0;
		nd = -1;
		int id = -1;

		// キー検索
		while (i < KEY_ALL_WORK_IDX && nd == -1) {
			if (sys_button_key [i, 0] != -1 && sys_button_key [i, 0] <= ix && ix <= sys_button_key [i, 0] + sys_button_key [i, 2] && sys_button_key [i, 1] <= iy && iy <= (sys_button_key [i, 1] + sys_button_key [i, 3])) {
				// 絶対ヒットケースのみ
				nd = i;
				id = i;
			}
			i++;
		}

		// Falls back to the key this slot was dragging when the finger lifts off every rectangle.
		if (nd == -1) {
			nd = sys_buton_old_posi [tidx, 2];
		}
		// 管理済みキー検索
		if (nd == -1) {
			// 近いキー検索
			i = 0;
			while (i < KEY_ALL_WORK_IDX) {
				if (sys_button_key [i, 0] != -1) {
					idx0 = 0;
					idx1 = 0;

					ii = ix;
					if (ii < sys_button_key [i, 0]) {
						idx0 = (int)(sys_button_key [i, 0] - ii);
					} else {
						if (ii > sys_button_key [i, 0] + sys_button_key [i, 2]) {
							idx0 = (int)(ii - (sys_button_key [i, 0] + sys_button_key [i, 2]));
						}
					}

					ii = iy;
					if (ii < sys_button_key [i, 1]) {
						idx1 = (int)(sys_button_key [i, 1] - ii);
					} else {
						if (ii > sys_button_key [i, 1] + sys_button_key [i, 3]) {
							idx1 = (int)(ii - (sys_button_key [i, 1] + sys_button_key [i, 3]));
						}
					}

					if (idx0 < 160 && idx1 < 160) {
						// 近いコマンドが見つかったら近コマンドの上位処理を優先する。

						sys_button_set_move [i, 1, 0] = x;
						sys_button_set_move [i, 1, 1] = y;
						sys_button_set_move [i, 2, 0] = x;
						sys_button_set_move [i, 2, 1] = y;

						switch (sys_key_proc [i]) {
						case 0:
							break;
						case 1:
							this.key_on_proc_menu (i, gameSystem.SYS_KEY_BUTTON_OFF);
							break;
						case 2:
							this.key_on_proc (i, gameSystem.SYS_KEY_BUTTON_OFF);
							break;
						case 3:
							key_on_proc_ana (i, gameSystem.SYS_KEY_BUTTON_OFF);
							break;
						case 4:
							this.key_on_proc_ana_d (i, gameSystem.SYS_KEY_BUTTON_OFF);
							break;
						}
						sys_off_key_buff [sys_key_buff_idx] |= key_idx_flg_tbl [i] | last_sys_key_buff [tidx];
						// スティックのON時メッシュをオフ
						last_sys_key_buff [tidx] = 0;
						// 新規タッチ登録抹消
						sys_button_set_idx [i] = -1;
						// スロットに最後処理メッシュを登録
						sys_buton_old_posi [tidx, 2] = -1;
					}
				}
				i++;
			}
			return;
		}

		// 今回キーがスティック操作だった場合
		if (nd != -1) {
			i = nd;
			// The slot is freed before the OFF handlers run, but tidx is still used as an index
			// afterwards.
			if (tidx != -1) {
				// スロット開放
				touch_posi_idx_free (tidx);
			}

			if (mode != 0) {
				// touchMain OFF
				sys_button_set_move [i, 1, 0] = x;
				sys_button_set_move [i, 1, 1] = y;
				sys_button_set_move [i, 2, 0] = x;
				sys_button_set_move [i, 2, 1] = y;

				switch (sys_key_proc [i]) {
				case 0:
					break;
				case 1:
					this.key_on_proc_menu (i, gameSystem.SYS_KEY_BUTTON_OFF);
					break;
				case 2:
					this.key_on_proc (i, gameSystem.SYS_KEY_BUTTON_OFF);
					break;
				case 3:
					key_on_proc_ana (i, gameSystem.SYS_KEY_BUTTON_OFF);
					break;
				case 4:
					this.key_on_proc_ana_d (i, gameSystem.SYS_KEY_BUTTON_OFF);
					break;
				}
				sys_off_key_buff [sys_key_buff_idx] |= key_idx_flg_tbl [i] | last_sys_key_buff [tidx];
				// スティックのON時メッシュをオフ
				last_sys_key_buff [tidx] = 0;
				// 新規タッチ登録抹消
				sys_button_set_idx [i] = -1;
				// スロットに最後処理メッシュを登録
				sys_buton_old_posi [tidx, 2] = -1;

				// 操作同時配置をオフサンプル
				if (id >= 0) {
					up_sys_key_buff [tidx] |= key_idx_flg_tbl [i];
				}

				return;

			} else {
				// touch OFF
				out_key_work |= key_idx_flg_tbl [nd];
			}
		}
	}

	// 基点登録
	public void sys_katamuki_init (int asobix, int asobiy)
	{
		int i = 0;
		// 未チェック
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;
		for (; _sys_katamuki.x == 9999 && i < 5000; i++) {
		}

		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;
		_katamuki_key_work._katamuki_key = 0;

		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		// この値以下は触媒角度入力とみなさない

		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999;
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999;
		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0;

		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;

		this.sys_katamui_sensor_ctrl ();
	}

	public float line_rad_get (int sx, int sy, int ex, int ey)
	{
		sx = ex - sx;
		sy = ey - sy;

		return Mathf.Atan2 ((float)(sx), (float)(ey));
	}

	/// <summary>
	/// Readings are scaled by 1000 and truncated to int. Each angle is shifted by 180 and wrapped
	/// into 0..359, so -90 becomes 90 and 180 becomes 0.
	/// </summary>
	public void sys_katamuki_deg_calc (KATAMUKI katamuki, short[] degxyz)
	{
		int ix = (int)(katamuki.x * 1000);
		int iy = (int)(katamuki.y * 1000);
		int iz = (int)(katamuki.z * 1000);

		int  yneg, zneg, xneg;
		if (ix < 0) {
			xneg = -1;
		} else {
			xneg = 1;
		}
		if (iy < 0) {
			yneg = -1;
		} else {
			yneg = 1;
		}
		if (iz < 0) {
			zneg = -1;
		} else {
			zneg = 1;
		}
		// X角度
		degxyz [0] = (short)((this.line_rad_get (0, 0, ix, (int)(yneg * Mathf.Sqrt (ix * ix + iz * iz))) * 180) / gameSystem.PI);
		// X角度
		degxyz [0] += 180;
		while (degxyz [0] < 0) {
			degxyz [0] += 360;
		}
		;
		degxyz [0] %= 360;
		// X角度
		degxyz [1] = (short)((this.line_rad_get (0, 0, ix, iz) * 180) / PI);
		// Y角度
		degxyz [1] += 180;
		while (degxyz [1] < 0) {
			degxyz [1] += 360;
		}
		;
		degxyz [1] %= 360;
		// Y角度
		degxyz [2] = (short)((this.line_rad_get (0, 0, iz, iy) * 180) / PI);
		// Z角度
		degxyz [2] += 180;
		while (degxyz [2] < 0) {
			degxyz [2] += 360;
		}
		;
		degxyz [2] %= 360;
		// Z角度
	}

	public void sys_katamuki_deg_calc2 (KATAMUKI katamuki, short[] degxyz)
	{
		int ix = (int)(katamuki.x * 1000);
		int iy = (int)(katamuki.y * 1000);
		int iz = (int)(katamuki.z * 1000);

		int  yneg, zneg, xneg;
		if (ix < 0) {
			xneg = -1;
		} else {
			xneg = 1;
		}
		if (iy < 0) {
			yneg = -1;
		} else {
			yneg = 1;
		}
		if (iz < 0) {
			zneg = -1;
		} else {
			zneg = 1;
		}
		// X角度                                                         
		degxyz [0] = (short)((this.line_rad_get (0, 0, ix, (int)(iy)) * 180) / PI);
		// Y角度
		degxyz [0] += 180;
		while (degxyz [0] < 0) {
			degxyz [0] += 360;
		}
		degxyz [0] %= 360;
		// Z角度
		degxyz [1] = (short)((this.line_rad_get (0, 0, ix, iz) * 180) / PI);
		// Y角度
		degxyz [1] += 180;
		while (degxyz [1] < 0) {
			degxyz [1] = 360;
		}
		degxyz [1] %= 360;
		// Z角度
		degxyz [2] = (short)((this.line_rad_get (0, 0, iz, iy) * 180) / PI);
		// Y角度
		degxyz [2] += 180;
		while (degxyz [2] < 0) {
			degxyz [2] += 360;
		}
		degxyz [2] %= 360;
		// Z角度
	}

	public void sys_katamuki_nor_deg_calc (KATAMUKI katamuki, short[] degxyz)
	{
		int ix = (int)(katamuki.x * 1000);
		int iy = (int)(katamuki.y * 1000);
		int iz = (int)(katamuki.z * 1000);

		int  yneg, zneg, xneg;
		if (ix < 0) {
			xneg = -1;
		} else {
			xneg = 1;
		}
		if (iy < 0) {
			yneg = -1;
		} else {
			yneg = 1;
		}
		if (iz < 0) {
			zneg = -1;
		} else {
			zneg = 1;
		}
		// X角度                                                         
		degxyz [0] = (short)((this.line_rad_get (0, 0, ix, iy) * 180) / PI);
		// Y角度
		degxyz [0] += 180;
		while (degxyz [0] < 0) {
			degxyz [0] += 360;
		}
		degxyz [0] %= 360;
		// Z角度
		degxyz [1] = (short)((this.line_rad_get (0, 0, ix, iz) * 180) / PI);
		// Y角度
		degxyz [1] += 180;
		while (degxyz [1] < 0) {
			degxyz [1] += 360;
		}
		degxyz [1] %= 360;
		// Z角度
		degxyz [2] = (short)((this.line_rad_get (0, 0, iz, iy) * 180) / PI);
		// Y角度
		degxyz [2] += 180;
		while (degxyz [2] < 0) {
			degxyz [2] += 360;
		}
		degxyz [2] %= 360;
		// Z角度
	}

	/// <summary>
	/// Signed shortest step from sdeg to ddeg, in -180..180 for inputs 0..359. For example, (30,
	/// 10) gives -20, (350, 10) gives 20, and equal inputs give 0. At exactly 180 apart the result
	/// is positive.
	/// </summary>
	public int deg_ofs_calc (int sdeg, int ddeg)
	{
		int idx0, idx1;

		if (sdeg > ddeg) {
			idx0 = sdeg - ddeg;
			idx1 = 360 - sdeg + ddeg;
			if (idx0 < idx1) {
				return -idx0;
			} else {
				return idx1;
			}
		} else {
			idx0 = sdeg + (360 - ddeg);
			idx1 = ddeg - sdeg;
			if (idx0 < idx1) {
				return -idx0;
			} else {
				return idx1;
			}
		}
	}

	/// <summary>
	/// Same shortest distance without sign, in 0..180.
	/// </summary>
	public int abs_deg_ofs_calc (int sdeg, int ddeg)
	{
		int idx0, idx1;

		if (sdeg > ddeg) {
			idx0 = sdeg - ddeg;
			idx1 = 360 - sdeg + ddeg;
			if (idx0 < idx1) {
				if (idx0 < 0) {
					return -idx0;
				}
				return idx0;
			} else {
				if (idx1 < 0) {
					return -idx1;
				}
				return idx1;
			}
		} else {
			idx0 = sdeg + (360 - ddeg);
			idx1 = ddeg - sdeg;
			if (idx0 < idx1) {
				if (idx0 < 0) {
					return -idx0;
				}
				return idx0;
			} else {
				if (idx1 < 0) {
					return -idx1;
				}
				return idx1;
			}
		}
	}

	/// <summary>
	/// Clearing sensor_data_in makes the control step return early until new data arrives.
	/// </summary>
	public void sys_katamuki_deg_init ()
	{
		gameSystem.sensor_data_in = 0;
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;
	}

	/// <summary>
	/// Returns 1 while base capture is still counting down.
	/// </summary>
	public int sys_katamui_sensor_init_chk ()
	{
		if (_sys_katamuki.init_wait > 0) {
			return 1;
		}
		return 0;
	}

	public int chk_sensor_deg (int degx, int degy, int degz)
	{
		if (degx <= 90 || degx >= 270) {
			if (degy <= gameSystem.KEY_DIR_31 || degy >= 295) {
				if (degz >= gameSystem.KEY_DIR_16 && degz <= 70) {
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Rebuilds _katamuki_key on every call, and it stays 0 while no sensor data has arrived.
	/// During init_wait the current reading becomes the base, so base and now match until the
	/// countdown ends.
	/// </summary>
	public void sys_katamui_sensor_ctrl ()
	{
		int ix;
		short[] degxyz = new short[3];

		_katamuki_key_work._katamuki_key = 0;

		if (gameSystem.sensor_data_in == 0) {
			return;
		}
		if (_sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0) {
			_sys_katamuki = _sys_now_katamuki;
			this.sys_katamuki_deg_calc (_sys_katamuki, degxyz);
			_katamuki_key_work.base_degx = degxyz [0];
			_katamuki_key_work.base_degy = degxyz [1];
			_katamuki_key_work.base_degz = degxyz [2];
			this.sys_katamuki_deg_calc (_sys_now_katamuki, degxyz);
			_katamuki_key_work.now_degx = degxyz [0];
			_katamuki_key_work.now_degy = degxyz [1];
			_katamuki_key_work.now_degz = degxyz [2];
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;

			this.sys_katamuki_deg_calc2 (_sys_now_katamuki, degxyz);
			_katamuki_key_work.nor_degx = degxyz [0];
			_katamuki_key_work.nor_degy = degxyz [1];
			_katamuki_key_work.nor_degz = degxyz [2];

			this.chk_sensor_deg (_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
		}
		if (_sys_katamuki.init_wait > 0) {
			_sys_katamuki.init_wait--;
		} else {
			if (_sys_katamuki.x != 9999) {
				this.sys_katamuki_deg_calc (_sys_now_katamuki, degxyz);
				_katamuki_key_work.now_degx = degxyz [0];
				_katamuki_key_work.now_degy = degxyz [1];
				_katamuki_key_work.now_degz = degxyz [2];
				int idx0, idx1, idx2;
				int sdx, sdy, sdz;
				// With now first, a negative result means now is ahead of base. For example, now
				// 30 and base 10 give -20, which selects 0x1 or 0x80 below.
				idx0 = sdx = this.deg_ofs_calc (_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
				idx1 = sdy = this.deg_ofs_calc (_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
				idx2 = sdz = this.deg_ofs_calc (_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);

				if (idx0 < 0) {
					idx0 *= -1;
				}
				if (idx1 < 0) {
					idx1 *= -1;
				}
				if (idx2 < 0) {
					idx2 *= -1;
				}

				_katamuki_key_work._katamuki_key = 0;
				if (idx2 >= _katamuki_key_work._key_asobiy) {
					if (sdz < 0) {
						_katamuki_key_work._katamuki_key |= 0x1;
					} else {
						_katamuki_key_work._katamuki_key |= 0x8;
					}
					if (sdz < 0) {
						_katamuki_key_work._katamuki_key |= 0x1;
					} else {
						_katamuki_key_work._katamuki_key |= 0x8;
					}
					// The power values keep their last value while below threshold. Only
					// sys_katamuki_init zeroes them.
					_katamuki_key_work._katamuki_power_up_down = (short)idx2;
				}
				ix = _katamuki_key_work._key_asobix;
				if ((_katamuki_key_work._katamuki_key & 9) != 0) {
					// Mask 9 is 0x1 | 0x8. Once a z key is set, the x threshold rises 20%, so an
					// asobix of 10 becomes 12.
					ix = ix * 120 / 100;
				}

				if (idx0 >= ix) {
					if (sdx < 0) {
						_katamuki_key_work._katamuki_key |= 0x80;
					} else {
						_katamuki_key_work._katamuki_key |= 0x40;
					}
					_katamuki_key_work._katamuki_power_right_left = (short)idx0;
				}
			} else {
				_katamuki_key_work._katamuki_key = 0;
			}
		}
	}

	/// <summary>
	/// Always clears gameWork.msg. Only MOVE or 256 on the analog indices copies the current
	/// position into the gauges, at index key_idx - KEY_DIR_ANA_ALL. OFF leaves the gauges as they
	/// were.
	/// </summary>
	public void key_on_proc (int key_idx, int key_mode)
	{
		int i;
		int ai = 0;

		gameWork.msg = string.Empty;

		i = 0;
		switch (key_mode) {
		case 256:
		case gameSystem.SYS_KEY_BUTTON_MOVE:
			if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
				i = 1;
				ai = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		}

		if (i != 0) {
			this.shared_data.analog_gage_x_w [ai] = sys_button_set_move [key_idx, 2, 0];
			this.shared_data.analog_gage_y_w [ai] = sys_button_set_move [key_idx, 2, 1];
		}
	}

	public void key_on_proc_menu (int key_idx, int key_mode)
	{
	}

	public void sys_touch_ana_off ()
	{
		this.sys_touch_ana_ctrl (1);
	}

	public int chk_sys_touch_ena ()
	{
		int old = gameSystem.sys_touch_ana_off_time;

		gameSystem.sys_touch_ana_off_time = gameSystem.sys_touch_ana_off_time;
		if (gameSystem.sys_touch_ana_off_time < 2 || (old == gameSystem.sys_touch_ana_off_time && gameSystem.sys_touch_ana_off_time >= 2)) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// ソフトアナログキースレッド処理
	/// </summary>
	/// <param name="mode">0だったらタイマスレッドから呼ばれた".</param>
	public void sys_touch_ana_on (int mode = 0)
	{
		if (mode != 0) {
			// 通知指タッチ管理
			if (last_key_pos_on_x > 0) {
				sys_ana_touch_set_flg = 1;
				sys_ana_touch_set_x = last_key_pos_on_x;
				sys_ana_touch_set_y = last_key_pos_on_y;
				// 280ms
				key_start_on_time = DateTime.Now;
				key_start_on_time = key_start_on_time.AddMilliseconds (280);
			}

			sys_touch_ana_on_call = 1;

			sys_ana_touch_on_flg = 1;
			sys_ana_touch_on_time = 60;
			sys_ana_touch_set_chk = 0;

		} else {
			if (sys_touch_ana_off_time > 0) {
				sys_touch_ana_off_time--;
				last_key_pos_on_x = sys_ana_touch_set_x = 0;
				last_key_pos_on_y = sys_ana_touch_set_y = 0;
				old_last_key_pos_on_x = 0;
				old_last_key_pos_on_y = 0;
				sys_ana_touch_set_flg = 0;
				sys_touch_ana_on_time = 0;
				return;
			} else {
				sys_touch_ana_on_call = 1;
			}
			// ソフトアナログキーの実行中だったら、実行おんじをかす。
			if (sys_ana_touch_set_chk != 0) {
				sys_ana_touch_on_flg = 1;
				sys_ana_touch_on_time = 60;
			}
			sys_ana_touch_set_chk = 0;

			// ソフトアナログキー起動確認処理
			if (sys_touch_ana_on_time >= 1 && sys_ana_touch_set_flg == 0 && last_key_pos_on_x > 0) {
				if (sys_ana_touch_set_flg == 0) {
					sys_ana_touch_set_flg = 1;
					sys_ana_touch_set_x = last_key_pos_on_x;
					sys_ana_touch_set_y = last_key_pos_on_y;
					key_start_on_time = DateTime.Now;
					key_start_on_time = key_start_on_time.AddMilliseconds (280);
				}
			} else if (sys_touch_ana_on_time < 3 && sys_ana_touch_set_flg != 0) {
				last_key_pos_on_x = last_key_pos_on_y = 0;
				old_last_key_pos_on_x = last_key_pos_on_x;
				old_last_key_pos_on_y = last_key_pos_on_y;
			} else if (sys_touch_ana_on_time >= 3 && last_key_pos_on_x > 0) {
				old_last_key_pos_on_x = last_key_pos_on_x;
				old_last_key_pos_on_y = last_key_pos_on_y;
			}
		}
	}

	/// <summary>
	/// A mode 0 tick counts on_time up to a cap of 6 while on-calls keep arriving. Otherwise it
	/// starts a 10-tick off cooldown and clears positions. A nonzero mode forces an immediate
	/// clear.
	/// </summary>
	public void sys_touch_ana_ctrl (int mode = 0)
	{
		if (mode == 0) {
			// タイマ処理
			// チェックフラグが立っていた場合
			if (sys_touch_ana_on_call != 0) {
				sys_touch_ana_on_time++;
				if (sys_touch_ana_on_time > 6) {
					sys_touch_ana_on_time = 6;
				}
				sys_touch_ana_on_call = 0;
			} else {
				if (sys_touch_ana_on_time > 0) {
					sys_touch_ana_off_time = 10;
				}
				last_key_pos_on_x = last_key_pos_on_y = 0;
				old_last_key_pos_on_x = last_key_pos_on_x;
				old_last_key_pos_on_y = last_key_pos_on_y;
				sys_touch_ana_on_time = 0;
			}
		}

		if (mode != 0) {
			sys_ana_touch_on_time = 0;
		}

		// The 60-tick hold counts down here, and at 0 all soft-analog state is cleared.
		if (sys_ana_touch_on_time > 0) {
			sys_ana_touch_on_time--;
		} else {
			sys_ana_touch_on_time = 0;
			sys_ana_touch_on_flg = 0;
			sys_ana_touch_set_flg = 0;
			sys_ana_touch_set_x = 0;
			sys_ana_touch_set_y = 0;
			old_last_key_pos_on_x = 0;
			old_last_key_pos_on_y = 0;
		}
	}

	/// <summary>
	/// ダッシュ設定入力を行うアナログキーを処理する
	/// </summary>
	/// <param name="key_idx">Key index.</param>
	/// <param name="key_mode">Key mode.</param>
	public void key_on_proc_ana_d (int key_idx, int key_mode)
	{
		// The flag is forced on only for this call and restored after it, so key_on_proc_ana sees
		// soft analog as active.
		int old = gameSystem.sys_ana_touch_on_flg;
		gameSystem.sys_ana_touch_on_flg = 1;
		key_on_proc_ana (key_idx, key_mode);
		gameSystem.sys_ana_touch_on_flg = old;
	}
}
