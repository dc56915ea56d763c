/*
 * Runs one frame of player control on the 3D field and returns 0 on every path. It leaves early
 * for a queued eat message, while script flag 158 holds the player, during a scripted move, and on
 * every frame the ride height animation runs. Otherwise, when gctrl_gchr_think returns 0 and the
 * player has HP, it finds what the player touches, handles prompts and the menu, save,
 * world-return, minimap and action buttons, then turns keys or a tap into an angle for
 * FieldManager.InputMove and probes for walls. Encounters, slip count and damage tiles come last.
 */
using Project3D;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Set to 0 on a walking-phase frame that yields no direction; this method does not read it.
	/// </summary>
	static int cntPlayMoveStop;
	/// <summary>
	/// Countdown for the flag-158 hold below. It is set to 5 on each frame the hold is off, so once
	/// the flag comes on, five frames (5, 4, 3, 2, 1) pass before a key press is tested on the
	/// sixth.
	/// </summary>
	static int event_key_wait_cnt;
	/// <summary>
	/// Counts frames that get past the flag-158 check. It is bumped once more when more than one
	/// frame has passed since the last free-input frame.
	/// </summary>
	static long game_synch_timer;
	/// <summary>
	/// Copy of game_synch_timer taken on the last frame the player had free input, used to measure
	/// the gap between such frames.
	/// </summary>
	static long game_synch_timer_old;
	/// <summary>
	/// Only ever cleared here, whenever it is positive.
	/// </summary>
	static int old_select_out_flg;

	/// <summary>
	/// One call per frame. The plyIdx used before scr_hensu[3701] is read is last frame's value.
	/// </summary>
	private int gctrl_player_main_3d(gameSystem.GameLib app)
	{
		// Move input is cleared before any early return, so frames that return early send
		// FieldManager no move from this method.
		FieldManager.InputMoveClear();
		// scr_hensu[5874] mirrors whether the player is on a lift: 1 when PlayerLiftID is anything
		// but -1, else 0.
		if (FieldManager.PlayerLiftID != -1)
		{
			app.scr_hensu[5874] = 1;
		}
		else
		{
			app.scr_hensu[5874] = 0;
		}
		int slipFlag = 0;
		int holdFlag = 0;
		int encountFlag = 0;
		// 9999 means no touch angle; touch_pos_chg_key_3d can replace it by ref, and any other
		// value is sent to InputMove instead of a key direction.
		int touchAngle = 9999;
		// One-shot request: the camera is retargeted to the player once and the request is
		// cleared.
		if (app.next_target_set != 0)
		{
			FieldManager.SetCameraTarget((int)app.plyIdx, 0f);
			app.next_target_set = 0;
		}
		Vector3 playerPos = FieldManager.ObjectPosGet((int)app.plyIdx);
		// Keeps a two-frame history: the previous position moves to before_player_old_pos before
		// this frame's position is stored.
		app.before_player_old_pos = app.player_old_pos;
		app.player_old_pos = playerPos;
		// The airship (gchr 2) goes with the party while it rides it, as high above it as the code flies it
		// (air_ship_ofy, 60 a cell); the map ride (no750) parks it where the party sets down.
		if (app.scr_flg[gameSystem.KEY_DIR_23] == 2 && FieldManager.Object(2) != null)
		{
			FieldManager.ObjectPosSet(2, playerPos.x, playerPos.y + app.air_ship_ofy / 60f, playerPos.z, 9999f);
		}
		// One-shot: quality is reapplied once and the request cleared.
		if (gameSystem.chk_quality != 0)
		{
			this.set_game_quality(app, 0);
			gameSystem.chk_quality = 0;
		}
		// The KEY_DIR_11 script flag is cleared only while no script lock or message wait is
		// active.
		if (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0)
		{
			app.scr_flg[gameSystem.KEY_DIR_11] = 0;
		}
		if (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.map_trap_menu_flg == 0)
		{
			this.monster_zukan_info_set_ctrl(app);
		}
		// A pending request turns into a select press written to all four key words, as if select
		// had just been pressed; it is skipped during a message key wait or when
		// sys_save[KEY_DIR_14] is above 2, and the request is cleared either way.
		if (gameSystem.sys_move_key_to_select_flg != 0)
		{
			if (gameSystem.sys_msg_key_wait == 0 && gameLibWork.sys_save[gameSystem.KEY_DIR_14] <= 2)
			{
				app.joyNowTrg = (app.joy = (app.joyOld = (app.joyTrg = gameSystem._KEY_DIR_SELECT)));
			}
			gameSystem.sys_move_key_to_select_flg = 0;
		}
		// While a message key wait is running, bit 2048 (-2049 is its complement) is masked out of
		// all four key words, so that press reaches none of the checks below this frame.
		if (gameSystem.sys_msg_key_wait > 0)
		{
			app.joyNowTrg &= -2049L;
			app.joy &= -2049L;
			app.joyOld &= -2049L;
			app.joyTrg &= -2049L;
		}
		// Queued eat results are handled one per frame, newest first: row eat_keep_max - 1 is read
		// and the count then drops. With two queued, this frame reads row 1 and the next frame row
		// 0. Column 0 picks the item or skill name table, column 1 is the index; a negative index
		// blanks both name strings and sets scr_hensu[1095] to 1. Each entry starts event
		// KEY_DIR_24 and returns.
		if (app.eat_keep_max != 0)
		{
			app.scr_hensu[1095] = 0;
			if ((int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1] >= 0)
			{
				if ((int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 0] == 0)
				{
					app.code_put_work_str[0] = gameSystem.item_nam_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
				}
				else
				{
					app.code_put_work_str[0] = gameSystem.skill_name_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
				}
			}
			else
			{
				app.code_put_work_str[0] = string.Empty;
				app.code_put_work_str[1] = string.Empty;
				app.scr_hensu[1095] = 1;
			}
			app.eve_chr_num = 0;
			app.scr_hensu[3] = gameSystem.KEY_DIR_24;
			app.scr_hensu[0] = 1;
			app.eat_keep_max -= 1;
			return 0;
		}
		// While flag 158 is on, the player is held: the minimap wait is kept at 10 and the method
		// returns. After the countdown, any key in the 18688 mask clears the flag and plays a
		// sound.
		if (!this.Scr_lock_chk(app) && this.chk_flg_on(app, 158, 158) != 0)
		{
			app.mini_map_draw_wait = 10;
			if (gameSystem.event_key_wait_cnt > 0)
			{
				gameSystem.event_key_wait_cnt--;
			}
			else if ((app.joyTrg & 18688L) != 0L)
			{
				this.chk_flg_set(app, 158, 158, 0);
				this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
			}
			return 0;
		}
		// Reached only with flag 158 off; rearms the countdown for the next hold.
		gameSystem.event_key_wait_cnt = 5;
		// scr_flg[66] == 2 fires once: it is cleared as the request is made.
		if (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[66] == 2)
		{
			app.scr_hensu[0] = 3;
			app.scr_flg[66] = 0;
			app.auto_eve_chk_set_flg = 4;
		}
		// talkIdx stays -1 for nothing touched; -2 marks the fall case below.
		int talkIdx = -1;
		int result = 0;
		int slipDone = 0;
		gameSystem.game_synch_timer += 1L;
		app.map_top_obj_wind = 0;
		app.dmg_yuka_chk = 0;
		if (gameSystem.old_select_out_flg > 0)
		{
			gameSystem.old_select_out_flg = 0;
		}
		// select_cnt restarts whenever select is not held.
		if ((app.joy & gameSystem._KEY_DIR_SELECT) == 0L)
		{
			app.select_cnt = 0;
		}
		app.map_rewrite_flg = 1;
		if (app.ply_next_pos_wait > 0)
		{
			app.ply_next_pos_wait -= 1;
		}
		// The player index is taken from scr_hensu[3701] here, after the camera and old-position
		// code above already used the earlier value.
		app.plyIdx = (sbyte)app.scr_hensu[3701];
		// Cells are 60 units wide, so this is units per frame for one cell move: cel_move_cnt 4
		// gives 15 units per frame, 2 gives 30.
		int moveStep = 60 / gameSystem.cel_move_cnt;
		if (this.move_play_chk(app, (int)app.plyIdx))
		{
			return result;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && (app.scr_msg_wait == 3 || app.scr_msg_wait == 9))
		{
			return result;
		}
		if (app.scr_flg[59] != 0)
		{
			app.scr_flg[59] = 0;
		}
		// One-shot arrival check: records the character or warp hit at the player's position so
		// the touch code below does not retrigger it. When the first hit is the warp character,
		// the warp hit is stored and the search runs again with an extra argument to find another
		// character. Characters of type 11 are not stored in now_hit_chr_num.
		if (app.ply_atr_now_eve_set_flg)
		{
			int hitIdx = this.gctrl_chr_idx_search(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), 4);
			if (hitIdx == (int)app.worp_chr_idx)
			{
				app.now_hit_worp_idx = (int)((short)app.worp_hit_idx);
				hitIdx = this.gctrl_chr_idx_search_sub(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), 4, 1);
			}
			if (hitIdx >= 0)
			{
				if (app.gchr_char_type[hitIdx] != 11)
				{
					app.now_hit_chr_num = (int)((short)hitIdx);
				}
				app.makParCnt = 0;
			}
			app.ply_atr_now_eve_set_flg = false;
		}
		// Ride height animation. It runs while a height rate or an x or y target is pending, and
		// it always returns, so no talking or walking happens until all three are 0. The soft-key
		// layout is turned off meanwhile.
		if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
		{
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			// Steps x toward air_ship_obj_x by 60 / cel_move_cnt a frame and snaps when within one
			// step. With cel_move_cnt 4 the step is 15: x 100 to target 130 goes to 115, then
			// snaps to 130 and clears the target. A target of exactly 0 reads as none. Facing
			// becomes 2 toward smaller x and 0 toward larger.
			if (app.air_ship_obj_x != 0)
			{
				int diffX = app.air_ship_obj_x - (int)app.gchr_x[(int)app.plyIdx];
				int distX = diffX;
				int newX;
				int stepX = 60 / gameSystem.cel_move_cnt;
				if (distX < 0)
				{
					distX *= -1;
					stepX *= -1;
					app.gchr_muki[(int)app.plyIdx] = 2;
				}
				else if (distX > 0)
				{
					app.gchr_muki[(int)app.plyIdx] = 0;
				}
				if (distX <= 60 / gameSystem.cel_move_cnt)
				{
					newX = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				}
				else
				{
					newX = (int)app.gchr_x[(int)app.plyIdx] + stepX;
				}
				// Grid position, object position and the fixed-point copy (16 fractional bits,
				// hence * 65536) are written together so they agree.
				app.gchr_x[(int)app.plyIdx] = (app.gchr_object_x[(int)app.plyIdx] = (short)newX);
				app.ply_fmov_x[(int)app.plyIdx] = newX * 65536;
			}
			// Same stepping for y; facing becomes 1 toward smaller y and 3 toward larger.
			if (app.air_ship_obj_y != 0)
			{
				int diffY = app.air_ship_obj_y - (int)app.gchr_y[(int)app.plyIdx];
				int distY = diffY;
				int newY;
				int stepY = 60 / gameSystem.cel_move_cnt;
				if (distY < 0)
				{
					distY *= -1;
					stepY *= -1;
					app.gchr_muki[(int)app.plyIdx] = 1;
				}
				else if (distY > 0)
				{
					app.gchr_muki[(int)app.plyIdx] = 3;
				}
				if (distY <= 60 / gameSystem.cel_move_cnt)
				{
					newY = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				}
				else
				{
					newY = (int)app.gchr_y[(int)app.plyIdx] + stepY;
				}
				app.gchr_y[(int)app.plyIdx] = (app.gchr_object_y[(int)app.plyIdx] = (short)newY);
				app.ply_fmov_y[(int)app.plyIdx] = newY * 65536;
			}
			// Height changes only after both targets are reached, and only once airship_chg_wait
			// has run down.
			if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
			{
				if (app.airship_chg_wait > 0)
				{
					app.airship_chg_wait -= 1;
				}
				else
				{
					// air_ship_ofy moves by air_ship_addy each frame; a descent of -12 from 96
					// takes eight frames to reach 0.
					app.air_ship_ofy += app.air_ship_addy;
					if (app.air_ship_ofy <= 0)
					{
						app.air_ship_ofy = 0;
						// At the ground, a result of 0 from airship_oriru_chk makes the ride climb
						// again. Otherwise the ride is left: in ride mode 5 its spot goes to gchr
						// 999, scr_hensu[95]/[96] and ride slot 2 with event KEY_DIR_26; with any
						// result other than 3 it goes to gchr 2, scr_hensu[93]/[94] and slot 1
						// with event KEY_DIR_15; a result of 3 only switches to ride mode 1. gchr
						// 2 and 999 are the objects the action button boards further down.
						int landResult = this.airship_oriru_chk(app, 0);
						if (landResult == 0)
						{
							app.air_ship_addy = gameSystem.KEY_DIR_SC_UP;
						}
						else
						{
							app.air_ship_addy = 0;
							if (app.scr_flg[gameSystem.KEY_DIR_23] == 5)
							{
								app.scr_hensu[3] = gameSystem.KEY_DIR_26;
								app.scr_hensu[0] = 1;
								app.scr_hensu[95] = (app.gchr_x[999] = app.gchr_x[(int)app.plyIdx]);
								app.scr_hensu[96] = (app.gchr_y[999] = app.gchr_y[(int)app.plyIdx]);
								this.world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
								this.world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
							}
							else
							{
								if (landResult != 3)
								{
									app.scr_hensu[3] = gameSystem.KEY_DIR_15;
									app.scr_hensu[0] = 1;
									app.scr_hensu[93] = (app.gchr_x[2] = app.gchr_x[(int)app.plyIdx]);
									app.scr_hensu[94] = (app.gchr_y[2] = app.gchr_y[(int)app.plyIdx]);
									this.world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
									this.world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
								}
								else
								{
									app.scr_flg[gameSystem.KEY_DIR_23] = 1;
								}
								this.map_bgm_req_set(app);
							}
							// After any landing, encounters restart, and the equipment effect 166
							// sets cel_move_cnt to 2, i.e. 30 units a frame.
							this.encounter_init(app);
							if (this.soubi_kouka_chk(app, -1, 166) != 0)
							{
								gameSystem.cel_move_cnt = 2;
							}
						}
					}
					else if (app.submarine_flg != 0 && app.air_ship_ofy >= gameSystem.USER_KEY_BUTTON_MAX)
					{
						app.air_ship_addy = 0;
						this.efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, 9999, 9999, 0);
						app.map_effect_mode = 6;
					}
					else if (app.air_ship_ofy >= 96)
					{
						app.air_ship_ofy = 96;
						app.air_ship_addy = 0;
						if (app.air_submarine_pha != 0)
						{
							app.air_submarine_pha = 0;
						}
					}
				}
			}
			return result;
		}
		// The soft-key layout is set only when no prompt, heal, trap menu or movement flag (bits
		// 1024 and 2048) is active; scr_flg[219] then turns the main key off.
		if ((app.gchr_flg[(int)app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0 && app.libra_mode_flg == 0 && app.zenmetu_bonus_item_cnt == 0 && app.world_map_ret_flg == 0 && app.map_trap_menu_flg == 0 && app.air_submarine_pha == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (this.world_flg_ride_map_get(app, 0) != 0)
			{
				app.sftKeyChg2 = 5;
			}
			if (app.scr_flg[219] != 0)
			{
				app.sftKeyChg = 0;
			}
		}
		// -202 is the complement of 201, the four bits (1, 8, 64, 128) the direction code tests.
		// So any other key, when route_ctrl_init(3) returns nonzero, is kept in next_key_trg and
		// the touch destination reset; the key is written back into joy once gctrl_gchr_think lets
		// the player act.
		if (((app.joy | app.joyTrg) & -202L) != 0L && GSYS.route_ctrl_init(3) != 0)
		{
			app.next_key_trg = app.joyTrg;
			this.ply_next_pos_init(app);
		}
		// Each menu open is counted once: state 1 advances to 2.
		if (app.menu_open_flg == 1)
		{
			app.menu_open_cnt++;
			app.menu_open_flg = 2;
		}
		// Everything up to the encounter check runs only when gctrl_gchr_think returns 0 and the
		// player has HP left.
		if (this.gctrl_gchr_think(app, (int)app.plyIdx, 1) == 0 && app.gchr_hp[(int)app.plyIdx] > 0)
		{
			if (app.next_key_trg != -1L)
			{
				app.joy = (app.joyTrg = app.next_key_trg);
			}
			app.next_key_trg = -1L;
			// The player's position is copied to scr_hensu[251]/[252] only while scr_hensu[299] is
			// 0 or below.
			if (app.scr_hensu[299] <= 0)
			{
				app.scr_hensu[251] = (short)app.gchr_x[(int)app.plyIdx];
				app.scr_hensu[252] = (short)app.gchr_y[(int)app.plyIdx];
			}
			// A negative ply_efe_cnt clears bits 64 and 128 (-193 is the complement of 192) of the
			// player's flags, the same bits the stop branch sets.
			if (app.ply_efe_cnt < 0)
			{
				app.gchr_flg[(int)app.plyIdx] &= -193;
			}
			// Stores plyIdx + 1, so player 0 is written as 1.
			app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
			app.ply_fal_flg = 0;
			// An opening message runs once: value 1 starts event 4, any other value starts
			// KEY_DIR_8 after eve_msg_go_chk, and the flag is cleared before returning.
			if (app.iniMesFlg != 0)
			{
				if (app.iniMesFlg == 1)
				{
					app.scr_hensu[3] = 4;
				}
				else
				{
					app.scr_hensu[3] = gameSystem.KEY_DIR_8;
					this.eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				// Its pictures: prologue_img_tbl's mode 0 for event 4, 1 for event 22 (freed at the event's end, scr_event_end).
				this.prologue_img_set(app, app.iniMesFlg - 1);
				app.iniMesFlg = 0;
				return result;
			}
			// worpWalk counts frames of a forced walk in the current facing (used in the walking
			// phase). When touch_mov_cel_chk reports nonzero, a count above 2 is cut to 2; e.g. 5
			// becomes 2 and then 1 this frame.
			app.worpWalkOld = app.worpWalk;
			if (app.pshChr == -1)
			{
				if (app.worpWalk != 0)
				{
					if (this.touch_mov_cel_chk(app, (int)app.plyIdx, 0) != 0 && (int)app.worpWalk > 2)
					{
						app.worpWalk = 2;
					}
					app.worpWalk -= 1;
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[(int)app.plyIdx] <= 0)
				{
					return result;
				}
				app.worp_on_flg = 0;
				// No touch is looked for while ms_lock_cnt is positive or the player is on a lift.
				if (app.ms_lock_cnt > 0 || FieldManager.PlayerLiftID != -1)
				{
					talkIdx = -1;
				}
				else
				{
					// A queued talk target is used once, but not while the player is jumping.
					if (app.next_talk_chk != -1 && !FieldManager.PlayerJumpFlag)
					{
						talkIdx = (int)((short)app.next_talk_chk);
						app.next_talk_chk = -1;
					}
					else
					{
						talkIdx = this.talk_chk(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), FieldManager.ObjectAngleGet((int)app.plyIdx), 0);
					}
					// Index 0 is never checked here. Type-11 characters count only in ride modes 2
					// and 5 and other types only outside them; move type KEY_DIR_3 is dropped in
					// all modes.
					if (talkIdx > 0)
					{
						if ((app.scr_flg[gameSystem.KEY_DIR_23] != 2 && app.scr_flg[gameSystem.KEY_DIR_23] != 5 && app.gchr_char_type[talkIdx] == 11) || ((app.scr_flg[gameSystem.KEY_DIR_23] == 2 || app.scr_flg[gameSystem.KEY_DIR_23] == 5) && app.gchr_char_type[talkIdx] != 11) || app.gchr_move_type[talkIdx] == gameSystem.KEY_DIR_3)
						{
							talkIdx = -1;
						}
					}
				}
				// hitTalkIdx keeps the raw hit before the arrival records suppress it. Standing on
				// the recorded warp with the same warp hit gives -1 and keeps the record; once a
				// different character or none is hit, each record is reset to -1 so it can fire
				// again.
				int hitTalkIdx = talkIdx;
				if (talkIdx == (int)app.worp_chr_idx)
				{
					if (app.now_hit_worp_idx == app.worp_hit_idx)
					{
						talkIdx = -1;
					}
				}
				else if (hitTalkIdx < 0 || hitTalkIdx != app.now_hit_chr_num)
				{
					app.now_hit_worp_idx = -1;
				}
				if (talkIdx == (int)app.now_hit_chr_num)
				{
					talkIdx = -1;
				}
				else if (hitTalkIdx < 0 || hitTalkIdx != (int)app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
				{
					app.now_hit_chr_num = -1;
				}
				// bk_talk_id remembers the last touch, so staying on the same character does not
				// retrigger it; swt_on_off_chr_chk can also suppress a touch. scr_move_flg 4 is
				// set on any touch, repeated or not.
				if (talkIdx < 0)
				{
					app.bk_talk_id = talkIdx;
					app.makParCnt = 0;
				}
				else
				{
					app.scr_move_flg = 4;
					if (talkIdx == app.bk_talk_id || this.swt_on_off_chr_chk(app, talkIdx, app.bk_talk_id) != 0)
					{
						talkIdx = -1;
					}
				}
				// A new touch: move type 5 (unless image 8) and a nonzero map_floor_chk cancel it,
				// move type KEY_DIR_2 starts event 58 with the character in scr_hensu[10], and
				// otherwise Scr_event_go_chk decides. Cancelled touches also reset bk_talk_id to
				// -1 so the next touch can fire.
				if (talkIdx != -1 && talkIdx != app.bk_talk_id)
				{
					app.bk_talk_id = talkIdx;
					if (app.gchr_move_type[talkIdx] == 5 && app.gchr_image_num[talkIdx] != 8)
					{
						if (app.gchr_spd[talkIdx] > 0)
						{
							app.flo_ply_sub_flg = 2;
						}
						talkIdx = (int)(app.bk_talk_id = -1);
					}
					else if (this.map_floor_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx], 2) != 0)
					{
						talkIdx = (int)(app.bk_talk_id = -1);
					}
					else
					{
						app.scr_hensu[11] = (short)((short)app.plyIdx);
						if (app.gchr_move_type[talkIdx] == gameSystem.KEY_DIR_2)
						{
							app.scr_hensu[10] = (short)((short)talkIdx);
							app.scr_hensu[3] = 58;
							app.scr_hensu[0] = 1;
						}
						else if (this.Scr_event_go_chk(app, (short)talkIdx))
						{
							app.msg_next_lock = 1;
							app.ply_plt_cnt = 0;
							app.map_name_pha = 0;
							app.jidou_muki = -1;
							// The warp character gets no scr_eve_move_suikomi_req.
							if (talkIdx != (int)app.worp_chr_idx)
							{
								this.scr_eve_move_suikomi_req(app, talkIdx, (int)app.plyIdx);
							}
						}
						else
						{
							talkIdx = (int)(app.bk_talk_id = -1);
						}
					}
				}
				else if (app.ply_fal_flg == 2)
				{
					// (scr_hensu[3700] & 5) == 4 means bit 4 set with bit 1 clear; bit 8 alone
					// also qualifies.
					if ((app.scr_hensu[3700] & 5) == 4 || (app.scr_hensu[3700] & 8) != 0)
					{
						this.ply_act_init(app, (int)app.plyIdx, 9);
						talkIdx = -2;
					}
				}
				else
				{
					// -32769 clears bit 32768 of the player's flags. Random encounters are tested
					// only when ply_act_flg is -1.
					app.gchr_flg[(int)app.plyIdx] &= -32769;
					if (app.ply_act_flg == -1)
					{
						encountFlag = this.encounter_chk_3d(app);
					}
				}
				// Counts 1 to 5 and resets, so spc_key_set(…, 2) is called on every fifth frame of
				// this block.
				app.not_srip_cnt++;
				if (app.not_srip_cnt > 4)
				{
					app.not_srip_cnt = 0;
					this.spc_key_set(app, 0L, 0, 2);
				}
			}
			// Second, action-range pass (talk_chk mode 1) when no touch fired and no map effect
			// runs. The previous talk partner's facing hold is dropped, gchr_rinsetu_idx takes
			// priority when set, and ship_btn_ctrl gets the result or, when nothing is found, a
			// check with mode SYS_KEY_BUTTON_ON.
			if (talkIdx == -1 && app.map_effect_mode == 0)
			{
				if (app.gchr_talk_id != -1)
				{
					app.gchr_talk_flg[app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}
				if (gameSystem.gchr_rinsetu_idx == -1)
				{
					talkIdx = this.talk_chk(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), FieldManager.ObjectAngleGet((int)app.plyIdx), 1);
				}
				else
				{
					talkIdx = gameSystem.gchr_rinsetu_idx;
				}
				if (app.ply_srp_cnt == 0 && talkIdx == -1)
				{
					talkIdx = this.talk_chk(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), FieldManager.ObjectAngleGet((int)app.plyIdx), 1);
				}
				if (talkIdx == -1)
				{
					this.ship_btn_ctrl(app, this.talk_chk(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), FieldManager.ObjectAngleGet((int)app.plyIdx), gameSystem.SYS_KEY_BUTTON_ON));
				}
				else
				{
					this.ship_btn_ctrl(app, talkIdx);
				}
				// Input is read only when the think count is 0, or tnk_act_chk allows it and
				// nothing is being pushed.
				if (app.gchr_think_cnt[(int)app.plyIdx] == 0 || (this.tnk_act_chk(app, (int)app.plyIdx) && app.pshChr == -1))
				{
					// During a looped move with message wait 3 or 9, select while touching that
					// character ends the loop.
					if (app.move_lop_chr >= 0 && (app.scr_msg_wait == 3 || app.scr_msg_wait == 9) && (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
					{
						talkIdx = this.chr_touch_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
						if (talkIdx == (int)app.move_lop_chr)
						{
							this.move_lop_end_set(app, (int)app.move_lop_chr);
						}
						app.genFlg = 0;
					}
					else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && slipFlag == 0 && app.ply_efe_cnt < 0 && holdFlag == 0)
					{
						shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
						// If more than one frame passed since the last free-input frame, the timer
						// gains one extra tick: snapshot 10, now 13, gap 3, timer becomes 14 and
						// the snapshot 14.
						int timerGap = (int)(gameSystem.game_synch_timer - gameSystem.game_synch_timer_old);
						if (timerGap > 1)
						{
							gameSystem.game_synch_timer += 1L;
						}
						gameSystem.game_synch_timer_old = gameSystem.game_synch_timer;
						app.genFlg = 0;
						// menuKeyChk is set only while standing still with no move key held.
						if (app.movKey == 0 && (int)app.worpWalk == 0 && (app.joy & gameSystem.DEF_KEY_MOVE) == 0L)
						{
							shared_data.menuKeyChk = gameSystem._KEY_DIR_SOFT1;
						}
						// Priority: libra mode takes no input, then the submarine prompt, then the
						// world-return prompt, then the normal buttons.
						if (app.libra_mode_flg != 0)
						{
						}
						else if (app.air_submarine_pha != 0)
						{
							// Two-choice prompt: joyCnt bits 1 or 8 toggle selAsk between 0 and 1.
							// A confirm in mask 788480 chooses event KEY_DIR_31 and a climb on
							// _KEY_DIR_4 or on select with selAsk 0, and starts effect mode 5
							// otherwise; SOFT1 cancels. Back at 0, the soft keys are restored.
							if ((app.joyCnt & 9L) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
								app.selAsk = (app.selAsk + 1 & 1);
							}
							else if ((app.joyTrg & 788480L) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
								if ((app.joyTrg & gameSystem._KEY_DIR_4) != 0L || ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L && app.selAsk == 0))
								{
									app.scr_hensu[3] = gameSystem.KEY_DIR_31;
									app.scr_hensu[0] = 1;
									app.air_ship_ofy = 0;
									app.air_ship_addy = gameSystem.KEY_DIR_SC_UP;
									app.jidou_muki = -1;
								}
								else
								{
									this.efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, 9999, 9999, 0);
									app.map_effect_mode = 5;
									app.air_submarine_pha = 2;
								}
							}
							else if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
								app.air_submarine_pha = 0;
							}
							if (app.air_submarine_pha == 0)
							{
								app.sftKeyChg = 2;
								if (this.world_flg_ride_map_get(app, 0) != 0)
								{
									app.sftKeyChg2 = 5;
								}
							}
						}
						else if (app.world_map_ret_flg != 0)
						{
							// Same two-choice pattern: _KEY_DIR_4, or a confirm with selAsk 0,
							// moves to state 2 and effect mode 4; the other choice, SOFT1 or
							// _KEY_DIR_5 cancels. A cancel restores the soft keys, blocks touch
							// moves for 5 frames and turns FieldManager updates back on.
							if (app.world_map_ret_flg == 1)
							{
								if ((app.joyCnt & 9L) != 0L)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
									app.selAsk = (app.selAsk + 1 & 1);
								}
								else if ((app.joyTrg & 264448L) != 0L)
								{
									if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) == 0L)
									{
										this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
										if ((app.joyTrg & gameSystem._KEY_DIR_4) != 0L || app.selAsk == 0)
										{
											app.world_map_ret_flg = 2;
											this.efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, 9999, 9999, 0);
											app.map_effect_mode = 4;
										}
										else
										{
											app.world_map_ret_flg = 0;
										}
									}
									else
									{
										this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
										app.world_map_ret_flg = 0;
									}
								}
								else if ((app.joyTrg & gameSystem._KEY_DIR_5) != 0L)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
									app.world_map_ret_flg = 0;
								}
								if (app.world_map_ret_flg == 0)
								{
									app.sftKeyChg = 2;
									if (this.world_flg_ride_map_get(app, 0) != 0)
									{
										app.sftKeyChg2 = 5;
									}
									app.ply_next_pos_wait = 5;
									FieldManager.UpdateFlag = true;
								}
							}
						}
						else
						{
							// Opens the main menu only when standing still with no touch
							// destination. The test takes SOFT1 held or pressed, but the menu
							// opens only on the press, so a held key takes this branch and blocks
							// the buttons below.
							if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & gameSystem._KEY_DIR_SOFT1) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L) && app.scr_flg[219] == 0 && FieldManager.SaveFlag)
							{
								if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
									app.mnuFlg = gameSystem.KEY_DIR_18;
									app.sftKeyChg2 = 0;
									app.sftKeyChg = 0;
									app.scr_hensu[7] = 1;
									app.selMnu = 0;
									this.draw_2d_req_init(app);
									this.syuukaku_time_err_chk(app);
									this.sel_ctrl_sub_init(app, 2, app.selMnu, gameSystem.KEY_DIR_SC_UP, 6, 1);
									// The player's cell and angle are saved to scr_hensu before
									// FieldManager updates stop.
									this.player_pos_hensu_set(app, app.scr_hensu, (Vector3)FieldManager.PlayerCellPos, FieldManager.ObjectAngleGet((int)app.plyIdx));
									FieldManager.UpdateFlag = false;
									app.cur_col = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.show_skill_flg = 0;
									app.show_chr_sel = 0;
									app.sub_menu_flg = 0;
									app.item_chg_flg = 0;
									app.player_max = (sbyte)this.player_num_get(app);
									app.map_name_pha = 0;
									app.show_item_sel = 0;
									app.show_quest_sel = 0;
									app.jidou_muki = -1;
									app.genCnt = 0;
									app.menu_btl_flg = 0;
									app.menu_open_flg = 0;
									app.menu_spe_job_flg = 0;
									app.menu_act_time = -7;
									app.sub_cock_draw_cancel_flg = 0;
									if (gameSystem.japan)
									{
										app.menu_title = "メニュー";
									}
									else
									{
										app.menu_title = "Menu";
									}
									shared_data.key_spr_not_draw = 1;
									this.cock_half_wait_init(app);
									this.ply_next_pos_init(app);
									this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
									this.trophy_jyoken_work_init(app);
									this.wep_work_err_chk(app);
									app.top_change_menu_flg = 0;
									app.not_flip_cnt = 1;
								}
							}
							else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.sys_save[gameSystem.KEY_DIR_ALL] != 0 && (app.joy & gameSystem._KEY_DIR_2) != 0L && FieldManager.SaveFlag)
							{
								if ((app.joyTrg & gameSystem._KEY_DIR_2) != 0L && app.scr_flg[gameSystem.KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
									app.mnuFlg = gameSystem.KEY_DIR_SHARP;
									app.sftKeyChg2 = 0;
									app.scr_hensu[7] = 1;
									this.player_pos_hensu_set(app, app.scr_hensu, (Vector3)FieldManager.PlayerCellPos, FieldManager.ObjectAngleGet((int)app.plyIdx));
									FieldManager.UpdateFlag = false;
									app.selMnu = 9;
									app.selSys = 0;
									app.player_max = (sbyte)this.player_num_get(app);
									app.map_name_pha = 0;
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.selGrp = 0;
									app.selCurPos = -1;
									app.selCurSubPos = -1;
									app.item_use_mode = 0;
									app.use_item_num = -1;
									app.use_item_chr = -1;
									app.selEqu = 0;
									app.selUse = 0;
									app.selSubMnu = 0;
									app.jidou_muki = -1;
									app.menu_act_time = -1;
									app.sub_cock_draw_cancel_flg = 0;
									app.scut_save_flg = 1;
									shared_data.key_spr_not_draw = 1;
									this.cock_half_wait_init(app);
									this.draw_2d_req_init(app);
									this.ply_next_pos_init(app);
									this.menu_save_init(app);
									app.sftKeyChg = 0;
									app.menu_open_flg = 0;
									this.sys_key_req_init();
								}
							}
							else
							{
								// Opens the world-return prompt on _KEY_DIR_21 or button 6, with
								// the first choice preselected; scr_hensu[SYS_KEY_BUTTON_ON] must
								// be 0.
								if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.scr_hensu[gameSystem.SYS_KEY_BUTTON_ON] == 0 && ((app.joy & gameSystem._KEY_DIR_21) != 0L || Input_GetButtonDown(6)) && FieldManager.SaveFlag)
								{
									if ((app.joyTrg & gameSystem._KEY_DIR_21) != 0L || Input_GetButtonDown(6))
									{
										app.sftKeyChg = 3;
										this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
										app.world_map_ret_flg = 1;
										app.selAsk = 0;
										app.map_name_pha = 0;
										FieldManager.UpdateFlag = false;
									}
								}
								else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & gameSystem._KEY_DIR_23) != 0L || this.hp_history_btn_chk(1)))
								{
									if ((app.joyTrg & gameSystem._KEY_DIR_23) != 0L || this.hp_history_btn_chk(1))
									{
										this.snd_req_sub(app, gameSystem.KEY_DIR_11, 1);
										if (app.sys_save[65] == 1)
										{
											app.sys_save[65] = 2;
										}
										else
										{
											app.sys_save[65] = 1;
										}
										this.data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
										FieldManager.MiniMapCtrl(0);
									}
								}
								else if (app.movKey == 0 && ((app.joy & gameSystem._KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkIdx && (int)(app.gchr_x[(int)app.plyIdx] % 60) == 0 && (int)(app.gchr_y[(int)app.plyIdx] % 60) == 0)))
								{
									bool eventStarted = false;
									app.genFlg = 1;
									app.chg_key_flg = 0L;
									app.chg_key_flgw = 5L;
									// Acts only on a fresh select press or the queued talk.
									if ((app.joyNowTrg & gameSystem._KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkIdx))
									{
										app.jidou_muki = -1;
										// Talk happens only on foot (ride mode 0) or in the
										// submarine.
										if (talkIdx != -1 && (app.scr_flg[gameSystem.KEY_DIR_23] == 0 || this.now_submarine_chk(app) != 0))
										{
											if (talkIdx != -1 && gameSystem.gchr_rinsetu_idx != -1)
											{
												// For the adjacent character, special type 2 turns
												// the player toward it; type 1 does nothing. The
												// index is used once and cleared.
												sbyte spc_type = app.gchr_spc_type[gameSystem.gchr_rinsetu_idx];
												switch (spc_type)
												{
												case 1:
													break;
												case 2:
													app.gchr_muki[(int)app.plyIdx] = (sbyte)this.talk_dir_chk(app, (int)app.plyIdx, talkIdx);
													break;
												}
												gameSystem.gchr_rinsetu_idx = -1;
											}
											app.scr_hensu[11] = (short)((short)app.plyIdx);
											eventStarted = this.Scr_event_go_chk(app, (short)talkIdx);
											if (eventStarted)
											{
												app.genFlg = 0;
												app.gchr_talk_id = talkIdx;
												// gchr_talk_flg holds the direction from the partner
												// to the player, and (+2) & 3 turns it two steps of
												// four: 1 gives 3, 3 gives 1. With no direction, the
												// player is turned by position only if its move
												// facing differs.
												app.gchr_talk_flg[talkIdx] = (sbyte)this.talk_dir_chk(app, talkIdx, (int)app.plyIdx);
												if ((int)app.gchr_talk_flg[talkIdx] != -1)
												{
													app.gchr_muki[(int)app.plyIdx] = (sbyte)((int)(app.gchr_talk_flg[talkIdx] + 2) & 3);
												}
												else if ((int)app.gchr_move_muki[(int)app.plyIdx] != (int)app.gchr_muki[(int)app.plyIdx])
												{
													sbyte faceDir = this.move_muki_get(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_x[talkIdx], (int)app.gchr_y[talkIdx]);
													app.gchr_move_muki[(int)app.plyIdx] = (app.gchr_muki[(int)app.plyIdx] = faceDir);
												}
												app.map_name_pha = 0;
											}
											else
											{
												FieldManager.OnActionButton();
											}
										}
										else if (this.now_submarine_chk(app) == 1)
										{
											FieldManager.OnActionButton();
											talkIdx = this.talk_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], gameSystem.SYS_KEY_BUTTON_ON);
											if (talkIdx == -1)
											{
												int i = 0;
												while (i < 4)
												{
													int ptnNo = this.map_ptn_no_get(app, (int)app.gchr_x[(int)app.plyIdx] + gameSystem.KEY_DIR_16 - gameSystem.KEY_DIR_1 + i % 2 * gameSystem.KEY_DIR_15, (int)app.gchr_y[(int)app.plyIdx] + gameSystem.KEY_DIR_ANA_ALL - gameSystem.KEY_DIR_1 + i / 2 * gameSystem.KEY_DIR_6, 0);
													if (ptnNo == 147)
													{
														break;
													}
													i++;
												}
												if (i >= 4)
												{
													app.submarine_flg = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = gameSystem.KEY_DIR_SC_UP;
												}
											}
										}
										else
										{
											FieldManager.OnActionButton();
											// On foot: touching gchr 2 or 999 boards it when ride
											// map flag 2 or 3 allows it, starting the event and a
											// climb from height 0.
											if (app.scr_flg[gameSystem.KEY_DIR_23] == 0)
											{
												talkIdx = this.talk_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], gameSystem.SYS_KEY_BUTTON_ON);
												if (talkIdx == 2 && this.world_flg_ride_map_get(app, 2) != 0)
												{
													app.scr_hensu[3] = gameSystem.KEY_DIR_14;
													app.scr_hensu[0] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = gameSystem.KEY_DIR_SC_UP;
													app.jidou_muki = -1;
												}
												else if (talkIdx == 999 && this.world_flg_ride_map_get(app, 3) != 0)
												{
													app.scr_hensu[3] = gameSystem.KEY_DIR_25;
													app.scr_hensu[0] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = gameSystem.KEY_DIR_SC_UP;
													app.jidou_muki = -1;
												}
											}
											else if (app.scr_flg[gameSystem.KEY_DIR_23] == 1)
											{
												if (this.ship_oriru_chk(app) != 0 && this.now_submarine_chk(app) == 0)
												{
													app.scr_hensu[3] = gameSystem.KEY_DIR_13;
													app.scr_hensu[0] = 1;
													app.scr_hensu[253] = (app.gchr_x[1] = app.gchr_x[(int)app.plyIdx]);
													app.scr_hensu[254] = (app.gchr_y[1] = app.gchr_y[(int)app.plyIdx]);
													this.world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
													this.world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
													app.jidou_muki = -1;
												}
												else if (app.scr_hensu[299] == 0)
												{
													if (app.scr_flg[75] == 3)
													{
														app.air_submarine_pha = 1;
														app.selAsk = 0;
														app.sftKeyChg = 3;
														app.sftKeyChg2 = 0;
													}
													else if (app.scr_flg[75] == 2)
													{
														this.efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, 9999, 9999, 0);
														app.map_effect_mode = 5;
													}
												}
											}
											else if (app.scr_flg[gameSystem.KEY_DIR_23] == 2)
											{
												if (this.airship_oriru_chk(app, 2) != 0)
												{
													this.airship_ori_pos_hosei(app);
													app.air_ship_addy = -12;
													app.jidou_muki = -1;
												}
											}
											else if (app.scr_flg[gameSystem.KEY_DIR_23] == 5 && this.rikka_oriru_chk(app, 2) != 0)
											{
												this.airship_ori_pos_hosei(app);
												app.air_ship_addy = -12;
												app.jidou_muki = -1;
											}
										}
									}
								}
								else if ((app.gchr_flg[(int)app.plyIdx] & gameSystem.SYS_KEY_BUTTON_MOVE_END) == 0)
								{
									app.genFlg = 1;
									if (app.q_save_flg)
									{
										this.q_save(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx]);
										app.q_save_flg = false;
									}
								}
							}
						}
					}
					else
					{
						// Input is blocked this frame (message, lock or effect), yet walking may
						// still run; a pending quick save is written only when not moving.
						app.genFlg = 1;
						if ((app.gchr_flg[(int)app.plyIdx] & 3072) == 0)
						{
							if (app.play_lock_cnt == 0 && (slipFlag == 0 || app.ply_srp_cnt == 0))
							{
								if (holdFlag == 0 && app.movKey == 0 && app.q_save_flg)
								{
									this.q_save(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
					}
					// Walking phase; the think count restarts at 0.
					if (app.genFlg == 1)
					{
						app.gchr_think_cnt[(int)app.plyIdx] = 0;
						int moveDir = -1;
						// Step per frame: a walk's step on foot, twice that when riding, and a
						// walk's step again when the low byte of the ride mode is 1. With
						// cel_move_cnt 4: 15, 30 and 15.
						int moveSpeed = 60 / gameSystem.cel_move_cnt;
						if (app.scr_flg[gameSystem.KEY_DIR_23] != 0)
						{
							moveSpeed = 60 / gameSystem.cel_move_cnt * 2;
							if ((app.sys_save[gameSystem.KEY_DIR_10] & gameSystem.KEY_DIR_1) != 0)
							{
								moveSpeed = 60 / gameSystem.cel_move_cnt * 2;
							}
							if ((app.scr_flg[gameSystem.KEY_DIR_23] & 255) == 1)
							{
								moveSpeed = 60 / gameSystem.cel_move_cnt;
							}
						}
						// Analog direction bits fill in only when no digital direction is held.
						if ((app.joy & gameSystem.DEF_KEY_MOVE) == 0L && (chk_real_ana_key & gameSystem.DEF_KEY_MOVE) != 0L)
						{
							app.joy |= (chk_real_ana_key & gameSystem.DEF_KEY_MOVE);
						}
						if (slipFlag == 0)
						{
							app.ply_srp_cnt = 0;
						}
						// Jump on a fresh _KEY_DIR_22 press outside a forced walk, or when
						// hp_history_btn_chk(2) reports.
						if ((app.worpWalk == 0 && (app.joyNowTrg & gameSystem._KEY_DIR_22) != 0L) || this.hp_history_btn_chk(2))
						{
							FieldManager.OnJumpButton();
						}
						// A forced walk follows the current facing, and joy_wait is at least 3
						// while it lasts.
						if (app.worpWalk != 0)
						{
							moveDir = (int)app.gchr_muki[(int)app.plyIdx];
							if (app.joy_wait < 3L)
							{
								app.joy_wait = 3L;
							}
						}
						else if (app.play_lock_cnt == 0 && (slipFlag == 0 || app.ply_srp_cnt == 0) && holdFlag == 0 && app.movKey == 0 && gameSystem.pinch_flg == 0 && (app.joy & 51200L) == 0L)
						{
							app.itemIdx = (app.itemIdxSta = 0);
							app.player_walk_end_flg_bk = 0;
							shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
							int newKey;
							if (app.sys_save[gameSystem.KEY_DIR_14] > 1)
							{
								// newKey is the direction bits pressed since last frame: old 64,
								// now 64|1 gives 1.
								newKey = (int)((app.joy ^ app.mov_joy_old) & app.joy & gameSystem.DEF_KEY_MOVE);
							}
							else
							{
								// In touch modes (KEY_DIR_14 1 or below), a new key press while a
								// touch destination exists drops the key, the stored keys and the
								// destination together.
								newKey = (int)((app.joy ^ app.mov_joy_old) & app.joy & gameSystem.DEF_KEY_MOVE);
								if (newKey != 0)
								{
									if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
									{
										newKey = 0;
										app.joy = 0L;
										app.mov_joy_old = 0;
									}
									else
									{
										gameSystem.route_move = 0;
									}
								}
								// A tap on the field (its first frame): where the camera's ray through it meets the ground
								// at the player's height is the place to walk to (touch_pos_chg_key_3d).
								if (this.first_touch_pos_x[0] != -1 && this.screen_touch_pos_x >= 0f && FieldManager.Camera != null)
								{
									Ray ray = FieldManager.Camera.GetComponent<Camera>().ScreenPointToRay(new Vector3(this.screen_touch_pos_x, this.screen_touch_pos_y, 0f));
									float ground = FieldManager.ObjectPosGet3D((int)app.plyIdx).y;
									if (ray.direction.y < 0f)
									{
										this.ply_next_pos_vec = ray.origin + ray.direction * ((ground - ray.origin.y) / ray.direction.y);
									}
								}
								// The tap point set above is turned into newKey and/or touchAngle
								// here; while a destination stays set, auto-walk direction is
								// cleared.
								this.touch_pos_chg_key_3d(app, ref newKey, ref touchAngle, moveSpeed);
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									app.jidou_muki = -1;
								}
							}
							// A new key or touch first closes an open-menu state; this branch
							// picks no direction, so key_vect_get below supplies one.
							if ((newKey != 0 || (app.sys_save[gameSystem.KEY_DIR_14] <= 1 && this.touch_pos_x[0] != -1)) && app.menu_open_flg > 0)
							{
								app.menu_open_flg = 0;
							}
							else if ((newKey & gameSystem.DEF_KEY_MOVE) == 0L && (app.joy & gameSystem.DEF_KEY_MOVE) != 0L && (app.mov_joy_old & gameSystem.DEF_KEY_MOVE) == (app.joy & gameSystem.DEF_KEY_MOVE))
							{
								moveDir = (int)app.mov_vec;
							}
							else
							{
								// heldKey is the keys held since last frame plus new ones.
								int heldKey = (int)((app.mov_joy_old & app.joy | newKey) & gameSystem.DEF_KEY_MOVE);
								// Diagonal probe, used in touch mode 1 when cel_move_cnt is not 4:
								// each axis of a held diagonal is tried as a single-cell move. The
								// first axis that changes position wins; when neither does, the
								// second pass's axis stays. In both cases the diagonal is dropped.
								// With no diagonal held, the loop stops at once and leaves the
								// keys alone.
								if (app.sys_save[gameSystem.KEY_DIR_14] == 1 && newKey != 0)
								{
									int fastMoveCnt = 4;
									if (gameSystem.cel_move_cnt != fastMoveCnt)
									{
										int heldKeyBase = heldKey;
										int newKeyBase = newKey;
										for (int j = 0; j < 2; j++)
										{
											heldKey = heldKeyBase;
											newKey = newKeyBase;
											int splitDir;
											if ((heldKey & 128L) != 0L && (heldKey & 1L) != 0L)
											{
												if (j == 0)
												{
													heldKey &= -2;
													newKey &= -2;
													splitDir = 2;
												}
												else
												{
													heldKey &= -129;
													newKey &= -129;
													splitDir = 1;
												}
											}
											else if ((heldKey & 128L) != 0L && (heldKey & 8L) != 0L)
											{
												if (j == 0)
												{
													heldKey &= -9;
													newKey &= -9;
													splitDir = 2;
												}
												else
												{
													heldKey &= -129;
													newKey &= -129;
													splitDir = 3;
												}
											}
											else if ((heldKey & 64L) != 0L && (heldKey & 1L) != 0L)
											{
												if (j == 0)
												{
													heldKey &= -2;
													newKey &= -2;
													splitDir = 0;
												}
												else
												{
													heldKey &= -65;
													newKey &= -65;
													splitDir = 1;
												}
											}
											else
											{
												if ((heldKey & 64L) == 0L || (heldKey & 8L) == 0L)
												{
													break;
												}
												if (j == 0)
												{
													heldKey &= -9;
													newKey &= -9;
													splitDir = 0;
												}
												else
												{
													heldKey &= -65;
													newKey &= -65;
													splitDir = 3;
												}
											}
											// Only gchr_x and gchr_y are put back after the trial
											// move.
											int oldX = (int)app.gchr_x[(int)app.plyIdx];
											int oldY = (int)app.gchr_y[(int)app.plyIdx];
											this.gctrl_gchr_move(app, (int)app.plyIdx, (sbyte)splitDir, (short)moveStep, 0, moveSpeed, 1);
											if (oldX != (int)app.gchr_x[(int)app.plyIdx] || oldY != (int)app.gchr_y[(int)app.plyIdx])
											{
												app.gchr_x[(int)app.plyIdx] = (short)oldX;
												app.gchr_y[(int)app.plyIdx] = (short)oldY;
												break;
											}
										}
									}
								}
								// Diagonals come from held keys (128+1 gives 5, 128+8 gives 6,
								// 64+1 gives 4, 64+8 gives 7); single directions only from new
								// keys (128 gives 2, 64 gives 0, 1 gives 1, 8 gives 3).
								if ((heldKey & 128L) != 0L && (heldKey & 1L) != 0L)
								{
									moveDir = 5;
								}
								else if ((heldKey & 128L) != 0L && (heldKey & 8L) != 0L)
								{
									moveDir = 6;
								}
								else if ((heldKey & 64L) != 0L && (heldKey & 1L) != 0L)
								{
									moveDir = 4;
								}
								else if ((heldKey & 64L) != 0L && (heldKey & 8L) != 0L)
								{
									moveDir = 7;
								}
								else if ((newKey & 128L) != 0L)
								{
									moveDir = 2;
								}
								else if ((newKey & 64L) != 0L)
								{
									moveDir = 0;
								}
								else if ((newKey & 1L) != 0L)
								{
									moveDir = 1;
								}
								else if ((newKey & 8L) != 0L)
								{
									moveDir = 3;
								}
								// Quick save waits for a stop. Each moving frame adds to
								// game_q_save_flg and sets the wait to 1; on the first idle frame
								// the wait drops to 0, and on the second the save (mode 3) runs
								// and the count is cleared, if scr_hensu[261] is 0 and saving is
								// allowed.
								if (moveDir == -1 && (int)shared_data.key_deg == -1 && touchAngle == 9999)
								{
									if (gameSystem.game_q_save_wait > 0L)
									{
										gameSystem.game_q_save_wait -= 1L;
									}
									else if (gameSystem.game_q_save_flg > 0L && app.scr_hensu[261] == 0 && FieldManager.SaveFlag)
									{
										gameSystem.game_q_save_flg = 0L;
										this.game_save(app, this.now_get_game_time(app), 3);
									}
								}
								else
								{
									gameSystem.game_q_save_flg += 1L;
									gameSystem.game_q_save_wait = 1L;
								}
							}
							// Held keys with no new press fall back to key_vect_get.
							if (moveDir == -1)
							{
								moveDir = key_vect_get(app.joy);
							}
							// Stored for next frame's new-key test.
							app.mov_joy_old = (int)app.joy;
							app.mov_vec = moveDir;
						}
						// With auto-walk (sys_save[KEY_DIR_ANA_ALL2]) on, no input keeps the last
						// direction; the many jidou_muki = -1 writes stop it.
						if (moveDir == -1 && app.sys_save[gameSystem.KEY_DIR_ANA_ALL2] != 0)
						{
							moveDir = (int)app.jidou_muki;
						}
						if (moveDir >= 0)
						{
							if (app.scr_flg[gameSystem.KEY_DIR_2] != 0)
							{
								app.movKey = 1;
							}
							app.ply_srp_flg = 0;
							// While falling, diagonals fold to 0..3 by subtracting 4 (5 becomes
							// 1).
							if (app.ply_fal_flg == 2)
							{
								if (moveDir > 3)
								{
									moveDir -= 4;
								}
								// Event KEY_DIR_MENU or ply_ent_flg cancels the move.
								if (app.scr_hensu[3] == gameSystem.KEY_DIR_MENU || app.ply_ent_flg != 0)
								{
									moveDir = -1;
								}
							}
							else if (app.scr_hensu[3] == gameSystem.KEY_DIR_MENU || app.ply_ent_flg != 0)
							{
								moveDir = -1;
							}
							else if ((int)app.gchr_move_muki[(int)app.plyIdx] != moveDir)
							{
								int faceDir = moveDir;
								if (moveDir > 3)
								{
									switch (moveDir)
									{
									case 4:
										faceDir = 0;
										break;
									case 5:
										faceDir = 2;
										break;
									case 6:
										faceDir = 2;
										break;
									case 7:
										faceDir = 0;
										break;
									}
								}
								app.ply_fmov_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = (sbyte)moveDir);
								app.gchr_muki[(int)app.plyIdx] = (sbyte)faceDir;
							}
							// Auto-walk remembers the direction only when no touch destination
							// exists.
							if (app.sys_save[gameSystem.KEY_DIR_ANA_ALL2] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
							{
								app.jidou_muki = (sbyte)moveDir;
							}
						}
						else
						{
							// No direction: during a hold, slip or scripted key move, bits 64 and
							// 128 are set and slipDone marks the slip for the counter at the end.
							// A slip continues in the move direction at double speed, turning the
							// facing only if it is neither that direction nor its opposite;
							// otherwise the current facing is used at walk speed. mov_srp_chk
							// returns the step used.
							if (app.movKey == 1 || (slipFlag != 0 && app.ply_srp_cnt > 0) || holdFlag != 0)
							{
								app.gchr_flg[(int)app.plyIdx] |= 192;
								slipDone = 1;
								if (slipFlag != 0)
								{
									moveSpeed = 60 / gameSystem.cel_move_cnt;
									moveDir = (int)app.gchr_move_muki[(int)app.plyIdx];
									moveSpeed *= 2;
									if ((int)app.gchr_move_muki[(int)app.plyIdx] <= 3)
									{
										int backDir = (int)((sbyte)((int)app.gchr_move_muki[(int)app.plyIdx] + 2 & 3));
										if ((int)app.gchr_muki[(int)app.plyIdx] != (int)app.gchr_move_muki[(int)app.plyIdx] && (int)app.gchr_muki[(int)app.plyIdx] != backDir)
										{
											app.gchr_muki[(int)app.plyIdx] = app.gchr_move_muki[(int)app.plyIdx];
										}
									}
								}
								else
								{
									moveDir = (int)app.gchr_muki[(int)app.plyIdx];
									moveSpeed = 60 / gameSystem.cel_move_cnt;
								}
								int srpMode;
								if (slipFlag != 0)
								{
									srpMode = 0;
								}
								else
								{
									srpMode = 1;
								}
								moveStep = this.mov_srp_chk(app, (int)app.plyIdx, moveSpeed, srpMode);
								moveSpeed = moveStep;
							}
							app.gchr_stp_cnt[(int)app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}
						// scr_hensu[92] mirrors the facing every walking frame.
						app.scr_hensu[92] = (short)app.gchr_muki[(int)app.plyIdx];
						if (moveDir >= 0 || touchAngle != 9999)
						{
							if (touchAngle != 9999)
							{
								FieldManager.InputMove((float)touchAngle);
							}
							else
							{
								// Direction to degrees: 0 is 90, 1 is 0, 2 is 270, 3 is 180, 5 is
								// 315, 6 is 225, 7 is 135; 4 uses KEY_DIR_31.
								int angle = 0;
								switch (moveDir)
								{
								case 0:
									angle = 90;
									break;
								case 1:
									angle = 0;
									break;
								case 2:
									angle = 270;
									break;
								case 3:
									angle = 180;
									break;
								case 4:
									angle = gameSystem.KEY_DIR_31;
									break;
								case 5:
									angle = 315;
									break;
								case 6:
									angle = 225;
									break;
								case 7:
									angle = 135;
									break;
								}
								FieldManager.InputMove((float)angle);
							}
							// A whole cell per frame or more is replaced by KEY_DIR_16.
							if (moveSpeed >= 60)
							{
								moveSpeed = gameSystem.KEY_DIR_16;
							}
							// Riding, the 3D player goes at the ride's speed too: moveSpeed against a walk's step.
							if (app.scr_flg[gameSystem.KEY_DIR_23] != 0)
							{
								// With cel_move_cnt 4, a ride step of 30 against a walk's 15
								// doubles the velocity.
								FieldManager.InputVelocity *= moveSpeed / (60f / gameSystem.cel_move_cnt);
							}
							app.player_walk_end_flg = 1;
							// Position correction is skipped while falling or slipping.
							if (app.ply_fal_flg == 0 && slipFlag == 0)
							{
								this.ply_pos_correct(app, (int)app.plyIdx, moveSpeed);
							}
							int moveResult = 0;
							int startX = (int)app.gchr_x[(int)app.plyIdx];
							int startY = (int)app.gchr_y[(int)app.plyIdx];
							app.move_add_muki = (sbyte)moveDir;
							if (moveResult == 0)
							{
								// In touch mode 1, the horizontal change since the last progress
								// point (heights made equal) is checked. Under 0.01 units (squared
								// 0.0001) counts as stuck, and on the sixth such frame the
								// destination and taps are dropped. The point moves only on frames
								// with progress.
								Vector3 nowPos = FieldManager.ObjectPosGet3D((int)app.plyIdx);
								Vector3 ply_old_pos_vec = app.ply_old_pos_vec;
								ply_old_pos_vec.y = nowPos.y;
								Vector3 vector = nowPos - ply_old_pos_vec;
								if (app.sys_save[gameSystem.KEY_DIR_14] == 1 && vector.sqrMagnitude < 0.0001f)
								{
									app.ply_next_move_not_cnt++;
									if (app.ply_next_move_not_cnt > 5)
									{
										this.ply_next_pos_init(app);
										app.ply_next_move_not_cnt = 0;
										FieldManager.TapClear();
									}
								}
								else
								{
									app.ply_next_move_not_cnt = 0;
									app.ply_old_pos_vec = FieldManager.ObjectPosGet3D((int)app.plyIdx);
								}
								// Wall probe: grid x/y are swapped for the object position, the
								// speed is set by direction (3 steps for 6 and 7, 2 otherwise),
								// and talk_chk mode 99 looks along ((moveDir - 1) & 3) * 90,
								// shifted into -180..180. Direction 0 gives 270, so -90; 2 gives
								// 90; 3 gives 180, so -180. The speed is restored after.
								if (app.scr_move_flg == 0)
								{
									int savedSpd = (int)app.gchr_spd[(int)app.plyIdx];
									int savedX = (int)app.gchr_x[(int)app.plyIdx];
									app.gchr_x[(int)app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
									int savedY = (int)app.gchr_y[(int)app.plyIdx];
									app.gchr_y[(int)app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
									int checkSpd;
									switch (app.move_add_muki)
									{
									case 3:
										checkSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / gameSystem.cel_move_cnt * 2));
										break;
									case 6:
									case 7:
										checkSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / gameSystem.cel_move_cnt * 3));
										break;
									default:
										checkSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / gameSystem.cel_move_cnt * 2));
										break;
									}
									int wallHit = this.talk_chk(app, (int)app.plyIdx, FieldManager.ObjectPosGet((int)app.plyIdx), (float)((((moveDir - 1 & 3) * 90 >= 180) ? ((moveDir - 1 & 3) * 90 - 360) : ((moveDir - 1 & 3) * 90))), 99);
									app.gchr_spd[(int)app.plyIdx] = (short)savedSpd;
									if (wallHit >= 0)
									{
										// A hit inside the atrWlk[3] range puts the player back at
										// the start. Pushing is counted up to twice the limit: 1
										// while now_mov_flg is positive, else 6 (japan) or 7, plus
										// 10 with a special key on. Not japan, standing, no key:
										// 14 frames.
										if (app.atrWlk[3] > 0 && wallHit <= (int)app.atrWlk[3])
										{
											int hitLimit;
											if (app.now_mov_flg > 0)
											{
												if (gameSystem.japan)
												{
													hitLimit = 1;
												}
												else
												{
													hitLimit = 1;
												}
											}
											else if (gameSystem.japan)
											{
												hitLimit = 6;
											}
											else
											{
												hitLimit = 7;
											}
											if (this.spc_key_info(app) != 0)
											{
												hitLimit += 10;
											}
											app.gchr_x[(int)app.plyIdx] = (short)startX;
											app.gchr_y[(int)app.plyIdx] = (short)startY;
											app.ply_fmov_x[(int)app.plyIdx] = startX * 65536;
											app.ply_fmov_y[(int)app.plyIdx] = startY * 65536;
											hitLimit *= 2;
											if (app.ply_hit_mv_cnt < hitLimit)
											{
												app.ply_hit_mv_cnt++;
												// Past KEY_DIR_SC_UP frames, a random bit may end
												// the special key; past 6 with one on, spc_key_chk
												// runs. If the key goes off, the count drops by 10,
												// not below 0.
												if (app.ply_hit_mv_cnt > gameSystem.KEY_DIR_SC_UP && (this.srnd(app) & gameSystem.KEY_DIR_1) == 0)
												{
													if (this.spc_key_info(app) != 0)
													{
														this.spc_key_set(app, 0L, 0, 4);
														if (this.spc_key_info(app) == 0)
														{
															app.ply_hit_mv_cnt -= 10;
														}
														if (app.ply_hit_mv_cnt < 0)
														{
															app.ply_hit_mv_cnt = 0;
														}
													}
												}
												else if (app.ply_hit_mv_cnt > 6 && this.spc_key_info(app) != 0)
												{
													this.spc_key_chk(app);
													if (this.spc_key_info(app) == 0)
													{
														app.ply_hit_mv_cnt -= 10;
													}
													if (app.ply_hit_mv_cnt < 0)
													{
														app.ply_hit_mv_cnt = 0;
													}
												}
												app.gchr_object_x[(int)app.plyIdx] = (short)startX;
												app.gchr_object_y[(int)app.plyIdx] = (short)startY;
											}
											else
											{
												// At the limit, one forced move of twice the probe
												// speed is made; move_masu_flg is 1 only for that
												// call and restored after, and the count resets.
												app.gchr_object_x[(int)app.plyIdx] = (short)startX;
												app.gchr_object_y[(int)app.plyIdx] = (short)startY;
												int move_masu_flg = (int)app.move_masu_flg;
												app.move_masu_flg = 1;
												moveResult = this.gctrl_gchr_move(app, (int)app.plyIdx, (sbyte)moveDir, (short)(checkSpd * 2), 0, 60 / gameSystem.cel_move_cnt, 1);
												app.move_masu_flg = (sbyte)move_masu_flg;
												app.ply_hit_mv_cnt = 0;
											}
										}
										else if (app.atrWlk[5] > 0 && wallHit <= (int)app.atrWlk[5])
										{
											// A hit in the atrWlk[5] range arms a special key with
											// the held direction bits and a length of
											// KEY_ALL_WORK_IDX divided by a walk's step, unless
											// one is on or spike_chk reports.
											if (app.spc_key_on == 0 && !this.spike_chk(app))
											{
												this.spc_key_set(app, app.joy & gameSystem.DEF_KEY_MOVE, gameSystem.KEY_ALL_WORK_IDX / (60 / gameSystem.cel_move_cnt), 1);
											}
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[(int)app.plyIdx] = (short)savedX;
											app.gchr_y[(int)app.plyIdx] = (short)savedY;
										}
										else
										{
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[(int)app.plyIdx] = (short)savedX;
											app.gchr_y[(int)app.plyIdx] = (short)savedY;
										}
									}
									else
									{
										// No wall: grid x/y are restored, the minimap refresh is
										// asked for, and a footprint is added at the grid position
										// when allowed.
										app.ply_hit_mv_cnt = 0;
										app.gchr_x[(int)app.plyIdx] = (short)savedX;
										app.gchr_y[(int)app.plyIdx] = (short)savedY;
										app.mini_map_wait = gameSystem.KEY_DIR_2;
										if (this.CanFootPrint(app, (int)app.plyIdx))
										{
											gameSystem.FootPrint._list.Add(new gameSystem.FootPrint(this.GetFootPrintImage(app, (int)app.plyIdx), (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]));
										}
									}
								}
								else
								{
									// Scripted moves skip the probe; the minimap refreshes only if
									// the position changed.
									app.ply_hit_mv_cnt = 0;
									if ((int)app.gchr_x[(int)app.plyIdx] != startX || (int)app.gchr_y[(int)app.plyIdx] != startY)
									{
										app.mini_map_wait = gameSystem.KEY_DIR_2;
									}
								}
							}
							else
							{
								app.ply_hit_mv_cnt = 0;
							}
							// With scr_hensu[3700] bits 2 and 128 both set, the sub character
							// makes the same move.
							if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
							{
								this.gctrl_gchr_move(app, (int)app.ply_sub_num, (sbyte)moveDir, (short)moveStep, 0, moveSpeed, 1);
							}
						}
						else
						{
							gameSystem.cntPlayMoveStop = 0;
						}
					}
				}
			}
			app.magTrg = 0;
			// dmg_yuka_chk is reset to 0 each frame at the top; it becomes 2 only when unlocked
			// and standing exactly on the object position.
			if (app.scr_hensu[304] == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && (int)app.gchr_x[(int)app.plyIdx] == (int)app.gchr_object_x[(int)app.plyIdx] && (int)app.gchr_y[(int)app.plyIdx] == (int)app.gchr_object_y[(int)app.plyIdx])
			{
				app.dmg_yuka_chk = 2;
			}
			// Without bits 2 and 4, the sub character's 64/128 bits are cleared. ply_sub_num & 1
			// picks slot 0 or 1 (3 gives 1, other 0); if the other slot has bit 8, the sub copies
			// its facing and gets the bits, as it does during slip or hold.
			if ((app.scr_hensu[3700] & 6) == 0)
			{
				app.gchr_flg[(int)app.ply_sub_num] &= -193;
				int subIdx = (int)(app.ply_sub_num & 1);
				int otherIdx = subIdx + 1 & 1;
				if ((app.gchr_flg[otherIdx] & 8) != 0)
				{
					app.gchr_flg[subIdx] |= 192;
					app.gchr_muki[subIdx] = app.gchr_muki[otherIdx];
				}
				if (app.ply_srp_cnt > 0 || holdFlag != 0)
				{
					app.gchr_flg[(int)app.ply_sub_num] |= 192;
				}
			}
		}
		// Symbol-enemy contact, unless equipment effect 199 is active or effect mode 1 already
		// runs.
		if (app.map_emy_flg != 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.map_effect_mode != 1)
		{
			int noEncounter = this.soubi_kouka_chk(app, -1, 199);
			if (noEncounter == 0 && this.get_emy_pop_cnt(app) > 0)
			{
				app.symbol_sensei_flg = 0;
				int hitData = this.emy_pos_hit_chk(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
				if (hitData != 0)
				{
					// Bits in 61440 carry a symbol type read by KEY_DIR_SC_UP and KEY_DIR_1. Type
					// 1 sets sensei 1, or 2 with a KEY_DIR_ANA_ALL-in-100 roll; type 2 sets 3, or
					// 4 with KEY_DIR_19. The low 12 bits are a 1-based position: 5 gives index 4.
					if ((hitData & 61440) != 0)
					{
						if ((hitData >> gameSystem.KEY_DIR_SC_UP & gameSystem.KEY_DIR_1) == 1)
						{
							app.symbol_sensei_flg = 1;
							if (this.srnd(app) % 100 < gameSystem.KEY_DIR_ANA_ALL)
							{
								app.symbol_sensei_flg = 2;
							}
						}
						else if ((hitData >> gameSystem.KEY_DIR_SC_UP & gameSystem.KEY_DIR_1) == 2)
						{
							app.symbol_sensei_flg = 3;
							if (this.srnd(app) % 100 < gameSystem.KEY_DIR_19)
							{
								app.symbol_sensei_flg = 4;
							}
						}
						hitData &= 4095;
					}
					app.btl_emy_pos_num = hitData - 1;
					int cellX = (int)(app.gchr_x[(int)app.plyIdx] / app.map_cel_size);
					int cellY = (int)(app.gchr_y[(int)app.plyIdx] / app.map_cel_size);
					// scr_hensu[317] is the monster group, -1 for none; the level check can also
					// clear it.
					app.scr_hensu[317] = -1;
					if (app.emy_btl_group[app.btl_emy_pos_num] >= 0)
					{
						app.scr_hensu[1107] = 0;
						int groupNo = (int)app.emy_btl_group[app.btl_emy_pos_num];
						int groupIdx = (int)app.emy_btl_group_idx[app.btl_emy_pos_num];
						app.scr_hensu[317] = gameSystem.map_monster_group_tbl[groupNo][groupIdx];
					}
					if (app.scr_hensu[1094] != 0 && this.monster_lv_chk(app, (int)app.map_emy_data[cellX][cellY]) == 0)
					{
						app.scr_hensu[317] = -1;
					}
					// A group starts the battle effect, a sound and encounterFlag, so the damage
					// tile is skipped this frame.
					if (app.scr_hensu[317] >= 0)
					{
						this.efe_set(app, gameSystem.KEY_DIR_8, gameSystem.KEY_DIR_SC_UP, 0, 0, 0);
						app.map_effect_mode = 1;
						this.snd_req_sub_chk(app, gameSystem.KEY_DIR_17, 1);
						this.ply_next_pos_init(app);
						encountFlag = 1;
					}
				}
			}
			// Entering a new enemy area reloads and repops enemies, only while scr_hensu[299] is 0
			// or below.
			if (app.scr_hensu[299] <= 0 && this.emy_pos_area_set(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]) != 0)
			{
				this.emy_data_init(app, 1);
				this.emy_all_pop(app);
			}
		}
		// The slip count drops only on frames the slip branch ran.
		if (slipDone != 0 && app.ply_srp_cnt > 0)
		{
			app.ply_srp_cnt--;
		}
		// Tile damage is skipped during encounters, prompts, heals and trap menus; the effect
		// plays only if party_dmg reports nonzero.
		if (encountFlag == 0 && app.map_trap_menu_flg == 0 && app.heal_auto_pha == 0 && app.world_map_ret_flg == 0 && app.air_submarine_pha == 0 && FieldManager.GetDamageTile() && this.party_dmg(app, -1, gameSystem.KEY_DIR_1) != 0)
		{
			this.efe_set(app, 1, 1, 1, 2, 0);
		}
		return result;
	}
}
