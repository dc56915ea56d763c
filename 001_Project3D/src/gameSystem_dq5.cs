using UnityEngine;

using System;

public partial class gameSystem
{
	string[][] quest_setumei_tbl = System.Array.ConvertAll(new string[ITEM_NUM_MAX][], _ => System.Array.ConvertAll(new string[7], __ => ""));		// content not in the project; sized to the indexes read: rows quest numbers from have_item_list (no bound in the code: ITEM_NUM_MAX), lines 0..6; empty strings
	short[] worldmap_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 1510 (the one drawn from it)
	int[][] map_jump_btn_pos = new int[0][];		// content not in the project; sized to the indexes read: looped by Length, columns 0..3
	int[] world_map_img_tbl = new int[1];		// content not in the project; sized to the indexes read: world 0 only (get_now_world)
	// Plain form: map group 0 (map_emy_data 1) meets encounter group 0 (monster_group_tbl).
	static short[][] map_monster_group_tbl = new short[][] { new short[] { 0 } };
	short[,] seisoku_point_tbl = new short[1, 2];		// content not in the project; sized to the indexes read: index zukan_monster_dat_tbl[5] (no bound in the code; 0 in the plain monster table), x and y
	short[][] map_bit_tbl = System.Array.ConvertAll(new short[100][], _ => new short[2]);		// content not in the project; sized to the indexes read: rows in parallel with map_pos_tbl and world_point_tbl (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), two map bits
	int[][] world_point_tbl = new int[0][];		// content not in the project; sized to the indexes read: rows looped by Length (columns 0..4)
	int[] point_col_tb = new int[0];		// content not in the project; sized to the indexes read: index world_point_tbl[i][2] (no rows)
	int[,] world_point_str_pos_tbl = new int[0, 2];		// content not in the project; sized to the indexes read: rows in parallel with world_point_tbl, x and y
	short[][] map_pos_tbl = System.Array.ConvertAll(new short[100][], _ => new short[2]);		// content not in the project; sized to the indexes read: maps 0..99 (scr_hensu[299], as map_ptn_file_tbl), x and y
	string[] seisoku_point_name = System.Array.ConvertAll(new string[1], _ => "");		// content not in the project; sized to the indexes read: index zukan_monster_dat_tbl[5] (no bound in the code; 0 in the plain monster table); empty strings
	string[][] menu_sel_str_tbl = menu_sel_tbl_make("menu_sel_str_tbl4_0");		// content not in the project; sized to the indexes read: rows up to 78 (gameSystem.SkillMenu.cs), two lines; empty strings but row 4 (the quit question): a placeholder naming its place
	string[][] menu_sel_ans_str_tbl = menu_sel_tbl_make("menu_sel_ans_str_tbl4_0", "menu_sel_ans_str_tbl4_1");		// content not in the project; sized to the indexes read: rows up to 78 (gameSystem.SkillMenu.cs), two answers; empty strings but row 4 (the yes and no of the quit dialog, the save's and the shop's questions): placeholders naming their place
	static string[][] menu_sel_tbl_make(params string[] row4) {
		string[][] tbl = System.Array.ConvertAll(new string[79][], _ => System.Array.ConvertAll(new string[2], __ => ""));
		tbl[4] = row4;
		return tbl;
	}
	static int efe_wait_set_wait;
	static int last_encount_idx;
	static readonly string[] mini_map_str = System.Array.ConvertAll(new string[100], _ => "");		// content not in the project; sized to the indexes read: in parallel with world_point_tbl and map_bit_tbl (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)); empty strings

	// 持ち物の個数は scr_hensu[ITEM_NUM_HENSU + アイテム番号]。武器 (100..219) は所持武器リスト (scr_hensu[1750..]) で数える
	const int ITEM_NUM_HENSU = 4932;		// no code reads the item counts from scr_hensu; 4932..5817 lies unused after the symbol-enemy blocks (4900 + 15 * 2 + 1, gameSystem.emy.cs) and before 5818
	const int ITEM_NUM_MAX = 581;		// item numbers 0..580 (have_item_list_err_chk)
	const int ITEM_STOCK_MAX = 9999;		// a count must fit the short slot; the 99 stack limit is checked by the callers (gameSystem.FarmMenu.cs, .StealDrop.cs)

	//!< 持っている数 (装備中のものは含まない)
	int item_get(GameLib app, int item_no){
		if(item_no < 0 || item_no >= ITEM_NUM_MAX){
			return 0;
		}
		if(item_no >= 100 && item_no < 220){
			return get_have_wep_num(app, item_no, 1);
		}
		return app.scr_hensu[ITEM_NUM_HENSU + item_no];
	}

	//!< 個数を num 増やす (負で減らす)。0 から持つようになったものは持ち物リストに足し、0 になったものはリストから外す
	void item_add(GameLib app, int item_no, int num){
		if(item_no < 0 || item_no >= ITEM_NUM_MAX || (item_no >= 100 && item_no < 220)){
			return;
		}
		int old = app.scr_hensu[ITEM_NUM_HENSU + item_no];
		int now = old + num;
		if(now < 0) now = 0;
		if(now > ITEM_STOCK_MAX) now = ITEM_STOCK_MAX;
		app.scr_hensu[ITEM_NUM_HENSU + item_no] = (short)now;
		if(old == 0 && now > 0){
			if(item_no >= 500 || (item_no < item_dat_tbl.Length && (item_dat_tbl[item_no][0] & 176) != 0)){
				if(have_item_list_chk(app, item_no) == 0){
					have_item_list_add(app, item_no);
				}
			}
		}else if(old > 0 && now == 0){
			have_item_list_reset(app);
		}
	}

	//!< mode 1: item_chk_cnt 個 (0 なら 1 個) 手に入れる / mode 0: 減らす。全部できたら 1、できなかったら 0
	int item_chk(GameLib app, int item_no, int mode){
		int num = (app.item_chk_cnt > 0) ? app.item_chk_cnt : 1;
		int have;
		int i;
		app.item_chk_cnt = 0;
		if(item_no < 0 || item_no >= ITEM_NUM_MAX){
			return 0;
		}
		have = item_get(app, item_no);
		if(item_no >= 100 && item_no < 220){
			//!< 武器は 1 本ずつ所持武器リストへ
			if(mode != 0){
				for(i = 0; i < num; i++){
					if(add_have_wep_item(app, item_no, 0) < 0){
						return 0;
					}
				}
				return 1;
			}
			for(i = 0; i < num && i < have; i++){
				del_have_wep_item2(app, item_no);
			}
			return (have >= num) ? 1 : 0;
		}
		if(mode != 0){
			item_add(app, item_no, num);
			return (have + num <= ITEM_STOCK_MAX) ? 1 : 0;
		}
		item_add(app, item_no, -num);
		return (have >= num) ? 1 : 0;
	}

