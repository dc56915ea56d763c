/*
 * Holds movement, fall and warp helpers that all read and write one shared GameLib state, mostly
 * its scr_hensu array and per-character gchr_* arrays. The boots and spike checks run timers that
 * draw down a counter at scr_hensu[3722 + scr_hensu[269 + plyIdx]]. The direction helpers and
 * line_hit_chk share one facing code scheme, and srip_spc_key_set turns that scheme into key bits.
 * worp_pos_para_set picks a fall row from the character's cell and map number. It then either
 * queues a makPar setup, or applies fall damage and moves the character through gctrl_chara_worp,
 * or defers the player's move through the worpPos fields. gctrl_chara_worp and its 3D form place a
 * character, reset scroll and camera state, and store both party members' positions and facings in
 * scr_hensu 3732, 3734 and 3873.
 */
using UnityEngine;
using Project3D;

//! 前作の関数をまとめるクラス
public partial class gameSystem
{
/// <summary>
/// chr_touch_chk returns this index at once when the player's scan reaches it, before any screen,
/// life or distance test.
/// </summary>
private static int gchr_rinsetu_idx;

/// <summary>
/// Each row is {map png number, lowest pattern, highest pattern, layer passed to map_ptn_no_get},
/// ending with a -1 row. Rows for one map must stay contiguous, because map_ptn_dam_get stops at
/// the first row after the group. For example, map 6 covers the third through eleventh rows.
/// </summary>
private short[,] map_dmg_ptn_tbl = {
			{  0,   0,   6,  55 }, {  1,   0,  10,  55 },
			{  6,   7,   8,  56 }, {  6,  14,  15,  57 }, {  6,  30,  30,  58 },
			{  6,  36,  36,  59 }, {  6,  44,  45,  60 }, {  6,  51,  52,  61 },
			{  6,  67,  67,  62 }, {  6,  73,  73,  63 }, {  6,  83,  84,  64 },
			{  6,  90,  91,  65 }, {  7,   2,   4,  66 }, {  7,   9,  12,  67 },
			{  7,  16,  18,  68 }, {  7,  29,  30,  69 }, {  7,  37,  40,  70 },
			{  7,  45,  47,  71 }, {  7,  58,  59,  72 }, {  7,  66,  69,  73 },
			{  7,  74,  76,  74 }, {  7,  82,  83,  75 }, {  7,  90,  92,  76 },
			{ -1,  -1,  -1,  -1 }
};

private int[][] fall_area_tbl = new int[][] { new int[] { -1, 0, 0, 0, 0, 0 } };		// content not in the project; sized to the indexes read: only the -1 end row, 6 columns

private int[][] fall_worp_tbl = System.Array.ConvertAll(new int[1][], _ => new int[5]);		// content not in the project; sized to the indexes read: row 0 is the default read at the end-marker index of fall_area_tbl, columns 0..4

public static int[][] map_kurayami_tbl = { new int[0], new int[] { 2 } };		// darkness by map and area; the rest is not in the project. Map 1 is dark at the sight narabi_top_hensu_set gives it (scr_hensu[162] 2)

/// <summary>
/// Returns the first pattern under (px, py) that falls inside a row's inclusive range for this map,
/// trying the map's rows in order; otherwise it returns -1.
/// </summary>
private int map_ptn_dam_get(GameLib app, int px, int py, int map_png_no)
{
	int i;
	int j;
	int k;

	int f = 0;
	// f turns on at the first row for the map and ends the scan at the first row that differs. For
	// map_png_no 7, the scan skips the map 0, 1 and 6 rows, tests layer 66 against 2..4 first, and
	// ends at the -1 row.
	for (i = 0; map_dmg_ptn_tbl[i, 0] != -1; i++) {
		if (f == 0) {
			if (map_dmg_ptn_tbl[i, 0] == map_png_no) {
				f = 1;
			}
		}
		else if (map_dmg_ptn_tbl[i, 0] != map_png_no) {
			break;
		}
		if (f != 0) {
			k = map_dmg_ptn_tbl[i, 3];

			j = map_ptn_no_get(app, px, py, k);
			if (j >= map_dmg_ptn_tbl[i, 1] && j <= map_dmg_ptn_tbl[i, 2])
				return j;
		}
	}
	// Reached when the map has no rows or when no layer's pattern lands in its range.
	return -1;
}

/// <summary>
/// Returns 1 when sys_save[9] is set, boots are active, or special item 2 is held. Because ||
/// short-circuits, boots_chk and its boots_time update run only when sys_save[9] is 0.
/// </summary>
private int speed_max_chk(GameLib app)
{
	int f = 0;
	if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app, 2) > 0) {
		f = 1;
	}
	return f;
}

