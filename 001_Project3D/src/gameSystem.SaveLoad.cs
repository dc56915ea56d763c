/*
 * Runs three jobs that share the GameLib state: the overlay objects drawn above the map, the title
 * screen, and saving and loading. The overlay uses a pool of 400 slots. map_top_obj_draw spawns
 * objects on frame timers, moves them in 65535-scaled fixed point, frees them and draws them, and
 * map_top_obj_draw2 darkens the screen to match map_top_obj_mode. A save packs scr_flg (7000
 * bytes) and scr_hensu (27656 shorts, low byte first) into the 62312-byte any_buff and writes it
 * to a numbered record file. game_load and save_item_make read the same layout back. mem_flg and
 * mem_hensu hold a second copy of the work, and game_save and game_load fill it.
 */
using UnityEngine;
using System.Text;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Set to false while the overlay objects and the title backdrop are drawn, and back to true
	/// after them.
	/// </summary>
	bool clip_enable_flg;
	/// <summary>
	/// game_load sets this to 1 after it finishes restoring.
	/// </summary>
	static long game_q_save_flg;
	/// <summary>
	/// When set, the next save to a slot other than 3 clears it and calls kakin_point_update.
	/// </summary>
	bool kakin_point_henkou;
	/// <summary>
	/// When nonzero, overlay spawns use the wide placement even when layer_zoom[1] is 1.
	/// </summary>
	int zoom_normal_flg;





/// <summary>
/// Each row holds pairs of (stop-area index, zoom limit), and map_zoom_limit_chk scans them. An
/// empty row leaves that function's default of 10.
/// </summary>
short[][] map_zoom_limit_tbl = System.Array.ConvertAll(new short[100][], _ => new short[0]);		// content not in the project; sized to the indexes read: one row per map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), pairs looped by Length
/// <summary>
/// pad_chg_chk wraps sys_save[0x1c] to 0 once it reaches opt_idx_cnt[4]-1, which is 6.
/// </summary>
sbyte[] opt_idx_cnt = { 2, 0, 0, 0, 7 };		// values per option row: row 0 the touch particle sys_save[KEY_DIR_MENU] off 0 / on 1 (gameSystem.GameLoop.cs tests != 0), row 4 the pad type sys_save[0x1c] 0..6 (pad_ptn_tbl has 7 entries, pad_chg_chk)
short[] title_bg_y_tbl = new short[4];		// content not in the project; sized to the indexes read: srnd % 4
int[] title_bg_spd_tbl = new int[3];		// content not in the project; sized to the indexes read: srnd % 3
int[][] top_half_area_tbl = new int[0][];		// content not in the project; sized to the indexes read: rows looped by Length
/// <summary>
/// Columns are 0 x offset, 1 base pattern, 2 and 3 the x and y speeds given to map_top_obj_make.
/// Rows 0..7 serve overlay types 0 and 3, and rows 8..15 serve type 2.
/// </summary>
int[,] top_obj_make_tbl = new int[16, 4];		// content not in the project; sized to the indexes read: make_idx 0..15 ((srnd/8)%8 + 8), columns 0..3
/// <summary>
/// Colour in 0xRRGGBB form that SprReqSubRGB applies to every cloud drawn on that map.
/// </summary>
int[] kumo2_col_tbl = new int[100];		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))
/// <summary>
/// For each of the 3 channels (alpha, y scale, x scale, all in percent), column 0 is the start
/// value, column 1 the peak value, and column 2 the period in frames.
/// </summary>
int[,,] kumo2_ctrl_tbl = new int[8, 3, 3];		// content not in the project; sized to the indexes read: rows 0..7 (bits 24.. of map_top_obj_ptn), 3 channels, columns 0..2
// Files of map index idx by type (0 pattern, 1 heights, 2 stops, 3 warps, 4 upper layers, 5 enemies:
// gameSystem.MapTiles.cs). Map numbers run to 99 (worpMap 396 = map 99); the plain form names no file, which
// map_data_read counts as read and the loaders as empty. Maps 0 and 1 have their warps (a warp each to the other)
// and their patterns (size and cells of field00, 14x8, and field01, 40x6; cell 0 floor, 1 wall, attributes from the
// map's attribute file in map_atr_file_table: GALMap, files/Map/Yuka_1);
// map 0 has its enemy file (Resources/field00_emy).
string[][] map_ptn_file_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 100), i => new string[] { (i < 2) ? "files/Map/map0" + i : "", "", "", (i < 2) ? "3D/Map/field0" + i + "_worp" : "", "", (i == 0) ? "field00_emy" : "" }));

/// <summary>
/// game_load resets this to 0.
/// </summary>
static int exp_event_req_flg;
/// <summary>
/// When nonzero, cock_half_wait_init sets the wait to 0.
/// </summary>
int sys_ana_touch_set_flg;




