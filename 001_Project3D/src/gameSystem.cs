using UnityEngine;

using System.Xml.Serialization;
using Project3D;


public
partial class gameSystem {
	/*===============================================================
        paint
    ================================================================*/



	public static int application_quit_flg = 0;
	private static int black_draw_chk_flg = 0;
	private int never_sleep;

	/// <summary>
	/// Runs one frame: quit countdown, suspend catch-up, end dialog, pause, normal or error
	/// drawing, then the border strips.
	/// </summary>
	public void paint(GameLib app) {
		// Once set, the flag advances each frame with input cleared; starting from 1, the quit
		// happens on the tenth frame.
		if (application_quit_flg != 0) {
			application_quit_flg++;

			sys_key_init(-1, -1);

			if (application_quit_flg > 10) {
				Application.Quit();
				return;
			}
		}

		if (GSYS.ev_suspend_resume_flg != 0) {
			if (GSYS.ev_suspend_resume_scr_wait > 0) {
				GSYS.ev_suspend_resume_scr_wait--;
			}
		}

		// Moves the start time forward by the suspend span so it does not count as play, e.g.
		// start 5000, suspended at 20000, now 23000 gives start 8000.
		if (app.startGameTime != 0 && app.suspendTime != 0) {
			long time;

			time = currentTimeMillis();

			time -= app.suspendTime;

			if (time < 0) {
				time = 0;
			}

			time += app.startGameTime;

			// Overflow falls back to the old start, and if that is negative too, to the current
			// time.
			if (time < 0) {
				time = app.startGameTime;

				if (time < 0) {
					time = currentTimeMillis();
				}
			}

			app.startGameTime = time;
			app.suspendTime = 0;

			key_buf_clear();

			// Clears every input state so keys held across the suspend do not fire.
			app.joy =
				app.joyTrg =
					app.joyOld =
						app.joyCnt =
							app.joyCntPad =
								app.joyCntPadCnt =
									app.joy_wait =
										app.joy_mem =
											app.joyNowTrg = app.joyPad = 0;
		}

		if (app.game_end_flg > 1) {
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);

			FieldManager.MiniMapCtrl(0);

			req_flush(1);
			if (app.btl_cam_obj_res == null)
				g2d_req_init(layer_zoom[cam_layer], -1);
			else
				g2d_req_init(layer_zoom[cam_layer], cam_layer + KEY_DIR_2 + 1);

			draw_end_dialog(app);

			return;
		}

