/*
 * Moves one character per call through a scripted action chosen by app.ply_act_flg, and settles it
 * on the target pair stored in app.ply_act_mov_pos. ply_act_go is called repeatedly. When an
 * action finishes, it snaps the character to the target and calls ply_act_end, which clears bits
 * of scr_hensu[3700] and sets ply_act_flg back to -1. Some finishes also call ply_main_chg, which
 * exchanges plyIdx and ply_sub_num between 0 and 1, or run a landing check for a character or
 * script event. All state lives in GameLib fields, mostly gchr_* arrays indexed by character and
 * the bit flags in scr_hensu[3700]. The remaining methods are helpers: a scroll-bounds test, NPC
 * checks, a centre distance and a widened box overlap.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

	/// <summary>
	/// Row is picked in mode 7 from ply_act_ach_max (5, 6, 7 give rows 1, 2, 3, and any other value
	/// gives row 0), and the column is ply_act_ach_cnt.
	/// </summary>
	private int[][] ply_act_ach_tbl = System.Array.ConvertAll(new int[4][], _ => new int[8]);		// content not in the project; sized to the indexes read: rows 1..3, columns up to ply_act_ach_max 7

    /// <summary>
    /// Returns 1 when the step is skipped, 2 when the landing check starts a script event, and
    /// otherwise 0. Mode 6 or 7 can also return 1 when a type 0 character finishes with bits 0x10
    /// and 2 both set. The internal value 99 means "finished, run the landing check" and never
    /// escapes.
    /// </summary>
    private int ply_act_go(GameLib app, int num)
	{
		int num2 = 0;
		int num4;
		if (num < 2)
		{
			// Offset of the (x, y) target pair in ply_act_mov_pos: character 0 uses [2],[3],
			// character 1 uses [4],[5], and every other index shares [0],[1].
			num4 = (num + 1) * 2;
			if (num == (int)app.plyIdx && app.gchr_hp[num] == 0)
			{
				return 1;
			}
		}
		else
		{
			num4 = 0;
		}
		int num14 = 0;
		// Counted before the flag checks below, but after the hp check above. Modes 6, 7, 9 and
		// 11-13 force a finish once this exceeds 40, so a target that is never reached cannot
		// stall them.
		app.ply_act_time_out++;
		if (num > 2 && (app.scr_hensu[3700] & 16) != 0)
		{
			return 1;
		}
		if ((app.scr_hensu[3700] & 4096) != 0 && num != (int)app.plyIdx)
		{
			return 1;
		}
		// Mode 4 drops the character 10 pixels per call until it reaches the target y, then moves
		// to mode 2 (character 1) or mode 3 (all others) and re-initialises through ply_act_init.
		if (app.ply_act_flg == 4)
		{
			if (app.gchr_y[num] >= app.ply_act_mov_pos[num4 + 1])
			{
				if (num == 1)
				{
					app.ply_act_flg = 2;
				}
				else
				{
					app.ply_act_flg = 3;
				}
				ply_act_init(app, num, (int)app.ply_act_flg);
			}
			else
			{
				int num5 = 10;
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + (short)num5));
			}
		}
		else if (app.ply_act_flg == 2 || app.ply_act_flg == 3)
		{
			// The bottom-centre point of the character is what must land on the target. Example: x
			// 100, width 16 gives 108, and a target x of 110 is within ±8, so it snaps.
			int num6 = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
			int num7 = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
			if (num6 >= app.ply_act_mov_pos[num4] - 8 && num6 <= app.ply_act_mov_pos[num4] + 8 && num7 >= app.ply_act_mov_pos[num4 + 1] - 8 && num7 <= app.ply_act_mov_pos[num4 + 1] + 8)
			{
				// Snaps the bottom-centre point exactly onto the target. For characters 0 and 1
				// the 16.16 fixed-point copy in ply_fmov is kept in step with the pixel position.
				app.gchr_x[num] = (app.gchr_object_x[num] = (short)(app.ply_act_mov_pos[num4] - app.gchr_atr_size_x[num] / 2));
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.ply_act_mov_pos[num4 + 1] - (app.gchr_atr_size_y[num] - 1)));
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				app.gchr_spd_y[num] = (short)(app.gchr_spd_x[num] = 0);
				app.ply_act_flg = -1;
			}
			else
			{
				if (num6 < app.ply_act_mov_pos[num4] - 8 || num6 > app.ply_act_mov_pos[num4] + 8)
				{
					// Speed is in 1/32 pixel units and the step is truncated toward zero. If the
					// step truncates to 0, x is placed straight on the target instead of stalling.
					app.gchr_x[num] = (app.gchr_object_x[num] = (short)(app.gchr_object_x[num] + (short)(app.gchr_spd_x[num] / 32)));
					if (app.gchr_spd_x[num] / 32 == 0)
					{
						app.gchr_x[num] = (short)(app.ply_act_mov_pos[num4] - app.gchr_atr_size_x[num] / 2);
					}
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					}
				}
				if (num7 < app.ply_act_mov_pos[num4 + 1] - 8 || num7 > app.ply_act_mov_pos[num4 + 1] + 8)
				{
					app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + (short)(app.gchr_spd_y[num] / 32)));
					if (app.gchr_spd_y[num] / 32 == 0)
					{
						app.gchr_y[num] = (short)(app.ply_act_mov_pos[num4 + 1] - (app.gchr_atr_size_y[num] - 1));
					}
					if (num < 2)
					{
						app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
					}
				}
			}
		}
		else if (app.ply_act_flg == 6)
		{
			if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
			{
				return 1;
			}
			// throw_ofs shrinks by the size of the vertical speed and is clamped at 0. Example:
			// throw_ofs 5 with spd_y -8 gives -3, then 0.
			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[num] > 0)
				{
					app.throw_ofs = (short)(app.throw_ofs - app.gchr_spd_y[num]);
				}
				else
				{
					app.throw_ofs = (short)(app.throw_ofs + app.gchr_spd_y[num]);
				}
			}
			if (app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + app.gchr_spd_y[num]));
			// A nonzero mov_sub y is an intermediate height. The character first moves until y is
			// at or above it, then the speed is reversed for the second leg.
			if (app.ply_act_mov_sub[num4 + 1] != 0)
			{
				// Horizontal approach is capped at 16 pixels per call in either direction.
				int num8 = app.ply_act_mov_pos[num4] - app.gchr_x[num];
				if (num8 < 0)
				{
					num8 *= -1;
					if (num8 > 16)
					{
						num8 = 16;
					}
					app.gchr_x[num] -= (short)num8;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					}
				}
				else if (num8 > 0)
				{
					if (num8 > 16)
					{
						num8 = 16;
					}
					app.gchr_x[num] += (short)num8;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					}
				}
				if (app.ply_act_time_out > 40 || app.gchr_y[num] <= app.ply_act_mov_sub[num4 + 1])
				{
					app.ply_act_time_out = 0;
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_sub[num4 + 1]);
					app.ply_act_mov_sub[num4 + 1] = 0;
					// Reversal: spd_y -6 becomes 3 when gchr_muki of the player is 1, otherwise
					// 12. The intermediate height is cleared so the next call takes the else
					// branch.
					if (app.gchr_muki[(int)app.plyIdx] == 1)
					{
						app.gchr_spd_y[num] = (short)(app.gchr_spd_y[num] * -1 / 2);
					}
					else
					{
						app.gchr_spd_y[num] = (short)(app.gchr_spd_y[num] * -1 * 2);
					}
				}
			}
			else
			{
				int num9 = app.ply_act_mov_pos[num4] - app.gchr_x[num];
				if (num9 < 0)
				{
					num9 *= -1;
					if (num9 > 16)
					{
						num9 = 16;
					}
					app.gchr_x[num] -= (short)num9;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					}
				}
				else if (num9 > 0)
				{
					if (num9 > 16)
					{
						num9 = 16;
					}
					app.gchr_x[num] += (short)num9;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					}
				}
				// The second leg ends when y reaches the target from above, or on timeout.
				if (app.ply_act_time_out > 40 || app.gchr_y[num] >= app.ply_act_mov_pos[num4 + 1])
				{
					app.ply_act_time_out = 0;
					int num10 = 0;
					// Read before ply_act_end clears bits, so the tests below see the values from
					// before the finish.
					num10 = app.scr_hensu[3700];
					app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num4]);
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num4 + 1]);
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
					}
					num2 = 99;
					ply_act_end(app, num);
					// A type 0 character either triggers ply_main_chg (bit 0x10 clear) or returns
					// 0/1 at once and skips the landing check. Type 1 only has its gchr_dmg reset
					// from -1. Other types keep 99 and get the landing check.
					if (app.gchr_char_type[num] == 0)
					{
						if ((num10 & 0x10) == 0)
						{
							app.scr_hensu[3700] |= 2;
							ply_main_chg(app);
						}
						else
						{
							num2 = 0;
							if ((num10 & 2) != 0)
							{
								num2 = 1;
							}
						}
					}
					else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1)
					{
						app.gchr_dmg[num] = 0;
					}
				}
			}
		}
		else if (app.ply_act_flg == 7)
		{
			if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
			{
				return 1;
			}
			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[num] > 0)
				{
					app.throw_ofs = (short)(app.throw_ofs - app.gchr_spd_y[num]);
				}
				else
				{
					app.throw_ofs = (short)(app.throw_ofs + app.gchr_spd_y[num]);
				}
			}
			if (app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			int num11 = 0;
			switch (app.ply_act_ach_max)
			{
			case 5:
				num11 = 1;
				break;
			case 6:
				num11 = 2;
				break;
			case 7:
				num11 = 3;
				break;
			}
			// Unlike modes 2 and 3, x moves by the full gchr_spd_x, and y follows the table curve.
			// The last column read is ply_act_ach_max itself, because the action ends only once
			// the counter exceeds it.
			app.gchr_x[num] = (app.gchr_object_x[num] = (short)(app.gchr_object_x[num] + (short)app.gchr_spd_x[num]));
			app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + (short)ply_act_ach_tbl[num11][app.ply_act_ach_cnt]));
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
			app.ply_act_ach_cnt++;
			if (app.ply_act_time_out > 40 || app.ply_act_ach_cnt > app.ply_act_ach_max)
			{
				app.ply_act_time_out = 0;
				int num12 = 0;
				num12 = app.scr_hensu[3700];
				app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num4]);
				app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num4 + 1]);
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				num2 = 99;
				ply_act_end(app, num);
				if (app.gchr_char_type[num] == 0)
				{
					if ((num12 & 0x10) == 0)
					{
						app.scr_hensu[3700] |= 2;
						ply_main_chg(app);
					}
					else
					{
						num2 = 0;
						if ((num12 & 2) != 0)
						{
							num2 = 1;
						}
					}
				}
				else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1)
				{
					app.gchr_dmg[num] = 0;
				}
			}
		}
		else if (app.ply_act_flg == 9)
		{
			// Mode 9 falls by gchr_spd, or 5 if that is 0, until it reaches the object y of the
			// current player character.
			int num13 = app.gchr_spd[num];
			if (num13 == 0)
			{
				num13 = 5;
			}
			app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + (short)num13));
			if (app.ply_act_time_out > 40 || app.gchr_y[num] >= app.gchr_object_y[(int)app.plyIdx])
			{
				app.ply_act_time_out = 0;
				app.gchr_y[num] = (app.gchr_object_y[num] = app.gchr_object_y[(int)app.plyIdx]);
				num2 = 99;
				num14 = 9;
				if (app.gchr_char_type[num] == 0)
				{
					num2 = 0;
				}
				else if (app.gchr_char_type[num] == 1)
				{
					if (app.gchr_dmg[num] == -1)
					{
						app.gchr_dmg[num] = 0;
					}
					num2 = 0;
				}
				// Only types other than 0 and 1 still hold 99 here, so only they are saved with
				// mode 0 and then go on to the landing check.
				if (num2 != 0 && (app.scr_hensu[3700] & 8) != 0)
				{
					chr_lift_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], num, 0);
				}
				ply_act_end(app, num);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= 13)
		{
			// Modes 11-13 finish when within 16 of the target, on timeout, when a fall line is
			// active, or when the distance stops shrinking compared with the previous call's
			// inhala_dis, which is stored at the end of this branch.
			int num15 = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.ply_act_mov_pos[num4], app.ply_act_mov_pos[num4 + 1]);
			if (num < 2)
			{
				app.draw_fall_line = app.draw_fall_line_fall[num];
			}
			if (app.ply_act_time_out > 40 || num15 <= 16 || num15 >= app.inhala_dis || app.draw_fall_line != 0)
			{
				// If the finish condition holds but this test fails, the character neither moves
				// nor finishes on this call.
				if (app.ply_act_num == num || (num < 2 && (app.scr_hensu[3700] & 4096) != 0))
				{
					int num16 = -1;
					// For character 0, a companion is carried along: old_ply_act_num if set,
					// otherwise character 1. A type 1 old_ply_act_num is dropped instead, after
					// its damage reset.
					if (num == 0 && ((app.scr_hensu[3700] & 4) != 0 || ((app.scr_hensu[3700] & 8) != 0 && app.old_ply_act_num != -1)))
					{
						if (app.old_ply_act_num != -1)
						{
							num16 = (int)app.old_ply_act_num;
							if (app.gchr_char_type[num16] == 1)
							{
								if (app.gchr_dmg[num16] == -1)
								{
									app.gchr_dmg[num16] = 0;
								}
								num16 = (int)(app.old_ply_act_num = -1);
							}
						}
						else
						{
							num16 = 1;
						}
						if (num16 != -1)
						{
							int num17 = app.ply_act_mov_pos[num4];
							// The companion keeps its vertical offset to num. Example: companion y
							// 90, num y 100, target y 200 gives 190.
							int num18 = app.gchr_y[num16] - app.gchr_y[num];
							num18 += app.ply_act_mov_pos[num4 + 1];
							app.gchr_x[num16] = (app.gchr_object_x[num16] = (short)num17);
							app.gchr_y[num16] = (app.gchr_object_y[num16] = (short)num18);
						}
					}
					app.ply_act_time_out = 0;
					app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num4]);
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num4 + 1]);
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
					}
					// Modes 11 and 12 fall further each call, by the growing chr_eve_fal_siz, with
					// the companion following. Mode 13 does not fall.
					if (app.ply_act_flg != 13)
					{
						app.chr_eve_num = num;
						app.draw_fall_line = app.gchr_y[num] + app.gchr_atr_size_y[num] + 2;
						app.chr_eve_fal_siz++;
						app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + app.chr_eve_fal_siz));
						if (num16 != -1)
						{
							app.chr_eve_num_sub = num16;
							app.gchr_y[num16] = (app.gchr_object_y[num16] = (short)(app.gchr_object_y[num16] + app.chr_eve_fal_siz));
						}
						if (num < 2)
						{
							app.draw_fall_line_fall[num] = app.draw_fall_line;
						}
					}
					// Ends once no fall line is set or the fall step reaches 10.
					if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10)
					{
						ply_act_end(app, num);
						if (num == (int)app.plyIdx)
						{
							app.separate_flg = 1;
						}
						// When bits 2 and 128 are both set, both players' make positions are
						// reloaded from scr_hensu[3732+i] and [3734+i], and a map jump is queued
						// through worpMap.
						if (num < 2 && (app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
						{
							app.worpPosX = (int)app.scr_hensu[3732 + (int)app.plyIdx];
							app.worpPosY = (int)app.scr_hensu[3734 + (int)app.plyIdx];
							app.scr_hensu[3714 + (int)app.plyIdx] = (app.gchr_make_x[(int)app.plyIdx] = (short)app.worpPosX);
							app.scr_hensu[3716 + (int)app.plyIdx] = (app.gchr_make_y[(int)app.plyIdx] = (short)app.worpPosY);
							app.scr_hensu[3714 + (int)app.ply_sub_num] = (app.gchr_make_x[(int)app.ply_sub_num] = app.scr_hensu[3732 + (int)app.ply_sub_num]);
							app.scr_hensu[3716 + (int)app.ply_sub_num] = (app.gchr_make_y[(int)app.ply_sub_num] = app.scr_hensu[3734 + (int)app.ply_sub_num]);
							worp_pos_para_set(app, (int)app.plyIdx);
							app.worpPosX = (int)app.scr_hensu[3732 + (int)app.plyIdx];
							app.worpPosY = (int)app.scr_hensu[3734 + (int)app.plyIdx];
							app.worpMuki = (int)app.gchr_muki[(int)app.plyIdx];
							app.worpMap = (int)app.scr_hensu[3730 + (int)app.plyIdx];
							app.scr_hensu[6] = 6;
							app.local_map_jmp = -1;
						}
						else
						{
							if (num == (int)app.plyIdx)
							{
								app.mapEV_clr_cansel = 2;
							}
							worp_pos_para_set(app, num);
						}
					}
				}
			}
			else
			{
				app.gchr_x[num] = (app.gchr_object_x[num] = (short)(app.gchr_object_x[num] + (short)(app.gchr_spd_x[num] / 32)));
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)(app.gchr_object_y[num] + (short)(app.gchr_spd_y[num] / 32)));
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
			}
			app.inhala_dis = num15;
		}
		// When bit 4 or 8 is set, the ply_act_num character is carried on top of num: same x, with
		// y raised by num's height minus 8. Example: height 32 and y 100 give 76.
		if (num != (int)app.ply_act_num && (app.scr_hensu[3700] & 12) != 0)
		{
			app.gchr_x[(int)app.ply_act_num] = (app.gchr_object_x[(int)app.ply_act_num] = app.gchr_x[num]);
			app.gchr_y[(int)app.ply_act_num] = (app.gchr_object_y[(int)app.ply_act_num] = (short)(app.gchr_y[num] - app.gchr_atr_size_y[num] + 8));
			if (app.ply_act_num < 2)
			{
				app.ply_fmov_x[(int)app.ply_act_num] = app.gchr_x[(int)app.ply_act_num] * 65536;
				app.ply_fmov_y[(int)app.ply_act_num] = app.gchr_y[(int)app.ply_act_num] * 65536;
			}
		}
		if (num2 == 99)
		{
			num2 = 0;
			int num19 = 0;
			// The landing check ignores worp_chr_idx, indexes below 2 (which include -1 for no
			// hit) and move type 5.
			int num20 = squ_hit_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], 2);
			if (num20 == (int)app.worp_chr_idx)
			{
				num20 = -1;
			}
			if (num20 < 2 || (num20 != -1 && app.gchr_move_type[num20] == 5))
			{
				num20 = -1;
			}
			// A usable hit blocked by map_floor_chk is discarded. Otherwise scr_hensu[11] carries
			// num into Scr_event_go_chk and is reset to 0 if no event starts.
			if (num20 != -1 && (app.squ_hit_cnt > 1 || app.gchr_muki[num20] != 127 || chr_succes_chk(app, num, num20, 0) != 0))
			{
				if (map_floor_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], app.gchr_muki[num], 2) != 0)
				{
					num20 = -1;
				}
				else
				{
					if (app.gchr_char_type[num] == 1)
					{
						app.scr_hensu[13] = 4;
					}
					app.scr_hensu[11] = (short)num;
					if (Scr_event_go_chk(app, (short)num20))
					{
						num2 = 2;
					}
					else
					{
						app.scr_hensu[11] = 0;
					}
				}
			}
			else
			{
				int num21;
				// With no usable hit, talk_chk is run with the gchr_muki of plyIdx or of
				// ply_sub_num. lif_thw_flg is raised only for the duration of that call.
				if (num20 > 1)
				{
					num21 = (int)app.plyIdx;
				}
				else
				{
					num21 = (int)app.ply_sub_num;
				}
				app.gchr_move_muki[num] = app.gchr_muki[num21];
				app.lif_thw_flg = 1;
				num20 = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num21], 3);
				app.lif_thw_flg = 0;
				if (num20 >= 0 && num20 <= (int)app.atrWlk[3] && app.gchr_char_type[num] != 1)
				{
					if (num == 1)
					{
						ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					num19 = 1;
				}
			}
			// Saves the character with mode 1 unless mode 9 finished it, it is type 0, or talk_chk
			// found a match.
			if (num14 != 9 && app.gchr_char_type[num] != 0 && num19 == 0)
			{
				chr_lift_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], num, 1);
			}
		}
		return num2;
	}

	/// <summary>
	/// Resets a character after an action. For the player it clears bits 16 and 32 of
	/// scr_hensu[3700] (-49 is ~48). For others it clears bits 4, 8 and 1024 (-1037 is ~1036), plus
	/// bit 32 above index 2, and drops ply_act_num. It also clears bit 64 of gchr_flg.
	/// </summary>
	private void ply_act_end(GameLib app, int num)
	{
		shared_data.syswindow_key_on_wait += 2;
		if (num == (int)app.plyIdx)
		{
			if ((app.scr_hensu[3700] & 0x10) != 0)
			{
				app.joy_wait = 3L;
			}
			app.scr_hensu[3700] &= -49;
		}
		else
		{
			app.scr_hensu[3700] &= -1037;
			if (num > 2)
			{
				app.scr_hensu[3700] &= -33;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[num] = (app.gchr_spd_y[num] = 0);
		chr_height_set(app, num);
		app.gchr_flg[num] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = (app.worpWalk = 0);
	}

	/// <summary>
	/// Only acts when scr_hensu[305] is 0. On the first call with differing 3730/3731 entries, it
	/// sets gamPha 12 and continue_flg 2 and returns early.
	/// </summary>
	private void ply_main_chg(GameLib app)
	{
		int num = (int)app.scr_hensu[269 + (int)app.plyIdx];
		if ((int)app.scr_hensu[305] == 0)
		{
			if (app.continue_flg == 0 && (int)app.scr_hensu[3730] != (int)app.scr_hensu[3731])
			{
				app.gamPha = 12;
				app.continue_flg = 2;
				return;
			}
			// Packs two values into one map entry. Example: scr_hensu[299] 5 and [300] 3 give
			// (5<<2)|3 = 23.
			app.scr_hensu[3730 + (int)app.plyIdx] = (short)(((int)app.scr_hensu[299] & 0x3F) << 2 | (int)app.scr_hensu[300]);
			if (num >= 0 && num < 2)
			{
				app.scr_hensu[3718 + num] = app.gchr_hp[(int)app.plyIdx];
			}
			app.scr_hensu[3714 + (int)app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
			app.scr_hensu[3716 + (int)app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
			if ((int)app.scr_hensu[3730] != (int)app.scr_hensu[3731])
			{
				app.scr_hensu[6] = 6;
				app.worpMap = (int)app.scr_hensu[3730 + (int)app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// Without bit 2, characters 0 and 1 swap positions, including old positions, and the
			// two player slots swap gchr_muki.
			if ((app.scr_hensu[3700] & 2) == 0)
			{
				int num2 = (int)app.gchr_object_x[0];
				int num3 = (int)app.gchr_object_y[0];
				app.gchr_x[0] = (app.gchr_object_x[0] = (app.gchr_old_x[0] = app.gchr_object_x[1]));
				app.gchr_y[0] = (app.gchr_object_y[0] = (app.gchr_old_y[0] = app.gchr_object_y[1]));
				app.gchr_x[1] = (app.gchr_object_x[1] = (app.gchr_old_x[1] = (short)num2));
				app.gchr_y[1] = (app.gchr_object_y[1] = (app.gchr_old_y[1] = (short)num3));
				int num4 = (int)app.gchr_muki[(int)app.plyIdx];
				app.gchr_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = app.gchr_muki[(int)app.ply_sub_num]);
				app.gchr_muki[(int)app.ply_sub_num] = (app.gchr_move_muki[(int)app.ply_sub_num] = (sbyte)num4);
				chr_height_set(app, (int)app.ply_sub_num);
				app.ply_fmov_x[0] = app.gchr_x[0] * 65536;
				app.ply_fmov_y[0] = app.gchr_y[0] * 65536;
				app.ply_fmov_muki[0] = app.gchr_muki[0];
			}
			else
			{
				app.gchr_muki[(int)app.plyIdx] = 3;
			}
			// Applied to the sub before ply_sub_num changes. Example: cel_move_cnt 4 gives 15.
			app.gchr_spd[(int)app.ply_sub_num] = (short)(60 / cel_move_cnt);
			// ply_sub_num takes the old scr_hensu[3701], then that value flips as (x+1)&1, and
			// plyIdx takes the new value. Example: 0 makes the sub 0 and plyIdx 1.
			app.ply_sub_num = (sbyte)app.scr_hensu[3701];
			app.scr_hensu[3701] = (short)(app.scr_hensu[3701] + 1 & 1);
			if ((int)app.scr_hensu[290] == 0)
			{
				app.scr_hensu[291] = app.scr_hensu[3701];
			}
			else
			{
				// Unless a slot in 291-292 already holds the new player, the slot that held the
				// old sub is replaced by the new player, or slot 0 if neither matches.
				int num5 = -1;
				int i;
				for (i = 0; i < 2; i++)
				{
					if ((int)app.scr_hensu[291 + i] == (int)app.ply_sub_num)
					{
						num5 = i;
					}
					else if ((int)app.scr_hensu[291 + i] == (int)app.scr_hensu[3701])
					{
						break;
					}
				}
				if (i == 2)
				{
					if (num5 == -1)
					{
						num5 = 0;
					}
					app.scr_hensu[291 + num5] = app.scr_hensu[3701];
				}
			}
			gctrl_char_view_change(app, (int)app.scr_hensu[3701]);
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu[3701];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			// Tests the stored positions of both characters; if either lies outside the scroll
			// area, scrolling is reinitialised.
			if (scroll_area_chk(app, (int)app.scr_hensu[3714], (int)app.scr_hensu[3716]) == 0 || scroll_area_chk(app, (int)app.scr_hensu[3715], (int)app.scr_hensu[3717]) == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}

	/// <summary>
	/// Min bounds are inclusive and max bounds exclusive. Example: min 0, max 320 accepts 319 but
	/// rejects 320.
	/// </summary>
	private int scroll_area_chk(GameLib app, int x, int y)
	{
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y)
		{
			return 1;
		}
		return 0;
	}

	private void ply_npc_init(GameLib app)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}

	/// <summary>
	/// Nonzero only when scr_hensu[3705] is positive and matches ply_npc_img and ply_npc_num is
	/// positive. After ply_npc_init this is always 0.
	/// </summary>
	private int ply_npc_get(GameLib app)
	{
		int result = 0;
		if ((int)app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[3705] == app.ply_npc_img)
		{
			result = app.ply_npc_num;
		}
		return result;
	}

	private int ply_npc_chk(GameLib app)
	{
		int result = 0;
		if ((int)app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[3705] == app.ply_npc_img)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Also requires bit 2 of scr_hensu[3700] to be clear, or plyIdx to be 0.
	/// </summary>
	private int ply_npc_act_chk(GameLib app)
	{
		int result = 0;
		if (ply_npc_get(app) > 0 && ((app.scr_hensu[3700] & 2) == 0 || app.plyIdx == 0))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Measures between the box centres at gchr_object positions. mod 0 uses sub_dis_get, and any
	/// other value uses sub_dis_get_light.
	/// </summary>
	private int chr_dis_get(GameLib app, int num1, int num2, int mod)
	{
		int num3 = (int)(app.gchr_object_x[num1] + app.gchr_atr_size_x[num1] / 2);
		int num4 = (int)(app.gchr_object_y[num1] + app.gchr_atr_size_y[num1] / 2);
		if (mod == 0)
		{
			return sub_dis_get(app, num3, num4, (int)(app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2), (int)(app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2));
		}
		return sub_dis_get_light(app, num3, num4, (int)(app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2), (int)(app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2));
	}

	/// <summary>
	/// Widens num's inclusive box by siz: vec 0 extends the right edge, 1 the top, 2 the left, 3
	/// the bottom, 4-7 two edges each, and any other value all four. The overlap test with trg is
	/// strict, so boxes 0..15 and 15..30, which share one pixel column, return 0.
	/// </summary>
	private int chr_wid_range_chk(GameLib app, int num, int trg, int vec, int siz)
	{
		int num2 = app.gchr_x[num];
		int num3 = app.gchr_y[num];
		int num4 = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
		int num5 = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
		if (vec == 0)
		{
			num4 += siz;
		}
		else if (vec == 1)
		{
			num3 -= siz;
		}
		else if (vec == 2)
		{
			num2 -= siz;
		}
		else if (vec == 3)
		{
			num5 += siz;
		}
		else if (vec == 4)
		{
			num4 += siz;
			num3 -= siz;
		}
		else if (vec == 5)
		{
			num2 -= siz;
			num3 -= siz;
		}
		else if (vec == 6)
		{
			num2 -= siz;
			num5 += siz;
		}
		else if (vec == 7)
		{
			num4 += siz;
			num5 += siz;
		}
		else
		{
			num2 -= siz;
			num3 -= siz;
			num4 += siz;
			num5 += siz;
		}
		int num6 = app.gchr_x[trg];
		int num7 = app.gchr_y[trg];
		int num8 = app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1);
		int num9 = app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1);
		if (num2 < num8 && num4 > num6 && num3 < num9 && num5 > num7)
		{
			return 1;
		}
		return 0;
	}
}
