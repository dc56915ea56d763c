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
}