		if (shared_data.err_code == 0 && app.Pause_flg != 0) {
			app.map_rewrite_flg = 1;
			app.joy_wait = 5;

			app.Pause_flg = 0;

			if (app.gamPha == 10) {
				app.pause_bgm_flg = 1;
			}

			vib_time_set(app, 99);

			if (
				app.ret_title != 0 ||
				app.draw_gage_flg != 0 ||
				app.dialogFlg != 0
			) {
				if (app.ret_title != 0) {
					app.ret_title = 2;
				}
				return;
			} else {
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);

				return;
			}
		}

		if (shared_data.err_code == 0 && app._init_flg == 0) {
			return;
		} else if (shared_data.err_code == 0) {
			if (
				app.dialogFlg != 0 ||
				app.draw_gage_flg == 0
			) {
				// Guards against re-entering the frame update while it is still running.
				if (app.paint_sub_flg == 0) {
					app.paint_sub_flg = 1;

					black_draw_chk_flg = 0;

					// Counts down frames; at zero the screen may sleep under the system setting
					// again.
					if (never_sleep > 0) {
						never_sleep--;
						if (never_sleep == 0) {
							Screen.sleepTimeout = SleepTimeout.SystemSetting;
						}
					}

					kakin_point_add_ctrl(app);
					snd_req_ctrl(app);
					// A share asked for (twitter_req) takes the frame's input first and draws its screen over the phase's.
					if (twitter_req_stat != 0) {
						twitter_ctrl(app);
					}
					paint_sub(app);
					if (twitter_req_stat != 0) {
						twitter_draw(app);
					}

					app.paint_sub_flg = 0;

					black_draw_chk(app);
				}
			} else {
				draw_gage(app, app.draw_gage_len);
			}
		} else {
			app.not_flip_cnt = 0;

			_paint_err(app);
		}

		if (app.game_end_flg == 1) {
			fillRectRGB(0, 0, 960, 640, unchecked((int)0x80000000), 0, 1);

			// Next frame takes the end-dialog branch above.
			app.game_end_flg = 2;

			if (
				app.gamPha == KEY_DIR_SC_DN &&
				app.scr_hensu[299] > 0
			) {
				app.bk_camera_pos = FieldManager.GetCameraPosition();

				app.bk_camera_rot = FieldManager.GetCameraRotation();

				FieldManager.CameraSetPosFlg(false, 0, null, null);

				obj_set_active(app, false);
			} else if (app.gamPha == KEY_DIR_20) {
				btl_camera_compo_active(app, false);
			}
		}

		if (
			req_cnt == 0 &&
			app.gamPha != KEY_DIR_20 &&
			app.gamPha != 7 &&
			app.gamPha != 6 &&
			(
				(app.gamPha != KEY_DIR_SC_DN) ||
				(app.gamPha == KEY_DIR_SC_DN &&
				!FieldManager.CameraGetPosFlg())
			)
		) {
			__setColor(app, 0);
			_fillRect(
				-screen_ofx,
				-screen_ofy,
				screen_width,
				screen_height
			);
		} else {
			if (cam_layer == 1 && gcam_cam_tbl[1].orthographic) {
				if (gcam_tbl[1].transform.position.z < 1000) {
					if (req_cnt == 0) {
						__setColor(app, 0);
						_fillRect(
							0,
							0,
							960,
							640
						);
					}

					req_flush(1);

					g2d_req_init(1.0f, -1);


					__setColor(app, 0);
					_fillRect(
						0,
						0,
						960,
						640
					);
				}
			}
		}

		// Clipping is off so the strips can cover the border outside the 960×640 canvas.
		clip_enable_flg = false;
		__setColor(app, 0);
		_fillRect(-screen_ofx
		-10, -screen_ofy - 10, screen_width + KEY_DIR_6, 10);
		_fillRect(-screen_ofx - 10, 640 + screen_ofy, screen_width + KEY_DIR_6, 10);

		_fillRect(-screen_ofx - 10, -screen_ofy, 11, screen_height);
		_fillRect(960 + screen_ofx, -screen_ofy, 10, screen_height);

		clip_enable_flg = true;
	}

	/*===============================================================
        paint_sub: 画面ごとの処理
    ================================================================*/

	// Phase run by the last paint_sub; a different app.gamPha on the next call is an entry.
	private int paint_sub_pha_old = -1;

	/// <summary>
	/// Runs the screen of app.gamPha once per frame (called by paint). The boot and title numbers are
	/// not written anywhere else in the code; the others are the values the code sets and tests:
	///   0           boot: asks GSYS for the system images (map_img_set_flg; GSYS loads them before the
	///               next frame runs) and for the data check (coroutine_make_flg 4) under the loading gauge
	///               (draw_gage_flg), and goes to the title once the check has ended.
	///   5           back to the title (set by the system menu's quit, gameSystem.SystemMenu.cs, and the message
	///               code %d): closes the menus and starts the title (draw_title_init).
	///   6           title while the logo comes in (draw_title counts logo_cnt up to -1); a tap skips it.
	///   7           title waiting for a tap (it keeps a cursor, see onKeyEventBack): with a save the save
	///               list opened from the title follows (25, menu_save_init with title_jump), without one
	///               the name entry (39). 6 and 7 keep their screen when nothing is requested (paint).
	///   39          name entry (name_input_init/ctrl/draw); once the name is set the game goes to the field.
	///   25          save list opened from the title (menu_save_ctrl/draw; its return restores bk_gamPha).
	///   13          field: run_scr and paint_scr. Entered from the title side, the map is read first
	///               (coroutine_make_flg: GSYS runs coroutine_map_res_read) and the loading screen shows
	///               until the read ends (coroutine_pha 0).
	///   10          as the field; after a pause its BGM is started again (pause_bgm_flg, set by paint).
	///   11, 32      set when a screen effect of the field ends (run_scr_sub): back to the field, whose
	///               script takes the warp they set up (worp*, scr_hensu[6]); 32 after an encounter
	///               (scr_hensu[317] a monster group) starts the battle (btl_init) instead.
	///   12          continue: ply_main_chg finishes the change of players (continue_flg), then the field.
	///   17          left the pad setting (icade_config_ctrl): back to the screen the system menu was opened
	///               from (bk_gamPha, saved by menu_sys_init).
	///   34, 55, 56  battle: its HUD and message log (btl_cock_draw, btl_moji_disp); in 34 the battle's
	///               control (btl_ctrl) runs first, and its end goes back to the field (13).
	///   41          world map (world_map_show; map_img_set loads its images for this phase).
	/// A frame on which the phase changes ends black (black_draw_chk); the new screen draws from the
	/// next frame.
	/// </summary>
	public void paint_sub(GameLib app) {
		int pha = app.gamPha;
		int old = paint_sub_pha_old;
		bool entry = (pha != old);
		int i;

		app.sysTim++;

		switch (pha) {
		case 0:
			map_img_set_flg = 1;
			map_img_set_cnt = 0;
			// The boot's data check (GSYS.coroutine_make 4: coroutine_data_chk) runs under the loading gauge, which
			// holds paint_sub back until draw_gage sees data_download_end_flg; the title follows.
			coroutine_make_flg = 4;
			app.draw_gage_flg = 1;
			app.gamPha = 5;
			break;

		case 5:
			kill_menu_all();
			app.mnuFlg = 0;
			app.ret_title = 0;
			app.title_jump = 0;
			app.logo_cnt = 0;
			draw_title_init(app);
			app.gamPha = 6;
			break;

		case 6:
			draw_title(app);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if (app.logo_cnt == -1 || (app.joyTrg & 0x00004800) != 0) {
				app.logo_cnt = -1;
				app.gamPha = 7;
			}
			break;

		case 7:
			draw_title(app);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			// Decide key (2048) or a tap on the screen (key 14), as the chart popup of gameSystem.BattleCamera.cs.
			if (!entry && (app.joyTrg & 0x00004800) != 0) {
				bool save_flg = false;

				snd_req_sub(app, KEY_DIR_11, 1);
				save_item_make(app);
				for (i = 0; i < app.sav_tmp_dat.Length; i++) {
					if (app.sav_tmp_dat[i][0] != 0) {
						save_flg = true;
					}
				}
				if (save_flg) {
					app.title_jump = 1;
					app.bk_gamPha = pha;
					app.bk_bgm = shared_data.bgm_no;
					menu_save_init(app);
				} else {
					app.gamPha = KEY_DIR_25;
				}
			}
			break;

		case KEY_DIR_25:
			if (entry) {
				name_input_init(app, 0);
			}
			name_input_ctrl(app, 0);
			name_input_draw(app, 0);
			if (app.selGrp == 2) {
				// The new game: map 0, place 0 (the player's place and facing come from the map's character
				// table, scr_chr_make), member 0 alone in the party (269..274, -1 empty), no armour, an empty weapon
				// work, the play time counted from now; new_game_flg makes the first spawn of the player.
				app.scr_hensu[299] = app.scr_hensu[300] = 0;
				app.scr_hensu[269] = 0;
				for (i = 270; i <= 274; i++) {
					app.scr_hensu[i] = -1;
				}
				for (i = 0; i < 6; i++) {
					app.scr_hensu[soubi_idx_tbl[1] + i] = -1;	// no armour (-1: the empty slot GetCharaItem and item_soubi_sub read and write)
				}
				wep_work_init(app);
				// Member 0's stats of level 1 (scr_hensu[738] 0), HP and SP filled: lvup_dat_set, as the level command (no732) gives them.
				lvup_dat_set(app, 0, 2);
				app.startGameTime = currentTimeMillis();
				msg_rireki_init(app);
				app.new_game_flg = 1;
				app.gamPha = KEY_DIR_SC_DN;
			}
			break;

		case KEY_DIR_11:
			menu_save_ctrl(app);
			menu_save_draw(app);
			break;

		case 10:
			if (app.pause_bgm_flg != 0) {
				app.pause_bgm_flg = 0;
				bgm_req(app, shared_data.bgm_no, 0, 0, 1);
			}
			goto case KEY_DIR_SC_DN;

		case KEY_DIR_SC_DN:
			if (entry && (old == 0 || old == 5 || old == 6 || old == 7 || old == KEY_DIR_11 || old == KEY_DIR_25)) {
				coroutine_make_flg = 1;
			}
			if (coroutine_make_flg != 0 || coroutine_pha != 0) {
				draw_now_loading(app, app.sysTim, 100);
				break;
			}
			run_scr(app);
			paint_scr(app);
			break;

		case 11:
			// The warp back to the world (map_effect_mode 4: worpMap the world's) shows the world map (41) first.
			app.gamPha = ((app.worpMap >> 2) <= 0 && app.scr_hensu[299] > 0) ? KEY_DIR_27 : KEY_DIR_SC_DN;
			break;

		case KEY_DIR_18:
			// An encounter leaves its monster group in scr_hensu[317] (encounter_chk_3d, the symbol contact of gameSystem.Player3D.cs).
			if (app.scr_hensu[317] >= 0) {
				btl_init(app);
				app.gamPha = KEY_DIR_20;
			} else {
				app.gamPha = KEY_DIR_SC_DN;
			}
			break;

		case 12:
			ply_main_chg(app);
			app.gamPha = KEY_DIR_SC_DN;
			break;

		case KEY_DIR_3:
			app.gamPha = (app.bk_gamPha != KEY_DIR_3) ? app.bk_gamPha : KEY_DIR_SC_DN;
			break;

		case KEY_DIR_20:
		case KEY_DIR_ALL:
		case KEY_DIR_MAX:
			if (pha == KEY_DIR_20) {
				btl_ctrl(app);
				if (app.gamPha != pha) {
					break;
				}
			}
			btl_camera_draw(app);
			btl_cock_draw(app);
			btl_moji_disp(app);
			break;

		case KEY_DIR_27:
			if (entry) {
				world_map_show_init(app);
			}
			world_map_show(app);
			// The decide key or a tap (key 14 over the screen, as the title takes it) goes on to the field,
			// where the warp is made.
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if (!entry && (app.joyTrg & 0x00004800) != 0) {
				app.gamPha = KEY_DIR_SC_DN;
			}
			break;
		}

		sys_dialog_ctrl(app);

		paint_sub_pha_old = pha;
		if (app.gamPha != pha) {
			black_draw_chk_flg = 1;
		}
	}

	/// <summary>
	/// Ends a frame on which paint_sub changed the phase in black.
	/// </summary>
	private void black_draw_chk(GameLib app) {
		if (black_draw_chk_flg == 0) {
			return;
		}
		black_draw_chk_flg = 0;
		__setColor(app, 0);
		_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
	}

	// Cursor of the quit dialog: 0 quits, 1 goes back.
	private int end_dialog_sel;

	/// <summary>
	/// The quit dialog that the back key opens (game_end_flg 1: paint darkens the screen and hides
	/// the 3D view; 2: first frame here; 3: open; 4: cancelled; 5: quitting). It asks the system
	/// menu's quit question (menu_sel_str_tbl[4], answers menu_sel_ans_str_tbl[4], the first one
	/// quits). Key 14 and 15 are the two answers; the cursor keys move between them, the decide key
	/// takes the highlighted one and the back key cancels (onKeyEventBack sets 4).
	/// </summary>
	private void draw_end_dialog(GameLib app) {
		int i, x, y, w;
		string[] ask = (menu_sel_str_tbl != null && menu_sel_str_tbl.Length > 4) ? menu_sel_str_tbl[4] : null;
		string[] ans = (menu_sel_ans_str_tbl != null && menu_sel_ans_str_tbl.Length > 4) ? menu_sel_ans_str_tbl[4] : null;

		switch (app.game_end_flg) {
		case 2:
			end_dialog_sel = 1;
			app.game_end_flg = 3;
			break;
		case 4:
			app.game_end_flg = 0;
			app.joy_wait = 3;
			return;
		case 5:
			return;
		}

		if ((app.joyTrg & (1L << 14)) != 0) {
			end_dialog_sel = 0;
			app.joyTrg |= _KEY_DIR_SELECT;
		} else if ((app.joyTrg & (1L << 15)) != 0) {
			end_dialog_sel = 1;
			app.joyTrg |= _KEY_DIR_SELECT;
		} else if ((app.joyCnt & 0x00000009L) != 0) {
			end_dialog_sel ^= 1;
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
			if (end_dialog_sel == 0) {
				application_quit_flg = 1;
				app.game_end_flg = 5;
			} else {
				// Puts back what paint hid when the dialog opened, as onKeyEventBack does.
				if (app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[299] > 0) {
					FieldManager.CameraSetPosFlg(true, 1, (Vector3?)app.bk_camera_pos, (Quaternion?)app.bk_camera_rot);
					obj_set_active(app, true);
				} else if (app.gamPha == KEY_DIR_20) {
					btl_camera_compo_active(app, true);
				}
				app.game_end_flg = 4;
			}
			return;
		}

		window_draw(app, 146, 140, 668, 300);
		__setColor(app, 0xffffff);
		if (ask != null) {
			for (i = 0; i < ask.Length; i++) {
				drawString_sub(app, ask[i], 480, 180 + i * 30, 9);
			}
		}
		for (i = 0; i < 2; i++) {
			x = 214 + i * 276;
			y = 350;
			w = 256;
			window_draw(app, x, y, w, 60, 1, 0, (i == end_dialog_sel) ? 100 : 60);
			sys_key_req(14 + i, x, y, w, 60, 1, 2);
			__setColor(app, (i == end_dialog_sel) ? 0xffff00 : 0xffffff);
			if (ans != null && i < ans.Length) {
				drawString_sub_key(app, ans[i], x + w / 2, y + (60 - font_size) / 2, 9, 14 + i);
			}
		}
		__setColor(app, 0xffffff);
	}

	/// <summary>
	/// Loading screen while app.draw_gage_flg is set: the loading display of draw_now_loading and a
	/// gauge of len percent along the bottom.
	/// </summary>
	private void draw_gage(GameLib app, int len) {
		if (len < 0) {
			len = 0;
		} else if (len > 100) {
			len = 100;
		}
		draw_now_loading(app, app.sysTim, 100);
		fillRectRGB(180, 560 + screen_ofy, 600, 12, unchecked((int)0xff303030), 0, 1);
		fillRectRGB(180, 560 + screen_ofy, 600 * len / 100, 12, unchecked((int)0xffffffff), 0, 1);
		// The gauge follows the data coroutine's percent (drawn from the next frame) and goes once it has been drawn where
		// the coroutine ended (data_download_end_flg 1 done, 2 or 3 failed).
		if (data_download_end_flg != 0 && len == data_download_progress_add) {
			app.draw_gage_flg = 0;
			coroutine_pha = 0;
		}
		app.draw_gage_len = data_download_progress_add;
	}
}