/// <summary>
/// Each call counts boots_time down by one. When it reaches 0, the counter at 3722 + scr_hensu[269
/// + plyIdx] drops by one, floored at 0, unless special item 2 is held. The next call reloads the
/// timer. For example, if soubi_status_chk returns 3, the counter pays 1 for every 18 ticks.
/// </summary>
private void boots_ctrl(GameLib app)
{
	int time;
	//勇者

	if (app.scr_hensu[3722 + app.scr_hensu[269 + app.plyIdx]] > 0) {
		time = app.boots_time;
		if (time > 0) {
			// If the 0xf000 equipment check is now 0, the timer is dropped at once without
			// charging the counter.
			if (soubi_status_chk(app, app.plyIdx, 0xf000) == 0) {
				time = 0;
			}
			else {
				time--;
				if (time <= 0) {
					if (bos_war_item_spc_chk(app, 2) == 0) {
						app.scr_hensu[3722 + app.scr_hensu[269 + app.plyIdx]]--;
						if (app.scr_hensu[3722 + app.scr_hensu[269 + app.plyIdx]] < 0) {
							app.scr_hensu[3722 + app.scr_hensu[269 + app.plyIdx]] = 0;
						}
					}
				}
			}
		}
		else {
			// An empty timer is reloaded as six times the equipment value, so a value of 0 leaves
			// the boots off.
			time = soubi_status_chk(app, app.plyIdx, 0xf000);
			time = time * 6;
		}

		app.boots_time = (short)time;
	}
}

/// <summary>
/// Does the same reload as boots_ctrl but never decrements, so polling it does not use up boots
/// time. It also counts special 8 as active boots.
/// </summary>
private bool boots_chk(GameLib app)
{
	bool f = false;
	int time;
	//勇者
	if (app.scr_hensu[3722 + app.scr_hensu[269 + app.plyIdx]] > 0) {
		time = app.boots_time;
		if (time > 0) {
			if (soubi_status_chk(app, app.plyIdx, 0xf000) == 0) {
				time = 0;
			}
		}
		else {
			time = soubi_status_chk(app, app.plyIdx, 0xf000);
			time = time * 6;
		}
		app.boots_time = (short)time;
		if (time > 0 || chk_ply_spc(app, app.plyIdx, 8)!=0) {
			f = true;
		}
	}
	// Boots read as inactive while scr_msg_wait is 3 or 9 or a script lock holds, even though the
	// timer was still refreshed above.
	if (f) {
		if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || Scr_lock_chk(app)) {
			f = false;
		}
	}
	return f;
}

/// <summary>
/// An idle spike timer is charged from the counter at 3722 + ply, at a cost of five times the
/// 0xd000 equipment value. If soubi_status_chk gives 2 (cost 10), a counter of 7 pays nothing and
/// leaves spike_time at 0. A counter of 12 drops to 2 and the timer starts at 10.
/// </summary>
private bool spike_chk(GameLib app)
{
	bool f = false;
	int time;
	int ply;

	ply = app.scr_hensu[269 + app.plyIdx];

	if (app.spike_time == 0) {
		time = soubi_status_chk(app, app.plyIdx, 0xd000);
		if (time > 0) {
			time = time * 5;

			// When the counter cannot cover the cost, nothing is deducted and the timer stays
			// idle.
			if (app.scr_hensu[3722 + ply] < time) {
				time = 0;
			}

			app.scr_hensu[3722 + ply] -= (short)time;
			if (app.scr_hensu[3722 + ply] < 0) {
				app.scr_hensu[3722 + ply] = 0;
			}
		}
		app.spike_time = (short)time;
	}
	else
		f = true;

	// The tick applies on the charging call too, so a fresh charge of 10 leaves 9. A timer that
	// was already running makes f true even if this tick ends it.
	time = app.spike_time;
	if (time > 0) {
		if (soubi_status_chk(app, app.plyIdx, 0xd000) == 0) {
			time = 0;
			app.spike_time = 0;
		}
		else {
			time--;
			app.spike_time = (short)time;
		}
	}
	// Special 6 counts as spikes even with no timer.
	if (time > 0 || chk_ply_spc(app, app.plyIdx, 6)!=0) {		//SPIKEの所持判定
		f = true;
	}
	return f;
}

