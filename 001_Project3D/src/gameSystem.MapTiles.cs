/*
 * Loads a map's attribute and tile data, keeps the scroll position tracking a character, and draws
 * the map layers cell by cell. gctrl_map_png_set must run before gctrl_map_ptn_tbl_get: it
 * resolves the file index through map_file_tbl_idx_get, reloads the textures and rebuilds chgWlk
 * and atrWlk, and the pattern read then uses chgWlk to fill map_data. Each frame gctrl_scroll_map
 * sets the target scr_now_x/y, then gctrl_scr_map_write eases the drawn scr_x/y toward it and
 * calls gctrl_map_write. On the split screen the gctrl_v2_* methods copy one view's saved state
 * into the shared scr_* fields before each scroll and draw, and store it back afterwards.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// gctrl_map_png_set sets this to 3 on every map load.
	/// </summary>
	static long game_q_save_wait;
	/// <summary>
	/// Zeroed together with mini_map_wait on every map load in gctrl_map_png_set.
	/// </summary>
	int kumo_stop;
	/// <summary>
	/// gctrl_scroll_map resets this to -1 on every call.
	/// </summary>
	int mini_map_posi;
	int mini_map_wait;
	/// <summary>
	/// gctrl_scr_map_write passes the negative of this to set_draw_pofs while it draws, and sets
	/// the offset back to 0 on both of its exits.
	/// </summary>
	int set_ofs_num;

	/// <summary>
	/// Only index 1 is read here: when it is not 1, gctrl_map_write widens the drawn area by about
	/// half the view on each side.
	/// </summary>
	public float[] layer_zoom = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};



	/// <summary>
	/// Each row holds map, stop area, then extra cells up, down, right and left; map_space_get
	/// takes the first row matching both keys.
	/// </summary>
	private int[][] map_scroll_space_tbl = new int[0][];		// content not in the project; sized to the indexes read: rows looped by GetLength(0), columns 0..5
	/// <summary>
	/// When scr_hensu[1096] is above 0, base-layer cells whose pattern equals column 0 are drawn
	/// with column 1.
	/// </summary>
	private short[][] kakusi_yuka_tbl = new short[0][];		// content not in the project; sized to the indexes read: in parallel with map_png_name_tbl, columns 0..1
	/// <summary>
	/// Indexed as [image index][animation mode 0..2][entry]; an entry is a tile, a wait, then its
	/// frames, and -1 as the first value of a mode's first entry turns animation off for that mode.
	/// </summary>
	private short[][][][] map_ani_ofs_tbl = new short[0][][][];		// content not in the project; sized to the indexes read: rows used only below Length (gameSystem.MapTiles.cs)
	/// <summary>
	/// While efe_draw_flg is 7, gctrl_scr_map_write adds row hh to the drawn scroll position, with
	/// hh cycling through 0..5.
	/// </summary>
	private sbyte[][] shake_pos_tbl = System.Array.ConvertAll(new sbyte[6][], _ => new sbyte[2]);		// content not in the project; sized to the indexes read: rows 0..5, x and y

	/// <summary>
	/// Each row is a flat list of (stop area, tile) pairs; the base layer draws the tile paired
	/// with the player's stop area in cells outside the scroll limits.
	/// </summary>
	private short[][] map_over_ptn_tbl = System.Array.ConvertAll(new short[100][], _ => new short[0]);		// content not in the project; sized to the indexes read: one row per map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), pairs looped by Length

	/// <summary>
	/// A row is picked by the file index from map_file_tbl_idx_get. Element 0, whatever it names,
	/// is read as the attribute data through the file cache; a three-element row also loads element
	/// 1 into image slot KEY_DIR_ANA_ALL and element 2 into slot KEY_DIR_ANA_ALL2.
	/// </summary>
	private string[][] map_atr_file_table =
	{
		new string[]{"GALMap"},			//0
		new string[]{
		"files/Map/Yuka_1.png",		//0
		"files/Map/Arm_1.png",		//0
		"files/Map/Sht_1.png",			//0
		},					//0
		new string[]{
		"files/Map/Yuka_2.png",		//0
		"files/Map/Arm_1.png",			//0
		"files/Map/Sht_2.png",			//0
		},					//0
		new string[]{"GCMap"},			//1
		new string[]{
		"files/Map/Yuka_3.png",		//1
		"files/Map/Arm_1.png",			//1
		"files/Map/Sht_3.png",			//1
		},					//1
		new string[]{
		"files/Map/Yuka_4.png",		//1
		"files/Map/Arm_1.png",			//1
		"files/Map/Sht_4.png",			//1
		},					//1
		new string[]{"GLBMap"},		//2
		new string[]{
		"files/Map/Yuka_5.png",		//2
		"files/Map/Arm_1.png",			//2
		"files/Map/Sht_5.png",			//2
		},					//2
		new string[]{
		"files/Map/Yuka_6.png",		//2
		"files/Map/Arm_1.png",			//2
		"files/Map/Sht_6.png",			//2
		},					//2
		new string[]{"GOPMap"},		//3
		new string[]{
		"files/Map/Yuka_7.png",		//3
		"files/Map/Arm_2.png",			//3
		"files/Map/Sht_7.png",			//3
		},					//3
		new string[]{
		"files/Map/Yuka_8.png",		//3
		"files/Map/Arm_2.png",			//3
		"files/Map/Sht_8.png",			//3
		},					//3
	};

	// Maps (map << 2 | place) read from another file index; the plain form holds only the -1 end row,
	// so every map reads the files of its own number (map_file_tbl_idx_get).
	private short[][] map_file_chg_tbl = { new short[] { -1, -1 } };

	/// <summary>
	/// Base-layer cells whose pattern is -1 (0xffff) are drawn with this tile.
	/// </summary>
	private short[] map_null_parts_idx_tbl = new short[100];		// content not in the project; sized to the indexes read: index null_parts_map_num, a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))
	/// <summary>
	/// Multiplied by KEY_DIR_3, this gives the tile number where put mode 1 (tiles at or above it)
	/// and put mode 2 (tiles below it) split the upper layer.
	/// </summary>
	private sbyte[] map_kabuse_start_tbl = new sbyte[100];		// content not in the project; sized to the indexes read: index null_parts_map_num, a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))


	//==============================================================================
	//地図パターンテーブル取得処理
	//
	//引　数：app
	//	：int map_no		マップナンバー
	//	：int pla_no		マッププレイヤーナンバー
	//
	//返り値：なし
	//
	//==============================================================================
	private void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no)
	{		// ｻｲｽｳ, ｶｳﾝﾀ, ｲﾝﾃﾞｯｸｽ
		int x, idx, sch_cnt, k;

		sch_cnt = k = 0;
		// Each attempt repeats the same read, and a positive size ends the loop, so it runs at
		// most KEY_DIR_ANA_ALL times. Width and height come from the low bytes at offsets 0 and 2,
		// so each is at most 255 cells. If every attempt fails, map_size_x/y keep their earlier
		// values.
		while (sch_cnt <= 0 && k < KEY_DIR_ANA_ALL)
		{
			sch_cnt = map_data_read(app, 0, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (sch_cnt <= 0)
			{
				k++;
			}
			else
			{
				app.map_size_x = (short)(app.any_buff[0] & 0xff);
				app.map_size_y = (short)(app.any_buff[2] & 0xff);
			}
		}

		// Cells start after the 4-byte header, two little-endian bytes per cell, with x running
		// fastest. Example: on a map 3 cells wide, cell (1,2) is at 4 + (2*3+1)*2 = 18.
		idx = 4;
		//ｻｲｽﾞ分ﾙｰﾌﾟ
		for(int y = 0 ; y < app.map_size_y ; y++)
		{
			for(x = 0 ; x < app.map_size_x ; idx += 2, x++)
			{
				//地図のﾊﾟﾀｰﾝ情報を入れる
				app.map_data_put[x][y] = (app.any_buff[idx + 1] & 0xff) << 8 | (app.any_buff[idx + 0] & 0xff);
				// 0xffff is an empty cell; it takes the attribute stored for the last tile,
				// chgWlk[1499].
				if (app.map_data_put[x][y] == 0xffff)
				{
					app.map_data[x][y] = app.chgWlk[1499];
				}
				else if (app.map_data_put[x][y] >= 1500)
				{
					// Values of 1500 and above lie outside chgWlk, so map_data keeps whatever that
					// cell held before.
					continue;
				}
				else
				{
					// chgWlk must already have been rebuilt by gctrl_map_png_set for this map, or
					// the cell gets the previous map's attribute.
					app.map_data[x][y] = app.chgWlk[app.map_data_put[x][y]];
				}
			}
		}
	}

	//============================================================
	// gameSystem.map_file_tbl_idx_get
	// マップファイルインデックス値取得
	//	引数
	//		app, map_no, pla_no
	//	返答
	//		ファイルインデックス
	//============================================================
	private int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no)
	{
		int i, idx;

		idx = map_no;

		// Packs the map above the low two bits and the place in them. Example: map 5, place 2
		// gives 5*4+2 = 22. Places above 3 would overlap the next map's keys.
		int dat = (map_no << 2 | pla_no);

		// Linear scan up to the -1 end row; the first matching row wins, and with no match the
		// map's own number is returned.
		for (i = 0; map_file_chg_tbl[i][0] != -1; i++)
		{
			if (dat == map_file_chg_tbl[i][0])
			{
				idx = map_file_chg_tbl[i][1];
				break;
			}
		}

		return idx;
	}

	//==============================================================================
	//地図ポジション設定処理
	//
	//引　数：app
	//	：int map_no		マップナンバー
	//	：int pla_no		マッププレイヤーナンバー
	//
	//返り値：
	//
	//==============================================================================
	private void gctrl_map_png_set(GameLib app, int map_no, int pla_no)
	{
		int use_png, i, save, j;
		int k;

		// Unlike the other steps, this call and the resets below run before any file is read.
		GSYS.route_ctrl_init(1);

		mini_map_on_cnt = 0;

		game_q_save_wait = 3;

		app.scr_loop_flg = 0;
		// Maps numbered 0 or below turn on looping, which makes gctrl_scroll_map carry the player
		// across the map edges instead of clamping the view.
		if (map_no <= 0)
		{
			app.scr_loop_flg = 1;
		}
		// sys_flag_3gs is held at 0 while textures load and restored from save at the end;
		// sys_spc_col_flg is held at 2 for the same span and then set to 0.
		save = shared_data.sys_flag_3gs;
		shared_data.sys_flag_3gs = 0;
		shared_data.sys_spc_col_flg = 2;
		mini_map_wait = kumo_stop = 0;
		//ファイルインデックスを取得
		use_png = map_file_tbl_idx_get(app, map_no, pla_no);
		j = 0;

		// Stored as sbyte, so only file indexes up to 127 keep their value.
		app.map_png_num = (sbyte)use_png;
		//使用テクスチャを解放する

		Iimage_free(KEY_DIR_ANA_ALL);

		{
			int use_idx, one_on;
			sbyte[] chrPtn;

			int k2, k3;
			sbyte[] atr_bin_data;

			// The attributes processed, in order, ending at -1. The order matters because ranks
			// run on from one attribute to the next: the first attribute's tiles get ranks 0, 1, 2
			// and the next one continues from there.
			int[] atr_wlk_data = new int[] { KEY_DIR_9, 0, 2, KEY_DIR_7, 3, 4, 5, 6, 7, 1, KEY_DIR_6, KEY_DIR_8, 8, 9, 10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5, KEY_DIR_10, KEY_DIR_11, KEY_DIR_12, KEY_DIR_13, -1 };
			k3 = 0;
			// When file_cash_set returns -1 there is no buffer: k3 stays 0 and every chgWlk entry
			// is left at -1.
			use_idx = file_cash_set(map_atr_file_table[use_png][0]);
			atr_bin_data = null;
			if (use_idx != -1)
			{
				k3 = file_cash_size_get(use_idx);
				atr_bin_data = file_cash_buff_get(use_idx);
			}
			app.chgWlkCnt = 0;

			// Clears all 1500 slots and copies each attribute byte from offset 123 onward;
			// chgWlkCnt rises in step with i, so chgWlk[i] is the byte at i + 123. Example: a
			// 623-byte file fills slots 0..499, and anything beyond 1623 bytes is ignored.
			for (i = 0; i < 1500; i++)
			{
				app.atrWlk[i] = 0;
				app.atrWlkCnt[i] = 0;
				app.chgWlk[i] = -1;
				if (use_idx != -1 && i < k3 - 123)
				{
					app.chgWlk[app.chgWlkCnt] = (short)(atr_bin_data[i + 123] & 0xff);
					app.chgWlkCnt++;
				}
			}

			one_on = 0;
			i = 0;
			// Each pass renumbers every tile whose attribute is index or index + KEY_DIR_20 with
			// the next consecutive rank; one_over records the first rank given in the pass and j
			// the number of tiles.
			while (atr_wlk_data[i] != -1)
			{
				int index = atr_wlk_data[i];
				int add_index = index + KEY_DIR_20;
				j = 0;
				int one_over = -1;

				app.atrWlk[index] = 0;
				app.atrWlkCnt[index] = 0;
				for (k2 = 0; k2 < 1500; k2++)
				{
					if (app.chgWlk[k2] == index || app.chgWlk[k2] == add_index)
					{
						// During the KEY_DIR_6 pass, an atrWlk[1] still at 0 takes the rank about
						// to be given, provided some rank has already been handed out.
						if (index == KEY_DIR_6 && app.atrWlk[1] == 0 && one_on > 0)
						{
							app.atrWlk[1] = (short)one_on;
						}
						if (one_over == -1)
						{
							one_over = one_on;
						}
						// 0x4000 marks tiles that matched index + KEY_DIR_20. 0x8000 makes the
						// stored short negative, so no later pass, which compares against
						// non-negative indexes, can match an entry that was already renumbered.
						if (app.chgWlk[k2] == add_index)
						{
							app.chgWlk[k2] = (short)(one_on | 0x8000 | 0x4000);
						}
						else
						{
							app.chgWlk[k2] = (short)(one_on | 0x8000);
						}
						one_on++;
						j++;
					}
				}
				// KEY_DIR_9 stores its first rank in atrWlkStiStart and one past its last rank in
				// atrWlk; every other attribute stores its last rank. Example: KEY_DIR_9 is
				// processed first, so three such tiles get ranks 0..2 and give atrWlkStiStart 0
				// and atrWlk 3.
				if (j > 0)
				{
					switch (index)
					{
						case KEY_DIR_9:	//OKI
							app.atrWlkStiStart = (short)one_over;
							app.atrWlk[index] = (short)one_on;
							break;
						case 22://OKAIDAN_D:
						case 20://OKAIDAN_U:
						case 21://OKAIDAN_DR:
						case 8://HIT_UT:
						case 9://HIT_DT:
						case 10://HIT_LT:
						case 11://HIT_RT:
						case 1://KAB:
							app.atrWlk[index] = (short)(one_on - 1);
							break;
						default:
							app.atrWlk[index] = (short)(one_on - 1);
							break;
					}
					app.atrWlkCnt[index] = (short)j;
				}
				else
				{
					// KEY_DIR_8 without tiles takes the next unused rank, which the fill of
					// indexes 8..KEY_DIR_5 below starts from.
					if (index == KEY_DIR_8)
					{
						if (one_over != -1)
						{
							app.atrWlk[index] = (short)one_over;
						}
						else
						{
							app.atrWlk[index] = (short)one_on;
						}
					}
				}
				i++;
			}
			// A 0 here means the attribute got no usable last rank. KEY_DIR_7 falls back to one
			// below atrWlk[3], then to atrWlk[7], then to 1499. Example: atrWlk[3] = 40 gives 39.
			if (app.atrWlk[KEY_DIR_7] == 0)
			{
				app.atrWlk[KEY_DIR_7] = (short)(app.atrWlk[3] - 1);
				if (app.atrWlk[KEY_DIR_7] <= 0)
				{
					app.atrWlk[KEY_DIR_7] = app.atrWlk[7];
					if (app.atrWlk[KEY_DIR_7] == 0)
					{
						app.atrWlk[KEY_DIR_7] = 1499;
					}
				}
			}
			// KEY_DIR_6 falls back to atrWlk[7], then to the KEY_DIR_7 value settled just above,
			// so the order of these fallbacks matters.
			if (app.atrWlk[KEY_DIR_6] == 0)
			{
				app.atrWlk[KEY_DIR_6] = app.atrWlk[7];
				if (app.atrWlk[KEY_DIR_6] == 0)
				{
					app.atrWlk[KEY_DIR_6] = app.atrWlk[KEY_DIR_7];
				}
			}
			// Index 1 copies KEY_DIR_6, but takes atrWlk[0] instead when that copy is the 1499
			// fallback.
			if (app.atrWlk[1] == 0)
			{
				app.atrWlk[1] = app.atrWlk[KEY_DIR_6];
				if (app.atrWlk[1] == 1499)
				{
					app.atrWlk[1] = app.atrWlk[0];
				}
			}
			// When attribute 3 has tiles and attribute 1 has none, index 1 and KEY_DIR_7 are each
			// capped back to atrWlk[0] if they exceed the bound checked for them.
			if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1] == 0)
			{
				if (app.atrWlk[1] > app.atrWlk[3])
				{
					app.atrWlk[1] = app.atrWlk[0];
				}
				if (app.atrWlkCnt[KEY_DIR_7] == 0 && app.atrWlk[KEY_DIR_7] > app.atrWlk[0])
				{
					app.atrWlk[KEY_DIR_7] = app.atrWlk[0];
				}
			}
			if (app.atrWlk[2] == 0)
			{
				app.atrWlk[2] = (short)(app.atrWlk[1]);
			}
			// Clears only the 0x8000 pass mark; the 0x4000 variant flag stays, so each entry ends
			// as a rank, or a rank with 0x4000, or -1.
			for (i = 0; i < 1500; i++)
			{
				if (app.chgWlk[i] != -1 && (app.chgWlk[i] & 0x8000) != 0)
				{
					app.chgWlk[i] &= 0x7fff;
				}
			}
			// When the KEY_DIR_SC_UP value is above the KEY_DIR_1 value, every zero entry from
			// KEY_DIR_SC_UP through KEY_DIR_1 takes the largest value in that range.
			if (app.atrWlk[KEY_DIR_SC_UP] > app.atrWlk[KEY_DIR_1])
			{
				short l;
				short one_over;
				one_over = -1;
				for (l = KEY_DIR_SC_UP; l <= KEY_DIR_1; l++)
				{
					if (one_over < app.atrWlk[l])
					{
						one_over = app.atrWlk[l];
					}
				}
				for (l = KEY_DIR_SC_UP; l <= KEY_DIR_1; l++)
				{
					if (app.atrWlk[l] == 0)
					{
						app.atrWlk[l] = one_over;
					}
				}
			}

			short m;

			// Walks indexes 8 through KEY_DIR_5, filling each zero with the last nonzero value
			// seen, starting from the KEY_DIR_8 rank plus one. Example: a KEY_DIR_8 rank of 5 with
			// [8]=0, [9]=12, [10]=0 gives 6, 12, 12.
			short one_over2 = (short)(app.atrWlk[KEY_DIR_8] + 1);
			for (m = 8; m <= KEY_DIR_5; m++)
			{
				if (app.atrWlk[m] == 0)
				{
					app.atrWlk[m] = one_over2;
				}
				else
				{
					one_over2 = app.atrWlk[m];
				}
			}
			//部位判定の個数
			app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
			app.atrCnt_L_hit = app.atrWlkCnt[KEY_DIR_SC_UP] + app.atrWlkCnt[KEY_DIR_SC_DN] + app.atrWlkCnt[14] + app.atrWlkCnt[KEY_DIR_1];
			app.atrCnt_blk_hit = app.atrWlkCnt[KEY_DIR_2] + app.atrWlkCnt[KEY_DIR_3] + app.atrWlkCnt[KEY_DIR_4] + app.atrWlkCnt[KEY_DIR_5];

			Iimage_free(KEY_DIR_ANA_ALL2);

			// A row of the attribute file alone (map 0, "GALMap") names no images: both slots stay freed.
			// Slot 57 is always cleared, and it is refilled only when the row has a fourth entry.
			if (map_atr_file_table[use_png].Length > 2)
			{
				// Only rows of three or more elements load images; KEY_DIR_ANA_ALL2 was just freed
				// and KEY_DIR_ANA_ALL at the start of the method, so a one-element row leaves both
				// empty.
				image_set_png(app, map_atr_file_table[use_png][2], KEY_DIR_ANA_ALL2);
				image_set_png(app, map_atr_file_table[use_png][1], KEY_DIR_ANA_ALL);
			}
			image_delete(app, 57);
			if (map_atr_file_table[use_png].Length > 3)
			{
				image_set_png(app, map_atr_file_table[use_png][3], 57);
			}
			app.map_haba = KEY_DIR_3;
			shared_data.sys_flag_3gs = save;
			shared_data.sys_spc_col_flg = 0;

		}
	}

	private void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
	{
		int scr_x;
		int scr_y;
		int scr_siz_x;
		int scr_siz_y;
		int scr_min_y;
		int rewrite;
		int chr_wall;
		int ssiz_add_y, scr_mid_y, kotei;
		int scr_bk_x;
		int scr_bk_y;

		ssiz_add_y = app.scr_put_dot_size_y;

		// In mode 0 with scr_flg[KEY_DIR_SC_DN] set, the target copies view_x/y directly instead
		// of centring on xpos/ypos, and is clamped only on the side it moved toward.
		if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
		{
			scr_bk_x = app.scr_now_x;
			rewrite = app.view_x - app.scr_now_x;
			if (rewrite > 0)
			{
				app.scr_now_x = app.view_x;
				// A nonzero scr_flg[63] turns off every clamp to the scroll limits in this method.
				if (app.scr_flg[63] == 0 && app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			}
			else if (rewrite < 0)
			{
				app.scr_now_x = app.view_x;
				if (app.scr_flg[63] == 0 && app.scr_now_x < app.scr_min_x)
				{
					app.scr_now_x = app.scr_min_x;
				}
			}
			rewrite = app.view_y - app.scr_now_y;
			if (rewrite > 0)
			{
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			else if (rewrite < 0)
			{
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y < app.scr_min_y)
				{
					app.scr_now_y = app.scr_min_y;
				}
			}
		}
		else
		{
			//応急対応処理
			int int_min = app.scr_max_y - 240;

			scr_bk_x = app.scr_now_x;
			scr_bk_y = app.scr_now_y;

			// Centres the target on xpos/ypos with a further KEY_DIR_16 on each axis.
			app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + KEY_DIR_16;
			app.scr_now_y = ypos - ssiz_add_y / 2 + KEY_DIR_16;

			int wrk_scnt, chr_x, chr_y, chr_x_bk, chr_y_bk, sch_dir;
			wrk_scnt = 0;
			// Looping keeps a 600-unit margin from each edge. Example: limits 0..6000 with the
			// player at x 500: rewrite is 100, so the player moves to 6000 - 600 - 100 = 5300 and
			// bit 0 is set.
			sch_dir = 600;
			chr_x = app.gchr_x[app.plyIdx];
			chr_y = app.gchr_y[app.plyIdx];
			//ワープするような処理を作る。

			if (app.scr_loop_flg != 0)
			{
				if (chr_x < app.scr_min_x + sch_dir)
				{
					rewrite = app.scr_min_x + sch_dir - chr_x;
					chr_x = app.scr_max_x - sch_dir - rewrite;
					wrk_scnt |= (1 << 0);
				}
				else if (chr_x > app.scr_max_x - sch_dir)
				{
					rewrite = chr_x - (app.scr_max_x - sch_dir);
					chr_x = app.scr_min_x + sch_dir + rewrite;
					wrk_scnt |= (1 << 2);
				}
			}
			else
			{
				// Without looping the target is clamped so the view stays within the limits.
				if (app.scr_flg[63] == 0)
				{
					if (app.scr_now_x < app.scr_min_x)
					{
						app.scr_now_x = app.scr_min_x;
					}
					else if (app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x)
					{
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
			}
			if (app.scr_loop_flg != 0)
			{
				if (chr_y < app.scr_min_y + sch_dir)
				{
					rewrite = app.scr_min_y + sch_dir - chr_y;
					chr_y = int_min - sch_dir - rewrite;
					wrk_scnt |= (1 << 1);
				}
				else if (chr_y > int_min - sch_dir)
				{
					rewrite = chr_y - (int_min - sch_dir);
					chr_y = app.scr_min_y + sch_dir + rewrite;
					wrk_scnt |= (1 << 3);
				}
			}
			else
			{
				if (app.scr_flg[63] == 0)
				{
					int wrk;
					wrk = KEY_ALL_WORK_IDX;
					if (app.scr_now_y < app.scr_min_y)
					{
						app.scr_now_y = app.scr_min_y;
					}
					else if (app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y + wrk)
					{
						app.scr_now_y = app.scr_max_y + wrk - app.scr_put_dot_size_y;
					}
				}
			}
			// After a wrap, the top objects and (when sys_save[KEY_DIR_14] is 1 and a next
			// position is set) that position are shifted by the same distance the player jumps,
			// then the player is warped, so everything keeps its place relative to the player.
			if (wrk_scnt != 0)
			{
				app.map_loop_worp_flg = true;
				chr_x_bk = chr_y_bk = 0;
				// Mask 5 is bits 0 and 2, the horizontal wraps; mask 10 is bits 1 and 3, the
				// vertical ones.
				if ((wrk_scnt & 5) != 0)
				{
					chr_x_bk = chr_x - app.gchr_x[app.plyIdx];
				}
				if ((wrk_scnt & 10) != 0)
				{
					chr_y_bk = chr_y - app.gchr_y[app.plyIdx];
				}
				map_top_obj_ofs_add(app, chr_x_bk, chr_y_bk);
				if (app.sys_save[KEY_DIR_14] == 1)
				{
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
					{
						ply_next_pos_add(app, chr_x_bk, chr_y_bk);
					}
				}
				gctrl_chara_worp(app, app.plyIdx, (short)chr_x, (short)chr_y, app.gchr_muki[app.plyIdx]);
				if (app.sys_save[KEY_DIR_14] == 0)
				{
					route_search_loop(app, wrk_scnt, sch_dir);
				}
			}
		}
		// A map smaller than the view is centred: the negative spare room is halved and placed
		// before the minimum. Example: a map 400 wide in a 600-wide view gives -200 / 2 = -100, so
		// scr_now_x is scr_min_x - 100.
		scr_siz_x = app.scr_max_x - app.scr_min_x - ssizex;
		scr_siz_y = app.scr_max_y - app.scr_min_y - ssizey;
		if (scr_siz_x <= 0)
		{
			scr_siz_x /= 2;
			app.scr_now_x = app.scr_min_x + scr_siz_x;
		}
		if (scr_siz_y <= 0)
		{
			scr_siz_y /= 2;
			app.scr_now_y = app.scr_min_y + scr_siz_y;
		}

		// The window of top objects is set again only when the horizontal target moved during this
		// call.
		if (app.map_top_obj_wind_flg != 0 && scr_bk_x != app.scr_now_x)
		{
			map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
		}

		{
			int work_x, work_y;

			work_x = work_y = 0;
			{
				app.add_scr_x_work = 0;
				app.add_scr_y_work = 0;
				// A pending next_sroll_init drops the extra scroll offsets so the next draw snaps;
				// any mode other than 0 always drops them.
				if (app.next_sroll_init > 0)
				{
					app.add_scr_x = app.add_scr_y = 0;
				}

				mini_map_posi = -1;
				if (mode != 0)
				{
					app.add_scr_x_work = 0;
					app.add_scr_y_work = 0;
					app.add_scr_x = 0;
					app.add_scr_y = 0;
				}
			}
		}
		// Requests the redraw that gctrl_scr_map_write checks for.
		app.map_rewrite_flg = 1;
	}
	private void gctrl_scroll_base_pos_get(GameLib app, int xpos, int ypos)
	{
		int rewrite;

		int ssiz_add_y = app.scr_put_dot_size_y;
		// Scrolls only when the target is more than half a cell from the view centre, and then
		// only by the excess. Example: 60-unit cells, centre 300, xpos 350: rewrite is 50, above
		// 30, so the scroll moves 20.
		rewrite = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
		if (rewrite > app.map_cel_size / 2)
		{
			app.scr_now_x += rewrite - app.map_cel_size / 2;
			if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (rewrite < -app.map_cel_size / 2)
		{
			// Subtracting the negative half cell adds it, so the scroll moves back by the excess
			// beyond half a cell.
			app.scr_now_x += rewrite - -app.map_cel_size / 2;
			if (app.scr_now_x < app.scr_min_x)
			{
				app.scr_now_x = app.scr_min_x;
			}
		}
		rewrite = ypos - (app.scr_now_y + ssiz_add_y / 2);
		if (rewrite > app.map_cel_size / 2)
		{
			app.scr_now_y += rewrite - app.map_cel_size / 2;
			if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (rewrite < -app.map_cel_size / 2)
		{
			app.scr_now_y += rewrite - -app.map_cel_size / 2;
			if (app.scr_now_y < app.scr_min_y)
			{
				app.scr_now_y = app.scr_min_y;
			}
		}
	}

	private int gctrl_scroll_base_x_get(GameLib app, int xpos, int siz)
	{
		int rslt;
		// Places an object siz wide at xpos in the middle of the view, then clamps. Example: a
		// 600-wide view, xpos 1000 and siz 60 give 1000 - 270 = 730.
		rslt = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (rslt > app.scr_max_x - app.scr_put_dot_size_x)
		{
			rslt = app.scr_max_x - app.scr_put_dot_size_x;
		}
		else if (rslt < app.scr_min_x)
		{
			rslt = app.scr_min_x;
		}
		return rslt;
	}

	private int gctrl_scroll_base_y_get(GameLib app, int ypos, int siz)
	{
		int rslt;
		int ssiz_add_y = app.scr_put_dot_size_y;
		// Same as the x version, using the view height and the vertical limits.
		rslt = ypos - (ssiz_add_y - siz) / 2;
		if (rslt > app.scr_max_y - app.scr_put_dot_size_y)
		{
			rslt = app.scr_max_y - app.scr_put_dot_size_y;
		}
		else if (rslt < app.scr_min_y)
		{
			rslt = app.scr_min_y;
		}
		return rslt;
	}

	private void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode)
	{
		set_draw_pofs(-set_ofs_num);
		// Libra mode pins both the drawn and target scroll to libra_cam_x/y; mode 2 instead
		// restores the saved position once and leaves libra mode.
		if (app.libra_mode_flg != 0)
		{
			if (app.libra_mode_flg == 2)
			{
				app.scr_x = app.scr_now_x = app.libra_scr_x_bk;
				app.scr_y = app.scr_now_y = app.libra_scr_y_bk;
				app.libra_mode_flg = 0;
			}
			else
			{
				app.scr_x = app.scr_now_x = app.libra_cam_x;
				app.scr_y = app.scr_now_y = app.libra_cam_y;
			}
		}
		if (app.map_size_x == 0)		//マップがないならば即リターン
		{
			set_draw_pofs(0);
			return;
		}

		// Draws only when called with put mode 999, when a redraw was requested, or when bit 0 of
		// cptDrw is set.
		if (put_mode == 999 || app.map_rewrite_flg != 0 || ((app.cptDrw & 0x1) != 0))
		{
			int pos_w;
			int pos_h;
			int change_w;
			int change_h;
			int wrt_stp;
			int xx, yy, ww, hh;

			if (put_mode == 0 || put_mode == 999)
			{
				// The signed distance from the drawn scroll to the target plus the extra offsets,
				// followed by its absolute value.
				change_w = pos_w = app.scr_now_x + app.add_scr_x - app.scr_x;
				change_h = pos_h = app.scr_now_y + app.add_scr_y - app.scr_y;

				if (change_w < 0)
				{
					change_w *= -1;
				}
				if (change_h < 0)
				{
					change_h *= -1;
				}
				// Snaps without easing when a reset is pending, when scr_x holds the -9999 unset
				// value, or when either axis is more than 300 units away; each snap uses up one
				// pending reset.
				if (app.next_sroll_init != 0 || app.scr_x == -9999 || change_w > 300 || change_h > 300)
				{
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;
					if (app.next_sroll_init > 0)
					{
						app.next_sroll_init--;
					}
				}
				else
				{
					// The largest step per call: 600 when following view_x/y, otherwise 60 /
					// cel_move_cnt, doubled under the speed conditions. Example: cel_move_cnt 4
					// gives 15, or 30 when doubled.
					if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
					{
						wrt_stp = 600;
					}
					else
					{
						wrt_stp = 60 / cel_move_cnt;
						if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1)
						{
							if (speed_max_chk(app) != 0 ||app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0)
							{
								wrt_stp = (60 / cel_move_cnt) * 2;
							}
						}
					}
					// Within one step the scroll lands on the target; otherwise it moves one step,
					// less add_scr_x_work, in the direction of the target.
					if (change_w + app.add_scr_x_work <= wrt_stp)
					{
						app.scr_x = app.scr_now_x + app.add_scr_x;
					}
					else
					{
						if (change_w + app.add_scr_x_work > wrt_stp)
						{
							change_w = wrt_stp - app.add_scr_x_work;
						}
						if (pos_w < 0)
						{
							change_w *= -1;
						}
						app.scr_x += change_w + app.add_scr_x_work;
					}
					if (change_h + app.add_scr_y_work <= wrt_stp)
					{
						app.scr_y = app.scr_now_y + app.add_scr_y;
					}
					else
					{
						if (change_h + app.add_scr_y_work > wrt_stp)
						{
							change_h = wrt_stp - app.add_scr_y_work;
						}
						if (pos_h < 0)
						{
							change_h *= -1;
						}
						app.scr_y += change_h + app.add_scr_y_work;
					}
				}
			}

			xx = yy = 0;

			if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3)
			{
				if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
				{
					// hh cycles 0..5 as the effect time runs down; in put mode 0 the whole screen
					// is first filled with colour 0 before the shifted map is drawn.
					hh = ((app.efe_draw_st_time - app.efe_draw_time) % (7 - 1));
					xx = shake_pos_tbl[hh][0];
					yy = shake_pos_tbl[hh][1];
					if (put_mode == 0)
					{
						__setColor(app, 0);
						shared_data.fill_tex_no = -1;
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
					}
				}
			}

			int ofs_u, ofs_d, ofs_r, ofs_l;
			ofs_u = ofs_d = ofs_r = ofs_l = 0;
			// Extra cells beyond the scroll limits are looked up by the current map and the stop
			// area at xpos/ypos.
			map_space_get(app.scr_hensu[299], map_stop_area_chk(app, xpos, ypos, 0), ref ofs_u, ref ofs_d, ref ofs_r, ref ofs_l);
			gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + xx, app.scr_y + yy, app.scr_put_size_x, app.scr_put_size_y, put_mode, ofs_u, ofs_d, ofs_r, ofs_l);
		}
		set_draw_pofs(0);
	}


	private void map_space_get(int map_no, int stop_no, ref int u, ref int d, ref int r, ref int l)
	{
		// All four stay 0 when no row matches.
		u = d = r = l = 0;
		int i, max;

		max = map_scroll_space_tbl.GetLength(0);
		for (i = 0; i < max; i++)
		{
			if (map_scroll_space_tbl[i][0] == map_no && map_scroll_space_tbl[i][1] == stop_no)
			{
				u = map_scroll_space_tbl[i][2];
				d = map_scroll_space_tbl[i][3];
				r = map_scroll_space_tbl[i][4];
				l = map_scroll_space_tbl[i][5];
				break;
			}
		}
	}
	//==============================================================================
	//地図書き込み
	//
	//引　数：app
	//	：int wx				開始ｳｨﾝﾄﾞｳｘ座標（ドット）
	//	：int wy				開始ｳｨﾝﾄﾞｳｙ座標（ドット）
	//	：int sx				開始ｽｸﾛｰﾙｘ座標（ドット）
	//	：int sy				開始ｽｸﾛｰﾙｙ座標（ドット）
	//	：int sizex				書き込みｘｻｲｽﾞ（セル）
	//	：int sizey				書き込みｙｻｲｽﾞ（セル）
	//
	//返り値：なし
	//
	//==============================================================================
	private void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode, int ofs_u = 0, int ofs_d = 0, int ofs_r = 0, int ofs_l = 0)
	{
		int wy_bk;		//　開始ｳｨﾝﾄﾞｳｙ座標（ドット）
		int sy_bk;		//　開始ｽｸﾛｰﾙｙ座標（セル）
		int sphase_x, sphase_y, sphase_y_bk;
		int xsize, ysize, ysize_bk;
		int put_x, put_y;

		int scr_min_x;
		int scr_max_x;
		int scr_min_y;
		int scr_max_y;

		int work_pos;
		int ofs;
		int ssizex, ssizey, one_num, max_cnt, atr_num;
		int ani_num, ani_atr, ani_wait;
		int use_chr_ptn = 9999;
		int tmp_ofs = 0xffff;
		int ani_mode = put_mode;
		int png_idx = 0;
		int save;

		if (app.map_size_x == 0)
		{
			return;
		}

		// Window coordinates become relative to the screen offset; the right and bottom edges
		// below are 60 dots per cell.
		wx -= screen_ofx;
		wy -= screen_ofy;

		ssizex = wx + 60 * sizex;
		ssizey = wy + 60 * sizey;

		xsize = ysize = 60;
		// The phase is how far into its first cell the view starts, kept in 0..59 for negative
		// positions too. Example: sx = -70 gives 60 - 10 = 50, so the first column is the last 10
		// dots of cell -2.
		if (sx < 0)
		{
			sphase_x = 60 - -sx % 60;
			sphase_x %= 60;
		}
		else
		{
			sphase_x = sx % 60;
		}
		if (sphase_x != 0)
		{
			xsize = 60 - sphase_x;
		}
		if (sy < 0)
		{
			sphase_y = 60 - -sy % 60;
			sphase_y %= 60;
		}
		else
		{
			sphase_y = sy % 60;
		}
		if (sphase_y != 0)
		{
			ysize = 60 - sphase_y;
		}
		ysize_bk = ysize;

		// Rounds toward minus infinity, since plain division truncates toward zero. Example: -70
		// becomes -129 / 60 = -2, and -60 becomes -1.
		if (sx < 0)
		{
			sx = (sx - 59) / 60;
		}
		else
		{
			sx /= 60;
		}
		if (sy < 0)
		{
			sy = (sy - 59) / 60;
		}
		else
		{
			sy /= 60;
		}

		wy_bk = wy;
		sy_bk = sy;
		sphase_y_bk = sphase_y;

		// Cells outside these limits, widened by the extra cells and held within 0..255, are drawn
		// as outside the map.
		scr_min_x = app.scr_min_x / 60 - ofs_l;
		if (scr_min_x < 0)
		{
			scr_min_x = 0;
		}
		scr_max_x = app.scr_max_x / 60 + ofs_r;
		if (scr_max_x >= 256)
		{
			scr_max_x = 255;
		}
		scr_min_y = app.scr_min_y / 60 - ofs_u;
		if (scr_min_y < 0)
		{
			scr_min_y = 0;
		}
		scr_max_y = app.scr_max_y / 60 + ofs_d;
		if (scr_max_y >= 256)
		{
			scr_max_y = 255;
		}

		__setColor(app, 0);
		if (put_mode == 999)
		{
			// Mini-map drawing (put mode 999) shrinks the edges by mini_map_zoom.
			ssizex /= app.mini_map_zoom;
			ssizey /= app.mini_map_zoom;
		}

		save = shared_data.sys_flag_3gs;

		// Put mode 999 keeps sys_flag_3gs on when it was on; every other mode draws with it off.
		// The saved value is restored at the end.
		if (put_mode == 999)
		{
			if (save != 0)
			{
				shared_data.sys_flag_3gs = 1;
			}
			else
			{
				shared_data.sys_flag_3gs = 0;
			}
		}
		else
		{
			shared_data.sys_flag_3gs = 0;

			// Put modes 2 and 3 share animation mode 2, matching the three modes of
			// map_ani_ofs_tbl.
			if (ani_mode >= 2)
			{
				ani_mode = 2;
			}

			png_idx = gctrl_map_png_idx_get(app);

			// Animation is used only when scr_flg[139] is 0, the image index has a row, and that
			// mode's first entry is not -1.
			if (app.scr_flg[139] == 0 && png_idx >= 0 && png_idx < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[png_idx][ani_mode][0][0] != -1)
			{
				use_chr_ptn = png_idx;
			}
		}
		if (layer_zoom[1] != 1 || zoom_normal_flg != 0)
		{
			// With zoom, the area grows by half the cell count on each side, rounded up. Example:
			// 11 cells start 6 cells (360 dots) further left and end 6 further right.
			one_num = (sizex + 1) / 2;
			wx -= one_num * 60;		//CEL_DOT  60
			sx -= one_num;
			ssizex += one_num * 60;			//CEL_DOT  60

			one_num = (sizey + 1) / 2;
			wy -= one_num * 60;			//CEL_DOT  60
			sy -= one_num;
			ssizey += one_num * 60;			//CEL_DOT  60
			wy_bk = wy;
			sy_bk = sy;
		}
		if (put_mode == 0)
		{
			// The tile for cells outside the map comes from the (stop area, tile) pairs of the
			// current map, matched against the player's stop area; without a match it stays
			// 0xffff, drawn as empty.
			atr_num = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
			one_num = 0;
			while (one_num < map_over_ptn_tbl[app.scr_hensu[299]].Length)
			{
				if (map_over_ptn_tbl[app.scr_hensu[299]][one_num] == atr_num)
				{
					tmp_ofs = map_over_ptn_tbl[app.scr_hensu[299]][one_num + 1];
					break;
				}
				one_num += 2;
			}
		}

		set_tex_pofs(0.91f);

		put_x = wx;
		// Draws column by column; each column restarts the row position, row cell, phase and first
		// height.
		while (put_x < ssizex)
		{
			wy = wy_bk;
			sy = sy_bk;
			sphase_y = sphase_y_bk;
			ysize = ysize_bk;

			put_y = wy;
			while (put_y < ssizey)
			{
				if (sy < scr_min_y || sy >= scr_max_y || sx < scr_min_x || sx >= scr_max_x)
				{
					// Upper layers skip cells outside the map, while the base layer and mini map
					// show the outside tile.
					if (put_mode == 1 || put_mode == 2 || put_mode == 3)
					{
						one_num = -1;
					}
					else
					{
						one_num = tmp_ofs;
					}
				}
				else if (put_mode == 1 || put_mode == 2)
				{
					one_num = app.map_ex_data[sx][sy];
					// Only the empty value is tested through the short cast; any other value keeps
					// its low 16 bits.
					if ((short)one_num != -1)
					{
						one_num &= 0xffff;
					}
				}
				else if (put_mode == 3)
				{
					one_num = app.map_ex2_data[sx][sy];
					if ((short)one_num != -1)
					{
						one_num &= 0xffff;
					}
				}
				else
				{
					one_num = app.map_data_put[sx][sy] & 0xffff;
					if (app.scr_hensu[1096] > 0 && one_num == kakusi_yuka_tbl[png_idx][0])
					{
						one_num = kakusi_yuka_tbl[png_idx][1];
					}
				}
				// Only the base layer turns empty cells into the map's filler tile; the mini map
				// draws them as empty.
				if ((short)one_num == -1 && put_mode == 0)
				{
					one_num = map_null_parts_idx_tbl[app.null_parts_map_num] & 0xffff;
				}

				if ((short)one_num == -1)
				{
					if (put_mode == 0)
					{
						drawImageMap(app, -1, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
					}
					else if (put_mode == 999)
					{
						drawImageMapSml(app, -1, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
					}
				}
				else
				{
					if (put_mode != 999 && use_chr_ptn != 9999)
					{
						// An entry is [tile, wait, frame 1..N] with N + 1 phases; phase 0 keeps
						// the tile and phase k shows frame k. Example: {100, 8, 101, 102} at
						// sysTim 20 gives 20 / 8 % 3 = 2, so 102. In phase 0 the scan goes on to
						// later entries.
						max_cnt = 0;
						while (max_cnt < map_ani_ofs_tbl[use_chr_ptn][ani_mode].Length)
						{
							ani_num = map_ani_ofs_tbl[use_chr_ptn][ani_mode][max_cnt].Length - 2 + 1;
							ani_atr = map_ani_ofs_tbl[use_chr_ptn][ani_mode][max_cnt][0];
							ani_wait = map_ani_ofs_tbl[use_chr_ptn][ani_mode][max_cnt][1];

							if (ani_atr == one_num)
							{
								work_pos = app.sysTim / ani_wait % ani_num;
								if (work_pos != 0)
								{
									one_num = map_ani_ofs_tbl[use_chr_ptn][ani_mode][max_cnt][2/*pat_no*/ + work_pos - 1];
									break;
								}
							}
							max_cnt++;
						}
					}
					if (put_mode == 0)
					{
						drawImageMap(app, one_num, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
					}
					else if (put_mode == 999)
					{
						drawImageMapSml(app, one_num, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
					}
					else if (sx >= 0 && sy >= 0 && one_num != -1)
					{
						// Upper layers draw only cells with non-negative coordinates; mode 1 takes
						// tiles from the split point up, mode 2 those below it, mode 3 every tile.
						if (put_mode == 1 && one_num >= map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_3)
						{
							drawImageMapUP(app, one_num, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
						}
						else if (put_mode == 2 && one_num < map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_3)
						{
							drawImageMapUP(app, one_num, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
						}
						else if (put_mode == 3)
						{
							drawImageMapUP(app, one_num, put_x, put_y, sphase_x, sphase_y, xsize, ysize);
						}
					}
				}
				// Only the first cell of a column uses the phase; the last cell is cut to what
				// remains before the edge, and put mode 99 ends the column at the edge instead.
				sphase_y = 0;
				if (put_mode == 999)
				{
					// The mini map advances by the scaled height, and the overhang is scaled back
					// to source dots. Example: zoom 3 with 10 screen dots past the edge cuts 30
					// dots from the cell.
					put_y += (ysize / app.mini_map_zoom);
					ysize = 60;
					if (put_y + 60 / app.mini_map_zoom > ssizey)
					{
						ofs = put_y + 60 / app.mini_map_zoom - ssizey;
						ofs *= app.mini_map_zoom;
						ysize -= ofs;
					}
				}
				else
				{
					put_y += ysize;
					ysize = 60;
					if (put_y + 60 > ssizey)
					{
						if (put_mode != 99)
						{
							ofs = put_y + 60 - ssizey;
							ysize -= ofs;
						}
						else
						{
							put_y = ssizey;
						}
					}
				}
				sy++;
			}
			// Same stepping across columns: later columns are full cells, and the last one is cut
			// at the right edge.
			sphase_x = 0;
			if (put_mode == 999)
			{
				put_x += (xsize / app.mini_map_zoom);
				xsize = 60;
				if (put_x + 60 / app.mini_map_zoom > ssizex)
				{
					ofs = put_x + 60 / app.mini_map_zoom - ssizex;
					ofs *= app.mini_map_zoom;
					xsize -= ofs;
				}
			}
			else
			{
				put_x += xsize;
				xsize = 60;
				if (put_x + 60 > ssizex)
				{
					if (put_mode != 99)
					{
						ofs = put_x + 60 - ssizex;
						xsize -= ofs;
					}
					else
					{
						put_x = ssizex;
					}
				}
			}
			sx++;
		}
		set_tex_pofs(0);

		// Only the base layer sorts and sends the sprite requests queued so far.
		if (put_mode == 0)
		{
			SprReqSort(0, shared_data.spr_req_cnt);
			SprReqTrans(0, shared_data.spr_req_cnt, 0);
		}
		shared_data.sys_flag_3gs = save;
	}

	/*
	 * Map tables and the views of the split screen.
	 *
	 * The map files are read through map_data_read(app, type, gctrl_map_idx_get(...), any_buff):
	 * type 0 the pattern (gctrl_map_ptn_tbl_get), 1 heights, 2 scroll stop areas, 3 warps, 4 the
	 * upper layers, 5 the enemies (map_emy_tbl_get). All numbers are little-endian. A missing file
	 * (an empty name or a failed read) leaves the table empty: flat ground, no stops, no warps, no
	 * upper tiles, no enemies.
	 */
	const int MAP_FILE_HEIGHT = 1;
	const int MAP_FILE_STOP = 2;
	const int MAP_FILE_WORP = 3;
	const int MAP_FILE_EX_PTN = 4;
	const int MAP_FILE_EMY = 5;

	// Screen offset and size in cells of the two views (gctrl_v2_scr_data_set).
	int[] v2_scr_ofs_x = new int[2];
	int[] v2_scr_ofs_y = new int[2];
	int[] v2_scr_put_size_x = new int[2];
	int[] v2_scr_put_size_y = new int[2];

	// File of map_no, place pla_no: the same index as the map's pattern and image files.
	private int gctrl_map_idx_get(GameLib app, int map_no, int pla_no)
	{
		return map_file_tbl_idx_get(app, map_no, pla_no);
	}

	// Reads map file type of map_no / pla_no into any_buff; the size, or 0 when there is none.
	private int gctrl_map_file_read(GameLib app, int type, int map_no, int pla_no)
	{
		int idx = gctrl_map_idx_get(app, map_no, pla_no);

		if (map_ptn_file_tbl == null || idx < 0 || idx >= map_ptn_file_tbl.Length || map_ptn_file_tbl[idx] == null || type >= map_ptn_file_tbl[idx].Length || map_ptn_file_tbl[idx][type].Length == 0)
		{
			// Callers see 0 for every failure, so their size checks fail and they fill default
			// values.
			return 0;
		}
		int size = map_data_read(app, type, idx, app.any_buff);
		return (size > 0) ? size : 0;
	}

	private int gctrl_map_u16(GameLib app, int pos)
	{
		// Reads an unsigned little-endian 16-bit value; pos + 1 must lie inside the data that was
		// read.
		return (app.any_buff[pos] & 0xff) | ((app.any_buff[pos + 1] & 0xff) << 8);
	}

	// Heights: the header of the pattern file (width at byte 0, height at byte 2), then one byte per
	// cell, row by row. The low four bits are the height, 0x0F water (land_hit_chk).
	private void gctrl_map_height_get(GameLib app, short map_no, int pla_no)
	{
		int size = gctrl_map_file_read(app, MAP_FILE_HEIGHT, map_no, pla_no);
		int w = (size >= 4) ? (app.any_buff[0] & 0xff) : 0;
		int h = (size >= 4) ? (app.any_buff[2] & 0xff) : 0;

		// Walks the whole destination so cells the file does not cover become 0. Example: on a map
		// 20 wide, cell (3,2) is byte 4 + 40 + 3 = 47.
		for (int x = 0; x < app.map_dat_height.Length; x++)
		{
			for (int y = 0; y < app.map_dat_height[x].Length; y++)
			{
				int pos = 4 + y * w + x;
				app.map_dat_height[x][y] = (x < w && y < h && pos < size) ? app.any_buff[pos] : (sbyte)0;
			}
		}
	}

	// Scroll stop areas (map_stop_area_chk): a count, then x0, y0, x1, y1 in cells for each area;
	// kept in units of 60, end exclusive.
	private void gctrl_map_stop_get(GameLib app, short map_no, int pla_no)
	{
		int size = gctrl_map_file_read(app, MAP_FILE_STOP, map_no, pla_no);
		int cnt = (size >= 2) ? gctrl_map_u16(app, 0) : 0;

		app.scr_stop_cnt = 0;
		app.scr_stop_idx = -1;
		// Stops at the file's count, at the table capacity, or where the data ends; area i
		// occupies bytes 2 + 8i through 9 + 8i, and each cell value is multiplied by 60.
		for (int i = 0; i < cnt && i < app.scr_stop.Length && 2 + i * 8 + 8 <= size; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.scr_stop[i][j] = gctrl_map_u16(app, 2 + i * 8 + j * 2) * 60;
			}
			app.scr_stop_cnt++;
		}
	}

	// Warps (gctrl_worp_hit_chk, worp_hit_para_set): a count, then 16 bytes each: x, y in cells
	// (two bytes each), width, height in cells, facing, height, flags (bits 2, 4, 8 of worp_flg;
	// bit 1 is set for every warp), map name (1-based, 0 none), parameter count and five parameters
	// (x, y, facing, map, place of the target, the makParDat the warp event gets).
	private void gctrl_map_worp_get(GameLib app, short map_no, int pla_no)
	{
		int size = gctrl_map_file_read(app, MAP_FILE_WORP, map_no, pla_no);
		int cnt = (size >= 2) ? gctrl_map_u16(app, 0) : 0;
		int i;

		// All flags are cleared first, so slots past the warps read here stay inactive.
		for (i = 0; i < app.worp_flg.Length; i++)
		{
			app.worp_flg[i] = 0;
		}
		for (i = 0; i < cnt && i < app.worp_flg.Length && 2 + i * 16 + 16 <= size; i++)
		{
			int pos = 2 + i * 16;
			app.worp_x[i] = (short)(gctrl_map_u16(app, pos) * 60);
			app.worp_y[i] = (short)(gctrl_map_u16(app, pos + 2) * 60);
			app.worp_atr_size_x[i] = (short)((app.any_buff[pos + 4] & 0xff) * 60);
			app.worp_atr_size_y[i] = (short)((app.any_buff[pos + 5] & 0xff) * 60);
			app.worp_target_atr_size_x[i] = app.worp_atr_size_x[i];
			app.worp_target_atr_size_y[i] = app.worp_atr_size_y[i];
			app.worp_muki[i] = app.any_buff[pos + 6];
			app.worp_height[i] = app.any_buff[pos + 7];
			// Bit 0 of each flag byte is dropped and always set in its place.
			app.worp_flg[i] = (app.any_buff[pos + 8] & 0xfe) | 1;
			app.worp_map_name[i] = app.any_buff[pos + 9] & 0xff;
			app.worp_para_cnt[i] = app.any_buff[pos + 10] & 0xff;
			// The count is capped at the slot count, but every parameter slot is copied whatever
			// the count.
			if (app.worp_para_cnt[i] > app.worp_para[i].Length)
			{
				app.worp_para_cnt[i] = app.worp_para[i].Length;
			}
			for (int j = 0; j < app.worp_para[i].Length; j++)
			{
				app.worp_para[i][j] = app.any_buff[pos + 11 + j] & 0xff;
			}
			app.worp_x_ofs[i] = app.worp_y_ofs[i] = 0;
		}
		// The count of warps actually read, which can be below the file's count.
		app.worp_chr_cnt = i;
		// The warp's character (moved onto the warp hit, its event in the map's action table): a slot of its own,
		// the last of the 200 (worp_chr_clr takes it for one of 1..199; the map's characters fill them from 2), of
		// the first touch type (talk_chk takes 2, 5, 9, 11, 12, 15 from under the player; event_chr_hit 2, 4, 5).
		app.worp_chr_idx = 199;
		app.gchr_char_type[199] = 2;
	}

	// Upper layers (gctrl_map_write put modes 1, 2 and 3): the pattern header, then two bytes per
	// cell for map_ex_data and, when the file holds them, two more per cell for map_ex2_data.
	// 0xffff (and every cell the file does not give) is empty.
	private void map_ex_ptn_tbl_get(GameLib app, short map_no, int pla_no)
	{
		int size = gctrl_map_file_read(app, MAP_FILE_EX_PTN, map_no, pla_no);
		int w = (size >= 4) ? (app.any_buff[0] & 0xff) : 0;
		int h = (size >= 4) ? (app.any_buff[2] & 0xff) : 0;

		for (int x = 0; x < app.map_ex_data.Length; x++)
		{
			for (int y = 0; y < app.map_ex_data[x].Length; y++)
			{
				int pos = 4 + (y * w + x) * 2;
				// The second layer starts after the full first layer. Example: a 10 by 8 map puts
				// cell (0,0) at byte 4 and its second-layer value at byte 164.
				int pos2 = pos + w * h * 2;
				app.map_ex_data[x][y] = (x < w && y < h && pos + 1 < size) ? gctrl_map_u16(app, pos) : 0xffff;
				app.map_ex2_data[x][y] = (x < w && y < h && pos2 + 1 < size) ? gctrl_map_u16(app, pos2) : 0xffff;
			}
		}
	}

	// View idx follows character chr; it sits at x, y on screen and is size_x by size_y cells,
	// dot_w by dot_h units.
	private void gctrl_v2_scr_data_set(GameLib app, int idx, int chr, int x, int y, int size_x, int size_y, int dot_w, int dot_h)
	{
		// Only views 0 and 1 exist; any other index is ignored.
		if (idx < 0 || idx > 1)
		{
			return;
		}
		app.scr_hensu[291 + idx] = (short)chr;
		v2_scr_ofs_x[idx] = x;
		v2_scr_ofs_y[idx] = y;
		v2_scr_put_size_x[idx] = size_x;
		v2_scr_put_size_y[idx] = size_y;
		app.v2_scr_put_dot_size_x[idx] = dot_w;
		app.v2_scr_put_dot_size_y[idx] = dot_h;
		// A valid character centres the view's starting scroll on itself; otherwise the earlier
		// scroll position stays.
		if (chr >= 0 && chr < app.gchr_flg.Length)
		{
			app.v2_scr_x[idx] = app.gchr_x[chr] - dot_w / 2;
			app.v2_scr_y[idx] = app.gchr_y[chr] - dot_h / 2;
		}
	}

	// Scroll limits of view idx, in units.
	private void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		if (idx < 0 || idx > 1)
		{
			return;
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	// Makes view idx the one the scroll work (scr_*) describes, for the scroll and the map drawing
	// that follow.
	private void gctrl_v2_scr_push(GameLib app, int idx)
	{
		if (idx < 0 || idx > 1)
		{
			return;
		}
		// scr_now_x/y are not copied, so the scroll that follows has to set them again before
		// drawing.
		app.v2_scr_chr = app.scr_hensu[291 + idx];
		app.scr_put_size_x = v2_scr_put_size_x[idx];
		app.scr_put_size_y = v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
	}

	// The view that follows character num (0 or 1 on the split screen), or -1: one view covers the
	// whole map, and a character no view follows is bounded by the map only (map_over_chk).
	private int gctrl_v2_chr_view_idx_area_get(GameLib app, int num)
	{
		// scr_hensu[290] of 0 means a single view.
		if (app.scr_hensu[290] == 0)
		{
			return -1;
		}
		for (int j = 0; j < 2; j++)
		{
			if (app.scr_hensu[291 + j] == num)
			{
				return j;
			}
		}
		return -1;
	}

	// The view of character num (view 0 takes it when no view follows it) jumps to the character:
	// its scroll is centred on it within the view's limits, the scroll work follows at once
	// (next_sroll_init) and on the main view the camera targets the character.
	private void gctrl_char_view_change(GameLib app, int num)
	{
		int j;

		if (num < 0 || num >= app.gchr_flg.Length)
		{
			return;
		}
		// Searches the active views, which number scr_hensu[290] + 1 up to two.
		for (j = 0; j <= app.scr_hensu[290] && j < 2; j++)
		{
			if (app.scr_hensu[291 + j] == num)
			{
				break;
			}
		}
		// When no view follows the character, view 0 is handed to it.
		if (j > app.scr_hensu[290] || j >= 2)
		{
			j = 0;
			app.scr_hensu[291] = (short)num;
		}
		gctrl_v2_scr_push(app, j);
		// Setting the stored, drawn and target scroll to the same value, with next_sroll_init,
		// keeps the easing from sliding in from the old position.
		app.v2_scr_x[j] = app.scr_x = app.scr_now_x = gctrl_scroll_base_x_get(app, app.gchr_x[num], app.gchr_atr_size_x[num]);
		app.v2_scr_y[j] = app.scr_y = app.scr_now_y = gctrl_scroll_base_y_get(app, app.gchr_y[num], app.gchr_atr_size_y[num]);
		app.next_sroll_init = 1;
		app.map_rewrite_flg = 1;
		if (j == 0 && Project3D.FieldManager.MapObject != null)
		{
			Project3D.FieldManager.SetCameraTarget(num, 0f);
		}
	}

	// Every view in turn (scr_hensu[290] + 1 of them) scrolls to its character and draws its map,
	// then the characters are drawn over them.
	private void gctrl_v2_ctrl_draw(GameLib app)
	{
		for (int j = 0; j <= app.scr_hensu[290] && j < 2; j++)
		{
			int chr = app.scr_hensu[291 + j];
			// A view whose character index is out of range follows the player.
			if (chr < 0 || chr >= app.gchr_flg.Length)
			{
				chr = app.plyIdx;
			}
			gctrl_v2_scr_push(app, j);
			gctrl_scroll_map(app, app.gchr_x[chr], app.gchr_y[chr], v2_scr_ofs_x[j], v2_scr_ofs_y[j], app.scr_put_dot_size_x, app.scr_put_dot_size_y, 0);
			gctrl_scr_map_write(app, v2_scr_ofs_x[j], v2_scr_ofs_y[j], 0);
			// The drawn scroll is stored back because the next push reads the view's position from
			// these arrays.
			app.v2_scr_x[j] = app.scr_x;
			app.v2_scr_y[j] = app.scr_y;
			app.v2_mini_scr_x[j] = app.mini_scr_x;
			app.v2_mini_scr_y[j] = app.mini_scr_y;
		}
		// View 0 is pushed last, so the characters are drawn with view 0's scroll state.
		gctrl_v2_scr_push(app, 0);
		char_disp(app);
		char_disp_sub(app);
		char_disp_sub2(app);
	}
}