/// <summary>
/// Runs once per frame. While rireki_disp_flg is clear it spawns objects for the current
/// map_top_obj_type and steps the mode cycle of type 3. It then moves, frees and draws every slot
/// whose map_top_obj_use is not negative.
/// </summary>
void map_top_obj_draw(GameLib app)
{
	int i, j;
	int x = 0;
	int y = 0;
	int make_idx = 0;
	int ptn = -1;
	// Random horizontal jitter for slots of kind 1: about -0.5, 0 or +0.5 pixel in 65535 fixed
	// point.
	int[] spd_tbl = new int[] {-32767,	0,	 32767	};
	int spd_idx = 0;
	int idx;
	int k, l, m, n;
	int[] ofs = new int[3];


	if( app.map_top_obj_on == 0 ){
		return;
	}
	if( app.scr_flg[139] != 0 ){
		return;
	}

	// While rireki_disp_flg is set, spawning and the frame counters stop, so map_top_obj_make_time
	// does not advance.
	if( app.rireki_disp_flg == 0 ){
		app.map_top_obj_make_time++;
		if( app.map_top_obj_type == 0 || app.map_top_obj_type == 3 ){
			// This is true on frames 600, 1200 and so on, and only while scr_flg[182] is clear.
			if( app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0 ){
				// Starts the darkening cycle (mode 1) only from mode 0, only when no script lock
				// or message wait is active, and with a chance of KEY_DIR_16 out of 100.
				if( app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && (srnd(app)%100) < KEY_DIR_16 ){
					if( Scr_lock_chk(app) == false && app.scr_msg_wait == 0 ){
						app.map_top_obj_mode = 1;
					}
				}
				if( app.map_top_obj_type == 0 || app.map_top_obj_mode == 0 ){
					// Picks a spawn row from 0..7. The pattern is that row's base pattern plus
					// 0..2.
					make_idx = (srnd(app) / 8) % 8;

					ptn = top_obj_make_tbl[make_idx, 1] + (srnd(app)%3);
					// The first placement takes x from the left screen edge with the table offset
					// doubled, and y 320 pixels higher. The second centres on scr_x. Both lift the
					// object by twice its pattern height.
					if( layer_zoom[1] != 1 || zoom_normal_flg != 0 ){
						x = app.scr_x - screen_width/2 + top_obj_make_tbl[make_idx, 0]*2 + (srnd(app)%120) - 60;
						y = app.scr_y - 320 - get_ptn_height(app, ptn)*2;
					}
					else{
						x = app.scr_x + top_obj_make_tbl[make_idx, 0] + (srnd(app)%120) - 60;
						y = app.scr_y - get_ptn_height(app, ptn)*2;
					}
					// Coordinates go in as pixels times 65535. Slot kind 0 means the position is
					// anchored to the map and shifted by scr_x and scr_y when drawn.
					map_top_obj_make(app, 0, x*65535, y*65535, ptn, top_obj_make_tbl[make_idx, 2], top_obj_make_tbl[make_idx, 3]);
				}
			}

			// The type 3 mode cycle runs 1 for 10 frames, then 2 until it ends, then 3 for 20
			// frames, then back to 0. map_top_obj_draw2 draws the darkening for each mode.
			if( app.map_top_obj_type == 3 ){
				if( app.map_top_obj_mode >= 1 ){
					if( app.map_top_obj_mode == 3 ){
						app.map_top_obj_sub_time++;
						if( app.map_top_obj_sub_time >= 20 ){
							app.map_top_obj_mode = 0;
							app.map_top_obj_sub_time = 0;
						}
					}
					else if( app.map_top_obj_mode == 1 ){
						app.map_top_obj_sub_time++;
						if( app.map_top_obj_sub_time >= 10 ){
							app.map_top_obj_mode = 2;
							app.map_top_obj_sub_time = 0;
						}
					}
					else if( app.map_top_obj_mode == 2 ){
						// Mode 2 ends at once when a script lock or message wait begins.
						// Otherwise, on every 300th frame, it ends with a 40 in 100 chance.
						if( Scr_lock_chk(app) || app.scr_msg_wait != 0 ){		//!< メッセージウィンドウ破棄
							app.map_top_obj_mode = 3;
							app.map_top_obj_sub_time = 0;
						}
						else{
							if( app.map_top_obj_make_time % 300 == 0 && (srnd(app)%100) < 40 ){
								app.map_top_obj_mode = 3;
								app.map_top_obj_sub_time = 0;
							}
						}


						// Every 5th frame this spawns a row of 24 kind-3 objects across 1.5 screen
						// widths. make_time % 10 can only be 0 or 5 here, so every other burst is
						// shifted left by half a tenth of the spacing. For example, with
						// screen_width 960 the spacing is 1440/24 = 60 and the shift is 30.
						if( app.map_top_obj_make_time % 5 == 0 ){
							make_idx = app.map_top_obj_make_time % 10;

							j = 24;
							for( i=0; i<j; i++ ){
								x = -screen_ofx - screen_width/2 + (screen_width+screen_width/2)/j*i + (srnd(app)%20) - 10 - (screen_width+screen_width/2)/j/10*make_idx;
								y = -screen_ofy - 50 + (srnd(app)%30);

								idx = map_top_obj_make(app, 3, x*65535, y*65535, -1, (KEY_DIR_6 - ((srnd(app)%20)-10))*65535, (KEY_DIR_26 - ((srnd(app)%20)-10))*65535);
								// idx below 0 means no slot was given, so the work value is not
								// set.
								if( idx >= 0 ){
									app.map_top_obj_work[idx] = 330;
								}
							}
						}
					}
				}
			}
		}
		else if( app.map_top_obj_type == 2 ){
			// Type 2 spawns one cloud every 600 frames from rows 8..15. It packs a random
			// kumo2_ctrl_tbl row (0..7) into bits 24..26 of ptn and measures the height on the low
			// 24 bits.
			if( app.map_top_obj_make_time % 600 == 0 ){
				make_idx = (srnd(app) / 8) % 8 + 8;

				ptn = top_obj_make_tbl[make_idx, 1] | ( (srnd(app)&0x07) << 24 );
				if( layer_zoom[1] != 1 || zoom_normal_flg != 0 ){
					x = app.scr_x - screen_width/2 + top_obj_make_tbl[make_idx, 0]*2 + (srnd(app)%120) - 60;
					y = app.scr_y - 320 - get_ptn_height(app, ptn&0x00ffffff);
				}
				else{
					x = app.scr_x + top_obj_make_tbl[make_idx, 0] + (srnd(app)%120) - 60;
					y = app.scr_y - get_ptn_height(app, ptn&0x00ffffff);
				}
				map_top_obj_make(app, 2, x*65535, y*65535, ptn, top_obj_make_tbl[make_idx, 2], top_obj_make_tbl[make_idx, 3]);
			}
		}
	}



	// spd_idx now holds the wind speed in fixed point. Only kind-1 slots inside the screen band
	// get it.
	spd_idx = app.map_top_obj_wind * 65535;


	clip_enable_flg = false;

	// map_top_obj_use values: -1 free, 0 map-anchored, 1 screen-space drift with wind wrap, 2
	// map-anchored cloud, 3 screen-space falling object.
	for( i=0; i<400; i++){		//top_obj_max = 400

		if( app.map_top_obj_use[i] >= 0 ){		//!< 使用中である

			if( app.map_top_obj_use[i] == 0 ){
				app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
				app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				x = app.map_top_obj_x[i]/65535 - app.scr_x;
				y = app.map_top_obj_y[i]/65535 - app.scr_y;

				// While any darkening mode is active, kind-0 objects lose 10 alpha per frame. At 0
				// they are freed below, so an object at alpha 100 lasts 10 frames.
				if( app.map_top_obj_mode >= 1 ){
					app.map_top_obj_alpha[i] -= 10;
					if( app.map_top_obj_alpha[i] <= 0 ){
						app.map_top_obj_alpha[i] = 0;
					}
				}
			}
			else if( app.map_top_obj_use[i] == 1 ){
				if( app.rireki_disp_flg == 0 ){
					app.map_top_obj_x[i] += spd_tbl[srnd(app)%3];
					app.map_top_obj_y[i] += (srnd(app)%3)*65535 + app.map_top_obj_spdy[i];
					if( app.map_top_obj_x[i]/65535 >= -screen_ofx && app.map_top_obj_x[i]/65535 < 960+screen_ofx ){
						app.map_top_obj_x[i] += spd_idx;
					}
				}

				x = app.map_top_obj_x[i]/65535;
				y = app.map_top_obj_y[i]/65535;

				//!< ループ
				if( app.map_top_obj_wind != 0 ){
					// Wrapping only catches objects within 10 pixels past an edge. Leaving on the
					// right puts them at the left edge, and leaving on the left puts them one
					// pixel inside the right edge.
					if( app.map_top_obj_x[i]/65535 >= 960+screen_ofx && app.map_top_obj_x[i]/65535 < 960+screen_ofx+10 ){
						app.map_top_obj_x[i] = (-screen_ofx)*65535;
					}
					else if( app.map_top_obj_x[i]/65535 < -screen_ofx && app.map_top_obj_x[i]/65535 > -screen_ofx-10 ){
						app.map_top_obj_x[i] = (960+screen_ofx-1)*65535;
					}
				}
			}
			else if( app.map_top_obj_use[i] == 2 ){
				if( app.rireki_disp_flg == 0 ){
					app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
					app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				}

				x = app.map_top_obj_x[i]/65535 - app.scr_x;
				y = app.map_top_obj_y[i]/65535 - app.scr_y;
			}
			else if( app.map_top_obj_use[i] == 3 ){
				app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
				app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				x = app.map_top_obj_x[i]/65535;
				y = app.map_top_obj_y[i]/65535;
			}


			if( app.rireki_disp_flg == 0 ){
				app.map_top_obj_time[i]++;
			}

			// && binds tighter than ||. Kind 3 is freed past the bottom at 640+screen_ofy or past
			// the right edge. Every kind is freed at 1.5 screen heights down or at alpha 0.
			if( app.map_top_obj_use[i] == 3 && ( y >= 640+screen_ofy || x >= 960+screen_ofx ) || y >= screen_height+screen_height/2 || app.map_top_obj_alpha[i] == 0){
				app.map_top_obj_use[i] = -1;
			}
			else{
				if( app.map_top_obj_ptn[i] >= 0 ){
					if( app.map_top_obj_use[i] == 2 ){
						// k is the cloud control row from bits 24..31, and ptn is the real pattern
						// from the low 24 bits.
						k = (app.map_top_obj_ptn[i] >> 24) & 0xff;
						ptn = app.map_top_obj_ptn[i] & 0x00ffffff;

						// Each channel follows a triangle wave. Take start 50, peak 100, period
						// 40. At time 10, l=10 < 20 gives 50+50*10/20 = 75. At time 30, l=30-20=10
						// gives 100-50*10/20 = 75.
						for( j=0; j<3; j++){
							l = app.map_top_obj_time[i] % kumo2_ctrl_tbl[k, j, 2];
							m = kumo2_ctrl_tbl[k, j, 2];
							if( l < m/2 ){
								ofs[j] = kumo2_ctrl_tbl[k, j, 0] + (kumo2_ctrl_tbl[k, j, 1]-kumo2_ctrl_tbl[k, j, 0]) * l / (m/2);
							}
							else{
								l -= m/2;
								ofs[j] = kumo2_ctrl_tbl[k, j, 1] + (kumo2_ctrl_tbl[k, j, 0]-kumo2_ctrl_tbl[k, j, 1]) * l / (m/2);
							}
						}

						// all_idx gives the image page for a pattern. all_ptn holds four ints per
						// pattern: atlas x, atlas y, width and height.
						l = app.all_idx[ptn];
						j = ptn*4;


						n = kumo2_col_tbl[app.scr_hensu[299]];

						// The sprite is pulled left and up by half of its scaled size so that it
						// scales about the spawn point. ofs[2] is the x scale, ofs[1] the y scale
						// and ofs[0] the alpha.
						SprReqSubRGB(shared_data.all_img[l],	//!< ターゲットページ
							(x - (app.all_ptn[j+2] * ofs[2] / 100) / 2),    //!< 座標x
							(y - (app.all_ptn[j+3] * ofs[1] / 100) / 2),    //!< 座標y
							app.all_ptn[j],		//!< アトラステクスチャ座標x
							app.all_ptn[j+1],		//!< アトラステクスチャ座標y
							app.all_ptn[j+2],		//!< 画像サイズx
							app.all_ptn[j+3],		//!< 画像サイズy
							0,				//!< ターンフラグ
							0,				//!< 回転角
							ofs[2] / 100.0f,	//!< 拡大率(等倍=(1,1))
							ofs[1] / 100.0f,
							0,				//!< 回転座標x
							0,				//!< 回転座標y
							0,				//!< *フラグ(0x08:ブレンドモード設定. 他はまだ出来ない)
							ofs[0],				//!< 透明度
							n				//!< 色成分 < 0xRRGGBB >
						);
					}
					else if( app.map_top_obj_use[i] == 0 ){
						draw_ptn_sub2(app, app.map_top_obj_ptn[i], x, y, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0,0, 0, 0, 0, 0);
					}
					else{
						draw_ptn(app, app.map_top_obj_ptn[i], x, y);
					}
				}
			}
		}
	}
	clip_enable_flg = true;
}


