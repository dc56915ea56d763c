/*
 * Draws the minimap and its blinking position marker, counts status icons, looks up party
 * equipment, runs the timed top-of-screen messages, and works out skill values and skill
 * description text. Nearly everything goes through app.scr_hensu: scr_hensu[269+idx] maps party
 * position idx to a character number, and each per-character value sits at a fixed base plus that
 * number. Code here treats a negative character number as no character. Both minimap routines cut
 * a window around character app.v2_scr_chr, limit it to the scroll bounds scr_min/scr_max, draw
 * that piece of image all_img[57], and then add mini_map_parts_set and a blinking square. Skill
 * text and heal amounts are scaled by skill level through bskill_pw_get.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public partial class gameSystem{
	/// <summary>
	/// top_msg_draw indexes this with top_msg_tbl[i][3] and splits each entry into 8-bit red, green
	/// and blue at bits 16, 8 and 0 to build the dimmed fade colours.
	/// </summary>
	private int[] top_msg_col_tbl = new int[1];		// content not in the project; sized to the indexes read: index top_msg_tbl[i][3], a script colour number (no bound in the code; 0 in plain scripts)
	/// <summary>
	/// Bit masks used by st_icon_draw_num_get when mode is not 0: each mask that shares a bit with
	/// stat adds one, so an empty list gives 0.
	/// </summary>
	private int[] stat_darw_list = new int[0];		// content not in the project; sized to the indexes read: enumerated only

	/// <summary>
	/// Draws the minimap at 4 pixels per map cell (sat_wait). A window of cells around the
	/// character is cut from all_img[57], mini_map_parts_set draws over it, and a blinking sat_wait
	/// square marks the character. map_px is passed by reference because the window moves left when
	/// it would pass 960+screen_ofx, and the caller keeps that moved x. Nothing is drawn when the
	/// map width is 0 or the image handle is -1.
	/// </summary>
	private void mini_map_write(gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, ref int map_px, int map_py, int ofx, int ofy, int pos=-1)
	{
		int stex_no = 498;
		int stex_no_old = KEY_DIR_8;
		int col2 = app.scr_hensu[90];
		int[] flip = new int[2];
		int size_x;
		int size_y;
		int sat_wait = 4;
		// much divides the source values given to SprReqSub and multiplies its two scale
		// arguments.
		int much = 2;

		if(app.map_size_x == 0 || shared_data.all_img[57]==-1) return;
		// Splits the base offset into whole cells and a remainder inside the cell. map_cel_size
		// must be nonzero here, and at least 2 for the marker, which divides by map_cel_size/2.
		size_x = sx_base / app.map_cel_size;
		size_y = sy_base / app.map_cel_size;
		int size_x_szuru = (sx_base % app.map_cel_size);
		int size_y_szuru = (sy_base % app.map_cel_size);
		int size_x_kansen = (short)((screen_width+59) / 60)/2*sat_wait;
		int size_y_kansen = (short)((screen_height+59) / 60)/2*sat_wait;
		//面積の算出
		size_x_kansen = (app.scr_max_x-app.scr_min_x) / 60;
		size_y_kansen = (app.scr_max_y-app.scr_min_y) / 60;

		//表示サイズ
		int x_base = size_x_kansen;
		int y_base = size_y_kansen;
		//右にでた場合
		int x_out = 0;
		//切り出し位置
		int sp_x;
		int sp_y;
		//２本目のミニマップの座標
		int size_x_pkon;
		int size_y_pkon;
		int size_x_blk;
		int size_y_blk;
		//ミニマップの透過度
		int smap_haba = 100;
		//ミニマップのX座標
		int smap_sx = 8;
		int smap_sy = 8;

		// sys_save[65] == 2 picks a 64-cell window. Every other value takes the else branch, which
		// repeats these steps with a KEY_DIR_18-cell window.
		if(app.sys_save[65] == 2) {
			x_base = (64*sat_wait);
			y_base = (64*sat_wait);
			// Window start in minimap pixels is ofx cells, plus the character's whole cells from
			// sx_base times 4, plus its remainder inside the cell divided by 15. Example with
			// map_cel_size 60, ofx 0, sx_base 0 and the character at x 150: 150/60*4 = 8 and
			// 150%60/15 = 2, so sp_x is 10 before the shift below.
			sp_x = ofx*sat_wait+((app.gchr_x[app.v2_scr_chr]-sx_base) / app.map_cel_size * sat_wait + ((app.gchr_x[app.v2_scr_chr]-sx_base) % app.map_cel_size) / (60/sat_wait));
			sp_y = ofy*sat_wait+((app.gchr_y[app.v2_scr_chr]-sy_base) / app.map_cel_size * sat_wait + ((app.gchr_y[app.v2_scr_chr]-sy_base) % app.map_cel_size) / (60/sat_wait));

			// Moves the start back KEY_DIR_2 cells so the character sits that far inside the
			// window instead of at its edge.
			sp_x -= KEY_DIR_2*sat_wait;
			sp_y -= KEY_DIR_2*sat_wait;
			//右のほうに外に出る場合
			if(sp_x+(64*sat_wait) > (app.scr_max_x-sx_base) / app.map_cel_size * sat_wait) {
				sp_x = (app.scr_max_x-sx_base) / app.map_cel_size * sat_wait - (64*sat_wait);
			}
			//下のほうに外にでる場合
			if(sp_y+(64*sat_wait) > (app.scr_max_y-sy_base) / app.map_cel_size * sat_wait) {
				sp_y = (app.scr_max_y-sy_base) / app.map_cel_size * sat_wait - (64*sat_wait);
			}
			if(sp_x < 0) {
				sp_x = 0;
			}
			if(sp_y < 0) {
				sp_y = 0;
			}

			//重なり予備
			if(x_base > (app.scr_max_x-app.scr_min_x) / app.map_cel_size * sat_wait) {
				x_base = (app.scr_max_x-app.scr_min_x) / app.map_cel_size * sat_wait;
			}
			if(y_base > (app.scr_max_y-app.scr_min_y) / app.map_cel_size * sat_wait) {
				y_base = (app.scr_max_y-app.scr_min_y) / app.map_cel_size * sat_wait;
			}

			//二本目のミニマップ
			size_x_pkon = x_base;
			size_y_pkon = y_base;

			//表示位置調整
			if(map_px+size_x_pkon > 960+screen_ofx) {
				map_px = 960+screen_ofx-size_x_pkon;
				smap_sx  = -8; //はみ出た場合戻す
			}

			//キャラが上部にいる場合は薄くする
			if(app.gchr_y[app.v2_scr_chr]-sy_base < size_y_pkon) {
				smap_haba = 65;
			}

			// Source x and y are the window start plus the base offset in minimap pixels. They and
			// the size are divided by much (2), while the two scale arguments are 100*much (200),
			// which balances the halved source.
			SprReqSub(shared_data.all_img[57], map_px+smap_sx, map_py+smap_sy,
					  (size_x*sat_wait+size_x_szuru/(60/sat_wait)+sp_x)/much,
					  (size_y*sat_wait+size_y_szuru/(60/sat_wait)+sp_y)/much,
					  size_x_pkon/much, size_y_pkon/much,
					  0, 0,
					  100*much, 100*much,
					  0, -1, 0, smap_haba, 100);

			size_x_blk = size_x_pkon;
			size_y_blk = size_y_pkon;

			int blk_x = (size_x+size_x_szuru/60)/5;
			int blk_y = (size_y+size_y_szuru/60)/5;
			int x_out_view = ((size_x+size_x_szuru/60)%5);
			int y_out_view = ((size_y+size_y_szuru/60)%5);

			size_x_pkon = size_x_pkon/sat_wait+x_out_view;
			size_y_pkon = size_y_pkon/sat_wait+y_out_view;

			int blk_num_x = (((app.scr_max_x-app.scr_min_x) / 60)+4) / 5;
			int blk_num_y = (((app.scr_max_y-app.scr_min_y) / 60)+4) / 5;
			int size_y_save = size_y_pkon;

			// The overlay gets the same source start without halving, the full window size and the
			// same screen origin as the image piece, so the two line up.
			mini_map_parts_set(app,size_x*sat_wait+size_x_szuru/(60/sat_wait)+sp_x, size_y*sat_wait+size_y_szuru/(60/sat_wait)+sp_y,size_x_blk,size_y_blk,0,0,map_px+smap_sx,map_py+smap_sy);

			// sysTim/8&1 flips every 8 ticks, so the marker switches between 0x1010e0 and white at
			// that rate.
			if((app.sysTim/8&1)==0) {
				__setColor(app, 0x1010e0);
			} else {
				__setColor(app, 0xffffff);
			}
		// Marker position is the screen origin, minus the window start, plus the character's
		// offset counted in half cells times sat_wait/2. Example: map_cel_size 60, character 150
		// right of sx_base: 150/30 = 5, then 5*4/2 = 10, the same pixel units as sp_x above.
		_fillRect(map_px-sp_x+((app.gchr_x[app.v2_scr_chr]-sx_base) / (app.map_cel_size/2) * sat_wait / 2)+smap_sx,
				  map_py-sp_y+((app.gchr_y[app.v2_scr_chr]-sy_base) / (app.map_cel_size/2) * sat_wait / 2)+smap_sy,
				  sat_wait, sat_wait);
	} else {
			// Same steps as the branch above with a KEY_DIR_18-cell window, so a change to one
			// branch must be copied into the other.
			x_base = (KEY_DIR_18*sat_wait);
			y_base = (KEY_DIR_18*sat_wait);
			sp_x = ofx*sat_wait+((app.gchr_x[app.v2_scr_chr]-sx_base) / app.map_cel_size * sat_wait + ((app.gchr_x[app.v2_scr_chr]-sx_base) % app.map_cel_size) / (60/sat_wait));
			sp_y = ofy*sat_wait+((app.gchr_y[app.v2_scr_chr]-sy_base) / app.map_cel_size * sat_wait + ((app.gchr_y[app.v2_scr_chr]-sy_base) % app.map_cel_size) / (60/sat_wait));

			sp_x -= KEY_DIR_2*sat_wait;
			sp_y -= KEY_DIR_2*sat_wait;
			//右のほうに外に出る場合
			if(sp_x+(KEY_DIR_18*sat_wait) > (app.scr_max_x-sx_base) / app.map_cel_size * sat_wait) {
				sp_x = (app.scr_max_x-sx_base) / app.map_cel_size * sat_wait - (KEY_DIR_18*sat_wait);
			}
			//下のほうに外にでる場合
			if(sp_y+(KEY_DIR_18*sat_wait) > (app.scr_max_y-sy_base) / app.map_cel_size * sat_wait) {
				sp_y = (app.scr_max_y-sy_base) / app.map_cel_size * sat_wait - (KEY_DIR_18*sat_wait);
			}
			if(sp_x < 0) {
				sp_x = 0;
			}
			if(sp_y < 0) {
				sp_y = 0;
			}

			//重なり予備
			if(x_base > (app.scr_max_x-app.scr_min_x) / app.map_cel_size * sat_wait) {
				x_base = (app.scr_max_x-app.scr_min_x) / app.map_cel_size * sat_wait;
			}
			if(y_base > (app.scr_max_y-app.scr_min_y) / app.map_cel_size * sat_wait) {
				y_base = (app.scr_max_y-app.scr_min_y) / app.map_cel_size * sat_wait;
			}

			//二本目のミニマップ
			size_x_pkon = x_base;
			size_y_pkon = y_base;

			//表示位置調整
			if(map_px+size_x_pkon > 960+screen_ofx) {
				map_px = 960+screen_ofx-size_x_pkon;
				smap_sx  = -8; //はみ出た場合戻す
			}

			//キャラが上部にいる場合は薄くする
			if(app.gchr_y[app.v2_scr_chr]-sy_base < size_y_pkon) {
				smap_haba = 65;
			}

			SprReqSub(shared_data.all_img[57], map_px+smap_sx, map_py+smap_sy,
					  (size_x*sat_wait+size_x_szuru/(60/sat_wait)+sp_x)/much,
					  (size_y*sat_wait+size_y_szuru/(60/sat_wait)+sp_y)/much,
					  size_x_pkon/much, size_y_pkon/much,
					  0, 0,
					  100*much, 100*much,
					  0, -1, 0, smap_haba, 100);

			size_x_blk = size_x_pkon;
			size_y_blk = size_y_pkon;

			int blk_x = (size_x+size_x_szuru/60)/5;
			int blk_y = (size_y+size_y_szuru/60)/5;
			int x_out_view = ((size_x+size_x_szuru/60)%5);
			int y_out_view = ((size_y+size_y_szuru/60)%5);

			size_x_pkon = size_x_pkon/sat_wait+x_out_view;
			size_y_pkon = size_y_pkon/sat_wait+y_out_view;

			int blk_num_x = (((app.scr_max_x-app.scr_min_x) / 60)+4) / 5;
			int blk_num_y = (((app.scr_max_y-app.scr_min_y) / 60)+4) / 5;
			int size_y_save = size_y_pkon;

			mini_map_parts_set(app,size_x*sat_wait+size_x_szuru/(60/sat_wait)+sp_x, size_y*sat_wait+size_y_szuru/(60/sat_wait)+sp_y,size_x_blk,size_y_blk,0,0,map_px+smap_sx,map_py+smap_sy);

			if((app.sysTim/8&1)==0) {
				__setColor(app, 0x1010e0);
			} else {
				__setColor(app, 0xffffff);
			}
		_fillRect(map_px-sp_x+((app.gchr_x[app.v2_scr_chr]-sx_base) / (app.map_cel_size/2) * sat_wait / 2)+smap_sx,
				  map_py-sp_y+((app.gchr_y[app.v2_scr_chr]-sy_base) / (app.map_cel_size/2) * sat_wait / 2)+smap_sy,
				  sat_wait, sat_wait);
	}
	}

	//ミニマップを作り直す
	private void mini_map_write2(gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy)
	{
		// Second minimap routine. cx and cy are the character position divided by cel and serve
		// directly as minimap pixels. The window is 2*offset by 2*friv cells scaled by mag and is
		// drawn at (map_px+8, map_py+8). Here map_px is a value parameter, so the right-edge shift
		// does not reach the caller.
		int stex_no = 498;
		int stex_no_old = KEY_DIR_8;
		int col2 = app.scr_hensu[90];
		int[] flip = new int[2];
		int mag = 4; // ミニマップの縮小倍率(4が基本)
		int rate = 2; // テクスチャの縮小率
		int cel = KEY_DIR_1; // 1ブロックの座標サイズ
		int alpha = 100; // 透過度
		int map_mx = 8; // X座標
		int map_my = 8; // Y座標

		if(app.map_size_x == 0 || shared_data.all_img[57]==-1) return;

		// 倍率設定
		int offset = KEY_DIR_2; // 半径
		int friv = KEY_DIR_2;
		// sys_save[65] == 2 widens the half-size on both axes from KEY_DIR_2 to KEY_DIR_18.
		if(app.sys_save[65] == 2) {
			offset = KEY_DIR_18;
			friv = KEY_DIR_18;
		}

		int mapsx = (int)(offset*2);
		int mapsy = (int)(friv*2);

		// 現在位置
		int cx = (app.gchr_x[app.v2_scr_chr])/cel;
		int cy = (app.gchr_y[app.v2_scr_chr])/cel;
		int size_x;
		int size_y;
		int dx;
		int dy;

		// 範囲切り取り調整
		int mx = cx-offset*mag;
		int my = cy-friv*mag;

		// MAPスクロールによる範囲ずれ
		if(app.scr_loop_flg == 0){
			if(mx < (int)(app.scr_min_x/cel)){
				mx = app.scr_min_x/cel;
			}
			if(my < (int)(app.scr_min_y/cel)){
				my = app.scr_min_y/cel;
			}

			if(mapsx > (app.scr_max_x-app.scr_min_x)/(app.map_cel_size)){
				mapsx = (app.scr_max_x-app.scr_min_x)/(app.map_cel_size);
			}
			if(mapsy > (app.scr_max_y-app.scr_min_y)/(app.map_cel_size)){
				mapsy = (app.scr_max_y-app.scr_min_y)/(app.map_cel_size);
			}

			// The far-edge clamp runs after the near-edge one, so on a map narrower than the
			// window mx can end below scr_min_x/cel.
			if(mx+mapsx*mag > (int)app.scr_max_x/cel){
				mx = (int)(app.scr_max_x/cel)-mapsx*mag;
			}
			if(my+mapsy*mag > (int)app.scr_max_y/cel){
				my = (int)(app.scr_max_y/cel)-mapsy*mag;
			}
		}

		// 修正位置の加算
		dx = cx-mx;
		dy = cy-my;

		// マップサイズ
		map_mx = 8;
		map_my = 8;
		// The right-edge test uses (mapsx+4)*mag, 4*mag pixels wider than the drawn window.
		size_x = mapsx+4;
		size_y = mapsy+4;

		// はみ出してる場合
		if(map_px + size_x*mag > 960+screen_ofx){
			map_px = 960+screen_ofx-size_x*mag;
		}

		// Source coordinates are halved by rate (2) and drawn at scale 100*rate. A negative start
		// is cut off: that part is filled with a strip and the image piece moves right or down by
		// the strip's size.
		if(app.scr_hensu[299] != 99){ // 未探索エリア用
			int ofx_zur, ofy_zur, h, v, x, y;
			ofx_zur = ofy_zur = 0;
			x = (int)mx/rate;
			y = (int)my/rate;
			h = (int)(mapsx*mag)/rate;
			v = (int)(mapsy*mag)/rate;
			int cw = h*rate;
			int ch = v*rate;
			if(x < 0){
				// Example: mx = -6 gives x = -3, so ofx_zur is 6 screen pixels, h loses 3 source
				// pixels, and the piece starts 6 pixels right of the minimap origin.
				ofx_zur = x*-1*rate;
				h += x;
				x = 0;
				// The strip is ofx_zur wide and the full window height ch. Its colour has zero RGB
				// bits plus 0xFF*alpha/100 (255 at alpha 100) shifted left by KEY_DIR_10.
				fillRectRGB(map_px+map_mx,map_py+map_my,ofx_zur,ch,0x0|(((int)(0xFF*alpha/100)&0xFF)<<KEY_DIR_10),0,1);
			}
			if(y < 0){
				ofy_zur = y*-1*rate;
				v += y;
				y = 0;
				fillRectRGB(map_px+map_mx,map_py+map_my,cw,ofy_zur,0x0|(((int)(0xFF*alpha/100)&0xFF)<<KEY_DIR_10),0,1);
			}
			SprReqSub(shared_data.all_img[57], (int)(map_px+map_mx+ofx_zur), (int)(map_py+map_my+ofy_zur),
					  (int)(x                 ),
					  (int)(y                 ), //テクスチャから切る位置
					  (int)(h), //切った大きさ
					  (int)(v),
					  0, 0,
					  (int)(100*rate), (int)(100*rate),
					  0, -1, 0, alpha, 100);
		} else { // 通常マップ用
			// Reads the image 80 pixels further right and down than mx/rate and my/rate, and does
			// not cut off a negative start.
			SprReqSub(shared_data.all_img[57], (int)(map_px+map_mx), (int)(map_py+map_my),
					  (int)(80 + mx/rate),
					  (int)(80 + my/rate), //テクスチャから切る位置
					  (int)(mapsx*mag/rate), //切った大きさ
					  (int)(mapsy*mag/rate),
					  0, 0,
					  (int)(100*rate), (int)(100*rate),
					  0, -1, 0, alpha, 100);
		}

		// The overlay start is mx and my rounded toward zero to a multiple of rate, matching the
		// halved source, with the window size not halved.
		mini_map_parts_set(app,(int)(mx/rate)*rate, (int)(my/rate)*rate, (int)(mapsx*mag), (int)(mapsy*mag), 0,0,map_px+map_mx, map_py+map_my);

		if((app.sysTim/8&1)==0) {
			__setColor(app, 0x1010e0);
		} else {
			__setColor(app, 0xffffff);
		}
		// The marker is mag pixels square at the character's offset inside the window, blinking as
		// in mini_map_write.
		_fillRect(map_px+map_mx+dx, map_py+map_my+dy, mag, mag); // ジエン点滅

		dx = 123; //じえん
		if(app.sys_save[65] == 1) {
			dx = 124; //あり
		}
	}

	private void mini_map_point_set(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int mode){
	}

	//白いマイナス記号表示の為
	private void minus_draw_str(gameSystem.GameLib app, int x, int y, int num, int mode, int type, int ofs)
	{
		int i;
		string[] mstr = new string[2]{RENTALIN.TEXT.no513,RENTALIN.TEXT.no514}; //マイナス記号

		// Draws the mode-th string num times, each ofs pixels further left than the last. mode
		// outside 0..1 throws IndexOutOfRangeException, and num 0 draws nothing.
		for(i = 0; i < num; ++i) {
			drawString_sub(app, mstr[mode], x -i*ofs, y, type);
		}
	}

	//黒いマイナス記号表示の為
	private void minus_draw_ptn(gameSystem.GameLib app, int x, int y, int num, int ofs)
	{
		int i;
		for(i = 0; i < num; ++i) {
			// Draws pattern 0x0017 at x, then ofs pixels further left each time, num times in all.
			draw_ptn(app, 0x0017, x -i*ofs, y);
		}
	}

	//勇者と主人公一時処理
	private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode)
	{
		int i = 0;

		// Each fixed mask is tested on its own, so mode 0 gives 0 to 4, and a bit found in two
		// masks counts once per mask.
		if(mode == 0){
			/* stat_tbl[]が4までしか対応してないので、ここはハードコードのままにしておく */
			if((stat & KEY_DIR_3) != 0) i++;
			if((stat & KEY_DIR_20) != 0) i++;
			if((stat & 68) != 0) i++;
			if((stat & 136) != 0) i++;
		} else {
			foreach(int tmp in stat_darw_list){
				if((stat & tmp) != 0){
					i++;
				}
			}
		}

		return i;
	}

	//新敵キャラ
	private int st_icon_draw_num_get_ex(gameSystem.GameLib app, int idx)
	{
		// Counts the icon tests that pass for battle character idx across btl_chr_flg,
		// btl_chr_flg2, btl_chr_flg3 and the four status-up types.
		int num = 0;

		if((app.btl_chr_flg[idx] & 1077936128) != 0)	num++;
		// These two lines form one group: the second test is tried only if the first fails, so
		// together they add at most one.
		if((app.btl_chr_flg[idx] & 16384)     != 0 || (app.btl_chr_flg2[idx] & 68157448) != 0)	num++;
		else if((app.btl_chr_flg[idx] & 8192) != 0 || (app.btl_chr_flg2[idx] & 81936)    != 0) num++;

		if((app.btl_chr_flg3[idx] & 67108864)     != 0) num++;
		if((app.btl_chr_flg3[idx] & 134217728)    != 0) num++;
		if((app.btl_chr_flg[idx]  & 33554432)     != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0)	num++;

		if((app.btl_chr_flg3[idx] & 3072)        != 0) num++;
		if((app.btl_chr_flg[idx]  & 8388608)  !=0 || (app.btl_chr_flg3[idx] & 58720256) !=0) num++;
		if((app.btl_chr_flg2[idx] & 8192)     != 0) num++;
		if((app.btl_chr_flg2[idx] & 536870912)!= 0) num++;
		if((app.btl_chr_flg3[idx] & 131072)   != 0) num++;
		if((app.btl_chr_flg3[idx] & 1)   != 0) num++;
		if((app.btl_chr_flg[idx]  & 67108864)  != 0) num++;
		if((app.btl_chr_flg2[idx] & 8388608)   != 0) num++;
		// Types 0 to 3 of btl_chr_status_up_get each add one when nonzero, so this part adds 0 to
		// 4.
		if(btl_chr_status_up_get(app, idx, 0, -1) != 0) num++;
		if(btl_chr_status_up_get(app, idx, 1, -1) != 0) num++;
		if(btl_chr_status_up_get(app, idx, 2, -1) != 0) num++;
		if(btl_chr_status_up_get(app, idx, 3, -1) != 0) num++;
		return num;
	}

	//装備可能リストのインデックスを取得
	private int have_item_list_idx_get(gameSystem.GameLib app, int item_idx)
	{
		int i;
		int idx = -1;
		// Linear search of the first have_item_list_max entries. It returns the lowest position
		// holding item_idx, or -1 when none does.
		for(i = 0; i < app.have_item_list_max; ++i) {
			if(app.have_item_list[i] == item_idx) {
				idx = i;
				break;
			}
		}
		return idx;
	}

	//全員が装備しているアイテムのチェック
	private int all_chr_soubi_chk(gameSystem.GameLib app, int item_no, int mode)
	{
		int i,max;
		int hit = 0;
		// mode 0 walks player_num_get positions and other modes walk btl_ply_max. Every matching
		// slot of every member counts, so one member holding the item in two slots adds 2.
		if(mode == 0) max = player_num_get(app);
		else          max = app.btl_ply_max;
		for(i = 0; i < max; ++i) {
			hit += chr_soubi_chk(app, i, item_no);
		}
		return hit;
	}

	// 装備欄 (キャラ番号を足して使う): 右手, 左手, 防具, アクセサリ, エース装備
	static readonly int[] chr_soubi_idx_tbl = { 514, 1744, 522, 3392, 530, 466, 594, 1219, 1227, 1235, 1278, 1286 };

	//パーティー idx 番目のキャラが装備している item_no の数
	private int chr_soubi_chk(gameSystem.GameLib app, int idx, int item_no)
	{
		int hit = 0;
		// A negative character number at position idx returns 0. Otherwise each of the 12 bases in
		// chr_soubi_idx_tbl plus that number is compared with item_no.
		int chr = app.scr_hensu[269+idx];
		if(chr < 0) return 0;
		for(int i = 0; i < chr_soubi_idx_tbl.Length; i++) {
			if(app.scr_hensu[chr_soubi_idx_tbl[i]+chr] == item_no) hit++;
		}
		return hit;
	}

	//キャラ chr 以外のパーティーメンバーが装備している item_no の数 (0 ならだれも装備していない)
	private int chr_soubi_chk2(gameSystem.GameLib app, int chr, int item_no)
	{
		int hit = 0;
		// Walks up to 6 positions and stops at the first negative character number, so members
		// after a gap are not counted. A position holding chr is skipped.
		for(int i = 0; i < 6; i++) {
			int c = app.scr_hensu[269+i];
			if(c < 0) break;
			if(c != chr) hit += chr_soubi_chk(app, i, item_no);
		}
		return hit;
	}

	//ストーリー用エースが装備している装備の数を調べる
	private int ace_soubi_chk(gameSystem.GameLib app, int idx, int item_no)
	{
		int hit = 0;
		// Outside battle every idx is checked; in battle only positions below btl_ply_max are. The
		// 8 bases are the last 8 of chr_soubi_idx_tbl.
		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[530+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[466+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[594+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[1219+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[1227+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[1235+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[1278+app.scr_hensu[269+idx]] == item_no) hit++;
			if(app.scr_hensu[1286+app.scr_hensu[269+idx]] == item_no) hit++;
		}
		return hit;
	}

	//ストーリー用エースが装備している装備の数を調べる '2016/10/18
	private int ace_soubi_chk2(gameSystem.GameLib app, int chr, int item_no)
	{
		int hit = 0;
		// Same 8 slots as ace_soubi_chk, but it takes a character number directly and has no
		// battle check.
		if(app.scr_hensu[530+chr] == item_no) hit++;
		if(app.scr_hensu[466+chr] == item_no) hit++;
		if(app.scr_hensu[594+chr] == item_no) hit++;
		if(app.scr_hensu[1219+chr] == item_no) hit++;
		if(app.scr_hensu[1227+chr] == item_no) hit++;
		if(app.scr_hensu[1235+chr] == item_no) hit++;
		if(app.scr_hensu[1278+chr] == item_no) hit++;
		if(app.scr_hensu[1286+chr] == item_no) hit++;
		return hit;
	}

	//ストーリー用エースが装備している装備の数を調べる
	//この場合は装備ボタンの表示状態をあわせるよ
	private int ace_soubi_pos_chk(gameSystem.GameLib app, int idx, int item_no)
	{
		int hit = 0;
		// Sets one bit per matching slot instead of counting: 1, 2, 4, 8, then KEY_DIR_2,
		// KEY_DIR_18, USER_KEY_BUTTON_MAX and 128. Example: the item in slots 530 and 1219 gives
		// 1|8 = 9.
		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[530+app.scr_hensu[269+idx]] == item_no) hit |= 1;
			if(app.scr_hensu[466+app.scr_hensu[269+idx]] == item_no) hit |= 2;
			if(app.scr_hensu[594+app.scr_hensu[269+idx]] == item_no) hit |= 4;
			if(app.scr_hensu[1219+app.scr_hensu[269+idx]] == item_no) hit |= 8;
			if(app.scr_hensu[1227+app.scr_hensu[269+idx]] == item_no) hit |= KEY_DIR_2;
			if(app.scr_hensu[1235+app.scr_hensu[269+idx]] == item_no) hit |= KEY_DIR_18;
			if(app.scr_hensu[1278+app.scr_hensu[269+idx]] == item_no) hit |= USER_KEY_BUTTON_MAX;
			if(app.scr_hensu[1286+app.scr_hensu[269+idx]] == item_no) hit |= 128;
		}
		return hit;
	}

	//ストーリー用エースが装備している装備の数を調べる '2016/10/26
	//この場合は装備ボタンの表示状態をあわせるよ
	private int ace_soubi_pos_chk2(gameSystem.GameLib app, int chr, int item_no)
	{
		int hit = 0;
		// Same bit for each slot as ace_soubi_pos_chk, for a character number and with no battle
		// check.
		if(app.scr_hensu[530+chr] == item_no) hit |= 1;
		if(app.scr_hensu[466+chr] == item_no) hit |= 2;
		if(app.scr_hensu[594+chr] == item_no) hit |= 4;
		if(app.scr_hensu[1219+chr] == item_no) hit |= 8;
		if(app.scr_hensu[1227+chr] == item_no) hit |= KEY_DIR_2;
		if(app.scr_hensu[1235+chr] == item_no) hit |= KEY_DIR_18;
		if(app.scr_hensu[1278+chr] == item_no) hit |= USER_KEY_BUTTON_MAX;
		if(app.scr_hensu[1286+chr] == item_no) hit |= 128;
		return hit;
	}

	//流れるメッセージの制御
	private void top_msg_draw(gameSystem.GameLib app)
	{
		app.not_key_zero_cnt_time = 3; //3フレーム無入力
		app.key_zero_cnt_time    = 0;  //何秒無入力でシステム終了確認
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		int i, pos, b,r,g,bl;
		for(i = 0; i < KEY_DIR_16; ++i) {
			// A slot is free when top_msg_tbl[i][0] (its x) is 9999. Field [1] is y, [2] the
			// top_msg index, [3] the colour number, [4] position bits, [5] the delay, [6] the
			// remaining display time, [7] the start value of [6], and [8] the font size, with 0
			// meaning 26.
			if(app.top_msg_tbl[i][0] != 9999) {
				//時間調整
				if(app.top_msg_tbl[i][5] > 0) { //待ち時間
					// Both countdowns pause while rireki_disp_flg is nonzero.
					if(app.rireki_disp_flg == 0) {
						app.top_msg_tbl[i][5]--;
					}
				} else {
					if(app.top_msg_tbl[i][6] > 0) { //表示時間
						pos = 4;
						setHutiColor(app, 0);
						// pos starts at 4, bit 2 of [4] sets it to 0, and bit 1 then ORs in 1, so
						// drawString_sub gets 0, 1, 4 or 5.
						if((app.top_msg_tbl[i][4]&2) != 0) pos = 0; //下
						if((app.top_msg_tbl[i][4]&1) == 1) { //情報表示枠ありの場合
							pos |=1;
							setHutiColor(app, 0);
						}
						int col_a = 96;
						// Fades by elapsed time [7]-[6]. The first three calls and the last three
						// draw at 33% colour with background alpha 31, the next three from each
						// end at 66% with 63, and the rest at full colour with 96. Example: [7]
						// 100 and [6] 98 give 2/3 = 0, so 33%.
						if((app.top_msg_tbl[i][7]-app.top_msg_tbl[i][6])/3 == 0 ||
						   app.top_msg_tbl[i][6] <= 3) {
							// Each channel is scaled with integer division, so 0xff becomes
							// 255*33/100 = 84.
							r = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >>16 )&0xff) *33/100;
							g = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >>8) &0xff) *33/100;
							bl=  (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff) *33/100;
							__setColor(app, r<<16|g<<8|bl);
							col_a = 31;
						} else if((app.top_msg_tbl[i][7]-app.top_msg_tbl[i][6])/3 == 1 ||
							app.top_msg_tbl[i][6] <= 6) {
							r = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >>16 )&0xff) *66/100;
							g = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >>8) &0xff) *66/100;
							bl=  (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff) *66/100;
							__setColor(app, r<<16|g<<8|bl);
							col_a = 63;
						} else {
							__setColor(app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]);
						}

						if(app.scr_flg[179] == 1){//背景を表示する場合
							int bg_x = 0;
							int bg_w = 960;
							int bg_h = 44;
							// With a nonzero screen_ofx the strip starts at -screen_ofx and spans
							// screen_width. A font size in [8] changes its height from 44 by
							// [8]-26, so 32 gives 50.
							if(screen_ofx != 0) {
								bg_x = -screen_ofx;
								bg_w = screen_width;
							}
							if(app.top_msg_tbl[i][8] != 0){//背景の高さ調整
								bg_h += app.top_msg_tbl[i][8] - 26;
							}
							// Only the top byte carries col_a, so the strip is black with that
							// alpha, starting 4 pixels above the text y.
							fillRectRGB(bg_x, app.top_msg_tbl[i][1]-4, bg_w, bg_h, 0x0|((col_a&0xFF)<<24), 0, 1);
						}
						if(app.top_msg_tbl[i][8] == 0){
							setFont(0,26);
						}else{
							setFont(0,app.top_msg_tbl[i][8]);
						}
						drawString_sub(app, get_pname_chg(app,app.top_msg[(int)app.top_msg_tbl[i][2]]),
										(int)app.top_msg_tbl[i][0],(int)app.top_msg_tbl[i][1],pos);
						// Resets the font after drawing so later text does not keep this message's
						// size.
						setFont(0,KEY_DIR_6);
						if(app.rireki_disp_flg == 0) {
							app.top_msg_tbl[i][6]--;
							if(app.scr_hensu[5818] != 0){ // マクロ emuCall 5818,2 でタイムアップを指示する。
								app.top_msg_tbl[i][6] = 0; // テキスト表示時間を０にしてタイムアップさせる。
							}
						}
					}
					// Runs in the same call as the last decrement, so a message clears in the call
					// where its time reaches 0. It is also reached at once when the delay is over
					// and [6] is already 0. The text goes to the history through save_now_scr_msg
					// and msg_rireki_set; then the slot is freed and top_msg_tbl_cnt is lowered.
					if(app.top_msg_tbl[i][6] == 0) {
						app.keep_scr_name = RENTALIN.TEXT.no515;
						app.keep_scr_name_idx = -1;
						app.save_now_scr_msg[0] = RENTALIN.TEXT.no516; //ＴＯＰ
						app.save_now_scr_msg[1] = get_pname_chg(app,app.top_msg[i]);
						int j;
						for(j = 2; j < 10+1;++j) {
							app.save_now_scr_msg[j] = RENTALIN.TEXT.no517; //・・・・
						}
						msg_rireki_set(app);
						app.not_key_zero_cnt_time = 6000/20; //上のメッセージがきえるだけなら即終了
						app.key_zero_cnt_time    = 0;  //何秒無入力でシステム終了確認
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i] = RENTALIN.TEXT.no518;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}

	//戦闘での場所による優先順位を取得
	private int btl_narabi_idx_get(gameSystem.GameLib app, int chr)
	{
		int a;
		int ret = 0;
		// Returns the first of positions 0 to 3 holding chr, or 0 when none does, so absence looks
		// the same as position 0. btl_narabi_idx_get2 returns -1 instead.
		for(a = 0; a < 4; ++a) {
			if(app.scr_hensu[269+a] == chr) {
				ret = a;
				break;
			}
		}
		return ret;
	}

	private int btl_narabi_idx_get2(gameSystem.GameLib app, int chr)
	{
		int a;
		int ret = -1;
		for(a = 0; a < 4; ++a) {
			if(app.scr_hensu[269+a] == chr) {
				ret = a;
				break;
			}
		}
		return ret;
	}

	//戦闘データ設定
	//idx:キャラ並び順, koudou:行動内容, dat:行動IDとか相手とか
	//'14/01/22
	private void semi_auto_dat_set(gameSystem.GameLib app, int idx, int koudou, int dat)
	{
		// Writes only while btl_fusion_act_flg is 0. Both values are cast to short, so values
		// outside the short range wrap.
		if(app.btl_fusion_act_flg == 0) {
			app.scr_hensu[984+app.scr_hensu[269+idx]] = (short)koudou;
			app.scr_hensu[992+app.scr_hensu[269+idx]] = (short)dat;
		}
	}

	//キャラに紐づくスキルを設定
	//idx:並び順, itemidx:アイテムの並び順
	//'14/01/09
	private void skl_pos_dat_set(gameSystem.GameLib app, int idx, int itemidx, int mode)
	{
		// mode 0 stores at 784 plus the character number, and other modes at SYS_KEY_BUTTON_MOVE
		// plus it. skl_pos_dat_get reads the same places back.
		if(mode == 0) {
			app.scr_hensu[784+app.scr_hensu[269+idx]] = (short)itemidx;
		} else {
			app.scr_hensu[SYS_KEY_BUTTON_MOVE+app.scr_hensu[269+idx]] = (short)itemidx;
		}
	}

	//キャラに紐づくスキルを取得
	//idx:並び順
	//'14/01/09
	private void skl_pos_dat_get(gameSystem.GameLib app, int idx,int mode)
	{
		int i;
		short zonz = 0;
		// Rebuilds the list for mode 0 or 1 and resets selection, then moves itemIdx to the stored
		// item's new position and recomputes the page start. Other modes skip the rebuild and
		// search for 0. If the item is not listed, itemIdx is not set here.
		int chr_no = app.scr_hensu[269+idx];
		app.selGrp = 0; //総合攻撃

		if(mode == 0) {
			zonz = app.scr_hensu[784+chr_no];
			use_skill_list_set(app, (1<<app.use_zoku_tbl[0]), chr_no, 1); // 属性スキルを除く
			app.item_show_mode = 2; //アイテムのみだよ

		} else if(mode == 1) {
			zonz = app.scr_hensu[SYS_KEY_BUTTON_MOVE+chr_no];
			use_skill_list_set(app, 0, chr_no, KEY_DIR_3);
			app.item_show_mode = 3; //スキル＋アイテムだよ
		}

		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);

		i = have_item_list_idx_get(app, zonz);
		if(i != -1) {
			app.itemIdx = i;
			app.itemIdxSta = bitem_idx_start_get(app, app.selBtl);
		}
	}

	//ストーリー用エースのスキルなどをリセットして戻す
	//'2016/11/05
	private void ace_skill_reset(gameSystem.GameLib app, int chr)
	{
	}

	//ストーリー用の装備をチェック
	//'2016/11/16
	private void ace_soubi_hensu_chk(gameSystem.GameLib app)
	{
	}

	//アイテム表示などのスタート番号を取得
	private int bitem_idx_start_get(gameSystem.GameLib app, int mode)
	{
		int idx = 0;
		int dsp = 8;
		// Page start for pages of 8: itemIdx 0 to 7 gives 0 and 19 gives 16. A negative itemIdx
		// gives 0.
		if(app.itemIdx >= dsp) { //画面外の場合
			idx = (app.itemIdx/dsp)*dsp;
		}
		return idx;
	}


	//スキルによる回復ダメージ計算
	//戦闘で適正応じた回復ダメージ量を計算する
	//use_chr_mnd:使用者の精神,skl_no:スキル番号,idx:並び順
	//'2016/11/15
	private int heel_hp_damage_get(gameSystem.GameLib app, int use_chr_mnd, int skl_no, int idx)
	{
		// Heal amount is power times use_chr_mnd / 100, with power from column 7 and a cap from
		// column 11, where -1 means no clamping. Outside battle, or below btl_ply_max, both are
		// first raised for the character's skill level. Example: power 50 at level 3 becomes 55,
		// and with mind 120 gives 66 before the cap.
		int dmg;
		int pw = skill_data_tbl[skl_no][7];
		int pw_max   = skill_data_tbl[skl_no][11];

		// Lower bound 0, applied only when a cap exists.
		int mini_pw = 0;
		//ミニメニューではやらない '2016/10/18
		if(!app.battle_flg || idx < app.btl_ply_max) {
			int hit_no = app.scr_hensu[269+idx];
			//属性と混同しないで
			pw       = bskill_pw_get(app, hit_no, skl_no, pw, 0, 0);   /*より高い方を取得*/
			if(skill_data_tbl[skl_no][11] != -1) {
				pw_max   = bskill_pw_get(app, hit_no, skl_no, pw_max, 0, 0);/*より高い方を取得*/
			}
		}

		dmg = (pw*use_chr_mnd)/100;

		//最低＆最大値チェック
		if(skill_data_tbl[skl_no][11] != -1) {
			if(dmg < mini_pw) {
				dmg = mini_pw;
			}
			if(dmg > pw_max) {
				dmg = pw_max;
			}
		}
		return dmg;
	}

	//スキル説明文から特殊文字を検索する
	//'14/01/22
	private string skl_setumei_chk(gameSystem.GameLib app, int chr, string str, int skl_no)
	{
		// Runs the substitution twice, so placeholders produced by the first pass are also
		// replaced.
		string test_text = str;
		try{
			test_text = skl_setumei_chk_sub(app, chr,str, skl_no);
			return skl_setumei_chk_sub(app, chr,test_text, skl_no);

		} catch( System.Exception ) {
			Debug.LogError("#### skl_setumei_chk="+str);
		}
		// After a failure, the text from the last pass that completed, or the original text if none
		// did, is returned.
		return test_text;
	}

	private string skl_setumei_chk_sub(gameSystem.GameLib app, int chr, string str, int skl_no)
	{
		// Replaces &N& with N, raised by bskill_pw_get unless chr is -1 and passed through
		// get_str_large_num. Replaces $N$ with spe_skill_setumei_add for skl_no and N. The & form
		// counts only while nbuf equals RENTALIN.TEXT.no520 and a digit follows. pos marks where
		// text not yet copied starts, with 0 meaning nothing has been copied.
		int i, pos, n,w;
		string nbuf = RENTALIN.TEXT.no519;
		pos = 0;
		n = str.Length;
		for(i = 0; i < n; ++i) {
			if(str[i] == '&' && nbuf == RENTALIN.TEXT.no520 && i+1 < n && str[i+1] >= '0' && str[i+1]<= '9') {
				if(pos != 0) {
					nbuf += str.Substring(pos, i-pos);
				} else {
					if(i != 0) {
						nbuf = str.Substring(0, i);
					}
				}
				pos = 1;
				for(; i+pos < n && str[i+pos] != '&';++pos);
				if(chr == -1) {
					// An unterminated or non-numeric &...& makes int.Parse throw, which
					// skl_setumei_chk catches. A bad $...$ number becomes 0 instead.
					w = int.Parse( str.Substring(i+1, (pos-1)));
				} else {
					w = bskill_pw_get(app, chr, skl_no, int.Parse( str.Substring(i+1, (pos-1))), 0, 0); //より高い方を取得
				}
				nbuf += get_str_large_num(app, w, 1);
				// Jumps past the closing marker; with the loop's ++i, the next character is copied
				// as text but never tested as a marker. Example "ab$2$cd": nbuf becomes "ab" plus
				// the $2 text, i and pos become 5, and "cd" is appended at the end.
				i = i + pos + 1;
				pos = i;
			} else 	if(str[i] == '$') {
				if(pos != 0) {
					nbuf += str.Substring(pos, i-pos);
				} else {
					if(i != 0) {
						nbuf = str.Substring(0, i);
					}
				}
				pos = 1;
				for(; i+pos < n && str[i+pos] != '$';++pos);
				try{
					w = int.Parse( str.Substring(i+1, (pos-1)));
				}catch( System.Exception ) {
					w = 0;
				}
				nbuf += spe_skill_setumei_add(app, skl_no, w);
				i = i + pos + 1;
				pos = i;
			}
		}
		// Copies the text after the last placeholder. With no placeholder, pos is still 0 and the
		// whole string is appended to the starting nbuf.
		if(pos < n) {
			nbuf += str.Substring(pos, i-pos);
		}
		nbuf = get_pname_chg(app,nbuf); //主人公の名前チェック
		if(!japan) {
			nbuf = nbuf.Replace(RENTALIN.TEXT.no521, RENTALIN.TEXT.no522);
		}
		return nbuf;

	}

	//スキル説明文のダメージ値を置き換える
	//'16/11/04
	private string skl_setumei_chk2(gameSystem.GameLib app, int chr, string str, int skl_no)
	{
		//総ダメージ算出
		System.Text.StringBuilder sb = new System.Text.StringBuilder(str);
		// Every RENTALIN.TEXT.no523 is replaced by no524 formatted with the damage: the skill's
		// base power when chr is -1, else that power raised for chr's skill level.
		int total_damage;
		//スキルで与えるダメージ計算
		if(chr == -1){
			total_damage = skill_data_tbl[skl_no][7];//自分で見るとき
		}else{
			total_damage = bskill_pw_get(app, chr, skl_no, skill_data_tbl[skl_no][7], 0, 0);//戦闘で使うとき
		}
		sb.Replace(RENTALIN.TEXT.no523, string.Format(RENTALIN.TEXT.no524,total_damage));
		return sb.ToString();
	}

	/// <summary>
	/// Skill value of character chr for skill skl_no grown with the skill's level: the higher of the
	/// character's own level of the skill (GetSkillLevel) and, for its weapon skill
	/// (get_bskill_num), the weapon skill level (get_bskill_lv); a positive lv given by the caller
	/// replaces both. mode 0 (power) adds 5% of val per level above 1; mode 3 (SP cost) takes 2% off
	/// per level above 1, down to half. Other modes and level 1 or less leave val.
	/// </summary>
	private int bskill_pw_get(gameSystem.GameLib app, int chr, int skl_no, int val, int mode, int lv)
	{
		if(lv <= 0) {
			// The range check applies only when the caller gives no lv; a positive lv is used even
			// for a negative chr.
			if(chr < 0 || skl_no < 0 || skl_no >= 200) {
				return val;
			}
			lv = GetSkillLevel(chr, skl_no);
			if(skl_no == get_bskill_num(app, chr) && get_bskill_lv(app, chr) > lv) {
				lv = get_bskill_lv(app, chr);
			}
		}
		if(lv <= 1) {
			return val;
		}
		if(mode == 0) {
			// Integer arithmetic: val 100 at lv 5 gives 120 in mode 0, and 100 - 8 = 92 in mode 3.
			// At lv 30, down 58 is capped at 50. Small values truncate: val 30 at lv 2 adds 1.
			val += val * (lv - 1) * 5 / 100;
		} else if(mode == 3) {
			int down = val * (lv - 1) * 2 / 100;
			if(down > val / 2) {
				down = val / 2;
			}
			val -= down;
		}
		return val;
	}
}
