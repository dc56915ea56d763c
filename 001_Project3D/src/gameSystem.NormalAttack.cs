using UnityEngine;

using RENTALIN;
/*
 * system ゲームシステム処理 
 */

public partial class gameSystem {
	/// <summary>
	/// Clears the hit and critical flags for 12 battler slots. nor_atk_hit_flg is indexed by target
	/// battler number, so this bound has to cover every slot used there.
	/// </summary>
	void nor_atk_flg_reset( GameLib app ) {
		for( int loop = 0; loop < 12; loop++ ) {
			app.nor_atk_hit_flg[loop]= false;
			app.nor_atk_cri_flg[loop]= false;
		}
	}
	
	/////////////行動キャラからターゲットまで動く
	int nor_atk_tag_set( GameLib app, int act_chr_idx, int tag_idx ) {
		// Sets the targets, queues the approach movement, then rolls hit and extra effects per
		// target. Returns the target index, which confusion may have changed. The parameter
		// tag_idx hides the field of the same name.
		int add_mul;
		int loop;
		
		// Drops the previous action's targets before new ones are set.
		btl_target_reset( app );

		// Bit 8192 of btl_chr_stat is confusion; the target is re-chosen before range is applied.
		if( (app.btl_chr_stat[act_chr_idx]&8192) != 0 ) {//混乱
			tag_idx = (short)konran_skl_tag_chk( app, act_chr_idx, tag_idx, 0 );
		}
		// Range-changing equipment is checked in this order and the first match wins: kind 1 gives
		// 12, kind 0 gives 7, kind 2 gives 10.
		add_mul = 0;
		if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 1 ) != 0 ) {
			add_mul = 12;
		}else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 0 ) != 0 ) {
			add_mul = 7;
		}else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], 2 ) != 0 ) {
			add_mul = 10;
		}
		skl_target_set( app, tag_idx, add_mul );
		// With several targets there is no approach, and the wait is cleared.
		if( app.tag_set_idx_max != 1) {
			app.atk_btl_wait = 0;
		}else if( app.btl_tag_set_tbl[0] >= app.btl_ply_max  &&  act_chr_idx < app.btl_ply_max && GSYS.cobj_data_obj[ 9+app.btl_tag_set_tbl[0]-app.btl_ply_max ] != null && GSYS.cobj_data_obj[ ((int)app.scr_hensu[269+app.btl_act_que_tbl[0]]) ] != null ) {
			Vector3 ep;
			Vector3 pos_sta;
			
			if(
				app.btl_chr_atk_pos[app.btl_tag_set_tbl[0]-app.btl_ply_max ] != null
				&& app.scr_hensu[269+app.btl_act_que_tbl[0]] != 0
				&& app.scr_hensu[269+app.btl_act_que_tbl[0]] != 3
			) {
				Vector3 pos_cli;
				// With camera offset 1 the attacker only steps in place: pos_sta is 1 unit left of
				// its position, and pos_cli is its position.
				if( app.btl_cam_ofs_idx == 1 ) {
					pos_sta = GSYS.cobj_data_obj[ ((int)app.scr_hensu[269+app.btl_act_que_tbl[0]]) ].transform.position;
					ep = GSYS.cobj_data_obj[ ((int)app.scr_hensu[269+app.btl_act_que_tbl[0]]) ].transform.position;
					pos_sta.x -= 1f;
					
					pos_cli = pos_sta;
					pos_cli.x += 1f;
				}else {
					ep = GSYS.cobj_data_obj[ ((int)app.scr_hensu[269+app.btl_act_que_tbl[0]]) ].transform.position;
					pos_sta = app.btl_chr_atk_pos[app.btl_tag_set_tbl[0]-app.btl_ply_max ].position;
	
					
					
					// A nonzero btl_chr_vector mirrors the strike point about the enemy's x. An
					// enemy at x 3 with a strike point at x 1 gives x 5.
					if( app.btl_chr_vector[ (int)app.btl_tag_set_tbl[0] ] != 0 ) {
						pos_sta.x = pos_sta.x-((pos_sta.x - GSYS.cobj_data_obj[ 9+app.btl_tag_set_tbl[0]-app.btl_ply_max ].transform.position.x)*2);
					}
					pos_cli = pos_sta;
					// The run-up point is 2.5 units right of the strike point.
					pos_cli.x += 2.5f;
				}
				
				if( !app.btl_auto_flg_chg_chk_flg 
					&& app.sys_save[22] == 1
					&& !app.btl_auto_flg
				) {
					// Queued in order: run-up, strike point, back to run-up, then ep, the starting
					// position. Skipped in auto battle or when sys_save[22] is not 1.
					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], pos_cli, 10f, 0, 0 );
					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], pos_sta, 10f, 6, 2 );
					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], pos_cli, 10f, 15, 36 );

					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], ep, 10f, 0, 60 );
					
					if( app.btl_cam_ofs_idx != 1 ) {
						btl_chr_alpha_req_set( app, app.btl_act_que_tbl[0], 0, 1, 50);
					}
				}
			}else if( app.scr_hensu[269+app.btl_act_que_tbl[0]] == 0 || app.scr_hensu[269+app.btl_act_que_tbl[0]] == 3 ) {
				// Types 0 and 3 only hop 0.5 units left and back.
				pos_sta = ep = GSYS.cobj_data_obj[ ((int)app.scr_hensu[269+app.btl_act_que_tbl[0]]) ].transform.position;
				pos_sta.x -= 0.5f;
				
				if( !app.btl_auto_flg_chg_chk_flg 
					&& app.sys_save[22] == 1
					&& !app.btl_auto_flg
				) {
					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], pos_sta, 10f, 3, 0 );
					btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], ep, 10f, 3, 40 );
				}
			}
		}
		if( !app.btl_auto_flg_chg_chk_flg 
			&& app.sys_save[22] == 1
			&& !app.btl_auto_flg
		) {
			///btl_animation_req( int idx, int frame, float time, int mode )
			btl_animation_req( (int)app.scr_hensu[269+act_chr_idx], 5
							, 0.0f, 0);
		}else{
			btl_animation_req( (int)app.scr_hensu[269+act_chr_idx], 5
							, 0.0f, 0);
		}
		int ef_move = 0;
		// -1 entries in btl_tag_set_tbl are empty target slots.
		for( loop = 0; loop < app.tag_set_idx_max; loop++ ) {
			if( app.btl_tag_set_tbl[loop] != -1 ) {
				atk_hit_chk( app, act_chr_idx, (int)app.btl_tag_set_tbl[loop], 0 );
				// atk_hit_chk leaves its result in attack_hit_flg, so it is copied for each target
				// before the next call overwrites it.
				app.nor_atk_hit_flg[ (int)app.btl_tag_set_tbl[loop] ]= app.attack_hit_flg;
				if( !app.btl_auto_flg_chg_chk_flg 
					&& app.sys_save[22] == 1
					&& !app.btl_auto_flg
				) {
					app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, act_chr_idx, (int)app.btl_tag_set_tbl[loop]+1, 0, Vector3.zero, ef_move);
					// Counts shown targets so each target's effect gets its own offset.
					ef_move++;
				}else{
					app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, act_chr_idx, (int)app.btl_tag_set_tbl[loop]+1, -7, Vector3.zero, 0);
				}
				if( srnd( app )%100 < 33 ) {
				}
				int dam_ef=0;
				bool err_msg_set = false;
				///============================
				///空 or 地
				///============================
				int item_kakuritu;
				// Sky/earth, fire and water are rolled independently, so several can fire on one
				// target. dam_ef offsets each later effect by 10: all three give 30, 40 and 50,
				// and a critical then gives 85.
				item_kakuritu = soubi_kouka_chk( app, act_chr_idx, 187 );
				if( srnd( app )%100 < item_kakuritu ) {
					// Effects here need sys_save[22] of 1 or more, unlike movement, which needs
					// exactly 1. The flags are still set when effects are skipped.
					if( !app.btl_auto_flg_chg_chk_flg 
						&& app.sys_save[22] >= 1
						&& !app.btl_auto_flg
					) {
						///effect_request( int eft, float px, float cdt_py, float pz, int dge, int mode, int size, Vector3 vec1, Vector3 vec2 )
						efe_pos_set( app, app.btl_tag_set_tbl[loop], 0 );
						app.battle_efe_idx = (short)effect_request( 19
								, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
								, app.btl_tag_set_tbl[loop]+1, 30
								, btl_efe_size_get( app, (int)app.btl_tag_set_tbl[loop]), tag_pos_vec_get( app, act_chr_idx ), tag_pos_vec_get( app, (int)app.btl_tag_set_tbl[loop] ) );
					}
					// fa_tuika_dam_flg is shared by all targets and is only set here, never
					// cleared.
					app.fa_tuika_dam_flg[ 1 ]= true;
					err_msg_set = true;
					dam_ef = 10;
				}
				///============================
				///炎
				///============================
				item_kakuritu = soubi_kouka_chk( app, act_chr_idx, 188 );
				if( srnd( app )%100 < item_kakuritu ) {
					if( !app.btl_auto_flg_chg_chk_flg 
						&& app.sys_save[22] >= 1
						&& !app.btl_auto_flg
					) {
						///effect_request( int eft, float px, float cdt_py, float pz, int dge, int mode, int size, Vector3 vec1, Vector3 vec2 )
						efe_pos_set( app, app.btl_tag_set_tbl[loop], 0 );
						app.battle_efe_idx = (short)effect_request( 27
								, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
								, app.btl_tag_set_tbl[loop]+1, 30+dam_ef
								, btl_efe_size_get( app, (int)app.btl_tag_set_tbl[loop]), tag_pos_vec_get( app, act_chr_idx ), tag_pos_vec_get( app, (int)app.btl_tag_set_tbl[loop] ) );
					}
					app.fa_tuika_dam_flg[ 2 ]= true;
					err_msg_set = true;
					dam_ef += 10;
				}
				///============================
				///水
				///============================
				item_kakuritu = soubi_kouka_chk( app, act_chr_idx, 189 );
				if( srnd( app )%100 < item_kakuritu ) {
					if( !app.btl_auto_flg_chg_chk_flg 
						&& app.sys_save[22] >= 1
						&& !app.btl_auto_flg
					) {
						///effect_request( int eft, float px, float cdt_py, float pz, int dge, int mode, int size, Vector3 vec1, Vector3 vec2 )
						efe_pos_set( app, app.btl_tag_set_tbl[loop], 0 );
						app.battle_efe_idx = (short)effect_request( 36
								, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
								, app.btl_tag_set_tbl[loop]+1, 30+dam_ef
								, btl_efe_size_get( app, (int)app.btl_tag_set_tbl[loop]), tag_pos_vec_get( app, act_chr_idx ), tag_pos_vec_get( app, (int)app.btl_tag_set_tbl[loop] ) );
					}
					app.fa_tuika_dam_flg[ 3 ]= true;
					err_msg_set = true;
					dam_ef += 10;
				}
				
				///============================
				///クリティカル指輪
				///============================
				item_kakuritu = soubi_kouka_chk( app, act_chr_idx, 219 );
				// The critical ring needs the attack to hit; the elemental procs do not.
				if( srnd( app )%100 < item_kakuritu && app.attack_hit_flg ) {
					if( !app.btl_auto_flg_chg_chk_flg 
						&& app.sys_save[22] >= 1
						&& !app.btl_auto_flg
					) {
						///effect_request( int eft, float px, float cdt_py, float pz, int dge, int mode, int size, Vector3 vec1, Vector3 vec2 )
						efe_pos_set( app, app.btl_tag_set_tbl[loop], 0 );
						app.battle_efe_idx = (short)effect_request( 
								get_btl_atk_efe_no( app, get_wep_type( app, app.scr_hensu[269+act_chr_idx], 0 ) )
								, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
								, app.btl_tag_set_tbl[loop]+1, 55+dam_ef
								, btl_efe_size_get( app, (int)app.btl_tag_set_tbl[loop]), tag_pos_vec_get( app, act_chr_idx ), tag_pos_vec_get( app, (int)app.btl_tag_set_tbl[loop] ) );
					}
					// Does not set err_msg_set, so the log message covers elemental procs only.
					app.fa_tuika_dam_flg[ 4 ]= true;
				}
				// One log line per target that had an elemental proc.
				if( err_msg_set ) {
					btl_msg_log_set2( app, RENTALIN.TEXT.no2276, 56 );///相手は異質の攻撃を受けた！
				}
			}
		}
		return( tag_idx );
	}
	
	///============================
	///ターゲット移動リクエスト待ちをリセットする
	///============================
	void tag_req_wait_reset( GameLib app ) {
		// Clears the movement wait timers of all 12 battler slots.
		for( int ii=0; ii < 12; ii++) {
			app.btl_req_wait_time[ii]  =  0;
		}
	}

	///============================
	///行動対象の設定 (btl_tag_set_tbl / tag_set_idx_max)
	///============================
	/// <summary>
	/// Empties the target list of the current action: every slot -1, count 0.
	/// </summary>
	void btl_target_reset( GameLib app ) {
		for( int i = 0; i < app.btl_tag_set_tbl.Length; i++ ) {
			app.btl_tag_set_tbl[i] = -1;
		}
		app.tag_set_idx_max = 0;
	}

	/// <summary>
	/// Adds one battler to the target list. An index outside the battlers, one already listed or a
	/// full list adds nothing. Dead battlers are accepted (revive effects aim at them).
	/// </summary>
	void btl_target_set( GameLib app, int idx ) {
		if( idx < 0 || idx >= app.btl_chr_max ) {
			return;
		}
		for( int i = 0; i < app.tag_set_idx_max; i++ ) {
			if( app.btl_tag_set_tbl[i] == idx ) {
				return;
			}
		}
		if( app.tag_set_idx_max < app.btl_tag_set_tbl.Length ) {
			app.btl_tag_set_tbl[ app.tag_set_idx_max++ ] = idx;
		}
	}

	/// <summary>
	/// Sets the targets of a skill (or of a normal attack widened by equipment) from the chosen
	/// battler tag and the target type. The targets are taken on tag's side: players 0 to
	/// btl_ply_max-1, enemies btl_ply_max up. Type 2 is the actor itself; 7 is tag's row (same
	/// btl_chr_pos); 10 is tag's column (same (area-5)%3, as the column test of gameSystem.BattleCamera.cs);
	/// 1, 3, 8, 11, 12, 13 and 15 are the whole side; every other type (0, 4, 5, 6 ...) is tag alone.
	/// Widened ranges take only living battlers; tag itself is always listed first.
	/// </summary>
	void skl_target_set( GameLib app, int tag, int type ) {
		int st, ed;

		if( type == 2 ) {
			btl_target_set( app, app.btl_act_que_tbl[0] );
			return;
		}
		if( tag < 0 || tag >= app.btl_chr_max ) {
			return;
		}
		btl_target_set( app, tag );

		st = 0;
		ed = app.btl_ply_max;
		if( tag >= app.btl_ply_max ) {
			st = app.btl_ply_max;
			ed = app.btl_chr_max;
		}
		for( int i = st; i < ed; i++ ) {
			if( i == tag || app.btl_chr_hp[i] <= 0 ) {
				continue;
			}
			bool add = false;
			switch( type ) {
				case 7:		//横一列
					add = app.btl_chr_pos[i] == app.btl_chr_pos[tag];
					break;
				case 10:	//縦一列
					add = ( app.btl_chr_area[i] - 5 ) % 3 == ( app.btl_chr_area[tag] - 5 ) % 3;
					break;
				case 1:
				case 3:
				case 8:
				case 11:
				case 12:
				case 13:
				case 15:	//全体
					add = true;
					break;
			}
			if( add ) {
				btl_target_set( app, i );
			}
		}
	}

	/// <summary>
	/// Keeps tag when it can still be aimed at, otherwise picks the next one on the same side,
	/// scanning forward from tag and wrapping: enemies from btl_ply_max up, players from 0. A
	/// battler can be aimed at while its HP is above 0; mode 1 (confusion) also skips enemies with
	/// flag bit 17 and allies with flag bits 24 or 19. With nobody left, tag comes back unchanged.
	/// </summary>
	short target_reset( GameLib app, int tag, int mode ) {
		int st = 0, num = app.btl_ply_max;

		if( tag >= app.btl_ply_max ) {
			st = app.btl_ply_max;
			num = app.btl_chr_max - app.btl_ply_max;
		}
		if( num <= 0 ) {
			return (short)tag;
		}
		int ofs = tag - st;
		if( ofs < 0 || ofs >= num ) {
			ofs = 0;
		}
		for( int i = 0; i < num; i++ ) {
			int idx = st + ( ofs + i ) % num;
			if( app.btl_chr_hp[idx] <= 0 ) {
				continue;
			}
			if( mode == 1 ) {
				if( idx >= app.btl_ply_max && ( app.btl_chr_flg[idx] & ( 1 << 17 ) ) != 0 ) {
					continue;
				}
				if( idx < app.btl_ply_max && ( app.btl_chr_flg[idx] & ( ( 1 << 24 ) | ( 1 << 19 ) ) ) != 0 ) {
					continue;
				}
			}
			return (short)idx;
		}
		return (short)tag;
	}

	/// <summary>
	/// Hit roll of an attack of act on tag; the result is left in attack_hit_flg (and a critical in
	/// nor_atk_cri_flg[tag] / atk_critical_flg). kind 0 is a normal attack. A dead target is missed.
	/// The chance is 95% moved by half the speed difference (speed with its btl_chr_add_agl percent),
	/// kept within 20..100; a target with flag bit 18 (guarding) lowers it by 10. One hit in 32 is
	/// critical.
	/// </summary>
	void atk_hit_chk( GameLib app, int act, int tag, int kind ) {
		app.attack_hit_flg = false;
		if( tag < 0 || tag >= app.btl_chr_max || app.btl_chr_hp[tag] <= 0 ) {
			return;
		}
		int agl_a = app.btl_chr_agl[act] + app.btl_chr_agl[act] * app.btl_chr_add_agl[act] / 100;
		int agl_t = app.btl_chr_agl[tag] + app.btl_chr_agl[tag] * app.btl_chr_add_agl[tag] / 100;
		int rate = 95 + ( agl_a - agl_t ) / 2;
		if( kind == 0 && ( app.btl_chr_flg[tag] & ( 1 << 18 ) ) != 0 ) {
			rate -= 10;
		}
		if( rate > 100 ) {
			rate = 100;
		} else if( rate < 20 ) {
			rate = 20;
		}
		if( srnd( app ) % 100 < rate ) {
			app.attack_hit_flg = true;
			if( kind == 0 && srnd( app ) % 32 == 0 ) {
				app.nor_atk_cri_flg[tag] = true;
				app.atk_critical_flg = true;
			}
		}
	}

	/// <summary>
	/// Requests the hit effect of a normal attack of act on battler tag_no - 1 (tag_no is 1-based
	/// like the effect's owner argument) and returns the effect handle. wait delays it; each earlier
	/// shown target (cnt) adds 6 frames; ofs moves the end point.
	/// </summary>
	int btl_nor_atk_efe_set( GameLib app, int act, int tag_no, int wait, Vector3 ofs, int cnt ) {
		int tag = tag_no - 1;
		int efe_no;

		if( act < app.btl_ply_max ) {
			efe_no = get_btl_atk_efe_no( app, get_wep_type( app, app.scr_hensu[269 + act], 0 ) );
		} else {
			efe_no = get_btl_atk_efe_no( app, -1 );
		}
		efe_pos_set( app, tag, 0 );
		return effect_request( efe_no
				, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
				, tag_no, wait + cnt * 6
				, btl_efe_size_get( app, tag ), tag_pos_vec_get( app, act ), tag_pos_vec_get( app, tag ) + ofs );
	}

	/// <summary>
	/// Hit effect of a weapon type (chr_soubi_wep_tbl values 0..15); -1 or an unknown type gives the
	/// bare-hand / monster hit. The effect numbers are this project's own choice: the slash, blunt and
	/// pierce hits 1, 2 and 3 by type group.
	/// </summary>
	int get_btl_atk_efe_no( GameLib app, int wep_type ) {
		int[] efe_tbl = { 0, 1, 1, 2, 2, 3, 3, 1, 1, 2, 2, 3, 3, 1, 2, 3 };
		if( wep_type < 0 || wep_type >= efe_tbl.Length ) {
			return 0;
		}
		return efe_tbl[ wep_type ];
	}

	/// <summary>
	/// Range change of the normal attack by equipment of battler idx. kind 1 asks for the whole side
	/// (effect 190), kind 0 for the row (effect 191), kind 2 for the column (effect 192); the value
	/// is soubi_kouka_chk's, 0 when that equipment is absent. Enemies carry no equipment.
	/// </summary>
	int atk_hani_chg_soubi_chk( GameLib app, int idx, int kind ) {
		if( idx < 0 || idx >= app.btl_ply_max || kind < 0 || kind > 2 ) {
			return 0;
		}
		int[] kouka_tbl = { 191, 190, 192 };
		return soubi_kouka_chk( app, idx, kouka_tbl[ kind ] );
	}
}