/// <summary>
/// Fills the whole screen with black whose alpha follows map_top_obj_mode. Mode 1 ramps from 0% to
/// 40%, mode 2 holds 0x7F, and mode 3 holds 50% for 10 frames and then falls. At mode 1 with
/// sub_time 9, a=4 gives 40*255/100 = 102.
/// </summary>
void map_top_obj_draw2(GameLib app)
{
	int i, a;
	int x = 0;
	int y = 0;

	if( app.map_top_obj_on == 0 ){
		return;
	}
	if( app.scr_flg[139] != 0 ){
		return;
	}


	if( app.map_top_obj_mode == 1 ){
		a = app.map_top_obj_sub_time/2;
		// 矩形描画
		fillRectRGB(
					-screen_ofx, -screen_ofy,
					screen_width, screen_height,
					0x00000000 | ( ((a*10) * 255 / 100) << 24 ),
					0,
					1
		);
	}
	else if( app.map_top_obj_mode == 3 ){
		// In mode 3 with sub_time 19, a=4 and (5-4)*10 = 10% gives alpha 25. Below 10 frames, a=0
		// gives 50%, which is 127, the same as mode 2.
		a = 0;
		if( app.map_top_obj_sub_time >= 10 ){
			a = (app.map_top_obj_sub_time-10)/2;
		}
		// 矩形描画
		fillRectRGB(
					-screen_ofx, -screen_ofy,
					screen_width, screen_height,
					0x00000000 | ( (((5-a)*10) * 255 / 100) << 24 ),
					0,
					1
		);
	}
	else if( app.map_top_obj_mode == 2 ){
		// 矩形描画
		fillRectRGB(
					-screen_ofx, -screen_ofy,
					screen_width, screen_height,
					0x7F000000,
					0,
					1
		);
	}
	clip_enable_flg = false;

	for( i=0; i<400; i++){		//top_obj_max = 400

		if( app.map_top_obj_use[i] >= 0 ){		//!< 使用中である

			if( app.map_top_obj_use[i] == 3 ){
				x = app.map_top_obj_x[i]/65535;
				y = app.map_top_obj_y[i]/65535;
			}
		}
	}
	clip_enable_flg = true;
}



/// <summary>
/// Moves kind-0 overlay objects by a pixel offset (times 65535). This happens only when
/// scr_hensu[299] is 0 or less and the overlay is on.
/// </summary>
void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
{
	int i;

	if( app.scr_hensu[299] <= 0 ){
		if( app.map_top_obj_on == 0 ){
			return;
		}
		if( app.scr_flg[139] != 0 ){
			return;
		}
		for( i=0; i<400; i++){		//top_obj_max = 400

			if( app.map_top_obj_use[i] >= 0 ){		//!< 使用中である
				if( app.map_top_obj_use[i] == 0 ){
					app.map_top_obj_x[i] += ofx * 65535;
					app.map_top_obj_y[i] += ofy * 65535;
				}
			}
		}
	}
}