/// <summary>
/// Feeds a movement key into spc_key_set, taken from the remembered joystick input or from the
/// current facing. It does nothing beyond clearing not_srip_cnt while worpWalkOld is positive.
/// </summary>
private void srip_spc_key_set(GameLib app)
{
	app.not_srip_cnt = 0;
	if (app.worpWalkOld > 0) {
		return;
	}

	// Facings 0 to 3 map to single key bits (64, 1, 128, 8), and facings 4 to 7 OR two of them.
	// This follows the code scheme of move_muki_get2, for example 5 = 2 | 1 and 7 = 0 | 3. A
	// facing of 0x7F gives no key.
	long f = 0;
	switch (app.gchr_move_muki[app.plyIdx]){
		case 0x7F:
		break;
		case 0x00:
			f = 64;
		break;
		case 0x01:
			f = 1;
		break;
		case 0x02:
			f = 128;
		break;
		case 0x03:
			f = 8;
		break;
		case 0x04:
			f = 64 | 1;
		break;
		case 0x05:
			f = 128 | 1;
			break;
		case 0x06:
			f = 128 | 8;
			break;
		case 0x07:
			f = 64 | 8;
		break;
	}
	// joy_memo equal to -1 means no memo, so nothing is set. The memo's own move bits take
	// priority. Otherwise the facing key is used only while joy_chk or joySripKey still holds a
	// move bit, and joy_chk is preferred over the facing.
	if (app.joy_memo != -1L) {
		if ((app.joy_memo & DEF_KEY_MOVE) != 0) {
			spc_key_set(app, (app.joy_memo & DEF_KEY_MOVE), (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
			app.joySripKey = 0;
		}
		else if(f != 0){
			if ((app.joy_chk & DEF_KEY_MOVE) != 0 ||
				(app.joySripKey & DEF_KEY_MOVE) != 0) {
				if ((app.joy_chk & DEF_KEY_MOVE) != 0) {
					spc_key_set(app, (app.joy_chk & DEF_KEY_MOVE), (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
					app.joy = app.joy_chk;
					app.joySripKey = 0;
				}
				else{
					spc_key_set(app, (f & DEF_KEY_MOVE), (KEY_ALL_WORK_IDX / (60 / cel_move_cnt)), 1);
					app.joy = f;
					app.joySripKey = 0;
				}
			}
		}
	}
}

/// <summary>
/// Snaps a character's position down to a multiple of spd, and spd must be non-zero. With spd 4, an
/// x of 130 has remainder 2 and becomes 128. C# % keeps the sign, so -5 becomes -4. The 16.16
/// fixed-point ply_fmov copies are rewritten so the next move starts from the snapped value.
/// </summary>
private void ply_pos_correct(GameLib app, int num, int spd)
{
	// spd is capped at one cell step of 60 / cel_move_cnt.
	if (spd > 60 / cel_move_cnt) {
		spd = 60 / cel_move_cnt;
	}
	int ax = app.gchr_x[num] % spd;
	int ay = app.gchr_y[num] % spd;
	if (ax != 0) {
		app.gchr_x[num] = app.gchr_object_x[num] -= (short)ax;
		app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
	}
	if (ay != 0) {
		app.gchr_y[num] = app.gchr_object_y[num] -= (short)ay;
		app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
	}
}

/// <summary>
/// Returns the facing code from num toward chkNum when num's extent crosses chkNum's centre line
/// and the two do not overlap on the other axis. It returns -1 when they overlap or num misses both
/// centre lines. num is tested at gchr_x/y and chkNum at gchr_object_x/y. With 60-unit sizes,
/// chkNum at (0,0) has centre (30,30), and num at (0,70) spans x 0..59, lies below 59, and gets 1.
/// </summary>
private sbyte line_hit_chk(GameLib app, int num, int chkNum)
{
	int sa = app.gchr_atr_size_x[num] - 1;
	int sb = app.gchr_atr_size_y[num] - 1;
	int cx = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
	int cy = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);
	if (app.gchr_x[num] <= cx && app.gchr_x[num] + sa >= cx) {
		if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)) {
			return (sbyte)1;
		}
		else if (app.gchr_y[num] + sb <= app.gchr_object_y[chkNum]) {
			return (sbyte)3;
		}
		else {
			return (sbyte)-1;
		}
	}
	else if (app.gchr_y[num] <= cy && app.gchr_y[num] + sb >= cy) {
		if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)) {
			return (sbyte)2;
		}
		else if (app.gchr_x[num] + sa <= app.gchr_object_x[chkNum]) {
			return (sbyte)0;
		}
		else {
			return (sbyte)-1;
		}
	}
	return (sbyte)-1;
}

/// <summary>
/// Chooses the dominant axis of the move from src to dst: 0 or 2 horizontally by the sign of dx,
/// and 1 or 3 vertically with 3 for growing y. Ties go to the horizontal axis, so dx=5, dy=-5 gives
/// 0, and dx=-3, dy=10 gives 3.
/// </summary>
private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
{
	short sax = (short)(dstX - srcX);
	short say = (short)(dstY - srcY);
	if (sax < 0) {
		sax *= (-1);
	}
	if (say < 0) {
		say *= (-1);
	}
	sbyte muki;
	if (sax < say) {
		if (dstY > srcY)
			muki = 3;
		else
			muki = 1;
	}
	else if (dstX < srcX)
		muki = 2;
	else
		muki = 0;
	return muki;
}

/// <summary>
/// Like move_muki_get, but any move with both dx and dy non-zero is diagonal. 4 and 5 are for
/// decreasing y and 7 and 6 for increasing y, with 5 and 6 for decreasing x. For example, dx=1,
/// dy=-20 gives 4.
/// </summary>
private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
{
	short sax = (short)(dstX - srcX);
	short say = (short)(dstY - srcY);
	if (sax < 0) {
		sax *= (-1);
	}
	if (say < 0) {
		say *= (-1);
	}
	sbyte muki;
	if (sax != 0 && say != 0) {
		if (dstY > srcY) {
			if (dstX < srcX)
				muki = 6;
			else
				muki = 7;
		}
		else {
			if (dstX < srcX)
				muki = 5;
			else
				muki = 4;
		}
	}
	else if (sax < say) {
		if (dstY > srcY)
			muki = 3;
		else
			muki = 1;
	}
	else if (dstX < srcX)
		muki = 2;
	else
		muki = 0;
	return muki;
}