	//!< 個数を num にする (ロード時にチケットの枚数を写すなど)
	void item_dat_set2(GameLib app, int item_no, int num){
		if(item_no < 0 || item_no >= ITEM_NUM_MAX || (item_no >= 100 && item_no < 220)){
			return;
		}
		item_add(app, item_no, num - app.scr_hensu[ITEM_NUM_HENSU + item_no]);
	}

	int get_have_item_num(GameLib app, int item_no, int flg, int mode = 0){
		int item_num;
		int set_idx;
		int set_idx_ofs;
		int j;

		if(item_no < 0){
			return 0;
		}
		item_num = item_get(app, item_no);
		// In mode 0 this item is still counted through item_get. Any other mode reads the count
		// from scr_flg[1711] instead.
		if(mode != 0 && item_no == KEY_DIR_MOVE){
			item_num = app.scr_flg[1711];
		}

		// flg 2 drops the bag count and then continues as flg 0, so the result is only the
		// equipped copies.
		if(flg == 2)
		{
			item_num = 0;
			flg = 0;
		}
		if((item_dat_tbl[item_no][0] & (1 | 2 | 4 | 8 | SYS_KEY_BUTTON_ON | SYS_KEY_BUTTON_OFF)) != 0){
			// Only items with one of these equip bits are searched in the equipment slots, and
			// only for flg 0.
			if(
				flg == 0){
				if((item_dat_tbl[item_no][0] & 2) != 0){
					set_idx = 522;			//maou_setting_item_start_idx
				}
				else if((item_dat_tbl[item_no][0] & 4) != 0){
					set_idx = 3392;			//setting_item_start_idx
				}
				else if((item_dat_tbl[item_no][0] & 8) != 0){
					set_idx = 530;			//setting_item_start_idx_sub1
				}
				else if((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_ON) != 0){
					set_idx = 466;			//setting_item_start_idx_sub2
				}
				else if((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_OFF) != 0){
					set_idx = 594;			//spe_weapon_setting_idx
				}
				else if((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_MOVE_END) != 0){
					set_idx = 1219;		//spe_mirror_setting_idx
				}
				else{
					set_idx = 514;			//normal_item_setting_idx
				}
				// Counts equipped copies for each party member. The member list at scr_hensu[269]
				// holds up to six entries and stops at the first negative one.
				for(set_idx_ofs=0; set_idx_ofs<6;set_idx_ofs++){
					j = app.scr_hensu[269 + set_idx_ofs];
					if(j < 0){
						break;
					}
					if(app.scr_hensu[set_idx + j] == item_no){
						item_num++;
					}
					if(set_idx == 514 && app.scr_hensu[1744 + j] == item_no){
						item_num++;
					}
					if(set_idx == 530 && app.scr_hensu[466 + j] == item_no){
						item_num++;
					}
					if(set_idx == 594){
						if(app.scr_hensu[1219 + j] == item_no){
							item_num++;
						}
						if(app.scr_hensu[1227 + j] == item_no){
							item_num++;
						}
						if(app.scr_hensu[1235 + j] == item_no){
							item_num++;
						}
						if(app.scr_hensu[1278 + j] == item_no){
							item_num++;
						}
						if(app.scr_hensu[1286 + j] == item_no){
							item_num++;
						}
					}
				}
			}
		}
		return item_num;
	}

	int bos_pal_num_get(GameLib app, int img_no, int pal_ofs){
		int table_0_num = 10;
		int [][] bos_dat_pal_num_tbl_0 = new int[][]{
			new int[]{64,	73},
			new int[]{65},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
		};
		int [][] bos_dat_num_tbl = new int[][]{
			new int[]{48},
			new int[]{67,	72},
			new int[]{-1},
			new int[]{68},
			new int[]{-1},
			new int[]{-1},
			new int[]{69},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{70},
			new int[]{-1},
			new int[]{71},
			new int[]{-1},
		};
		// Boss images below KEY_DIR_12 use the first table. From KEY_DIR_12 on, the image is
		// rebased into the ten-row table, so KEY_DIR_12 with pal_ofs 1 gives 73. An offset past
		// the row, or a -1 entry, means no palette.
		if(img_no < KEY_DIR_12){
			if((KEY_DIR_2) <= img_no || bos_dat_num_tbl[img_no].Length <= pal_ofs){
				return -1;
			}
			return bos_dat_num_tbl[img_no][pal_ofs];
		}
		img_no -= KEY_DIR_12;
		if(table_0_num <= img_no ||bos_dat_pal_num_tbl_0[img_no].Length <= pal_ofs){
			return -1;
		}
		return bos_dat_pal_num_tbl_0[img_no][pal_ofs];
	}


	bool move_play_chk(GameLib app, int num)
	{
		// True while a move script runs if nothing is moving yet, or if num is the player and the
		// player already holds a slot.
		if(app.scr_msg_wait == 3 || app.mov_next_flg){
			if(app.move_act_flg == 0 ||
				 (move_chr_chk(app, app.plyIdx) >= 0 && num == app.plyIdx)){
				return true;
			}
		}
		return false;
	}
	bool move_char_chk(GameLib app, int num)
	{
		if(app.scr_msg_wait == 3 || app.mov_next_flg){
			if(app.move_act_flg != 0 || move_chr_chk(app, num) >= 0){
				return true;
			}
		}
		return false;
	}

	void move_chr_init(GameLib app)
	{
		int idx;
		for(idx=0; idx<KEY_DIR_2; idx++){
			app.MoveChr[idx] = -1;
			app.move_pos_idx[idx] = 0;
			app.move_pos_cnt[idx] = 0;
			app.move_lop_flg[idx] = 0;
			app.move_wait_time[idx] = 0;
			app.move_alpha_spd[idx] = 0;
		}
		app.move_act_flg = app.move_chr_cnt = 0;
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}

	void move_chr_set_cnt(GameLib app, int num, int cnt)
	{
		app.MoveChrSetCnt[num] += cnt;
	}
	int move_chr_make_idx_get(GameLib app, int num, ref int ofs_idx){
		int move_idx;
		move_idx = move_chr_chk(app, num);
		if(move_idx == -1){
			// Ids of 200 and above are the camera entries and do not need the gchr_flg check. A
			// real character must have bit 1 set to get a slot.
			if(num < 200 && (app.gchr_flg[num] & 1) == 0){
				return -1;
			}
			for(move_idx=0; move_idx<KEY_DIR_2; move_idx++){
				if(app.MoveChr[move_idx] == -1){
					app.MoveChrSetCnt[move_idx] = 0;
					app.MoveChr[move_idx] = num;
					app.move_chr_cnt++;
					// A new slot always starts at offset 0. An existing slot keeps adding after
					// its earlier entries.
					ofs_idx = app.MoveChrSetCnt[move_idx];
					return move_idx;
				}
			}
		}
		else{
			ofs_idx = app.MoveChrSetCnt[move_idx];
			return move_idx;
		}
		// Returns -1 when every one of the KEY_DIR_2 slots is taken.
		return -1;
	}