/// <summary>
/// Row layout: [0] flag index (negative means always), [1] map, [2] RGB, [3] alpha percent, [4]
/// alpha_mode, [5..] stop areas. Only the first row that matches the map, flag and player's area
/// draws its full-screen fill.
/// </summary>
void top_half_draw(GameLib app)
{
	int i, j;
	int area_idx;

	area_idx = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);

	for( i=0; i<top_half_area_tbl.Length; i++){
		if( top_half_area_tbl[i][1] == app.scr_hensu[299] ){
			if( top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0 ){
				int cnt = top_half_area_tbl[i].Length;
				for( j=5; j<cnt; j++){
					if( top_half_area_tbl[i][j] == area_idx ){
						break;
					}
				}
				// j < cnt means the inner loop broke on a matching area.
				if( j < cnt ){
					shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
					// 矩形描画
					fillRectRGB(
						-screen_ofx, -screen_ofy,
						screen_width, screen_height,
						top_half_area_tbl[i][2] | ( (top_half_area_tbl[i][3] * 255 / 100) << 24 ),
						0,
						1
					);
					// Resets alpha_mode so that later draws are not blended with this row's mode.
					shared_data.alpha_mode = 0;
					break;
				}
			}
		}
	}
}










short get_ply_ptn(GameLib app, int chr)
{
	short ptn = (short)(KEY_DIR_MENU + chr);

	return ptn;
}


int item_icon_ptn_get(GameLib app, int item_no)
{
	int ptn = -1;

	ptn = get_item_icon(item_no);

	return ptn;
}



/// <summary>
/// Backs up random state slot 0, advances it by the current millisecond mod 100 (0..99 calls) so
/// the backdrop varies per run, and places three backdrop objects. It then restores the state, so
/// the title does not shift the game's random sequence.
/// </summary>
void draw_title_init(GameLib app)
{
	int i, j;
	int[] x_tbl = new int[4] {200, 400, 600, 800};
	long bk_x, bk_y, bk_z, bk_w;

	System.DateTime nowTime = System.DateTime.Now;

	app.title_bg_cnt = 0;
	app.title_bg_cnt2 = 0;
	app.title_bg_add = 32767;
	for( i=0; i<10; i++){
		app.title_bg_use[i] = 0;
	}


	bk_x = app.srnd_x[0];
	bk_y = app.srnd_y[0];
	bk_z = app.srnd_z[0];
	bk_w = app.srnd_w[0];

	i = nowTime.Millisecond % 100;
	for( j=0; j<i; j++){
		srnd(app);
	}

	for( i=0; i<3; i++){
		app.title_bg_use[i] = 1;
		// The x position is one of 200..800 plus 30 per object, in fixed point.
		app.title_bg_x[i] = (x_tbl[srnd(app) % 4] + i * 30) * 65535;
		app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
		app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
	}

	app.srnd_x[0] = bk_x;
	app.srnd_y[0] = bk_y;
	app.srnd_z[0] = bk_z;
	app.srnd_w[0] = bk_w;
}



/// <summary>
/// Stretches image 2 to 1386x720 from x -213, then draws logo pattern 1522 and the version number
/// image 3.
/// </summary>
void draw_title(GameLib app)
{
	int i, j;
	int logo_ptn = 2048;
	int logo_y = 28;


	//!< UNOうぉーず
	clip_enable_flg = false;
	SprReqSubF(shared_data.all_img[2],
								-213,			//!< 座標x
								-40,		//!< 座標y
								-1,				//!< アトラステクスチャ座標x
								-1,				//!< アトラステクスチャ座標y
								-1,				//!< 画像サイズx 0=テクスチャ全体
								-1,				//!< 画像サイズy 0=テクスチャ全体
								0,				//!< ターンフラグ
								0,				//!< 回転角
								1386f/Iget_image_width(2),    //!< 拡大率(等倍=(1,1))
								720f/Iget_image_height(2),
								0,				//!< 回転座標x
								-1,				//!< 回転座標y
								0,				//!< *フラグ(0x08:ブレンドモード設定. 他はまだ出来ない)
								100,				//!< 透明度
								100);
	clip_enable_flg = true;


	//!< どこからともなく現れる
	if( app.logo_cnt != -1 ){
		// Index of pattern 1522 in all_ptn, which has four ints per pattern.
		i = 1522 * 4;
		app.logo_cnt++;

		j = 0;
		// The logo is revealed in columns 10 pixels wide. A width of 305, for example, gives 31
		// columns, and the last one is 5 pixels wide.
		for ( int k = 0; k < (app.all_ptn[i + 2] + 9) / 10; k++ ){
			// Column k starts fading in at frame k+1 and gains 2 alpha per frame. It exceeds 100
			// once logo_cnt-k reaches 51.
			if( app.logo_cnt > k ){
				int alpha = (app.logo_cnt - k) * 2;
				if( alpha > 100 ){
					// j counts the leading columns that are fully shown. Once they cover the whole
					// width, logo_cnt = -1 ends the animation and the logo is drawn whole
					// afterwards.
					j = k +1;
					if( j * 10 >= app.all_ptn[i + 2] ){
						app.logo_cnt = -1;
						break;
					}
				}
				else{
					int ofx = 10;
					if( k * 10 + 10 > app.all_ptn[i + 2] ){
						ofx = app.all_ptn[i + 2] - k * 10;
					}
					SprReqSub(
						shared_data.all_img[(int)(app.all_idx[1522])],	//!< ターゲットページ
								480 - app.all_ptn[i + 2]/2 + k * 10,    //!< 座標x
								-screen_ofy + logo_y,    //!< 座標y
								app.all_ptn[i + 0] + k * 10,//!< アトラステクスチャ座標x
								app.all_ptn[i + 1],		//!< アトラステクスチャ座標y
								ofx,		//!< 画像サイズx
								app.all_ptn[i + 3],		//!< 画像サイズy
								0,				//!< ターンフラグ
								0,				//!< 回転角
								100,    //!< 拡大率(等倍=(1,1))
								100,
								0,				//!< 回転座標x
								-1,				//!< 回転座標y
								0,				//!< *フラグ(0x08:ブレンドモード設定. 他はまだ出来ない)
								alpha,				//!< 透明度
								100);
				}
			}
		}
		// All finished columns are drawn as one opaque strip j*10 pixels wide.
		if( j > 0 ){
			SprReqSub(
				shared_data.all_img[(int)(app.all_idx[1522])],	//!< ターゲットページ
						480 - app.all_ptn[i + 2]/2,    //!< 座標x
						-screen_ofy + logo_y,    //!< 座標y
						app.all_ptn[i + 0],//!< アトラステクスチャ座標x
						app.all_ptn[i + 1],		//!< アトラステクスチャ座標y
						j * 10,		//!< 画像サイズx
						app.all_ptn[i + 3],		//!< 画像サイズy
						0,				//!< ターンフラグ
						0,				//!< 回転角
						100,    //!< 拡大率(等倍=(1,1))
						100,
						0,				//!< 回転座標x
						-1,				//!< 回転座標y
						0,				//!< *フラグ(0x08:ブレンドモード設定. 他はまだ出来ない)
						100,				//!< 透明度
						100);
		}
	}
	else{
		draw_ptn(
			app,
			1522,
			480 - get_ptn_width(app, 1522)/2,
			-screen_ofy + logo_y
		);
	}



	//!< ばーじょん
	_drawImageNum(app, 3,
			480 - Iget_image_width(3)/2,
			604 + screen_ofy
	);
}



