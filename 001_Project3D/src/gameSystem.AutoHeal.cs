/*
 * Helpers for gameSystem that mostly read and write the game variable arrays app.scr_hensu and
 * app.scr_flg: automatic field healing, equipment icon and appearance lookups, message portrait
 * bookkeeping, kept vehicle places, medal and material counters, and drawing for loading screens,
 * windows and backgrounds. hp_auto_heal looks for fixed skill numbers in each member's skill list,
 * ranks the casters, and spends SP in turns, first on missing HP and then on ailments, folding
 * both outcomes into one return code. The portrait helpers keep bup_name_cod in step with
 * app.bupOldNum: a changed portrait number drops its speaker, so req_name_bust_up writes the
 * speaker after bup_set. Counters are pairs of variables or single shorts, clamped to 0..9999 when
 * added to. get_now_world gives the column that the vehicle accessors and warp_list_make read.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	private short[] btbg00_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 3159, the last all_ptn holds (GameLib)
	// [mode, world]: the flag that a vehicle is kept on the world (1 ship, 2 airship, 3 the other
	// flying vehicle; mode 0 keeps none), and [mode * 2 + x/y or 6 + mode for the facing, world] where its
	// place is kept. get_now_world gives world 0 only, so one column: the flags and variables that
	// gameSystem.MessageCodes.cs and gameSystem.MapLoad.cs set beside these calls (KEY_SENSOR_INIT, 58, 65; 253/254, 93/94, 95/96,
	// KEY_DIR_25, KEY_DIR_26, KEY_DIR_17).
	private short[,] world_ride_map_flg_idx_tbl = { { -1 }, { KEY_SENSOR_INIT }, { 58 }, { 65 } };
	private short[,] world_ride_pos_idx_tbl = { { 253 }, { 254 }, { 93 }, { 94 }, { 95 }, { 96 }, { KEY_DIR_25 }, { KEY_DIR_26 }, { KEY_DIR_17 } };
	// Content not in the project; sized to the indexes read: mode 0..1 (iniMesFlg 1..2), images looped by Length. The
	// fewest rows: the new game's opening (mode 0) loads one picture, file 0 of no1429; mode 1 has none.
	private int[][][] prologue_img_tbl = { new int[][] { new int[] { 0 } }, new int[0][] };
	private short[][] map_floor_tbl = System.Array.ConvertAll(new short[100][], _ => new short[1]);		// content not in the project; sized to the indexes read: one row per map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), column 0 read
	private short[][] face_pos_tbl = System.Array.ConvertAll(new short[9][], _ => new short[4]);		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs), columns 0..3
	private short[] face_ptn_ofs_tbl = new short[KEY_DIR_22 + 4];		// content not in the project; sized to the indexes read: face and mouth types 0..3 (hyouzyou_tbl) from 0, KEY_DIR_1 and KEY_DIR_22
	private int[][] mini_map_town_point = new int[][] { new int[0] };		// content not in the project; sized to the indexes read: world 0 only (get_now_world), points looped by Length
	private short[][][] nuru_chk_tbl_base = System.Array.ConvertAll(new short[8][][], _ => new short[][] { new short[3], new short[] { -1, -1, 0 }, new short[3], new short[] { -1, -1, 0 } });		// content not in the project; sized to the indexes read: vec 0..7; rows 0 and 2 are read first, rows 1 and 3 only the -1, -1 end marker (no slide)
	private byte[] wep_fbx_idx = new byte[298];		// content not in the project; sized to the indexes read: weapons 100..219 (item - 100), and 297 for member 0 bare-handed (btl_chr_fbx_road_idx: item_base_tbl[9] - 100)
	private byte[] wep_tex_chg_tbl = new byte[120];		// content not in the project; sized to the indexes read: weapons 100..219 (item - 100)
	private byte[] amr_fbx_idx = new byte[180];		// content not in the project; sized to the indexes read: armour 220..399 (item - 220)
	private byte[] amr_tex_chg_tbl = new byte[180];		// content not in the project; sized to the indexes read: armour 220..399 (item - 220)
	private byte[] ace_tex_chg_tbl = new byte[100];		// content not in the project; sized to the indexes read: accessories 400..499 (item - 400)
	private string[] ace_fbx_name = System.Array.ConvertAll(new string[100], _ => "");		// content not in the project; sized to the indexes read: accessories 400..499 (item - 400); empty strings
	
	
	/// <summary>
	/// Spends party members' SP on healing skills until every member with HP left is full or no
	/// caster can pay, then on curing skills until no such member has an ailment. use_idx (-1 for
	/// all) limits which party slot may cast, but every slot is still counted and targeted. Heal
	/// codes: 0 all full, 1 nobody missing HP, 2 and 3 no usable caster, 4 casters ran out with HP
	/// still missing. The end of the method folds in the cure result as 5..8.
	/// </summary>
	private int hp_auto_heal( gameSystem.GameLib app, int use_idx = -1 ) {
		int ret = 4;
		int idx, i, j, k, l, m;
		int idx1, idx2, idx3, idx4;
		int chr, hp_max;
		int num = 0;
		// Row 0 feeds the single-target list and row 1 the whole-party list. Entries are tried in
		// order and the first one found in have_item_list is used, so in row 1 skill 16 wins over
		// 20, 24 and 28.
		int[][] equip_skill = new int[][]{ new int[]{ 999, 999, 999, 999, 999 }, new int[]{ 16, 20, 24, 28, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 999 } };
		// Same layout for the cure pass: row 0 single target, row 1 whole party.
		int[][] once_skill = new int[][]{ new int[]{ 999 }, new int[]{ 999, 999, 28, 999, 999 } };
		// cnt_tmp[character, row, field]: field 0 SP cost, 1 HP healed, 2 skill number, 3 cure
		// flag; all four are -1 when no skill of that row was found. It is indexed by the
		// character number m, which must therefore be 0..5.
		int[,,] cnt_tmp = new int[6,2,4];
		
		int all_heal_flg = 0;
		int must_item_cnt = 0;
		int idx_tmp = 0;
		// heal_tmp holds the characters that will cast a row 0 skill, with idx_tmp as its count;
		// all_heal_tmp and all_heal_flg do the same for row 1.
		int[] heal_tmp = new int[6];
		int[] all_heal_tmp = new int[6];
		float cmp1, cmp2;
		
		// fnt_res_flg is set once any HP was restored, all_res_flg once any ailment was cleared;
		// only the final mapping reads them.
		int fnt_res_flg = 0;
		int all_res_flg = 0;
		
		// Stays -1 when the cure pass never runs.
		int all_res_result = -1;
		idx3 = 0;
		// The search runs at most twice and stops after the first pass that finds either no
		// missing HP or at least one caster.
		while(idx3 < 2) {
			num = 0;
			all_heal_flg = 0;
			idx_tmp = 0;
			idx1 = 0;
			idx2 = 6;
			for(i = idx1; i < idx2; i++) {
				// scr_hensu[269 + slot] is the character in that party slot, -1 when the slot is
				// empty.
				m = app.scr_hensu[269 + i];
				
				if(m != -1) {
					if(use_idx == -1 || use_idx == i) {
						// The search below reads app.have_item_list as it stands after this call
						// for member m.
						use_skill_list_set( app, 0, m, 2 );
						
						for(idx4 = 0; idx4 < equip_skill.Length; idx4++) {
							for(j = 0; j < equip_skill[idx4].Length; j++) {
								for(k = 0; k < app.have_item_list_max; k++) {
									l = app.have_item_list[k];
									
									if(equip_skill[idx4][j] == l) {
										// Cost comes from ace_shouhi_sp_get for slot i. The heal
										// amount comes from heel_hp_damage_get, given the sum of
										// m's values at scr_hensu bases 498, 586 and 960 and m's
										// battle order index.
										cnt_tmp[m, idx4, 0] = ace_shouhi_sp_get( app, i, skill_data_tbl[l][0], l, 0 );
										cnt_tmp[m, idx4, 1] = heel_hp_damage_get( app, app.scr_hensu[498 + m] + app.scr_hensu[586 + m] + app.scr_hensu[960 + m], l, btl_narabi_idx_get( app, m ) );
										cnt_tmp[m, idx4, 2] = l;
										cnt_tmp[m, idx4, 3] = 0;
										// With skill_data_tbl[l][8] equal to KEY_DIR_8, the skill
										// is treated as a pure cure: its heal is set to 0 and its
										// flag set, so it can never qualify in this pass, which
										// needs a heal above 0. With [9] equal to KEY_DIR_8 it
										// keeps its heal and also cures.
										if(skill_data_tbl[l][8] == KEY_DIR_8) {
											cnt_tmp[m, idx4, 1] = 0;
											cnt_tmp[m, idx4, 3] = 1;
										}
										else if(skill_data_tbl[l][9] == KEY_DIR_8) {
											cnt_tmp[m, idx4, 3] = 1;
										}
										break;
									}
								}
								// k below the max means the skill was found, so the search stops
								// at that entry. must_item_cnt counts the finds and later tells
								// code 2 from code 3.
								if(k < app.have_item_list_max) {
									must_item_cnt++;
									break;
								}
							}
							// j past the end means no entry of this row is in the list.
							if(j >= equip_skill[idx4].Length) {
								cnt_tmp[m, idx4, 0] = -1;
								cnt_tmp[m, idx4, 1] = -1;
								cnt_tmp[m, idx4, 2] = -1;
								cnt_tmp[m, idx4, 3] = -1;
							}
						}
						
						// A member casts only with HP above 0 and with neither 0x8000 nor 0x0400
						// set in its status. Each member joins at most one list, row 0 first, and
						// only if its SP covers the cost and the heal is positive.
						if(((sint_get2(app, app.scr_hensu, 394 + m, 1115 + m)) > 0) && (( app.scr_hensu[1040 + m] & 0x8400 ) == 0)) {
							if((cnt_tmp[m, 0, 0]) >= 0 && cnt_tmp[m, 0, 1] > 0 && (get_chr_sp( app, m )) >= cnt_tmp[m, 0, 0]) {
								heal_tmp[idx_tmp++] = m;
							}
							else if(cnt_tmp[m, 1, 0] >= 0 && cnt_tmp[m, 1, 1] > 0 && (get_chr_sp( app, m )) >= cnt_tmp[m, 1, 0]) {
								all_heal_tmp[all_heal_flg++] = m;
							}
						}
					}
					// Missing HP is summed over all living members in every slot, whatever use_idx
					// is; members at 0 HP are neither counted nor healed.
					if(sint_get2(app, app.scr_hensu, 394 + m, 1115 + m) > 0) {
						num += (chr_para_get( app, m, 8, 0 ) - sint_get2(app, app.scr_hensu, 394 + m, 1115 + m));
					}
				}
			}
			if(num == 0 || idx_tmp > 0 || all_heal_flg > 0) {
				break;
			}
			
			idx3++;
		}
		
		if(num == 0) {
			ret = 1;
		}
		else if(idx_tmp == 0 && all_heal_flg == 0) {
			// 2 when no listed skill was found for any slot searched; 3 when one was found but no
			// member could cast it (short of SP, blocked by status bits, or healing 0).
			if(must_item_cnt == 0) {
				ret = 2;
			}
			else {
				ret = 3;
			}
		}
		else {
			i = 0;
			// Bubble sort from the back: a caster moves forward when its heal per SP is higher, so
			// heal_tmp ends in falling ratio order. Example: 200 HP for 5 SP (40) goes ahead of
			// 300 HP for 10 SP (30). A cost of 0 gives an infinite float ratio and sorts first.
			while(i < idx_tmp-1) {
				j = idx_tmp - 1;
				while(j > i) {
					cmp1 = ((float)cnt_tmp[heal_tmp[j], 0, 1] / (float)cnt_tmp[heal_tmp[j], 0, 0]);
					cmp2 = ((float)cnt_tmp[heal_tmp[j-1], 0, 1] / (float)cnt_tmp[heal_tmp[j-1], 0, 0]);
					if(cmp2 < cmp1) {
						l = heal_tmp[j];
						heal_tmp[j] = heal_tmp[j-1];
						heal_tmp[j-1] = l;
					}
					j--;
				}
				i++;
			}
			i = 0;
			// all_heal_tmp is ordered the other way, lowest heal per SP first, since the swap
			// happens when cmp1 < cmp2.
			while(i < all_heal_flg-1) {
				j = all_heal_flg - 1;
				while(j > i) {
					cmp1 = ((float)cnt_tmp[all_heal_tmp[j], 1, 1] / (float)cnt_tmp[all_heal_tmp[j], 1, 0]);
					cmp2 = ((float)cnt_tmp[all_heal_tmp[j-1], 1, 1] / (float)cnt_tmp[all_heal_tmp[j-1], 1, 0]);
					if(cmp1 < cmp2) {
						l = all_heal_tmp[j];
						all_heal_tmp[j] = all_heal_tmp[j-1];
						all_heal_tmp[j-1] = l;
					}
					j--;
				}
				i++;
			}
			
			idx = 0;
			// Each round recomputes the missing HP, casts once, and moves on to the next caster.
			// The single-target list is used up before the party list is touched.
			do {
				num = 0;
				// must_item_cnt is reused here as the first character, in slot order, that is
				// alive and below full HP; the single-target skill is aimed at it.
				must_item_cnt = -1;
				
				i = 0;
				while(i < 6) {
					m = app.scr_hensu[269 + i];
					if(m != -1) {
						k = 0;
						if(sint_get2(app, app.scr_hensu, 394 + m, 1115 + m) > 0) {
							k = chr_para_get( app, m, 8, 0 ) - sint_get2(app, app.scr_hensu, 394 + m, 1115 + m);
						}
						num += k;
						if(k != 0 && must_item_cnt < 0) {
							must_item_cnt = m;
						}
					}
					i++;
				}
				if(num == 0) {
					ret = 0;
					break;
				}
				
				j = 0;
				idx2 = -1;
				k = 0;
				l = 0;
				m = 0;
				if(idx_tmp > 0) {
					idx2 = heal_tmp[idx];
					k = cnt_tmp[idx2, 0, 0];
					j = cnt_tmp[idx2, 0, 1];
					l = cnt_tmp[idx2, 0, 2];
					m = cnt_tmp[idx2, 0, 3];
				}
				else if(all_heal_flg > 0) {
					idx2 = all_heal_tmp[idx];
					k = cnt_tmp[idx2, 1, 0];
					j = cnt_tmp[idx2, 1, 1];
					l = cnt_tmp[idx2, 1, 2];
					m = cnt_tmp[idx2, 1, 3];
				}
				if(j > 0) {
					idx1 = 0;
					
					if(idx_tmp > 0) {
						// get_party_idx turns that character back into its slot, so the loop below
						// covers that one slot. A party skill covers slots 0 to player_num_get -
						// 1.
						i = get_party_idx( app,	must_item_cnt );
						idx1 = i + 1;
					}
					else if(all_heal_flg > 0) {
						i = 0;
						idx1 = player_num_get(app);
					}
					for(idx3 = i; idx3 < idx1; idx3++) {
						chr = app.scr_hensu[269 + idx3];
						if(((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) > 0)) {
							hp_max = chr_para_get( app, chr, 8, 0 );
							// Max HP is capped at 99999 before comparing; the heal is added and
							// the result cut back to the cap. Example: HP 950, max 1000, heal 120
							// gives 1070, which is then set to 1000.
							if(hp_max > 99999) {
								hp_max = 99999;
							}
							if((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) < hp_max) {
								sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, j);
								if((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) > hp_max) {
									sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, hp_max);
								}
								fnt_res_flg = 1;
							}
							// With the cure flag, every status bit except 0x4000 is cleared, and
							// 0x4000 keeps its value.
							if(m != 0) {
								if(( app.scr_hensu[1040 + chr] & ~0x4000 ) != 0) {
									app.scr_hensu[1040 + chr] &= 0x4000;
									all_res_flg = 1;
								}
							}
						}
					}
					
					// Counter 1101 goes up by one per cast, whatever the number of targets.
					Update_Counter( app, 1101, 1 );
					
					// The cost is taken from the caster (character idx2), and the skill may gain a
					// level through bskill_exp_add.
					add_chr_sp( app, idx2, -k );
					bskill_exp_add(app, btl_narabi_idx_get( app, idx2 ), l);
					// A caster that can no longer pay is removed by shifting the rest of the list
					// down. idx is then stepped back so that the increment below lands on the
					// caster that moved into its place. When the single-target list empties, idx
					// becomes -1 and the party list starts at 0.
					if(get_chr_sp( app, idx2 ) < k) {
						if(idx_tmp > 0) {
							i = idx;
							while(i < idx_tmp-1) {
								heal_tmp[i] = heal_tmp[i+1];
								i++;
							}
							idx_tmp--;
							if(idx_tmp == 0) {
								idx = -1;
							}
						}
						else if(all_heal_flg > 0) {
							i = idx;
							while(i < all_heal_flg-1) {
								all_heal_tmp[i] = all_heal_tmp[i+1];
								i++;
							}
							all_heal_flg--;
						}
						if(idx >= 0) {
							idx--;
						}
					}
				}
				
				// Turns rotate: idx wraps to 0 past the end of the list in use. Example: with
				// three casters idx goes 2, then 3, which wraps to 0.
				if(idx >= 0) {
					idx++;
					if(idx_tmp > 0) {
						if(idx >= idx_tmp) {
							idx = 0;
						}
					}
					else if(all_heal_flg > 0) {
						if(idx >= all_heal_flg) {
							idx = 0;
						}
					}
				}
				else {
					idx = 0;
				}
			} while(idx_tmp > 0 || all_heal_flg > 0);
		}
		// Any bit other than 0x4000 in the status word counts as an ailment. The cure pass runs
		// only if some party member with HP left has one; otherwise all_res_result stays -1.
		idx3 = 0;
		for(i = 0; i < 6; i++) {
			m = app.scr_hensu[269 + i];
			if(m != -1) {
				if(( app.scr_hensu[1040 + m] & ~0x4000 ) != 0 && sint_get2(app, app.scr_hensu, 394 + m, 1115 + m) > 0) {
					idx3 = 1;
					break;
				}
			}
		}
		if(idx3 != 0) {
			// Starts as 4, meaning ailments remain when the casters run out; the code below can
			// overwrite it with 0..3.
			all_res_result = 4;
			
			num = 0;
			must_item_cnt = 0;
			idx3 = 0;
			while(idx3 < 2) {
				num = 0;
				all_heal_flg = 0;
				idx_tmp = 0;
				idx1 = 0;
				idx2 = 6;
				for(i = idx1; i < idx2; i++) {
					m = app.scr_hensu[269 + i];
					if(m != -1) {
						if(use_idx == -1 || use_idx == i) {
							use_skill_list_set( app, 0, m, 2 );
							
							for(idx4 = 0; idx4 < once_skill.Length; idx4++) {
								for(j = 0; j < once_skill[idx4].Length; j++) {
									for(k = 0; k < app.have_item_list_max; k++) {
										l = app.have_item_list[k];
										
										if(once_skill[idx4][j] == l) {
											cnt_tmp[m, idx4, 0] = ace_shouhi_sp_get( app, i, skill_data_tbl[l][0], l, 0 );
											cnt_tmp[m, idx4, 1] = heel_hp_damage_get( app, app.scr_hensu[498 + m] + app.scr_hensu[586 + m] + app.scr_hensu[960 + m], l, btl_narabi_idx_get( app, m ) );
											cnt_tmp[m, idx4, 2] = l;
											if(skill_data_tbl[l][8] == KEY_DIR_8) {
												cnt_tmp[m, idx4, 1] = 0;
												cnt_tmp[m, idx4, 3] = 1;
											}
											else if(skill_data_tbl[l][9] == KEY_DIR_8) {
												cnt_tmp[m, idx4, 3] = 1;
											}
											break;
										}
									}
									if(k < app.have_item_list_max) {
										must_item_cnt++;
										break;
									}
								}
								if(j >= once_skill[idx4].Length) {
									cnt_tmp[m, idx4, 0] = -1;
									cnt_tmp[m, idx4, 1] = -1;
									cnt_tmp[m, idx4, 2] = -1;
									cnt_tmp[m, idx4, 3] = -1;
								}
							}
							
							if(((sint_get2(app, app.scr_hensu, 394 + m, 1115 + m)) > 0) && (( app.scr_hensu[1040 + m] & 0x8400 ) == 0)) {
								// Here a skill qualifies with a positive heal or a cure flag, so a
								// pure cure with heal 0 can be cast.
								if((cnt_tmp[m, 0, 0]) >= 0 && (cnt_tmp[m, 0, 1] > 0 || cnt_tmp[m, 0, 3] != 0) && (get_chr_sp( app, m )) >= cnt_tmp[m, 0, 0]) {
									heal_tmp[idx_tmp++] = m;
								}
								else if(cnt_tmp[m, 1, 0] >= 0 && (cnt_tmp[m, 1, 1] > 0 || cnt_tmp[m, 1, 3] != 0) && (get_chr_sp( app, m )) >= cnt_tmp[m, 1, 0]) {
									all_heal_tmp[all_heal_flg++] = m;
								}
							}
						}
						// num counts living members whose status has any bit other than 0x4000.
						if(( app.scr_hensu[1040 + m] & ~0x4000 ) != 0 && sint_get2(app, app.scr_hensu, 394 + m, 1115 + m) > 0) {
							num++;
						}
					}
				}
				if(num == 0 || idx_tmp > 0 || all_heal_flg > 0) {
					break;
				}
				
				idx3++;
			}
			
			// The codes mirror the heal pass: 1 nobody ailing, 2 no listed skill found, 3 none
			// castable.
			if(num == 0) {
				all_res_result = 1;
			}
			else if(idx_tmp == 0 && all_heal_flg == 0) {
				if(must_item_cnt == 0) {
					all_res_result = 2;
				}
				else {
					all_res_result = 3;
				}
			}
			else {
				i = 0;
				// Single-target casters are sorted by SP cost, highest first; the party list below
				// is sorted by cost, lowest first.
				while(i < idx_tmp-1) {
					j = idx_tmp - 1;
					while(j > i) {
						cmp1 = cnt_tmp[heal_tmp[j], 0, 0];
						cmp2 = cnt_tmp[heal_tmp[j-1], 0, 0];

						if(cmp2 < cmp1) {
							l = heal_tmp[j];
							heal_tmp[j] = heal_tmp[j-1];
							heal_tmp[j-1] = l;
						}
						j--;
					}
					i++;
				}
				i = 0;
				while(i < all_heal_flg-1) {
					j = all_heal_flg - 1;
					while(j > i) {
						cmp1 = cnt_tmp[all_heal_tmp[j], 1, 0];
						cmp2 = cnt_tmp[all_heal_tmp[j-1], 1, 0];
						if(cmp1 < cmp2) {
							l = all_heal_tmp[j];
							all_heal_tmp[j] = all_heal_tmp[j-1];
							all_heal_tmp[j-1] = l;
						}
						j--;
					}
					i++;
				}
				
				idx = 0;
				do {
					// must_item_cnt becomes the first ailing living member in slot order; the
					// rounds stop with code 0 once none is left.
					num = 0;
					must_item_cnt = -1;
					
					i = 0;
					while(i < 6) {
						m = app.scr_hensu[269 + i];
						if(m != -1) {
							k = 0;
							if((app.scr_hensu[1040 + m] & ~0x4000 ) != 0 && sint_get2(app, app.scr_hensu, 394 + m, 1115 + m) > 0) {
								k = 1;
							}
							num += k;
							if(k != 0 && must_item_cnt < 0) {
								must_item_cnt = m;
							}
						}
						i++;
					}
					if(num == 0) {
						all_res_result = 0;
						break;
					}
					
					j = 0;
					idx2 = -1;
					k = 0;
					l = 0;
					m = 0;
					if(idx_tmp > 0) {
						idx2 = heal_tmp[idx];
						k = cnt_tmp[idx2, 0, 0];
						j = cnt_tmp[idx2, 0, 1];
						l = cnt_tmp[idx2, 0, 2];
						m = cnt_tmp[idx2, 0, 3];
					}
					else if(all_heal_flg > 0) {
						idx2 = all_heal_tmp[idx];
						k = cnt_tmp[idx2, 1, 0];
						j = cnt_tmp[idx2, 1, 1];
						l = cnt_tmp[idx2, 1, 2];
						m = cnt_tmp[idx2, 1, 3];
					}
					// A caster acts if it heals or cures, and one cast can do both.
					if(j > 0 || m != 0) {
						idx1 = 0;
						
						if(idx_tmp > 0) {
							i = get_party_idx( app,	must_item_cnt );
						  idx1 = i + 1;
						}
						else if(all_heal_flg > 0) {
							i = 0;
						  idx1 = player_num_get(app);
						}
						for(idx3 = i; idx3 < idx1; idx3++) {
							chr = app.scr_hensu[269 + idx3];
							if(((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) > 0)) {
								// HP is restored only when the skill heals, with the same 99999
								// cap as the heal pass.
								if(j > 0) {
									hp_max = chr_para_get( app, chr, 8, 0 );
									if(hp_max > 99999) {
										hp_max = 99999;
									}
									if((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) < hp_max) {
										sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, j);
										if((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) > hp_max) {
											sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, hp_max);
										}
										fnt_res_flg = 1;
									}
								}
								if(m != 0) {
									if(( app.scr_hensu[1040 + chr] & ~0x4000 ) != 0) {
										app.scr_hensu[1040 + chr] &= 0x4000;
										all_res_flg = 1;
									}
								}
							}
						}
						
						Update_Counter( app, 1101, 1 );
						
						add_chr_sp( app, idx2, -k );
						bskill_exp_add(app, btl_narabi_idx_get( app, idx2 ), l);
						if(get_chr_sp( app, idx2 ) < k) {
							if(idx_tmp > 0) {
								i = idx;
								while(i < idx_tmp-1) {
									heal_tmp[i] = heal_tmp[i+1];
									i++;
								}
								idx_tmp--;
								if(idx_tmp == 0) {
									idx = -1;
								}
							}
							else if(all_heal_flg > 0) {
								i = idx;
								while(i < all_heal_flg-1) {
									all_heal_tmp[i] = all_heal_tmp[i+1];
									i++;
								}
								all_heal_flg--;
							}
							if(idx >= 0) {
								idx--;
							}
						}
					}
					
					if(idx >= 0) {
						idx++;
						if(idx_tmp > 0) {
							if(idx >= idx_tmp) {
								idx = 0;
							}
						}
						else if(all_heal_flg > 0) {
							if(idx >= all_heal_flg) {
								idx = 0;
							}
						}
					}
					else {
						idx = 0;
					}
				} while(idx_tmp > 0 || all_heal_flg > 0);
			}
		}
		
		// If the cure pass never ran, 0 or 4 becomes 5 when the heal pass cleared an ailment. If
		// the cure succeeded (0 or 4): heal codes 0 and 4 become 5, 1 becomes 6, and 2 or 3 become
		// 6, or 5 when any HP was restored. If the cure failed: heal 1 with cure 2 gives 7 and
		// with cure 3 gives 8; heal 2 with cure 3 gives 8. Every other pair keeps the heal code.
		if(all_res_result == -1) {
			if(ret == 0 || ret == 4) {
				if(all_res_flg == 1) {
					ret = 5;
				}
			}
		}
		else {
			if(ret == 0 || ret == 4) {
				if(all_res_result == 0 || all_res_result == 4) {
					ret = 5;
				}
			}
			else if(ret == 1) {
				if(all_res_result == 0 || all_res_result == 4) {
					ret = 6;
				}
				else if(all_res_result == 2) {
					ret = 7;
				}
				else if(all_res_result == 3) {
					ret = 8;
				}
			}
			else if(ret == 2) {
				if(all_res_result == 0 || all_res_result == 4) {
					ret = 6;
					if(fnt_res_flg == 1) {
						ret = 5;
					}
				}
				else if(all_res_result == 2) {
				}
				else if(all_res_result == 3) {
					ret = 8;
				}
			}
			else if(ret == 3) {
				if(all_res_result == 0 || all_res_result == 4) {
					ret = 6;
					if(fnt_res_flg == 1) {
						ret = 5;
					}
				}
				else if(all_res_result == 2) {
				}
				else if(all_res_result == 3) {
				}
			}
			else {
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Empties the list: both columns of every row go to -1 and the count to 0.
	/// </summary>
	private void eat_data_init( gameSystem.GameLib app ) {
		for(int i = 0; i < app.eat_keep_data.GetLength(0); i++) {
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}
	
	/// <summary>
	/// Appends a (mode, idx) pair at eat_keep_max; once every row is filled, further pairs are
	/// dropped without notice.
	/// </summary>
	private void set_eat_data( gameSystem.GameLib app, int mode, int idx ) {
		if(app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}
	
	/// <summary>
	/// Returns 1 when the wep_, amr_ or ace_ tables give item_no a texture or model entry, else 0;
	/// item numbers outside 100..499 give 0.
	/// </summary>
	private int tex_fbx_chg_soubi_chk(int item_no) {
		int ret = 0;
		if(item_no >= 100 && item_no < 100 + 120) {
			// Weapons 124..147 and armour 270..317 count only while uno_event_chk returns above 0.
			if(item_no >= 100 + 24 && item_no <= 100 + 47) {
				if(uno_event_chk(gameLibWork) > 0) {
					if(wep_tex_chg_tbl[item_no - 100] != 0 || wep_fbx_idx[item_no - 100] != 0) {
						ret = 1;
					}
				}
			}
			else {
				// Other weapons need a texture entry or a model index of 10 or more, since the
				// integer division drops 1..9.
				if(wep_tex_chg_tbl[item_no - 100] != 0 || wep_fbx_idx[item_no - 100] / 10 != 0) {
					ret = 1;
				}
			}
		}
		else if(item_no >= 220 && item_no < 220 + 180) {
			if(item_no >= 220 + 50 && item_no <= 220 + 97) {
				if(uno_event_chk(gameLibWork) > 0) {
					if(amr_tex_chg_tbl[item_no - 220] != 0 || amr_fbx_idx[item_no - 220] != 0) {
						ret = 1;
					}
				}
			}
			else {
				if(amr_tex_chg_tbl[item_no - 220] != 0) {
					ret = 1;
				}
			}
		}
		else if(item_no >= 400 && item_no < 400 + 100) {
			// Accessories count with a texture entry or a model name that differs from
			// RENTALIN.TEXT.no1428.
			if(ace_tex_chg_tbl[item_no - 400] != 0 || ace_fbx_name[item_no - 400] != RENTALIN.TEXT.no1428) {
				ret = 1;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Maps an item number to an icon. The first row whose half-open range [column 1, column 2)
	/// holds item_no gives column 0, or column 3 when that is not -1 and tex_fbx_chg_soubi_chk
	/// reports an entry. Rows are tried top down, so 96..99 match the first three rows before the
	/// 0..100 row. Example: item 130 gives 542, or 557 with an entry. Numbers outside every range
	/// give -1.
	/// </summary>
	private int get_item_icon(int item_no) {
		int i;
		int ret = -1;
		int[ , ] item_icon_tbl = new int[ , ]{
			{ 367				, 96, 97,-1		},
			{ 368				, 97, 98,-1		},
			{ 366				, 98,100,-1		},
			{ 500				,  0,100,-1		},
			{ 501				,100,124,554		},
			{ 542				,124,148,557		},
			{ 540				,148,172,555		},
			{ 541				,172,220,556		},
			{ 502				,220,400,558		},
			{ 550				,400,440,559		},
			{ 503				,440,500,559		},
			{ 504				,500,581,-1		},
		};
		int[] ace_icon = new int[5];
		
		for(i = 0; i < item_icon_tbl.GetLength(0); i++) {
			if(item_no >= item_icon_tbl[i,1] && item_no < item_icon_tbl[i,2]) {
				ret = item_icon_tbl[i,0];
				if(item_icon_tbl[i,3] != -1 && tex_fbx_chg_soubi_chk(item_no) != 0) {
					ret = item_icon_tbl[i,3];
				}
				else if(item_icon_tbl[i,0] == 0) {
					ret = ace_icon[ace_use_skill_type_tbl[item_no-item_icon_tbl[i,1]][2]-5];
				}
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns 1 when scr_hensu[896 + chr] and scr_hensu[904 + chr] are both 98 or more, else 0;
	/// the loop covers the first two bases only.
	/// </summary>
	private int all_zoku_max_chk( gameSystem.GameLib app, int chr ) {
		int i;
		int flg = 1;
		
		int[] zoku_hensu = new int[]{
			896,904,912,920
		};
		
		for(i=0; i<2; i++) {
			if(app.scr_hensu[zoku_hensu[i] + chr] < 98) {
				flg = 0;
				break;
			}
		}
		
		return flg;
	}
	
	/// <summary>
	/// Fills the 960 by 640 screen with color 0, then draws pattern 68 at (654, 590) plus the
	/// screen offset with the given alpha; time is not read. The 2D request uses layer -1 without a
	/// battle camera object, and cam_layer + KEY_DIR_2 + 1 with one.
	/// </summary>
	private void draw_now_loading(gameSystem.GameLib app, int time, int alpha) {
		GSYS.suspend_camera_disable = 2;
		req_flush(1);
		
		if(app.btl_cam_obj_res == null) {
			g2d_req_init(layer_zoom[cam_layer], -1);
		}
		else {
			g2d_req_init(layer_zoom[cam_layer], cam_layer + KEY_DIR_2 + 1);
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);

		if(app.now_loading_type == 0) {
			// 0 means unset; the type is then picked from the clock's second and kept on later
			// calls while nonzero. Seconds 0..9 give 1, 10..19 give 2, 20..29 give 3, 30..39 give
			// 1 again.
			app.now_loading_type = (byte)(((System.DateTime.Now.Second / 10) % 3) + 1);
		}
		draw_ptn_sub2(app, 68, 654 + screen_ofx, 590 + screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
	}
	
	private void prologue_img_set(gameSystem.GameLib app, int mode) {
		// Loads the pictures of prologue entry mode into image slots 62 onward, at most KEY_DIR_1
		// of them. Entries of -1 are skipped without using a slot, so the loaded pictures stay
		// packed.
		for(int i = 0, j = 0; i < prologue_img_tbl[mode].Length && j < KEY_DIR_1; i++) {
			if(prologue_img_tbl[mode][i][0] != -1) {
				image_ptn_set_name_png(app, RENTALIN.TEXT.no1429, 62 + j, null, -1, prologue_img_tbl[mode][i][0], KEY_ALL_WORK_IDX);
				j++;
			}
		}
		// Picture state restarts: phase 0 and both indexes -1.
		app.pro_img_pha_idx = 0;
		app.pro_img_idx = -1;
		app.pro_img_old_idx = -1;
	}

	/// <summary>
	/// Deletes all KEY_DIR_1 slots from 62, whatever prologue_img_set loaded.
	/// </summary>
	private void prologue_img_clr(gameSystem.GameLib app) {
		for(int i = 0; i < KEY_DIR_1; i++) {
			image_delete(app, 62 + i);
		}
	}
	
	/// <summary>
	/// Draws a portrait's base pattern, then its face and mouth patterns at offsets from
	/// face_pos_tbl[bup_chr]. alpha_black decides which of the two palette arguments carries
	/// rgb_alpha; the other stays 100.
	/// </summary>
	private void msg_bup_draw(gameSystem.GameLib app,int x,int y, int bup_chr, int base_ptn, int face_type, int mouth_type,int tere_type,int bup_cnt, int rgb_alpha, int alpha_black = 1) {
		int sx,sy;
		int face_ptn, mouth_ptn;
		int pal1, pal2;

		if(alpha_black != 0) {
			pal1 = 100;
			pal2 = rgb_alpha;
		}
		else {
			pal1 = rgb_alpha;
			pal2 = 100;
		}
		
		
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, pal1, pal2, 0, 0, 0, 0, 0, 0);
		
		face_ptn = -1;
		mouth_ptn = -1;
		
		// tere_type overrides the face, with offsets from KEY_DIR_22 + face_type. Otherwise
		// face_type 1 and up uses face_ptn_ofs_tbl[face_type - 1], and 0 draws no face.
		if(tere_type != 0) {
			face_ptn = base_ptn + face_ptn_ofs_tbl[KEY_DIR_22 + face_type];
		}
		else if(face_type > 0) {
			face_ptn = base_ptn + face_ptn_ofs_tbl[face_type - 1];
		}
		if(face_ptn >= 0) {
			sx = x + face_pos_tbl[bup_chr][0];
			sy = y + face_pos_tbl[bup_chr][1];
			
			// When mirrored, the offset counts from the base's right edge. Example: base width
			// 200, offset 50, face width 40 gives sx = x + 110.
			if(shared_data.sprite_hanten_flg == 1) {
				sx = x + get_ptn_width(app,base_ptn) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, face_ptn);
			}
			draw_ptn_sub2(app,face_ptn,sx,sy,100,100,0,pal1,pal2,0,0,0,0,0,0);
		}
		//影の方は60%だけアルファをかける
		if(alpha_black == 0) {
			// This touches only the mouth, since the face is already drawn. Example: rgb_alpha 80
			// becomes 48.
			pal1 = pal1 * 60 / 100;
		}
		// mouth_type 1 and up picks offsets from KEY_DIR_1; 0 draws no mouth.
		if(mouth_type > 0) {
			mouth_ptn = base_ptn + face_ptn_ofs_tbl[KEY_DIR_1 + (mouth_type - 1)];
		}
		if(mouth_ptn >= 0) {
			sx = x + face_pos_tbl[bup_chr][2];
			sy = y + face_pos_tbl[bup_chr][3];
			if(shared_data.sprite_hanten_flg == 1) {
				sx = x + get_ptn_width(app,base_ptn) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, mouth_ptn);
			}
			draw_ptn_sub2(app,mouth_ptn,sx,sy,100,100,0,pal1,pal2,0,0,0,0,0,0);
		}

	}
	
	/*
	 * 会話の立ち絵 (bust-up portraits): positions 0..2 of the message screen. bupOldNum[pos] is the
	 * portrait standing there (0 = none), face_type / mouth_type / tere_type ... its expression, and
	 * bup_name_cod[pos] the speaker (name code) it belongs to; msg_bup_draw draws one of them.
	 */
	int[] bup_name_cod = { -1, -1, -1 };

	// Position codes above 3 stand for (code - 4) % 3, as the %h and %l codes use them; 3 means all.
	private int bup_pos_get(int pos)
	{
		if (pos > 3)	pos = (pos - 4) % 3;
		return pos;
	}

	// Puts portrait no at position pos; no 0 or 99 takes it away. Position 3 takes away every
	// portrait, or only the one at clr_pos when clr_pos is not -1.
	private void bup_set(gameSystem.GameLib app, int no, int pos, int clr_pos) {
		pos = bup_pos_get(pos);
		if(pos < 0 || pos == 3) {
			// With clr_pos given, only the matching position is cleared; bupOldNum[3] is zeroed
			// either way.
			for(int i = 0; i < 3; i++) {
				if(clr_pos == -1 || bup_pos_get(clr_pos) == i) {
					bup_clr(app, i);
				}
			}
			app.bupOldNum[3] = 0;
		}
		else if(no == 0 || no == 99) {
			bup_clr(app, pos);
		}
		else {
			// A new portrait belongs to no speaker until req_name_bust_up names one.
			if(app.bupOldNum[pos] != no) {
				bup_name_cod[pos] = -1;
			}
			app.bupOldNum[pos] = no;
			// As for a repeated %h: a portrait numbered below KEY_DIR_11 becomes the active one.
			if(no < KEY_DIR_11) {
				app.bup_active_pos = (short)pos;
			}
		}
		// Redraw marker, as the callers set it when the portrait stays.
		app.cptDrw |= 0x0201;
	}

	private void bup_clr(gameSystem.GameLib app, int pos) {
		app.bupOldNum[pos] = 0;
		bup_name_cod[pos] = -1;
		if(app.bup_active_pos == pos) {
			app.bup_active_pos = -1;
		}
	}

	// Every clear of the portraits also drops the highlight of the active speaker.
	private void clearUpdateBustupPosition() {
		gameLibWork.bup_active_pos = -1;
		gameLibWork.bup_active_on = 0;
		gameLibWork.bup_active_alpha = 0;
	}

	// Reads the position digit at i and the two-digit portrait number after it ("%h112": position 1,
	// portrait 12). pos and no keep what the caller gave (-1) when those characters are not digits.
	// mode is 1 for the codes of alt_mode; the layout is the same.
	private void changeBustupPosition(gameSystem.GameLib app, string str, int i, ref int pos, ref int no, int mode) {
		if(i < str.Length && str[i] >= '0' && str[i] <= '9') {
			pos = str[i] - '0';
		}
		if(i + 2 < str.Length && str[i + 1] >= '0' && str[i + 1] <= '9' && str[i + 2] >= '0' && str[i + 2] <= '9') {
			no = (str[i + 1] - '0') * 10 + (str[i + 2] - '0');
		}
	}

	// Portrait no at position pos for speaker name_code with its expression (-1 keeps a value). The
	// bup2_ values (a second face laid over the first) reach no drawing code and are not kept.
	private void req_name_bust_up(gameSystem.GameLib app, int name_code, int no, int pos, int face, int mouth, int tere, int face_sub, int mouth_sub,
		int bup2_face, int bup2_ofs_x, int bup2_ofs_y, int bup2_mouth, int bup2_draw_x, int bup2_draw_y) {
		pos = bup_pos_get(pos);
		if(pos < 0 || pos > 2) {
			return;
		}
		if(face != -1)		app.face_type[pos] = (sbyte)face;
		if(mouth != -1)		app.mouth_type[pos] = (sbyte)mouth;
		if(tere != -1)		app.tere_type[pos] = (sbyte)tere;
		if(face_sub != -1)	app.face_sub_type[pos] = (sbyte)face_sub;
		if(mouth_sub != -1)	app.mouth_sub_type[pos] = (sbyte)mouth_sub;
		// bup_set drops bup_name_cod when the number changes, which is why the speaker is written
		// after it.
		if(app.bupOldNum[pos] != no) {
			bup_set(app, no, pos, -1);
		}
		bup_name_cod[pos] = name_code;
	}

	// 1 when a portrait of speaker name_code stands at pos (any position for -1 or 3), else 0.
	private int chk_name_bust_up(gameSystem.GameLib app, int name_code, int pos) {
		pos = bup_pos_get(pos);
		for(int i = 0; i < 3; i++) {
			if((pos == -1 || pos == 3 || pos == i) && app.bupOldNum[i] != 0 && bup_name_cod[i] == name_code) {
				return 1;
			}
		}
		return 0;
	}

	// The speaker's portrait for %N. With no == -1 the speaker's portrait already standing becomes the
	// active one (2), or nothing happens (0); otherwise portrait no is put at pos for the speaker (1).
	private int set_name_bust_up(gameSystem.GameLib app, int name_code, int no, int pos) {
		int i;
		if(no == -1) {
			for(i = 0; i < 3; i++) {
				if(app.bupOldNum[i] != 0 && bup_name_cod[i] == name_code) {
					app.bup_active_pos = (short)i;
					app.bup_active_on = 1;
					return 2;
				}
			}
			return 0;
		}
		i = bup_pos_get(pos);
		if(i < 0 || i > 2) {
			return 0;
		}
		req_name_bust_up(app, name_code, no, i, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
		app.bup_active_pos = (short)i;
		app.bup_active_on = 1;
		return 1;
	}

	private int get_now_world(gameSystem.GameLib app) {
		int[] init_world_tbl = new int[KEY_DIR_27];
		
		// scr_hensu[299] must be below KEY_DIR_27, or the index throws IndexOutOfRangeException.
		return init_world_tbl[app.scr_hensu[299]];
	}
	
	private int world_flg_ride_map_get(gameSystem.GameLib app, int mode) {
		int ret = 0;
		int now_world = get_now_world(app);
		
		// The -1 in row 0 makes mode 0 read 0.
		if(now_world <= 0 && world_ride_map_flg_idx_tbl[mode, now_world] != -1) {
			ret = app.scr_flg[world_ride_map_flg_idx_tbl[mode, now_world]];
		}
		return ret;
	}

	private void world_flg_ride_map_set(gameSystem.GameLib app, int mode, int value) {
		int now_world = get_now_world(app);
		
		if(now_world <= 0 && world_ride_map_flg_idx_tbl[mode, now_world] != -1) {
			// value is truncated to sbyte.
			app.scr_flg[world_ride_map_flg_idx_tbl[mode, now_world]] = (sbyte)value;
		}
	}
	
	private short world_ride_pos_get(gameSystem.GameLib app, int mode, int pos_mode) {
		short ret = 0;
		int now_world = get_now_world(app);
		
		if(now_world <= 0) {
			// pos_mode 0 and 1 read row mode * 2 + pos_mode from scr_hensu; pos_mode 2 reads row 6
			// + mode from scr_flg. Example: mode 1 with pos_mode 1 gives row 3, scr_hensu[94];
			// mode 1 with pos_mode 2 gives row 7, scr_flg[KEY_DIR_26]. Rows stop at 8, so mode
			// runs 0..2 here.
			if(pos_mode != 2) {
				if(world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world] != -1) {
					ret = app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world]];
				}
			}
			else {
				if(world_ride_pos_idx_tbl[6 + mode, now_world] != -1) {
					ret = app.scr_flg[world_ride_pos_idx_tbl[6 + mode, now_world]];
				}
			}
		}
		return ret;
	}
	
	private void world_ride_pos_set(gameSystem.GameLib app, int mode, int pos_mode, int value) {
		int now_world = get_now_world(app);
		
		if(now_world <= 0) {
			if(pos_mode != 2) {
				if(world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world] != -1) {
					// value is truncated to short here, and to sbyte for the facing.
					app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world]] = (short)value;
				}
			}
			else {
				if(world_ride_pos_idx_tbl[6 + mode, now_world] != -1) {
					app.scr_flg[world_ride_pos_idx_tbl[6 + mode, now_world]] = (sbyte)value;
				}
			}
		}
	}
	
	private void map_name_floor_chk(gameSystem.GameLib app, int place) {
		// 999 counts as 0. map_name_floor_flg becomes place only for a place above 0 whose
		// map_floor_tbl row has a nonzero first entry or more than one entry; otherwise it is -1.
		if(place == 999) {
			place = 0;
		}
		app.map_name_floor_flg = -1;
		if(place > 0) {
			if(map_floor_tbl[place][0] != 0 || map_floor_tbl[place].Length > 1) {
				app.map_name_floor_flg = place;
			}
		}
	}

	private int warp_list_make(gameSystem.GameLib app, short[] list, int mode) {
		int i, idx2;
		int list_max = 0;
		int now_world = get_now_world(app);
		
		for(i = 0; i < mini_map_town_point[now_world].Length; i++) {
			for(idx2 = 0; idx2 < 2; idx2++) {
				// Each town point tests up to two bit numbers from map_bit_tbl, skipping negative
				// ones. The first set bit (bit number + 1, read by sint_bit_get from scr_hensu 312
				// with 3) adds the point, and the break keeps it from being added twice. list must
				// have room for every point; returns the count.
				if(map_bit_tbl[mini_map_town_point[now_world][i]][idx2] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[now_world][i]][idx2] + 1) != 0) {
					list[list_max] = (short)mini_map_town_point[now_world][i];
					if(mode == 0) {
						// Only mode 0 also fills the menu page with the town names.
						app.menu_one_page_data[list_max] = mini_map_str[mini_map_town_point[now_world][i]];
					}
					list_max++;
					break;
				}
			}
		}
		
		return list_max;
	}
	
	//移動速度の更新
	private void move_spd_up_chk(gameSystem.GameLib app) {
		// cel_move_cnt is 2 while soubi_kouka_chk(app, -1, 166) is nonzero. On the step back from
		// 2 it becomes 4 and nuru_chk_tbl returns to nuru_chk_tbl_base; a count already at 4 is
		// left alone.
		if(cel_move_cnt == 2 && soubi_kouka_chk( app, -1, 166 ) == 0) {
			cel_move_cnt = 4;
			nuru_chk_tbl = nuru_chk_tbl_base;
		}
		if(soubi_kouka_chk( app, -1, 166 ) != 0) {
			cel_move_cnt = 2;
		}
	}
	
	//今使用しているサブウィンドウを表示する
	private void sub_window_draw( gameSystem.GameLib app, int x, int y, int width, int mode ) {
		int[] ptn_idx_tbl = new int[]{
			244,
			250,
			253,
		};
		
		int ofs, ptn;
		
		ptn = ptn_idx_tbl[mode];
		ofs = get_ptn_width( app, ptn );
		
		draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2f(app, ptn + 1, x + ofs, y, ((float)width - (float)ofs*2) / ((float)get_ptn_width(app, ptn + 1)), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, ptn + 2, x + width - ofs, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
	}
	
	private void bg_init(gameSystem.GameLib app) {
		// bg_num 0 means no background is loaded.
		app.bg_num = 0;
		for(int i = 0; i < KEY_DIR_16; i++) {
			app.bg_act_koma[i] = 0;
		}
	}
	
	private void bg_set(gameSystem.GameLib app, int num) {
		// num is 1-based (image KEY_DIR_ANA_ALL + num - 1). The picture is reloaded only when num
		// differs from bg_num, while bit 21 of cptDrw is set on every call; 0 clears the
		// background.
		if(num != 0) {
			int idx = num - 1;
			if(app.bg_num != num) {
				image_delete(app, KEY_DIR_29);
				image_ptn_set_name_png(app, RENTALIN.TEXT.no1430, KEY_DIR_29, btbg00_ptn, 3159, KEY_DIR_ANA_ALL + idx, KEY_ALL_WORK_IDX);
				
				app.bg_num = num;
			}
			app.cptDrw |= (1 << 21);
		}
		else {
			bg_clr( app );
		}
	}

	private void bg_clr(gameSystem.GameLib app) {
		// bg_num 0 makes the next bg_set reload the picture.
		image_delete(app, KEY_DIR_29);
		app.bg_num = 0;
		app.cptDrw &= ~(1 << 21);
	}
	
	private int now_submarine_chk( gameSystem.GameLib app ) {
		int flg = 0;
		// Returns 1 on map 99. It returns 2 at the player's position on map KEY_DIR_6 in stop
		// areas up to 2, 4 or 5, and on map KEY_DIR_14 in areas up to 1, 3, 4 or 6; otherwise 0.
		// map_stop_area_chk gives -1 for no area.
		if(app.scr_hensu[299] == 99) {
			flg = 1;
		}
		else if(app.scr_hensu[299] == KEY_DIR_6) {
			int area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], -1);
			if(area != -1) {
				if(area <= 2 || area == 4 || area == 5) {
					flg = 2;
				}
			}
		}
		else if(app.scr_hensu[299] == KEY_DIR_14) {
			int area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], -1);
			if(area != -1) {
				if(area <= 1 || area == 3 || area == 4 || area == 6) {
					flg = 2;
				}
			}
		}
		return flg;
	}
	
	private int medal_compare(gameSystem.GameLib app, int chk_num, int mode) {
		int ret;
		// mode 0 compares the value held in scr_hensu 255 and 1249 with chk_num, any other mode
		// the one in 1262 and 1263, and returns sint_cmp2's result.
		if(mode == 0) {
			ret = sint_cmp2( app, app.scr_hensu, 255, 1249, chk_num );
		}
		else {
			ret = sint_cmp2( app, app.scr_hensu, 1262, 1263, chk_num );
		}
		return ret;
	}
	
	private void medal_add(gameSystem.GameLib app, int num, int mode) {
		if(mode == 0) {
			sint_add2(app, app.scr_hensu, 255, 1249, num);
			// On a gain, each item 568 held adds num again; losses are not multiplied. Example:
			// num 5 with two held gives 5 + 10 = 15.
			if(num > 0 && get_have_item_num( app, 568, 1, 0 ) > 0) {
				sint_add2(app, app.scr_hensu, 255, 1249, num * get_have_item_num( app, 568, 1, 0 ));
			}
			// The result is clamped to 0..9999.
			if(sint_cmp2(app, app.scr_hensu, 255, 1249, 9999) >= 0) {
				sint_set2(app, app.scr_hensu, 255, 1249, 9999);
			}
			else if(sint_cmp2(app, app.scr_hensu, 255, 1249, 0) < 0) {
				sint_set2(app, app.scr_hensu, 255, 1249, 0);
			}
		}
		else {
			sint_add2(app, app.scr_hensu, 1262, 1263, num);
			if(num > 0 && get_have_item_num( app, 568, 1, 0 ) > 0) {
				sint_add2(app, app.scr_hensu, 1262, 1263, num * get_have_item_num( app, 568, 1, 0 ));
			}
			if(sint_cmp2(app, app.scr_hensu, 1262, 1263, 9999) >= 0) {
				sint_set2(app, app.scr_hensu, 1262, 1263, 9999);
			}
			else if(sint_cmp2(app, app.scr_hensu, 1262, 1263, 0) < 0) {
				sint_set2(app, app.scr_hensu, 1262, 1263, 0);
			}
		}
	}
	
	private void medal_set(gameSystem.GameLib app, int num, int mode) {
		if(mode == 0) {
			// Unlike medal_add, no clamp is applied here.
			sint_set2(app, app.scr_hensu, 255, 1249, num);
		}
		else {
			sint_set2(app, app.scr_hensu, 1262, 1263, num);
		}
	}
	
	private int custom_sozai_compare(gameSystem.GameLib app, int chk_num, int mode) {
		int ret;
		if(mode == 0) {
			// Returns the stored count minus chk_num, so above 0 means more is held; mode 0 reads
			// 3575, any other mode 3576.
			ret = app.scr_hensu[3575] - chk_num;
		}
		else {
			ret = app.scr_hensu[3576] - chk_num;
		}
		return ret;
	}
	
	//素材マスターの入手・消費
	private void custom_sozai_add(gameSystem.GameLib app, int num, int mode) {
		if(mode == 0) {
			// num is cast to short and the sum is stored back as a short before the 0..9999 clamp,
			// so the clamp sees a 16-bit value.
			app.scr_hensu[3575] += (short)num;
			if(app.scr_hensu[3575] > 9999) {
				app.scr_hensu[3575] = 9999;
			}
			else if(app.scr_hensu[3575] < 0) {
				app.scr_hensu[3575] = 0;
			}
		}
		else {
			app.scr_hensu[3576] += (short)num;
			if(app.scr_hensu[3576] > 9999) {
				app.scr_hensu[3576] = 9999;
			}
			else if(app.scr_hensu[3576] < 0) {
				app.scr_hensu[3576] = 0;
			}
		}
	}
	
	//素材マスターの入手
	private void custom_sozai_set(gameSystem.GameLib app, int num, int mode) {
		if(mode == 0) {
			// The same clamp applies to a set; num is truncated to short first.
			app.scr_hensu[3575] = (short)num;
			if(app.scr_hensu[3575] > 9999) {
				app.scr_hensu[3575] = 9999;
			}
			else if(app.scr_hensu[3575] < 0) {
				app.scr_hensu[3575] = 0;
			}
		}
		else {
			app.scr_hensu[3576] = (short)num;
			if(app.scr_hensu[3576] > 9999) {
				app.scr_hensu[3576] = 9999;
			}
			else if(app.scr_hensu[3576] < 0) {
				app.scr_hensu[3576] = 0;
			}
		}
	}
	
	private int prologue_skip_chk( gameSystem.GameLib app ) {
		int ret = 0;

		// Returns 1 only when scr_flg[137] is 0, scr_hensu[3] is 4 or KEY_DIR_8, scr_msg_idx is
		// not -1, rireki_disp_flg and mes_worp_flg are 0, and scr_hensu[276] is 0.
		if(app.scr_flg[137] == 0) {
			if( app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8) {
				if(	app.scr_msg_idx != -1 && app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 ) {
					ret = 1;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// SP of character chr (scr_hensu[410 + chr]).
	/// </summary>
	int get_chr_sp(GameLib app, int chr) {
		if(chr < 0) {
			return 0;
		}
		return app.scr_hensu[410 + chr];
	}

	/// <summary>
	/// Adds add (negative to spend) to the SP of character chr, kept within 0 and its full SP: the
	/// three stored parts plus the bonus, the sum the full recovery of message code no717 sets.
	/// </summary>
	void add_chr_sp(GameLib app, int chr, int add) {
		if(chr < 0) {
			return;
		}
		// The full SP is recomputed on each call. Example: SP 30 with a full SP of 50 gives 0 for
		// add -40 and 50 for add +40.
		int max = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr] + get_uno_para(app, chr, 9, 0);
		int sp = app.scr_hensu[410 + chr] + add;
		if(sp > max) {
			sp = max;
		}
		if(sp < 0) {
			sp = 0;
		}
		app.scr_hensu[410 + chr] = (short)sp;
	}

	/// <summary>
	/// One use of skill skl_no by the member in party slot idx: the skill's level
	/// (scr_hensu[25603 + chr * 200 + skill], GetSkillLevel) may rise by one, with a chance of
	/// 1 in (10 + level), up to GetSkillLevelMax. Unlearned skills (level 0) do not grow.
	/// </summary>
	void bskill_exp_add(GameLib app, int idx, int skl_no) {
		// idx is a party slot 0..5, and skl_no stays below 200, the stride of each character's
		// block. Example: character 2, skill 15 gives scr_hensu[26018].
		if(idx < 0 || idx >= 6 || skl_no < 0 || skl_no >= 200) {
			return;
		}
		int chr = app.scr_hensu[269 + idx];
		if(chr < 0) {
			return;
		}
		int lv = app.scr_hensu[25603 + chr * 200 + skl_no];
		if(lv <= 0 || lv >= GetSkillLevelMax(skl_no)) {
			return;
		}
		// Example: level 2 rises only when srnd(app) % 12 is 0.
		if(srnd(app) % (10 + lv) == 0) {
			app.scr_hensu[25603 + chr * 200 + skl_no] = (short)(lv + 1);
		}
	}
}