//落下／パラシュート構築関係のFSプロセスから呼ばれるルーチン
private void worp_pos_para_set(GameLib app, int num)
{
	// i first counts the fall rows, then serves as a loop index. idx is left at the matched row,
	// or at the end-marker index when nothing matched.
	int i = 0, idx = 0, chipx, chipy, subNum;
	int f = 0;
	int dam, plynum;

	//プレイヤー退場は何もしない。
	if (num < 2 && app.scr_hensu[269 + num] < 0) {
		// A player slot whose scr_hensu[269 + num] entry is negative is skipped entirely.
		return;
	}

	//アクションマップ状態だった場合クリア
	if (num == app.old_ply_act_num) {
		app.old_ply_act_num = -1;
	}

	// Positions are 60 units per cell, the same scale gctrl_chara_worp_3d uses when it multiplies
	// world coordinates by 60.
	chipx = app.gchr_x[num] / 60;
	chipy = app.gchr_y[num] / 60;
	// The key is the low six bits of scr_hensu[299] shifted left two, ORed with scr_hensu[300]. 5
	// and 1 give 21. The packed word in fall_worp_tbl is unpacked the same way below.
	subNum = ((app.scr_hensu[299] & 0x3f) << 2) | app.scr_hensu[300];

	while (fall_area_tbl[i][0] != -1) { i++; }
	// A row matches on the key, an inclusive cell rectangle (columns 0 to 3), and a zero in column
	// 5.
	for (idx = 0; idx < i; idx++) {
		if (subNum == fall_area_tbl[idx][4]) {
			if (chipx >= fall_area_tbl[idx][0] && chipy >= fall_area_tbl[idx][1] &&
				chipx <= fall_area_tbl[idx][2] && chipy <= fall_area_tbl[idx][3] && fall_area_tbl[idx][5] == 0) {
				break;
			}
		}
	}
	// Column 0 is the count of makPar values, and 0 selects the direct fall path in the else
	// branch.
	app.makParCnt = fall_worp_tbl[idx][0];
	// The override flag is one-shot and is cleared here. f remembers it so mst_lok_fall can be set
	// further down.
	if (app.scr_hensu[3703] != 0) { // シナリオ上書きモード
		app.scr_hensu[3703] = 0;
		if ((app.scr_hensu[3700] & 64) == 0) { // アクションモード
			// 通行可能モード
			app.scr_hensu[3700] &= ~2;
		}
		f = 1;
	}



	// Columns 1 to 3 go to makParDat[0..2]. A count above 3 also unpacks column 4: 21 gives no 5
	// and sub 1 in makParDat[3] and [4], and the count is forced to 5.
	if (app.makParCnt > 0) {
		for (i = 0; i < 3; i++) {
			app.makParDat[i] = fall_worp_tbl[idx][i + 1];
		}
		if (app.makParCnt > 3) {
			int dat = fall_worp_tbl[idx][i + 1];
			int no;
			int sub = dat & 0x03;
			no = (dat >> 2) & 0x3f;
			app.makParDat[i] = no;
			app.makParDat[i + 1] = sub;
			app.makParCnt = 5;
		}
		// Character type 0 starts the sequence through scr_hensu 11, 3 and 0. Other types only get
		// KEY_DIR_2 set in their own flags.
		if (app.gchr_char_type[num] == 0) {
			if ((app.scr_hensu[3700] & 8) != 0) {
				app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
				app.old_ply_act_num = -1;
			}
			app.scr_hensu[11] = (short)num;
			app.scr_hensu[3] = KEY_DIR_MENU;
			app.scr_hensu[0] = 1;
			if (f != 0) {
				app.mst_lok_fall = 1;
			}
		}
		else {
			app.gchr_flg[num] |= KEY_DIR_2;
		}
	}
	else {
		// Without a makPar setup, the character returns to its make position. Type 0 characters
		// instead go to their stored positions at scr_hensu 3732/3734, and plynum is the other
		// slot (0 and 1 swap).
		app.ply_ent_flg = 0;
		plynum = (num + 1) & 1;

		chipx = app.gchr_make_x[num];
		chipy = app.gchr_make_y[num];
		if (app.gchr_char_type[num] == 0) {
			//勇者といのりが吊り天井で死ぬ
			app.ply_ent_flg = 3;
			chipx = app.scr_hensu[3732 + num];
			chipy = app.scr_hensu[3734 + num];

			// 勇者HP減らす

			dam = 0;
			if (app.scr_hensu[269 + num] >= 0 && app.scr_hensu[269 + num] < 2) {
				// The damage is 5% of the scr_hensu[3720 + id] value, with integer division, so
				// 240 gives 12. HP is floored at 1, so a fall never kills.
				dam = app.scr_hensu[3720 + app.scr_hensu[269 + num]] * 5 / 100;
			}

			app.gchr_hp[num] -= (short)dam;
			if (app.gchr_hp[num] <= 0) {
				app.gchr_hp[num] = 1;
			}

			// Bit 0x80 of scr_hensu[3700] makes the partner take the same percentage of its own
			// value.
			if ((app.scr_hensu[3700] & 0x080) != 0) {
				int plyChr = app.scr_hensu[269 + plynum];
				if (plyChr >= 0 && plyChr < 2) {
					dam = app.scr_hensu[3720 + plyChr] * 5 / 100;
					app.gchr_hp[plynum] -= (short)dam;
					if (app.gchr_hp[plynum] <= 0) {
						app.gchr_hp[plynum] = 1;
					}
				}
			}
			app.cptDrw |= 2;

			// The controlled player is not moved here. The target goes into the worpPos fields and
			// scr_hensu[6] is set to 6, while other characters are warped immediately.
			if (num == app.plyIdx) {
				app.worpPosX = chipx;
				app.worpPosY = chipy;
				app.worpMuki = app.gchr_muki[num];
				app.worpMap = app.scr_hensu[3730 + app.plyIdx];
				app.scr_hensu[6] = 6;
				app.local_map_jmp = -1;
			}
			else {
				gctrl_chara_worp(app, num, (short)chipx, (short)chipy, app.gchr_muki[num]);
			}
		}
		else {
			gctrl_chara_worp(app, num, (short)chipx, (short)chipy, app.gchr_muki[num]);
		}

		sp_chr_hensu_set(app, num);
	}
}