/// <summary>
/// Maps save_no to a record. 0..3 become records 2..5, and 4 and up become 7 and up (4 gives
/// tbl_idx 5, record 7), so record 6 stays free for kakin_hensu. Returns 0 without writing when
/// next_save_lock is set, otherwise the bytes written, or -1 on failure.
/// </summary>
int game_save(GameLib app, long timew, int save_no)
{
	int i, tbl_idx, res, res_sys;
	int file_no = 1;
	int[] tbl = new int[2] {0, 5};


	if( app.next_save_lock != 0 ){		//これはここしか見てないよね…
		return 0;
	}

	if( save_no <= 3 ){
		tbl_idx = tbl[0] + save_no;
	}
	else{
		tbl_idx = tbl[1] + (save_no-3-1);
	}

	app.startGameTime = currentTimeMillis();


	// The 64-bit timew is split into four shorts, lowest first.
	app.scr_hensu[280] = (short)(timew & 0x0000ffff);
	app.scr_hensu[281] = (short)((timew >> 16) & 0x0000ffff);
	app.scr_hensu[282] = (short)((timew >> 32) & 0x0000ffff);
	app.scr_hensu[283] = (short)((timew >> 48) & 0x0000ffff);

	// For example, 5,430,000 ms becomes 5430 s, which stores 1 hour in [284] and 1830 seconds in
	// [285]. save_item_make later divides that by 60, giving 30 minutes.
	timew /= 1000;		//!< 秒単位になる
	app.scr_hensu[284] = (short)(timew / 3600);
	timew %= 3600;
	app.scr_hensu[285] = (short)timew;


	sp_chr_save( app , app.scr_hensu[299], app.scr_hensu[300]);


	if( app.yuka_dam_ptn != -1 ){
		app.scr_hensu[1083] = app.yuka_dam_posx;
		app.scr_hensu[1084] = app.yuka_dam_posy;
		app.scr_hensu[1082] = app.yuka_dam_ptn;
	}



	//!< クエストナンバーをセーブ
	if( save_no != 3 ){
		app.scr_hensu[765] = get_now_quest( app, app.scr_flg, 0 );
	}

	if( save_no != 3 ){
		app.scr_hensu[5921] = (short)Project3D.FieldManager.PlayerLiftID;
	}


	//!< ずっとやってね
	if( app.scr_hensu[176] != 0 ){
		// The float's four bytes are stored as two shorts, bytes 0-1 and 2-3, low byte first.
		// game_load rebuilds the same four bytes in this order under the same [176] test.
		byte[] bytes = System.BitConverter.GetBytes(app.timelimit);
		app.scr_hensu[3573] = (short)(((bytes[1] & 0xff) << 8) | (bytes[0] & 0xff));
		app.scr_hensu[3574] = (short)(((bytes[3] & 0xff) << 8) | (bytes[2] & 0xff));
	}


	//!< ワーク保存
	for( i=0; i<7000; i++){
		app.mem_flg[i] = app.scr_flg[i];
	}
	for( i=0; i<27656; i++){
		app.mem_hensu[i] = app.scr_hensu[i];
	}


	// Slot 3 stores the current cell position and angle in both copies, unless clr_save_flg is
	// set. Other slots copy the position already stored in scr_hensu into mem_hensu through
	// q_save.
	if( save_no == 3 ){
		if( app.clr_save_flg == 0 ){	//!< クリア後のセーブじゃないとき
			player_pos_hensu_set(app, app.scr_hensu, Project3D.FieldManager.PlayerCellPos, Project3D.FieldManager.ObjectAngleGet(app.plyIdx) );
			player_pos_hensu_set(app, app.mem_hensu, Project3D.FieldManager.PlayerCellPos, Project3D.FieldManager.ObjectAngleGet(app.plyIdx) );
		}
	}
	else{
		Vector3 pos = new Vector3(
			player_pos_hensu_get_f(app, app.scr_hensu, 0),
			player_pos_hensu_get_f(app, app.scr_hensu, 1),
			player_pos_hensu_get_f(app, app.scr_hensu, 2)
		);
		q_save(app, pos, player_pos_hensu_get_f(app, app.scr_hensu, 3));
	}


	//!< ファイルにセーブ

	data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 7000);
	// scr_hensu goes after the 7000 flag bytes, two bytes per short.
	data_move_short2byte(app.any_buff, app.scr_hensu, (7000), 0, 27656);

	// 62312 = 7000 + 27656*2. game_load and save_item_make reject anything shorter.
	res = data_idx_save(app, app.any_buff, 2+tbl_idx, 0, 62312);

	// Saves other than slot 3 record the last slot used in sys_save[4], taking 1 off above 3 (4
	// gives 3), and write record 0 and record 6.
	if( save_no < 3 || save_no > 3 ){
		if( save_no < 3 ){
			app.sys_save[4] = (sbyte)(save_no);
		}
		else{
			app.sys_save[4] = (sbyte)(save_no-1);
		}
		res_sys = data_idx_save(app, app.sys_save, 0, 0, 0x100);

		data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
		if( kakin_point_henkou ){
			kakin_point_henkou = false;
			kakin_point_update(app);
		}
	}
	// A successful slot 3 save marks sys_save[0x11] and writes record 0 again.
	if( save_no == 3 && res > 0 ){
		app.sys_save[0x11] = 1;	//hensu_clr;
		data_idx_save(app, app.sys_save, 0, 0, 0x100);
	}


	if( res < 0 || file_no < 0 ){
		res = -1;//NG;
	}

	return res;
}


