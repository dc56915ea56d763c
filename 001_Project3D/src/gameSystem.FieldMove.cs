/*
 * Moves field characters one grid step at a time and slides blocked characters around corners.
 * gctrl_gchr_move takes a direction code and speed and works out a target position snapped to a
 * 60/cel_move_cnt grid, which is 15 units at the default count of 4. It asks mov_hit_chk and the
 * character search whether the target is free, and falls back to chr_nuru_move_chk for a sidestep
 * if it is not. On success it stores the target in gchr_object_x/y and calls gctrl_gchr_move_add,
 * which then advances gchr_x/y toward that target on each call. For the player,
 * gctrl_gchr_move_add keeps a 16.16 fixed-point copy of the position in ply_fmov_x/y, and on
 * arrival it can chain straight into the next cell while the same direction is held.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public partial class gameSystem
{
    static int cel_move_cnt = 4;	// the base steps per cell; move_spd_up_chk sets 2 with the speed item (effect 166) and 4 again without it
    /// <summary>
    /// Only copied into move_time_cnter_w at the start of gctrl_gchr_move for character 0; it is
    /// not changed in this file.
    /// </summary>
    int move_time_cnter;
    /// <summary>
    /// Snapshot of move_time_cnter taken when character 0 begins a move.
    /// </summary>
    int move_time_cnter_w;
    /// <summary>
    /// Indexed [direction][row][field], where field 0 and 1 are x and y offsets and field 2 is the
    /// direction the slide takes; a row whose x is -1 is a sentinel, and its y of -2, -1 or another
    /// value decides how chr_nuru_move_chk continues.
    /// </summary>
    short[][][] nuru_chk_tbl;		// set from nuru_chk_tbl_base
    /// <summary>
    /// Set to 1 whenever one of the first two characters (num &lt; 2) calls gctrl_gchr_move.
    /// </summary>
    int player_move_flg;
    /// <summary>
    /// Set to 2 each time gctrl_gchr_move_add runs a normal, non-event step for the player.
    /// </summary>
    int player_old_mov;


    /// <summary>
    /// Plans one move for character num: code 0-7 is a direction (4-7 diagonals), movesize and
    /// speed are in position units, flg 2, 3 and 4 relax the snapping or blocking rules, and the
    /// result is left in gchr_object_x/y and then stepped by gctrl_gchr_move_add.
    /// </summary>
    private int gctrl_gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz) {
        int NO_TALK, mapHit, hit, hitChr, k4, retCode;
        short k1, k2;
        short k1_W1 = 0, k1_W2 = 0;
        sbyte code_w = code;
        int moveConditionFlag;
        int boxMoveFlag = 0;
        int addMode = 0;
        if (num == 0) {
            move_time_cnter_w = move_time_cnter;
        }
        // Characters with either bit of 1032 set get their target snapped to the grid in the
        // direction switch below.
        moveConditionFlag = ((((app.gchr_flg[num]) & 1032) != 0)) ? 1 : 0;
        if (num < 2) {
            player_move_flg = 1;
        }
        // A wait value of -1 for the first two characters is reset to 6 before moving.
        if (((num < 2) && app.chr_ptn_lock_wait[num] == -1)) {
            app.chr_ptn_lock_wait[num] = 6;
        }
        retCode = 0;
        // A negative code repeats the last stored move; -2 also zeroes distance and speed so only
        // the facing is refreshed.
        if (code < 0) {
            if (code == -2) {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        app.gchr_spd[num] = (short)speed;
        app.gchr_move_muki[num] = (sbyte)((code & KEY_DIR_1));
        k1 = (app.gchr_x[num]);
        k2 = (app.gchr_y[num]);
        // During cell-by-cell touch movement the step becomes KEY_DIR_16 and the start point is
        // floored to a multiple of it, so every touch step starts on that grid.
        if (touch_mov_cel_chk(app, num, 0) != 0) {
            movesize = KEY_DIR_16;
            k1 = (short)((k1 / KEY_DIR_16) * KEY_DIR_16);
            k2 = (short)((k2 / KEY_DIR_16) * KEY_DIR_16);
        }
        // Map attribute under the character, read from the cell index (position + KEY_DIR_16) /
        // 60; it decides below whether a blocked character may slide.
        mapHit = map_hit_get(app, num, (short)((k1 + KEY_DIR_16) / 60), (short)((k2 + KEY_DIR_16) / 60), 0);
        app.now_worp_hit = 0;
        // now_worp_hit is raised for the player only when gctrl_ex_worp_hit_chk returns 0 at the
        // start position.
        if (((num == app.plyIdx) && gctrl_ex_worp_hit_chk(app, num, k1, k2) == 0)) {
            app.now_worp_hit = 1;
        }
        k1_W2 = ((k1_W1 = (short)0));
        app.nuru_yw = ((app.nuru_xw = (short)-1));
        NO_TALK = 0;
        // A zero speed or distance forces both to zero, so the hit and commit block further down
        // (which needs speed != 0) is skipped.
        if (((speed == 0) || movesize == 0)) {
            movesize = 0;
            speed = 0;
        } else if ((((boxMoveFlag == 0) && flg != 4) && movesize == speed)) {
            speed = movesize = (short)(((movesize + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
        }
        if (((app.move_masu_flg == 0) && flg != 4)) {
            if (touch_mov_cel_chk(app, num, 0) == 0) {
                // A speed that is not a multiple of the step is turned into a whole-step distance
                // plus an even per-frame speed: speed 10 gives movesize 15, frames (15 + 10 - 1) /
                // 10 = 2, speed 15 / 2 = 7.
                if ((speed % (60 / cel_move_cnt) != 0)) {
                    movesize = (short)(((speed + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    speed = ((movesize + speed - 1) / speed);
                    speed = (movesize / speed);
                } else {
                    movesize = (short)speed;
                }
            } else if ((movesize < speed)) {
                movesize = (short)speed;
            }
        }
        // Direction codes are applied only when the KEY_DIR_2 bit is clear; otherwise the position
        // stays unchanged.
        if (((code & KEY_DIR_2) == 0)) {
            if ((num < 2)) {
                app.ply_fmov_muki[num] = code;
                // The controlled sub character may use ply_spd_chg as both distance and speed, but
                // only while bits 2 and 128 of scr_hensu[3700] are both set.
                if (((num == app.ply_sub_num && app.ply_spd_chg[num] != 0) && (((app.scr_hensu[3700] & 2) != 0) && (app.scr_hensu[3700] & 128) != 0))) {
                    movesize = app.ply_spd_chg[num];
                    speed = app.ply_spd_chg[num];
                }
            }
            // Cases 0-3 move along one axis (0 +x, 1 -y, 2 -x, 3 +y); in each case the moving axis
            // rounds toward the direction of travel on snapping, e.g. k1 = 20 moving +x becomes
            // 30.
            switch (code) {
            case 0:
                k1 = (short)(k1 + movesize);
                k1_W2 = (short)(k1_W2 + movesize);
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)((((k1 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)(((k2 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 1:
                k2 = (short)(k2 - movesize);
                k1_W1 = (short)(k1_W1 - movesize);
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)(((k1 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)(((k2 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 2:
                k1 = (short)(k1 - movesize);
                k1_W2 = (short)(k1_W2 - movesize);
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)(((k1 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)(((k2 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 3:
                k2 = (short)(k2 + movesize);
                k1_W1 = (short)(k1_W1 + movesize);
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)(((k1 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)((((k2 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            // Diagonals change both axes, then code is rewritten to 0 or 2 so the stored move and
            // facing use the horizontal direction.
            case 4:
                k1 = (short)(k1 + movesize);
                k2 = (short)(k2 - movesize);
                k1_W2 = (short)(k1_W2 + movesize);
                k1_W1 = (short)(k1_W1 - movesize);
                code = 0;
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)((((k1 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)(((k2 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 5:
                k1 = (short)(k1 - movesize);
                k2 = (short)(k2 - movesize);
                k1_W2 = (short)(k1_W2 - movesize);
                k1_W1 = (short)(k1_W1 - movesize);
                code = 2;
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)(((k1 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)(((k2 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 6:
                k1 = (short)(k1 - movesize);
                k2 = (short)(k2 + movesize);
                k1_W2 = (short)(k1_W2 - movesize);
                k1_W1 = (short)(k1_W1 + movesize);
                code = 2;
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)(((k1 / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)((((k2 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                break;
            case 7:
                k1 = (short)(k1 + movesize);
                k2 = (short)(k2 + movesize);
                k1_W2 = (short)(k1_W2 + movesize);
                k1_W1 = (short)(k1_W1 + movesize);
                if (((moveConditionFlag != 0) || ((app.move_masu_flg == 2 && num < 2) || ((boxMoveFlag != 0) && num == app.plyIdx)))) {
                    k1 = (short)((((k1 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                    k2 = (short)((((k2 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                }
                code = 0;
                break;
            }
        }
        // A player with a speed change that is not a whole step gets a target rounded up to the
        // grid on both axes.
        if ((((num < 2) && app.ply_spd_chg[num] != 0) &&(speed % (60 / cel_move_cnt) != 0))) {
            k1 = (short)((((k1 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
            k2 = (short)((((k2 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
        }
        // Only a distance that differs from speed is truncated to whole steps, e.g. 40 becomes 30.
        if (((movesize != speed) && (movesize % (60 / cel_move_cnt) != 0))) {
            movesize = (short)(((movesize / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
        }
        // k4 stays 1 only when both target coordinates are on the grid; an off-grid target skips
        // the hit test and counts as free.
        k4 = 1;
        if (((k1 % (60 / cel_move_cnt) != 0) || (k2 % (60 / cel_move_cnt) != 0))) {
            k4 = 0;
        }
        // Facing follows the direction unless bit 128 of gchr_flg is set.
        if ((((app.gchr_flg[num]) & 128) == 0)) {
            app.gchr_muki[num] = (sbyte)((code & KEY_DIR_1));
        }
        if (((code & KEY_DIR_2) == 0 && speed != 0)) {
            int i_temp, j_temp;
            if ((k4 == 0)) {
                hit = 0;
            } else {
                hit = mov_hit_chk(app, num, k1, k2, code_w, 0);
                // Above one step per frame, on a map attribute beyond atrWlk[KEY_DIR_8], a free
                // target is checked again at the first nuru_chk_tbl point for this direction,
                // snapped to the grid; a block there is reported as 8192.
                if (((speed > 60 / cel_move_cnt) && mapHit > app.atrWlk[KEY_DIR_8] && hit < app.atrWlk[1])) {
                    i_temp = (((app.gchr_x[num] + nuru_chk_tbl[code_w][0][0])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                    j_temp = (((app.gchr_y[num] + nuru_chk_tbl[code_w][0][1])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                    hit = mov_hit_chk(app, num, (short)i_temp, (short)j_temp, code_w, 0);
                    if ((hit >= app.atrWlk[1])) {
                        hit = 8192;
                    }
                }
            }
            // A hit of atrWlk[1] or more, or the 8192 bit, means the way is shut; the player's
            // pending ply_hit_mst is cleared once instead of trying a slide.
            if (((hit >= app.atrWlk[1] || (hit & 8192) != 0))) {
                if (((num == app.plyIdx) && app.ply_hit_mst != 0)) {
                    app.ply_hit_mst = 0;
                } else if ((boxMoveFlag != 2 || num >= 2)) {
                    if ((boxMoveFlag == 0 || num != app.plyIdx)) {
                        // A slide is tried through chr_nuru_move_chk; its result 1 means the side
                        // position in nuru_xw/yw is free, and 2 means a character there was met,
                        // which still moves but is reported as 8192.
                        if ((NO_TALK = chr_nuru_move_chk(app, num, code_w, speed)) != 0) {
                            // The slide is used only when the start attribute is at or below
                            // atrWlk[3] or above atrWlk[5]; in the range between, the move just
                            // ends as blocked.
                            if ((mapHit <= app.atrWlk[3] || mapHit > app.atrWlk[5])) {
                                // With the KEY_DIR_SC_UP bit of scr_hensu[3700] set, the per-axis
                                // offsets are recomputed from the slide target by ply_mov_add_get.
                                if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
                                    k1_W2 = (short)(ply_mov_add_get(app, (app.nuru_xw - app.gchr_x[num]), speed));
                                    k1_W1 = (short)(ply_mov_add_get(app, (app.nuru_yw - app.gchr_y[num]), speed));
                                }
                                k1 = app.nuru_xw;
                                k2 = app.nuru_yw;
                                // A fast player sliding past a real wall uses add mode 2, so
                                // gctrl_gchr_move_add resyncs the fixed-point position when the
                                // slide ends.
                                if ((((speed > 60 / cel_move_cnt) && (num < 2) && hit >= app.atrWlk[1]))) {
                                    addMode = 2;
                                }
                                app.move_add_muki = (sbyte)(app.nuru_vec);
                                // Facing turns to the slide direction unless any bit of 1160 is
                                // set.
                                if ((((app.gchr_flg[num]) & 1160) == 0)) {
                                    app.gchr_muki[num] = (sbyte)((app.nuru_vec & 3));
                                }
                                hit = 3;
                                if ((NO_TALK == 2)) {
                                    hit = 8192;
                                }
                            } else {
                                hit = 8192;
                            }
                        }
                    }
                }
            }
            // Type 1 characters, except move type 14, are also blocked by a character of the
            // listed types standing on the target, or by a SYS_KEY_BUTTON_ON search result.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (hit & 8192) == 0) {
                hitChr = gctrl_chr_idx_search(app, num, k1, k2, 0);
                if ((hitChr == SYS_KEY_BUTTON_ON) || ((hitChr != -1) && (((((app.gchr_char_type[hitChr] == 2 || app.gchr_char_type[hitChr] == 9) || app.gchr_char_type[hitChr] == 5) || app.gchr_char_type[hitChr] == KEY_DIR_1) || app.gchr_char_type[hitChr] == 11) || app.gchr_char_type[hitChr] == KEY_DIR_SC_UP))) {
                    hit = app.atrWlk[1];
                }
            }
            // Flag 8192 stops the move unless flg is 2 or the mover is one of the listed character
            // types.
            if (((hit & 8192) == 0 || (flg == 2 || app.gchr_char_type[num] == 2 || (((app.gchr_char_type[num] == 5 || app.gchr_char_type[num] == KEY_DIR_1 || app.gchr_char_type[num] == 9) || app.gchr_char_type[num] == 11) || app.gchr_char_type[num] == KEY_DIR_SC_UP))))            {
                // The move is committed when the target is free, when gchr_flg bit 262144 is set,
                // or when flg is 3.
                if (((hit < app.atrWlk[1] || (((app.gchr_flg[num]) & 262144) != 0)) || flg == 3)) {
                    // For the player with move type 0, the old and new positions are recorded
                    // before the target is stored.
                    if ((app.gchr_move_type[num] == 0 && app.plyIdx == num)) {
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = k1;
                        app.ply_now_y = k2;
                    }
                    if ((app.gchr_move_type[num] == 5)) {
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }
                    // Committing stores the move code and target, updates the height, and takes
                    // the first step at once through gctrl_gchr_move_add.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = k1;
                    app.gchr_object_y[num] = k2;
                    chr_height_set(app, num);
                    gctrl_gchr_move_add(app, num, addMode, -1);
                    if ((app.gchr_move_type[num] == 5)) {
                        mov_flor_think(app, num, k1, k2);
                    }
                } else if ((app.gchr_move_type[num] == 10)) {
                    sbyte muki;
                    short i_W1, j_W1;
                    muki = (sbyte)((app.gchr_move_muki[num] + 2 & 3));
                    i_W1 = app.gchr_object_x[num];
                    j_W1 = app.gchr_object_y[num];
                    while (true)                        {
                        if (((hit_chk(app, i_W1, j_W1, muki, 60) >= app.atrWlk[2]))) {
                            break;
                        }
                        i_W1 = app.hitX;
                        j_W1 = app.hitY;
                    }
                    app.gchr_x[num] = ((app.gchr_object_x[num] = i_W1));
                    app.gchr_y[num] = ((app.gchr_object_y[num] = j_W1));
                    app.genCnt = gctrl_chr_idx_search(app, num, i_W1, j_W1, 1);
                } else if ((app.gchr_move_type[num] == 11)) {
                    app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2 & 3));
                } else if ((app.gchr_move_type[num] == KEY_DIR_SC_UP)) {
                    app.gchr_flg[num] = (int)(app.gchr_flg[num] | KEY_DIR_2);
                    app.map_rewrite_flg = 1;
                } else if ((app.gchr_move_type[num] == KEY_DIR_SC_DN)) {
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] = (int)(app.gchr_flg[num] & -33554561);
                } else {
                    // gchr_stp_cnt counts blocked attempts and stops at 80.
                    if ((app.gchr_stp_cnt[num] < 80)) {
                        app.gchr_stp_cnt[num] = (short)(app.gchr_stp_cnt[num] + 1);
                    }
                    if ((num == app.plyIdx)) {
                        app.movKey = 0;
                        // A player walking out through a warp marks the walk as finished and sets
                        // worpWalk and worpWalkOld to 1.
                        if ((app.worpWalk != 0)) {
                            app.worpWalk = ((app.worpWalkOld = (sbyte)1));
                            app.player_walk_end_flg = (int)(app.player_walk_end_flg | 4);
                        } else if (((app.scr_hensu[3700] & KEY_DIR_2) == 0)) {
                            // Blocked calls are counted in ply_jmp_cnt; the counter goes 0 to 1 to
                            // 2, and the third blocked call tries ply_jump_chk and resets it, so a
                            // jump needs the player to keep pushing.
                            if ((app.ply_jmp_cnt > 1)) {
                                int muki = (app.gchr_muki[num] & 3);
                                app.ply_jmp_cnt = 0;
                                if ((ply_jump_chk(app, k1, k2, (sbyte)muki) > 0)) {
                                    app.gchr_muki[num] = (sbyte)muki;
                                    app.scr_hensu[3700] |= KEY_DIR_2;
                                    app.gchr_flg[num] = (int)(app.gchr_flg[num] | USER_KEY_BUTTON_MAX);
                                    if ((app.scr_hensu[3700] & 4) != 0) {
                                        app.gchr_muki[app.ply_act_num] = ((app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num]));
                                    }
                                    app.ply_sub_jmp_vec = app.gchr_muki[num];
                                    ply_status_init(app);
                                    ply_act_init(app, app.plyIdx, 10);
                                }
                            } else {
                                app.ply_jmp_cnt = (short)(app.ply_jmp_cnt + 1);
                            }
                        }
                    } else if ((((app.gchr_flg[num]) & 16777216) != 0)) {
                        if ((app.gchr_move_type[num] != 9 && ((app.gchr_flg[num]) & 67108864) == 0)) {
                            app.gchr_out_cnt[num] = KEY_DIR_2;
                        }
                        app.gchr_flg[num] = (int)(app.gchr_flg[num] & -84410433);
                        app.gchr_dam_acm[num] = 0;
                        app.mst_mov_typ[num] = 0;
                    }
                }
            } else 
                if (app.gchr_hp[num] > 0) {
                if ((app.gchr_stp_cnt[num] < 80)) {
                    app.gchr_stp_cnt[num] = (short)(app.gchr_stp_cnt[num] + 1);
                }
                if ((num == app.plyIdx)) {
                    app.movKey = 0;
                    // A forced stop ends a warp walk in progress.
                    if ((hit & 8192) != 0) {
                        if (app.worpWalk > 0) {
                            app.worpWalk = ((app.worpWalkOld = (sbyte)0));
                        }
                    }
                    // hit now carries a direction for talk_chk: the slide direction when
                    // chr_nuru_move_chk returned 2, otherwise the move direction.
                    hit = ((NO_TALK != 2)) ? app.gchr_move_muki[num] : app.nuru_vec;
                    hitChr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)hit, 1);
                    // Character 0 bumping a living type 1 character, while the player has neither
                    // bit of 192 set, either passes the char_atr_chk test (unless the
                    // KEY_DIR_SC_UP bit is set), or makes a walking NPC turn one step left or
                    // right of the player's facing at random and stop.
                    if (((((hitChr != -1) && ((app.gchr_flg[app.plyIdx]) & 192) == 0) && app.gchr_char_type[hitChr] == 1) && app.gchr_hp[hitChr] > 0) && num == 0) {
                        if (((((app.scr_hensu[3700]) & KEY_DIR_SC_UP) == 0) && char_atr_chk(app, num, hit, hitChr))) {
                        } else if ((app.gchr_stp_cnt[hitChr] != 0 && app.gchr_out_cnt[hitChr] == 0 && app.gchr_move_type[hitChr] != 9)) {
                            app.gchr_muki[hitChr] = (sbyte)(((app.gchr_muki[app.plyIdx] + ((srnd(app) & 1) == 0 ? (-1) : 1)) & 3));
                            app.gchr_flg[hitChr] = (int)(app.gchr_flg[hitChr] | SYS_KEY_BUTTON_MOVE_END);
                            app.gchr_stp_cnt[hitChr] = 0;
                        }
                    }
                } else if ((((app.gchr_flg[num]) & 16777216) != 0)) {
                    if ((app.gchr_move_type[num] != 9 && ((app.gchr_flg[num]) & 67108864) == 0)) {
                        app.gchr_out_cnt[num] = KEY_DIR_2;
                    }
                    app.gchr_flg[num] = (int)(app.gchr_flg[num] & -84410433);
                    app.mst_mov_typ[num] = 0;
                } else if ((app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN)) {
                    app.worp_on_flg = 1;
                    app.genCnt = gctrl_chr_idx_search(app, num, k1, k2, 1);
                    if ((app.genCnt != -1 && ((app.gchr_hp[app.genCnt] > 0)))) {
                        app.scr_hensu[11] = (short)app.genCnt;
                        Scr_event_go_chk(app, (short)num);
                    }
                    // A KEY_DIR_SC_DN mover is spent after its event, the same way as in the
                    // committed branch above.
                    if ((app.gchr_move_type[num] == KEY_DIR_SC_DN)) {
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] = (int)(app.gchr_flg[num] & -33554561);
                    }
                }
            }
        }
        return retCode;
    }

    /// <summary>
    /// Advances gchr_x/y one frame toward gchr_object_x/y and returns 255 while still moving, 2 on
    /// arrival, or 0 when chaining on was stopped by an event, a fall or the talk_chk mode 99
    /// check; eve -1 marks a normal move, and any other value skips the player-only handling.
    /// </summary>
    private int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve)
    {
        short tmpX, tmpY;
        short chX, chY;
        int spd, speed;
        int hit;
        int retCode = 0;
        int x_w = 0, y_w = 0;
        int plyX = 0, plyY = 0;
        int i = 0, k = 0;
        if (((eve == -1) && num == app.plyIdx))
        {
            player_old_mov = 2;
        }
        spd = app.gchr_spd[num];
        if ((eve == -1))
        {
            if ((app.plyIdx == num))
            {
                app.old_speed = spd;
            }

            // The controlled sub character reuses the player's last speed when no script lock, no
            // character movement and neither of bits 3 of scr_hensu[3700] is active; with
            // old_speed at -1 it falls back to 60 / 4 / 2 = 7.
            if ((((app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0) && (app.scr_hensu[3700] & 3) == 0))) {
                if (((app.old_speed) != -1))
                {
                    spd = app.old_speed;
                }
                else
                {
                    spd = 60 / cel_move_cnt/2;
                }
            }

            if ((((num < 2) && app.ply_spd_chg[num] != 0)))
            {
                spd = app.ply_spd_chg[num];
            }
        }
        retCode = 2;

        // While the pushed character still has think counts, it spends one and reports still
        // moving without stepping.
        if ((app.pshChr == num && app.gchr_think_cnt[num] != 0))
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        tmpX = chX = (short)((app.gchr_object_x[num] - app.gchr_x[num]));
        tmpY = chY = (short)((app.gchr_object_y[num] - app.gchr_y[num]));
        if (( tmpX < 0))
        {
            tmpX = (short)(tmpX * -1);
        }
        if ((tmpY < 0))
        {
            tmpY = (short)(tmpY * -1);
        }
        // The player steps in 16.16 fixed point: ply_fmov_x/y hold position * 65536, and speed per
        // frame is ply_fmov_spd or spd * 65536.
        if ((((num == app.plyIdx) && eve == -1)))
        {
            int ps_x, ps_y;
            ps_x = app.gchr_object_x[num] * 65536;
            ps_y = app.gchr_object_y[num] * 65536;
            x_w = app.ply_fmov_x[num];
            y_w = app.ply_fmov_y[num];
            int diff_x = plyX = ps_x - app.ply_fmov_x[num];
            int diff_y = plyY = ps_y - app.ply_fmov_y[num];
            if (app.ply_fmov_spd[num] != 0)
            {
                speed = app.ply_fmov_spd[num];
            }
            else
            {
                speed = (int)(spd * 65536);
            }
            // Unless chg_key_flg is set or effect 3-5 is running, a diagonal step scales speed by
            // 49152 / 65536 with 49152 as the floor, e.g. spd 5 gives 327680 * 0.75 = 245760,
            // about 3.75 units.
            if ((app.chg_key_flg == 0L && !(((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))))
            {
                if (((plyX != 0 && plyY != 0)))
                {
                    {
                        // --- buffered math: (speed * 49152) / 65536
                        long _tmpv = speed;
                        _tmpv *= (49152);
                        _tmpv /= _KEY_DIR_2;
                        speed = ((int)(_tmpv));
                    }
                    if (((speed) < 49152))
                    {
                        speed = 49152;
                    }
                    app.ply_buf_chk = 0;
                }
            }
            // Each axis moves by the full speed toward the target; the visible position below is
            // clamped so it never passes the target.
            if ((plyX > 0))
            {
                i = (int)(speed);
            }
            else if ((plyX < 0))
            {
                i = (int)((speed * -1));
            }
            if ((plyY > 0))
            {
                k = (int)(speed);
            }
            else if ((plyY < 0))
            {
                k = (int)((speed * -1));
            }
            app.ply_fmov_x[num] += (int)(i);
            app.ply_fmov_y[num] += (int)(k);
            if ((diff_x < 0))
            {
                diff_x = (int)((diff_x * -1));
            }
            if ((diff_y < 0))
            {
                diff_y = (int)((diff_y * -1));
            }
            if ((diff_x > speed))
            {
                diff_x = (int)(speed);
            }
            if ((diff_y > speed))
            {
                diff_y = (int)(speed);
            }
            if ((plyX < 0))
            {
                diff_x = (int)((diff_x * -1));
            }
            if ((plyY < 0))
            {
                diff_y = (int)((diff_y * -1));
            }
            // Example: fmov 15 * 65536 toward target 30 at spd 5 adds 327680, giving x_w 1310720,
            // so gchr_x becomes 20 and the move goes on.
            x_w += diff_x;
            y_w += diff_y;
            app.gchr_x[num] = (short)((x_w / 65536));
            app.gchr_y[num] = (short)((y_w / 65536));
            // While not yet at the target, the window flag gets KEY_DIR_2 and a talk_chk result
            // between atrWlk[3] (exclusive) and atrWlk[5] sets the slip key unless spike_chk
            // holds.
            if ((x_w != ps_x || y_w != ps_y))
            {
                shared_data.sys_window_flg = (int)(shared_data.sys_window_flg | KEY_DIR_2);
                retCode = 255;
                if (app.atrWlk[5] > 0)
                {
                    hit = (int)(talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], (sbyte)app.ply_fmov_muki[num], 3));
                    if ((hit > (app.atrWlk[3]) && hit <= app.atrWlk[5] && !spike_chk(app)))
                    {
                        srip_spc_key_set(app);
                    }
                }
            }
            else
            {
                // On arrival, mode 2 (a fast slide) drops the fixed-point remainder by resetting
                // it from the integer position.
                if ((mode == 2))
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                if ((app.chg_key_flg != 0L))
                {
                    app.chg_key_flgw = -1;
                }
            }
        }
        else
        {
	    // Other movers step at most spd per axis, e.g. 12 units at spd 5 take steps of 5, 5 and 2.
	    if ((((tmpX) > (spd))))
	    {
		tmpX = (short)(spd);
	    }
            if ((((tmpY) > (spd))))
            {
                tmpY = (short)(spd);
            }
            if ((((chX) < 0)))
            {
                tmpX = (short)((tmpX * -1));
            }
            if ((((chY) < 0)))
            {
		tmpY = (short)(tmpY * -1);
            }
            app.gchr_x[num] += (short)(tmpX);
            app.gchr_y[num] += (short)(tmpY);
            if ((app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]))
            {
                // The sub character clears old_speed once its step goes on, so the next idle start
                // uses the default speed again.
                if ((((num == app.ply_sub_num) && eve == -1)))
                {
                    app.old_speed = -1;
                }
                retCode = 255;
            }
            // The first two characters keep their fixed-point copy equal to the integer position.
            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }

        if ((eve != -1))
        {
            return retCode;
        }

        // When the player arrives, the walk-end bit 4 is set and, with no script, lock or message
        // wait, the damage floor check is allowed.
        if ((retCode == 2 && num == app.plyIdx))
        {
            app.player_walk_end_flg = (int)(app.player_walk_end_flg | 4);
            if ((app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0))
            {
                app.dmg_yuka_chk = 1;
            }
            // x_w and y_w still hold the previous fixed position, so this is true only if the
            // fixed position moved this frame.
            if (((x_w != app.ply_fmov_x[num]) || ((y_w != app.ply_fmov_y[num]))))
            {
                int keyCode = -1;
                // The next direction comes from the pad when control type sys_save[KEY_DIR_14] is
                // above 1 or a direction is held (which also drops any touch target), and from the
                // touch target otherwise; gchr_flg bit SYS_KEY_BUTTON_MOVE_END suppresses it.
                if ((((app.gchr_flg[num]) & SYS_KEY_BUTTON_MOVE_END) == 0)) {
                    if (((app.sys_save[KEY_DIR_14] > 1) || ((app.joy & DEF_KEY_MOVE) != 0))) {
                        keyCode = key_vect_get(app.joy);
                        if (((app.ply_next_pos_x != -1) || ((app.ply_next_pos_y != -1)))) {
                            ply_next_pos_init(app);
                        }
                    } else {
                        keyCode = key_vect_get(ply_next_pos_key_get(app));
                    }
                }
            	// Chaining into the next cell needs the same direction as the finished move.
            	if ((keyCode == app.ply_fmov_muki[num])) {
                    int hitx, hity;
                    bool moveOk = false;
		    int tempX = app.ply_fmov_x[num], tempY = app.ply_fmov_y[num];
                    int nextX = tempX, nextY = tempY;
                    // hitx/hity probe one more frame's step ahead, and nextX/nextY become the next
                    // target, both snapped to the grid on the side of travel.
                    if ((i != 0)) {
                        tempX += i;
                        hitx = tempX / 65536;
                    } else {
                        hitx = tempX / 65536;
                    }
		    nextX /= 65536;
                    if ((((plyX) > 0))) {
                        hitx = ((hitx + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        nextX = ((nextX + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                    } else if (((plyX) < 0)) {
                        hitx = ((hitx / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                        nextX = ((nextX / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    }
                    if ((k != 0)) {
                        tempY += k;
                        hity = tempY / 65536;
                    } else {
                        hity = tempY / 65536;
                    }
		    nextY /= 65536;
                    if ((((plyY) > 0))) {
                        hity = ((hity + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        nextY = ((nextY + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                    } else if (((plyY) < 0)) {
                        hity = ((hity / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                        nextY = ((nextY / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    }
            		moveOk = false;
                    // Here moveOk true means the chain ends: a character of move type KEY_DIR_2,
                    // or one whose event check passes, stands in the way.
                    hit = (int)(talk_chk(app, num, (short)hitx, (short)hity, (sbyte)keyCode, 0));
                    if ((hit != -1)) {
                        if ((app.gchr_move_type[hit] == KEY_DIR_2)) {
                            moveOk = true;
                        } else {
                            moveOk = Scr_event_go_chk_sub(app, (short)hit, 1, 0);
                        }
                    } else {
                        app.bk_talk_id = hit;
                        app.makParCnt = 0;
                    }
                    // A fall, or a talk_chk mode 99 result from 0 to atrWlk[3] (when that is
                    // positive), also ends the chain.
                    if ((!moveOk)) {
                        if ((map_fal_chk(app, num) != 0)) {
                            moveOk = true;
                        } else {
                            hit = (int)(talk_chk(app, num, (short)hitx, (short)hity, (sbyte)keyCode, 99));
                            if ((hit >= 0 && app.atrWlk[3] > 0 && hit <= (app.atrWlk[3]))) {
                                moveOk = true;
                            }
                        }
                    }
                    if ((!moveOk)) {
                        hit = (int)(mov_hit_chk(app, num, (short)hitx, (short)hity, (sbyte)app.ply_fmov_muki[num], 0));
                        // A diagonal probe (bit 4 of the direction) that looks free is checked
                        // again at the first nuru_chk_tbl point, as in gctrl_gchr_move.
                        if (((app.ply_fmov_muki[num] & 4) != 0 && hit < app.atrWlk[1] && ((hit & 8192) == 0))) {
                            int hitx_w, hity_w;
                            sbyte tempKey = (sbyte)(app.ply_fmov_muki[num]);
                            hitx_w = (((app.gchr_x[num] + nuru_chk_tbl[tempKey][0][0])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            hity_w = (((app.gchr_y[num] + nuru_chk_tbl[tempKey][0][1])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            hit = (int)(mov_hit_chk(app, num, (short)hitx_w, (short)hity_w, (sbyte)tempKey, 0));
                            if ((hit >= app.atrWlk[1])) {
                                hit = 8192;
                            }
                        }
                        // A free probe continues the walk: a new target is set, walk-end bit 4 is
                        // cleared again (mask -5), and the slip and boots checks run.
                        if ((hit < app.atrWlk[1] && (hit & 8192) == 0))
                        {
                            app.gchr_x[num] = (short)((app.ply_fmov_x[num] / 65536));
                            app.gchr_y[num] = (short)((app.ply_fmov_y[num] / 65536));
                            app.gchr_object_x[num] = (short)nextX;
                            app.gchr_object_y[num] = (short)nextY;
                            app.player_walk_end_flg = (int)(app.player_walk_end_flg & -5);
                            shared_data.sys_window_flg = (int)(shared_data.sys_window_flg | KEY_DIR_2);
                            retCode = 255;
                            if (app.atrWlk[5] > 0)
                            {
                                hit = (int)(talk_chk(app, num, (short)hitx, (short)hity, (sbyte)app.ply_fmov_muki[num], 3));
                                if ((hit > app.atrWlk[3] && hit <= (app.atrWlk[5]) && !spike_chk(app)))
                                {
                                    srip_spc_key_set(app);
                                }
                            }
                            boots_ctrl(app);
                        }
                    } else {
                        retCode = 0;
                    }
                }
            }
            // Once movement stops, the fixed-point copy is resynced; mode 1 also runs the slip and
            // boots checks at the final position.
            if ((retCode != 255))
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                if ((mode == 1))
                {
                    if (app.atrWlk[5] > 0)
                    {
                        hit = (int)(talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], (sbyte)app.ply_fmov_muki[num], 3));
                        if ((hit > app.atrWlk[3] && hit <= (app.atrWlk[5]) && !spike_chk(app)))
                        {
                            srip_spc_key_set(app);
                        }
                    }
                    boots_ctrl(app);
                }
            }
        }
        // With both bits of 130 set in scr_hensu[3700], the moving player's speed and direction
        // are copied to chr_ind_spd and chr_ind_muki.
        if ((retCode == 255 && num == app.plyIdx && (((app.scr_hensu[3700]) & 130) == 130)))
        {
            app.chr_ind_spd = (int)spd;
            app.chr_ind_muki = (sbyte)app.ply_fmov_muki[num];
        }
        if ((app.gchr_move_type[num] == 0 && num == app.plyIdx))
        {
            app.ply_buf_chk = 0;
        }
        return retCode;
    }

    /// <summary>
    /// Looks for a sidestep for a blocked player moving in direction vec, and leaves the chosen
    /// grid point in nuru_xw/yw and its direction in nuru_vec; it returns 1 when the point is free,
    /// 2 when a type 1 character passing char_atr_chk stands past it, and 0 otherwise.
    /// </summary>
    private int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed)
    {
        // Only type 0 characters are handled, and not during a touch target with control type 0, a
        // forced stop flag, or a warp walk.
        if ((app.sys_save[KEY_DIR_14] == 0 && app.ply_next_pos_x != -1 ||(app.gchr_char_type[num] != 0 || ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0))))
        {
            return 0;
        }

        if ((app.gchr_char_type[num] == 0))
        {
            if ((app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 128) != 0))
            {
                return 0;
            }
        }

        if ((((app.gchr_flg[num]) & 262144) != 0))
        {
            return 0;
        }

        int ret = 0;
        app.nuru_vec = 0;
        int msk, i_W3,j_W3;
        int tmpCnt;

        // Above one step per frame the scan starts at row 0 of the table for this direction,
        // otherwise at row 2.
        if ((speed > 60 / cel_move_cnt))
        {
            msk = 0;
        }
        else
        {
            msk = 2;
        }
        tmpCnt = 0;
        while(true)        {
            // When tmpCnt is 0, the row at msk becomes the candidate, snapped down to the grid, so
            // data rows in a run overwrite each other until a sentinel row is reached.
            if ((tmpCnt == 0))
            {
                i_W3 = ((app.nuru_xw = (short)(((((app.gchr_x[num] + nuru_chk_tbl[vec][msk][0])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)))));
                j_W3 = ((app.nuru_yw = (short)(((((app.gchr_y[num] + nuru_chk_tbl[vec][msk][1])) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)))));
                app.nuru_vec = nuru_chk_tbl[vec][msk][2];
                // From row 1 on, the cell one step further in the move direction is examined for
                // land and for a character standing there.
                if ((msk > 0))
                {
                    if (((app.gchr_move_muki[num]) <= 3))
                    {
                        i_W3 = muki_pos_get(app, 0, app.nuru_xw, (short)app.gchr_move_muki[num], (short)(60 / cel_move_cnt));
                        j_W3 = muki_pos_get(app, 1, app.nuru_yw, (short)app.gchr_move_muki[num], (short)(60 / cel_move_cnt));
                    }
                    if (land_hit_chk(app, num, i_W3, j_W3) != 0)
                    {
                        tmpCnt = squ_hit_chk(app, num, i_W3, j_W3, 0);
                        // An empty cell gives 0 when gctrl_ex_worp_hit_chk returns 0 there, the
                        // same result that raises now_worp_hit in gctrl_gchr_move.
                        if ((tmpCnt == -1 && ((gctrl_ex_worp_hit_chk(app, num, (short)i_W3, (short)j_W3) == 0))))
                        {
                            return 0;
                        }
                        if (tmpCnt >= 0)
                        {
                            if ((app.scr_flg[KEY_DIR_1] != 0))
                            {
                                return 0;
                            }
                            // A character with image 1 ends the scan at once; any other character
                            // is ignored and scanning goes on.
                            sbyte chrno = (sbyte)((app.gchr_image_num[tmpCnt]));
                            if (chrno == 1) {
                                if ((app.gchr_char_type[num] == 0 && app.gchr_char_type[tmpCnt] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, tmpCnt)))
                                {
                                    return 2;
                                }
                                return 0;
                            }
                            tmpCnt = 0;
                        }
                    }
                }
            }
            msk = (int)(msk + 1);
            // A sentinel row with y -2 tests the candidate with mov_hit_chk; a block skips one
            // more row and starts a new candidate, otherwise the result is 1.
            if ((nuru_chk_tbl[vec][msk][0] == -1))
            {
                if ((nuru_chk_tbl[vec][msk][1] == -2))
                {
                    if (tmpCnt == 0)
                    {
                        tmpCnt = (int)(mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0));
                    }
                    if ((tmpCnt < 0 || tmpCnt >= (app.atrWlk[1]) || (tmpCnt & 8192) != 0))
                    {
                        msk = (int)(msk + 1);
                        tmpCnt = 0;
                        continue;
                    }
                    ret = 1;
                    break;
                }
                // For other sentinels, a negative tmpCnt left by the look-ahead gives 1, y -1 ends
                // the scan with 0, and any other y skips a row and starts a new candidate.
                if ((tmpCnt < 0))
                {
                    ret = 1;
                    break;
                }
                if ((nuru_chk_tbl[vec][msk][1] == -1))
                {
                    break;
                }
                msk = (int)(msk + 1);
                tmpCnt = 0;
                continue;
            }
        }
        return ret;
    }

    // The player moves to a touched point cell by cell (control type 1, sys_save[KEY_DIR_14], with a
    // touch target in ply_next_pos_x/y): 1, else 0.
    private int touch_mov_cel_chk(gameSystem.GameLib app, int num, int mode)
    {
        if (num != app.plyIdx || app.sys_save[KEY_DIR_14] != 1)
        {
            return 0;
        }
        // Either coordinate not being -1 counts as a pending touch target.
        return (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) ? 1 : 0;
    }
}
