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
					paint_sub(app);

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
}