	int	move_chr_chk(GameLib app, int num)
	{
		for(int idx=0; idx<KEY_DIR_2; idx++){
			if(app.MoveChr[idx] == num){
				return idx;
			}
		}
		return -1;
	}

	void move_chr_kill(GameLib app, int num)
	{
		// The count is rebuilt from the slots left after removal. When none are left, the movement
		// and loop state are cleared.
		app.move_chr_cnt = 0;
		for(int idx=0; idx<KEY_DIR_2; idx++){
			if(app.MoveChr[idx] == num){
				if(num < 200){
					if(num == app.plyIdx){
						if(app.worpWalk != 0){
							app.worpWalk = 0;
						}
					}
					// A queued after-move event for this character is handed to npc_eve_req once
					// its movement ends.
					if(app.move_aft_eve == num){
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}
					// Restores the speed saved for the slot and clears the direction lock that was
					// held during scripted movement.
					app.gchr_spd[num] = app.move_chr_spd_mem[idx];
					app.gchr_move_muki[num] = app.gchr_muki[num];
					Project3D.FieldManager.SetDirLock(num, false, 0);
				}
				app.MoveChr[idx] = -1;
				app.move_pos_idx[idx] = app.move_pos_cnt[idx] = 0;
				app.move_alpha_spd[idx] = 0;
			}
			else if(app.MoveChr[idx] != -1){
				app.move_chr_cnt++;
			}
		}
		if(app.move_chr_cnt == 0){
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}


	void view_scrl_ctrl(GameLib app)
	{
		int i=0, x, y;
		int	muki;
		int num = 201;		//MOVE_PLAYER;

		if(app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.mov_next_flg){
			// The player camera entry (201) takes priority. The NPC camera entry (200) is used
			// only when no player entry is registered.
			i = move_chr_chk(app, num);
			if(i == -1){
				num = 200;							//	MOVE_NPC;
				i = move_chr_chk(app, num);
			}
			if(i != -1){
				Project3D.FieldManager.SetCameraTarget(9999, 0);
				if(app.view_x != app.view_object_x || app.view_y != app.view_object_y){
					if(!Project3D.FieldManager.ObjectIsMove(9999) &&
						!Project3D.FieldManager.IsCameraOffset()){
						app.view_x = app.view_object_x;
						app.view_y = app.view_object_y;
					}
				}
				else{
					if(app.move_wait_time[i] > 0){
						app.move_wait_time[i]--;
						// While the camera still has an offset, the wait is held at 1, so the next
						// path step cannot start until the offset is gone.
						if(app.move_wait_time[i] == 0 &&
							Project3D.FieldManager.IsCameraOffset()){
							app.move_wait_time[i] = 1;
						}
					}
					else{
						if(app.move_pos_idx[i] < app.move_pos_cnt[i]){
							muki = app.move_muki_chr[i][app.move_pos_idx[i]];
							// A direction of 99 turns contact on. Any other value except -1 turns
							// it off, and -1 leaves it unchanged.
							if(muki == 99){
								Project3D.FieldManager.SetGroundFlag(9999,true);
							}
							else if(muki != -1){
								Project3D.FieldManager.SetGroundFlag(9999,false);
							}
							x = app.move_pos_x[i][app.move_pos_idx[i]];
							y = app.move_pos_y[i][app.move_pos_idx[i]];
							app.view_object_x = x;
							app.view_object_y = y;

							if(app.move_jmp[i][app.move_pos_idx[i]] != 0){
								app.view_x = x;
								app.view_y = y;
								// Path coordinates are divided by 60 to get field units, so 120
								// becomes 2.0.
								Project3D.FieldManager.ObjectPosSet(9999,
									(float)app.view_x / (float)60.0f, 9999,
									(float)app.view_y / (float)60.0f, 0, 0);
							}
							else{
								if(app.view_x != app.view_object_x || app.view_y != app.view_object_y){
									Project3D.FieldManager.SetMovePos(9999,
										(app.view_object_x - app.view_x)/(float)(60.0f),
										9999,
										(app.view_object_y - app.view_y)/(float)(60.0f),
										move_time_3d_calc(app.move_time[i][app.move_pos_idx[i]]));
								}
							}
							app.view_spd = app.move_spd[i][app.move_pos_idx[i]];
							app.move_wait_time[i] = app.move_wait[i][app.move_pos_idx[i]];
							app.move_pos_idx[i]++;
							// The camera entry is removed at once only when the last step needs no
							// wait and the camera is already on target. Otherwise a later frame
							// removes it through the final else branch.
							if(app.move_lop_flg[i] == 0 && app.move_wait_time[i] == 0 &&
							   app.move_pos_idx[i] >= app.move_pos_cnt[i] &&
							   app.view_x == app.view_object_x && app.view_y == app.view_object_y){
								move_chr_kill(app, num);
							}
						}
						else if(app.move_lop_flg[i] != 0){
							app.move_pos_idx[i] = 0;
						}
						else{
							//移動終了時は接触フラグを有効化
							Project3D.FieldManager.SetGroundFlag(9999,true);
							move_chr_kill(app, num);
						}
					}
				}
			}
		}
	}

	void world_map_show_init(GameLib app){
		int now_world = get_now_world(app);
		if(app.zukan_jump_flg > 0){
			now_world = app.zukan_jump_flg - 1;
		}

		image_ptn_set_name_png(app, RENTALIN.TEXT.no478, 1, worldmap_ptn, 1510, world_map_img_tbl[now_world], KEY_ALL_WORK_IDX);
		app.map_scale_f = 0.05449438f;
		app.map_scale_f2 = 0.0543379f;
		app.menu_title = RENTALIN.TEXT.no479;
		app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
	}

	void world_map_show(GameLib app)
	{
		int	i, j, ox, oy,wcnt, ox2, oy2, x, y, muki;
		int pat = KEY_DIR_16;
		int patSx = 230;
		int patSy = 0;
		int patSz = 0;
		int pcol = 0;
		int alpha = 0;
		int patW;
		int page;
		string[] tmp_str = new string[]{
			RENTALIN.TEXT.no480,
			RENTALIN.TEXT.no481,
			RENTALIN.TEXT.no482,
			RENTALIN.TEXT.no483,
		};
		float xyz_x = 1.0f;
		float xyz_y = 1.0f;
		int palSel = 0;
		int palCol = 0;
		int patW2 = 0;
		int[] point_ptn_tbl = new int[]{
			117,
			110,
			113,
			114,
		};
		int[,] zukan_sel_point_tbl = new int[,]{
			{95,596},
			{305,600},
			{510,603},
			{710,603},
		};
		int[] zukan_sel_point_x_tbl = new int[]{
			140,
			340,
			540,
			740,
		};

		// 選択ワールド
		int view_world = get_now_world(app);
		// zukan_jump_flg holds the world number plus one, and 0 means the current world.
		if(app.zukan_jump_flg != 0){
			view_world = app.zukan_jump_flg - 1;
		}
		ox = KEY_DIR_16;
		oy = 230;
		patW = 100;
		ox2 = 0;
		oy2 = 0;

		if((app.mnuFlg & 1048576) != 0 || app.zukan_jump_flg != 0){
			draw_menu_back(app);
		}else {
			draw_menu_back(app);
			++palCol;
		}
		// タイトル
		app.menu_ret_posy_ofs = 180;
		menu_title_draw(app, 88, 16, null, -1);

		window_draw(app, 12, 74, 616+0, 114, 1024, 0, 100);
		window_draw(app, 12, 190, 616, 632, 2048, 0, 100);

		xyz_x = xyz_y = 0.0496f; // ベース指定
		draw_ptn_sub2f(app, 1510, ox, oy, 1.0f, 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		if((app.mnuFlg & 1048576) == 0){
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			if(app.zukan_jump_flg == 0){			// ストーリー選択

				if(app.scr_hensu[765] >= 0){
					for(i=0; i<(int)quest_setumei_tbl[(int)app.scr_hensu[765]].Length; i++){
						drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[(int)app.scr_hensu[765]][i]), 480, 88+i*26, 9);
					}
				}
			}
			else{	// 図鑑表示
				drawString_sub(app, seisoku_point_name[app.zukan_monster_dat_tbl[5]], 480, 55, 9);
			}
		}
		else{		// 拡大ワールドマップ
			__setColor(app, 0xffffff);
			drawString_sub(app, RENTALIN.TEXT.no484, 480, 114, 9);
		}
		
		__setColor(app, 0xf1e1c7);
		setShadowColor(app, 0);
		setHutiColor(app, 0);
		wcnt = world_point_tbl.Length;
		//イベント入手済みはマーク表示
		for(i=0; i<wcnt; i++){
			// A marker shows only when its coordinates are set, it belongs to the shown world, and
			// its bit in the flag array at scr_hensu[312] is set.
			if(world_point_tbl[i][0] < 0 ||  world_point_tbl[i][1] < 0 || view_world != world_point_tbl[i][4] || map_bit_tbl[i][0] == -1 || sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[i][0] + 1) == 0){
				continue;
			}
			x = ox + world_point_tbl[i][0];
			y = oy + world_point_tbl[i][1];

			if(world_point_tbl[i][2] >= 0){
				if(world_point_tbl[i][2] >= 0){
					if((app.mnuFlg & 1048576) == 0 || app.shop_item_list[app.menu_csr] != i){
						draw_ptn(app, point_col_tb[world_point_tbl[i][2]],x-get_ptn_width(app,point_col_tb[world_point_tbl[i][2]])/2,y-get_ptn_height(app,point_col_tb[world_point_tbl[i][2]])/2);
					}else {
						draw_ptn_sub2(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[app.menu_csr]][2]], x - get_ptn_width(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[app.menu_csr]][2]]) / 2,
							y - get_ptn_height(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[app.menu_csr]][2]]) / 2, 100, 100, 0,
							100, icade_col_par_get(), 0, 0, 0,
							0, 0, 0);
					}
				}
			}
		}

		// 表示テキスト
		setFont(0, 16);
		string mapTitle = RENTALIN.TEXT.no485;
		for(i=0; i<wcnt; i++){
			if(world_point_tbl[i][0] < 0 ||  world_point_tbl[i][1] < 0 ||
				view_world != world_point_tbl[i][4] || map_bit_tbl[i][0] == -1 ||
				sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[i][0] + 1) == 0){
				continue;
			}
			x = ox + world_point_tbl[i][0] + ox2;
			y = oy + world_point_tbl[i][1] + oy2;
			if(world_point_tbl[i][3] != 0){
				// Each label gets 5 pixels of padding on either side of the text.
				patW = get_str_width(mini_map_str[i]) + 10;
				// A label whose x has bit 0x8000 set and bit 0x4000 clear sits at a fixed screen
				// position held in the low 11 bits of x and y. Any other value is an offset from
				// the marker.
				if((world_point_str_pos_tbl[i,0] & 0x8000) != 0 && (world_point_str_pos_tbl[i,0] & 0x4000) == 0){
					int disp_px = world_point_str_pos_tbl[i,0] & 0x7ff;
					int disp_py = world_point_str_pos_tbl[i,1] & 0x7ff;
					fillRectGradationRGB(disp_px-patW/2, disp_py-15, patW, 16, 0x1a1034, 0x1a1034, 70, 70, 0);
					drawString_sub(app, mini_map_str[i], disp_px, disp_py, 5);
				}
				else{
					fillRectGradationRGB(x+world_point_str_pos_tbl[i,0]-patW/2, y+world_point_str_pos_tbl[i,1]-15, patW, 16, 0x1a1034, 0x1a1034, 70, 70, 0);
					drawString_sub(app, mini_map_str[i], x+world_point_str_pos_tbl[i,0], y+world_point_str_pos_tbl[i,1], 5);
				}
			}
		}

		// ワールドマップボタン
		setFont(0, 20);
		if((app.mnuFlg & 1048576) != 0){		//拡大ワールドマップ時
			// ox and patSx are reused here as window flags. The marker code below runs only
			// outside the enlarged map, so ox is still the map origin there.
			for(i=0; i<map_jump_btn_pos.Length; i++){
				alpha = 100;
				ox = 16;
				patSx = 0;
				pcol = 0;
				__setColor(app, 0xffffff);
				if(i < app.mnuMax){
					if(app.menu_csr == i){
						ox |= 16384;
						patSx = 0;
						__setColor(app, 0xffff00);
						if(app.genFlg != 0){
							// While the confirm prompt is open, the selected button uses this flag
							// value in place of the highlight bit.
							ox = 65552;
						}
					}
					if(app.selOdr == -1){
						alpha = (int)KEY_DIR_ANA_ALL;
						__setColor(app, 0x949494);
					}
					window_draw(app, 12+map_jump_btn_pos[i][0], 190+map_jump_btn_pos[i][1], map_jump_btn_pos[i][2], map_jump_btn_pos[i][3], ox, patSx, alpha);
					drawString_sub(app, app.menu_one_page_data[(int)i], 12+map_jump_btn_pos[i][0]+map_jump_btn_pos[i][2]/2, 190+map_jump_btn_pos[i][1]+8, 9);
					// Touch areas are registered as keys 14 onward, and only for buttons drawn at
					// full alpha.
					if(alpha == 100){
						app.sys_key_req_hosei_flg = 0;
						sys_key_req(14+(int)i, 12+map_jump_btn_pos[i][0], 190+map_jump_btn_pos[i][1], map_jump_btn_pos[i][2], map_jump_btn_pos[i][3],1,2);
						app.sys_key_req_hosei_flg = 1;
					}
				}else {
					alpha = (int)KEY_DIR_ANA_ALL;
					window_draw(app, 12+map_jump_btn_pos[i][0], 190+map_jump_btn_pos[i][1], map_jump_btn_pos[i][2], map_jump_btn_pos[i][3], ox, patSx, alpha);
				}
			}
		}

		if(app.zukan_jump_flg == 0){
			setFont(0,20);
			__setColor(app, 0xffffff);
			
			i = KEY_DIR_SC_UP;
			x = 292;
			// When scr_hensu[253] and [254] are both zero, the ride entry is not drawn and the
			// legend moves 70 pixels right.
			if(app.scr_hensu[253] == 0 && app.scr_hensu[254] == 0){
				i += 70;
			}
			if((app.mnuFlg & 1048576) == 0){
				draw_ptn(app, 117+((app.sysTim/6)%2), i + 366, x + 430);
				drawString_sub(app,RENTALIN.TEXT.no486, i + 384, x + 430, 8);
				if(app.scr_hensu[253] != 0 || app.scr_hensu[254] != 0){
					draw_ptn(app, 115+((app.sysTim/6)%2), i + 508, x + 430);
					if(world_flg_ride_map_get(app, 1) != 0  || app.scr_flg[KEY_DIR_23] == 1){
						drawString_sub(app, RENTALIN.TEXT.no487, i + 532, x + 430, 8);
					}
					else{	
						drawString_sub(app, RENTALIN.TEXT.no488, i + 532, x + 430, 8);
					}
				}
				draw_ptn(app, 113, i + KEY_DIR_24, x + 430);
				drawString_sub(app, RENTALIN.TEXT.no489, i + KEY_DIR_MAX, x + 430, 8);				
				draw_ptn(app, 114, i + 206, x + 430);
				drawString_sub(app, RENTALIN.TEXT.no490, i + 226, x + 430, 8);
	
	
			}
			setFont(0,20);
		}

		// 主人公位置
		if((app.mnuFlg & 1048576) == 0){
			if(app.zukan_jump_flg == 0){
				if((world_flg_ride_map_get(app, 1) != 0  && app.scr_flg[KEY_DIR_23] != 1) || (world_flg_ride_map_get(app, 2) != 0 && app.scr_flg[KEY_DIR_23] != 2)){
					if(app.scr_hensu[299] == KEY_DIR_6 || app.scr_hensu[299] == KEY_DIR_7 || app.scr_hensu[299] == KEY_DIR_14){
						// Map tiles are converted to world units (times 60) and then scaled down
						// for display, e.g. tile 100 gives 100*60*0.05449438, about 326 pixels
						// from the origin.
						x = (short)(ox + (map_pos_tbl[(int)app.scr_hensu[299]][0]*60 * app.map_scale_f)) + ox2;
						y = (short)(oy + (map_pos_tbl[(int)app.scr_hensu[299]][1]*60 * app.map_scale_f2)) + oy2;
					}
					else{
						if(world_flg_ride_map_get(app, 1) != 0){
							x = (short)(ox + world_ride_pos_get(app, 0, 0) * app.map_scale_f) + ox2;
							y = (short)(oy + world_ride_pos_get(app, 0, 1) * app.map_scale_f2) + oy2;
						}
						else{
							x = (short)(ox + world_ride_pos_get(app, 1, 0) * app.map_scale_f) + ox2;
							y = (short)(oy + world_ride_pos_get(app, 1, 1) * app.map_scale_f2) + oy2;
						}
					}
					draw_ptn(app, 115 + ((app.sysTim/6)%2),x-get_ptn_width(app,115)/2,y-get_ptn_height(app,115)/2);
				}
			}

			// 主人公位置(船)
			if(app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1)
			{
				x = (short)(ox + app.scr_hensu[251] * app.map_scale_f) + ox2;
				y = (short)(oy + app.scr_hensu[252] * app.map_scale_f2) + oy2;
				draw_ptn(app, 117 + ((app.sysTim/6)%2), x-get_ptn_width(app,117)/2,y-get_ptn_height(app,117)/2);
			}

			if(app.zukan_jump_flg == 0 && app.scr_hensu[258] >= 0 && app.scr_hensu[258] < wcnt &&
				view_world == world_point_tbl[app.scr_hensu[258]][4]){
				x = ox + world_point_tbl[app.scr_hensu[258]][0] + ox2; // 船着き場調整
				y = oy + world_point_tbl[app.scr_hensu[258]][1] + oy2; // 船着き場調整
				muki = 110 + ((app.sysTim/3)%3);
				draw_ptn(app, muki, x-get_ptn_width(app,muki)/2,y-get_ptn_height(app,muki)/2);
			}
		}

		if((app.mnuFlg & 1048576) != 0 && app.genFlg != 0){
			string[] sei_str = new string[2];
			sei_str[0] = string.Format(menu_sel_str_tbl[16][0], mini_map_str[(int)app.shop_item_list[app.selOpt]]);
			sei_str[1] = menu_sel_str_tbl[16][1];

			// バックライト
			fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
			// (selAsk+1)&1 swaps 0 and 1, so the prompt's cursor is the reverse of selAsk.
			sel_window_draw(app, 8, 205, sei_str,
			                menu_sel_ans_str_tbl[16], 2, (app.selAsk+1)&1, 15, 1, 0);
		}
		// 図鑑モード時の注視表示
		// seisoku_point_tbl
		if(app.zukan_jump_flg != 0 && app.zukan_monster_dat_tbl[5] != -1){
			x = seisoku_point_tbl[app.zukan_monster_dat_tbl[5], 0] + ox + ox2;
			y = seisoku_point_tbl[app.zukan_monster_dat_tbl[5], 1] + oy + oy2;

			shared_data.alpha_mode = 0;
			i3d_flush(app);
			++app.genFlg;
			// In encyclopedia mode genFlg counts 0 to 8 and wraps, one step per frame.
			if(app.genFlg >= 9){
				app.genFlg = 0;
			}
		}
		if(app.scr_hensu[299] <= 0){
			if(app.selMnu == 0){
				if(app.scr_flg[90] == 0){
				patSx = 14;
				alpha = 100;
				ox = 16;
				pcol = 0;
				__setColor(app, 0xffffff);
				if(app.sys_save[KEY_DIR_17] != 0){
					ox |= 16384;
					pcol = 0;
					__setColor(app, 0xffff00);
				}
				if(app.selOdr == -1){
					patSx = 0;
					alpha = (int)KEY_DIR_ANA_ALL;
					__setColor(app, 0x949494);
				}
				window_draw(app, 12 + 192, 758, 230, KEY_DIR_MENU, ox, pcol, alpha);
				drawString_sub(app, RENTALIN.TEXT.no491, 318, 768, 9);

				if(patSx != 0){
					sys_key_req(patSx, 204, 758, 230, KEY_DIR_MENU,1,2);
				}
				}
			}else if(app.selMnu == 1 && app.selOdr == 1){
				// バックライト
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				sel_window_draw(app, 0, 205, menu_sel_str_tbl[15],
				                menu_sel_ans_str_tbl[15], 2, app.selAsk, 14, 0, 0);
			}
		}
	}

	void set_map_pos(GameLib app, int worp_num){
		// 999 means the current location in scr_hensu[299]. Zero or below leaves the stored ship
		// position unchanged.
		if(worp_num == 999){
			worp_num = app.scr_hensu[299];
		}
		if(worp_num <= 0){
			return;
		}
		app.scr_hensu[251] = (short)(map_pos_tbl[worp_num][0]*60);
		app.scr_hensu[252] = (short)(map_pos_tbl[worp_num][1]*60);
	}

	void encounter_init(GameLib app){
		int i = 0;
		app.encounter_init_flg = 0;
		i = 0;
		if(app.enco_chk_flg == 1){
			app.enco_chk_flg = 0;
		}
		app.scr_hensu[1106] = 0;	//escape_flg
		app.scr_hensu[1092] = 0;
		app.scr_hensu[310] = 0;			//random
	}

	int encounter_chk_3d(GameLib app){
		int i, j, k;
		int ret = 0;
		// No encounters happen in debug battle mode or while equipment effect 199 is active.
		if(app.debBtlFlg != 0 || soubi_kouka_chk(app, -1, 199) != 0){
			return 0;
		}
		i = 0;	j = 0; k = 1;
		app.symbol_sensei_flg = 0;
		j = emy_pos_hit_chk(app,(int)app.gchr_x[app.plyIdx],(int)app.gchr_y[app.plyIdx]);
		if(j != 0){
			// emy_pos_hit_chk returns 0 for no contact. Otherwise the bits under 0xf000 carry how
			// the symbol was touched, and the low 12 bits carry the symbol number plus one, so
			// 0x0003 means symbol 2 with no approach data.
			if((j & (0xf000)) != 0)
			{
				if(((j >> KEY_DIR_SC_UP) & KEY_DIR_1) == 1){
					app.symbol_sensei_flg = 1;
					if(srnd(app) % 100 < KEY_DIR_1){
						app.symbol_sensei_flg = 2;			// バックアタック(優先的に不意打ち判定に入る)
					}
				}
				else if(((j >> KEY_DIR_SC_UP) & KEY_DIR_1) == 2){
					app.symbol_sensei_flg = 3;
					if(srnd(app) % 100 < KEY_DIR_6){
						app.symbol_sensei_flg = 4;
					}
				}
				j &= 0xfff;
			}
			app.btl_emy_pos_num = j-1;
			i = app.gchr_x[app.plyIdx]/(int)app.map_cel_size;
			j = app.gchr_y[app.plyIdx]/(int)app.map_cel_size;

			app.scr_hensu[317] = (short)(-1);
			if(app.emy_btl_group[(int)app.btl_emy_pos_num] >= 0)
			{
				app.scr_hensu[1107] = 0;
				k = app.emy_btl_group[(int)app.btl_emy_pos_num];
				j = app.emy_btl_group_idx[app.btl_emy_pos_num];
				try{
				app.scr_hensu[317] = map_monster_group_tbl[k][j];
				app.scr_hensu[317] = (short)emy_group_quest_chg(app, (int)app.scr_hensu[299],(int)app.scr_hensu[317]);
				}catch(System.Exception){
					app.scr_hensu[317] = 1;
				}
				i = 0;
				for(; i<4; i++){
					if(app.emy_btl_no_tbl[app.btl_emy_pos_num,i] != -1){
						break;
					}
				}
				// If all four enemy slots of the symbol are empty, the encounter is cancelled even
				// though a group was found.
				if(i >= 4){
					app.scr_hensu[317] = -1;
				}
			}
			else if(monster_group_get(app,i,j) >= 0){
				app.scr_hensu[1107] = 0;
				k = monster_group_get(app, i, j);
				j = srnd(app) % map_monster_group_tbl[k].Length;
				// Only one re-roll is made, so the same entry can still come up twice in a row. It
				// is just less likely.
				if(last_encount_idx == j){
					j = srnd(app) % map_monster_group_tbl[k].Length;
				}
				last_encount_idx = j;
				app.scr_hensu[317] = map_monster_group_tbl[k][j];
			}
			// A nonzero scr_hensu[1094] cancels any encounter found above.
			if(app.scr_hensu[1094] != 0){														//benchmark
				app.scr_hensu[317] = -1;
			}

			if(app.scr_hensu[317] >= 0){ //エンカウント発令
				efe_set(app, 22, 12, 0, 0, 0);
				app.map_effect_mode = 1;
				snd_req_sub_chk(app, KEY_DIR_17, 1);
				ret = 1;
				ply_next_pos_init(app);
				app.mini_map_draw_wait = 10;
			}
		}
		return ret;
	}

	int encounter_chk(GameLib app){
		int act=0, i, j;		//action
		int steping_real;
		int bPlayerMove = 0;
		int walkFlg = (app.scr_flg[KEY_DIR_23] != 1 ? 0 : 1);
		int steping;
		int altar;
		int eve_no;
		int idx;
		int step_chk_num = 1;
		int ride_mode = 8;
		int	x, y, z;
		
		if(app.scr_hensu[3] != 0){
			return 0;
		}
		return 0;
	}
	void map_name_chk(GameLib app, int idx)
	{
		if(idx == 999){		// スレイ仲間の場合表示しない
			idx = 0;
		}
		// A pending cancel, or a repeat of the same index, hides the banner, stores the index and
		// clears the cancel. An index of 0 or below stops the banner.
		if(app.map_name_idx != idx && app.map_name_cancel == 0){
			if((app.map_name_idx = idx) > 0)
			{
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = KEY_DIR_SHARP+178;
				app.map_name_pha = 1;
				app.map_name_cnt = KEY_DIR_SHARP;
				app.map_name_alpha = 0;
				app.map_name_wait = 0;
			}else
				app.map_name_pha = 0;
		}else{
			app.map_name_pha = 0; app.map_name_idx = idx; app.map_name_cancel = 0; app.map_name_wait = 0;
		}
	}

	void map_name_ctrl(GameLib app)
	{
		int col_work;

		// The banner is frozen while an effect wait is set. It also only advances while eveChrCnt
		// is positive.
		if(efe_wait_set_wait != 0){
			return;
		}

		if(app.map_name_pha != 0 && app.eveChrCnt > 0){
			// The delay in scr_flg[71] is spent before map_name_wait.
			if(app.scr_flg[71] > 0){
				app.scr_flg[71]--;
			}else if(app.map_name_wait > 0){
				app.map_name_wait--;
			}else{
				if(app.map_name_pha == 1){
					if(app.map_name_cnt < 34){
						app.map_name_x = app.map_name_pos_x;
						app.map_name_pha = 2; app.map_disp_col = 0xffffff;
						app.map_disp_col_time = 14;
						app.map_name_alpha = 100;
					}else{
						app.map_name_x = (app.map_name_x+16 > app.map_name_pos_x) ? app.map_name_pos_x : app.map_name_x+16;
						app.map_name_cnt--;
						// Each step adds 18 to all three channels, e.g. step 5 gives 90 =
						// 0x5a5a5a. The largest step used, 14, gives 252, so no channel spills
						// into its neighbour.
						col_work = 18 * app.map_disp_col_time;
						app.map_disp_col = (col_work << 16) | (col_work << 8) | col_work;
						app.map_disp_col_time++;
						app.map_name_alpha += 10;
						app.map_name_alpha = app.map_name_alpha > 100 ? 100 : app.map_name_alpha;
					}
				}else if(app.map_name_pha == 2){
					// Phase 1 hands over at a count of 33. Holding until it drops below 14 keeps
					// the full-white banner still for 20 frames.
					if(app.map_name_cnt < 14)
						app.map_name_pha = 3;
					else
						app.map_name_cnt--;
				}else if(app.map_name_pha == 3){
					// The banner ends one frame after the count goes below zero. The alpha fade
					// starts at count 9, so it takes exactly 10 frames to go from 100 to 0.
					if(app.map_name_cnt < 0){
						app.map_name_pha = 0; app.map_disp_col = 0;
					}
					else{
						app.map_name_x -= 16;
						app.map_name_cnt--;
						col_work = 18 * app.map_disp_col_time;
						// map_disp_col_time starts this phase at 14 and the phase runs 14 frames
						// (count 13 down to 0), so the grey falls from 18*14 = 252 (0xfcfcfc) to
						// 18 and never goes negative.
						app.map_disp_col = (col_work << 16) | (col_work << 8) | col_work;
						app.map_disp_col_time--;
						if(app.map_name_cnt < 10){
							app.map_name_alpha -= 10;
							app.map_name_alpha = app.map_name_alpha < 0 ? 0 : app.map_name_alpha;
						}
					}
				}
				if(app.map_name_pha != 0){
					map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
					app.map_rewrite_flg = 1;
				}
			}
		}
	}


	// Quest encounters: {quest number, map (-1 any), group replaced (-1 any), new group}. A row
	// applies while its quest is accepted and not finished (scr_flg[400 + quest] == 1, the state
	// quest_accept sets). No quest of the project changes an encounter, so the table is empty.
	static readonly short[][] emy_group_quest_chg_tbl = new short[][] {
	};

	/// <summary>
	/// Encounter group after quest changes: the new group of the first row of
	/// emy_group_quest_chg_tbl that applies to map_no and grp, else grp.
	/// </summary>
	int emy_group_quest_chg(GameLib app, int map_no, int grp){
		foreach(short[] row in emy_group_quest_chg_tbl){
			if(app.scr_flg[400 + row[0]] != 1){
				continue;
			}
			if((row[1] == -1 || row[1] == map_no) && (row[2] == -1 || row[2] == grp)){
				return row[3];
			}
		}
		return grp;
	}

	/// <summary>
	/// Map group (row of map_monster_group_tbl) of the encounters in map cell (x, y): the cell's
	/// map_emy_data value minus 1; -1 when the cell has none (0), names no row, or lies off the map.
	/// </summary>
	int monster_group_get(GameLib app, int x, int y){
		if(x < 0 || y < 0 || x >= app.map_emy_data.Length || app.map_emy_data[x] == null || y >= app.map_emy_data[x].Length){
			return -1;
		}
		int k = app.map_emy_data[x][y] - 1;
		if(k < 0 || k >= map_monster_group_tbl.Length || map_monster_group_tbl[k].Length == 0){
			return -1;
		}
		return k;
	}

	/*
	 * Characters on the field: their life, their step of thought each frame and the
	 * scripted paths of %m (the move slots that move_chr_make_idx_get hands out).
	 */

	// A character exists (flag bit 1) and is not a dead one (flag 0x4000 with no HP, the test of
	// tnk_act_chk).
	bool gchr_chk_life(GameLib app, int num) {
		if (num < 0 || num >= app.gchr_flg.Length) {
			return false;
		}
		if ((app.gchr_flg[num] & 1) == 0) {
			return false;
		}
		return (app.gchr_flg[num] & 0x4000) == 0 || app.gchr_hp[num] > 0;
	}

	// One step of a character's thought: a character on its way goes on (gchr_move_add, 255 until
	// it arrives), one with a path has its fades run. 0 means it stands free, so the next step of
	// its path (chr_mov_code_get) or the player's input may follow. Characters without a path stand
	// where the script put them.
	int gchr_think(GameLib app, int num, int mode) {
		if (!gchr_chk_life(app, num)) {
			return 1;
		}
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
			if (gchr_move_add(app, num) == 255) {
				return 255;
			}
		}
		int idx = move_chr_chk(app, num);
		if (idx >= 0) {
			move_char_exec(app, idx, num);
		}
		return 0;
	}

	int gctrl_gchr_think(GameLib app, int num, int mode) {
		return gchr_think(app, num, mode);
	}

	// Fades (alpha, added blend) of character num's path, when it has one.
	void gchr_visible_ctrl(GameLib app, int num, int mode, int sub) {
		if (num < 0 || num >= 200) {
			return;
		}
		move_char_exec(app, move_chr_chk(app, num), num);
	}

	// Next step of character num's path while the script lets paths run (scr_msg_wait 3 or 9,
	// mov_next_flg): after its wait, the step's settings are applied and, when it moves, the target
	// and speed go to chr_mov_x, chr_mov_y and chr_mov_spd (true) and the 3D object starts moving
	// there; a jump puts it there at once. A finished path frees its slot, a loop starts again.
	bool chr_mov_code_get(GameLib app, int num) {
		int i = move_chr_chk(app, num);
		int step, x, y;

		app.chr_mov_x = app.chr_mov_y = -1;
		if (i < 0 || num < 0 || num >= 200) {
			return false;
		}
		if (app.scr_msg_wait != 3 && app.scr_msg_wait != 9 && !app.mov_next_flg) {
			return false;
		}
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
			return false;
		}
		if (app.move_wait_time[i] > 0) {
			app.move_wait_time[i]--;
			return false;
		}
		step = app.move_pos_idx[i];
		if (step >= app.move_pos_cnt[i]) {
			if (app.move_lop_flg[i] != 0 && app.move_pos_cnt[i] > 0) {
				step = app.move_pos_idx[i] = 0;
			} else {
				move_chr_kill(app, num);
				return false;
			}
		}
		app.move_pos_idx[i]++;
		chr_mov_step_set(app, i, step, num);
		x = app.move_pos_x[i][step];
		y = app.move_pos_y[i][step];
		app.move_wait_time[i] = app.move_wait[i][step];
		app.chr_mov_spd = (short)((app.move_spd[i][step] > 0) ? app.move_spd[i][step] : app.gchr_spd[num]);
		if (x == app.gchr_x[num] && y == app.gchr_y[num]) {
			return false;
		}
		if (app.move_jmp[i][step] != 0) {
			app.gchr_x[num] = app.gchr_object_x[num] = app.gchr_old_x[num] = (short)x;
			app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_old_y[num] = (short)y;
			if (Project3D.FieldManager.MapObject != null) {
				Project3D.FieldManager.ObjectPosSet(num, x / 60f, 9999f, y / 60f, 9999f);
			}
			return false;
		}
		if (app.move_muki[i][step] == 127 && app.move_muki_chr[i][step] < 0) {
			app.gchr_muki[num] = app.gchr_move_muki[num] = move_muki_get(app, app.gchr_x[num], app.gchr_y[num], (short)x, (short)y);
		}
		if (Project3D.FieldManager.MapObject != null) {
			Project3D.FieldManager.SetMovePos(num, (x - app.gchr_x[num]) / 60f, 9999f, (y - app.gchr_y[num]) / 60f, move_time_3d_calc(app.move_time[i][step]));
		}
		app.chr_mov_x = (short)x;
		app.chr_mov_y = (short)y;
		app.chr_mov_cod = app.gchr_muki[num];
		app.chr_mov_dis = (short)(System.Math.Abs(x - app.gchr_x[num]) + System.Math.Abs(y - app.gchr_y[num]));
		return true;
	}

	// The settings of step `step` of move slot i, given to character num as the step starts:
	// facing (127 none) or facing a character, flag bits, fade, effect, sound (99 none), script
	// flags and variables (-1 none), animation (-1 none) and the *V visibility command.
	void chr_mov_step_set(GameLib app, int i, int step, int num) {
		int c = app.move_muki_chr[i][step];

		if (app.move_muki[i][step] != 127) {
			app.gchr_muki[num] = app.gchr_move_muki[num] = app.move_muki[i][step];
		} else if (c >= 0 && c < 200) {
			app.gchr_muki[num] = app.gchr_move_muki[num] = move_muki_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[c], app.gchr_y[c]);
		}
		app.gchr_flg[num] |= app.move_flg_set[i][step];
		app.gchr_flg[num] &= ~app.move_flg_clr[i][step];
		if (app.move_alpha[i][step] != -1) {
			app.move_alpha_obj[i] = app.move_alpha[i][step] * 4096;
			app.move_alpha_spd[i] = (app.move_alpha_time[i][step] > 0) ? app.move_alpha_time[i][step] : 1;
			move_char_exec(app, i, num);
		}
		if (app.move_efe_para[i][step][0] != 0) {
			int[] e = app.move_efe_para[i][step];
			efe_set(app, e[0], e[1], e[2], e[3], e[4]);
		}
		if (app.move_snd_para[i][step][0] != 99) {
			snd_req_sub(app, app.move_snd_para[i][step][1], 1);
		}
		for (int k = 0; k < app.move_fset_para[i][step].Length; k++) {
			if (app.move_fset_para[i][step][k][0] != -1) {
				scr_flg_set(app, app.move_fset_para[i][step][k][0], app.move_fset_para[i][step][k][1]);
				app.chrMakChk = true;
			}
		}
		for (int k = 0; k < app.move_hset_para[i][step].Length; k++) {
			if (app.move_hset_para[i][step][k][0] != -1) {
				scr_hensu_set(app, app.move_hset_para[i][step][k][0], app.move_hset_para[i][step][k][1]);
			}
		}
		if (app.move_anime_no[i][step] != -1) {
			app.gchr_anime[num] = app.move_anime_no[i][step];
			if (Project3D.FieldManager.MapObject != null && model_anime_tbl != null) {
				MANIME anime = model_anime_tbl[app.gchr_anime[num] & 0x7F];
				Project3D.FieldManager.ObjectAnimeSet(num, anime.animation, anime.anime_trg);
			}
		}
		if (app.move_cmd_para[i][step][0][0] == 'V') {
			if (app.move_cmd_para[i][step][0][1] != 0) {
				app.gchr_flg[num] &= ~0x20;
			} else {
				app.gchr_flg[num] |= 0x20;
			}
			if (Project3D.FieldManager.MapObject != null) {
				Project3D.FieldManager.SetActive(num, app.move_cmd_para[i][step][0][1] != 0);
			}
		}
	}

	// The world (scr_hensu[299] 0 or less) is played by the field's control: gctrl_player_main_3d holds its own branches for it (world position in scr_hensu[251], [252], the submarine of map 0, the vehicles).
	void player_world_main(GameLib app) {
		gctrl_player_main_3d(app);
	}

	// The world is drawn as a map: gctrl_scroll_map wraps the view at its edges (scr_loop_flg, set by gctrl_map_png_set for map 0 or less).
	// On the 3D field its camera shows the world and the field moves the player (gctrl_player_main_3d): the 2D views, whose
	// wrap would move the player's 2D place, are not scrolled; only the characters are drawn.
	void world_point_draw(GameLib app) {
		if (Project3D.FieldManager.MapObject == null) {
			gctrl_v2_ctrl_draw(app);
			return;
		}
		char_disp(app);
		char_disp_sub(app);
		char_disp_sub2(app);
	}
}