/*********************/
/* 移動先が決定後の処理　3次元版 */
/*********************/
private void gctrl_chara_worp_3d(GameLib app, int num, Vector3 pos, float muki)
{
	// Converts a 3D position and a yaw in degrees into the grid position and facing code. It then
	// runs the same bookkeeping as gctrl_chara_worp, except for the event, action-map and
	// fall-drawing resets.
	int	wk;

	//キャラ登録更新
	if (num == app.plyIdx) {
		app.ms_lock_cnt = 0;
		fukidasi_ctrl(app, -1);
	}

	if (num < 2) {
		app.ply_dam[num] = 0;
		app.old_speed = -1;
		if (num == app.plyIdx) {
			app.first_suberi_flg = 0;
		}
		app.chr_ptn_lock_wait[num] = 0;
	}

	// The remaining resets match gctrl_chara_worp: flag 32 cleared, scroll reinitialised with
	// scr_x/y at -9999, and map_jamp_flg raised unless the move is a loop warp.
	app.scr_hensu[3700] &= ~32;	// キャラを先に移動して判定できるようにするためのフラグ

	app.next_sroll_init = 2;
	app.scr_x = app.scr_y = -9999;

	if (!app.map_loop_worp_flg) {
		app.map_jamp_flg = true;
	}

	app.add_scr_x = app.add_scr_y = 0;

	// The yaw is truncated into quarters: 0..89 gives 1, 90..179 gives 0, 180..269 gives 3, and
	// anything else, including 270 and above or -90 and below, gives 2. For example, 135 gives 0.
	wk = (int)(muki / 90.0f);
	sbyte m;

	switch (wk){
		case 0:
			m = 1;
			break;
		case 1:
			m = 0;
			break;
		case 2:
			m = (sbyte)3;
			break;
		default:
			m = (sbyte)2;
			break;
	}

	if (num == app.plyIdx) {
		spc_key_init(app);
	}
	// World x and z are scaled by 60 into the grid units that the rest of the code uses.
	app.gchr_x[num] = app.gchr_object_x[num] = (short)(pos.x * 60.0f);
	app.gchr_y[num] = app.gchr_object_y[num] = (short)(pos.z * 60.0f);

	FieldManager.TransistArea(pos, muki);
	FieldManager.CameraJmpTarget();
	// The skybox and darkness are looked up with FieldManager.AreaID as it stands after
	// TransistArea has run.
	map_skybox_set(app, app.scr_hensu[299], FieldManager.AreaID);

	// Darkness defaults to 0, and both table dimensions are checked, so map 0 in any area stays 0
	// while map 1 in area 1 gives 2.
	app.scr_hensu[161] = 0;
	if (app.scr_hensu[299] < map_kurayami_tbl.Length && FieldManager.AreaID < map_kurayami_tbl[(int)app.scr_hensu[299]].Length) {
		app.scr_hensu[161] = (short)map_kurayami_tbl[(int)app.scr_hensu[299]][FieldManager.AreaID];
	}

	if (num < 2) {
		app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

		// Unless bit 2048 is set, both members' positions are saved. scr_hensu[3873] holds
		// character 0's facing in its low byte and character 1's in its high byte, so 0x0203 with
		// facing 0 for num 1 becomes 0x0003.
		if ((app.scr_hensu[3700] & 2048) == 0) {	//内容保持フラグ//Aμによるマップ移動
			if (app.ply_ent_flg >= 2) {	//<0:入場無し	 1:マップ情報のみ	2:両方	改めてマップ情報は保存する
				app.scr_hensu[3732 + num] = (short)(pos.x * 60.0f);
				app.scr_hensu[3734 + num] = (short)(pos.z * 60.0f) ;
				if(num==0){
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(m&0xff));
				}
				else{
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((m&0xff)<<8));
				}
				if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0) {//残ったキャラを移動
					short muki2 = m;
					short x = (short)(pos.x * 60.0f), y = (short)(pos.z * 60.0f);
					if (app.worpMukiSub != -1) {
						muki2 = app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1) {
						x = (short)app.worpPosXSub;
						y = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					// num is flipped to store the partner, at the worpPosSub override when
					// present, and flipped back so the code below still acts on the original
					// character. The Sub overrides are reset to -1 once used.
					num = (num + 1) & 1;
					app.scr_hensu[3732 + num] = x;
					app.scr_hensu[3734 + num] = y;
					if(num==0){
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki2&0xff));
					}
					else{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki2&0xff)<<8));
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
					num = (num + 1) & 1;
				}
			}
		}
	}

	// ply_ent_flg is consumed by the warp and cleared at the end of this block.
	if (app.ply_ent_flg > 0) {
		if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & (2048 | 128)) == 0) {//前に勇者が立ってると上の階にうげろへを持っていけないから
			//上の階に勇者が移動
			app.worpWalkOld = app.worpWalk = 4;
		}

		if (app.ply_ent_flg < 2 && num == app.plyIdx) {	//内容保持フラグが立ってないとき	2:保存してる情報で移動 //Aμによるマップ移動
			if ((app.scr_hensu[3700] & 2048) == 0) {
				app.scr_hensu[3732 + num] = (short)(pos.x * 60.0f);
				app.scr_hensu[3734 + num] = (short)(pos.z * 60.0f) ;
				if(num==0){
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(m&0xff));
				}
				else{
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((m&0xff)<<8));
				}
				if ((app.scr_hensu[3700] & 2) == 0) {//残ったキャラを移動
					short muki2 = m;
					short x = (short)(pos.x * 60.0f), y = (short)(pos.z * 60.0f);
					if (app.worpMukiSub != -1) {
						muki2 = app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1) {
						x = (short)app.worpPosXSub;
						y = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = (num + 1) & 1;
					app.scr_hensu[3732 + num] = x;
					app.scr_hensu[3734 + num] = y;
					if(num==0){
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki2&0xff));
					}
					else{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki2&0xff)<<8));
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
					num = (num + 1) & 1;
				}
			}
		}

		app.ply_ent_flg = 0;
	}

	// The facing is set after the partner blocks so the moved character's own facing is not lost.
	app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)m;

	chr_height_set(app, num);

	// カメラの現在位置と、注視点をあわせる
	if (num == app.scr_hensu[3701]) {
		//マッチング
		if (app.scr_hensu[290] != 0) {
			// num + 1 & 1 parses as (num + 1) & 1, which is the partner slot. The partner's view
			// is applied first so the final call leaves the camera on num.
			app.scr_now_x = app.gchr_x[num + 1 & 1];
			app.scr_now_y = app.gchr_y[num + 1 & 1];
			gctrl_char_view_change(app, num + 1 & 1);
		}
		app.scr_now_x = app.gchr_x[num];
		app.scr_now_y = app.gchr_y[num];
		gctrl_char_view_change(app, num);	// 視点位置を変更

		// マップ移動後最初に決定を押したときは歩行を止める
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;

		app.map_rewrite_flg = 1;

		// 視点キャラクター初期化
		app.view_char = -1;

		app.scr_flg[KEY_DIR_SC_DN] = 0;	// 下画面初期化

		// フローティング初期化
		app.flo_ply_sub_flg = 0;

		//勇者歩行カウンタクリア
		app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

		if (app.mag_atk_cnt > 0) {
			app.mag_atk_cnt = 0;
		}

		app.cptDrw |= 2;

		if (app.ply_efe_num == 5) {
			app.worpWalkOld = app.worpWalk = 0;
		}

		// 視点ジャンプフラグ
		if (app.scr_flg[KEY_DIR_3] != 0) {
			app.scr_flg[KEY_DIR_3] = 0;
		}
	}

	if (num == 0) {
		// 勇者

		if (app.scr_hensu[3701] == 0) {
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.gchr_flg[num] &= ~0x80000;
		}

		// アクションマップ移行
		if (app.old_ply_act_num != -1) {
			app.scr_hensu[3700] |= 8;
			app.ply_act_num = app.old_ply_act_num;
			app.old_ply_act_num = -1;
		}
	}

	// WORP時の色々好きにさせるためにフラグ立てる
	app.now_chr_worp_flg = 1;

	// トップイベント更新
	if (num == app.plyIdx) {
		// The saved old positions are both set to the arrival point so no scroll delta carries
		// across the jump.
		map_top_obj_chk(app);

		// 視点移動しないマップのスクロール関係
		UnityEngine.Vector3 playerPos = FieldManager.ObjectPosGet(app.plyIdx);
		app.player_old_pos = playerPos;
		app.before_player_old_pos = playerPos;
	}

}


