public partial class gameSystem {
	/// <summary>
	/// Read by character number (the value stored at scr_hensu[269 + slot]) in btl_brain_set, and
	/// by chr in btl_brain_chg. Each entry picks one of three rows inside a strategy's block of
	/// job_brain_tbl_sub.
	/// </summary>
	private int[] chr_brain_idx_tbl = new int[9];		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs)
	// Rows strategy * 3 + chr_brain_idx_tbl (0..2), seven (rate, action) pairs; plain form: row 0 (strategy 0) attacks (action 0) at rate 100.
	private sbyte[,] job_brain_tbl_sub = job_brain_tbl_sub_make();
	/// <summary>
	/// Gives each strategy 0..SAKUSEN_MAX-1 a block of three 14-column rows, which btl_brain_set
	/// and btl_brain_chg copy whole into app.job_brain_tbl. Only cell [0, 0] is set, so every other
	/// row copies as all zeros.
	/// </summary>
	static sbyte[,] job_brain_tbl_sub_make()
	{
		sbyte[,] tbl = new sbyte[SAKUSEN_MAX * 3, 14];
		tbl[0, 0] = 100;
		return tbl;
	}
	private int[] ijyou_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] heel_item_tbl = new int[0];		// content not in the project; sized to the indexes read: in parallel with ijyou_tbl
	private int[][] heel_skill_tbl = new int[0][];		// content not in the project; sized to the indexes read: in parallel with ijyou_tbl
	private int[] zen_heel_skill_tbl = new int[1];		// content not in the project; sized to the indexes read: entry 0 read
	private int[] hp_heel_item_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] sp_heel_item_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] hp_heel_item_tbl_num = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] zen_hp_heel_item_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] sup_skill_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[] sup_chk_para_tbl = new int[0];		// content not in the project; sized to the indexes read: in parallel with sup_skill_tbl
	private int[] sort_mode_tbl = new int[0];		// content not in the project; sized to the indexes read: in parallel with sup_skill_tbl
	private int[] chk_flg_tbl = new int[0];		// content not in the project; sized to the indexes read: in parallel with sup_skill_tbl
	private int[] sta_dowm_flg_tbl = new int[4];		// content not in the project; sized to the indexes read: effects 4..7 (- 4)
	private int[] sta_dowm_tim_flg_tbl = new int[4];		// content not in the project; sized to the indexes read: effects 4..7 (- 4)
	private int[] sta_ijyou_flg_tbl = new int[KEY_DIR_4 - 7];		// content not in the project; sized to the indexes read: effects 8..KEY_DIR_4 (- 8)
	private int[] sta_ijyou_tim_flg_tbl = new int[KEY_DIR_4 - 7];		// content not in the project; sized to the indexes read: effects 8..KEY_DIR_4 (- 8)
	private short[] jidou_non_use_skill_kouka_list = new short[0];		// content not in the project; sized to the indexes read: looped by Length
	private int[][] item_effect_no_tbl = System.Array.ConvertAll(new int[ITEM_NUM_MAX][], _ => new int[4]);		// content not in the project; sized to the indexes read: item numbers 0..ITEM_NUM_MAX-1, columns 0..3
	private int[][] item_heal_hmp_add_tbl = new int[2][] { new int[0], new int[0] };		// content not in the project; sized to the indexes read: rows 0..1, columns read only for sp_heel_item_tbl entries (none)

	/// <summary>
	/// Power of skill skl_no as seen against character chr_idx. It starts from column 7 times the
	/// hit count, then column 8 may add to, scale or replace that value, and column 9 value 125 may
	/// override the result. Outside battle, HP, SP and the column-171 stat come from scr_hensu
	/// blocks offset by the character number `info`. In battle they come from the btl_chr arrays by
	/// slot. mode goes to skl_atk_num_get and also switches on the mode-2-only bonuses of codes 115
	/// and 146.
	/// </summary>
	private int skl_pw_data_get(GameLib app, int skl_no, int chr_idx, int mode){
		int p_num = 1;
		int return_val;
		int info = app.scr_hensu[269 + chr_idx];
		int target_hp_w, target_hp_max, target_sp_w, target_sp_max, target_no1;
		if (!app.battle_flg) {
			target_hp_w = sint_get2 (app, app.scr_hensu, 394 + info, 1115 + info);
			target_hp_max = sint_get2 (app, app.scr_hensu, 402 + info, 1123 + info) + sint_get2 (app, app.scr_hensu, 546 + info, 1131 + info) + sint_get2 (app, app.scr_hensu, 722 + info, 1139 + info) + get_uno_para (app, info, 8, 0);
			target_sp_w = app.scr_hensu [410 + info];
			target_sp_max = app.scr_hensu [418 + info] + get_uno_para (app, info, 9, 0);
			target_no1 = app.scr_hensu [800 + info];
		} else {
			target_hp_w = app.btl_chr_hp_write [chr_idx];
			target_hp_max = app.btl_chr_hp_max [chr_idx];
			target_sp_w = get_btl_chr_sp_write (app, chr_idx);
			target_sp_max = app.btl_chr_sp_max [chr_idx];
			target_no1 = app.btl_chr_bp_write [chr_idx];
		}
		// p_num stays 1 unless column 2 or column 3 holds one of these values. skl_atk_num_get
		// returns 0 for a target with no HP, which makes the base 0.
		if (skill_data_tbl [skl_no] [2] == 2 || skill_data_tbl[skl_no][3] == KEY_DIR_SC_DN || skill_data_tbl[skl_no][3] == 11 || skill_data_tbl[skl_no][3] == 8 || skill_data_tbl[skl_no][3] == 6 || skill_data_tbl[skl_no][2] == 1) {
			p_num = skl_atk_num_get (app, skl_no, target_hp_w, target_sp_w, mode, chr_idx);
		}
		return_val = 0;
		// For example, column 7 = 40 with 3 hits gives 120 before the column 8 adjustments.
		return_val = skill_data_tbl[skl_no][7] * p_num;
		if (skill_data_tbl [skl_no] [8] == 115) {
			if (mode == 2) {
				return_val += skill_data_tbl[skl_no][KEY_DIR_SC_DN];
			}
		} else if (skill_data_tbl [skl_no] [8] == 146) {
			if (mode == 2) {
				return_val = return_val * skill_data_tbl[skl_no][KEY_DIR_SC_DN] / 100;
			}
		} else if (skill_data_tbl [skl_no] [8] == KEY_DIR_29) {
			// Code KEY_DIR_29 adds a share of the base that grows with missing HP. For example,
			// base 100, max 200, HP 50: lc = 100 * 150 / 200 = 75, so the result is 175. The
			// product is computed in long so base times missing HP cannot overflow int.
			long lc = return_val;
			lc = lc * (target_hp_max - target_hp_w) / target_hp_max;
			// Once the missing share reaches 99% of the base (integer division), the bonus is set
			// to the whole base, so the result is exactly double.
			if (lc >= return_val * 99 / 100) {
				lc = return_val;
			}
			return_val = ((int)lc) + return_val;
		} else if (skill_data_tbl [skl_no] [8] == 135) {
			// Scales the base by current SP over max SP. For example, base 100 with SP 30 of 60
			// gives 50; full SP leaves the base unchanged.
			long lc = return_val;
			lc = lc * target_sp_w / target_sp_max;
			return_val = (int)lc;
		} else if (skill_data_tbl [skl_no] [8] == 172) {
			return_val = skill_data_tbl[skl_no][KEY_DIR_SC_DN];
		} else if (skill_data_tbl [skl_no] [8] == 236) {
			// Unlike KEY_DIR_29, the base is not added back, so a target at full HP gets 0. Base
			// 100 with half HP missing gives 50.
			long lc = return_val;
			lc = lc * (target_hp_max - target_hp_w) / target_hp_max;
			return_val = ((int)lc);
		} else if (skill_data_tbl [skl_no] [8] == 171) {
			// Replaces the power with three times the third stat: btl_chr_bp_write in battle,
			// scr_hensu[800 + info] outside battle.
			return_val = 3 * target_no1;
		} else if (skill_data_tbl [skl_no] [8] == 250) {
			// Doubles the power on even current HP. This includes 0.
			if ((target_hp_w % 2) == 0) {
				return_val *= 2;
			}
		} else if (skill_data_tbl [skl_no] [8] == 124) {
			// Only party slots (below btl_ply_max) get this bonus. It adds scr_hensu[738 +
			// character number] + 1. When column KEY_DIR_SC_DN is nonzero, the result is capped at
			// 100 times that column; for example, a column value of 5 caps it at 500.
			if (chr_idx < app.btl_ply_max) {
				return_val += (app.scr_hensu [738 + app.scr_hensu [269 + chr_idx]] + 1);
				if (skill_data_tbl[skl_no][KEY_DIR_SC_DN] != 0 && return_val > skill_data_tbl[skl_no][KEY_DIR_SC_DN] * 100) {
					return_val = skill_data_tbl[skl_no][KEY_DIR_SC_DN] * 100;
				}
			}
		} else if (skill_data_tbl [skl_no] [8] == 134) {
			if (chr_idx < app.btl_ply_max) {
				// Adds the stored btl_keep_sp for party slots. A positive column 11 caps the
				// amount added; for example, 80 stored with column 11 = 50 adds 50.
				int stock_sp = app.btl_keep_sp;
				if (skill_data_tbl [skl_no] [11] > 0 && stock_sp > skill_data_tbl [skl_no] [11]) {
					stock_sp = skill_data_tbl [skl_no] [11];
				}
				return_val += stock_sp;
			}
		}

		// Runs after the column 8 handling, so it can override any value computed above, but only
		// when both HP and SP are full.
		if (skill_data_tbl [skl_no] [9] == 125) {
			if (target_hp_w == target_hp_max && target_sp_w == target_sp_max) {
				return_val = skill_data_tbl[skl_no][KEY_DIR_SC_DN];
			}
		}
			
		return return_val;
	}

	/// <summary>
	/// Orders bh_item_list (positions in have_item_list) by descending skl_pw_data_get power in
	/// mode 0 for chr_idx. Position i is swapped with any later entry that is stronger than the one
	/// currently held there. i_now then takes the new value, so later j are compared against the
	/// new holder. Equal powers are never swapped. Power is recomputed for every pair, so the cost
	/// grows with the square of bh_item_list_max.
	/// </summary>
	private void bh_item_list_sort(GameLib app, int chr_idx){
		for (int i = 0; i < app.bh_item_list_max - 1; i++) {
			int i_now = skl_pw_data_get (app, app.have_item_list [app.bh_item_list [i]], chr_idx, 0);
			for (int j = (i + 1); j < app.bh_item_list_max; j++) {
				int j_now = skl_pw_data_get (app, app.have_item_list [app.bh_item_list [j]], chr_idx, 0);
				if (i_now < j_now) {
					int i_work = app.bh_item_list [i];
					app.bh_item_list [i] = app.bh_item_list [j];
					app.bh_item_list [j] = (short)i_work;
					i_now = j_now;
				}
			}
		}
	}

	/// <summary>
	/// mode 0 lists only column-2 type 11 entries, unsorted. mode 1 lists types 0..8 and sorts them
	/// by power for chr_idx. Any other mode leaves bh_item_list and its count as they were.
	/// </summary>
	private void have_skill_list_data_get_sub(GameLib app, int koudou, int mode, int chr_idx){
		if (mode == 0) {
			have_skill_list_data_get (app, 11, 11);
		} else if (mode == 1) {
			have_skill_list_data_get (app, 0, 8);
			bh_item_list_sort (app, chr_idx);
		}
	}

	/// <summary>
	/// Rebuilds bh_item_list from scratch. It stores positions in have_item_list, not skill
	/// numbers, and scans backwards, so the list comes out in reverse held order. Callers index
	/// have_item_list[bh_item_list[k]] to reach the skill.
	/// </summary>
	private void have_skill_list_data_get(GameLib app, int type_min, int type_max){
		app.bh_item_list_max = 0;
		for (int i = app.have_item_list_max - 1; i >= 0; i--) {
			if (skill_data_tbl[app.have_item_list[i]][2] >= type_min && skill_data_tbl[app.have_item_list[i]][2] <= type_max) {
				if (skill_data_tbl [app.have_item_list [i]] [2] != 11) {
					app.bh_item_list [app.bh_item_list_max++] = (short)i;
				} else {
					// Type 11 entries are kept only when the skill number also appears in
					// sup_skill_tbl. With an empty table, no type 11 entry is ever listed.
					int max = sup_skill_tbl.Length;
					for (int j = 0; j < max; j++) {
						if (sup_skill_tbl [j] == app.have_item_list [i]) {
							app.bh_item_list [app.bh_item_list_max++] = (short)i;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Base SP cost from column 0. Callers pass it to ace_shouhi_sp_get to get the cost actually
	/// charged.
	/// </summary>
	private int btl_skl_sp_get(GameLib app, int skl_no){
		return skill_data_tbl [skl_no] [0];
	}

	/// <summary>
	/// Returns 1 when automatic play may take action koudou and 0 when it may not. -1 is always
	/// refused, and codes other than 1..3 always pass. For 1..3, every check runs and none returns
	/// early. Because skill_kouka_tag_chk can rewrite app.Attack_Target, that write happens even
	/// when an earlier check already refused.
	/// </summary>
	private int koudou_ply_chk(GameLib app, int koudou, int tag, int chr_idx){
		int ret_val = 1;
		if (koudou == -1) {
			return 0;
		}
		if (koudou == 1 || koudou == 2 || koudou == 3) {
			if (koudou == 1 || koudou == 2) {
				// Tests k_skl_idx for the battler at the front of btl_act_que_tbl, converted to
				// its character number through scr_hensu[269 + slot]. Codes 1 and 2 read SP
				// through the bounds-checked getter; code 3 reads the array directly.
				if (skill_use_chk (app, app.scr_hensu [269 + app.btl_act_que_tbl [0]], app.k_skl_idx, get_btl_chr_sp_write (app, app.btl_act_que_tbl [0]), 1) != 0) {
					ret_val = 0;
				}
			} else {
				if (skill_use_chk (app, app.scr_hensu [269 + app.btl_act_que_tbl [0]], app.k_skl_idx, app.btl_chr_sp_write [app.btl_act_que_tbl [0]], 1) != 0) {
					ret_val = 0;
				}
			}
			if (skill_kouka_tag_chk (app, app.skillIdxSta, tag, chr_idx) != 0) {
				ret_val = 0;
			}
			// Skills whose column 3 is 14 or KEY_DIR_1 are never chosen automatically.
			if (skill_data_tbl [app.skillIdxSta] [3] == 14 || skill_data_tbl [app.skillIdxSta] [3] == KEY_DIR_1) {
				ret_val = 0;
			}
			{
				// Refuses the skill when either of its effect codes (column 8 or 9) appears in
				// jidou_non_use_skill_kouka_list. An empty list refuses nothing.
				int max = jidou_non_use_skill_kouka_list.Length;
				for (int i = 0; i < max; i++) {
					if (skill_data_tbl [app.skillIdxSta] [8] == jidou_non_use_skill_kouka_list [i] || skill_data_tbl [app.skillIdxSta] [9] == jidou_non_use_skill_kouka_list [i]) {
						ret_val = 0;
						break;
					}
				}
			}
		}
		return ret_val;
	}

	/// <summary>
	/// Counts party slots that share idx's btl_chr_pos and are at or below percent% of max HP. idx
	/// itself is counted if it qualifies. For example, max 300 at 30% gives a threshold of 90: HP
	/// 90 counts and HP 91 does not. Fallen slots (HP 0) count only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get(GameLib app, int percent, int idx){
		int chr_num = 0;
		for (int i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_pos [idx] == app.btl_chr_pos [i]) {
				int cal = (app.btl_chr_hp_max [i] * percent) / 100;
				if (cal >= app.btl_chr_hp_write [i]) {
					if (app.btl_chr_hp_write [i] != 0 || percent == 0) {
						chr_num++;
					}
				}
			}
		}
		return chr_num;
	}

	/// <summary>
	/// dat selects the form. 0 counts qualifying party slots. -1 returns the qualifying slot with
	/// the lowest HP percentage. Any other value is a 1-based slot number (callers pass slot + 1)
	/// whose slot is returned if it qualifies. The -1 and single-slot forms return -1 when none
	/// qualifies. Slots with flg3 bit 16 (65536) are always skipped, and HP 0 is skipped unless
	/// percent is 0.
	/// </summary>
	private int hp_down_chr_get(GameLib app, int percent, int dat){
		int p_num;
		int down_num = 100;
		int down_bef = 0;
		int i;
		int return_val = -1;
		if (dat == 0) {
			return_val = 0;
			for (i = 0; i < app.btl_ply_max; i++) {
				p_num = (app.btl_chr_hp_max [i] * percent) / 100;
				if (p_num >= app.btl_chr_hp_write [i]) {
					if (app.btl_chr_hp_write [i] != 0 || percent == 0) {
						if ((app.btl_chr_flg3 [i] & 65536) == 0) {
							return_val++;
						}
					}
				}
			}
		} else if (dat == -1) {
			for (i = 0; i < app.btl_ply_max; i++) {
				p_num = (app.btl_chr_hp_max [i] * percent) / 100;
				// Whole-number percentage of HP left. The strict < with down_num starting at 100
				// means ties go to the lower slot, and a slot still at 100% is never picked.
				down_bef = (app.btl_chr_hp_write [i] * 100) / app.btl_chr_hp_max [i];
				if (p_num >= app.btl_chr_hp_write [i] && down_bef < down_num) {
					if (app.btl_chr_hp_write [i] != 0 || percent == 0) {
						if ((app.btl_chr_flg3 [i] & 65536) == 0) {
							return_val = i;
							down_num = down_bef;
						}
					}
				}
			}
		} else {
			p_num = (app.btl_chr_hp_max [dat - 1] * percent) / 100;
			if (p_num >= app.btl_chr_hp_write [dat - 1]) {
				if (app.btl_chr_hp_write [dat - 1] != 0 || percent == 0) {
					if ((app.btl_chr_flg3[dat - 1] & 65536) == 0) {
						return_val = dat - 1;
					}
				}
			}
		}
		return return_val;
	}

	/// <summary>
	/// Same three forms as hp_down_chr_get, but on SP. There is no HP-0 or flg3 exclusion, so
	/// fallen slots can be counted or returned.
	/// </summary>
	private int sp_down_chr_get(GameLib app, int percent, int dat){
		int p_num;
		int down_num = 100;
		int down_bef = 0;
		int i;
		int return_val = -1;
		if (dat == 0) {
			return_val = 0;
			for (i = 0; i < app.btl_ply_max; i++) {
				p_num = (app.btl_chr_sp_max [i] * percent) / 100;
				if (p_num >= get_btl_chr_sp_write (app, i)) {
					return_val++;
				}
			}
		} else if (dat == -1) {
			for (i = 0; i < app.btl_ply_max; i++) {
				p_num = (app.btl_chr_sp_max [i] * percent) / 100;
				// Integer percent, so the lowest ratio wins and ties keep the earlier slot; 100%
				// is never picked, as in the HP form.
				down_bef = (get_btl_chr_sp_write (app, i) * 100) / app.btl_chr_sp_max [i];
				if (p_num >= get_btl_chr_sp_write (app, i) && down_bef < down_num) {
					return_val = i;
					down_num = down_bef;
				}
			}
		} else {
			p_num = (app.btl_chr_sp_max [dat - 1] * percent) / 100;
			if (p_num >= get_btl_chr_sp_write (app, dat - 1)) {
				return_val = dat - 1;
			}
		}
		return return_val;
	}

	/// <summary>
	/// Walks ijyou_tbl in order. For each status it looks for a held cure: the item
	/// heel_item_tbl[j] in mode 0, otherwise the first held skill of heel_skill_tbl[j]. It then
	/// looks for the first party slot carrying that status bit. The first status with both a cure
	/// and a sufferer sets Attack_Target and itemIdx (a have_item_list position) and returns 1.
	/// Otherwise it returns -1 with Attack_Target left at -1.
	/// </summary>
	private int stat_abnormal_chr_get(GameLib app, int mode){
		int chk_tbl_max = ijyou_tbl.Length;
		int return_item = -1, chr_num = -1;
		int i;
		// Cleared first so that -1 afterwards means no target was found; the check below therefore
		// always passes.
		app.Attack_Target = -1;
		if (app.Attack_Target == -1) {
			for (int j = 0; j < chk_tbl_max; j++) {
				if (mode == 0) {
					chr_num = have_item_list_idx_get (app, heel_item_tbl [j]);
					if (chr_num != -1) {
						for (i = 0; i < app.btl_ply_max; i++) {
							if ((app.btl_chr_stat [i] & ijyou_tbl [j]) != 0) {
								app.Attack_Target = (short)i;
								break;
							}
						}
					}
				} else {
					for (i = 0; i < heel_skill_tbl [j].Length; i++) {
						chr_num = have_item_list_idx_get (app, heel_skill_tbl [j] [i]);
						if (chr_num != -1) {
							break;
						}
					}
					// Falls back to the skill zen_heel_skill_tbl[0] only when the row does not
					// start with -1.
					if (chr_num == -1 && heel_skill_tbl[j][0] != -1) {
						chr_num = have_item_list_idx_get (app, zen_heel_skill_tbl [0]);
					}
					if (chr_num != -1) {
						for (i = 0; i < app.btl_ply_max; i++) {
							if ((app.btl_chr_stat [i] & ijyou_tbl [j]) != 0) {
								app.Attack_Target = (short)i;
								break;
							}
						}
					}
				}
				if (app.Attack_Target != -1) {
					return_item = 1;
					app.itemIdx = chr_num;
					// If zen_heel_skill_tbl[0] is held and the chosen target also carries any
					// status listed after j, that skill replaces the cure in itemIdx.
					chr_num = have_item_list_idx_get (app, zen_heel_skill_tbl [0]);
					if (chr_num != -1) {
						for (i = j + 1; i < chk_tbl_max; i++) {
							if ((app.btl_chr_stat [app.Attack_Target] & ijyou_tbl [i]) != 0) {
								app.itemIdx = chr_num;
								break;
							}
						}
					}
					break;
				}
			}
		}
		return return_item;
	}

	/// <summary>
	/// Returns a tuning value selected by mode. The value mostly depends on the acting character's
	/// strategy, scr_hensu[1013 + character number]; strategies 0 and 6, or 3 and 6, get the
	/// alternate values. In mode 2, for example, a list of 7 gives 4, or 7 under strategy 0 or 6,
	/// and never more than bh_item_list_max.
	/// </summary>
	private int sakusen_num_chg_get(GameLib app, int dat, int mode, int chr_idx){
		int return_val = 0;
		if (mode == 0) {
			return_val = 100;
			// mode 0 uses dat as a bh_item_list position and starts at 100. Entries with column 4
			// = 10 keep 100. Otherwise, outside a combo on the battler's btl_chr_turn of 1 the
			// value is 0, and under strategies other than 0 and 6 it is KEY_DIR_ANA_ALL.
			if (skill_data_tbl [app.have_item_list [app.bh_item_list [dat]]] [4] != 10) {
				if (!app.bcombo_ply_flg && app.btl_chr_turn [chr_idx] == 1) {
					return_val = 0;
				} else if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] != 0 && app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] != 6) {
					return_val = KEY_DIR_ANA_ALL;
				}
			}
		} else if (mode == 1) {
			return_val = KEY_DIR_26;
			if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 3 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
				return_val = 60;
			}
		} else if (mode == 2) {
			return_val = 4;
			if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 0 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
				return_val = app.bh_item_list_max;
			}
			if (return_val > app.bh_item_list_max) {
				return_val = app.bh_item_list_max;
			}
		} else if (mode == 3) {
			return_val = KEY_DIR_26;
			if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 3 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
				return_val = 60;
			}
		} else if (mode == 4) {
			// mode 4 returns 1 unless dat is 2, 5 or 6 under a strategy other than 0 and 6. dat 6
			// gives 2 when the acting battler (front of btl_act_que_tbl, passed 1-based) is at or
			// below KEY_DIR_6% HP. dat 2 and 5 give 10 when any party slot is.
			return_val = 1;
			switch (dat) {
			case 2:
			case 5:
			case 6:
				if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] != 0 && app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] != 6) {
					if (dat == 6) {
						if (hp_down_chr_get (app, KEY_DIR_6, app.btl_act_que_tbl [0] + 1) != -1) {
							return_val = 2;
						}
					} else {
						if (hp_down_chr_get (app, KEY_DIR_6, 0) > 0) {
							return_val = 10;
						}
					}
				}
				break;
			}
		} else if (mode == 5) {
			return_val = KEY_DIR_6;
			if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 3 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
				return_val = KEY_DIR_26;
			}
		}
		return return_val;
	}

	/// <summary>
	/// Searches the heal table (mode 0 for HP, else SP) in its own order. It returns the
	/// have_item_list position of the first held item that restores at least the missing amount. If
	/// no held item is enough, it returns the last held item it met, or -1 when none is held.
	/// Negative table values are percentages of max; for example, -30 with max 200 restores 60, and
	/// any result below 1 becomes 1.
	/// </summary>
	private int best_heel_item_get(GameLib app, int chr_idx, int mode){
		int loop_max;
		int need_hp, return_val = -1;
		int save_return = -1;
		int temp, rec_hp;
		if (mode == 0) {
			loop_max = hp_heel_item_tbl.Length;
			need_hp = app.btl_chr_hp_max [chr_idx] - app.btl_chr_hp [chr_idx];
			for (int i = 0; i < loop_max; i++) {
				return_val = have_item_list_idx_get (app, hp_heel_item_tbl [i]);
				if (return_val != -1) {
					save_return = return_val;
					rec_hp = item_effect_no_tbl [hp_heel_item_tbl [i]] [3];
					if (rec_hp < 0) {
						temp = (app.btl_chr_hp_max [chr_idx] * (rec_hp * -1)) / 100;
						rec_hp = temp;
						if (rec_hp <= 0) {
							rec_hp = 1;
						}
					}
					// HP items from number KEY_DIR_2 up are accepted only when the same slot is
					// also at or below KEY_DIR_ANA_ALL% SP.
					if (need_hp <= rec_hp && (hp_heel_item_tbl [i] < KEY_DIR_2 || sp_down_chr_get (app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1)) {
						break;
					}
				}
			}
		} else {
			loop_max = sp_heel_item_tbl.Length;
			need_hp = app.btl_chr_sp_max [chr_idx] - get_btl_chr_sp_write (app, chr_idx);
			for (int i = 0; i < loop_max; i++) {
				return_val = have_item_list_idx_get (app, sp_heel_item_tbl [i]);
				if (return_val != -1) {
					save_return = return_val;
					// SP items below number 10 read column 3 of item_effect_no_tbl. Higher numbers
					// read row 1 of item_heal_hmp_add_tbl at item_dat_tbl column 2 minus
					// KEY_DIR_6, and also require the slot's HP to be at or below
					// KEY_DIR_ANA_ALL%.
					if (sp_heel_item_tbl[i] < 10) {
						rec_hp = item_effect_no_tbl [sp_heel_item_tbl [i]] [3];
						if (rec_hp < 0) {
							temp = (app.btl_chr_sp_max [chr_idx] * (rec_hp * -1)) / 100;
							rec_hp = temp;
							if (rec_hp <= 0) {
								rec_hp = 1;
							}
						}
						if (need_hp <= rec_hp) {
							break;
						}
					} else {
						rec_hp = item_heal_hmp_add_tbl [1] [item_dat_tbl [sp_heel_item_tbl [i]] [2] - KEY_DIR_6];
						if (rec_hp < 0) {
							temp = (app.btl_chr_sp_max [chr_idx] * (rec_hp * -1)) / 100;
							rec_hp = temp;
							if (rec_hp <= 0) {
								rec_hp = 1;
							}
						}
						if (need_hp <= rec_hp && hp_down_chr_get(app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1) {
							break;
						}
					}
				}
			}
		}
		if (return_val == -1 && save_return != -1) {
			return_val = save_return;
		}
		return return_val;
	}

	/// <summary>
	/// Same first-sufficient, else last-found search as best_heel_item_get, over heal skills.
	/// Missing HP is measured on target chr_idx, while SP cost and healing power
	/// (heel_hp_damage_get with the sum of the three mnd stats) come from caster chr_idx2. mode 1
	/// reads zen_hp_heel_item_tbl; any other mode reads hp_heel_item_tbl_num.
	/// </summary>
	private int best_heel_skill_get(GameLib app, int chr_idx, int mode, int chr_idx2){
		int loop_max;
		int need_hp, return_val = -1;
		int save_return = -1;
		int rec_hp;
		int item_data = 0;
		loop_max = hp_heel_item_tbl_num.Length;
		if (mode == 1) {
			loop_max = zen_hp_heel_item_tbl.Length;
		}
		need_hp = app.btl_chr_hp_max [chr_idx] - app.btl_chr_hp [chr_idx];
		for (int i = 0; i < loop_max; i++) {
			if (mode == 1) {
				return_val = have_item_list_idx_get (app, zen_hp_heel_item_tbl [i]);
				item_data = zen_hp_heel_item_tbl [i];
			} else {
				return_val = have_item_list_idx_get (app, hp_heel_item_tbl_num [i]);
				item_data = hp_heel_item_tbl_num [i];
			}
			// A held skill the caster cannot afford is treated as not held, except during a combo
			// (bcombo_ply_flg), when cost is ignored.
			if (return_val != -1 && get_btl_chr_sp_write (app, chr_idx2) < ace_shouhi_sp_get (app, chr_idx2, btl_skl_sp_get (app, app.have_item_list [return_val]), app.have_item_list [return_val], 0) && !app.bcombo_ply_flg) {
				return_val = -1;
			}
			if (return_val != -1) {
				save_return = return_val;
				rec_hp = heel_hp_damage_get (app, app.btl_chr_mnd [chr_idx2] + app.btl_chr_mnd2 [chr_idx2] + app.btl_chr_mnd3 [chr_idx2], item_data, chr_idx2);
				if (need_hp <= rec_hp) {
					break;
				}
			}
		}
		if (return_val == -1 && save_return != -1) {
			return_val = save_return;
		}
		return return_val;
	}

	/// <summary>
	/// For each held skill in sup_skill_tbl, in table order, it sorts the party by
	/// sort_mode_tbl[j]. It then returns the first living slot whose flag set lacks bit
	/// sup_chk_para_tbl[j]; chk_flg_tbl[j] picks btl_chr_flg (0), flg2 (1), stat (2) or flg3 (any
	/// other value). On a hit it stores the skill's position in itemIdx. It returns -1 when no held
	/// skill finds a slot.
	/// </summary>
	private int skill_all_up_kouka_tag_chk(GameLib app, int mode){
		int return_val = -1;
		int i;
		int max = sup_skill_tbl.Length;
		int chr_num;
		for (int j = 0; j < max; j++) {
			chr_num = have_item_list_idx_get (app, sup_skill_tbl [j]);
			if (chr_num != -1) {
				// param_chr_sort_set overwrites the shared app.sort_chr_tbl, so the order must be
				// read before any other sort call.
				param_chr_sort_set (app, sort_mode_tbl [j]);
				for (i = 0; i < app.btl_ply_max; i++) {
					if (app.btl_chr_hp [app.sort_chr_tbl [i]] > 0) {
						if (chk_flg_tbl [j] == 0) {
							if ((app.btl_chr_flg [app.sort_chr_tbl [i]] & sup_chk_para_tbl [j]) == 0) {
								return_val = app.sort_chr_tbl [i];
								break;
							}
						} else if (chk_flg_tbl [j] == 1) {
							if ((app.btl_chr_flg2 [app.sort_chr_tbl [i]] & sup_chk_para_tbl [j]) == 0) {
								return_val = app.sort_chr_tbl [i];
								break;
							}
						} else if (chk_flg_tbl [j] == 2) {
							if ((app.btl_chr_stat [app.sort_chr_tbl [i]] & sup_chk_para_tbl [j]) == 0) {
								return_val = app.sort_chr_tbl [i];
								break;
							}
						} else {
							if ((app.btl_chr_flg3 [app.sort_chr_tbl [i]] & sup_chk_para_tbl [j]) == 0) {
								return_val = app.sort_chr_tbl [i];
								break;
							}
						}
					}
				}
				if (return_val != -1) {
					app.itemIdx = chr_num;
					break;
				}
			}
		}
		return return_val;
	}

	/// <summary>
	/// Returns 1 when the skill's down effect (codes 4..7) or status effect (8..KEY_DIR_4) would
	/// find no enemy worth applying it to, and 0 otherwise. When a single target tag fails, it
	/// retries with -2 to find any enemy that qualifies; on success it moves app.Attack_Target
	/// there and returns 0. Column 3 at or above KEY_DIR_SC_UP forces the all-enemy check, which
	/// has no redirect.
	/// </summary>
	private int skill_kouka_tag_chk(GameLib app, int skl_idx, int tag, int chr_idx){
		int return_val = 0;
		int stat_tag = tag;
		if (skill_data_tbl [skl_idx] [3] >= KEY_DIR_SC_UP) {
			stat_tag = -1;
		}
		for (int i = 0; i < 2; i++) {
			int i_dat = 8 + i;
			if (skill_data_tbl [skl_idx] [i_dat] >= 4 && skill_data_tbl [skl_idx] [i_dat] <= 7) {
				if (stat_ijyou_chr_num_chk (app, sta_dowm_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 4], 0, sta_dowm_tim_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 4], stat_tag, chr_idx) == 0) {
					return_val = 1;
					if (stat_tag != -1) {
						int cal = stat_ijyou_chr_num_chk (app, sta_dowm_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 4], 0, sta_dowm_tim_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 4], -2, chr_idx);
						if (cal != -1) {
							app.Attack_Target = (short)cal;
							return_val = 0;
						}
					}
				}
			} else if (skill_data_tbl [skl_idx] [i_dat] >= 8 && skill_data_tbl [skl_idx] [i_dat] <= KEY_DIR_4) {
				if (stat_ijyou_chr_num_chk (app, sta_ijyou_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 8], 0, sta_ijyou_tim_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 8], stat_tag, chr_idx) == 0) {
					return_val = 1;
					if (stat_tag != -1) {
						int cal = stat_ijyou_chr_num_chk (app, sta_ijyou_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 8], 0, sta_ijyou_tim_flg_tbl [skill_data_tbl [skl_idx] [i_dat] - 8], -2, chr_idx);
						if (cal != -1) {
							app.Attack_Target = (short)cal;
							return_val = 0;
						}
					}
				}
			}
			// return_val starts at 0, so column 9 is examined only when column 8 produced 1.
			if (return_val == 0) {
				break;
			}
		}
		return return_val;
	}

	/// <summary>
	/// Counts living enemy slots (btl_ply_max..btl_chr_max-1) lacking bit stat: in btl_chr_stat
	/// when mode is 0, else in btl_chr_flg2. Under strategy 0 or 6, an enemy that has the bit but a
	/// positive btl_chr_stat_counter[con_flg] also counts. tag -2 returns the first such enemy
	/// slot, or -1. tag -1 returns 1 when any counts under strategy 0 or 6, otherwise only when cnt
	/// equals btl_mst_max. A tag of 0 or more tests only that slot.
	/// </summary>
	private int stat_ijyou_chr_num_chk(GameLib app, int stat, int mode, int con_flg, int tag, int chr_idx){
		int cnt = 0;
		int stat_flg;
		if (tag <= -1) {
			for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				if (app.btl_chr_hp [i] > 0) {
					stat_flg = app.btl_chr_flg2 [i];
					if (mode == 0) {
						stat_flg = app.btl_chr_stat [i];
					}
					if ((stat_flg & stat) == 0) {
						if (tag == -2) {
							return i;
						}
						cnt++;
					} else if (con_flg != -1) {
						if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 0 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
							if (app.btl_chr_stat_counter [i] [con_flg] > 0) {
								if (tag == -2) {
									return i;
								}
								cnt++;
							}
						}
					}
				}
			}
			if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 0 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
				if (cnt > 0) {
					return 1;
				}
			} else {
				// For example, with btl_mst_max 3 and only two enemies lacking the bit, cnt is 2
				// and the result is 0.
				if (cnt == app.btl_mst_max) {
					return 1;
				}
			}
		} else {
			stat_flg = app.btl_chr_flg2 [tag];
			if (mode == 0) {
				stat_flg = app.btl_chr_stat [tag];
			}
			if ((stat_flg & stat) == 0) {
				return 1;
			} else if (con_flg != -1) {
				if (app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 0 || app.scr_hensu [1013 + app.scr_hensu [269 + chr_idx]] == 6) {
					if (app.btl_chr_stat_counter [tag] [con_flg] > 0) {
						return 1;
					}
				}
			}
		}
		if (tag == -2) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Always returns -1.
	/// </summary>
	private int support_item_tag_set(GameLib app){
		int return_val = -1;
		return return_val;
	}

	/// <summary>
	/// Column 2 of the item's item_effect_no_tbl row is a bit set. Bits 8192, 16384 and 32768
	/// choose sort modes 1, 2 and 3, in that priority, and no bit chooses mode 0. The first living
	/// slot in that order that lacks a matching status is returned: 4096→2, 8192→4, 16384→1,
	/// 32768→8. Returns -1 if none.
	/// </summary>
	private int item_kouka_chr_chk(GameLib app, int i_idx){
		int i;
		int return_val = -1;
		int stat_save = item_effect_no_tbl [i_idx] [2];
		int sort_dat = 0;
		if ((stat_save & 8192) != 0) {
			sort_dat = 1;
		} else if ((stat_save & 16384) != 0) {
			sort_dat = 2;
		} else if ((stat_save & 32768) != 0) {
			sort_dat = 3;
		}
		param_chr_sort_set (app, sort_dat);
		for (i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_hp [app.sort_chr_tbl [i]] > 0) {
				// When several bits are set, each slot is tried against them in this order before
				// moving to the next slot.
				if ((stat_save & 4096) != 0 && (app.btl_chr_stat [app.sort_chr_tbl [i]] & 2) == 0) {
					return_val = app.sort_chr_tbl [i];
					break;
				} else if ((stat_save & 8192) != 0 && (app.btl_chr_stat [app.sort_chr_tbl [i]] & 4) == 0) {
					return_val = app.sort_chr_tbl [i];
					break;
				} else if ((stat_save & 16384) != 0 && (app.btl_chr_stat [app.sort_chr_tbl [i]] & 1) == 0) {
					return_val = app.sort_chr_tbl [i];
					break;
				} else if ((stat_save & 32768) != 0 && (app.btl_chr_stat [app.sort_chr_tbl [i]] & 8) == 0) {
					return_val = app.sort_chr_tbl [i];
					break;
				}
			}
		}
		return return_val;
	}

	/// <summary>
	/// Insertion sort of party slots 0..btl_ply_max-1 into app.sort_chr_tbl. Mode 0 sorts by
	/// descending btl_chr_str; modes 1, 2 and 3 sort by ascending def, agl and mdef. Strict
	/// comparisons keep equal values in slot order. For example, mode 1 with def {30, 10, 20} gives
	/// 1, 2, 0. Any other mode sets only entry 0 and leaves the rest of the table unchanged.
	/// </summary>
	private void param_chr_sort_set(GameLib app, int mode){
		int i, j;
		app.sort_chr_tbl [0] = 0;
		if (mode == 0) {
			for (i = 1; i < app.btl_ply_max; i++) {
				for (j = i - 1; j >= 0; j--) {
					if (app.btl_chr_str [app.sort_chr_tbl [j]] < app.btl_chr_str [i]) {
						app.sort_chr_tbl [j + 1] = app.sort_chr_tbl [j];
					} else {
						break;
					}
				}
				app.sort_chr_tbl [j + 1] = (sbyte)i;
			}
		} else if (mode == 1) {
			for (i = 1; i < app.btl_ply_max; i++) {
				for (j = i - 1; j >= 0; j--) {
					if (app.btl_chr_def [app.sort_chr_tbl [j]] > app.btl_chr_def [i]) {
						app.sort_chr_tbl [j + 1] = app.sort_chr_tbl [j];
					} else {
						break;
					}
				}
				app.sort_chr_tbl [j + 1] = (sbyte)i;
			}
		} else if (mode == 2) {
			for (i = 1; i < app.btl_ply_max; i++) {
				for (j = i - 1; j >= 0; j--) {
					if (app.btl_chr_agl [app.sort_chr_tbl [j]] > app.btl_chr_agl [i]) {
						app.sort_chr_tbl [j + 1] = app.sort_chr_tbl [j];
					} else {
						break;
					}
				}
				app.sort_chr_tbl [j + 1] = (sbyte)i;
			}
		} else if (mode == 3) {
			for (i = 1; i < app.btl_ply_max; i++) {
				for (j = i - 1; j >= 0; j--) {
					if (app.btl_chr_mdef [app.sort_chr_tbl [j]] > app.btl_chr_mdef [i]) {
						app.sort_chr_tbl [j + 1] = app.sort_chr_tbl [j];
					} else {
						break;
					}
				}
				app.sort_chr_tbl [j + 1] = (sbyte)i;
			}
		}
	}

	/// <summary>
	/// For each of the first six slots holding a character number of 0 or more, it copies the
	/// 14-column row strategy * 3 + chr_brain_idx_tbl into job_brain_tbl for that character. For
	/// example, strategy 3 with index 2 uses row 11. Slots 4 and 5 have strategies 2, 4, 5, 8 and
	/// 10 replaced by 1 before the row is chosen.
	/// </summary>
	private void btl_brain_set(GameLib app){
		int cnt;
		int i;
		for (i = 0; i < 6; i++) {
			int job_no = app.scr_hensu [269 + i];
			if (job_no >= 0) {
				int sakusen = app.scr_hensu [1013 + job_no];
				if (i >= 4) {
					switch (sakusen) {
					case 2:
					case 4:
					case 8:
					case 10:
					case 5:
						sakusen = 1;
						break;
					}
				}
				cnt = sakusen * 3 + chr_brain_idx_tbl [job_no];
				for (int j = 0; j < 14; j++) {
					app.job_brain_tbl [job_no, j] = job_brain_tbl_sub [cnt, j];
				}
			}
		}
	}

	/// <summary>
	/// Same row copy for character chr with strategy no, with no remapping for slots 4 and 5.
	/// </summary>
	private void btl_brain_chg(GameLib app, int chr, int no){
		int cnt;
		int i;
		cnt = no * 3 + chr_brain_idx_tbl [chr];
		for (i = 0; i < 14; i++) {
			app.job_brain_tbl [chr, i] = job_brain_tbl_sub [cnt, i];
		}
	}

	/// <summary>
	/// Looks skl_idx up in a fixed pair list: 94 gives 80, and anything else gives 183.
	/// </summary>
	private int drain_heal_efe_get(int skl_idx){
		int max, i;
		int ret_val = 183;
		int[][] efe_data = new int[][]{
			new int[]{94, 80},
		};
		max = efe_data.Length;
		for (i = 0; i < max; i++) {
			if (efe_data [i] [0] == skl_idx) {
				ret_val = efe_data [i] [1];
				break;
			}
		}
		return ret_val;
	}

	/// <summary>
	/// SP shown for battler idx (btl_chr_sp_write, the value counted towards btl_chr_sp); 0 outside
	/// the battlers.
	/// </summary>
	private int get_btl_chr_sp_write(GameLib app, int idx){
		if (idx < 0 || idx >= app.btl_chr_max) {
			return 0;
		}
		return app.btl_chr_sp_write [idx];
	}

	/// <summary>
	/// Command kind of a skill: 2 for skills below KEY_DIR_SHARP (spells), 9 for KEY_DIR_SHARP to 105
	/// (techniques, rated with skl_iryoku_tbl in skl_star_num_get), 10 from 106 up (transformations
	/// and weapon skills).
	/// </summary>
	private int btl_com_dat_get(GameLib app, int skl_no){
		if (skl_no < KEY_DIR_SHARP) {
			return 2;
		}
		if (skl_no < 106) {
			return 9;
		}
		return 10;
	}

	/// <summary>
	/// 0 when character chr (character number) can use skill skl_no with sp SP left, else why not:
	/// 1 no such skill, 2 too little SP (cost from ace_shouhi_sp_get), 3 sealed (status bit 15, the
	/// bit that greys the skill command), 4 not usable here (in battle, mode 1, column 2 must be
	/// below 12; in the field, mode 0, it must be 10 or 12 as use_skill_list_set's field list).
	/// </summary>
	private int skill_use_chk(GameLib app, int chr, int skl_no, int sp, int mode){
		if (skl_no < 0 || skl_no >= skill_data_tbl.Length || chr < 0) {
			return 1;
		}
		// The skill's character number is turned into a battle slot here. That slot is used both
		// for the sealed-bit test (party slots only) and for the cost from ace_shouhi_sp_get.
		int slot = btl_narabi_idx_get (app, chr);
		if (mode == 1) {
			if (skill_data_tbl [skl_no] [2] >= 12) {
				return 4;
			}
			if (slot < app.btl_ply_max && (app.btl_chr_stat [slot] & 0x8000) != 0) {
				return 3;
			}
		} else {
			if (skill_data_tbl [skl_no] [2] != 10 && skill_data_tbl [skl_no] [2] != 12) {
				return 4;
			}
		}
		if (sp < ace_shouhi_sp_get (app, slot, btl_skl_sp_get (app, skl_no), skl_no, 0)) {
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Number of hits of skill skl_no for battler chr_idx: column KEY_DIR_SC_DN, at least 1. A skill
	/// with a random count (column 2 of 1) averages (n + 1) / 2 unless mode 2 asks for the most. A
	/// battler without HP (hp_w 0) makes none; sp_w is not needed.
	/// </summary>
	private int skl_atk_num_get(GameLib app, int skl_no, int hp_w, int sp_w, int mode, int chr_idx){
		if (hp_w <= 0) {
			return 0;
		}
		int num = skill_data_tbl [skl_no] [KEY_DIR_SC_DN];
		if (num < 1) {
			num = 1;
		}
		// For example, a random 5-hit skill rates as 3 hits, or 5 in mode 2; a column value of 0
		// still counts as 1.
		if (skill_data_tbl [skl_no] [2] == 1 && mode != 2) {
			num = (num + 1) / 2;
		}
		return num;
	}

	/// <summary>
	/// Fallen battlers on a side (0 the party, else the enemies) that cannot be revived or aimed at:
	/// HP 0 with flag bit 24 or 19 (the bits fast_tag_set_sub never picks). living_chr_get plus
	/// this equals the side's size when no one is left to revive.
	/// </summary>
	private int jyogai_chk(GameLib app, int side){
		// Side 0 scans the party slots; any other side scans the enemy slots from btl_ply_max to
		// btl_chr_max.
		int st = 0, ed = app.btl_ply_max, cnt = 0;
		if (side != 0) {
			st = app.btl_ply_max;
			ed = app.btl_chr_max;
		}
		for (int i = st; i < ed; i++) {
			if (app.btl_chr_hp [i] <= 0 && (app.btl_chr_flg [i] & ((1 << 24) | (1 << 19))) != 0) {
				cnt++;
			}
		}
		return cnt;
	}
}