/// <summary>
/// Uses the same slot-to-record mapping as game_save. A missing record reads 0 bytes and a failed
/// one -1, so both return before any work is touched.
/// </summary>
void game_load(GameLib app, int load_no)
{
	int i, tbl_idx;
	int[] tbl = new int[2] {0, 5};

	app.world_map_flg = 0;

	app.next_save_lock = 0;

	if( load_no <= 3 ){
		tbl_idx = tbl[0] + load_no;
	}
	else{
		tbl_idx = tbl[1] + (load_no-3-1);
	}

	//!< 一枠に満たない (壊れた, 無い) ファイルは読まない (save_item_make はその行を空にする)
	if( data_idx_load(app, app.any_buff, 2+tbl_idx, 62312) < 62312 ){
		return;
	}

	//!< ワーク初期化
	for( i=0; i<7000; i++){
		app.mem_flg[i] = app.scr_flg[i] = 0;
	}
	for( i=0; i<27656; i++){
		app.mem_hensu[i] = app.scr_hensu[i] = 0;
	}

	data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 7000);
	data_move_byte2short(app.scr_hensu, app.any_buff, 0, 7000, 27656);


	item_dat_set2(app, 569, GetTicket(app));


	rireki_trophy_housyuu_init(app);
	msg_rireki_init(app);

	//シェアリング限定BGM
	if (shared_data.crack_flg == 0) app.scr_flg[29] = 0; else app.scr_flg[29] = 1;

	// Clears the battle counter on every load.
	app.scr_hensu[59] = 0;		//!< 戦闘回数カウンタ


	// scr_flg[185] becomes 2 when crack_flg is set, otherwise 1 when sys_save[0x20] is set,
	// otherwise 0.
	app.scr_flg[185] = 0;
	if( shared_data.crack_flg != 0 ){
		app.scr_flg[185] = 2;
	}
	else if( app.sys_save[0x20] != 0 ){
		app.scr_flg[185] = 1;
	}



	if( app.scr_hensu[176] != 0 ){
		{
			byte[] bytes = new byte[4];
			bytes[0] = (byte)(app.scr_hensu[3573] & 0xff);
			bytes[1] = (byte)((app.scr_hensu[3573] >> 8) & 0xff);
			bytes[2] = (byte)(app.scr_hensu[3574] & 0xff);
			bytes[3] = (byte)((app.scr_hensu[3574] >> 8) & 0xff);
			try {
				app.timelimit = System.BitConverter.ToSingle(bytes, 0);
			} catch (System.Exception) {
				app.timelimit = 0.0f;
			}
		}
	}

	set_game_quality(app, 0);


	app.scr_flg[137] = 0;		//!< 画質変更中フラグクリア


	if( app.scr_flg[185] == 1 && app.scr_hensu[22] >= 45 && app.scr_hensu[23] <= 40 && app.scr_hensu[256] != 0 ){
		app.scr_hensu[256] = 0;
	}


	//!< このセットは戻す
	if( app.scr_hensu[3459] == -1 && uno_event_chk(app) > 0 ){
		app.scr_hensu[3459] = 4;
		all_stat_add(app, 4, 0);
	}




	// Each of scr_hensu[269..274] holds an index, negative for none. The value at 410 plus that
	// index is capped at 9999, so index 2 with 12000 at [412] becomes 9999.
	if( app.scr_hensu[269] >= 0 && app.scr_hensu[410+app.scr_hensu[269]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[269]] = 9999;
	}
	if( app.scr_hensu[270] >= 0 && app.scr_hensu[410+app.scr_hensu[270]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[270]] = 9999;
	}
	if( app.scr_hensu[271] >= 0 && app.scr_hensu[410+app.scr_hensu[271]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[271]] = 9999;
	}
	if( app.scr_hensu[272] >= 0 && app.scr_hensu[410+app.scr_hensu[272]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[272]] = 9999;
	}
	if( app.scr_hensu[273] >= 0 && app.scr_hensu[410+app.scr_hensu[273]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[273]] = 9999;
	}
	if( app.scr_hensu[274] >= 0 && app.scr_hensu[410+app.scr_hensu[274]] >= 10000 ){
		app.scr_hensu[410+app.scr_hensu[274]] = 9999;
	}




	// This is true only for slot 3, whose loaded work is also copied into the mem arrays before
	// load_set.
	if( load_no >= 3 && load_no <= 3 ){
		for( i=0; i<7000; i++){
			app.mem_flg[i] = app.scr_flg[i];
		}
		for( i=0; i<27656; i++){
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		load_set(app, true);
	}
	else{
		load_set(app, false);
	}


	game_q_save_flg = 1;
	app.bk_layer_zoom = 0f;


	app.game_load_flg = 1;


	trophy_data_chk(app, -1);


	monster_zukan_ctrl_all_init();


	story_notify_init(app);

	exp_event_req_flg = 0;

}



/// <summary>
/// Returns 1 when the file for record 5 exists under mem_path. game_save writes record 5 for slot 3
/// (2+3).
/// </summary>
int quick_save_chk(GameLib app)
{
	int res = 0;
	string path;

	path = mem_path + string.Format(RENTALIN.TEXT.no1426, 5/*quick_save_no*/);		//!< ファイルの有無チェック
	if( System.IO.File.Exists(path) == true ){
		res = 1;
	}

	return res;
}


//--------------------------------------------------------------
// セーブレコード
//   レコード idx は app_dir の string.Format(RENTALIN.TEXT.no1426, idx) (quick_save_chk と同じ名前)。
//   0: sys_save (256 byte), 2+n: ゲームデータ (62312 byte), 6: kakin_hensu。
//--------------------------------------------------------------
string data_idx_fname(int idx)
{
	// Gives the file name of record idx.
	string fname = string.Format(RENTALIN.TEXT.no1426, idx);
	// sysFile.fwrite adds ".bmp" to a name without a dot, so the reader must look for the same name.
	if( fname.IndexOf(".") == -1 ){
		fname = fname + ".bmp";
	}
	return fname;
}

/// <summary>
/// Creates app_dir when it is set, writes through sysFile.fwrite, and returns size, or -1 when
/// err_msg was set.
/// </summary>
int data_idx_write(byte[] buf, int idx, int size)
{
	if( !string.IsNullOrEmpty(Glb.Wk.app_dir) ){
		System.IO.Directory.CreateDirectory(Glb.Wk.app_dir);
	}
	// sysFile.fwrite always returns 0 and tells a failure only through err_msg.
	sysFile.err_msg = null;
	sysFile.fwrite(string.Format(RENTALIN.TEXT.no1426, idx), buf, size);
	if( sysFile.err_msg != null ){
		return -1;
	}
	return size;
}

//!< sbyte バッファ buf[ofs .. ofs+len) をレコード idx に保存。戻り値 = 書いたバイト数 (失敗 -1)
int data_idx_save(GameLib app, sbyte[] buf, int idx, int ofs, int len)
{
	// len is clamped to what buf holds after ofs.
	if( len > buf.Length - ofs ){
		len = buf.Length - ofs;
	}
	byte[] data = new byte[len];
	Buffer.BlockCopy(buf, ofs, data, 0, len);
	return data_idx_write(data, idx, len);
}

//!< short バッファ buf[ofs .. ofs+len) をレコード idx に保存 (下位バイトが先)
int data_idx_save_short(GameLib app, short[] buf, int idx, int ofs, int len)
{
	if( len > buf.Length - ofs ){
		len = buf.Length - ofs;
	}
	// Each short becomes two bytes, low byte first, so 0x1234 is written as 0x34, 0x12.
	byte[] data = new byte[len * 2];
	for( int i=0; i<len; i++ ){
		data[i*2]   = (byte)(buf[ofs+i] & 0xff);
		data[i*2+1] = (byte)((buf[ofs+i] >> 8) & 0xff);
	}
	return data_idx_write(data, idx, len * 2);
}

//!< レコード idx を buf の先頭から最大 size バイト読む。戻り値 = 読んだバイト数 (無い時 0、失敗 -1)
int data_idx_load(GameLib app, sbyte[] buf, int idx, int size)
{
	// Reads from app_dir with the same name that data_idx_fname builds. The copy is clamped to the
	// smallest of size, the file length and buf, so a short file returns fewer bytes.
	string path = Glb.Wk.app_dir + data_idx_fname(idx);
	if( !System.IO.File.Exists(path) ){
		return 0;
	}
	try{
		byte[] data = System.IO.File.ReadAllBytes(path);
		int len = Math.Min(Math.Min(size, data.Length), buf.Length);
		Buffer.BlockCopy(data, 0, buf, 0, len);
		return len;
	}catch(Exception e){
		sysFile.err_msg = e.ToString();
		return -1;
	}
}