/*******************/
/* 移動先が決定後の処理 */
/*******************/
private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
{
	// Moves a character to grid coordinates and resets the scroll, camera, input and save state
	// tied to it. It also repositions event characters and the action-map character when the moved
	// one is the camera target or character 0.
	int	i;

	//キャラ登録更新
	if (num == app.plyIdx) {
		app.ms_lock_cnt = 0;
		fukidasi_ctrl(app, -1);
	}

	if (num < 2) {
		app.ply_dam[num] = 0;
		app.old_speed = -1;
		if (num == app.plyIdx) {
			app.first_suberi_flg = 0;
		}
		app.chr_ptn_lock_wait[num] = 0;
	}

	app.scr_hensu[3700] &= (~32);	// キャラを先に移動して判定できるようにするためのフラグ

	app.next_sroll_init = 2;
	app.scr_x = app.scr_y = -9999;

	if (!app.map_loop_worp_flg) {
		app.map_jamp_flg = true;
	}


	app.add_scr_x = app.add_scr_y = 0;

	// Only the low byte of the facing is kept, which matches the byte slots of scr_hensu[3873].
	muki = (short)(muki & 0xff);

	if (num == app.plyIdx) {
		spc_key_init(app);
	}
	app.gchr_x[num] = app.gchr_object_x[num] = chipx;
	app.gchr_y[num] = app.gchr_object_y[num] = chipy;

	if (num < 2) {
		app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

		if ((app.scr_hensu[3700] & 2048) == 0) {	//内容保持フラグ//Aμによるマップ移動
			if (app.ply_ent_flg >= 2) {	//<0:入場無し	 1:マップ情報のみ	2:両方	改めてマップ情報は保存する
				app.scr_hensu[3732 + num] = chipx;
				app.scr_hensu[3734 + num] = chipy;
				if(num==0){
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki&0xff));
				}
				else{
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki&0xff)<<8));
				}
				if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0) {//残ったキャラを移動
					short muki2 = muki;
					short x = chipx, y = chipy;
					if (app.worpMukiSub != -1) {
						muki2 = app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1) {
						x = (short)app.worpPosXSub;
						y = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = (num + 1) & 1;
					app.scr_hensu[3732 + num] = x;
					app.scr_hensu[3734 + num] = y;
					if(num==0){
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki2&0xff));
					}
					else{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki2&0xff)<<8));
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
					num = (num + 1) & 1;
				}
			}
		}
		else if (num != app.ply_sub_num || (app.scr_hensu[3700] & 2) == 0) {
			//あなたは残っているメンバの位置へ移動する
			app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[3732 + num];
			app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[3734 + num];
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			if(num==0){
				muki = (short)(app.scr_hensu[3873] & 0xff);
			}
			else{
				muki = (short)((app.scr_hensu[3873]>>8) & 0xff);
			}
		}
	}

	if (app.ply_ent_flg > 0) {
		if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & (2048 | 128)) == 0) {//前に勇者が立ってると上の階にうげろへを持っていけないから
			//上の階に勇者が移動
			app.worpWalkOld = app.worpWalk = 4;
		}

		if (app.ply_ent_flg < 2 && num == app.plyIdx) {	//内容保持フラグが立ってないとき	2:保存してる情報で移動 //Aμによるマップ移動
			if ((app.scr_hensu[3700] & 2048) == 0) {
				app.scr_hensu[3732 + num] = chipx;
				app.scr_hensu[3734 + num] = chipy;
				if(num==0){
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki&0xff));
				}
				else{
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki&0xff)<<8));
				}
				if ((app.scr_hensu[3700] & 2) == 0) {//残ったキャラを移動
					short muki2 = muki;
					short x = chipx, y = chipy;
					if (app.worpMukiSub != -1) {
						muki2 = app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1) {
						x = (short)app.worpPosXSub;
						y = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = (num + 1) & 1;
					app.scr_hensu[3732 + num] = x;
					app.scr_hensu[3734 + num] = y;
					if(num==0){
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff00)|(muki2&0xff));
					}
					else{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873]&0xff)|((muki2&0xff)<<8));
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
					num = (num + 1) & 1;
				}
			}
		}

		app.ply_ent_flg = 0;
	}

	app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;

	chr_height_set(app, num);

	// カメラの現在位置と、注視点をあわせる
	if (num == app.scr_hensu[3701]) {
		//マッチング
		if (app.scr_hensu[290] != 0) {
			app.scr_now_x = app.gchr_x[num + 1 & 1];
			app.scr_now_y = app.gchr_y[num + 1 & 1];
			gctrl_char_view_change(app, num + 1 & 1);
		}
		app.scr_now_x = app.gchr_x[num];
		app.scr_now_y = app.gchr_y[num];
		gctrl_char_view_change(app, num);	// 視点位置を変更

		// マップ移動後最初に決定を押したときは歩行を止める
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;

		app.map_rewrite_flg = 1;

		// 視点キャラクター初期化
		app.view_char = -1;

		app.scr_flg[KEY_DIR_SC_DN] = 0;	// 下画面初期化

		// フローティング初期化
		app.flo_ply_sub_flg = 0;

		//勇者歩行カウンタクリア
		app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

		if (app.mag_atk_cnt > 0) {
			app.mag_atk_cnt = 0;
		}

		app.cptDrw |= 2;

		if (app.ply_efe_num == 5) {
			app.worpWalkOld = app.worpWalk = 0;
		}

		// 視点ジャンプフラグ
		if (app.scr_flg[KEY_DIR_3] != 0) {
			app.scr_flg[KEY_DIR_3] = 0;
		}

		// Unless scr_flg[KEY_DIR_1] is set, type 1 characters whose flag bit 1 is set are sent
		// back to their make positions, scanning from the last slot down.
		for (i = (short)(app.eveChrCnt - 1); i >= 0; i--) {
			if (app.gchr_char_type[i] == 1 && app.scr_flg[KEY_DIR_1] == 0) {
				if ((app.gchr_flg[i] & 1) != 0) {
					app.gchr_x[i] = app.gchr_object_x[i] = app.gchr_make_x[i];
					app.gchr_y[i] = app.gchr_object_y[i] = app.gchr_make_y[i];

					chr_height_set(app, i);
				}
			}
		}
		//とべπで飛んだ瞬間から入場待ち状態の敵がダメージ与えられた
		for (i = 0; i < 1; i++) {
			// Only tama_flg[0] is cleared.
			app.tama_flg[i] = 0;
		}
	}

	if (num == 0) {
		// 勇者

		if (app.scr_hensu[3701] == 0) {
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.gchr_flg[num] &= ~0x80000;
		}

		// アクションマップ移行
		if (app.old_ply_act_num != -1) {
			app.scr_hensu[3700] |= 8;
			app.ply_act_num = app.old_ply_act_num;
			app.old_ply_act_num = -1;
		}

		//下り階段(主人公サブ人間)マップ移動→アクションマップ生成時に違う背景で生成
		if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
			// The action-map character is placed so its bottom row sits 8 units below num's top. A
			// y of 600 with a height of 60 gives 549. It faces 3 unless it is slot 1.
			if (app.ply_act_num > 0) {
				chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
				app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
				app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
				if (app.ply_act_num != 1) {
					muki = (short)3;
				}
				app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
				if (app.ply_act_num < 2) {
					app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
					app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
					app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
				}
			}
			else {
				//怪しげな沼の入り口(古)に配置した場合
				if (app.old_ply_act_num == -1) {
					// With no action character to restore, bits 0x400, 0x8 and 0x4 of
					// scr_hensu[3700] are cleared.
					app.scr_hensu[3700] &= ~0x40c;
				}
				else {
					app.scr_hensu[3700] |= 8;
					app.ply_act_num = app.old_ply_act_num;
					app.old_ply_act_num = -1;
				}
			}
		}
	}

	// Fall drawing is reset to a zoom of 100, and the per-player copies are reset only for slots 0
	// and 1.
	if (app.draw_fall_line != 0) {
		app.draw_fall_line = 0;
		app.draw_chr_zoom = 100;
		app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
		if (num < 2) {
			app.draw_fall_line_fall[num] = 0;
			app.draw_chr_zoom_fall[num] = 100;
		}
	}

	// WORP時の色々好きにさせるためにフラグ立てる
	app.now_chr_worp_flg = 1;

	// トップイベント更新
	if (num == app.plyIdx) {
		map_top_obj_chk(app);
	}
}


