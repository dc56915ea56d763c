/*
 * Draws the centred map-name banner, loads the monster sprite slots for a map, and keeps a list of
 * held items packed into the save-variable array. It also builds the item lists that menus show
 * for one item group and updates capped play counters, each update followed by a trophy check.
 * Nearly all state lives on `app`: `scr_hensu` holds counters, the stored item list (count at
 * 1302, up to 300 item numbers from 1303) and the party table.
 * `map_chr_img_set`/`map_chr_img_set2` fill `map_mon_use_img`, `map_mon_put_dat` and
 * `map_mon_pat_tbl` together, and `map_chr_img_free` deletes image slots including the ones those
 * loaders use. The held-item list is rebuilt by `have_item_list_init`, grown by
 * `have_item_list_add`, compacted by `have_item_list_reset` and queried by `have_item_list_chk`
 * and `have_item_list_err_chk`.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Request state for the trophy analytics helpers: `tropy_data_analytics_achivement_req` sets
    /// all three fields, and `tropy_data_analytics_achivement_init` resets the head index and the
    /// flag copy to -1 while leaving the flag index as it was.
    /// </summary>
    int trppy_data_ana_ach_fidx;
    int trppy_data_ana_ach_fmem;
    int trppy_data_ana_ach_hidx;

    /// <summary>
    /// Each map row is read in triples {image number, placement value, palette/boss value}, up to
    /// six triples, ended by the first -1 found where an image number is expected.
    /// </summary>
    private short[][] map_mon_png_tbl = System.Array.ConvertAll(new short[100][], _ => new short[] { -1 });		// content not in the project; sized to the indexes read: a -1 end marker per map, maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)




    /// <summary>
    /// Maps a display position (item number minus 100) to an item number for group 2 lists;
    /// `get_soubi_item_narabi_idx` searches it in reverse.
    /// </summary>
    private int[] soubi_item_narabi_chg_tbl = new int[400];		// content not in the project; sized to the indexes read: items 100..499 (idx - 100)

    private int[] map_item_max_tbl = new int[0];		// content not in the project; sized to the indexes read: looped by Length

    /// <summary>
    /// One-shot flag: when it is 1, the next `map_name_draw` clears it and runs a full party
    /// recovery only if that call's map index equals KEY_DIR_23; with any other index the flag is
    /// still cleared.
    /// </summary>
    private static int all_kaifuku_chk;



    private static readonly string[] quest_map_str = System.Array.ConvertAll(new string[100], _ => "");		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)); empty strings

    /// <summary>
    /// Draws the map banner for map `idx`: two horizontal double lines (white above black) of total
    /// width `x` centred on x 480 and faded by `map_name_alpha`, then, once `map_name_cnt` is at
    /// least 1, the map name with an optional floor suffix, spread out from the centre.
    /// </summary>
    private void map_name_draw(GameLib app, int idx, int x, int
     x2, int y)
    {
        int chk = 0;
        int idx2 = 0;
        int str_len = 0;
        int x_max2;
        string str2;
        string str3;
        // While either screenshot timer runs, nothing is drawn, and the one-shot heal flag is left
        // untouched.
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
        {
            return;
        }

        if (all_kaifuku_chk == 1)
        {
            all_kaifuku_chk = 0;
            if (idx == KEY_DIR_23)
            {
                all_ply_kaifuku(app);
            }
        }

        // Each line is drawn as two halves of width x>>1: one ending at 480 and one starting at
        // 480. For x 300 the bar spans 330 to 630. Alpha is 255*map_name_alpha/100 masked to 8
        // bits and shifted by KEY_DIR_10 onto the RGB value, so alpha 50 gives 127.
        __setColor(app, 16777215);
        fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 16777215 | (((255 *
         app.map_name_alpha / 100) & 255) << KEY_DIR_10), 0,
         1);
        fillRectRGB(480, y, x >> 1, 2, 16777215 | (((255 * app.map_name_alpha /
         100) & 255) << KEY_DIR_10), 0, 1);
        fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 4, x >> 1, 2, 16777215 | (((
         255 * app.map_name_alpha / 100) & 255) << KEY_DIR_10), 0,
         1);
        fillRectRGB(480, y + KEY_DIR_18 + 4, x >> 1, 2, 16777215 | (((255 * app.map_name_alpha /
         100) & 255) << KEY_DIR_10), 0, 1);
        // Black lines sit two pixels below each white line, at y+2 and y+KEY_DIR_18+6, giving each
        // edge a white-over-black stripe.
        __setColor(app, 0);
        fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0 | (((255 *
         app.map_name_alpha / 100) & 255) << KEY_DIR_10),
         0, 1);
        fillRectRGB(480, y + 2, x >> 1, 2, 0 | (((255 * app.map_name_alpha /
         100) & 255) << KEY_DIR_10), 0, 1);
        fillRectRGB(480 - (x >> 1), (y + KEY_DIR_18 + 2) + 4, x >> 1, 2, 0 |
         (((255 * app.map_name_alpha / 100) & 255) << KEY_DIR_10), 0, 1);
        fillRectRGB(480, (y + KEY_DIR_18 + 2) + 4, x >> 1, 2, 0 | (((255
         * app.map_name_alpha / 100) & 255) << KEY_DIR_10), 0, 1);
        if (app.map_name_cnt >= 1)
        {
            // A floor suffix is used only when a floor table is selected (flag not negative) and
            // the player's stop-area index falls inside that table's row.
            if (app.map_name_floor_flg >= 0 && map_floor_tbl[app.map_name_floor_flg].
             Length > map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[
             app.plyIdx], 0))
            {
                chk = 1;
            }

            str3 = quest_map_str[idx];
            if (chk != 0)
            {
                idx2 = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y
                 [app.plyIdx], 0);
                if (idx2 < map_floor_tbl[app.map_name_floor_flg].Length)
                {
                    // Floor entry coding: -99 appends text no492, any other negative is formatted
                    // with no493 and its magnitude (-3 shows 3), 99 appends no494, and any other
                    // value is formatted with no495 and the value itself.
                    if (map_floor_tbl[app.map_name_floor_flg][idx2] < 0)
                    {
                        if (map_floor_tbl[app.map_name_floor_flg][idx2] == -99)
                        {
                            str3 = quest_map_str[idx] + (string)RENTALIN.TEXT.no492;
                        }
                        else
                        {
                            str3 = string.Format((string)RENTALIN.TEXT.no493, quest_map_str[idx],
                             get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][idx2]
                             * -1, 1));
                        }
                    }
                    else if (map_floor_tbl[app.map_name_floor_flg][idx2] == 99)
                    {
                        str3 = quest_map_str[idx] + (string)RENTALIN.TEXT.no494;
                    }
                    else
                    {
                        str3 = string.Format((string)RENTALIN.TEXT.no495, quest_map_str[idx],
                         get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][idx2], 1));
                    }
                }
            }

            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0);
            x_max2 = app.map_disp_col_time;
            if (x_max2 >= 14)
            {
                x_max2 = KEY_DIR_SC_DN;
            }

            // Characters are drawn in pairs from both ends inward. Each x is 480 plus
            // (position*KEY_DIR_10 - (length-1)*KEY_DIR_SC_UP) scaled by map_disp_col_time/14, so
            // at time 0 every character stacks at 480 and at 14 the full spacing is reached. For
            // length 5 the loop draws characters 0 and 4, then 1 and 3.
            str_len = str3.Length;
            idx2 = 0;
            while (idx2 < (str_len >> 1))
            {
                str2 = str3.Substring(idx2, 1);
                drawString_sub(app, str2, 480 + (((idx2 * KEY_DIR_10) - ((str_len - 1
                 ) * KEY_DIR_SC_UP)) * app.map_disp_col_time / 14), 234, 5);
                str2 = str3.Substring(str_len - idx2 - 1, 1);
                drawString_sub(app, str2, 480 + ((((str_len - idx2 - 1) * KEY_DIR_10) -
                 ((str_len - 1) * KEY_DIR_SC_UP)) * app.map_disp_col_time / 14),
                 234, 5);
                idx2++;
            }

            // With an odd length the middle character is skipped by the pair loop (for length 5,
            // character 2) and is drawn straight at x 480.
            if ((str_len & 1) != 0)
            {
                str2 = str3.Substring(str_len >> 1, 1);
                drawString_sub(app, str2, 480, 234, 5);
            }
        }
    }

    /// <summary>
    /// Deletes the fixed image slots: 0 and KEY_DIR_SC_UP, which `map_chr_img_set` loads, slot 14
    /// (the first monster slot), and the KEY_DIR_SC_DN, KEY_DIR_1 and KEY_DIR_2 slots.
    /// </summary>
    private void map_chr_img_free(GameLib app)
    {
        image_delete(app, 0);
        image_delete(app, KEY_DIR_SC_UP);
        image_delete(app, KEY_DIR_SC_DN);
        image_delete(app, 14);
        image_delete(app, KEY_DIR_1);
        image_delete(app, KEY_DIR_2);
    }

    /// <summary>
    /// Same monster-slot loading as `map_chr_img_set`, but it skips the two fixed images and stops
    /// at once when `map_num` is past the end of `map_mon_png_tbl` instead of indexing it.
    /// </summary>
    private void map_chr_img_set2(GameLib app, int map_num)
    {
        int idx = 0;
        int idx3 = 0;
        int png2;
        int bos;
        // 9999 marks a free entry: six placement entries, one per map triple, and three image
        // slots shared among them.
        while (idx < 6)
        {
            app.map_mon_put_dat[idx][0] = 9999;
            idx++;
        }

        idx = 0;
        while (idx < 3)
        {
            app.map_mon_use_img[idx] = 9999;
            idx++;
        }

        idx3 = 0;
        // `idx3` steps by three through the map row, so `idx3/3` is the triple number, at most
        // six.
        while (idx3 / 3 < 6 && (map_num < map_mon_png_tbl.Length && map_mon_png_tbl[
         map_num][idx3] != -1))
        {
            // Holds 9999 plus the image number; subtracting 9999 again gives the image number for
            // size lookups and palette arithmetic.
            int old_bos_png = 9999 + map_mon_png_tbl[map_num][idx3];
            bos = map_mon_png_tbl[map_num][idx3 + 2];
            // The slot key packs the image number in the low byte and palette+1 above it, with 0
            // meaning no palette (KEY_ALL_WORK_IDX). Image 5 with palette 2 gives 5 | (3<<8) =
            // 773.
            if (bos == KEY_ALL_WORK_IDX)
            {
                png2 = 0;
            }
            else
            {
                png2 = bos + 1;
            }

            // Picks the first image slot that is either free or already holds the same
            // image/palette key, so equal triples share one loaded image.
            for (idx = 0; idx < 3; idx++)
            {
                if (app.map_mon_use_img[idx] == 9999 || app.map_mon_use_img[idx] ==
                 (map_mon_png_tbl[map_num][idx3] | (png2 << 8)))
                {
                    break;
                }
            }

            // If all three slots hold other keys, the loop stops and the remaining triples get no
            // placement entry; their `map_mon_put_dat` rows stay at 9999.
            if (idx < 3)
            {
                if (bos != KEY_ALL_WORK_IDX)
                {
                    // Palette index rule: images below KEY_DIR_12 use image + palette*KEY_DIR_2;
                    // images below KEY_DIR_15 ask `bos_pal_num_get` with the image offset from
                    // KEY_DIR_12, where -1 falls back to KEY_ALL_WORK_IDX; all other images load
                    // without a palette.
                    if (map_mon_png_tbl[map_num][idx3] < KEY_DIR_12)
                    {
                        bos = old_bos_png - 9999 + bos * KEY_DIR_2;
                    }
                    else if (map_mon_png_tbl[map_num][idx3] < KEY_DIR_15)
                    {
                        bos = bos_pal_num_get(app, map_mon_png_tbl[map_num][idx3] - KEY_DIR_12,
                         bos);
                        if (bos == -1)
                        {
                            bos = KEY_ALL_WORK_IDX;
                        }
                    }
                    else
                    {
                        bos = KEY_ALL_WORK_IDX;
                    }
                }

                // The image is loaded into slot 14+idx only the first time a slot is claimed; a
                // triple that matched an existing key reuses the loaded image.
                if (app.map_mon_use_img[idx] == 9999)
                {
                    image_ptn_set_name(app, (string)RENTALIN.TEXT.no496, 14 + idx,
                     null, -1, old_bos_png, bos);
                    app.map_mon_use_img[idx] = (short)(map_mon_png_tbl[map_num][idx3] | (png2
                     << 8));
                }

                // Each triple's placement entry records which image slot (14 to 16) to draw from
                // and its placement value from the table.
                app.map_mon_put_dat[idx3 / 3][0] = (short)(14 + idx);
                app.map_mon_put_dat[idx3 / 3][1] = map_mon_png_tbl[map_num][idx3 +
                 1];
                // The pattern entry of the slot is rewritten on every match, with width and height
                // taken from `get_mon_image_size` for the image number.
                app.map_mon_pat_tbl[idx][0] = 0;
                app.map_mon_pat_tbl[idx][1] = 0;
                app.map_mon_pat_tbl[idx][2] = (short)get_mon_image_size(old_bos_png -
                 9999, 0);
                app.map_mon_pat_tbl[idx][3] = (short)get_mon_image_size(old_bos_png -
                 9999, 1);
                app.map_mon_pat_tbl[idx][4] = 0;
                app.map_mon_pat_tbl[idx][5] = 0;
                idx3 += 3;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Loads the two fixed map-character images into slots 0 and KEY_DIR_SC_UP. It then assigns
    /// each monster triple of the map to one of three image slots starting at 14, using the same
    /// key matching and palette rules as `map_chr_img_set2`. `map_num` must be a valid row index
    /// here.
    /// </summary>
    private void map_chr_img_set(GameLib app, int map_num)
    {
        image_ptn_set_name_png(app, (string)RENTALIN.TEXT.no497, 0, null, -1, 2,
         KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, (string)RENTALIN.TEXT.no498, KEY_DIR_SC_UP,
         null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
        int idx = 0;
        int png2;
        int bos;
        int idx3;
        while (idx < 6)
        {
            app.map_mon_put_dat[idx][0] = 9999;
            idx++;
        }

        idx = 0;
        while (idx < 3)
        {
            app.map_mon_use_img[idx] = 9999;
            idx++;
        }

        idx3 = 0;
        // There is no row bound check here, unlike in `map_chr_img_set2`, so a `map_num` of 100 or
        // more indexes past the table.
        while (idx3 / 3 < 6 && map_mon_png_tbl[map_num][idx3] != -1)
        {
            int old_bos_png = 9999 + map_mon_png_tbl[map_num][idx3];
            bos = map_mon_png_tbl[map_num][idx3 + 2];
            if (bos == KEY_ALL_WORK_IDX)
            {
                png2 = 0;
            }
            else
            {
                png2 = bos + 1;
            }

            for (idx = 0; idx < 3; idx++)
            {
                if (app.map_mon_use_img[idx] == 9999 || app.map_mon_use_img[idx] ==
                 (map_mon_png_tbl[map_num][idx3] | (png2 << 8)))
                {
                    break;
                }
            }

            if (idx < 3)
            {
                if (bos != KEY_ALL_WORK_IDX)
                {
                    if (map_mon_png_tbl[map_num][idx3] < KEY_DIR_12)
                    {
                        bos = old_bos_png - 9999 + bos * KEY_DIR_2;
                    }
                    else if (map_mon_png_tbl[map_num][idx3] < KEY_DIR_15)
                    {
                        bos = bos_pal_num_get(app, map_mon_png_tbl[map_num][idx3] - KEY_DIR_12,
                         bos);
                        if (bos == -1)
                        {
                            bos = KEY_ALL_WORK_IDX;
                        }
                    }
                    else
                    {
                        bos = KEY_ALL_WORK_IDX;
                    }
                }

                if (app.map_mon_use_img[idx] == 9999)
                {
                    image_ptn_set_name(app, (string)RENTALIN.TEXT.no499, 14 + idx,
                     null, -1, old_bos_png, bos);
                    app.map_mon_use_img[idx] = (short)(map_mon_png_tbl[map_num][idx3] | (png2
                     << 8));
                }

                app.map_mon_put_dat[idx3 / 3][0] = (short)(14 + idx);
                app.map_mon_put_dat[idx3 / 3][1] = map_mon_png_tbl[map_num][idx3 +
                 1];
                app.map_mon_pat_tbl[idx][0] = 0;
                app.map_mon_pat_tbl[idx][1] = 0;
                app.map_mon_pat_tbl[idx][2] = (short)get_mon_image_size(old_bos_png -
                 9999, 0);
                app.map_mon_pat_tbl[idx][3] = (short)get_mon_image_size(old_bos_png -
                 9999, 1);
                app.map_mon_pat_tbl[idx][4] = 0;
                app.map_mon_pat_tbl[idx][5] = 0;
                idx3 += 3;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the stored held-item list from scratch: it zeroes the count and all 300 slots, then
    /// appends, in ascending order, held items 0 to 499 whose `item_dat_tbl` first word has any bit
    /// of mask 176 set, followed by every held item from 500 to 580.
    /// </summary>
    private void have_item_list_init(GameLib app)
    {
        app.scr_hensu[1302] = 0;
        int idx2 = 0;
        int idx3 = 1303;
        while (idx3 < 1603)
        {
            app.scr_hensu[idx3] = 0;
            idx3++;
        }

        int idx = 0;
        while (idx < 500)
        {
            if (item_get(app, idx) != 0 && ((item_dat_tbl[idx][0] & 176) != 0))
            {
                app.scr_hensu[1303 + idx2] = (short)idx;
                app.scr_hensu[1302]++;
                idx2++;
            }

            idx++;
        }

        idx = 0;
        while (idx < 81)
        {
            if (item_get(app, idx + 500) != 0)
            {
                app.scr_hensu[1303 + idx2] = (short)(idx + 500);
                app.scr_hensu[1302]++;
                idx2++;
            }

            idx++;
        }
    }

    /// <summary>
    /// Linear search over the first `count` entries; returns 1 when `item_no` is listed, otherwise
    /// 0. Entries past the count are ignored.
    /// </summary>
    private int have_item_list_chk(GameLib app, int item_no)
    {
        int idx;
        int ret = 0;
        for (idx = 0; idx < app.scr_hensu[1302]; idx++)
        {
            if (app.scr_hensu[1303 + idx] == item_no)
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Scans all 300 slots, including those past the current count, and returns 1 when any holds a
    /// value outside 0 to 580. The slots that init zeroes count as valid.
    /// </summary>
    private int have_item_list_err_chk(GameLib app)
    {
        int idx;
        int ret = 0;
        for (idx = 1303; idx < 1603; idx++)
        {
            if (app.scr_hensu[idx] < 0 || app.scr_hensu[idx] >= 581)
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Appends without checking for duplicates; the count stops growing at 300.
    /// </summary>
    private void have_item_list_add(GameLib app, int item_no)
    {
        if (app.scr_hensu[1302] < 300)
        {
            int idx = app.scr_hensu[1302];
            app.scr_hensu[1303 + idx] = (short)item_no;
            app.scr_hensu[1302]++;
        }
    }

    /// <summary>
    /// Keeps only listed items that `item_get` still reports above zero, in their original order.
    /// With list [3, 7, 9] where item 7 is no longer held, the list becomes [3, 9] with count 2.
    /// Slots past the new count keep their old values.
    /// </summary>
    private void have_item_list_reset(GameLib app)
    {
        int i;
        int idx;
        int idx3 = 0;
        int cnt = 0;
        short[] work = new short[300];
        for (idx = 0; idx < app.scr_hensu[1302]; idx++)
        {
            cnt = item_get(app, app.scr_hensu[1303 + idx]);
            if (cnt > 0)
            {
                work[idx3] = app.scr_hensu[1303 + idx];
                idx3++;
            }
        }

        for (i = 0; i < idx3; i++)
        {
            app.scr_hensu[1303 + i] = work[i];
        }

        app.scr_hensu[1302] = (short)idx3;
    }

    /// <summary>
    /// Fills `have_item_list` and `have_item_list_max` for one group. The count is reset first, so
    /// the list always starts from index 0.
    /// </summary>
    private void item_list_make(GameLib app, int item_grp)
    {
        int idx;
        int idx2;
        int idx3;
        app.have_item_list_max = 0;
        if (item_grp == 0)
        {
            // In group 0, items 93 and 94 are listed by the counters in scr_hensu[3575] and [3576]
            // rather than by `item_get`.
            for (idx = 0; idx < 100; idx++)
            {
                if ((item_get(app, idx) > 0 && idx != 93 && idx != 94) || (idx == 93 &&
                 app.scr_hensu[3575] > 0) || (idx == 94 && app.scr_hensu[3576] > 0))
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)
                     idx;
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 5)
        {
            for (idx = 0; idx < 81; idx++)
            {
                if (item_get(app, idx + 500) != 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)
                     (idx + 500);
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 4)
        {
            for (idx = 400; idx < 500; idx++)
            {
                if (item_get(app, idx) > 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)
                     idx;
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 1)
        {
            // For group 1, the indexes of non-empty slots (value not -1) are collected in
            // `shop_item_list` and sorted by `wep_sort_list`. Each slot's low byte plus 100 then
            // becomes the item number: a slot value of 0x0312 gives 0x12 + 100 = 118. Prices are
            // cleared to 0 for every entry.
            for (idx = 0; idx < get_now_wep_have_max(app); idx++)
            {
                if (app.scr_hensu[1750 + idx] != -1)
                {
                    app.shop_item_list[(int)app.have_item_list_max] = (short)
                     idx;
                    app.have_item_list_max++;
                }
            }

            wep_sort_list(app, app.shop_item_list, 0, (int)app.have_item_list_max);
            for (idx = 0; idx < app.have_item_list_max; idx++)
            {
                app.have_item_list[idx] = (short)((short)(app.scr_hensu[1750
                 + app.shop_item_list[idx]] & 255) + 100);
                app.shop_price_list[idx] = 0;
            }
        }
        else if (item_grp == 2 || item_grp == 4)
        {
            // Group 2 walks the `item_base_tbl` range as display positions and lists the item each
            // position maps to. The range must start at 100 or higher because the table is read at
            // idx-100.
            idx2 = item_base_tbl[item_grp];
            idx3 = item_base_tbl[item_grp + 1];
            for (idx = idx2; idx < idx3; idx++)
            {
                if (item_get(app, soubi_item_narabi_chg_tbl[idx - 100]) != 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)
                     soubi_item_narabi_chg_tbl[idx - 100];
                    app.have_item_list_max++;
                }
            }
        }
        else
        {
            // Any other group lists held items directly over the range from item_base_tbl[grp] up
            // to, but not including, item_base_tbl[grp+1].
            idx2 = item_base_tbl[item_grp];
            idx3 = item_base_tbl[item_grp + 1];
            for (idx = idx2; idx < idx3; idx++)
            {
                if (item_get(app, idx) != 0)
                {
                    app.have_item_list[(int)app.have_item_list_max] = (short)
                     idx;
                    app.have_item_list_max++;
                }
            }
        }
    }

    /// <summary>
    /// Reverse lookup of `soubi_item_narabi_chg_tbl`. For an item from 100 to 499 it returns the
    /// first table position holding that item, so if entry 7 holds 130, 130 returns 7. Items
    /// outside that range, or not found, are returned unchanged.
    /// </summary>
    private int get_soubi_item_narabi_idx(GameLib app, int item_no)
    {
        int idx;
        if (item_no >= 100 && item_no < 500)
        {
            int idx_max = soubi_item_narabi_chg_tbl.Length;
            for (idx = 0; idx < idx_max; idx++)
            {
                if (soubi_item_narabi_chg_tbl[idx] == item_no)
                {
                    break;
                }
            }

            if (idx < idx_max)
            {
                item_no = idx;
            }
        }

        return item_no;
    }

    /// <summary>
    /// Applies `data` to the counter at scr_hensu index `idx` with a per-counter cap, then runs the
    /// trophy check for that same index, including indexes that match no case.
    /// </summary>
    private void Update_Counter(GameLib app, int idx, int data)
    {
        int work;
        switch (idx)
        {
            // Multi-slot counters read through sint_get/sint_add are accumulated and then clamped
            // to 99999999 after the add.
            case 1097:
            {
                sint_add(app, app.scr_hensu, 1097, data);
                work = sint_get(app, app.scr_hensu, 1097);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1097, 99999999);
                }

                break;
            }
            case 1099:
            {
                sint_add(app, app.scr_hensu, 1099, data);
                work = sint_get(app, app.scr_hensu, 1099);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1099, 99999999);
                }

                break;
            }
            case 1101:
            {
                sint_add(app, app.scr_hensu, 1101, data);
                work = sint_get(app, app.scr_hensu, 1101);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1101, 99999999);
                }

                break;
            }
            // Best-record counter: `data` is first capped at 999999, then stored only if it beats
            // the current value.
            case 1103:
            {
                if (data > 999999)
                {
                    data = 999999;
                }

                work = sint_get(app, app.scr_hensu, 1103);
                if (data > work)
                {
                    sint_set(app, app.scr_hensu, 1103, data);
                }

                break;
            }
            case 1105:
            {
                // Single-slot counters are added as short and capped at 9999. The `>=` and `>`
                // tests in the cases that follow give the same end value.
                app.scr_hensu[1105] += (short)data;
                if (app.scr_hensu[1105] >= 9999)
                {
                    app.scr_hensu[1105] = 9999;
                }

                break;
            }
            case 1073:
            {
                sint_add(app, app.scr_hensu, 1073, data);
                work = sint_get(app, app.scr_hensu, 1073);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1073, 99999999);
                }

                break;
            }
            case 1075:
            {
                sint_add(app, app.scr_hensu, 1075, data);
                work = sint_get(app, app.scr_hensu, 1075);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1075, 99999999);
                }

                break;
            }
            case 1007:
            {
                sint_add(app, app.scr_hensu, 1007, data);
                work = sint_get(app, app.scr_hensu, 1007);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1007, 99999999);
                }

                break;
            }
            // Best-record counters 1012 and 1009 store `data` only when it is larger, then cap it
            // at 9999. For 1078 the cap is applied before the comparison.
            case 1012:
            {
                if (data > app.scr_hensu[1012])
                {
                    app.scr_hensu[1012] = (short)data;
                    if (app.scr_hensu[1012] >= 9999)
                    {
                        app.scr_hensu[1012] = 9999;
                    }
                }

                break;
            }
            case 1009:
            {
                if (data > app.scr_hensu[1009])
                {
                    app.scr_hensu[1009] = (short)data;
                    if (app.scr_hensu[1009] >= 9999)
                    {
                        app.scr_hensu[1009] = 9999;
                    }
                }

                break;
            }
            case 1010:
            {
                if (data > 999999)
                {
                    data = 999999;
                }

                if (data > sint_get(app, app.scr_hensu, 1010))
                {
                    sint_set(app, app.scr_hensu, 1010, data);
                }

                break;
            }
            case 1078:
            {
                if (data > 9999)
                {
                    data = 9999;
                }

                if (data > app.scr_hensu[1078])
                {
                    app.scr_hensu[1078] = (short)data;
                }

                break;
            }
            case 1077:
            {
                app.scr_hensu[1077] += (short)data;
                if (app.scr_hensu[1077] > 9999)
                {
                    app.scr_hensu[1077] = 9999;
                }

                break;
            }
            case 1049:
            {
                app.scr_hensu[1049] += (short)data;
                if (app.scr_hensu[1049] >= 9999)
                {
                    app.scr_hensu[1049] = 9999;
                }

                break;
            }
            case 3390:
            {
                app.scr_hensu[3390] += (short)data;
                if (app.scr_hensu[3390] >= 9999)
                {
                    app.scr_hensu[3390] = 9999;
                }

                break;
            }
            case 3391:
            {
                app.scr_hensu[3391] += (short)data;
                if (app.scr_hensu[3391] >= 9999)
                {
                    app.scr_hensu[3391] = 9999;
                }

                break;
            }
            case 1048:
            {
                app.scr_hensu[1048] += (short)data;
                if (app.scr_hensu[1048] > 9999)
                {
                    app.scr_hensu[1048] = 9999;
                }

                break;
            }
            // Counter 1003 is overwritten with `data`, not added to, and then capped at 99999999.
            case 1003:
            {
                sint_set(app, app.scr_hensu, 1003, data);
                work = sint_get(app, app.scr_hensu, 1003);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1003, 99999999);
                }

                break;
            }
            case 1085:
            {
                sint_add(app, app.scr_hensu, 1085, data);
                work = sint_get(app, app.scr_hensu, 1085);
                if (work >= 99999999)
                {
                    sint_set(app, app.scr_hensu, 1085, 99999999);
                }

                break;
            }
            case 1037:
            {
                app.scr_hensu[1037] += (short)data;
                if (app.scr_hensu[1037] >= 9999)
                {
                    app.scr_hensu[1037] = 9999;
                }

                break;
            }
            // This counter is capped at 999 rather than 9999.
            case 3428:
            {
                app.scr_hensu[3428] += (short)data;
                if (app.scr_hensu[3428] >= 999)
                {
                    app.scr_hensu[3428] = 999;
                }

                break;
            }
            case 1057:
            {
                app.scr_hensu[1057] += (short)data;
                if (app.scr_hensu[1057] >= 9999)
                {
                    app.scr_hensu[1057] = 9999;
                }

                break;
            }
            case 3490:
            {
                app.scr_hensu[3490] += (short)data;
                if (app.scr_hensu[3490] >= 9999)
                {
                    app.scr_hensu[3490] = 9999;
                }

                break;
            }
        }

        trophy_data_chk(app, idx);
    }

    /// <summary>
    /// Reads the trophy-tracked counter for `idx`, or for each of the 16 indexes in the table when
    /// `idx` is -1. Before each read the analytics request state is reset, and afterwards it is
    /// handed on with mode 0 for a single index or 1 for the full sweep.
    /// </summary>
    private void trophy_data_chk(GameLib app, int idx)
    {
        int i;
        int j;
        int cnt_max;
        int idx_max = 1;
        long work;
        int[] data_idx_tbl = new int[16]
        {
            1097, 1099, 1101, 1003, 1012, 1009, 1085, 1103, 1010, 1105,
            1079, 1005, 1048, 1057, 3390, 3391
        };
        if (idx == -1)
        {
            idx_max = data_idx_tbl.Length;
        }

        for (i = 0; i < idx_max; i++)
        {
            int data_idx;
            if (idx == -1)
            {
                data_idx = data_idx_tbl[i];
            }
            else
            {
                data_idx = idx;
            }

            tropy_data_analytics_achivement_init(app);
            switch (data_idx)
            {
                case 1097:
                    work = sint_get(app, app.scr_hensu, 1097);
                    break;
                case 1099:
                    work = sint_get(app, app.scr_hensu, 1099);
                    break;
                case 1101:
                    work = sint_get(app, app.scr_hensu, 1101);
                    break;
                case 1103:
                    work = sint_get(app, app.scr_hensu, 1103);
                    break;
                case 1105:
                {
                    // For this counter the total of `map_item_max_tbl` is also summed; with the
                    // table empty the total is 0.
                    work = app.scr_hensu[1105];
                    cnt_max = 0;
                    for (j = 0; j < map_item_max_tbl.Length; j++)
                    {
                        cnt_max += map_item_max_tbl[j];
                    }

                    break;
                }
                case 1012:
                    work = app.scr_hensu[1012];
                    break;
                case 1009:
                    work = app.scr_hensu[1009];
                    break;
                case 1010:
                    work = sint_get(app, app.scr_hensu, 1010);
                    break;
                case 1079:
                    // This counter spans three slots (1079, 1080 and 1081) and is read with
                    // `sint_get2`.
                    work = sint_get2(app, app.scr_hensu, 1079, 1080, 1081);
                    break;
                case 1078:
                    work = app.scr_hensu[1078];
                    break;
                case 1075:
                    work = sint_get(app, app.scr_hensu, 1075);
                    break;
                case 1003:
                    work = sint_get(app, app.scr_hensu, 1003);
                    break;
                case 1005:
                    work = sint_get(app, app.scr_hensu, 1005);
                    break;
                case 3390:
                    work = app.scr_hensu[3390];
                    break;
                case 3391:
                    work = app.scr_hensu[3391];
                    break;
                case 1085:
                    work = sint_get(app, app.scr_hensu, 1085);
                    break;
                case 1037:
                    work = app.scr_hensu[1037];
                    break;
                case 1048:
                    work = app.scr_hensu[1048];
                    break;
                case 1057:
                    work = app.scr_hensu[1057];
                    break;
            }

            tropy_data_analytics_achivement_exec(app, (idx != -1) ? 0 : 1);
        }
    }

    private void tropy_data_analytics_achivement_init(GameLib app)
    {
        trppy_data_ana_ach_hidx = -1;
        trppy_data_ana_ach_fmem = -1;
    }

    private void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx)
    {
        trppy_data_ana_ach_hidx = hidx;
        trppy_data_ana_ach_fidx = fidx;
        // Only the low 8 bits of the flag word are kept as the remembered flag value.
        trppy_data_ana_ach_fmem = app.scr_flg[fidx] & 255;
    }

    private void tropy_data_analytics_achivement_exec(GameLib app, int mode)
    {
    }

    /// <summary>
    /// Full recovery of the party (slots 0 to 5): HP to its maximum, SP to its full value, every
    /// ailment bit of scr_hensu[1040 + chr] cleared except 0x4000, and the gauge (800 + chr) to its
    /// maximum (792 + chr), as message code no717 recovers members.
    /// </summary>
    private void all_ply_kaifuku(GameLib app)
    {
        for (int n = 0; n < 6; n++)
        {
            // Party slots 269 to 274 hold character numbers, and a negative slot is treated as
            // empty and skipped.
            int chr = app.scr_hensu[269 + n];
            if (chr < 0)
                continue;
            // HP is written as a two-slot value (394+chr and 1115+chr), set from the character's
            // parameter 8.
            sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, chr_para_get(app, chr, 8, 0));
            // The full SP value is the sum of three stored parts (418, 554 and 730 plus chr) and
            // parameter 9 from `get_uno_para`.
            app.scr_hensu[410 + chr] = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr] + get_uno_para(app, chr, 9, 0));
            app.scr_hensu[1040 + chr] &= 0x4000;
            app.scr_hensu[800 + chr] = app.scr_hensu[792 + chr];
        }
    }
}