//!< バイト列のコピー (dst, src, dst 先頭, src 先頭, バイト数)
void data_move_byte2byte(sbyte[] dst, sbyte[] src, int dst_ofs, int src_ofs, int len)
{
	// For sbyte arrays, BlockCopy's byte offsets equal element indices.
	Buffer.BlockCopy(src, src_ofs, dst, dst_ofs, len);
}

//!< short 列 src[src_ofs..] を dst[dst_ofs..] に 2 バイトずつ (下位バイトが先) 並べる
void data_move_short2byte(sbyte[] dst, short[] src, int dst_ofs, int src_ofs, int cnt)
{
	for( int i=0; i<cnt; i++ ){
		dst[dst_ofs + i*2]     = (sbyte)(src[src_ofs+i] & 0xff);
		dst[dst_ofs + i*2 + 1] = (sbyte)((src[src_ofs+i] >> 8) & 0xff);
	}
}

//!< data_move_short2byte の逆 (dst, src, dst 先頭, src 先頭, short の数)
void data_move_byte2short(short[] dst, sbyte[] src, int dst_ofs, int src_ofs, int cnt)
{
	for( int i=0; i<cnt; i++ ){
		// The & 0xff masks stop sign extension. Bytes 0x34, 0x12 give 0x1234, and 0xFF, 0xFF give
		// -1.
		dst[dst_ofs+i] = (short)((src[src_ofs + i*2] & 0xff) | ((src[src_ofs + i*2 + 1] & 0xff) << 8));
	}
}

//!< クイックセーブ地点: プレイヤー位置を保存用ワーク mem_hensu に記録する
void q_save(GameLib app, Vector3 pos, float muki)
{
	// The float position and angle go into mem_hensu, the copy that game_save also updates.
	player_pos_hensu_set(app, app.mem_hensu, pos, muki);
}

void q_save(GameLib app, int x, int y, int muki)
{
	player_pos_hensu_set(app, app.mem_hensu, (short)x, (short)y, (short)muki);
}

//!< ロードしたワーク (scr_flg / scr_hensu) から実行中の状態を戻す。quick はクイックセーブ (スロット3) のロード
void load_set(GameLib app, bool quick)
{
	// Resets the timers and menu state, restores the names, moves the saved place into the map
	// entry fields, checks the item and weapon lists, reloads enemies and checks the field times.
	app.startGameTime = currentTimeMillis();
	app.suspendTime = 0;
	app.q_save_flg = false;
	app.continue_flg = 0;
	app.mnuFlg = 0;
	menu_work_init();

	//!< 名前はフラグから
	for( int i=0; i<app.ply_name_tbl.Length; i++ ){
		name_str_set(app, i);
	}

	//!< The saved place (294, 295, 1110: player_pos_hensu_set at the menu and in game_save) is where the map entry puts the player (3732, 3734, [3873] low byte: scr_chr_make).
	app.scr_hensu[3732] = app.scr_hensu[294];
	app.scr_hensu[3734] = app.scr_hensu[295];
	// Keeps the high byte of [3873] and replaces its low byte with the low byte of [1110].
	app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00) | (app.scr_hensu[1110] & 0xff));

	//!< 持ち物リストと武器ワークの整合
	if( have_item_list_err_chk(app) != 0 ){
		have_item_list_init(app);
	}
	have_item_list_reset(app);
	wep_work_err_chk(app);

	//!< シンボル敵と畑の時間
	emy_data_load(app);
	syuukaku_time_err_chk(app);

	if( quick ){
		//!< クイックセーブは保存時の位置そのまま (game_save が mem_hensu にも書いている)
		app.clr_save_flg = 0;
	}
}

//!< ファイル読み込み: name を buf[ofs..max) に読む。mode 0: 通常 (アセットバンドル優先), 1: Resources から。戻り値 = 読んだバイト数
int file_read(string name, sbyte[] buf, int ofs, int max, int mode)
{
	int len;
	// Returns 0 when nothing was read or when max or buf leaves no room after ofs. Otherwise it
	// returns the bytes copied at buf[ofs].
	byte[] data = sysFile.fread_buff(name, out len, japan, mode);
	if( len <= 0 ){
		return 0;
	}
	if( len > max - ofs ){
		len = max - ofs;
	}
	if( len > buf.Length - ofs ){
		len = buf.Length - ofs;
	}
	if( len <= 0 ){
		return 0;
	}
	Buffer.BlockCopy(data, 0, buf, ofs, len);
	return len;
}

//!< 名前付きレコード (韓国語データ) の読み込み: レコード名のファイルを Resources から読む
int getRecordName(GameLib app, string name, sbyte[] buf, int max, int ofs)
{
	// Its parameter order (max, ofs) differs from file_read's (ofs, max). It always reads in mode
	// 1.
	return file_read(name, buf, ofs, max, 1);
}

//!< セーブ一覧: スロット 0-4 の中身の要約を sav_tmp_dat に作る
//!< [0] 1=あり [1] 時間 [2] 分 [3] 先頭キャラのレベル [4] マップ番号; sav_tmp_name は先頭キャラの名前 (name_flg_tbl の位置から)
string[] sav_tmp_name = new string[5];
/// <summary>
/// Rows 0..3 use records 2..5 and row 4 uses record 7, the same mapping as game_save. Each row and
/// name is cleared first, so a missing or short record leaves dat[0] = 0.
/// </summary>
void save_item_make(GameLib app)
{
	int[] tbl = new int[2] {0, 5};
	for( int i=0; i<app.sav_tmp_dat.Length; i++ ){
		int tbl_idx = (i <= 3) ? (tbl[0] + i) : (tbl[1] + (i-3-1));
		int[] dat = app.sav_tmp_dat[i];
		for( int j=0; j<dat.Length; j++ ){
			dat[j] = 0;
		}
		sav_tmp_name[i] = null;
		if( data_idx_load(app, app.any_buff, 2+tbl_idx, 62312) < 62312 ){
			continue;
		}
		//!< scr_hensu[n] はバッファの 7000 + n*2 から
		short[] hen = new short[1];
		// Hours come from [284]. Minutes are the seconds-in-hour in [285] divided by 60.
		data_move_byte2short(hen, app.any_buff, 0, 7000 + 284*2, 1);
		int hour = hen[0];
		data_move_byte2short(hen, app.any_buff, 0, 7000 + 285*2, 1);
		int sec = hen[0];
		data_move_byte2short(hen, app.any_buff, 0, 7000 + 269*2, 1);
		int top = hen[0];
		int lv = 0;
		if( top >= 0 ){
			// The level is the value at [738 + top] plus 1. It stays 0 when no lead character is
			// set.
			data_move_byte2short(hen, app.any_buff, 0, 7000 + (738+top)*2, 1);
			lv = hen[0] + 1;
		}
		if( top >= 0 && top < name_flg_tbl.Length ){
			int ofs = name_flg_tbl[top];
			// The name lies in the flag area: a length byte masked to 0..127 at name_flg_tbl[top],
			// followed by that many UTF-8 bytes. The cast through Array reads the sbyte buffer as
			// bytes.
			sav_tmp_name[i] = System.Text.Encoding.UTF8.GetString((byte[])(Array)app.any_buff, ofs + 1, app.any_buff[ofs] & 0x7f);
		}
		data_move_byte2short(hen, app.any_buff, 0, 7000 + 299*2, 1);
		dat[0] = 1;
		dat[1] = hour;
		dat[2] = sec / 60;
		dat[3] = lv;
		dat[4] = hen[0];
	}
}


