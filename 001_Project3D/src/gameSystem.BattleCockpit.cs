/*
 * Draws the battle cockpit each frame and keeps its small per-frame timers. btl_cock_draw lays out
 * the enemy and party status bars and the turn-order marks. During command choice it also draws
 * the actor's message strip, two five-button command columns and the party and enemy pickers, and
 * registers a tap area with sys_key_req for each button it enables. b_key_tbl pairs each button
 * slot with its key, so a drawn button and its tap area share an index. semi_auto_msg_get builds
 * the strip's text from script variables, btl_moji_disp counts down the message timer and names
 * the current targets, and draw_2d_req_init clears the queued 2D effects that draw_2d_req_draw
 * fires once their delays run out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem {


	// The ten command buttons, column 0 then column 1, take the first ten tap keys (sc_key_tbl counts them from 14).
	int[][]		b_key_tbl = { new int[] { 14, 15, 16, 17, 18 }, new int[] { 19, 20, 21, 22, 23 } };
	short[]		emy_tag_ptn_tbl = new short[5];		// content not in the project; sized to the indexes read: b_chk_area values 5..9 (- 5)


	/// <summary>
	/// Passed to sel_window_draw with a two-line prompt built per call when btl_pha is
	/// KEY_DIR_ANA_ALL2; esc_ask_str plays the same role in the KEY_DIR_MOVE phase.
	/// </summary>
	static string[]	ask_str2 = new string[] {
		RENTALIN.TEXT.no2227,
		RENTALIN.TEXT.no2225
	};

	static string[]	esc_ask_str = new string[] {
		RENTALIN.TEXT.no2227,
		RENTALIN.TEXT.no2226
	};

	/// <summary>
	/// Built once when the type loads; semi_auto_msg_get indexes it directly by the item number a
	/// script variable holds, so any number below ITEM_NUM_MAX stays in range.
	/// </summary>
	static	string[]	item_nam_tbl = item_nam_rows(new string[] {
		RENTALIN.TEXT.no2334,
		RENTALIN.TEXT.no2335,
		RENTALIN.TEXT.no2336,
		RENTALIN.TEXT.no2337,
		RENTALIN.TEXT.no2338,
		RENTALIN.TEXT.no2339,
		RENTALIN.TEXT.no2340,
		RENTALIN.TEXT.no2341,
		RENTALIN.TEXT.no2342,
		RENTALIN.TEXT.no2343,
		RENTALIN.TEXT.no2344,
		RENTALIN.TEXT.no2345,
		RENTALIN.TEXT.no2346,
		RENTALIN.TEXT.no2347,
		RENTALIN.TEXT.no2348,
		RENTALIN.TEXT.no2349,
		RENTALIN.TEXT.no2350,
		RENTALIN.TEXT.no2351,
		RENTALIN.TEXT.no2352,
		RENTALIN.TEXT.no2353,
		RENTALIN.TEXT.no2354,
		RENTALIN.TEXT.no2355,
		RENTALIN.TEXT.no2356,
		RENTALIN.TEXT.no2357,
		RENTALIN.TEXT.no2358,
		RENTALIN.TEXT.no2359,
		RENTALIN.TEXT.no2360,
		RENTALIN.TEXT.no2361,
		RENTALIN.TEXT.no2362,
		RENTALIN.TEXT.no2363,
		RENTALIN.TEXT.no2364,
		RENTALIN.TEXT.no2365,
		RENTALIN.TEXT.no2366,
		RENTALIN.TEXT.no2367,
		RENTALIN.TEXT.no2368,
		RENTALIN.TEXT.no2369,
		RENTALIN.TEXT.no2370,
		RENTALIN.TEXT.no2371,
		RENTALIN.TEXT.no2372,
		RENTALIN.TEXT.no2373,
		RENTALIN.TEXT.no2374,
		RENTALIN.TEXT.no2375,
		RENTALIN.TEXT.no2376,
		RENTALIN.TEXT.no2377,
		RENTALIN.TEXT.no2378,
		RENTALIN.TEXT.no2379,
		RENTALIN.TEXT.no2380,
		RENTALIN.TEXT.no2381,
		RENTALIN.TEXT.no2382,
		RENTALIN.TEXT.no2383,
		RENTALIN.TEXT.no2384,
		RENTALIN.TEXT.no2385,
		RENTALIN.TEXT.no2386,
		RENTALIN.TEXT.no2387,
		RENTALIN.TEXT.no2388,
		RENTALIN.TEXT.no2389,
		RENTALIN.TEXT.no2390,
		RENTALIN.TEXT.no2391,
		RENTALIN.TEXT.no2392,
		RENTALIN.TEXT.no2393,
		RENTALIN.TEXT.no2394,
		RENTALIN.TEXT.no2395,
		RENTALIN.TEXT.no2396,
		RENTALIN.TEXT.no2397,
		RENTALIN.TEXT.no2398,
		RENTALIN.TEXT.no2399,
		RENTALIN.TEXT.no2400,
		RENTALIN.TEXT.no2401,
		RENTALIN.TEXT.no2402,
		RENTALIN.TEXT.no2403,
		RENTALIN.TEXT.no2404,
		RENTALIN.TEXT.no2405,
		RENTALIN.TEXT.no2406
	});
	// The names the project holds (items 0..72), then up to ITEM_NUM_MAX - 1, which the code reads by item number (the weapons
	// 100..219: GetCharaWeapon, get_wep_name_code): content not in the project, a placeholder named after its place
	static string[] item_nam_rows(string[] rows) { string[] t = new string[ITEM_NUM_MAX]; for (int i = 0; i < t.Length; i++) t[i] = (i < rows.Length) ? rows[i] : "item_nam_tbl" + i; return t; }

	/// <summary>
	/// Empties all ten effect request slots. A slot whose field 0 is -1 is free and
	/// draw_2d_req_draw_sub skips it; fields 0..2 become the first three efe_particle_set
	/// arguments, and field 3 is the number of draw calls to wait before firing. Both request
	/// indexes are reset too.
	/// </summary>
	void draw_2d_req_init(GameLib app)
	{
		int		i;

		// The fixed bound of 10 needs draw_2d_req_efe_tbl to have at least ten rows of four ints.
		for (i = 0; i < 10; i++) {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		req_efe_idx = 0;
		req_efe_idx2 = 0;
	}

	void draw_2d_req_draw(GameLib app)
	{
		// Fires the queued effects on camera layer 2.
		draw_2d_req_draw_sub(app, 2);
	}

	/// <summary>
	/// Each call either fires a pending slot whose delay is 0 or counts its delay down by one, so a
	/// request with delay 3 fires on the fourth call. cam_layer is switched only around the
	/// efe_particle_set calls and restored at the end, so the caller's layer is unchanged.
	/// </summary>
	void draw_2d_req_draw_sub(GameLib app, int layer)
	{
		int		i;
		int		layer_bak;

		layer_bak = cam_layer;
		cam_layer = layer;
		for (i = 0; i < 10; i++) {
			if (app.draw_2d_req_efe_tbl[i][0] != -1) {
				if (app.draw_2d_req_efe_tbl[i][3] == 0) {
					efe_particle_set(app.draw_2d_req_efe_tbl[i][0], app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2], 0, 0, 1.0f, 1.0f, 0, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), RENTALIN.TEXT.no2209);
					// Freeing the slot after firing makes each request play once.
					app.draw_2d_req_efe_tbl[i][0] = -1;
				} else {
					app.draw_2d_req_efe_tbl[i][3]--;
				}
			}
		}
		cam_layer = layer_bak;
	}

	/// <summary>
	/// Builds app.semi_auto_msg for battler idx. tg is the script value kept for that slot;
	/// scr_hensu[984 + tg] picks which text follows the fixed prefix, and scr_hensu[992 + tg] holds
	/// the item or skill number for cases 3 and 1. Values other than 0, 1, 2, 3 and 6 leave only
	/// the prefix. Case 3 rebuilds app.have_item_list, and case 1 calls use_skill_list_set and sets
	/// app.btl_com_dat, so later readers of those fields see what this method left.
	/// </summary>
	void semi_auto_msg_get(GameLib app, int idx)
	{
		int		i, cnt;
		int		tg;

		tg = app.scr_hensu[269 + idx];
		app.semi_auto_msg = RENTALIN.TEXT.no2210;
		if (app.scr_hensu[984 + tg] == 0) {
			app.semi_auto_msg += RENTALIN.TEXT.no2211;
		} else if (app.scr_hensu[984 + tg] == 2) {
			app.semi_auto_msg += RENTALIN.TEXT.no2212;
		} else if (app.scr_hensu[984 + tg] == 6) {
			app.semi_auto_msg += RENTALIN.TEXT.no2213;
		} else if (app.scr_hensu[984 + tg] == 3) {
			app.have_item_list_max = 0;
			// Collects, in ascending order, the held items among the first 100 whose item_dat_tbl
			// flag bit 128 is set; with items 4 and 9 held and flagged the list becomes {4, 9} and
			// have_item_list_max 2. The found index only tests presence: the name comes straight
			// from the item number.
			for (i = 0; i < 100; i++) {
				if (item_get(app, i) > 0 && (item_dat_tbl[i][0] & 128) != 0) {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
			i = have_item_list_idx_get(app, app.scr_hensu[992 + tg]);
			if (i != -1) {
				app.semi_auto_msg += item_nam_tbl[app.scr_hensu[992 + tg]];
			} else {
				app.semi_auto_msg += RENTALIN.TEXT.no2214;
			}
		} else if (app.scr_hensu[984 + tg] == 1) {
			bool	skill_error_flg = false;
			int		skill_attr;

			skill_attr = -1;
			// Skill numbers of 106 and above add nothing, not even an error text.
			if (app.scr_hensu[992 + tg] < 106) {
				use_skill_list_set(app, -1, tg, 4);
				i = have_item_list_idx_get(app, app.scr_hensu[992 + tg]);
				if (i != -1) {
					// Two rules on field 8 of the skill's data reject it before its cost is
					// checked: KEY_DIR_11 when living_chr_get plus jyogai_chk for side 0 equals
					// the party count, and KEY_ALL_WORK_IDX while btl_esc_flg is false.
					if (skill_data_tbl[app.have_item_list[i]][8] == KEY_DIR_11 && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max) {
						skill_error_flg = true;
					} else if (skill_data_tbl[app.have_item_list[i]][8] == KEY_ALL_WORK_IDX && !app.btl_esc_flg) {
						skill_error_flg = true;
					} else {
						// cnt is the SP value the status panel shows for this actor; skill_use_chk
						// returning 0 accepts the skill and its name is appended, anything else
						// counts as an error.
						cnt = get_btl_chr_sp_write(app, idx);
						app.btl_com_dat = btl_com_dat_get(app, app.have_item_list[i]);
						if (skill_use_chk(app, tg, app.have_item_list[i], cnt, 1) == 0) {
							app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + tg]];
						} else {
							skill_error_flg = true;
						}
					}
				} else {
					skill_error_flg = true;
				}
				if (skill_error_flg) {
					// The error text depends only on the skill number: one text below
					// KEY_DIR_SHARP, another from there up.
					if (app.scr_hensu[992 + tg] < KEY_DIR_SHARP) {
						app.semi_auto_msg += RENTALIN.TEXT.no2215;
					} else {
						app.semi_auto_msg += RENTALIN.TEXT.no2216;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns at once while bit 2048 of app.cptDrw is set. The status area is skipped during
	/// results or battle end, or once btl_short_cut_num reaches KEY_DIR_2. The command area needs
	/// auto battle off and follows btl_pha: 2 draws the command buttons, KEY_DIR_ANA_ALL2 and
	/// KEY_DIR_MOVE yes/no windows, 6 the party picker, 7 the enemy picker. Besides drawing, it
	/// steps btl_menu_move_time and may clear pre_action_chk_tbl.
	/// </summary>
	void btl_cock_draw(GameLib app)
	{
		int		i, j, rt;
		int		x, y;
		int		ax_base = 0;
		int		ac;
		int		ox = 0;
		int		grey = 1;
		int		yofs, n;
		int		ofx = 0, ofy = 0;
		int		bp, bp2, at, bt;
		int		ptn;
		int		bar_x;
		int		base_x;
		// Five buttons per column, five ints each: command id, x, y and two offsets added at draw
		// time (all 0 here); button i starts at i * 5. Column 0 x moves with screen_ofx, column 1
		// against it.
		int[][]		commandTables = new int[][] {
			new int[] {
				3, 876 + screen_ofx, 66, 0, 0,
				2, 876 + screen_ofx, 146, 0, 0,
				1, 876 + screen_ofx, 226, 0, 0,
				0, 876 + screen_ofx, 306, 0, 0,
				4, 828 + screen_ofx, 380, 0, 0
			},
			new int[] {
				5, KEY_DIR_2 - screen_ofx, 68, 0, 0,
				6, KEY_DIR_2 - screen_ofx, 148, 0, 0,
				7, KEY_DIR_2 - screen_ofx, 228, 0, 0,
				8, KEY_DIR_2 - screen_ofx, 308, 0, 0,
				9, KEY_DIR_2 - screen_ofx, 424, 0, 0
			}
		};
		string[][] buttonStrs = new string[][] {
			new string[] {
				RENTALIN.TEXT.no2217,
				RENTALIN.TEXT.no2218,
				RENTALIN.TEXT.no2219,
				RENTALIN.TEXT.no2220
			},
			new string[] {
				RENTALIN.TEXT.no2221,
				RENTALIN.TEXT.no2222,
				RENTALIN.TEXT.no2223
			}
		};
		// Sprite pattern numbers: column 0 is indexed by get_btl_idx_to_com's result as is, column
		// 1 by that result minus 5, matching its ids 5..9.
		int[][]		anmpatTables = new int[][] {
			new int[] {
				610, 611, 612, 613, 620,
			},
			new int[] {
				615, 614, 617, 686, 616,
			}
		};

		if ((app.cptDrw & 2048) != 0) {
			return;
		}
		// The enemy bar starts at x 0 and the party bar at x 502, both on the row at 498 +
		// screen_ofy.
		if (!app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < KEY_DIR_2) {
			ac = 0;
			bar_x = 502;
			draw_ptn(app, 692, ac, 498 + screen_ofy);
			draw_ptn(app, 693, bar_x, 498 + screen_ofy);
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				// Enemies are battlers btl_ply_max..btl_chr_max - 1; one is drawn while its HP is
				// above 0 or its KEY_DIR_18 flag is set.
				if (app.btl_chr_hp[i] > 0 || (app.btl_chr_flg[i] & KEY_DIR_18) != 0) {
					emy_hp_stat_draw(app, i, ac, 498 + screen_ofy);
					if (app.act_chr_flg && app.btl_act_que_tbl[0] == i) {
						j = -1;
						// The acting enemy is looked for among the four b_chk_area slots, and its
						// slot rt places the marker: slots 0 and 1 at x + 246, 2 and 3 at x + 0,
						// odd slots 68 lower. Slot 3 gives x 0, y 566 + screen_ofy.
						for (rt = 0; rt < 4; rt++) {
							j = area_emy_idx_get(app, b_chk_area[rt]);
							if (j == i && app.btl_chr_area[j] == b_chk_area[rt]) {
								break;
							}
						}
						// With no match the loop ends at rt 4 while j still holds the last lookup,
						// so j is reset to keep the marker hidden.
						if (rt >= 4) {
							j = -1;
						}
						if (j != -1) {
							x = ac + 246 - rt / 2 * 246;
							y = 498 + (rt % 2 * 68) + screen_ofy;
							draw_ptn(app, 694, x, y);
						}
					}
				}
			}
			if (app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX) {
				if (!app.btl_result_flg && app.btl_jump != 1 && !app.btl_end_flg) {
					ply_stat_one_draw_sub(app, bar_x, 498 + screen_ofy, 1);
					if (app.act_chr_flg && app.btl_act_que_tbl[0] < app.btl_ply_max) {
						int actr_x = bar_x;
						// One KEY_DIR_19 step per member, the same row pitch ply_stat_one_draw_sub
						// uses.
						int actr_y = 498 + screen_ofy + app.btl_act_que_tbl[0] * KEY_DIR_19;
						draw_ptn(app, 695, actr_x + 2, actr_y + 2);
					}
				}
			}

			que_tbl_move_draw(app);
		}
		// grey stays 1, greying every command and registering no tap areas, unless a party member
		// is choosing in phase 2 with berserker_chk returning 0, flag 0x04 clear and trans_chg_flg
		// false.
		if (!app.btl_auto_flg && app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov) {
			if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0
				&&	app.btl_act_que_tbl[0] < app.btl_ply_max
				&&	(app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0
				&&	!app.trans_chg_flg) {
				grey = 0;
			}
		}
		if (!app.btl_auto_flg) {
			// Commands are drawn only while btl_fusion_act_flg is 0 or 2.
			if (app.btl_fusion_act_flg == 0 || app.btl_fusion_act_flg == 2) {
				if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov) {
					set_font_type2(KEY_DIR_16);
					if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0) {
						if (app.btl_act_que_tbl[0] < app.btl_ply_max 
							&& (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0
							&& !app.trans_chg_flg) {
							setFont(0, KEY_DIR_4);
							// The strip widens with the text: widths up to 100 add nothing, and a
							// 160-wide message adds 60 to both the dark part's width and the
							// fade's start.
							y = str_getWidth(app.semi_auto_msg);
							if (y < 100) {
								y = 0;
							} else {
								y -= 100;
							}
							fillRectGradationRGB(KEY_DIR_MENU - screen_ofx + ox, 460, 86 + y, KEY_DIR_10, 0, 0, 70, 70, 1);
							fillRectGradationRGB(132 + y - screen_ofx + ox, 460, 80, KEY_DIR_10, 0, 0, 70, 0, 1);
							__setColor(app, 0xffffff);
							_drawString(app.semi_auto_msg, 80 - screen_ofx + ox, 460 + (KEY_DIR_10 - font_size) / 2);
							// The skill label shows for script value 1, for a value equal to
							// scr_hensu[3459], or while scr_hensu[3460] is 9999; the same test
							// decides below whether command id 4 is drawn. get_bskill_num
							// returning -1 draws no label.
							if (app.scr_hensu[269 + app.btl_act_que_tbl[0]] == 1 || app.scr_hensu[3459] == app.scr_hensu[269 + app.btl_act_que_tbl[0]] || app.scr_hensu[3460] == 9999) {
								ac = commandTables[0][KEY_DIR_7] + ax_base - ox;
								x = commandTables[0][KEY_DIR_8];
								y = get_bskill_num(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]);
								if (y != -1) {
									fillRectGradationRGB(ac + commandTables[0][KEY_DIR_9] - 180, x + commandTables[0][KEY_DIR_10] + USER_KEY_BUTTON_MAX, KEY_DIR_26, KEY_DIR_10, 0, 0, 0, 70, 1);
									fillRectGradationRGB(ac + commandTables[0][KEY_DIR_9] - 180 + KEY_DIR_26, x + commandTables[0][KEY_DIR_10] + USER_KEY_BUTTON_MAX, 180, KEY_DIR_10, 0, 0, 70, 70, 1);
									__setColor(app, 0xffffff);
									_drawStringCenter(skill_name_tbl[y], ac + commandTables[0][KEY_DIR_9] - 180 + 110, x + commandTables[0][KEY_DIR_10] + USER_KEY_BUTTON_MAX + (KEY_DIR_10 - font_size) / 2);
								}
							}
							setFont(0, KEY_DIR_6);

							ac = pos_x_get(app, app.btl_act_que_tbl[0], app.btl_chr_down_x[app.btl_act_que_tbl[0]]);
							x = pos_y_get(app, app.btl_act_que_tbl[0], app.btl_chr_down_y[app.btl_act_que_tbl[0]]);
							if (app.btl_cam_ofs_idx == 1) {
								x += 60;
							}
							// The marker above the actor moves through four steps, one per four
							// sysTim ticks: (sysTim / 4) % 4 raises it by 0 to 3 pixels.
							draw_ptn_sub2(app, 72, ac - KEY_DIR_4 - screen_ofx, x - 200 - (app.sysTim / 4) % 4 - screen_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 270, 0);
							setHutiColor(app, 0);
							// ac is the last value handed to SprReqSub, in percent: 100 for a
							// usable command, KEY_DIR_ANA_ALL for a blocked one, which the later
							// ac == KEY_DIR_ANA_ALL tests read as blocked.
							for (i = 0; i < 5; i++) {
								ac = 100;
								rt = i * 5;
								if (commandTables[0][rt] == 4 && app.scr_hensu[269 + app.btl_act_que_tbl[0]] != 1 && app.scr_hensu[3459] != app.scr_hensu[269 + app.btl_act_que_tbl[0]] && app.scr_hensu[3460] != 9999) {
									continue;
								}
								// Flag 0x40000000 in btl_chr_flg2 blocks every column-0 command
								// except ids 0 and 7; the checks after it block id 1, 4 or 2 under
								// their own conditions.
								if (commandTables[0][rt] != 0 && commandTables[0][rt] != 7 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0) {
									ac = KEY_DIR_ANA_ALL;
								} else if (commandTables[0][rt] == 1 && app.scr_flg[142] == 1 && (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5]) == 5) {
									ac = KEY_DIR_ANA_ALL;
								} else if (commandTables[0][rt] == 1 && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) != 0) {
									ac = KEY_DIR_ANA_ALL;
								} else if (commandTables[0][rt] == 4 && break_skill_use_chk(app, app.btl_act_que_tbl[0]) != 0) {
									ac = KEY_DIR_ANA_ALL;
								} else if (commandTables[0][rt] == 2 && app.scr_flg[76] != 0) {
									ac = KEY_DIR_ANA_ALL;
								}
								__setColor(app, 0xffffff);
								if (grey != 0) {
									ac = KEY_DIR_ANA_ALL;
									__setColor(app, 0x949494);
								}
								x = commandTables[0][rt + 1] + ax_base - ox;
								y = commandTables[0][rt + 2];
								// A button held down but not newly pressed this frame is drawn 3
								// pixels right and down, and its tap area is registered at the
								// shifted position.
								if (((app.joyTrg & (1L << b_key_tbl[0][i])) == 0)
									&&	(app.joy & (1L << b_key_tbl[0][i])) != 0) {
									x += 3;
									y += 3;
								}
									// The selected button uses bt, which stays 100 unless
									// sys_save[KEY_DIR_17] or taihou_enable_flg is 0, when
									// icade_col_par_get supplies it; ac is scaled only while
									// sys_save[KEY_DIR_17] is nonzero. Thus ac 100 with bt 60
									// becomes 60.
									if (app.selBtlBk == i && app.btl_com_pha == 0) {
										ofx = 0;
										ofy = KEY_DIR_2;
										__setColor(app, 0xffffff);
										bt = 100;
										if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0) {
											bt = icade_col_par_get();
											ofx = 0;
											ofy |= 0x4000;
											__setColor(app, 0xffff00);
										}
										if (ac == KEY_DIR_ANA_ALL) {
											__setColor(app, 0x949494);
											if (grey != 0) {
												ofx = 0;
												ofy = KEY_DIR_2;
											} else if (app.sys_save[KEY_DIR_17] != 0) {
												ac = ac * bt / 100;
											}
										} else {
											if (app.sys_save[KEY_DIR_17] != 0) {
												ac = ac * bt / 100;
											}
										}
										// Selected buttons take their pattern from
										// get_btl_idx_to_com mode 0, the others from mode 1.
										n = get_btl_idx_to_com(app, i, 0);
										ptn = anmpatTables[0][n];
										SprReqSub(shared_data.all_img[app.all_idx[ptn]], x + commandTables[0][rt + 3], y + commandTables[0][rt + 4], app.all_ptn[ptn * 4], app.all_ptn[ptn * 4 + 1], app.all_ptn[ptn * 4 + 2], app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ac);
									} else {
										n = get_btl_idx_to_com(app, i, 1);
										ptn = anmpatTables[0][n];
										if (ac == KEY_DIR_ANA_ALL) {
											__setColor(app, 0x949494);
										}
										SprReqSub(shared_data.all_img[app.all_idx[ptn]], x + commandTables[0][rt + 3], y + commandTables[0][rt + 4], app.all_ptn[ptn * 4], app.all_ptn[ptn * 4 + 1], app.all_ptn[ptn * 4 + 2], app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ac);
									}
								// Tap areas take the drawn pattern's size and the button's
								// b_key_tbl key, so skipped or greyed buttons get none.
								if (grey == 0) {
									sys_key_req(b_key_tbl[0][i], x, y, get_ptn_width(app, ptn), get_ptn_height(app, ptn), 1, 2);
								}
							}
							// Column 1: id 8 is skipped while uno_event_chk returns 1 or less, and
							// a button whose mode-2 command is 6 appears only while btl_esc_flg is
							// set or scr_flg[142] is 2.
							for (i = 0; i < 5; i++) {
								rt = i * 5;
								if (commandTables[1][rt] == 8 && uno_event_chk(app) <= 1) {
									continue;
								}
								if (app.btl_esc_flg || get_btl_idx_to_com(app, i, 2) != 6 || app.scr_flg[142] == 2) {
									ac = 100;
									// Here flag 0x40000000 blocks ids other than 5 and 7, and id 8
									// is also blocked by the scr_hensu[3459] / scr_hensu[3460]
									// test.
									if (commandTables[1][rt] != 7 && commandTables[1][rt] != 5 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0) {
										ac = KEY_DIR_ANA_ALL;
									}
									if (commandTables[1][rt] == 8) {
										if (app.scr_hensu[3459] == app.scr_hensu[269 + app.btl_act_que_tbl[0]] || app.scr_hensu[3460] == 9999) {
											ac = KEY_DIR_ANA_ALL;
										}
									}
									__setColor(app, 0xffffff);
									if (grey != 0) {
										ac = KEY_DIR_ANA_ALL;
										__setColor(app, 0x949494);
									}
									yofs = 0;
									bp = 100;
									bp2 = 0;
									at = 0;
									x = commandTables[1][rt + 1] - ax_base + ox;
									y = commandTables[1][rt + 2];
									if (((app.joyTrg & (1L << b_key_tbl[1][i])) == 0)
										&&	(app.joy & (1L << b_key_tbl[1][i])) != 0) {
										x += 3;
										y += 3;
									}
									if (app.selBtlBk == i && app.btl_com_pha == 1) {
										ofx = 0;
										ofy = KEY_DIR_2;
										__setColor(app, 0xffffff);
										bt = 100;
										if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0) {
											bt = icade_col_par_get();
											ofx = 0;
											ofy |= 0x4000;
											__setColor(app, 0xffff00);
										}
										if (ac == KEY_DIR_ANA_ALL) {
											__setColor(app, 0x949494);
											if (grey != 0) {
												ofx = 0;
												ofy = KEY_DIR_2;
											} else if (app.sys_save[KEY_DIR_17] != 0) {
												ac = ac * bt / 100;
											}
										} else {
											if (app.sys_save[KEY_DIR_17] != 0) {
												ac = ac * bt / 100;
											}
										}
										n = get_btl_idx_to_com(app, i, 0);
										if (bp != 100) {
											at = get_ptn_width(app, anmpatTables[1][n - 5]);
											bt = get_ptn_height(app, anmpatTables[1][n - 5]);
											bp2 = (at - at * bp / 100) / 2;
											yofs = (bt - bt * bp / 100) / 2;
										}
										ptn = anmpatTables[1][n - 5];
										// Pattern 617 is shifted by sys_save[152], picking among
										// the patterns that follow it.
										if (ptn == 617) {
											ptn = 617 + app.sys_save[152];
										}
										yofs += y;
										SprReqSub(shared_data.all_img[app.all_idx[ptn]], x + ox + bp2 + commandTables[1][rt + 3], yofs, app.all_ptn[ptn * 4], app.all_ptn[ptn * 4 + 1], app.all_ptn[ptn * 4 + 2], app.all_ptn[ptn * 4 + 3], 0, 0, bp, bp, 0, -1, 0, 100, ac);
									} else {
										n = get_btl_idx_to_com(app, i + 5, 1);
										if (ac == KEY_DIR_ANA_ALL) {
											__setColor(app, 0x949494);
										}
										if (bp != 100) {
											at = get_ptn_width(app, anmpatTables[1][n - 5]);
											bt = get_ptn_height(app, anmpatTables[1][n - 5]);
											bp2 = (at - at * bp / 100) / 2;
											yofs = (bt - bt * bp / 100) / 2;
										}
										ptn = anmpatTables[1][n - 5];
										if (ptn == 617) {
											ptn = 617 + app.sys_save[152];
										}
										yofs += y;
										SprReqSub(shared_data.all_img[app.all_idx[ptn]], x + ox + bp2 + commandTables[1][rt + 3], yofs, app.all_ptn[ptn * 4], app.all_ptn[ptn * 4 + 1], app.all_ptn[ptn * 4 + 2], app.all_ptn[ptn * 4 + 3], 0, 0, bp, bp, 0, -1, 0, 100, ac);
									}
									if (grey == 0) {
										sys_key_req(b_key_tbl[1][i], x, y, get_ptn_width(app, ptn), get_ptn_height(app, ptn), 1, 2);
									}
								}
							}
						}
						// btl_menu_move_time climbs by one per call to 3 while
						// btl_menu_move_set_flg is set and falls back to 0 otherwise; a nonzero
						// berserker_chk sets it straight to 0.
						if (!app.btl_menu_move_set_flg) {
							if (app.btl_menu_move_time != 0) {
								app.btl_menu_move_time--;
							}
						} else {
							if (app.btl_menu_move_time < 3) {
								app.btl_menu_move_time++;
							}
						}
					} else if (berserker_chk(app, app.btl_act_que_tbl[0]) != 0) {
						app.btl_menu_move_time = 0;
					}
					set_font_type2(KEY_DIR_10);
				} else if (app.btl_pha == KEY_DIR_ANA_ALL2) {
					// The prompt appears only while selGrp is 0; selUse + 1 & 1 parses as (selUse
					// + 1) & 1, so selUse 0 highlights row 1 and selUse 1 row 0.
					if (app.selGrp == 0) {
						string[] str = new string[2];
						str[0] = get_chr_name(app, 1) + RENTALIN.TEXT.no2224;
						str[1] = RENTALIN.TEXT.no2225;
						set_font_type2(KEY_DIR_10);
						sel_window_draw(app, 146, 140, str, ask_str2 , 2, app.selUse + 1 & 1, KEY_DIR_5, 1, 0);
					}
				} else if (app.btl_pha == KEY_DIR_MOVE) {
					string[] str = new string[2];
					str[0] = RENTALIN.TEXT.no2226;
					str[1] = RENTALIN.TEXT.no2227;
					set_font_type2(KEY_DIR_10);
					// genFlg picks the highlighted row the same way, flipped by (genFlg + 1) & 1.
					sel_window_draw(app, 146, 140, str, esc_ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_5, 1, 0);
				} else if (app.btl_pha == 6) {
					// Party picker: the panel sits at x 798, or at 0 while sys_save[149] is set,
					// with one 116 x 86 card per member, 100 apart from y 100.
					base_x = 485 + 313;
					if (app.sys_save[149] != 0) {
						base_x = 0;
					}
					fillRectRGB(8 + base_x, 96, 140, 394, -1307504342, 0, 1);
					window_draw(app, base_x, 88, 156, 410, 4, 11, 100);
					bp = app.skillIdxSta;
					setFont(0, KEY_DIR_6);
					for (i = 0; i < app.btl_ply_max; i++) {
						ac = 100;
						// A member is blocked (no tap area) by the rule for the chosen action:
						// items whose field 2 is KEY_DIR_31 or 79 block on flag 0x00080000; items
						// with KEY_DIR_19 or KEY_DIR_20, or skills whose field 8 is KEY_DIR_11,
						// block living or flagged members; otherwise 0 HP blocks unless field 8 is
						// 95, and field 11 of -106 blocks the actor.
						if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79)) {
							if ((app.btl_chr_flg[i] & 0x00080000) != 0) {
								ac = KEY_DIR_ANA_ALL;
							}
						} else if ((app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_20)) || (app.btl_com_dat != 3 && skill_data_tbl[bp][8] == KEY_DIR_11)) {
							if (app.btl_chr_hp[i] > 0 || (app.btl_chr_flg[i] & 0x00080000) != 0) {
								ac = KEY_DIR_ANA_ALL;
							}
						} else if (app.btl_chr_hp[i] <= 0 && skill_data_tbl[bp][8] != 95) {
							ac = KEY_DIR_ANA_ALL;
						} else if (skill_data_tbl[bp][11] == -106 && i == app.btl_act_que_tbl[0]) {
							ac = KEY_DIR_ANA_ALL;
						}
						x = base_x + KEY_DIR_6;
						y = 100 + i * 100;
						// Only usable members that target_set_chk reports get window style 0x4010.
						if (ac == 100 && target_set_chk(app, i) != 0) {
							window_draw(app, x, y, 116, 86, 0x4010, 0, 100);
						} else {
							window_draw(app, x, y, 116, 86, KEY_DIR_2, 0, ac);
						}
						// The face column is the member's script value, moved up by one for value
						// 4 while scr_hensu[121] is 1; the face is centred in the card.
						rt = app.scr_hensu[269 + i];
						if (app.scr_hensu[121] == 1 && rt == 4) {
							rt++;
						}
						at = (116 - get_ptn_width(app, menu_face_tbl[4, rt])) / 2;
						bt = (86 - get_ptn_height(app, menu_face_tbl[4, rt])) / 2;
						draw_ptn_sub2(app, menu_face_tbl[4, rt], x + at + 4, y + bt + 1 + 3, 100, 100, 0, 100, ac, 0, 0, 0, 0, 0, 0);
						if (ac == 100) {
							// Member i registers key 14 + i, the keys of the column-0 buttons,
							// which this phase does not register.
							sys_key_req(14 + i, x, y, 116, 86, 1, 2);
						}
					}
					setFont(0, KEY_DIR_6);
				} else if (app.btl_pha == 7) {
					bp = app.skillIdxSta;
					base_x = 485 + 241;
					if (app.sys_save[149] != 0) {
						base_x = 0;
					}
					fillRectRGB(4 + base_x, 294, 226, 200, -1307504342, 0, 1);
					window_draw(app, base_x, 290, 234, 208, 4, 11, 100);
					setFont(0, KEY_DIR_6);
					// Enemy picker: the four b_chk_area slots sit in a two-column grid with slots
					// 0 and 1 on the right; slot 2 lands at x base_x + KEY_DIR_15, y 306.
					for (i = 0; i < 4; i++) {
						n = area_emy_idx_get(app, b_chk_area[i]);
						// Empty or defeated slots still get a window but no tap area.
						if (n != -1 && app.btl_chr_hp[n] > 0) {
							ac = 100;
							bp = 100;
							x = base_x + KEY_DIR_15 + 100 - i / 2 * 100;
							y = 306 + i % 2 * 100;
							yofs = 74;
							if (ac == 100 && target_set_chk(app, n) != 0) {
								window_draw(app, x, y, 72, 74, 0x4010, 0, 100);
							} else {
								window_draw(app, x, y, 72, 74, KEY_DIR_2, 0, 100);
							}
							if (ac == 100) {
								// The key is KEY_DIR_5 plus the area's offset from 5, the same
								// offset that picks the emy_tag_ptn_tbl entry.
								sys_key_req(KEY_DIR_5 + (b_chk_area[i] - 5), x, y, 72, yofs, 1, 2);
							}
						} else {
							x = base_x + KEY_DIR_15 + 100 - i / 2 * 100;
							y = 306 + i % 2 * 100;
							ac = KEY_DIR_ANA_ALL;
							window_draw(app, x, y, 72, 74, KEY_DIR_2, SYS_KEY_BUTTON_ON, 100);
						}
						draw_ptn_sub2(app, emy_tag_ptn_tbl[b_chk_area[i] - 5], x + KEY_DIR_4, y + KEY_DIR_3, 100, 100, 0, 100, ac, 0, 0, 0, 0, 0, 0);
					}
					setFont(0, KEY_DIR_6);
				}
				// pre_action_chk_tbl is cleared while an enemy is acting or the phase is not 2, 6,
				// 7 or KEY_DIR_MOVE, so its marks outlast only those choosing phases.
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max || (app.btl_pha != 2 && app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_MOVE)) {
					for (i = 0; i < app.pre_action_chk_tbl.Length; i++) {
						app.pre_action_chk_tbl[i] = 0;
					}
				}
			}
		}
		// The auto-battle button is drawn while btl_auto_flg_keep is set, with icade_col_par_get
		// as its last SprReqSub value, and registers key KEY_DIR_4.
		if (app.btl_auto_flg || (app.btl_moji_flg & 131072) != 0) {
			if (app.btl_auto_flg_keep) {
				set_font_type2(KEY_DIR_16);
				SprReqSub(shared_data.all_img[app.all_idx[654]], KEY_DIR_2 - screen_ofx + ox, 346, app.all_ptn[654 * 4], app.all_ptn[654 * 4 + 1], app.all_ptn[654 * 4 + 2], app.all_ptn[654 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
				sys_key_req(KEY_DIR_4, KEY_DIR_2 - screen_ofx + ox, 346, get_ptn_width(app, 654), get_ptn_height(app, 654), 1, 2);
				set_font_type2(KEY_DIR_10);
			}
		}
	}

	/// <summary>
	/// Outside results, it draws and steps the message log on every call; while moji_time runs it
	/// names the targets and counts down, and reaching 0 clears btl_moji_flg as well.
	/// </summary>
	void btl_moji_disp(GameLib app)
	{
		if (!app.result_start_flg) {
			set_font_type2(KEY_DIR_6);
			btl_msg_log_draw(app);
			btl_msg_log_ctrl(app);

			if (app.moji_time != 0) {
				setFont(0, KEY_DIR_6);
				// Names show while the SYS_KEY_BUTTON_OFF bit is set and 0x01000000 is clear. The
				// type comes from item_effect_no_tbl for items and from skill field 3 otherwise,
				// and an actor with flag 0x00200000 passes 0 in phases 6 and 7.
				if (((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0) && ((app.btl_moji_flg & 0x01000000) == 0)) {
					if (app.btl_com_dat == 3) {
						skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
					} else {
						if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00200000) != 0) {
							if (app.btl_pha == 7 || app.btl_pha == 6) {
								skill_target_name_draw(app, 0);
							} else {
								skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
							}
						} else {
							skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
						}
					}
				}
				// The cast truncates toward zero, so a ply_speed of 2.5 subtracts 2 per call.
				app.moji_time -= (short)(1.0f * ply_speed);
				if (app.moji_time <= 0) {
					app.moji_time = 0;
					app.btl_moji_flg = 0;
				}
				// In auto battle, outside conversation and unless auto_moji_non_kasoku_flg is set,
				// the timer is capped at 4 so messages pass quickly.
				if (app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 4) {
					app.moji_time = 4;
				}
			}
		}
	}

	/// <summary>
	/// Name of battler idx: a party member's name, an enemy's display name.
	/// </summary>
	string btl_chr_name_get(GameLib app, int idx)
	{
		// A party slot's name comes through the script value at 269 + idx, the same per-slot value
		// semi_auto_msg_get reads.
		if (idx < app.btl_ply_max) {
			return get_chr_name(app, app.scr_hensu[269 + idx]);
		}
		return emy_name_get(app, idx);
	}

	/// <summary>
	/// Names of the targets of the action being chosen, centred near the top, one line each (24
	/// apart). With target type 2 (the actor itself) only the actor is named.
	/// </summary>
	void skill_target_name_draw(GameLib app, int type)
	{
		int y = 84;
		setColor(0xffffff);
		if (type == 2) {
			_drawStringCenter(btl_chr_name_get(app, app.btl_act_que_tbl[0]), 480, y);
			return;
		}
		// Out-of-range entries are skipped without taking a line, so names stay packed: targets
		// {5, -1, 6} draw at y 84 and 84 + KEY_DIR_10.
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			int idx = app.btl_tag_set_tbl[i];
			if (idx < 0 || idx >= app.btl_chr_max) {
				continue;
			}
			_drawStringCenter(btl_chr_name_get(app, idx), 480, y);
			y += KEY_DIR_10;
		}
	}

	/// <summary>
	/// Party status panel from (x, y): one row per member, KEY_DIR_19 high (the row pitch of the
	/// actor marker in btl_cock_draw): name, HP gauge (red while just damaged) and SP gauge; with
	/// mode 1 also the HP and SP numbers. A fallen member's name is grey.
	/// </summary>
	void ply_stat_one_draw_sub(GameLib app, int x, int y, int mode)
	{
		for (int i = 0; i < app.btl_ply_max; i++) {
			int ry = y + i * KEY_DIR_19;
			int col = 0;
			// Column 0 of btl_chr_dam_gauge_cnt counts down here, so the HP gauge uses colour 2
			// for as many panel draws as the count held.
			if (app.btl_chr_dam_gauge_cnt[i, 0] > 0) {
				col = 2;
				app.btl_chr_dam_gauge_cnt[i, 0]--;
			}
			setColor(app.btl_chr_hp[i] > 0 ? 0xffffff : 0x949494);
			drawString(btl_chr_name_get(app, i), x + 8, ry + 4);
			stat_gage_draw3(app, app.btl_chr_hp_write[i], app.btl_chr_hp_max[i], x + 150, ry + 8, col, 120, 8);
			stat_gage_draw3(app, get_btl_chr_sp_write(app, i), app.btl_chr_sp_max[i], x + 290, ry + 8, 1, 120, 8);
			if (mode == 1) {
				draw_kazu_str_sub(app, app.btl_chr_hp_write[i], 1, x + 150 + 120, ry + 18, 0, 8, KEY_DIR_SC_UP);
				draw_kazu_str_sub(app, get_btl_chr_sp_write(app, i), 1, x + 290 + 120, ry + 18, 0, 8, KEY_DIR_SC_UP);
			}
		}
	}

	/// <summary>
	/// Turn order along the top right: one mark per queued battler (btl_act_que_tbl, -1 = empty),
	/// the next to act first and largest; party blue, enemies red.
	/// </summary>
	void que_tbl_move_draw(GameLib app)
	{
		// Marks run right to left from x 920 + screen_ofx, each taking its size plus 6: the first
		// three use 38, 30 and 30 pixels. Skipped entries leave no gap.
		int x = 960 - 40 + screen_ofx;
		for (int i = 0; i < app.btl_act_que_tbl.Length; i++) {
			int idx = app.btl_act_que_tbl[i];
			if (idx < 0 || idx >= app.btl_chr_max || app.btl_chr_hp[idx] <= 0) {
				continue;
			}
			int size = (i == 0) ? 32 : 24;
			int rgb = (idx < app.btl_ply_max) ? 0x3080f0 : 0xf03030;
			fillRect_halfRGB(x - size, 8, size, size, rgb, 200, 0);
			x -= size + 6;
		}
	}
}
