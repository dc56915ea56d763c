using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
//***********************************************
//
//	メインゲーム
//
//	MainGame.c
//***********************************************


	private short[] sys00_ptn = plain_ptn(409);		// content not in the project; one plain rectangle a pattern: patterns 0..408 (the highest drawn: draw_win_kage 404..408)
	private short[] sys01_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)
	private short[] sys05_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)
	private short[] sys06_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)
	private short[] sys07_ptn = plain_ptn(170);		// content not in the project; one plain rectangle a pattern: patterns 500..669 (the highest drawn: 669, gameSystem.BattleCockpit.cs)
	private short[] sys08_ptn = plain_ptn(121);		// content not in the project; one plain rectangle a pattern: patterns 691..811 (the highest drawn: 811)
	private short[] sys09_ptn = plain_ptn(20);		// content not in the project; one plain rectangle a pattern: patterns 1503..1522 (draw_title's logo 1522)
	private short[] kumo00_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)
	private short[] kumo01_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)
	private short[] kumo02_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)


	private	static int	scr_msg_not_flip;
	public static int event_hit_flg;

	private static int chk_quality;

	private void	run_scr_sub( GameLib app )
	{
		if( GSYS.FieldManagerOnGame != 0 )
		{
			GSYS.FieldManagerOnGame = 0;
			if( !Project3D.FieldManager.ShowFlag )
			{
				Project3D.FieldManager.UpdateFlag = true;
				Project3D.FieldManager.ShowFlag = true;
			}
		}
		// While a message is shown with scr_hensu[5818] set, a count of 5 is latched. Once
		// message, wait and menu are all clear, it moves into app.not_flip_cnt and is reset.
		if( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0 )
		{
			if( scr_msg_not_flip > 0 ) app.not_flip_cnt = (short)scr_msg_not_flip;
			scr_msg_not_flip = 0;
		}
		else if( app.scr_msg_idx != -1 && app.scr_hensu[5818] != 0 )
		{
			scr_msg_not_flip = 5;
		}
		if( app.mnuFlg != 0 )
		{
			app.mini_map_draw_wait = 10;
			mini_map_on_cnt = 0;
			Project3D.FieldManager.MiniMapCtrl( 0 );
		}
		else if( app.world_map_ret_flg == 0 && !Project3D.FieldManager.UpdateFlag )
		{
			Project3D.FieldManager.UpdateFlag = true;
		}
		run_scr_work_clr( app );
		scr_go( app,0 );
		if( app.eveChrCnt == 0 )
		{
			return;
		}

		// While an effect wait is active, nothing below runs this frame. Only the effect advances
		// and the map is redrawn.
		if( app.efe_wait_pha != 0 )
		{
			if( app.efe_wait_pha == 2 )
			{
				efe_wait_set( app,3,1,4 );
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg=1;
			return;
		}

		// Moving and icy floor checks run only with no message, wait or menu active.
		if( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0 )
		{
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}

	// 話しかけイベント
		if( app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 &&
		    app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] )
		{
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[KEY_DIR_22] = 1;
			app.npc_eve_req = -1;
		}
		// 自動で話かけるイベント
		if( app.scr_flg[66] == 1 )
		{
			app.scr_hensu[0] = 3;
			app.scr_flg[66] = 0;
			app.auto_eve_chk_set_flg = 1;
		}

		fukidasi_ctrl( app,100 );

	// メッセージを待つ
		if( Scr_lock_chk(app) || app.mnuFlg != 0 )
		{
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
			event_hit_flg = 0;
		}
		// Hit values above 1 last a single frame.
		if( event_hit_flg > 1 ) event_hit_flg = 0;

		int num;
		if( !Scr_lock_chk( app ) )
		{
			if( app.encounter_init_flg != 0 )
			{
				if( app.map_emy_flg != 0 ) encounter_init( app );
				app.encounter_init_flg = 0;
			}

			if (app.scr_hensu[5921] > 0)
			{
				Project3D.FieldManager.SetPlayerLift(app.scr_hensu[5921]);
				app.scr_hensu[5921] = 0;
			}

			if( app.mnuFlg != 0 )
			{
				chk_quality = 1;
				// While a menu is open only character counters run, skipping flagged ones. No
				// movement happens.
				for( num = 0 ; num < app.eveChrCnt ; num++ )
				{
					if( app.gchr_flg[num] != 0 )
					{
						if( ( app.gchr_flg[num] & KEY_DIR_SHARP ) == 0 )
							gchr_cnt_ctrl( app , num );
					}
				}
				if( app.mnuFlg == KEY_DIR_18 )
					 app.map_rewrite_flg = 1;
				menu_ctrl( app );
				return;
			}
			else if( app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg&0x80) == 0 )
			{
				disp_efe_ctrl( app );
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~0x8;
				// Bit 0x80 set by disp_efe_ctrl marks the effect as finished. map_effect_mode
				// chooses what follows, and it is cleared so the follow-up runs once.
				if( (app.efe_draw_flg&0x80) != 0 )
				{
					app.efe_draw_flg = 0;
					switch( app.map_effect_mode )
					{
					case 1 :
						app.gamPha = KEY_DIR_18;
						break;
					case 2 :
						break;
					case 3 :
						app.home_flg = 1;
						efe_set( app,0xb,4,0x270f,0x270f,0 );
						break;
					case 4 :
						app.gamPha = 11;
						app.worpMuki = 3;
						app.scr_hensu[260] = (short)get_now_world(app);
						// The warp map is the current world times 4, for example world 3 gives map
						// 12.
						app.worpMap = get_now_world( app )*4;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.scr_hensu[6] = 6;
						app.efe_draw_flg = 0;
						app.map_warp_fade_in_req = 2;
						app.scr_flg[KEY_DIR_23] = 0;
						app.scr_flg[65] = 0;
						app.world_map_ret_flg = 0;
						break;
					case 6 :
						app.scr_hensu[260] = 0;
						app.scr_flg[KEY_DIR_ANA_ALL4] = 4;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.worpMuki = app.gchr_muki[app.plyIdx];
						app.worpMap = 0;
						app.scr_hensu[6] = 6;
						break;
					case 5 :
						app.scr_hensu[260] = 99;
						app.scr_flg[KEY_DIR_ANA_ALL4] = 4;
						app.worpFlg = 2;
						app.worpPosX = app.gchr_x[app.plyIdx];
						app.worpPosY = app.gchr_y[app.plyIdx];
						app.worpMuki = app.gchr_muki[app.plyIdx];
						app.worpMap = 396;
						app.scr_hensu[6] = 6;
						break;
					}
					app.map_effect_mode = 0;
				}
				return;
			}
			else if( app.scr_hensu[301] != 0 )
			{
				if( app.shop_sel_flg < KEY_DIR_7) app.sftKeyChg = 3;
				select_shop_item(app,app.scr_hensu[301]);
				return;
			}
			else
			{
				app.world_map_flg = 0;

				if( app.scr_hensu[299] > 0 )
				{
					gctrl_player_main_3d( app );
					if( app.scr_msg_wait != 0 )
					{
						ply_next_pos_init( app );
					}
				}
				else
				{
	// ワールドマップ処理
					app.world_map_flg = 1;
					player_world_main(app);
				}
			}
		}
		else
		{
			ply_next_pos_init(app);
		}
		if( app.mnuFlg != 0 ) return;

		int num2;
		bool flag = false;
		app.map_rewrite_flg = 1;
		bool ply_lock;
		ply_lock = Scr_lock_chk(app);
		view_scrl_ctrl( app );
		int num3 = 0;
		// Each live character records its collision area at its old target with false, then at its
		// new target with true. gchr_old_x/y then take the target so the next frame starts from
		// this one.
		for( num = 0 ; num < app.eveChrCnt ; num++ )
		{
			if( app.gchr_flg[num] != 0 )
			{
				num2 = 0;
				if( num != app.plyIdx || ply_lock || move_play_chk(app,num) )
				{
					num2 = 1;
					if( move_char_chk(app,num) ||
					   ( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 ) )
					{
						num2 = gchr_think(app,num,0);
						if( num == app.plyIdx )
							app.map_rewrite_flg = 1;
					}
					else
					{
						app.gchr_bef_x[num] = app.gchr_x[num];
						app.gchr_bef_y[num] = app.gchr_y[num];
						gchr_visible_ctrl(app,num,0,0);
						num2 = gchr_think(app,num,0);
						chr_pyon_exec( app,num );
					}
				}
				if( num2 == 0 && chr_mov_code_get(app,num) )
				{
					if( app.chr_mov_x != -1 && app.chr_mov_y != -1 )
					{
						app.gchr_object_x[num] = app.chr_mov_x;
						app.gchr_object_y[num] = app.chr_mov_y;
						app.gchr_spd[num] = app.chr_mov_spd;
					}
					else
						gchr_move( app,num,app.chr_mov_cod,app.chr_mov_dis,2,app.chr_mov_spd,1 );
				}
				if( ( app.gchr_flg[num] & KEY_DIR_SHARP ) == 0 )
				{
					if( app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 &&
						app.gchr_char_type[num] != KEY_DIR_SC_UP )
					{
						set_hit_atr( app,app.gchr_old_x[num],
								  app.gchr_old_y[num],
								  app.gchr_atr_size_x[num],
								  app.gchr_atr_size_y[num],flag );
					}
					if( num3 == 0 ) gchr_cnt_ctrl( app,num );
				   if( app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 &&
					   app.gchr_char_type[num] != KEY_DIR_SC_UP && (app.gchr_flg[num] & KEY_DIR_SHARP) == 0 )
					{

						if( app.scr_flg[KEY_DIR_1] != 0 )
						{
							set_hit_atr( app,app.gchr_object_x[num],
									  app.gchr_object_y[num],
									  app.gchr_atr_size_x[num],
									  app.gchr_atr_size_y[num],true );
						}
						else
						{
							// With scr_flg[KEY_DIR_1] clear, a character with flag bit 8 and hp of
							// 0 or less records no new collision area.
							if( (app.gchr_flg[num] & 8) == 0 || app.gchr_hp[num] > 0 )
							{
								set_hit_atr( app,app.gchr_object_x[num],
										  app.gchr_object_y[num],
										  app.gchr_atr_size_x[num],
										  app.gchr_atr_size_y[num],true );
							}
						}

					}
				}
				app.gchr_old_x[num] = app.gchr_object_x[num];
				app.gchr_old_y[num] = app.gchr_object_y[num];
			}
		}
		RunFootPrint();
		emy_pop_ctrl( app );
	}

	// キャラクタの移動に必要な情報があるなら
	// trueを返す(キャラが移動できるわけではない)
	private bool tnk_act_chk( GameLib app,int num )
	{
		bool ret = false;
		// The action counter counts down one per call and stops at 0.
		if( app.gchr_act_cnt[num] != 0 ) app.gchr_act_cnt[num]--;
		// A character with flag 0x4000 and no hp is never ready. Flag 0x2000 makes it ready
		// regardless of the counter.
		if( ( app.gchr_flg[num] & 0x4000 ) != 0 && app.gchr_hp[num] == 0 ) return ret;
		if( ( app.gchr_flg[num] & 0x2000 ) != 0 ||
			( app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app) ) )
		{
			ret = true;
		}
		return ret;
	}

	private void	paint_scr( GameLib app )
	{
		int i;
		int[] tbl={ 1,0 };

		// With no event characters the screen is filled white when scr_flg[101] is 2, otherwise
		// black.
		if( app.eveChrCnt == 0 )
		{
			if( app.scr_flg[101] == 2 ) __setColor( app,0xffffff );
			else	__setColor( app,0 );
			_fillRect( 0,0,960,640 );
			if( gcam_cam.orthographic )
			{
				gcam_cam.transform.position = new Vector3( disp_width/2+G2dCameraOffsetX+0.5f,disp_height/2+G2dCameraOffsetY+0.5f,1000.0f );
				gcam_cam.transform.rotation = new Quaternion( 1.0f,0,0,0 );
				req_flush( 1 );
				g2d_req_init( 1.0f, -1 );
			__setColor( app,0 );
			_fillRect( 0,0,960,640 );
			}
			return;
		}
		if( app.scr_hensu[299] > 0 ) gctrl_v2_ctrl_draw( app );
		else	world_point_draw( app );
		if( msg_game_ctrl( app ) != 0 )
		{
			if( app.mnuFlg != 0 )
			{
				tbl[0]=0;
				tbl[1]=1;
			}
			// Normally effects draw before cock_disp. With a menu open the order flips, so effects
			// land on top.
			for( i = 0; i < 2; ++i )
			{
				if( tbl[i] == 0 ) cock_disp( app );
				else
				{
					efe_control();
					shared_data.draw_3d_flg = 0;
					draw_req_effect( 0,500 );
					draw_req_effect( 3,500 );
					i3d_flush( app );
					shared_data.draw_counter = 0;
				}
			}
		}
		else	cock_disp( app );
	}

	private int rinsetu_chk( GameLib app,int gchridx,int size )
	{
		// The player and the character count as adjacent when both the x and y gaps are within
		// size. For example, gaps of 60 and 30 with size 60 pass.
		int x1 = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];

		if( x1 < 0 ) x1 *= -1;
		if( x1 > size ) return 0;
		int y1 = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
		if( y1 < 0 ) y1 *= -1;
		if( y1 > size ) return 0;
		return gchridx;
	}

	private void char_disp( GameLib app )
	{
		int num,j,k,max,num2,num4,wk;
		short[] chr_disp_sp_no=new short[200];

		k = 0;
		for( j = 0 ; j < 30 ; j++ )
		{
			if( app.emy_group_no[j] != -1 && app.emy_active[j] != 0 )
			{
				// Enemy slots are stored as 20000 plus the slot, 0 to 29, so one short array can
				// hold both enemies and characters.
				chr_disp_sp_no[k++] = (short)(20000+j);
			}
		}
		gchr_rinsetu_idx = -1;
		for( max = app.eveChrCnt-1 ; max >= 0 ; max-- )
		{
			if( gchr_chk_life( app,max ) &&
				chk_scr_area( app,max,app.gchr_x[max],
					app.gchr_y[max],0 ) &&
				app.gchr_image_num[max] != 0 && 
				app.gchr_char_type[max] != 15 )
			{
				if( max != app.plyIdx ||
					app.scr_flg[KEY_DIR_23] != 2 )
				{
					switch( app.gchr_spc_type[max] )
					{
					case 1 :
					case 2 :
						if( rinsetu_chk( app,max,60 ) != 0 )
							gchr_rinsetu_idx = max;
						break;
					}
					// Only characters 60 to 119 pixels wide and not of type 2, 11, 12 or 14 join
					// the depth sort. All others are drawn at once in index order.
					if( app.gchr_atr_size_x[max]/60 == 1 &&
						app.gchr_char_type[max] != 2 &&
						app.gchr_char_type[max] != 12 &&
						app.gchr_char_type[max] != 11 &&
						app.gchr_char_type[max] != 14 )
					{
						chr_disp_sp_no[k++] = (short)max;
					}
					else
					{
						gchr_disp( app,max );
					}
				}
			}
		}
		// Bubble sort by y, ascending, so characters higher on the map are drawn first and lower
		// ones overlap them. Enemy y is in tiles, so it is scaled by 60 to match character pixels.
		for( num = 0 ; num < (k-1) ; num++ )
		{
			for( num4 = (k-1) ; num4 > num ; num4-- )
			{
				if( chr_disp_sp_no[num4] >= 20000 ) max = app.emy_pos_y[chr_disp_sp_no[num4]-20000]*60;
				else max = app.gchr_y[chr_disp_sp_no[num4]];
				if( chr_disp_sp_no[num4-1] >= 20000 ) num2 = app.emy_pos_y[chr_disp_sp_no[num4-1]-20000]*60;
				else num2 = app.gchr_y[chr_disp_sp_no[num4-1]];

				if( max < num2 ||
					( chr_disp_sp_no[num4-1] < 9999 &&
					   app.gchr_image_num[chr_disp_sp_no[num4-1]] == 0 ) )
				{
					wk = chr_disp_sp_no[num4];
					chr_disp_sp_no[num4] = chr_disp_sp_no[num4-1];
					chr_disp_sp_no[num4-1] = (short)wk;
				}
			}
		}

		for( num = 0 ; num < k ; num++ )
		{
			gchr_disp( app,chr_disp_sp_no[num] );
		}
	}

	private void char_disp_sub( GameLib app )
	{
		int max;

		for( max = app.eveChrCnt-1 ; max >= 0 ; max-- )
		{
			// Draws what char_disp skipped: characters with no image, and the player while
			// scr_flg[KEY_DIR_23] is 2.
			if( app.gchr_image_num[max] == 0 ||
				( max == app.plyIdx &&
					app.scr_flg[KEY_DIR_23] == 2 ) )
			{
				if( gchr_chk_life( app,max ) &&
					chk_scr_area( app,max,app.gchr_x[max],
						app.gchr_y[max],0 ) )
				{
					gchr_disp( app,max );
				}
			}
		}
	}

	private void char_disp_sub2( GameLib app )
	{
		int max;
		for( max = app.eveChrCnt-1 ; max >= 0 ; max-- )
		{
			// Type 15 characters are left out of char_disp and drawn only here.
			if( app.gchr_char_type[max] == 15 )
			{
				if( gchr_chk_life( app,max ) &&
					chk_scr_area( app,max,app.gchr_x[max],
						app.gchr_y[max],0 ) )
				{
					gchr_disp( app,max );
				}
			}
		}
	}

	private void chara_worp_3d( GameLib app , short chipx , short chipy , short chipz , short muki )
	{
		// Converts facing 1 to 4 into degrees: 1 gives 0, 2 gives 270, 3 gives 180, 4 gives 90.
		float fmuki = (360-(((muki-1)&3)*90))%360;
		float fx = chipx;
		// Chip coordinates are 60 per world unit, so 120 becomes 2.0.
		fx /= 60;
		float fy = chipy;
		fy /= 60;
		float fz = chipz;
		fz /= 60;
		Vector3 pos = new Vector3( fx , fy , fz );
		chara_worp_3d_sub( app , pos , fmuki );
	}

	private void chara_worp_3d_sub( GameLib app , Vector3 pos , float muki )
	{
		if( app.scr_hensu[261] == 0 ) app.q_save_flg = true;
		// During effect wait phase 1 the warp is only stored, to be applied later. Here pos.z goes
		// into the y slot and the values are truncated to short.
		if( app.efe_wait_pha == 1 )
		{
			app.efe_wait_worp_x = (short)pos.x;
			app.efe_wait_worp_y = (short)pos.z;
			app.efe_wait_worp_muki = (short)muki;
			return;
		}

		gctrl_chara_worp_3d( app,app.plyIdx,pos,muki );
		app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
	}

	private void chara_worp( GameLib app , short chipx , short chipy , short muki )
	{
		if( app.scr_hensu[261] == 0 ) app.q_save_flg = true;
		if( app.efe_wait_pha == 1 )
		{
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
			return;
		}

		gctrl_chara_worp( app,app.plyIdx,chipx,chipy,muki );
		ply_next_pos_init( app );
		app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
	}

	private void worp_pos_para_set( GameLib app )
	{
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[app.plyIdx];
		app.makParDat[1] = app.gchr_make_y[app.plyIdx];
		app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
	}

	private bool chk_scr_area( GameLib app,int num,int x,int y,int ofs )
	{
		int atr_size_x = app.gchr_atr_size_x[num];
		int atr_size_y = app.gchr_atr_size_y[num];
		
		// A missing or non-positive width falls back to a 60 by 60 area.
		if( atr_size_x <= 0 ) atr_size_x = atr_size_y = 60;


		// View rectangles 0 through scr_hensu[290] are checked, inclusive.
		for( int j = 0 ; j <= app.scr_hensu[290] ; j++ )
		{
			int vx = app.v2_scr_x[j];
			int vy = app.v2_scr_y[j];
			int vw = app.v2_scr_put_dot_size_x[j];
			int vh = app.v2_scr_put_dot_size_y[j];

			// When zoomed, the view is widened by a screen width and 640 pixels, then clamped to
			// the scroll limits.
			if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
			{
				vx = app.v2_scr_x[j] - screen_width/2;
				vy = app.v2_scr_y[j] - 380;
				vw = app.v2_scr_put_dot_size_x[j] + screen_width;
				vh = app.v2_scr_put_dot_size_y[j] + 640;

				if( vx < app.scr_min_x )					vx = app.scr_min_x;
				if( vy < app.scr_min_y )					vy = app.scr_min_y;
				if( (vx+vw) > app.scr_max_x )		vw = app.scr_max_x-vx;
				if( (vy+vh) > app.scr_max_y )	vh = app.scr_max_y-vy;
			}

			// A character counts as on screen if its area overlaps any view rectangle widened by
			// ofs plus a 60-pixel margin on every side.
			if( (x+atr_size_x) > (vx-ofs-60) &&
				x < (vx+ofs+vw+60) &&
				(y+atr_size_y) > (vy-ofs-60) &&
				y < (vy+ofs+vh+60) )
			{
				return( true );
			}
		}

		if( app.scr_flg[KEY_DIR_SC_DN] != 0 )
		{
			if( (x+atr_size_x) > (app.scr_x-ofs-60) &&
				x < (app.scr_x+ofs+app.scr_put_dot_size_x+60) &&
				(y+atr_size_y) > (app.scr_y-ofs-60) &&
				y < (app.scr_y+ofs+app.scr_put_dot_size_y+60) )
			{
				return( true );
			}
		}

		return( false );
	}

	private void	bonus_status_up( GameLib app,int up_no,int idx )
	{
		// up_no outside 0 to 5 changes nothing.
		switch( up_no )
		{
			case 0:
				stat_add_set( app,idx,2,1,1,0 );
				break;
			case 1:
				stat_add_set( app,idx,3,1,1,0 );
				break;
			case 2:
				stat_add_set( app,idx,5,1,1,0 );
				break;
			case 3:
				stat_add_set( app,idx,0,2,1,0 );
				break;
			case 4:
				stat_add_set( app,idx,4,1,1,0 );
				break;
			case 5:
				stat_add_set( app,idx,1,2,1,0 );
				break;
		}
	}

	private void char_font_set( GameLib app,int flg )
	{
		if( (flg&1) != 0 )
		{
			image_ptn_set_name_png( app,"set",KEY_DIR_ANA_ALL3,sys00_ptn,0,6,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",KEY_DIR_30,sys01_ptn,435,5,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",KEY_DIR_17,sys05_ptn,475,KEY_DIR_5,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",59,sys06_ptn,476,KEY_DIR_7,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",61,sys08_ptn,691,KEY_DIR_13,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",60,sys07_ptn,500,KEY_DIR_10,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set",KEY_DIR_ANA_ALL4,sys09_ptn,1503,KEY_DIR_9,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX );
		}
		if( (flg&128) != 0 )
		{
			// Rounds up so partial cells are covered, for example a width of 1000 gives 17 cells.
			app.map_put_size_x = (short)((screen_width+59)/60);
			app.map_put_size_y = (short)((screen_height+59)/60);
			app.map_cel_size = 60;
			app.map_cel_line_x = (short)((screen_width+59)/60);
			mov_yuka_chk_init(app);
			app_image_load();
			menu_bup_img_set(app);
		}
		if( (flg&KEY_DIR_2) != 0 )
		{
			shared_data.cut_cen_idx=0;
			app.cut_cen_data_flg = true;
			if( app.scr_hensu[269+app.ply_fbx_load_idx]!=-1 &&
				app.scr_hensu[269+app.ply_fbx_load_idx]>=app.sys_save[KEY_DIR_29] )
			{
                btl_chr_fbx_road_idx(app,0,app.ply_fbx_load_idx,2);
            }
            else
			{
                btl_chr_fbx_road_idx(app,0,app.ply_fbx_load_idx,1);
			}
			app.cut_cen_data_flg = false;
		}
		if( (flg&2) != 0 )
		{
			for( int i = 1 , max = chr_ptn_idx_tbl.Length ; i < max ; i++ )
			{
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
			// テージマンの顔差分
			app.image_ptn[1] = KEY_DIR_MENU;
		}
		if( (flg&KEY_DIR_18) != 0 )
		{
			image_ptn_set_name_png( app,"set1",11,null,-1,KEY_DIR_7,KEY_ALL_WORK_IDX );
			image_ptn_set_name_png( app,"set1",KEY_DIR_MOVE,kumo01_ptn,1523,KEY_DIR_10,KEY_ALL_WORK_IDX );
			if( app.map_op_del_flg )
			{
				image_ptn_set_name_png( app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX );
				image_ptn_set_name_png( app,"set",KEY_DIR_30,sys01_ptn,435,5,KEY_ALL_WORK_IDX );
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
		if( (flg&USER_KEY_BUTTON_MAX) != 0 )
		{
			image_ptn_set_name_png( app,"set1",11,null,-1,KEY_DIR_5,KEY_ALL_WORK_IDX );
			if( top_obj_make_area_tbl[app.scr_hensu[299]][0] == 2 )
			{
				image_ptn_set_name_png( app,"set1",KEY_DIR_MOVE,kumo02_ptn,1526,KEY_DIR_12,KEY_ALL_WORK_IDX );
			}
			else
			{
				image_ptn_set_name_png( app,"set1",KEY_DIR_MOVE,kumo00_ptn,1523,KEY_DIR_9,KEY_ALL_WORK_IDX );
			}
			if( app.map_op_del_flg )
			{
				image_ptn_set_name_png( app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX );
				image_ptn_set_name_png( app,"set",KEY_DIR_30,sys01_ptn,435,5,KEY_ALL_WORK_IDX );
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
	}

	private int win_col_ofs_get(int wait, int time)
	{
		int i;
		int[] col_tbl={0,0,1,1,2,2,1,1,-1};

		// Counts entries before the -1 sentinel, which is 8.
		for(i=0;col_tbl[i]!=-1;++i);
		// Cycles the table every wait ticks, for example wait 4 and time 20 give index 5 and a
		// value of 2. wait must not be 0.
		return( col_tbl[((time/wait)%i)] );
	}

	private void window_draw_key( GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha, int key_req )
	{
		draw_win_kage(app, x, y, wh, ht, mode, 100 );
		// While the key is held but not newly pressed, the window moves 3 pixels and its shadow
		// stays put, so it looks pressed. A key_req of 0 skips this.
		if( key_req!=0 && (((1L<<key_req)&app.joyTrg)==0) && ( ((1L<<key_req)&app.joy)!=0) )
		{
			x += 3;
			y += 3;
		}
		window_draw(app, x, y, wh, ht, mode, col_num, rgb_alpha );
	}

	// 窓の描画. The window art (the pattern set each mode bit picks) is not in the project, so every
	// window is drawn from fills: the body in the dark blue of the world map labels (0x1a1034,
	// gameSystem_dq5.cs) at 85 %, a lighter band along its top and a 2-pixel white border. The
	// eighth argument is the opacity in percent (draw_win_cur_area passes its alpha there).
	private void window_draw( GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha )
	{
		int a = rgb_alpha;
		Color bk = req_col2;

		if( wh <= 0 || ht <= 0 || a <= 0 ) return;
		if( a > 100 ) a = 100;
		fillRect_halfRGB( x, y, wh, ht, 0x1a1034, 217 * a / 100, 0 );
		fill_gradation( x + 2, y + 2, wh - 4, ht / 3, 0x4a4a8c, 0x1a1034, 40 * a / 100, 0, 0, 0 );
		fillRect_halfRGB( x, y, wh, 2, 0xffffff, 255 * a / 100, 0 );
		fillRect_halfRGB( x, y + ht - 2, wh, 2, 0xffffff, 255 * a / 100, 0 );
		fillRect_halfRGB( x, y + 2, 2, ht - 4, 0xffffff, 255 * a / 100, 0 );
		fillRect_halfRGB( x + wh - 2, y + 2, 2, ht - 4, 0xffffff, 255 * a / 100, 0 );
		req_col2 = bk;
	}

	private void window_draw( GameLib app, int x, int y, int wh, int ht, int mode )
	{
		window_draw( app, x, y, wh, ht, mode, 0, 100 );
	}

	private void window_draw( GameLib app, int x, int y, int wh, int ht )
	{
		window_draw( app, x, y, wh, ht, 1, 0, 100 );
	}

	// 窓3 (draw_win_cur_area, the pad setting screen): the same frame at full opacity.
	private void window_draw3( GameLib app, int x, int y, int wh, int ht, int mode )
	{
		window_draw( app, x, y, wh, ht, mode, 0, 100 );
	}

	// The soft-key frame over a full-screen view (the message history, gameSystem.NameEntry.cs): the
	// cockpit item menu_item in the lower corner that sys_save[149] picks, as twitter_draw places it.
	private void cock_waku_draw( GameLib app, int menu_item )
	{
		menu_ckpt_item_draw( app, menu_item, (int)app.sys_save[149] * 864, 542, 2, 0, 8 );
	}

	string[] world_map_ret_str_tbl = { "world_map_ret_str_tbl0" };		// content not in the project: the field's question before the way back to the world (world_map_ret_flg 1), a placeholder naming its place

	// フィールドのコックピット: what the field shows over the map (paint_scr). The requests for the
	// top layer come first (over map and characters); an open menu (mnuFlg bit 0x10, the menu stack of
	// gameSystem.MenuCommon.cs) is drawn in place of the rest, which is: speech balloons, the map name banner,
	// the floor label, the top messages, the mini map, the soft keys and, where game_exec registers
	// key 11, the select button.
	private void cock_disp( GameLib app )
	{
		int typ;

		top_draw_chr_flush( app );
		if( ( app.mnuFlg & 0x10 ) != 0 )
		{
			menu_exec( app, 1 );
			return;
		}
		fukidasi_draw( app );
		map_name_ctrl( app );
		map_floor_num_draw( app );
		top_msg_draw( app );
		mini_map_draw( app );
		// Soft keys 3 (sftKeyChg): the yes and no of the field's questions (world_map_ret_flg, air_submarine_pha),
		// keys KEY_DIR_4 and KEY_DIR_5, the answers gctrl_player_main_3d takes (the yes and no of menu_sel_ans_str_tbl[4]).
		if( app.sftKeyChg == 3 && ( app.world_map_ret_flg == 1 || app.air_submarine_pha == 1 ) )
		{
			sel_window_draw( app, 146, 140, ( app.world_map_ret_flg == 1 ) ? world_map_ret_str_tbl : null, menu_sel_ans_str_tbl[4], 2, app.selAsk, KEY_DIR_4, 0, 0 );
		}
		if( app.sub_cock_draw_cancel_flg != 0 || Scr_lock_chk( app ) ) return;
		cock_waku_draw( app, 0 );
		typ = select_btn_typ_get( app );
		if( typ != 0 && app.sys_save[KEY_DIR_14] <= 1 )
		{
			select_btn_draw( app, typ, 726 + disp_size_ofs, 448 + screen_ofy, app.cock_draw_alpha );
		}
	}

	/// <summary>
	/// Permanent bonus of character chr: kind 0 HP, 1 SP, 2 STR, 3 VIT, 4 MND, 5 SPD (the order of
	/// SetCharaStatus), kept in the third part of each stat (HP 722/1139 as two words, SP 730, STR
	/// 936, VIT 944, MND 960, SPD 952 + chr), the parts chr_para_get and skl_pw_data_get add up.
	/// mode 1 adds val, mode 0 sets it. A bonus stays within 0 and 9999 (HP and SP) or 999. flg
	/// (always 0) is not needed.
	/// </summary>
	private void	stat_add_set( GameLib app,int chr,int kind,int val,int mode,int flg )
	{
		int[] ofs_tbl = { 722, 730, 936, 944, 960, 952 };
		int max;
		int now;

		if( chr < 0 || chr >= 8 || kind < 0 || kind >= ofs_tbl.Length )
		{
			return;
		}
		max = ( kind <= 1 ) ? 9999 : 999;
		if( kind == 0 )
		{
			now = sint_get2( app,app.scr_hensu,722 + chr,1139 + chr );
		}
		else
		{
			now = app.scr_hensu[ofs_tbl[kind] + chr];
		}
		now = ( mode == 0 ) ? val : now + val;
		if( now > max )
		{
			now = max;
		}
		if( now < 0 )
		{
			now = 0;
		}
		if( kind == 0 )
		{
			sint_set2( app,app.scr_hensu,722 + chr,1139 + chr,now );
		}
		else
		{
			app.scr_hensu[ofs_tbl[kind] + chr] = (short)now;
		}
	}

	/*
	 * Footprints: the player on foot leaves one on each cell of level ground it enters;
	 * they fade and go, the oldest first.
	 */
	const int FOOTPRINT_MAX = 16;			// footprints kept at once
	const int FOOTPRINT_LIFE = 20;			// frames until the oldest goes
	int foot_print_cell = -1;				// cell of the last footprint (x + y * 256)
	int foot_print_time;

	// The player walks on foot over level ground (not water) into a cell it has left no footprint
	// in yet.
	private bool CanFootPrint( GameLib app,int num )
	{
		if( num != app.plyIdx || app.scr_flg[37] != 0 || !gchr_chk_life( app,num ) )
		{
			return false;
		}
		int cx = ( app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 ) / 60;
		int cy = ( app.gchr_y[num] + app.gchr_atr_size_y[num] / 2 ) / 60;
		if( cx < 0 || cy < 0 || cx >= app.map_size_x || cy >= app.map_size_y )
		{
			return false;
		}
		if( ( app.map_dat_height[cx][cy] & 0x0f ) != 0 || cx + cy * 256 == foot_print_cell )
		{
			return false;
		}
		foot_print_cell = cx + cy * 256;
		return true;
	}

	// The image of a footprint is the facing of the step (0..3); RunFootPrint draws it.
	private int GetFootPrintImage( GameLib app,int num )
	{
		return app.gchr_muki[num] & 3;
	}

	// Draws the footprints under the characters, the older the fainter, and lets the oldest go
	// every FOOTPRINT_LIFE frames.
	private void RunFootPrint()
	{
		GameLib app = gameLibWork;
		System.Collections.Generic.List<FootPrint> list = FootPrint._list;

		while( list.Count > FOOTPRINT_MAX )
		{
			list.RemoveAt( 0 );
		}
		if( list.Count == 0 )
		{
			foot_print_time = 0;
			return;
		}
		if( ++foot_print_time >= FOOTPRINT_LIFE )
		{
			foot_print_time = 0;
			list.RemoveAt( 0 );
		}
		for( int i = 0; i < list.Count; i++ )
		{
			FootPrint fp = list[i];
			int alpha = 20 + 60 * ( i + 1 ) / list.Count;
			int x = fp.x + 30 - app.scr_x + app.map_write_ofx - screen_ofx;
			int y = fp.y + 30 - app.scr_y + app.map_write_ofy - screen_ofy;
			// Two marks side by side across the facing: even facings walk along x, odd along y.
			int dx = ( ( fp.image & 1 ) == 0 ) ? 0 : 8;
			int dy = ( ( fp.image & 1 ) == 0 ) ? 8 : 0;
			fillRectRGB( x - dx - 3, y - dy - 3, 6, 6, ( alpha * 255 / 100 ) << 24, 0, 1 );
			fillRectRGB( x + dx - 3, y + dy - 3, 6, 6, ( alpha * 255 / 100 ) << 24, 0, 1 );
		}
	}

	// chk_scr_area with the edge test of gameSystem.HitCheck.cs: edge 1 counts every place as on screen
	// (the callers pass 0, the plain on-screen test).
	private bool chk_scr_area( GameLib app,int num,int x,int y,int ofs,int edge )
	{
		return edge == 1 || chk_scr_area( app,num,x,y,ofs );
	}
}