void cock_half_wait_init(GameLib app)
{
	// There is no wait when an analog touch, a key angle or an iCade key is active. Otherwise it
	// waits 20 at full alpha.
	if( sys_ana_touch_set_flg != 0 || shared_data.key_deg != -1  || icade_move_key_on()){
		app.cock_half_wait = 0;
	}
	else{
		app.cock_half_wait = 20;
		app.cock_draw_alpha = 100;
	}
}


/// <summary>
/// An empty file name returns 1, counted as read with nothing loaded. Otherwise it returns
/// file_read's count, up to 512*1024 bytes, or 0 if nothing was read. idx must be 0..99.
/// </summary>
int map_data_read(GameLib app, int type, int idx, sbyte[] data)
{
	int res = -1;

	if( map_ptn_file_tbl[idx][type].Length > 0 ){
		res = file_read(map_ptn_file_tbl[idx][type], data, 0, 512*1024, 0);
	}
	else{
		res = 1;
	}
	return res;
}





/*
	ズーム制限チェック
 */
int map_zoom_limit_chk(GameLib app)
{
	// Returns 10 on map 0 or when the player's stop area has no pair. Otherwise it returns the
	// limit paired with that area.
	int i;
	int area_idx;
	int res = 10;

	if( app.scr_hensu[299] > 0 ){
		area_idx = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
		for( i=0; i<map_zoom_limit_tbl[app.scr_hensu[299]].Length; i+=2){
			if( map_zoom_limit_tbl[app.scr_hensu[299]][i] == area_idx ){
				res = map_zoom_limit_tbl[app.scr_hensu[299]][i+1];
				break;
			}
		}
	}
	return res;
}



/// <summary>
/// Not drawn when sys_save[0x1f] is set. It sits at the left, or at the right when sys_save[0x94]
/// is set. The pad icon is centred on button 608, which is drawn at 80%. A held KEY_DIR_24 with no
/// wait nudges both by 3 pixels.
/// </summary>
void pad_chg_draw(GameLib app, int alpha)
{
	int ofs_x, ofs_y;
	int x = 0;
	int y = 0;
	int pad_ptn;
	int[] pad_ptn_tbl = new int[7] {
		533, 586, 587, 684, 685, 684, 685
	};
	int offx;

	offx = 0;

	if (app.sys_save[0x1f] != 0)
	{
		return;
	}

	ofs_x = 10 - screen_ofx + offx;
	ofs_y = 274;
	if( app.sys_save[0x94] != 0 ){
		ofs_x = 872 + screen_ofx-offx;
	}

	// sys_save[0x1c] must be 0..6 to index this table.
	pad_ptn = pad_ptn_tbl[app.sys_save[0x1c]];

	if( app.pad_chg_wait == 0 && (app.joy & key_idx_flg_tbl[KEY_DIR_24]) != 0 ){
		x = 3;
		y = 3;
	}

	draw_ptn_sub2(app,
			608,
			ofs_x+x, ofs_y+y, 80, 80,
			0, alpha, 100,
			0, 0, 0, 0, 0, 0
	);

	draw_ptn_sub2(app,
			pad_ptn,
			ofs_x + (get_ptn_width(app, 608)*80/100 - get_ptn_width(app, pad_ptn)) / 2 + x,
			ofs_y - 8 + (get_ptn_height(app, 608)*80/100 - get_ptn_height(app, pad_ptn)) / 2 + y,
			100, 100,
			0, alpha, 100,
			0, 0, 0, 0, 0, 0
	);

	//!< 規定のタップスペース
	sys_key_req(KEY_DIR_24, ofs_x - 14, ofs_y - 5, 94, 78, 1, 2);
}



/// <summary>
/// Each new press cycles the pad type. After the increment and the fixes below, the sequence is 1 →
/// 3 → 4 → 5 → 6 → 1, so 0 and 2 are never kept.
/// </summary>
void pad_chg_chk(GameLib app)
{
	if( app.sys_save[0x1f] != 0 ){
		return;
	}
	else if( app.battle_flg == true || app.mnuFlg != 0){
		return;
	}
	else if( (app.joy & _KEY_DIR_24) != 0 ){
		if( app.pad_chg_wait != 0 )
		{
			return;
		}
		else if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 )
		{
			return;
		}
		else if( (app.joyTrg & _KEY_DIR_24) == 0 )
		{
			return;
		}

		snd_req_sub(app, 25, 1);	//!< SE：システム決定音A -SE-

		ply_next_pos_init(app);
		GSYS.route_ctrl_init(1);

		zoom_tx = zoom_ty = -1;

		//!< パッドタイプ変更
		if( app.sys_save[0x1c] < opt_idx_cnt[4]-1 ){
			app.sys_save[0x1c]++;
		}
		else{
			app.sys_save[0x1c] = 0;
		}
		if( app.sys_save[0x1c] <= 0 ){
			app.sys_save[0x1c] = 1;
		}
		else if( app.sys_save[0x1c] == 2 ){
			app.sys_save[0x1c]++;
		}


		// Types 3 and 5 keep the key display, scaled to 120%, on screen. x is pulled back so that
		// 60+ofsX+w ≤ 640, and y so that 390+ofsY+h ≤ 750. The result is then saved.
		if( app.sys_save[0x1c] == 3 || app.sys_save[0x1c] == 5 )
		{
			int disp_y;
			int w,h;

			w = get_sys_image_size(2, 0)*120/100;
			h = get_sys_image_size(2, 1)*120/100;

			// X座標チェック
			if( 60 + shared_data.key_disp_ofs[0].ofsX + w > 640 )
			{
				key_pos_chg(640 - 60 - w, 9999);
			}

			// 画面の表示位置(上端から360のところに設置されている)
			disp_y = 390 + shared_data.key_disp_ofs[0].ofsY;

			if( disp_y + h > 750 )
			{
				// Y座標の補正
				key_pos_chg(9999, 360 - h);
			}

			key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
		}

		// Types above 1 store type-2 in sys_save[42]. Type 1 is stored in sys_save[62].
		if( app.sys_save[0x1c] > 1 ){
			app.sys_save[42] = (sbyte)(app.sys_save[0x1c] - 2);
		}
		else{
			app.sys_save[44+18] = app.sys_save[0x1c];
		}
		// A nonzero pad_chg_wait blocks further changes here and the pressed offset in
		// pad_chg_draw.
		app.pad_chg_wait = 5;
	}
}
}
