/*
 * Draws and steps the farm and mission menus, builds the mission quest list, and applies a quest's
 * effects when it is accepted, plus a placeholder menu and two camera wrappers. Each menu is
 * registered with add_menu as a ctrl/draw/ret trio and shares its state through app: selUse,
 * selAsk and selOpt hold the dialog step, itemIdx and itemIdxSta hold the cursor and page start,
 * have_item_list holds the listed quests, and mnuFlg bit 0x20000000 marks an open farm
 * confirmation. quest_list_make reads packed condition words, and quest_accept writes packed
 * change words. scr_flg[400 + quest] ties them together: a flag of 2 keeps a quest off the list,
 * and only a flag of 0 lets quest_accept act.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
public partial class gameSystem
{
	/// <summary>
	/// Quest number most recently accepted by quest_accept; it is set only when that quest's flag
	/// was 0.
	/// </summary>
	int last_accept_quest_no;
	/// <summary>
	/// quest_accept reads this at the place that quest_narabi_idx_get returns. Each word uses the
	/// same layout as quest_make_tbl: a type in the top four bits, an index in bits 16-27, and a
	/// value in the low 16 bits.
	/// </summary>
	int[][] quest_chg_set;		// packed change words per quest; the data is not in the project
	int[][] quest_make_tbl = new int[0][];		// packed list conditions per quest (by place in quest_narabi_tbl[1]); the data is not in the project: no rows, no quest listed
	string[] quest_name_tbl;		// quest names, indexed like quest_setumei_tbl; its data is not in the project

	/////////////////////////////////////////////////////////////////
	//農地
	private void menu_farm_draw(GameLib app)
	{
		// genCnt picks the screen. At 0 it draws the three plot slots with their timers and the
		// confirmation overlay; any other value draws the harvest item list. menu_farm_ret steps
		// genCnt back down.
		int ii, xx, pp, hour;
		int hh, mm, ss;
		int base_y = 80;

		if (app.genCnt == 0 )
		{

			//枠
			window_draw(app, KEY_DIR_18, base_y, 896, 76, 1, 0, 100);

			//タイトル
			menu_title_draw(app, KEY_DIR_4, base_y - 80, null, 582);//農地

			//コールポイント
			//枠2
			window_draw( app, 584, KEY_DIR_SC_UP, 180, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100);
			//枠3
			window_draw( app, 762, KEY_DIR_SC_UP, 180, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100);
			//大樹
			draw_ptn(app, 366, 608, KEY_DIR_8 );
			__setColor( app, 0xFFFFFF );
			setShadowColor( app, 0 );
			draw_kazu_str_sub(app, sint_get( app, app.kakin_hensu, 0), 1,
					724, KEY_DIR_12, 0, 8, KEY_DIR_SC_UP );//所持課金
			drawString_sub( app, RENTALIN.TEXT.no10342, 784, KEY_DIR_12, 8 );
			draw_kazu_str_sub(app, get_have_item_num(app, 
					KEY_DIR_SHARP, 1, 0), 1, 906, KEY_DIR_12, 0, 8, KEY_DIR_SC_UP);

			setFont(0, KEY_DIR_6);
			drawString_sub(app, RENTALIN.TEXT.no10343, 480, base_y + KEY_DIR_2, 9 );
			drawString_sub(app, RENTALIN.TEXT.no10344, 480, base_y + KEY_DIR_2 + KEY_DIR_12, 9 );
			
			//スロット
			for (ii = 0; ii < 3; ii++)
			{
				// Slots sit 280 pixels apart, so x is 92, 372 and 652 for slots 0, 1 and 2.
				xx = 92 + 280 * ii;
				//枠
				window_draw( app, xx, 450, 214, 76, 1, 6, 100 );
				//アイコン
				draw_ptn(app, 445, xx + KEY_DIR_8 - KEY_DIR_20, 330);
				//HP
				draw_ptn(app, 450, xx + KEY_DIR_8, 166);//ICO_HP

				// Only the slot under the cursor gets flag 0x4000 in pp, and only when
				// sys_save[KEY_DIR_17] is set. Later text in the slot tests that bit to turn
				// yellow instead of white.
				if (ii == app.selCurPos)
				{
					pp = KEY_DIR_2;
					if (app.sys_save[KEY_DIR_17] != 0)
					{
						pp |= 0x4000;
					}
					//背景
					window_draw( app, xx + KEY_DIR_6, 530, 176, 82, pp, 0, 100 );
				}
				else
				{
					pp = KEY_DIR_2;
					//背景
					window_draw( app, xx + KEY_DIR_6, 530, 176, 82, KEY_DIR_2, 0, 100 );
				}
				
				//農地が空か？
				if (app.sys_save[130 + ii] == 0)
				{
					//アイコン
					if (app.scr_hensu[3401 + ii] >= KEY_DIR_9)
					{
						// A value of KEY_DIR_9 or more in scr_hensu[3401 + ii] means the plot
						// holds a crop. That value minus KEY_DIR_9 picks both the harvest-time
						// entry and the crop pattern drawn from 451.
						__setColor( app, 0xFFFF00 );
						drawString_sub( app, RENTALIN.TEXT.no10345,
										xx + 107, 466,
										9);//収穫まで:
						// ueki_time_get returns the remaining time as hours, minutes and seconds
						// (parts 0, 1 and 2). All three at zero means the crop is ready.
						hh = ueki_time_get(app, ii, 0);
						mm = ueki_time_get(app, ii, 1);
						ss = ueki_time_get(app, ii, 2);
						string strbf = string.Format( RENTALIN.TEXT.no10346, hh, mm, ss);
						drawString_sub( app, strbf,
										xx + 107, 492,
										9);//収穫時間
					
						if (mm == 0 && hh == 0 && ss == 0)
						{
							// While the harvest effect runs for the selected plot, a text replaces
							// the ready icon.
							if (app.farm_efe_set != 0 && req_efe_idx!=0 && ii == app.selCurPos)
							{//エフェクト中
								__setColor( app, 0xFFFF00 );
								setShadowColor( app, 0 );
								drawString_sub( app, RENTALIN.TEXT.no10347,
											xx + KEY_DIR_6 + 88,
											563,
											9);
							}
							else
							{
								draw_ptn(app, 462, xx + KEY_DIR_6 + KEY_DIR_6, 558);
							}
							// Pattern 449 is added only while scr_hensu[3404 + ii] is under 100.
							if (app.scr_hensu[3404 + ii] < 100)
							{
								draw_ptn(app, 449, xx + KEY_DIR_8 + KEY_DIR_8, 214);
							}
							if (app.dialogFlg == 0)
							{
								// Touch key 14 + ii makes the slot tappable. It is not registered
								// while a dialog is up.
								sys_key_req(14 + ii,
											xx + KEY_DIR_6, 530, 176, 82, 1, 2);
							}
						}
						else
						{
							draw_ptn(app, 461, xx + KEY_DIR_6 + KEY_DIR_8,
									544);
							// Shown hours round up: 2 h 0 m 1 s shows 3, while exactly 2 h 0 m 0 s
							// shows 2. The selOpt 1 confirmation uses the same rounding.
							hour = hh;
							if ((mm != 0)||(ss!=0))++hour;
							strbf = RENTALIN.TEXT.no10348 +
												 get_str_small_num(app, hour, 1) + RENTALIN.TEXT.no10349;
							drawString_sub( app, strbf,
											xx + KEY_DIR_6 + 88, 580,
											9);//時間

							// Minutes left are compared with three quarters of the crop's full
							// time, scaled by 60 as hours. A full time of 8 gives 8 * 60 / 4 * 3 =
							// 360, so 6 h 1 m left (361) draws pattern 447 and 6 h 0 m draws 448.
							if (hh * 60 + mm > ueki_syuukaku_time[app.scr_hensu[3401 + ii] - KEY_DIR_9] * 60 / 4 * 3)
							{
					            draw_ptn(app, 447, xx + KEY_DIR_8 + USER_KEY_BUTTON_MAX, 336);
							}
							else
							{
					            draw_ptn(app, 448, xx + KEY_DIR_8 + KEY_DIR_MENU, 294);
							}
							// Growing plots and the nonzero-state plots below stop taking taps
							// while the confirmation bit is set. Ready plots and empty plots check
							// only dialogFlg.
							if ((app.mnuFlg & 0x20000000) == 0 && app.dialogFlg == 0)
							{
								sys_key_req(14 + ii,
								            xx + KEY_DIR_6, 530, 176, 82, 1, 2);
							}
						}
						draw_ptn(app, 464, xx + KEY_DIR_8, 166);//ICO_HP
						draw_ptn(app, 451 + (app.scr_hensu[3401 + ii] - KEY_DIR_9),
								xx + KEY_DIR_8 + KEY_DIR_23, 387);
					}
					else
					{
						draw_ptn(app, 464, xx + KEY_DIR_8, 166);//ICO_HP
						if (( pp & 0x4000 ) == 0)
						{
							__setColor( app, 0xFFFFFF );
						}
						else
						{
							__setColor( app, 0xFFFF00 );
						}
						setShadowColor( app, 0 );
						drawString_sub( app, RENTALIN.TEXT.no10350,
										xx + KEY_DIR_6 + 88,
										560,
										9 );//畑
						if (app.dialogFlg == 0)
						{
							sys_key_req(14 + ii,
										xx + KEY_DIR_6, 530, 176, 82, 1, 2);
						}
					}
				}
				else
				{
					// A nonzero sys_save[130 + ii] draws the plot with the fixed price 100, the
					// same figure the selOpt 2 confirmation formats.
					draw_ptn(app, 464, xx + KEY_DIR_8, 166);//ICO_HP
					draw_ptn(app, 446, xx + KEY_DIR_8 + 5, 248);
					draw_ptn(app, 463, xx + KEY_DIR_6 + KEY_DIR_8,
								544);//new
					draw_ptn(app, 366, xx + KEY_DIR_6 + KEY_DIR_ANA_ALL3,
								574);//大樹
					if (( pp & 0x4000 ) == 0)
					{
						__setColor( app, 0xFFFFFF );
					}
					else
					{
						__setColor( app, 0xFFFF00 );
					}
					setShadowColor( app, 0 );
					draw_kazu_str_sub(app, (long)100, 1,
								xx + KEY_DIR_6 + 108, 580, 0, 8, 10);//農地解放代
					if ((app.mnuFlg & 0x20000000) == 0 && app.dialogFlg == 0)
					{
						sys_key_req(14 + ii,
									xx + KEY_DIR_6, 530, 176, 82, 1, 2);
					}
				}
			}
			setFont(0, KEY_DIR_6 );

			//再確認
			if ((app.mnuFlg & 0x20000000) != 0)
			{
				// Half-transparent black over the whole 960 by 640 screen dims the slots behind
				// the confirmation.
				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
				// selAsk 1 asks the question, and selOpt 1 or 2 picks which one. selAsk 2 shows
				// the result text for the same selOpt.
				if (app.selAsk == 1)
				{//再確認
					string[] str_tbl = new string[2];
					if (app.selOpt == 1)
					{
						hh = ueki_time_get(app, app.selCurPos, 0);
						mm = ueki_time_get(app, app.selCurPos, 1);
						ss = ueki_time_get(app, app.selCurPos, 2);
						hour = hh;
						if ((mm != 0)||(ss!=0))++hour;

						str_tbl[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL4][0], hour);
						str_tbl[1] = menu_sel_str_tbl[KEY_DIR_ANA_ALL4][1];
						// app.selOdr + 1 & 1 parses as (selOdr + 1) & 1, so a selOdr of 0 passes 1
						// and a selOdr of 1 passes 0.
						sel_window_draw(app, 146, 140,
										str_tbl, menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr + 1 & 1, KEY_DIR_8,
										1, 0);
					}
					else if (app.selOpt == 2)
					{
						str_tbl[0] = string.Format(menu_sel_str_tbl[KEY_SENSOR_INIT][0], get_str_small_num( app, 100, 1));
						str_tbl[1] = RENTALIN.TEXT.no10351;
						sel_window_draw(app, 146, 140,
									str_tbl,menu_sel_ans_str_tbl[KEY_SENSOR_INIT],2,	app.selOdr+1&1,KEY_DIR_8,1, 0);
					}
				}
				else if (app.selAsk == 2)
				{//演出
					draw_ptn(app, 1504, 146, 140);
					__setColor( app, 0xFFFFFF );
					setShadowColor( app, 0 );
					if (app.selOpt == 1)
					{
						drawString_sub( app, RENTALIN.TEXT.no10352, 480, 290, 9 );
					}
					else if (app.selOpt == 2)
					{
						drawString_sub( app, RENTALIN.TEXT.no10353, 480, 290, 9 );
					}
					//カーソル
					draw_ptn(app, 77, 726, 420 + (app.sysTim / 4 % 5));
					// The cursor pattern above bobs by sysTim / 4 % 5, which is 0 to 4 pixels and
					// changes every four ticks. The full-screen touch key KEY_DIR_9 lets any tap
					// go on.
					sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				}
				app.clrDrw |= 0x20000000;
			}

			draw_2d_req_draw_sub(app, 3);
		}
		else
		{//収穫開始
			//枠
			window_draw( app, KEY_DIR_18, base_y, 896, 76, 1, 0, 100 );
			//タイトル
			menu_title_draw(app, KEY_DIR_4, base_y - 80, null, 582);//農地

			//枠
			window_draw(app, KEY_DIR_18, base_y+104, 896, 352, 1, 0, 100);

			//移動中じゃなければ
			if ((app.have_item_list_max > 0)&&(app.menu_pos_spd_x == 0))
			{
				__setColor( app, 0xFFFFFF );
				setShadowColor( app, 0 );
				//////////////アイテム名
				for (ii = 0; ii < 2; ii++)
				{
					// Each item has two description lines, at (id << 1) and (id << 1) + 1 of
					// item_setumei_tbl; item 5 uses entries 10 and 11. They are drawn only with a
					// non-empty list and while the list is not sliding (menu_pos_spd_x is 0).
					drawString_sub( app, get_quest_setumei_chg(app, item_setumei_tbl[ ( app.have_item_list[app.itemIdx] << 1 ) + ii]),
									KEY_DIR_MOVE, base_y + KEY_DIR_2 + ii * KEY_DIR_12, 8);
				}
			}
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

			// Both branches draw the same eight-per-page list. With the confirmation open it gets
			// mode 2 and touch key -1; otherwise it gets mode 0 and key 14.
			if ((app.mnuFlg & 0x20000000) != 0)
			{
				//////////スロット
				item_list_draw2(app, 94, base_y + 104 + KEY_DIR_8, 376, 72, 390, 80, 
					app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, 
					app.have_item_list_max, 2, app.itemIdx, 
					2, 0, 0, -1, 0);
				//再確認
				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
				sel_window_draw(app, 146, 140,
								menu_sel_str_tbl[KEY_DIR_ANA_ALL3],
								menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3],
								2, app.selOdr + 1 & 1,
								KEY_DIR_8,
								1, 0);
				app.clrDrw |= 0x20000000;
			}
			else
			{
				//////////スロット
				item_list_draw2(app, 94, base_y + 104 + KEY_DIR_8, 376, 72, 390, 80, 
					app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, 
					app.have_item_list_max, 2, app.itemIdx, 
					0, 0, 0, 14, 0);
			}

			//リストウィンドウ
			sub_window_draw(app, 218, 544, 522, 1 );
			__setColor( app, 0xFFFFFF );
			drawString_sub( app, RENTALIN.TEXT.no10354, 480, 546, 9 );//収穫リスト
			// Page arrows appear only when the list runs past one page of eight.
			if (app.have_item_list_max > 8)
			{
				draw_page_allow( app, base_y + 254, null );
			}
		}
	}


	private void menu_farm_ret(GameLib app)
	{
		// The back key undoes one level at a time. It first clears the confirmation bit, then
		// steps back from the harvest list (genCnt down by one). Only from the slot view does it
		// leave the menu, resetting soft keys, title and selection before kill_menu and the frame
		// image release.
		if ((app.mnuFlg & 0x20000000) != 0)
		{
			app.mnuFlg &= ~0x20000000;
		}
		else
		{
			if (app.genCnt != 0)
			{
				--app.genCnt;
			}
			else
			{
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.sub_cock_draw_cancel_flg = 0;
				app.genCnt = 0;
				app.menu_title = RENTALIN.TEXT.no10355;
				sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
				kill_menu();
				image_delete(app, KEY_DIR_31);//フレーム 共通
				GSYS.res_unload_req_flg = 1;
			}
		}
		// This runs after every back press, whichever branch was taken.
		syuukaku_time_err_chk(app);
	}

	private int farm_syuukaku_chk(GameLib app)
	{
		// Returns 1 at the first of the three plots that has sys_save[130 + ii] at 0, holds a
		// crop, and has zero time left; this is the same ready test menu_farm_draw uses. Otherwise
		// it returns 0.
		int rt=0;
		for( int ii=0 ; ii<3 ; ii++ )
		{
			//農地が空か？
			if (app.sys_save[130 + ii] == 0)
			{
				//アイコン
				if (app.scr_hensu[3401 + ii] >= KEY_DIR_9)
				{
					int hh,mm,ss;
					hh = ueki_time_get(app, ii, 0);
					mm = ueki_time_get(app, ii, 1);
					ss = ueki_time_get(app, ii, 2);
					if (mm == 0 && hh == 0 && ss == 0)
					{
						rt=1;
						break;
					}
				}
			}
		}
		return rt;
	}

	private int quest_list_make( GameLib app, short[] list )
	{
		// Fills list with the quest numbers that pass their conditions, in the order of
		// quest_narabi_tbl row 1, and returns how many. list may be null to get only the count;
		// otherwise it needs room for every quest that passes. Only row 1 is walked, because ii
		// runs from 1 to below 2.
		int pat, cnt0, cnt1, xx;
		short cnt2, ii, idx, yy, ww;
		int kk;
		int vv;
		int stt, use;
		long tt;
		int[] ignore_list;
		
		cnt1 = 0;//リストカウンタ
		stt = 0;
		ignore_list = new int[0];
		for (ii = 1; ii < 2; ii++)
		{//パターン
			cnt0 = quest_narabi_tbl[ii].Length;
			for (cnt2 = 0; cnt2 < cnt0; cnt2++)
			{
				// 9999 marks the place as not listed. A quest whose scr_flg[400 + q] is 2 skips
				// the conditions entirely. Conditions are looked up by place cnt2, not by quest
				// number.
				idx = 9999;
				//指定のクエスト
				if (app.scr_flg[400 + quest_narabi_tbl[ii][cnt2]] != 2 && cnt2 < quest_make_tbl.Length)
				{//表示
					pat = 0;
					xx = quest_make_tbl[cnt2].Length;
					if (xx > 0)
					{
						for (yy = 0; yy < xx; yy++)
						{
							// Types _KEY_DIR_14, _KEY_DIR_15 and 0x3 require scr_hensu[kk] to be
							// >= vv, == vv and <= vv. _KEY_DIR_16, 0x5 and 0x6 test scr_flg the
							// same way, 0x7 requires a set bit, and any other type passes. For
							// example, a type 0x6 word with value 3 lists the quest only while
							// scr_flg[kk] is 3 or less.
							tt = quest_make_tbl[cnt2][yy] & 0xF0000000;
							kk = (quest_make_tbl[cnt2][yy] & 0x0FFF0000) >> KEY_DIR_2;
							vv = quest_make_tbl[cnt2][yy] & 0x0000FFFF;
							if(tt==_KEY_DIR_14)
							{
								if (app.scr_hensu[kk] < vv)
								{
									pat = 1;
								}
							}
							else if(tt==_KEY_DIR_15)
							{
								if (app.scr_hensu[kk] != vv)
								{
									pat = 1;
								}
							}
							else if(tt==0x30000000L)
							{
								if (app.scr_hensu[kk] > vv)
								{
									pat = 1;
								}
							}
							else if(tt==_KEY_DIR_16)
							{
								if (app.scr_flg[kk] < vv)
								{
									pat = 1;
								}
							}
							else if(tt==0x50000000L)
							{
								if (app.scr_flg[kk] != vv)
								{
									pat = 1;
								}
							}
							else if(tt==0x60000000L)
							{
								if (app.scr_flg[kk] > vv)
								{
									pat = 1;
								}
							}
							else if(tt==0x70000000L)
							{
								// vv packs the bit test's arguments: (vv >> KEY_DIR_SC_UP) &
								// KEY_DIR_1, and the low 12 bits plus one.
								if (sint_bit_get(app, app.scr_hensu, kk, ((vv >> KEY_DIR_SC_UP) & KEY_DIR_1), ((vv & 0xFFF) + 1)) == 0)
								{
									pat = 1;
								}
							}
							// The first failing condition ends the scan, so every condition must
							// pass.
							if (pat != 0)
							{
								break;
							}
						}
					}
					else
					{
						// A place with no condition words is never listed.
						pat = 1;
					}
					if (pat == 0)
					{
						idx = quest_narabi_tbl[ii][cnt2];
					}
				}
				//////////アサイン
				if (idx != 9999)
				{
					// stt moves from 0 to 1 when a negative quest number with flag 0 is met, or to
					// 2 when an ignore_list entry with flag 0 is met. In states 1 and 2, a quest
					// found in ignore_list whose flag is not 1 is dropped. ignore_list is built
					// empty here, so every quest that passed its conditions is counted.
					use = 1;
					if ( stt == 0 )
					{
						if(idx<0 && app.scr_flg[ 400 + idx ] == 0)
						{//依頼クエ
							stt = 1;
						}
						else
						{
							for (ww = 0; ww < ignore_list.Length; ww++)
							{
								if(idx==ignore_list[ww] && app.scr_flg[ 400 + idx ] == 0)
								{
									stt = 2;
									break;
								}
							}
						}
					}
					else if ( stt == 1 )
					{
						for ( ww = 0 ; ww < ignore_list.Length ; ww++ )
						{
							if ( idx == ignore_list[ww] && app.scr_flg[ 400 + idx ] != 1 )
							{
								break;
							}
						}
						if ( ww < ignore_list.Length )
						{
							use=0;
						}
					}
					else
					{//依頼
						for ( ww=0 ; ww < ignore_list.Length ; ww++ )
						{
							if ( idx == ignore_list[ww] && app.scr_flg[ 400 + idx ] != 1 )
							{
								break;
							}
						}
						if ( ww < ignore_list.Length )
						{
							use=0;
						}
					}
					if( use!=0 )
					{
						// cnt1 counts even when list is null, so the return value is the same with
						// or without a buffer.
						if(list!=null)
						{
							list[cnt1] = idx;
						}
						cnt1++;
					}
				}
			}
		}
		return cnt1;
	}
	/////////////////////////////////////////////////////////////////
	//ミッション
	private void menu_mission_init( GameLib app )
	{
		// Resets the dialog step and puts the cursor at the top of page 0. It then rebuilds
		// have_item_list and its count and clears scr_hensu[1250] before registering the mission
		// ctrl/draw/ret trio.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selUse = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selOptSta = 0;
		app.selOpt = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = (short)quest_list_make(app, app.have_item_list);
		shared_data.sys_window_flg |= KEY_DIR_18;
		//クエスト遷移変数
		app.scr_hensu[1250] = 0;
		app.menu_title = RENTALIN.TEXT.no10356;
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(menu_mission_ctrl, menu_mission_draw, menu_mission_ret);
	}

	// Back key (the menus call ret for it, not ctrl): the steps menu_mission_ctrl's soft key takes (the result 3 to the list, 4 to
	// the question, the others one back); from the list, back to the main menu as the memo goes (menu_memo_ret).
	private void menu_mission_ret( GameLib app )
	{
		if ( app.selUse == 0 )
		{
			menu_memo_ret( app );
		}
		else
		{
			app.selUse = ( app.selUse == 3 ) ? 0 : ( app.selUse == 4 ) ? 1 : app.selUse - 1;
		}
	}

	private void menu_mission_ctrl( GameLib app )
	{
		// Steps the mission menu by selUse: 0 is the quest list, 1 the accept question (selAsk 0
		// means yes), 3 the accepted message and 4 a second question on selOpt; 2 does nothing.
		// Nothing runs while a dialog is open.
		int ii;
		int flg = 0;
		
		app.cptDrw |= 0x1000;
		if ( app.dialogFlg == 0 )
		{
			// Soft key 1 from the list writes scr_hensu 3, 0 and 4 and resets genFlg and genCnt.
			// From the other steps it goes back the same way menu_mission_ret does.
			if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
			{
				snd_req_sub( app, KEY_DIR_11, 1 );
				if ( app.selUse == 0 )
				{
					app.scr_hensu[3] = KEY_DIR_30;			//モード
					app.scr_hensu[0] = 1;			//ゲーム次レベル
					app.scr_hensu[4] = 1;			//ゲーム戦闘スキップ
					app.not_flip_cnt = 3;
					app.genFlg = 0;
					app.genCnt = 0;
				}
				else if ( app.selUse == 3 )
				{
					app.selUse = 0;
				}
				else if ( app.selUse == 4 )
				{
					app.selUse = 1;
				}
				else
				{
					--app.selUse;
				}
			}
			else
			{
				//////////カーソル変更
				if ( ( ( app.joyCnt & 2249 ) == 0 ) &&
					 ( app.menu_pos_add_x == 0 ) &&
					 ( app.selUse == 0 ) &&
					 ( ( app.joyTrg & 0x1F80000 ) != 0 ) )
				{
					// The six bits of 0x1F80000 stand for the six list slots of a page. The key
					// index minus 5, plus the page start itemIdxSta, gives the item. Tapping the
					// item already selected sets flg, so the tap acts as confirm.
					ii = get_sc_key_idx( app.joyTrg & 0x1F80000 ) - 5 + app.itemIdxSta;
					if ( app.itemIdx != ii )
					{
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.itemIdx = ii;
					}
					else
					{
						flg = 1;
					}
				}
				int flk = 0;
				if(app.selUse == 0)
				{
					// オーバーフロー対策
					int max_page = app.have_item_list_max / 6 * 6;
					if(max_page==app.have_item_list_max)max_page-=6;

					//フリック入力
					flk= menu_flick_chk(app, app.itemIdxSta, max_page);

					//ページ切り替え
					if(flk==0)
					{
						// The page count rounds up as (max + 5) / 6, so 13 items make 3 pages. A
						// positive result names the page plus one. Flick result 2 jumps to the
						// first page and 3 to the last.
						flk = page_window_touch_ctrl(app, 480, 80 + 78 - 2 + 80, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, 1);
						if(flk>0)
						{
							//PGを切り替える
							page_window_touch_jump_set(app, flk - 1, app.itemIdxSta, 6, 1);
						}
					}
					else if(flk==2)
						menu_flick_set( app, 0, app.itemIdxSta, 6, 1, 1 );
					else if(flk==3)
						menu_flick_set( app, max_page/6, app.itemIdxSta, 6, 1, 1 );

					if(flk==0)
					{
						if ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0) || ( flg == 1 ) )
						{
							if ( app.have_item_list_max > 0 )
							{
								snd_req_sub( app, KEY_DIR_11, 1 );
								app.selUse = 1;
								app.selAsk = 1;
								app.genFlg = 0;
								app.genCnt = 0;
								// The quest's scr_flg[400 + q] decides the outcome. 0 opens the
								// accept question with yes preselected. 1 or more closes it again
								// and shows a dialog: one text for 2 or more, another for 1.
								ii = app.scr_flg[400 + app.have_item_list[app.itemIdx]];
								if ( ii >= 1 )
								{
									app.selUse = 0;
									app.selAsk = 0;
									app.dialogFlg = 2;
									if ( ii >= 2 )
									{
										dialog(app, RENTALIN.TEXT.no10357);//依頼は二つまでしか受けられません
									}
									else
									{
										dialog(app, RENTALIN.TEXT.no10358);//同じ依頼は受けられません
									}
								}
								else
								{
									app.selOptSta = 0;
								}
							}
						}
						else
						{
							// When the cursor control did not move the cursor, the joyCnt 1 bit
							// moves two rows down. The joyCnt 8 bit returns to the top row of the
							// page in the same column.
							ii = app.itemIdx;
							item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
							if ( ii == app.itemIdx )
							{
								if ( ( app.joyCnt & 1 ) != 0 )
								{
									// Two rows of two is +4, then the cursor backs off one row at
									// a time until it is inside the list. With 5 items, 1 goes to
									// 5 and then 3. With 1 item, 0 goes to 4, then 2, then 0.
									app.itemIdx = app.itemIdx + 6 - 2;
									while(app.itemIdx>=app.have_item_list_max)
									{
										app.itemIdx -= 2;
									}
									if ( app.itemIdx < 0 )
									{
										app.itemIdx += 2;
									}
								}
								else if ( ( app.joyCnt & 8 ) != 0 )
								{
									// itemIdx % 2 keeps the column: item 9 on the page starting at
									// 6 goes to 7.
									app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
								}
								if ( ii != app.itemIdx )
								{
									snd_req_sub( app, KEY_DIR_10, 1 );
								}
							}
						}
					}

					// flg now holds the old page start, so a plain flick moves the cursor by the
					// same amount. A start moving from 6 to 12 moves item 8 to 14, which is then
					// clamped to the last item. A pending jump index overrides this and is reset
					// to -1 after use.
					flg = app.itemIdxSta;
					flk = menu_flick_ctrl(app, ref app.itemIdxSta, 6, 0);
					if(flk != 0)
					{
						if(app.menu_flick_jump_idx >= 0)
						{
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if(app.menu_flick_jump_csr >= 0)
							{
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
						{
							app.itemIdx+= app.itemIdxSta-flg;
						}
						if(app.itemIdx>=app.have_item_list_max)
						{
							app.itemIdx=app.have_item_list_max-1;
						}
					}
				}
				else if (app.selUse == 1)
				{
					//作戦選択
					if ( ( ( app.joyCnt & 2249 ) == 0 ) && ( ( app.joyTrg & 0xC000 ) != 0 ) )
					{
						// The two bits of 0xC000 are the two answer buttons. The draw side
						// registers touch keys 14 + ii for them only while selUse is 1.
						app.selAsk = get_sc_key_idx( app.joyTrg & 0xC000 );
						flg = 1;
					}
					if ( app.genFlg == 0 && ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( flg == 1 ) ) )
					{
						snd_req_sub( app, KEY_DIR_11, 1 );
						// Yes accepts the selected quest and shows the accepted message (selUse
						// 3); no returns to the list. (selAsk + 1) & 1 flips between 0 and 1 on
						// the joyCnt 9 bits.
						if ( app.selAsk == 0 )
						{
							ii = app.have_item_list[app.itemIdx];
							quest_accept(app, app.have_item_list[app.itemIdx]);
							app.selUse = 3;
						}
						else
						{
							app.selUse = 0;
						}
					}
					else if ( ( app.joyCnt & 9 )!= 0 )
					{
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.selAsk = ( ( app.selAsk + 1 ) & 1 );
					}
				}
				else if ( app.selUse == 2 )
				{
				}
				else if ( app.selUse == 3 )
				{
					// Any of the 0x4800 bits closes the message and returns to the list.
					if ( ( app.joyTrg & 0x4800 ) != 0 )
					{
						snd_req_sub( app, KEY_DIR_11, 1 );
						app.selUse = 0;
					}
				}
				else if ( app.selUse == 4 )
				{
					if ( ( ( app.joyCnt & 2249 ) == 0 ) && ( ( app.joyTrg & 0xC000 ) != 0 ) )
					{
						app.selOpt = get_sc_key_idx( app.joyTrg & 0xC000 );
						flg = 1;
					}
					if ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( flg == 1 ) )
					{
						snd_req_sub( app, KEY_DIR_11, 1 );
						// selOpt follows the same pattern: 1 accepts, and anything else goes back
						// to the question (selUse 1). The joyCnt 192 bits flip selOpt.
						if ( app.selOpt == 1 )
						{
							quest_accept(app, app.have_item_list[app.itemIdx]);
							app.selUse = 3;
						}
						else
						{
							app.selUse = 1;
						}
					}
					else if ( ( app.joyCnt & 192 ) != 0 )
					{
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.selOpt = ( ( app.selOpt + 1 ) & 1 );
					}
				}
			}
		}
	}

	private void menu_mission_draw(GameLib app)
	{
		// Draws the page strip, the selected quest's details and the six-per-page list. When
		// selUse is not 0, it also draws the dimmed question or the accepted message on top.
		int ii,yy,xx,pp,base_y;

		base_y = 80;

		draw_menu_back(app);
		////ページ
		if(app.menu_flick_jump_idx >= 0)
		{
			// While a flick jump is pending, the page strip already shows the target page and does
			// not slide.
			page_window_draw(app, 480, 80 + 78 - 2 + 80,
					 KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960, 1);
		}else{
			page_window_draw(app, 480, 80 + 78 - 2 + 80,
					 KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960, 1);
		}

		__setColor( app, 0xFFFFFF );
		setFont(0, KEY_DIR_4);
		//枠
		window_draw( app, KEY_DIR_18, base_y, 896, 156, 1, 0, 100 );
		//タイトル
		menu_title_draw(app, KEY_DIR_4, base_y - 80, null, 516);//ミッション

		//枠
		window_draw( app, KEY_DIR_18, base_y + 104 + 80, 896, 272, 1, 0, 100 );
		setFont(0, KEY_DIR_6 );

		__setColor( app, 0xFFFFFF );
		if ((app.have_item_list_max > 0)&&(app.menu_pos_spd_x == 0))
		{
			//アイテム名
			for (ii = 0; ii < 3; ii++)
			{
				// The quest's quest_setumei_tbl row supplies the text: entries 0 to 2 are the
				// three lines, 4 follows the rank label, 3 the level label, and 5 and 6 fill the
				// requester line.
				drawString_sub( app, get_quest_setumei_chg(app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][ii]),
								223,
								base_y + KEY_DIR_2 + ii * KEY_DIR_12, 8);
			}
			//ランク Rank
			__setColor( app, 0x00FFFF );
			drawString_sub( app, RENTALIN.TEXT.no10359, 223, base_y + KEY_DIR_2 + 78, 8 );//ランク Rank
			__setColor( app, 0xFFFFFF );
			drawString_sub( app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][4], 295, base_y + KEY_DIR_2 + 78, 8 );

			//推奨 Lv
			__setColor( app, 0x00FFFF );
			drawString_sub( app, RENTALIN.TEXT.no10360, 493, base_y + KEY_DIR_2 + 78, 8 );//推奨 Lv
			__setColor( app, 0xFFFFFF );
			drawString_sub( app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][3], 585, base_y + KEY_DIR_2 + 78, 8 );

			__setColor( app, 0xFFB000 );
			drawString_sub( app, RENTALIN.TEXT.no10361, 223, base_y + KEY_DIR_2 + 104, 8 );//依頼人
			__setColor( app, 0xFFFFFF );
			drawString_sub( app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][5], 295, base_y + KEY_DIR_2 + 104, 8 );
			drawString_sub( app, quest_setumei_tbl[app.have_item_list[app.itemIdx]][6], 485, base_y + KEY_DIR_2 + 104, 8 );
		}
		__setColor( app, 0xFFFF00 );
		setFont(0, KEY_DIR_6 );

		drag_area_set(0, -screen_ofx, -screen_ofy , screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		ii = 0;
		//////////スロット
		item_list_draw2(app, 94, base_y + 104 + KEY_DIR_8 + 80, 376, 72, 390, 80, 
			app.have_item_list, quest_name_tbl, app.itemIdxSta, 6, 
			app.have_item_list_max, 2, app.itemIdx, 
			ii, KEY_DIR_13, 0, KEY_DIR_5, 0);

		if (app.have_item_list_max > 6)
		{
			draw_page_allow( app, base_y + 254, null );
		}
		if (app.selUse != 0)
		{
			fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
			draw_ptn(app, 1504, 146, 140);
			if ( app.selUse != 3 )
			{
				__setColor( app, 0xFFFFFF );
				drawString_sub( app, RENTALIN.TEXT.no10364, 480, 220, 9 );//依頼を受けますか？
				for (ii = 0; ii < 2; ii++)
				{
					__setColor( app, 0xFFFFFF );
					pp = KEY_DIR_2;
					yy = 0;
					xx = 100;
					//選択非選択状態で色を変える
					if(ii == app.selAsk && app.genCnt == 0 && app.sys_save[KEY_DIR_17]!=0)
					{
						pp |= 0x4000;
						yy = 0;
						__setColor( app, 0xFFFF00 );
					}

					// Touch key 14 + ii is registered only while selUse is 1 and no dialog is
					// open; the other steps pass 0.
					draw_win_cur_area(app, 146 + sel_btn_pos_tbl[1, 0], 
													310 + ii*sel_btn_pos_tbl[1, 2], 
													sel_btn_pos_tbl[1, 1], KEY_DIR_MENU, pp, yy, xx,
													(((app.selUse != 1) || (app.dialogFlg != 0))?0:(14 + ii)));
					// The label's x is the button centre, and its y centres a font_size line in a
					// button KEY_DIR_MENU tall. yy is reused to pick answer row 71.
					yy = 71;
					//カーソルを拡大した場合も　幅を渡して対処する
					drawString_sub_key( app, 
									menu_sel_ans_str_tbl[yy][ii],
									146 + sel_btn_pos_tbl[1, 0] + sel_btn_pos_tbl[1, 1] / 2, 
									(310+(ii*sel_btn_pos_tbl[1, 2])) + (KEY_DIR_MENU - font_size) / 2,
									9, (((app.selUse != 1) || (app.dialogFlg != 0))?0:(14 + ii)));
				}
			}
			if ( app.selUse == 3 )
			{
				draw_ptn(app, 1504, 146, 140);
				{
					__setColor( app, 0xFFFFFF );
					setShadowColor( app, 0 );
					drawString_sub( app, RENTALIN.TEXT.no10365, 480, 292, 9 );//タップで次へ
					//カーソル
					draw_ptn(app, 77, 726, 420 + (app.sysTim / 4 % 5));
					// A full-screen touch key 14 lets any tap leave the accepted message.
					sys_key_req(14, -screen_ofx, -screen_ofy , screen_width, screen_height, 1, 2);
				}
			}
		}
	}

	private int quest_narabi_idx_get(GameLib app, int quest_no)
	{
		// Searches quest_narabi_tbl row 1 in order and returns the first place holding quest_no.
		// It returns 0 when the quest is absent, so an unknown quest reads the tables of place 0.
		int ii;
		int pat = 1;
		int idx = 0;

		for (ii = 0; ii < quest_narabi_tbl[pat].Length; ii++)
		{
			if (quest_narabi_tbl[pat][ii] == quest_no)
			{
				idx = ii;
				break;
			}
		}
		return idx;
	}

	// 現在選択されているクエストが依頼かチェック
	private int quest_hen_idx_get(GameLib app, int quest_no)
	{
		int hen_idx;

		// Returns the quest's scr_flg[400 + quest_no] when it is above 0, and -1 otherwise.
		hen_idx = -1;
		if(app.scr_flg[400+quest_no]>0)
		{
			hen_idx = app.scr_flg[400+quest_no];
		}
		return hen_idx;
	}

	private void quest_accept(GameLib app, int quest_no)
	{
	int idx;
	int ii;
	int nn;
	int cc;
	int hh;
	long tt;
		// Acts only on a quest whose flag is 0, so a second call for the same quest changes
		// nothing.
		if(app.scr_flg[400+quest_no] == 0)
		{
			app.scr_flg[400+quest_no] = 1;
			last_accept_quest_no = quest_no;
			///////////
			idx = quest_narabi_idx_get(app, quest_no);
			{
				// Type _KEY_DIR_14 sets the bit in scr_hensu 312 chosen by hh + 1. _KEY_DIR_15
				// stores hh in scr_hensu[cc], 0x3 stores it in scr_flg[cc], and other types are
				// skipped.
				nn = quest_chg_set[idx].Length;
				for(ii=0;ii<nn;++ii)
				{
				tt = quest_chg_set[idx][ii] & 0xF0000000;
				cc = (quest_chg_set[idx][ii] & 0x0FFF0000) >> KEY_DIR_2;
				hh = quest_chg_set[idx][ii] & 0x0000FFFF;
					if(tt==_KEY_DIR_14)
					{
						sint_bit_set(app, app.scr_hensu, 312/*SLCT_SDL*/ , 3, hh+1, 1);
					}
					else if(tt==_KEY_DIR_15)
					{
						// (short) keeps the low 16 bits, so hh 65535 stores -1.
						app.scr_hensu[cc] = (short)hh;
					}
					else if(tt==0x30000000L)
					{
						// (sbyte) keeps the low byte, so hh 300 stores 44 and hh 200 stores -56.
						app.scr_flg[cc] = (sbyte)hh;
					}
				}
			}
		}
	}

	private void menu_dummy_init( GameLib app )
	{
		// Placeholder menu: it draws two empty frames, takes no input, and closes on the back key.
		add_menu(menu_dummy_ctrl, menu_dummy_draw, menu_dummy_ret);
	}
	
	private void menu_dummy_ctrl(GameLib app)
	{
	}

	private void menu_dummy_draw(GameLib app)
	{
		window_draw( app, KEY_DIR_18, 80, 896, 76, 1, 0, 100 );
		window_draw( app, KEY_DIR_18, 80 + 104, 896, 352, 1, 0, 100 );
	}
	
	private void menu_dummy_ret(GameLib app)
	{
		kill_menu();
	}

	/////////////////////////////////////////////////////////////////
	//カメラ関連
	private void set_3d_camera2(GameLib app, int type, int mode, int time, int wait, int wait2 = -1, Vector3 ? ofs = null)
	{
		// Both branches forward the same ofs value. The 1 passed before it is what separates this
		// from set_3d_camera, which passes 0.
		if ( ofs != null )
		{
			set_3d_camera_sub(app, type, mode, time, wait, wait2, 1, ofs);
		}
		else
		{
			set_3d_camera_sub(app, type, mode, time, wait, wait2, 1, null);
		}
	}

	// gameSystem.BattleHud.cs gives only the type: mode, time and wait 0, as most callers pass them.
	private void set_3d_camera(GameLib app, int type, int mode = 0, int time = 0, int wait = 0, int wait2 = -1, Vector3 ? ofs = null)
	{
		if ( ofs != null )
		{
			set_3d_camera_sub(app, type, mode, time, wait, wait2, 0, ofs);
		}
		else
		{
			set_3d_camera_sub(app, type, mode, time, wait, wait2, 0, null);
		}
	}
}
