/*
 * Collision tests against 60-pixel map cells and other characters, plus the start-up of player
 * actions, all kept as a partial of gameSystem working on the GameLib instance passed in.
 * land_hit_chk checks the four corners of a character box at a new pixel position against map
 * attributes, squ_hit_chk checks the same box against other live on-screen characters, and
 * presence_chk joins both for the cell one step ahead. ply_act_chk derives an action code from the
 * flag word scr_hensu[3700] and the player's position, using codes that match cases of
 * ply_act_init. ply_act_init then writes ply_act_flg, ply_act_num, per-character target pairs and
 * speeds, the speeds through chr_spd_set.
 */
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Passed by ply_act_chk as the distance argument of chr_throw_chk.
    /// </summary>
    private sbyte[] ply_act_kyori_tbl = new sbyte[10];		// content not in the project; sized to the indexes read: index gchr_weight % 10

    /// <summary>
    /// Returns the index of a character whose box overlaps num's box placed at pixel (x, y), or -1
    /// if none. mod 0 also ignores types 2, 9, 11 and 12. mod 2 counts every overlap into
    /// squ_hit_cnt and returns the first one found; other modes stop at the first hit.
    /// </summary>
    int squ_hit_chk(GameLib app, int num, int x, int y, int mod)
    {
        int tt, ll, bb, rr;
        int ti2, li2, bi2, ri2;
        int i;
        int count = -1;

        // The box is shrunk by one pixel on each side, so touching edges do not count: a 60-wide
        // box at x=120 spans 121..178. bb and rr hold the right and bottom edges, not top and
        // left.
        bb = x + (app.gchr_atr_size_x[num] - 2);
        rr = y + (app.gchr_atr_size_y[num] - 2);
        x += 1;
        y += 1;
        app.squ_hit_cnt = 0;
        // Scanning runs from the highest index down, so the index mod 2 keeps is the highest
        // overlapping one.
        for (i = app.eveChrCnt - 1; i >= 0; --i)
        {
            // The moving character, the acting character, the sub character and type 14 never
            // block.
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14)
                continue;

            ti2 = bb;
            li2 = rr;

            // Only characters that are on screen, alive and have the KEY_DIR_18 flag bit clear are
            // tested.
            if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0)
            {
                if (mod == 0 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == 12))
                    continue;

                tt = app.gchr_x[i];
                ll = app.gchr_y[i];

                // Types 2, 9, 11 and 12 use a fixed one-cell 60x60 box instead of their attribute
                // size.
                if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12)
                {
                    bi2 = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
                    ri2 = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
                }
                else
                {
                    bi2 = app.gchr_x[i] + (60 - 1);
                    ri2 = app.gchr_y[i] + (60 - 1);
                }

                // Inclusive overlap of the two boxes on both axes.
                if (x <= bi2 && ti2 >= tt && y <= ri2 && li2 >= ll)
                {
                    if (mod == 2)
                    {
                        if (app.squ_hit_cnt == 0)
                            count = i;

                        ++app.squ_hit_cnt;
                    }
                    else
                        break;
                }
            }
        }

        // Without mod 2 and with no hit, the loop ends with i at -1, which is what is returned.
        if (mod == 2)
            i = count;

        return i;
    }

    /// <summary>
    /// x and y are cell indices here, not pixels. Returns 2 when the height nibble is 15, 1 when
    /// the mode-1 attribute is at least atrWlk[1], else 0.
    /// </summary>
    int spc_land_hit_chk(GameLib app, int num, int x, int y)
    {
        int hlp1, hlp2;

        hlp1 = app.map_dat_height[x][y] & 0x0F;
        if (hlp1 == 0x0F)
            return 2;

        hlp2 = map_hit_get(app, 0, x, y, 1);
        if (hlp2 >= app.atrWlk[1])
            return 1;

        return 0;
    }

    //指定した方向の次の座標で特定の場所かチェック
    int land_hit_chk(GameLib app, int num, int x, int y)
    {
        // Returns 1 if all four corners of num's box at pixel (x, y) are passable, 2 if they are
        // passable and one lies in a cell with height nibble 15, and 0 if any corner is blocked or
        // a slide cell was met.
        int ix, iy, cx, cy, dx, dy, muki;
        int i, j, k, l, m, n;
        int water_flg = 0, slide_flg = 0;

        l = app.gchr_atr_size_x[num] - 1;
        m = app.gchr_atr_size_y[num] - 1;
        // The low two bits of the facing pick the row of move_point_tbl2 that orders the corners.
        // Code 0 is the top-left corner, 1 adds width, 2 adds height and 3 adds both.
        muki = app.gchr_muki[num] & 0x03;

        for (i = 0; i < 4; i++)
        {
            ix = x;
            iy = y;
            dx = app.gchr_x[num];
            dy = app.gchr_y[num];

            switch (move_point_tbl2[muki][i])
            {
                case 1:
                    ix += l;
                    dx += l;
                    break;
                case 2:
                    iy += m;
                    dy += m;
                    break;
                case 3:
                    ix += l;
                    iy += m;
                    dx += l;
                    dy += m;
                    break;
            }

            //求めた座標配列番号から属性取得する
            cx = ix / 60;
            cy = iy / 60;

            // Negative pixels must be caught before the division result is trusted, since integer
            // division truncates toward zero: -30 / 60 gives cell 0. Off-map corners count as
            // blocked.
            if (ix < 0 || iy < 0 || map_over_chk(app, num, cx, cy))
            {
                k = app.atrWlk[1];
                break;
            }

            k = map_hit_get(app, num, cx, cy, 0);

            j = app.map_dat_height[cx][cy] & 0x0F;
            if (j == 0x0F)
                water_flg = 1;

            // n is the attribute under the same corner at the current position. If both cells
            // reach atrWlk[KEY_DIR_9], the move is blocked unless the new height nibble equals the
            // height stored for that corner.
            n = map_hit_get(app, num, dx / 60, dy / 60, 0);
            if (n >= app.atrWlk[KEY_DIR_9] && k >= app.atrWlk[KEY_DIR_9] && j != app.gchr_height[num][move_point_tbl2[muki][i]])
            {
                k = app.atrWlk[1];
                break;
            }

            // Attributes above atrWlk[KEY_DIR_8] on low cells get a finer test chosen by the first
            // bound k does not exceed. A negative result clears k to passable. On higher cells a
            // toti_kaidan_chk match sets the slide flag instead.
            if (k > app.atrWlk[KEY_DIR_8] && j < KEY_DIR_1)
            {
                if (k <= app.atrWlk[11])
                {
                    if (hedge_hit_chk(app, k, move_point_tbl2[muki][i], dx, dy, ix, iy, cx, cy) < 0)
                        k = 0;
                }
                else if (k <= app.atrWlk[KEY_DIR_1])
                {
                    if (L_hit_chk(app, k, move_point_tbl2[muki][i], dx, dy, ix, iy, cx, cy) < 0)
                        k = 0;
                }
                else if (k <= app.atrWlk[KEY_DIR_5])
                {
                    // Unlike the other two tests, blk_hit_chk gets the new box origin and extents
                    // rather than the corner positions.
                    if (blk_hit_chk(app, k, move_point_tbl2[muki][i], x, y, l, m, cx, cy) < 0)
                        k = 0;
                }
            }
            else if (j >= KEY_DIR_1 && toti_kaidan_chk(app, k))
                slide_flg = 1;

            // Any attribute still at or above atrWlk[1] stops the scan with i below 4.
            if (k >= app.atrWlk[1])
                break;
        }

        // i reaches 4 only when no corner broke out. The slide flag takes precedence over water.
        if (i == 4)
        {//すべてクリアだった場合
            if (slide_flg != 0)
                return (0);
            else if (water_flg != 0)
                return (2);
            else
                return (1);
        }
        else
            return (0);
    }

    /// <summary>
    /// Returns 1 only when the cell 60 pixels ahead in num's facing is land or water and
    /// squ_hit_chk in mode 0 finds no overlapping character.
    /// </summary>
    int presence_chk(GameLib app, int num)
    {
        int rx, ry;

        rx = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
        ry = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);

        //その場所に移動可能な属性があるかチェック
        if (land_hit_chk(app, num, rx, ry) != 0)
        {
            //移動することによってキャラと重ならないかチェック
            if (squ_hit_chk(app, num, rx, ry, 0) < 0)
                return (1);
        }

        return (0);
    }

    /// <summary>
    /// Clamps the magnitude of pos to spd and keeps its sign: pos -25 with spd 8 gives -8, while
    /// pos 5 gives 5.
    /// </summary>
    int ply_mov_add_get(GameLib app, int pos, int spd)
    {
        int lp, rp;

        lp = rp = pos;

        if (lp < 0)
            lp *= -1;

        if (lp > spd)
            lp = spd;

        // The sign comes from rp, which still holds the original pos.
        if (rp < 0)
            lp *= -1;

        return (lp);
    }

    /// <summary>
    /// Works only while bit 1 of the character flag is set. It saves HP into scr_hensu[3718 + slot]
    /// when the slot in scr_hensu[269 + pidx] is 0 or 1.
    /// </summary>
    void ply_status_set(GameLib app, int pidx, int mode)
    {
        int i;

        i = app.scr_hensu[269 + pidx];

        if ((app.gchr_flg[pidx] & 1) != 0)
        {
            if (i >= 0 && i < 2)
                app.scr_hensu[3718 + i] = app.gchr_hp[pidx];

            // With sub thinking on, the sub's pixel position goes to the x pair at 3714 and the y
            // pair at 3716, indexed by pidx.
            if (pidx == app.ply_sub_num && (app.scr_hensu[3700] & 2) != 0)
            {
                //サブ思考ＯＮ
                app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
                app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }
    }

    int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY)
    {
        return 1;
    }

    /// <summary>
    /// Returns -1 when nothing applies, including when the KEY_DIR_SC_UP bit is clear but
    /// ply_fal_flg is 2. Returns 2 for the sub close by, 3 for another typed character, 4 for
    /// either of those with the player facing 1, 5 for a throw accepted and 100 for a throw
    /// refused.
    /// </summary>
    int ply_act_chk(GameLib app, int num)
    {
        int muki;
        int pl_num = -1;

        if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0 && app.ply_fal_flg != 2)
        {
            if (app.plyIdx == 0)
            {
                if (num == 1)
                {
                    muki = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                    // The angle is cut into eight sectors shifted by one, masked to 0..7 and
                    // halved into the four facings 0..3.
                    muki = ((muki / KEY_DIR_31 + 1) & 7) / 2;

                    if (chr_dis_get(app, app.plyIdx, num, 1) <= 68)
                    {
                        // KEY_DIR_16 is added on both sides and cancels, so only the horizontal
                        // gap is compared with one cell.
                        var cc = app.gchr_x[app.plyIdx] + KEY_DIR_16 - (app.gchr_x[num] + KEY_DIR_16);
                        if (cc < 0)
                            cc *= -1;
                        if (cc < 60)
                        {
                            app.scr_hensu[3700] &= ~2;
                            pl_num = 2;
                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)muki;
                        }
                    }
                }
                else
                {
                    if (app.gchr_char_type[num] != 0)
                    {
                        pl_num = 3;
                    }
                }

                if (app.gchr_muki[app.plyIdx] == 1)
                {
                    if (pl_num == 2 || pl_num == 3)
                    {
                        pl_num = 4;
                    }
                }
            }
        }
        else if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
        {
            // The throw check is tried first with the weight-based distance.
            ply_status_init(app);

            pl_num = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);

            if (pl_num <= 0)
            {
                // If it fails, characters from index 2 retry with one movement step back, then the
                // sub or the bomb character retries with distance 0.
                if (app.ply_act_num >= 2)
                    pl_num = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(60 / cel_move_cnt));
                if (pl_num <= 0 && (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx)))
                    pl_num = chr_throw_chk(app, app.ply_act_num, 0, 0);
            }

            // A successful throw clears both the KEY_DIR_SC_UP and the 1024 bits, so the throw
            // branch is not taken again.
            if (pl_num > 0)
            {
                pl_num = 5;

                app.scr_hensu[3700] &= ~(KEY_DIR_SC_UP | 1024);
            }
            else
            {
                pl_num = 100;
            }
        }

        return (pl_num);
    }


    /// <summary>
    /// Sets up action act for character num. It returns early for act 11, for act 10 on the sub
    /// while bit 4 is set, and for the player at zero HP.
    /// </summary>
    void ply_act_init(GameLib app, int num, int act)
    {
        if (act == 11)
            return;

        // The wait is raised even when one of the early returns below is taken.
        shared_data.syswindow_key_on_wait += 4;

        int x, y, hlp;
        short rdeg;
        int spd, idx;

        if (num < 2)
        {
            if ((act == 10 && num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0))
                return;

            // Each character pairs x at idx with y at idx + 1: slots 0-1 for characters from 2 up,
            // 2-3 for character 0 and 4-5 for character 1.
            idx = (num + 1) * 2;

            if (num == app.plyIdx && app.gchr_hp[num] == 0)
                return;
        }
        else
            idx = 0;

        app.ply_act_time_out = 0;

        switch (act)
        {
            case 4:
                app.ply_act_flg = act;
                app.ply_act_num = num;

                app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;

                // Only the y target is written for this action.
                app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
                break;

            case 2:
            case 3:
                if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0)
                {
                    app.ply_act_flg = act;
                    app.ply_act_num = num;

                    if (act == 2)
                        app.scr_hensu[3700] |= 4;
                    else
                        app.scr_hensu[3700] |= 8;

                    // The speed runs from num's bottom-centre toward the player's horizontal
                    // centre, 8 pixels below the player's object top.
                    x = app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
                    y = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
                    app.ply_act_mov_pos[idx] = (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
                    app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
                    rdeg = sub_deg_get(app, x, y, app.ply_act_mov_pos[idx], app.ply_act_mov_pos[idx + 1]);

                    spd = 10;
                    chr_spd_set(app, num, rdeg, spd * KEY_DIR_18);

                    app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                    app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
                }
                break;
            //throw
            case 5:
            case 10:
                if (shared_data.syswindow_key_on_wait < KEY_DIR_8)
                    shared_data.syswindow_key_on_wait = KEY_DIR_8;

                snd_req_sub(app, KEY_DIR_15, 1);

                // Odd facings (1, 3) move the thrown character vertically with flag 6. Even
                // facings move it horizontally in counted steps with flag 7.
                hlp = app.gchr_muki[app.plyIdx];
                app.throw_ofs = 0;
                if ((hlp & 1) == 1)
                {
                    //投げた時の下への移動
                    app.ply_act_flg = 6;

                    if (hlp == 1)
                    {
                        if (act == 10)
                        {
                            // The multiply applies after the division: with cel_move_cnt 4, the
                            // target is the player's y minus 60 minus 30.
                            app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - 60 / cel_move_cnt * 2);
                            app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        }
                        else if (num == app.ply_sub_num)
                        {
                            short hai = 8;

                            // The sub's saved target pair is compared with the player's position.
                            // A gap over 8 pixels on either axis gives the high throw, otherwise a
                            // one-step hop at speed -5.
                            var j = (app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[app.plyIdx]);
                            var k = (app.ply_act_mov_pos[(num + 1) * 2 + 1] - app.gchr_y[app.plyIdx]);
                            if (j < 0)
                                j *= -1;
                            if (k < 0)
                                k *= -1;
                            if (j > hai || k > hai)
                            {
                                app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - 60 / cel_move_cnt);
                                app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
                                app.gchr_spd_y[num] = -10;
                            }
                            else
                            {
                                app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
                                app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - (60 / cel_move_cnt));
                                app.gchr_spd_y[num] = -5;
                            }
                        }
                        else
                        {
                            app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - 60 / cel_move_cnt);
                            app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        }
                    }
                    else if (hlp == 3)
                    {
                        app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
                        app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - (60 / cel_move_cnt));
                        app.gchr_spd_y[num] = -5;
                    }
                }
                else
                {
                    app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
                    app.ply_act_flg = 7;
                    app.ply_act_ach_cnt = 0;

                    if (num == app.plyIdx)
                        app.ply_act_ach_max = 4;
                    else
                    {
                        // Step count grows with horizontal distance in whole cells: 250 pixels is
                        // 4 cells, giving 7 steps. Under 3 cells gives 5.
                        hlp = app.gchr_x[num] - app.ply_act_mov_pos[idx];
                        if (hlp < 0)
                            hlp *= -1;
                        hlp /= 60;
                        app.ply_act_ach_max = 5;
                        if (hlp >= 4)
                            app.ply_act_ach_max = 7;
                        else if (hlp >= 3)
                            app.ply_act_ach_max = 6;
                    }
                    // Per-step x speed, truncated toward zero: a target 300 pixels right of the
                    // player's object x over 6 steps gives 50.
                    app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[idx] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
                }
                break;
            //wait
            case 9:
                app.ply_act_flg = act;
                break;
            //get
            case 8:
                var gg = app.scr_hensu[269 + app.ply_sub_num];
                app.scr_hensu[3700] |= (short)2;
                // Packs the low six bits of scr_hensu[299] above scr_hensu[300]: 5 and 1 give (5
                // << 2) | 1 = 21. The sub receives the same value.
                app.scr_hensu[3730 + app.plyIdx] = (short)(((app.scr_hensu[299] & 0x3f) << 2) | app.scr_hensu[300]);
                app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];

                if (gg >= 0 && gg < 2)
                    app.scr_hensu[3718 + gg] = app.gchr_hp[app.ply_sub_num];

                app.scr_hensu[3714 + app.ply_sub_num] = (short)app.gchr_object_x[app.ply_sub_num];
                app.scr_hensu[3716 + app.ply_sub_num] = (short)app.gchr_object_y[app.ply_sub_num];

                break;

            case 11:
            case 12:
            case KEY_DIR_SC_DN:
                // Set-up runs only when the acting character or the action changes, so repeated
                // calls keep the running motion.
                if (num != app.ply_act_num || app.ply_act_flg != act)
                {
                    shared_data.sys_key_req_wait = KEY_DIR_1;

                    if (num < 2 && app.ply_act_flg == 11)
                    {
                        if (num != app.ply_act_num)
                            app.scr_hensu[3700] |= 4096;
                    }
                    else
                        snd_req_sub(app, KEY_DIR_11, 1);

                    app.ply_act_mov_pos[idx] = app.chr_eve_pos_x;
                    app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_y;

                    // A party member joining a running action 11 heads for its own fall position,
                    // which also replaces the shared event target.
                    if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
                    {
                        app.chr_eve_pos_x = app.ply_act_mov_pos[idx] = app.chr_eve_pos_fall_x[num];
                        app.chr_eve_pos_y = app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_fall_y[num];
                    }

                    app.ply_act_flg = act;
                    rdeg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);

                    // Speed of one movement step per frame, scaled by KEY_DIR_18 for chr_spd_set.
                    spd = 60 / cel_move_cnt * KEY_DIR_18;
                    chr_spd_set(app, num, rdeg, spd);

                    app.draw_chr_zoom = 100;
                    app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
                    app.draw_fall_line = 0;
                    app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

                    app.chr_eve_fal_siz = -1;
                    app.inhala_dis = 100;

                    // Bit 4096 may come from this call or an earlier one. While it is set, the
                    // player keeps its role and only gets the KEY_DIR_18 bit.
                    if ((app.scr_hensu[3700] & 4096) == 0)
                    {
                        if ((app.scr_hensu[3700] & 8) != 0)
                            app.old_ply_act_num = app.ply_act_num;//主人公を待避
                        else
                            app.old_ply_act_num = -1;
                        app.ply_act_num = num;
                        app.scr_hensu[3700] |= KEY_DIR_18;
                    }
                    else
                    {
                        if (num != app.plyIdx)
                            app.ply_act_num = num;
                        else
                            app.scr_hensu[3700] |= KEY_DIR_18;
                    }
                }

                break;
        }
    }

    // Speed of character num along direction deg (degrees of sub_deg_get: 0 right, 90 up): spd is in
    // 1/32 units per frame, split into gchr_spd_x and gchr_spd_y (y grows downward).
    void chr_spd_set(GameLib app, int num, short deg, int spd)
    {
        // Worked number: deg 90 with spd 320 gives x round(cos·320) = 0 and y -320. Math.Round
        // rounds halves to even, and results outside the short range wrap in an unchecked context.
        double rad = deg * System.Math.PI / 180.0;

        app.gchr_spd_x[num] = (short)System.Math.Round(System.Math.Cos(rad) * spd);
        app.gchr_spd_y[num] = (short)System.Math.Round(-System.Math.Sin(rad) * spd);
    }
}
