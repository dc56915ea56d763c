/*
 * Resolves a steal skill against one battler and picks the pop-up effects of stolen or dropped
 * items. skill_steal_set reads the current skill's row of skill_data_tbl to set the success
 * percent, the number of attempts and the item slot each attempt aims at: enemy slots 0 to 2 hold
 * monster_dat_tbl columns 16 to 18, and slot 3 is the medal of mode 2. A taken slot is marked in
 * steal_end_chk, so while that flag stays set the slot gives nothing. Each attempt writes one
 * entry of steal_msg, steal_item_no and steal_wep_set_idx at steal_msg_idx and then advances it.
 * Won weapons go through btl_wep_get, medals and materials through their own counters, and other
 * items into the stock; the pop-up comes from drop_item_efe_no_get or steal_item_efe_no_get.
 */
using UnityEngine;
using RENTALIN;
/*
 * system ゲームシステム処理 
 */

public partial class gameSystem {
	private short[,] sub_quest_mon_cnt = new short[0, 8];		// content not in the project; sized to the indexes read: rows looped by GetLength(0), columns 0..7
	private int[] tag_idx;

	/// <summary>
	/// idx is the battler aimed at, and only enemies (idx &gt;= btl_ply_max) can be robbed; their
	/// per-enemy tables are read at row idx - btl_ply_max. mode 2 takes only the medal slot 3, and
	/// every other mode chooses among slots 0 to 2. Skill column 11 (sta_ef) and column 12 (TR)
	/// bias that choice, and column 13 can override both.
	/// </summary>
	void skill_steal_set( GameLib app, int idx, int mode ) {
		///==============================================
		//ぬすむ
		///==============================================
		int tvl = KEY_DIR_11;
		// Number of attempts in this call; each one rolls separately and uses up its own message
		// slot.
		int al=1;
		// Second threshold of the slot roll: proc_chk below 80 aims at slot 0, below keisu at slot
		// 1, anything higher at slot 2.
		int keisu = 95;
		int end_chk = 0;
		int i;
		int ii;
		int proc_chk = 0;
		// sta_ef 1 and 2 add random chances of forcing slot 1 (manb) or slot 2 (bton); 4 gives
		// three sure attempts; 0 lets the slot 0 test pass without the 80 threshold.
		int sta_ef = skill_data_tbl[ app.skillIdxSta][11];
		// TR 2 always forces slot 1, TR 3 aims two attempts at slots 1 then 2, and TR 4 aims three
		// attempts at slots 0, 1, 2 in order.
		int TR = skill_data_tbl[ app.skillIdxSta][12];
		bool manb = false;bool bton = false;
		
		///============================
		///盗み判定 盗めない・通常盗み・連続盗み・頭脳盗み　ステータスデータ変更
		///============================
		if( skill_data_tbl[ app.skillIdxSta][13] == 99 ) {
			// Column 13 value 99 makes the roll certain but keeps the skill's own sta_ef and TR.
			tvl = 100;
		}else if( skill_data_tbl[ app.skillIdxSta][13] == 98 ) {
			// Values 98, 97 and 96 replace sta_ef and TR with fixed pairs and also clear mode 2,
			// so these skills never take the medal slot.
			sta_ef = 0 ;
			mode = 0;
			TR = 0;
		}else if( skill_data_tbl[ app.skillIdxSta][13] == 97 ) {
			sta_ef = 3;
			mode = 0;
			TR = 2;
		}else if( skill_data_tbl[ app.skillIdxSta][13] == 96 ) {
			sta_ef = 5 ;
			mode = 0;
			TR = 0;
		}
		///============================
		///連続盗み判定
		///============================
		if( mode != 2 && sta_ef == 4 ) {
			// Tested before TR, so a skill with sta_ef 4 gets three attempts even when TR is 3.
			al = 3;
			tvl = 100;
		}else if( TR == 3 ) {
			tvl = 100;
			al = 2;
		}
				
		///============================
		///盗み成功率判定
		///============================
		if( app.btl_act_que_tbl[0] < app.btl_ply_max ) {
			// Only a player actor gets these bonuses, and only a player actor has tvl capped at
			// 100. The weapon parameter counts only when positive, while equipment effect 173
			// counts when nonzero, so a negative value lowers the chance.
			i = get_wep_param_chk_chr( app, (int)app.scr_hensu[269+ app.btl_act_que_tbl[0]], KEY_DIR_28);
			if( i > 0 ) {
				tvl += i;
			}
			i = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 173 );
			if( i != 0 ) {
				tvl += i;
			}
			if( tvl > 100 ) tvl = 100;
		}
		
		
		///============================
		///盗み発動
		///============================
		for( int loop = 0; loop < al; loop++ ) {
			// At most 16 entries per turn; once steal_msg_idx reaches 16, further attempts do
			// nothing at all.
			if( app.steal_msg_idx < 16 ) {
				// Default failure text; every branch below that gets something or shows a named
				// message overwrites it.
				app.steal_msg[ app.steal_msg_idx] = RENTALIN.TEXT.no2259;//"盗めなかった";
				// ii records a slot found already taken (0, 1 or 2); -1 means none.
				ii = -1;
				if( idx >= app.btl_ply_max  ) {
					// The roll is made while any of the four slots, the medal slot included, is
					// still free.
					if( !app.steal_end_chk[idx - app.btl_ply_max ][0]|| !app.steal_end_chk[idx - app.btl_ply_max ][1] 
						|| !app.steal_end_chk[idx - app.btl_ply_max ][2]|| !app.steal_end_chk[idx - app.btl_ply_max ][3] ) {
						if( srnd( app )%100 < tvl ){
							// Slot roll 0..99 made before the forced-slot flags. Example: proc_chk
							// 85 with no flags set is not below 80 but is below 95, so slot 1 is
							// tried.
							proc_chk = srnd(app)%100;
							if( mode != 2 ) {
							// The flags are set only when the roll of tvl has succeeded, so no
							// forced slot comes from a failed attempt.
							if( sta_ef == 1 ) {
								if( srnd( app )%100 < KEY_DIR_11 ) {
									manb = true;
								}
							}else if( sta_ef == 2 ) {
								if( srnd( app )%100 < KEY_DIR_1 ) {
									bton = true;
								}else if( srnd( app )%100 < KEY_DIR_11 ) {
									manb = true;
								}
							}
							// A TR rule is applied after the sta_ef chances and can override them;
							// TR 3 and 4 clear both flags first.
							if( TR == 2 ) {
								manb = true;
							}else if( TR == 3 ) {
								bton = manb = false;
								if( loop == 0 ) {
									manb = true;
								}else {
									bton = true;
								}
							}else if( TR == 4 ) {
								bton = manb = false;
								if( loop == 0 ) {
									// A proc_chk of 0 passes the slot 0 test, so the first TR 4
									// attempt aims at slot 0.
									proc_chk = 0;
								}else if( loop == 1 ) {
									manb = true;
								}else if( loop == 2 ) {
									bton = true;
								}
							}
							}
							// -1 means nothing was taken; the result branch below tests this
							// value.
							app.steal_item_no[app.steal_msg_idx] = -1;
							if( mode == 2 ) {//盗みから奪う
								if( !app.steal_end_chk[idx - app.btl_ply_max ][3] ) {
									app.steal_item_no[app.steal_msg_idx] = (short)96;
									// The 1-in-1000 roll swaps item 96 for 97; the medal branch
									// further down then adds to the other medal counter.
									if( srnd( app )%1000 == 0 ) {
										app.steal_item_no[app.steal_msg_idx] = (short)97;
									}
									app.steal_end_chk[idx - app.btl_ply_max ][3] = true;
									end_chk = 0;
									efe_pos_set( app, idx, 0 );
									effect_request2( drop_item_efe_no_get( app, app.steal_item_no[app.steal_msg_idx] , 0)
													, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
													, idx+1 ,0
													, btl_efe_size_get( app, idx )
													, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
									);
								}
							}else {
								// The slot tests run in order 0, 1, 2. bton wins over manb, and
								// either flag skips slot 0 whatever proc_chk is.
								if( ( proc_chk < 80 || sta_ef == 0 ) && !manb && !bton ) {
									if( !app.steal_end_chk[idx - app.btl_ply_max ][0] && app.monster_dat_tbl[idx - app.btl_ply_max ][16] != -1 ) {
										app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][16];
										app.steal_end_chk[idx - app.btl_ply_max ][0] = true;
										end_chk = 0;
										efe_pos_set( app, idx, 0 );
										effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[idx - app.btl_ply_max ][16] , 0)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,0
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}else if( app.steal_end_chk[idx - app.btl_ply_max ][0] == false && app.monster_dat_tbl[idx - app.btl_ply_max ][16] == -1 ){
										// A free slot 0 with no fixed item is filled from
										// drop_item_randam_get. Slot 2 has no such fallback, so an
										// empty column 18 gives nothing.
										app.steal_item_no[app.steal_msg_idx] = (short)drop_item_randam_get( app, app.scr_hensu[317], 0 );
										app.steal_end_chk[idx - app.btl_ply_max ][0] = true;
										end_chk = 0;
										efe_pos_set( app, idx, 0 );
										effect_request2( drop_item_efe_no_get( app, app.steal_item_no[app.steal_msg_idx] , 0)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,0
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}else if( app.steal_end_chk[idx - app.btl_ply_max ][0] == true ){
										// The slot was already taken: nothing is stored, and the
										// -1 result leads to the miss pop-up further down.
										ii = 0;
									}
								}else if( ( proc_chk < keisu || manb ) && !bton ) {
									if( !app.steal_end_chk[idx - app.btl_ply_max ][1] && app.monster_dat_tbl[idx - app.btl_ply_max ][17] != -1 ) {
										app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][17];
										app.steal_end_chk[idx - app.btl_ply_max ][1] = true;
										end_chk = 1;
										efe_pos_set( app, idx, 0 );
										// The pop-ups of slots 1 and 2 wait loop*5 frames, so
										// repeated attempts do not overlap; slot 0 always starts
										// at once.
										effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[idx - app.btl_ply_max ][17] , 1)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,loop*5
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}else if( app.steal_end_chk[idx - app.btl_ply_max ][1] == false && app.monster_dat_tbl[idx - app.btl_ply_max ][17] == -1 ){
										app.steal_item_no[app.steal_msg_idx] = (short)drop_item_randam_get( app, app.scr_hensu[317], 1 );
										app.steal_end_chk[idx - app.btl_ply_max ][1] = true;
										end_chk = 1;
										efe_pos_set( app, idx, 0 );
										effect_request2( drop_item_efe_no_get( app, app.steal_item_no[app.steal_msg_idx] , 1)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,loop*5
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}else if( app.steal_end_chk[idx - app.btl_ply_max ][1] == true ){
										ii = 1;
									}
								}else {
									if( !app.steal_end_chk[idx - app.btl_ply_max ][2] && app.monster_dat_tbl[idx - app.btl_ply_max ][18] != -1 ) {
										app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][18];
										app.steal_end_chk[idx - app.btl_ply_max ][2] = true;
										end_chk = 2;
										efe_pos_set( app, idx, 0 );
										effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[idx - app.btl_ply_max ][18] , 2)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,loop*5
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}else if( app.steal_end_chk[idx - app.btl_ply_max ][2] == true ){
										// A free slot 2 whose column is -1 sets neither an item
										// nor ii.
										ii = 2;
									}
								}
							}
							///============================
							///盗んだ結果メッセージ登録
							///============================
							if( app.steal_item_no[app.steal_msg_idx] != -1 ) {
								// proc_chk is reused from here on: 1 means the item really went
								// into the player's stock and should count for quests.
								proc_chk = 0;
								
								///============================
								///武器獲得
								///============================
								if( app.steal_item_no[app.steal_msg_idx] >= 100 && app.steal_item_no[app.steal_msg_idx] < 220 ) {
									// Item numbers 100..219 are weapons; with the weapon list full
									// only the failure message is set, and the item is not kept.
									if( get_have_wep_num( app) < get_now_wep_have_max( app) ) {
										// end_chk still holds the slot number, so a weapon from
										// slot 2 comes at the enemy's level plus 2.
										app.steal_wep_set_idx[app.steal_msg_idx] = (short)btl_wep_get( app ,app.steal_item_no[app.steal_msg_idx], (int)app.btl_emy_lv[idx - app.btl_ply_max], end_chk );
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2260, get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 0) );
										Update_Counter( app, (int)QUEST_GLOBAL.COUNTER.getToBukiCounter, 1);
										proc_chk = 1;
									}else{
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2261, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}
								}
								///============================
								///メダル獲得
								///============================
								else if( app.steal_item_no[app.steal_msg_idx] == 96 || app.steal_item_no[app.steal_msg_idx] == 97 ) {
									end_chk = 0;
									if( app.steal_item_no[app.steal_msg_idx] == 97 ) {
										end_chk = 1;
									}
									// end_chk now selects the counter: 0 for item 96, 1 for item
									// 97. A compare result of 0 or more against 9999 leaves the
									// counter unchanged and only sets the message.
									if( medal_compare( app, 9999, end_chk ) >= 0 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2262, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}else {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2263, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
										medal_add( app, (int)get_have_item_num( app, 47, 0, 0)+1, end_chk );
										proc_chk = 1;
									}
								}
								///============================
								///素材強化素獲得
								///============================
								else if( app.steal_item_no[app.steal_msg_idx] == 93 || app.steal_item_no[app.steal_msg_idx] == 94 ) {
									end_chk = 0;
									if( app.steal_item_no[app.steal_msg_idx] == 94 ) {
										end_chk = 1;
									}
									// Same cap rule for the two material counters, items 93 and
									// 94.
									if( custom_sozai_compare( app, 9999, end_chk ) >= 0 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2264, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}else {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2265, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
										custom_sozai_add( app, 1, end_chk );
										proc_chk = 1;
									}
								}
								///============================
								///それ以外獲得品
								///============================
								else if( get_have_item_num( app, app.steal_item_no[app.steal_msg_idx], 0, 0) < 99 ) {
									// An item is added only while fewer than 99 are held; at 99
									// only the message is set.
									item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
									// Skill column 8 value 207 picks a second set of messages here
									// and in every branch below; those branches then skip the
									// effect.
									if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2266, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}else {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2267, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}
									proc_chk = 1;
								}else {
									if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2268, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}else {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2269, item_nam_tbl[ app.steal_item_no[app.steal_msg_idx] ]);
									}
								}
								///============================
								///盗み討伐集計
								///============================
								if( proc_chk != 0 ) {
									// Each row of sub_quest_mon_cnt is checked in turn. It counts
									// when flag column 1 is 1, column 7 is -1 or matches
									// scr_hensu[260], column 5 is 2 and column 4 equals the item.
									// Column 6 then picks scr_hensu or scr_flg, and the counter at
									// index column 3 is raised toward the cap in column 2.
									for( end_chk = 0; end_chk < sub_quest_mon_cnt.GetLength( 0 ); end_chk++ ) {
										if( app.scr_flg[ sub_quest_mon_cnt[ end_chk,1] ] == 1 ) {
											if( sub_quest_mon_cnt[ end_chk, 7] == -1 || app.scr_hensu[ 260] == sub_quest_mon_cnt[ end_chk, 7]) {
												if( sub_quest_mon_cnt[ end_chk, 5] == 2 ) {
													if( app.steal_item_no[app.steal_msg_idx] == sub_quest_mon_cnt[ end_chk, 4] ) {
														if( sub_quest_mon_cnt[ end_chk, 6] == 0 ) {
															if( app.scr_hensu[ sub_quest_mon_cnt[ end_chk, 3] ] < sub_quest_mon_cnt[ end_chk, 2] ) {
																app.scr_hensu[ sub_quest_mon_cnt[ end_chk, 3] ]++;
															}
														}else {
															if( app.scr_flg[ sub_quest_mon_cnt[ end_chk, 3] ] < sub_quest_mon_cnt[ end_chk, 2] ) {
																app.scr_flg[ sub_quest_mon_cnt[ end_chk, 3] ]++;
															}
														}
													}
												}
											}
										}
									}
								}
							}else if( mode == 2 ) {
								// mode 2 ends up here when the medal slot was already taken.
								efe_pos_set( app, idx, 0 );
								effect_request2( steal_item_efe_no_get( app, 96, 1)
												, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
												, idx+1 ,loop*5
												, btl_efe_size_get( app, idx )
												, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
								);
							}else if( TR != 4 ) {
								// Outside TR 4, an attempt that took nothing shows what it aimed
								// at: slot 0 for TR 0, slot 1 otherwise, with the empty pop when
								// that slot is free of items or already taken.
								if( app.monster_dat_tbl[idx - app.btl_ply_max ][16] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max ][17] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max ][18] != -1 ) {
									if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2270, emy_name_get( app, idx ) );
									}else {
										efe_pos_set( app, idx, 0 );
										// proc_chk now holds the item number the effect displays.
										if( TR == 0 ) {
											proc_chk = app.monster_dat_tbl[idx - app.btl_ply_max ][16];
											if( proc_chk == -1 || app.steal_end_chk[idx - app.btl_ply_max ][0] ) {
												ii = 0;
											}
										}else {
											proc_chk = app.monster_dat_tbl[idx - app.btl_ply_max ][17];
											if( proc_chk == -1 || app.steal_end_chk[idx - app.btl_ply_max ][1] ) {
												ii = 1;
											}
										}
										if( ii == -1 ) {
											effect_request2( steal_item_efe_no_get( app, proc_chk, 0 )
															, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
															, idx+1 ,loop*5
															, btl_efe_size_get( app, idx )
															, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
											);
										}else {
											///空っぽ
											effect_request2( steal_item_efe_no_get( app, proc_chk, 1 )
															, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
															, idx+1 ,loop*5
															, btl_efe_size_get( app, idx )
															, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
											);
										}
									}
								}else {
									if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
										app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2271, emy_name_get( app, idx ) );
									}else {
										efe_pos_set( app, idx, 0 );
										// Without any fixed item, the empty pop is chosen by item
										// 0 for TR 0 and by item 96 otherwise;
										// steal_item_efe_no_get gives the empty pop in both cases.
										if( TR == 0 ) {
											proc_chk = 0;
										}else {
											proc_chk = 96;
										}
										
										
										//効果無し
										effect_request2( steal_item_efe_no_get( app, proc_chk ,1)
														, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
														, idx+1 ,loop*5
														, btl_efe_size_get( app, idx )
														, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
										);
									}
								}
							}else {
								efe_pos_set( app, idx, 0 );
								//効果無し
								effect_request2( steal_item_efe_no_get( app, 0 ,1)
												, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
												, idx+1 ,loop*5
												, btl_efe_size_get( app, idx )
												, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
								);
							}
						}else {
							if( mode == 2 ) {
								if( app.steal_end_chk[idx - app.btl_ply_max ][3] ) {
									efe_pos_set( app, idx, 0 );
									effect_request2( steal_item_efe_no_get( app, 1 , 1)
													, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
													, idx+1 ,loop*5
													, btl_efe_size_get( app, idx )
													, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
									);
								}else {
									efe_pos_set( app, idx, 0 );
									effect_request2( steal_item_efe_no_get( app, 1, 0 )
													, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
													, idx+1 ,loop*5
													, btl_efe_size_get( app, idx )
													, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
									);
								}
							}else if( app.monster_dat_tbl[idx - app.btl_ply_max ][16] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max ][17] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max ][18] == -1 ) {
								// An enemy with no fixed item has slots 0 to 2 marked as taken
								// after a failed roll, so later attempts on it can reach only the
								// medal slot.
								app.steal_end_chk[idx - app.btl_ply_max ][0] = true;
								app.steal_end_chk[idx - app.btl_ply_max ][1] = true;
								app.steal_end_chk[idx - app.btl_ply_max ][2] = true;
								if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
									app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2272, emy_name_get( app, idx ) );
								}else {
									efe_pos_set( app, idx, 0 );
									if( TR == 0 ) {
										proc_chk = 0;
									}else {
										proc_chk = 96;
									}
									
									//効果無し
									effect_request2( steal_item_efe_no_get( app, proc_chk, 1 )
													, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
													, idx+1 ,loop*5
													, btl_efe_size_get( app, idx )
													, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
									);
								}
							}else {
								if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
									app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2273, emy_name_get( app, idx ) );
								}else {
									efe_pos_set( app, idx, 0 );
									end_chk = 0;
									// A failed roll shows the aimed item; end_chk 1 turns it into
									// the empty pop when that slot is already taken.
									if( TR == 0 ) {
										proc_chk = app.monster_dat_tbl[idx - app.btl_ply_max ][16];
										if( app.steal_end_chk[idx - app.btl_ply_max ][0] ) {
											end_chk = 1;
										}
									}else {
										proc_chk = app.monster_dat_tbl[idx - app.btl_ply_max ][17];
										if( app.steal_end_chk[idx - app.btl_ply_max ][1] ) {
											end_chk = 1;
										}
									}
									effect_request2( steal_item_efe_no_get( app, proc_chk , end_chk)
													, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
													, idx+1 ,loop*5
													, btl_efe_size_get( app, idx )
													, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
									);
								}
							}
						}
					}else {
						// All four slots were taken.
						if( skill_data_tbl[ app.skillIdxSta][8] == 207 ) {
							app.steal_msg[ app.steal_msg_idx] = string.Format(RENTALIN.TEXT.no2274, emy_name_get( app, idx ) );
						}else {
							efe_pos_set( app, idx, 0 );
							effect_request2( steal_item_efe_no_get( app, 0, 1 )
											, app.efe_pos[ 0], app.efe_pos[ 1], app.efe_pos[ 2]
											, idx+1 ,loop*5
											, btl_efe_size_get( app, idx )
											, tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx )
							);
						}
					}
				}else {
					// The target is a player, so nothing is rolled and only this message is set.
					app.steal_msg[ app.steal_msg_idx] = RENTALIN.TEXT.no2275;
				}
				// Advanced after every attempt on a target, success or not, so the result arrays
				// line up with the attempts.
				app.steal_msg_idx++;
			}
		}
	}

	///============================
	///ドロップ・盗みの表示エフェクト
	///============================
	// Effect numbers of the item pop-ups, this project's own numbering after the shade effects
	// 437-440: an item of tier 0, 1, 2 (441-443), a weapon (444), a medal or material (445), the
	// empty pop of a slot with nothing left (446).
	const int DROP_EFE_ITEM = 441;
	const int DROP_EFE_WEP = 444;
	const int DROP_EFE_MEDAL = 445;
	const int DROP_EFE_EMPTY = 446;

	/// <summary>
	/// Pop-up effect of item_no coming out of an enemy at tier (0 common, 1 rare, 2 rarest). -1
	/// (nothing) gives the empty pop.
	/// </summary>
	int drop_item_efe_no_get( GameLib app, int item_no, int tier ) {
		// The tests run in this order: nothing, weapon range 100..219, the four medal and material
		// numbers, and last the tiered item pop-ups.
		if( item_no < 0 ) {
			return DROP_EFE_EMPTY;
		}
		if( item_no >= 100 && item_no < 220 ) {
			return DROP_EFE_WEP;
		}
		if( item_no == 96 || item_no == 97 || item_no == 93 || item_no == 94 ) {
			return DROP_EFE_MEDAL;
		}
		// Out-of-range tiers are clamped. Example: item 50 at tier 5 is clamped to tier 2 and
		// gives 443.
		if( tier < 0 ) {
			tier = 0;
		} else if( tier > 2 ) {
			tier = 2;
		}
		return DROP_EFE_ITEM + tier;
	}

	/// <summary>
	/// Effect of a steal attempt aimed at item_no: mode 0 shows that item (as a tier 0 drop), mode
	/// 1 the empty pop of a slot already taken or holding nothing.
	/// </summary>
	int steal_item_efe_no_get( GameLib app, int item_no, int mode ) {
		if( mode != 0 ) {
			return DROP_EFE_EMPTY;
		}
		return drop_item_efe_no_get( app, item_no, 0 );
	}

	/// <summary>
	/// Random drop of encounter group grp at tier: one of the fixed tier items (monster_dat_tbl
	/// column 16 + tier) of the enemies of this battle, picked at random; -1 when none has one, for a
	/// tier outside 0..2 or without a group.
	/// </summary>
	int drop_item_randam_get( GameLib app, short grp, int tier ) {
		// Holds at most four candidates, and the scan stops at the fourth, so later enemies are
		// never picked.
		int[] cand = new int[4];
		int num = 0;
		if( grp < 0 || tier < 0 || tier > 2 ) {
			return -1;
		}
		// Rows of enemies 0 to btl_emy_max-1 are read; a null row or a -1 column adds nothing.
		for( int i = 0; i < app.btl_emy_max && i < app.monster_dat_tbl.Length && num < cand.Length; i++ ) {
			if( app.monster_dat_tbl[i] != null && app.monster_dat_tbl[i][16 + tier] != -1 ) {
				cand[num++] = app.monster_dat_tbl[i][16 + tier];
			}
		}
		if( num == 0 ) {
			return -1;
		}
		// Uniform pick. Example: three candidates and srnd giving 7 give 7 % 3 = 1, the second
		// candidate.
		return cand[ srnd( app ) % num ];
	}

	/// <summary>
	/// Puts weapon item_no won in battle into the weapon list through add_have_wep_item, at the
	/// level of the enemy it came from plus the tier (0..2). Returns its list index, -1 when the
	/// list is full.
	/// </summary>
	int btl_wep_get( GameLib app, short item_no, int lv, int tier ) {
		// Example: an enemy at level 12 and slot 2 give a level 14 weapon; a level 0 enemy at slot
		// 0 is raised to level 1.
		int wep_lv = lv + tier;
		if( wep_lv < 1 ) {
			wep_lv = 1;
		}
		return add_have_wep_item( app, item_no, 0, (short)wep_lv );
	}
}
