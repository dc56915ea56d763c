/*
 * Runs drag-scrolled button lists and "dram roll" lists for up to three independent drag areas,
 * each keeping its state in the parallel per-area arrays below. dram_roll_init fills one area's
 * geometry and lists and resets its motion; dram_area_set then passes the derived layout to
 * drag_area_set_sub. Each frame, drag_button_ctrl reads drag_ctrl's result and advances the first
 * visible index, the inertia and the snap-back offset. drag_button_draw_ctrl then turns that state
 * into a drawing offset and start index. drag_button_stat_chk and drag_button_idx_chk2 report
 * whether an area is busy and move its index while it is idle.
 */
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Zero makes every method here return early with its neutral value; dram_roll_init does not
    /// set it.
    /// </summary>
    private int[] drag_set_flg = new int[3];		// one per drag area (3)
    /// <summary>
    /// While inertia or a snap runs, a start position other than -1 on either axis halts it and
    /// folds its offset into the index.
    /// </summary>
    private int[] drag_start_x = new int[3];		// one per drag area (3)
    private int[] drag_start_y = new int[3];		// one per drag area (3)
    /// <summary>
    /// Copied into drag_btn_stat when a running inertia or snap is interrupted.
    /// </summary>
    private int[] drag_mode = new int[3];		// one per drag area (3)
    /// <summary>
    /// 0 scrolls horizontally in steps of width; any other value scrolls vertically in steps of
    /// height, moving the index by retu per row.
    /// </summary>
    private int[] drag_btn_mode = new int[3];		// one per drag area (3)
    /// <summary>
    /// Stat code from the last drag_ctrl call, with KEY_DIR_5 stored as 0; 0 and KEY_DIR_4 both
    /// count as idle.
    /// </summary>
    private int[] drag_btn_stat = new int[3];		// one per drag area (3)
    private int[] drag_btn_width = new int[3];		// one per drag area (3)
    private int[] drag_btn_height = new int[3];		// one per drag area (3)
    private int[] drag_btn_list_all_num = new int[3];		// one per drag area (drag_time etc. are [3])
    private int[] drag_btn_retu = new int[3];		// one per drag area (3)
    /// <summary>
    /// Visible row count; the index is clamped to all_num - gyo horizontally, or to gyo * retu
    /// before the end vertically.
    /// </summary>
    private int[] drag_btn_gyo = new int[3];		// one per drag area (3)
    /// <summary>
    /// First visible list entry after whole items of motion have been folded in.
    /// </summary>
    private int[] drag_btn_idx = new int[3];		// one per drag area (3)
    /// <summary>
    /// Extra index shift of the current frame, added to drag_btn_idx when drawing.
    /// </summary>
    private int[] drag_btn_add_idx = new int[3];		// one per drag area (3)
    /// <summary>
    /// Inertia speed scaled by 65535; each frame adds speed / 65535 pixels to drag_btn_addx or addy
    /// and keeps 85% of the speed.
    /// </summary>
    private int[] drag_btn_spdx = new int[3];		// one per drag area (3)
    private int[] drag_btn_spdy = new int[3];		// one per drag area (3)
    private int[] drag_btn_addx = new int[3];		// one per drag area (3)
    private int[] drag_btn_addy = new int[3];		// one per drag area (3)
    /// <summary>
    /// Remaining snap offset after a scroll stops, stepped toward 0 by drag_btn_hosei_addx or addy
    /// each frame.
    /// </summary>
    private int[] drag_btn_hoseix = new int[3];		// one per drag area (3)
    private int[] drag_btn_hoseiy = new int[3];		// one per drag area (3)
    private int[] drag_btn_hosei_addx = new int[3];		// one per drag area (3)
    private int[] drag_btn_hosei_addy = new int[3];		// one per drag area (3)
    /// <summary>
    /// Pixel offset inside one item, applied by drag_button_draw_ctrl.
    /// </summary>
    private int[] drag_btn_add_posx = new int[3];		// one per drag area (3)
    private int[] drag_btn_add_posy = new int[3];		// one per drag area (3)
    private int[] drag_btn_select_idx = new int[3];		// one per drag area (3)
    private int[] drag_btn_select_roll_cnt = new int[3];		// one per drag area (3)

    private short[][] dram_roll_list = new short[3][];		// one list per drag area (3); rows set by the caller
    private string[][] dram_roll_str_list = new string[3][];		// one list per drag area (3); rows set by the caller
    private short[][] dram_roll_icon_list = new short[3][];		// one list per drag area (3); rows set by the caller
    private int[] dram_roll_width = new int[3];		// one per drag area (3)
    private int[] dram_roll_height = new int[3];		// one per drag area (3)
    /// <summary>
    /// Set to 1 by dram_roll_init only when the list held exactly one entry before duplication.
    /// </summary>
    private sbyte[] dram_roll_move_flg = new sbyte[3];		// one per drag area (3)

    /// <summary>
    /// Moves the index to list_start only when the area is idle and has no inertia or snap, so a
    /// running scroll is never jumped.
    /// </summary>
    private void drag_button_idx_chk2(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)
        {
            return;
        }

        if (drag_btn_stat[drag_id] == 0 || drag_btn_stat[drag_id] == KEY_DIR_4)
        {
            if (drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 &&
                drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0)
            {
				// A negative start wraps once from the end, e.g. -1 with 10 entries gives 9.
				if (list_start < 0)
				{
					list_start += drag_btn_list_all_num[drag_id];
				}
                if (list_start != drag_btn_idx[drag_id])
                {
                    drag_btn_idx[drag_id] = list_start;
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 while the area is busy (a stat other than 0 or KEY_DIR_4, any inertia speed, or a
    /// pending snap), otherwise 0, including for an unset area.
    /// </summary>
    private int drag_button_stat_chk(int drag_id)
    {
        int result = 0;

        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }

        if ((drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4) ||
            (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
          drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0))
        {
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Per-frame driver: advances inertia, snap or the current drag into drag_btn_idx plus a
    /// sub-item offset, writes the first index to list_start and keeps list_idx inside the visible
    /// window. It returns -1 except when stat is KEY_DIR_4 with nothing moving, when it returns
    /// drag_ctrl's addx2.
    /// </summary>
    private int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
    {
        int stat, add_idx, addx, addy, addx2;
		int ret = 0;
        int i2, i3, width, height, all_num, retu, gyo;
        int result = -1;
		int tmp = 0;
		int kind = 0;
        int flick_value = 0;

		if (drag_set_flg[drag_id] == 0)
        {
            return -1;
        }

        width = drag_btn_width[drag_id];
        height = drag_btn_height[drag_id];
        all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];

        // Cleared first so each early return below leaves the area idle for drag_button_draw_ctrl.
        drag_btn_stat[drag_id] = 0;

        stat = drag_ctrl(drag_id, out addx, out addy, out addx2, out i2, out i3, flick_on, 7, dist);
        // KEY_DIR_5 with no snap pending means nothing to do; with a snap pending it is treated as
        // 0 below so the snap keeps running.
        if (stat == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0)
        {
            return -1;
        }

        // A list that fits in gyo * retu slots does not scroll, and a KEY_DIR_4 step that would
        // pass the last entry is refused.
        if ((all_num <= gyo * retu && stat != KEY_DIR_4) ||
            (stat == KEY_DIR_4 && drag_btn_idx[drag_id] + addx2 >= all_num))
        {
            return -1;
        }

        if (stat == KEY_DIR_5)
        {
            stat = 0;
        }
        drag_btn_stat[drag_id] = stat;

        add_idx = 0;
        if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
        {
            // A touch during inertia keeps the distance already travelled in flick_value and tmp;
            // the kind block below converts it into index steps.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {
                ret = 1;
				kind = 1;
				flick_value = drag_btn_addx[drag_id];
				tmp = drag_btn_addy[drag_id];

                drag_btn_spdx[drag_id] = 0;
                drag_btn_spdy[drag_id] = 0;
                drag_btn_addx[drag_id] = 0;
                drag_btn_addy[drag_id] = 0;
            }
            else if (drag_btn_spdx[drag_id] != 0)
            {
                // Example: a speed of 20 * 65535 adds 20 pixels, then decays to 17 * 65535.
                drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
                drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
                addx = drag_btn_addx[drag_id];

                // Below 5 pixels per frame the inertia stops and the travelled distance is rounded
                // to whole items.
                if (drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5)
                {
                    drag_btn_addx[drag_id] = 0;
                    drag_btn_spdx[drag_id] = 0;

					/* anime stop */
					tmp = addx;
					addx = 0;
                    // Whole widths move the index; a remainder over half a width advances one more
                    // item. Example, width 100: -230 gives +2 and a snap from -30 upward by 10;
                    // -270 gives +3 and a snap from 30 downward by 10.
                    if (tmp < 0 && drag_btn_idx[drag_id] < all_num - gyo)
                    {
                        drag_btn_idx[drag_id] += tmp * -1 / width;
                        if (drag_btn_idx[drag_id] > all_num - gyo)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo;
                        }
                        else
                        {
                            if (tmp * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                tmp = width + tmp % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }

                            drag_btn_hoseix[drag_id] = tmp % width;
                            addx = drag_btn_hoseix[drag_id];
                            ret = 1;
                        }
                    }
                    else if (tmp > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // Steps one item too far back, then corrects by the remainder. Example,
                        // width 100: 230 gives -3 and tmp -70; since 70 > 50 the index returns to
                        // -2 with a snap from 30.
                        drag_btn_idx[drag_id] += tmp * -1 / width - 1;
                        tmp = tmp % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (tmp * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                tmp = width + tmp % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }

                            drag_btn_hoseix[drag_id] = tmp % width;
                            addx = drag_btn_hoseix[drag_id];
                            ret = 1;
                        }
                    }
                }
                else
                {
                    ret = 1;
                }
            }
            else
            {
                drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
                drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
                addy = drag_btn_addy[drag_id];

                // The snap step n2 is the remaining speed in pixels, at least 1, so the row
                // settles about as fast as it was moving.
                if (drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5)
                {
					int n2;

					n2 = drag_btn_spdy[drag_id] / 65535;
					if (n2 < 0)
					{
						n2 *= -1;
					}
					else if (n2 == 0)
					{
						n2 = 1;
					}

                    drag_btn_addy[drag_id] = 0;
                    drag_btn_spdy[drag_id] = 0;

					/* anime stop */
					tmp = addy;
					addy = 0;
                    // Vertically the overshoot is always rounded onward by a row. Example, height
                    // 50: -120 moves 3 rows and snaps from 30 downward by n2.
                    if (tmp < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu)
                    {
                        drag_btn_idx[drag_id] += tmp * -1 / height * retu;
                        if (drag_btn_idx[drag_id] > all_num - gyo * retu)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo * retu;
                        }
                        else
                        {
                            drag_btn_idx[drag_id] += retu;
                            tmp = height + tmp % height;
                            drag_btn_hosei_addy[drag_id] = -n2;
                            drag_btn_hoseiy[drag_id] = tmp % height;
                            addy = drag_btn_hoseiy[drag_id];
                        }
                        ret = 1;
                    }
                    else if (tmp > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // Same as the horizontal backward case but in rows of retu entries, with
                        // no half-height rounding.
                        drag_btn_idx[drag_id] += tmp * -1 / height * retu - retu;
                        tmp = tmp % height - height;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addy[drag_id] = n2;
                            drag_btn_hoseiy[drag_id] = tmp % height;
                            addy = drag_btn_hoseiy[drag_id];
                        }
                        ret = 1;
                    }
                }
                else
                {
                    ret = 1;
                }
			}
        }
        else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
        {
            // A touch during a snap keeps the remaining offset as kind 2, folded into the index
            // below like interrupted inertia.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {
                ret = 1;
				kind = 2;
				flick_value = drag_btn_hoseix[drag_id];
				tmp = drag_btn_hoseiy[drag_id];
                drag_btn_hoseix[drag_id] = 0;
                drag_btn_hoseiy[drag_id] = 0;
                drag_btn_hosei_addx[drag_id] = 0;
                drag_btn_hosei_addy[drag_id] = 0;
            }
            else
            {
                if (drag_btn_hoseix[drag_id] != 0)
                {
                    drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
                    tmp = drag_btn_hoseix[drag_id];
                    if (tmp < 0)
                    {
                        tmp *= -1;
                    }
                    // With a step of 10, an offset of 30 goes 20, 10, 0 and then stops; anything
                    // reaching the width also stops.
                    if (tmp < 10 || tmp >= width)
                    {
                        drag_btn_hoseix[drag_id] = 0;
                        drag_btn_hosei_addx[drag_id] = 0;
                    }
                    addx = drag_btn_hoseix[drag_id];

                    ret = 1;
                }

                if (drag_btn_hoseiy[drag_id] != 0)
                {
                    drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];

                    tmp = drag_btn_hoseiy[drag_id];
                    if (tmp < 0)
                    {
                        tmp *= -1;
                    }
                    // ret briefly holds the absolute step, so the snap ends once less than one
                    // step remains; it is set back to 1 afterwards.
                    ret = drag_btn_hosei_addy[drag_id];
                    if (ret < 0)
                    {
                        ret *= -1;
                    }
                    if (tmp < ret || tmp >= height)
                    {
                        drag_btn_hoseiy[drag_id] = 0;
                        drag_btn_hosei_addy[drag_id] = 0;
                    }
                    addy = drag_btn_hoseiy[drag_id];

                    ret = 1;
                }
			}
        }
        else if (stat == 0) /* manual touch */
        {
            // A nonzero drag offset is always rounded onward to the next item, then snapped into
            // place by 10 pixels a frame; a zero remainder gives no snap.
            if (addx != 0 || addy != 0)
            {
                tmp = addx;
                int tmp2 = addy;
                addx = 0;
                addy = 0;

                if (drag_btn_mode[drag_id] == 0)
                {
                    if (tmp < 0 && drag_btn_idx[drag_id] < all_num - gyo)
                    {
                        drag_btn_idx[drag_id] += tmp * -1 / width;
                        if (drag_btn_idx[drag_id] > all_num - gyo)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo;
                        }
                        else
                        {
                            drag_btn_idx[drag_id]++;
                            tmp = width + tmp % width;

							drag_btn_hosei_addx[drag_id] = -10;
                            drag_btn_hoseix[drag_id] = tmp % width;
                            addx = drag_btn_hoseix[drag_id];
                            ret = 1;
                        }
                    }
                    else if (tmp > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        drag_btn_idx[drag_id] += tmp * -1 / width - 1;
                        tmp = tmp % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addx[drag_id] = 10;
                            drag_btn_hoseix[drag_id] = tmp % width;
                            addx = drag_btn_hoseix[drag_id];
                            ret = 1;
                        }
                    }
                }
                else
                {
                    if (tmp2 < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu)
                    {
                        drag_btn_idx[drag_id] += tmp2 * -1 / height * retu;
                        if (drag_btn_idx[drag_id] > all_num - gyo * retu)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo * retu;
                        }
                        else
                        {
                            drag_btn_idx[drag_id] += retu;
                            tmp2 = height + tmp2 % height;
                            drag_btn_hosei_addy[drag_id] = -10;
                            drag_btn_hoseiy[drag_id] = tmp2 % height;
                            addy = drag_btn_hoseiy[drag_id];
                            ret = 1;
                        }
                    }
                    else if (tmp2 > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        drag_btn_idx[drag_id] += tmp2 * -1 / height * retu - retu;
                        tmp2 = tmp2 % height - height;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addy[drag_id] = 10;
                            drag_btn_hoseiy[drag_id] = tmp2 % height;
                            addy = drag_btn_hoseiy[drag_id];
                            ret = 1;
                        }
                    }
                }
            }
        }
		else if (stat >= 2 && stat <= KEY_DIR_3)
		{
			ret = 3;
		}
        else if (stat == 1)
        {
			ret = 2;
        }
		else if (stat == KEY_DIR_4)
		{
			// KEY_DIR_4 hands drag_ctrl's addx2 straight back to the caller.
			result = addx2;
		}

        // Whole items of the saved offset go into the index. The negated remainder goes to
        // drag_ctrl_start_pos_set, so a touch that interrupted the motion continues from the same
        // place.
        if (kind != 0)
        {
            ret = 1;

            if (drag_btn_mode[drag_id] == 0)
            {
                drag_btn_idx[drag_id] += flick_value * -1 / width;
                addx = flick_value % width;

                drag_ctrl_start_pos_set(drag_id, -addx, 0);
            }
            else
            {
                drag_btn_idx[drag_id] += tmp * -1 / height * retu;
				addy = tmp % height;

                drag_ctrl_start_pos_set(drag_id, 0, -addy);
            }

            drag_btn_stat[drag_id] = drag_mode[drag_id];
        }

		if (ret != 0)
        {
			flick_value = addx;
			tmp = addy;

			// flick_value and tmp keep the unnormalised offset, used to seed inertia and to shift
			// drag_start on a clamp.
			if (drag_btn_mode[drag_id] == 0)
            {
                if (addx < 0)
                {
                    // Splits a pixel offset into whole items and a remainder, e.g. width 100 and
                    // addx -230 give add_idx 2 and addx -30.
                    add_idx = addx * -1 / width;
                    addx = addx % width;

                    // At the last page the list pins there, inertia is dropped, and a drag (ret 2)
                    // moves its start point by the overshoot.
                    if (drag_btn_idx[drag_id] + add_idx >= all_num - gyo )
                    {
                        addx = 0;
                        drag_btn_idx[drag_id] = all_num - gyo;
                        add_idx = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (ret == 2)
                        {
                            drag_start_x[drag_id] = flick_value + drag_start_x[drag_id];
                            drag_start_y[drag_id] = tmp + drag_start_y[drag_id];
                        }
                    }
                }
                else if (addx > 0)
                {
                    // Forward offsets round down one extra item, e.g. 130 gives add_idx -2 and
                    // addx -70, the same position as +130.
                    add_idx = addx * -1 / width - 1;
                    addx = addx % width - width;

                    if (drag_btn_idx[drag_id] + add_idx < 0)
                    {
                        addx = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (ret == 2)
                        {
                            drag_start_x[drag_id] = flick_value + drag_start_x[drag_id];
                            drag_start_y[drag_id] = tmp + drag_start_y[drag_id];
                        }
                    }
                }

                // Each group of four flick codes sets a speed of KEY_DIR_6 plus 10 per code step;
                // codes 10 to 13 are negative, 2 to 5 positive.
                if (stat >= 10 && stat <= 13)
                {
                    drag_btn_spdx[drag_id] = -(KEY_DIR_6 + (stat - 10) * 10) * 65535;
                    drag_btn_addx[drag_id] = flick_value;
                }
                else if (stat >= 2 && stat <= 5)
                {
                    drag_btn_spdx[drag_id] = (KEY_DIR_6 + (stat - 2) * 10) * 65535;
                    drag_btn_addx[drag_id] = flick_value;
                }
            }
            else
            {
                if (addy < 0)
                {
                    add_idx = addy * -1 / height * retu;
                    addy = addy % height;

                    // addx2 is reused as all_num rounded up to whole rows, e.g. 10 entries with
                    // retu 3 give 12.
                    addx2 = (all_num + (retu - 1)) / retu * retu;
                    if (drag_btn_idx[drag_id] + add_idx >= addx2 - gyo * retu)
                    {
                        addy = 0;
                        drag_btn_idx[drag_id] = addx2 - gyo * retu;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (ret == 2)
                        {
                            drag_start_x[drag_id] = flick_value + drag_start_x[drag_id];
                            drag_start_y[drag_id] = tmp + drag_start_y[drag_id];
                        }
                    }
                }
                else if (addy > 0)
                {
                    add_idx = addy * -1 / height * retu - retu;
                    addy = addy % height - height;

                    if (drag_btn_idx[drag_id] + add_idx < 0)
                    {
                        addy = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (ret == 2)
                        {
                            drag_start_x[drag_id] = flick_value + drag_start_x[drag_id];
                            drag_start_y[drag_id] = tmp + drag_start_y[drag_id];
                        }
                    }
                }

                // Vertical flicks: codes 6 to 9 give negative speed, 14 to KEY_DIR_3 positive.
                if (stat >= 6 && stat <= 9)
                {
                    drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (stat - 6) * 10) * 65535;
                    drag_btn_addy[drag_id] = tmp;
                }
                else if (stat >= 14 && stat <= KEY_DIR_3)
                {
                    drag_btn_spdy[drag_id] = (KEY_DIR_6 + (stat - 14) * 10) * 65535;
                    drag_btn_addy[drag_id] = tmp;
                }
            }
        }

        list_start = drag_btn_idx[drag_id];

        if (addx == 0 && addy == 0) /* 表示数余りを折り返し */
        {
            // Below the window the selection moves to its column in the first row; past it, it is
            // pulled back by whole rows. Example, window 4 to 9 with retu 2: 11 becomes 9, 3
            // becomes 5.
            if (list_idx < list_start + add_idx)
            {
                list_idx = list_start + add_idx + list_idx % retu;
            }
            else if (list_idx >= list_start + add_idx + gyo * retu)
            {
                list_idx -= ((list_idx - (list_start + add_idx + gyo * retu)) / retu + 1) * retu;
            }
        }

        drag_btn_add_idx[drag_id] = add_idx;
        drag_btn_add_posx[drag_id] = addx;
        drag_btn_add_posy[drag_id] = addy;

        return result;
    }

    /// <summary>
    /// Returns 1 and applies the offsets only while dragging (stat 1) or while inertia or a snap
    /// runs; otherwise x, y and list_start stay untouched.
    /// </summary>
    private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
    {
        int addx, addy;
        int result = 0;

        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }

        addx = addy = 0;
        if (drag_btn_stat[drag_id] == 1 ||
            drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
            drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
        {
            if (drag_btn_mode[drag_id] == 0)
            {
                // Only the offset on the scroll axis is applied; the other coordinate stays put.
                addx = drag_btn_add_posx[drag_id];
            }
            else
            {
                addy = drag_btn_add_posy[drag_id];
            }
            result = 1;
        }

        if (result != 0 || drag_btn_stat[drag_id] == 1)
        {
            x = x + addx;
            y = y + addy;

            // Start index for drawing includes this frame's add_idx from drag_button_ctrl.
            list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];

            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Sets up a one-column roll for drag_id and resets its motion; the arrays are stored by
    /// reference. The list arrays must have room for the duplicated entries.
    /// </summary>
    private void dram_roll_init(int drag_id, int mode,
        int dram_width, int dram_height,
        short[] dram_list, string[] dram_str_list, short[] dram_icon_list,
        int width, int height, ref short list_all_num,
        int dsp_max, int idx, int select_idx)
    {
        int i;
        // Captured before duplication, so the flag below reflects the caller's original count.
        int move_flg = list_all_num;

        // Short lists are repeated until they exceed dsp_max, e.g. 3 entries with dsp_max 7 become
        // 6, then 9. A count of 0 is left as is.
        if (list_all_num <= dsp_max)
        {
            int same_cnt = list_all_num;

            while (same_cnt > 0 && list_all_num <= dsp_max)
            {
                for (i = 0; i < same_cnt; i++)
                {
                    dram_list[i + list_all_num] = dram_list[i];
                    if (dram_str_list != null)
                    {
                        dram_str_list[i + list_all_num] = dram_str_list[i];
                    }
                    if (dram_icon_list != null)
                    {
                        dram_icon_list[i + list_all_num] = dram_icon_list[i];
                    }
                }

                list_all_num += (short)same_cnt;
            }
        }

        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        // Uses the enlarged count, which is also returned to the caller through the ref parameter.
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = 1;
        drag_btn_gyo[drag_id] = dsp_max;
        // A negative idx wraps once from the end of the enlarged list.
        if (idx < 0)
        {
            idx += list_all_num;
        }
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
        drag_btn_select_idx[drag_id] = select_idx;
        drag_btn_select_roll_cnt[drag_id] = 0;

        dram_roll_list[drag_id] = dram_list;
        dram_roll_str_list[drag_id] = dram_str_list;
        dram_roll_icon_list[drag_id] = dram_icon_list;
        dram_roll_width[drag_id] = dram_width;
        dram_roll_height[drag_id] = dram_height;

        dram_roll_move_flg[drag_id] = 0;

        if (move_flg == 1)
        {
            dram_roll_move_flg[drag_id] = 1;
        }
    }

    /// <summary>
    /// Must follow dram_roll_init, since it reads the roll and button sizes set there. The y offset
    /// centres the middle row: height 300, button 50, gyo 5 gives 150 - 25 - 100 = 25.
    /// </summary>
    public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
    {
        drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id],
            x2, y2, wh2, ht2,
            (dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2,
            dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2),
            drag_btn_gyo[drag_id], 1,
            drag_btn_width[drag_id], drag_btn_height[drag_id],
            0, drag_btn_height[drag_id]
        );
    }
}