//キャラとキャラの当たりチェック
// キャラ同士の当たりチェック
// 戻り値 超えてたらイベント番号を返す
private int chr_touch_chk(GameLib app, int num, short x, short y)
{
	// Scans from the last slot down and returns the first character near (x, y). It returns -1
	// when the loop runs out without a break.
	int	i;
	int	v;

	for (i = app.eveChrCnt - 1; i >= 0; i--) {
		if (num == app.plyIdx && gchr_rinsetu_idx == i) {
			return i;
		}
		// Slot num itself and type 14 characters are never touched.
		if (i == num || app.gchr_char_type[i] == 14) {//流れるフロアにキャラが当たれるのを防止
			continue;
		}

		// 画面に表示されて入る必要がある
		if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0)) {
			if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0) {
				v = sub_dis_get_light(app, x, y, app.gchr_x[i], app.gchr_y[i]);
				// The threshold is num's width minus 16, so a 60-wide character stops at distances
				// below 44.
				if (v < app.gchr_atr_size_x[num] - 16)
					break;
			}
		}
	}
	return i;
}

// 歩きループ系の
private void move_lop_end_set(GameLib app, int num)
{
	// When move_chr_chk finds a walk-loop entry for the character, it jumps that loop to its end
	// and keeps the character where it stands. Player slots also get their fixed-point copies
	// resynced.
	int i;

	i = move_chr_chk(app, num);
	if (i >= 0) {
		app.move_pos_idx[i] = app.move_pos_cnt[i];
		app.gchr_object_x[num] = app.gchr_x[num];
		app.gchr_object_y[num] = app.gchr_y[num];

		app.move_lop_flg[i] = 0;
		app.move_lop_chr = -1;

		if(num<2){
			app.ply_fmov_x[num]=app.gchr_x[num]*65536;
			app.ply_fmov_y[num]=app.gchr_y[num]*65536;
		}
	}
}

private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
{
	// Passes 0 as the third argument of gctrl_Scr_event_go_chk_sub.
	return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
}

// move_muki_get and chr_touch_chk for callers that hold the positions in ints (gameSystem.Player3D.cs).
private sbyte move_muki_get(GameLib app, int srcX, int srcY, int dstX, int dstY)
{
	// The int arguments are cast to short, so values outside the short range wrap before the
	// comparison.
	return move_muki_get(app, (short)srcX, (short)srcY, (short)dstX, (short)dstY);
}

private int chr_touch_chk(GameLib app, int num, int x, int y)
{
	return chr_touch_chk(app, num, (short)x, (short)y);
}
}
