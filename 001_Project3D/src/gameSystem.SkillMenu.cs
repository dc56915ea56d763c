public partial class gameSystem {
    
    /// <summary>
    /// Per reward, the scr_hensu index that marks it as claimed.
    /// </summary>
    // content not in the project: the one reward's claimed mark at 4480 (free: 4480..4880 lies unused after the symbol enemies, 4000 + 15 * 30 + 29, gameSystem.emy.cs)
    private short[]   trophy_housyuu_get_hen_tbl = new short[] { 4480 };
    /// <summary>
    /// Rows describe where progress is read from. [0] is the source index, [1] is 0 for a plain
    /// scr_hensu read and 1 for sint_get, and [2] set to 99 reads sys_save instead.
    /// </summary>
    // content not in the project: one row, the side quests cleared (121, the count rireki_hen_dat_get names)
    private int[][]   rireki_hen_tbl = new int[][] { new int[] { 121, 0, 0 } };
    /// <summary>
    /// Columns per reward row: 0 is the target count, 1 is the reward item (98 is a special kind
    /// shown as an amount), 2 is the amount, 3 is a sys_save slot (0 means none), and 4 is the
    /// rireki_hen_tbl row that supplies progress.
    /// </summary>
    // content not in the project: one reward, the plainest that lets the history screen (menu_rireki_draw reads the row on show) run:
    // one side quest cleared gives item 2 once, no sys_save slot, progress from rireki_hen_tbl row 0
    private int[,]    trophy_housyuu_data_tbl = new int[,] { { 1, 2, 1, 0, 0 } };
    
    private string[]   rireki_str_tbl = new string[0];		// content not in the project; sized to the indexes read: looped by Length
    private string[]   rireki_jyouken_str_tbl = new string[] { "rireki_jyouken_str_tbl0" };		// content not in the project: one per trophy_housyuu_data_tbl row, a placeholder naming its slot
    
    /// <summary>
    /// Changes how reward counts are worded.
    /// </summary>

    /// <summary>
    /// Two description lines per item, at item*2 and item*2+1.
    /// </summary>

    private void menu_rireki_draw(GameLib app) {
        int i, j;
        int str_num = rireki_str_tbl.Length;
        int of_y = 80;
        int y, top_i, end;
        int pos_add_y = 1;
        int disp_num = 1;
        long num = 0;
        string item_str;
        string[] sel_str = new string[2];

        window_draw(app, KEY_DIR_18, of_y, 896, 130, 1, 0, 100);
        window_draw(app, KEY_DIR_18, of_y + 170, 896, 286, 1, 0, 100);
        menu_title_draw(app, KEY_DIR_4, of_y - 80, null, 525);
        // A pending flick jump shows its target page instead of the current one. With 6 entries
        // per page, itemIdxSta 12 is page 2.
        if (app.menu_flick_jump_idx >= 0) {
            page_window_draw(app, 480, of_y + 140 + 2, KEY_DIR_10, KEY_DIR_26, app.selUse, app.menu_flick_jump_idx / 6, 0, 960, 1);
        } else {
            page_window_draw(app, 480, of_y + 140 + 2, KEY_DIR_10, KEY_DIR_26, app.selUse, app.itemIdxSta / 6, app.menu_pos_add_x, 960, 1);
        }
        setFont(0, KEY_DIR_6);
        __setColor(app, (int)0xFFFFFF);
        drawString_sub(app, RENTALIN.TEXT.no10097, 480, of_y + KEY_DIR_2, 9);
        // Reward details and progress are drawn only while the list is not sliding sideways.
        if(app.menu_pos_add_x == 0) {
            if( trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1] == 98 ) {
                item_str = RENTALIN.TEXT.no10098 + trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2] + RENTALIN.TEXT.no10099;
            } else {
                item_str = RENTALIN.TEXT.no10100 + item_nam_tbl[trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1]];
                // A count suffix appears only for amounts above 1. Non-Japanese text also puts " x
                // " between the name and the number, and item 569 takes a different suffix.
                if( trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2] > 1 ) {
                    if( !gameSystem.japan ) {
                        item_str += " x ";
                    }
                    if( trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1] == 569 ) {
                        item_str += get_str_small_num(app, trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2], 1) + RENTALIN.TEXT.no10101;
                    } else {
                        item_str += get_str_small_num(app, trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2], 1) + RENTALIN.TEXT.no10102;
                    }
                }
            }
            drawString_sub(app, item_str, 480, of_y + KEY_DIR_2 + KEY_DIR_12, 9);
            for( i = 0 ; i < 2 ; i++ ) {
                // Each item has two description lines, at item*2 and item*2+1; item 5 uses entries
                // 10 and 11.
                drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[( trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1] << 1 ) + i]), 480, of_y + 68 + i * KEY_DIR_12, 9);
            }

            pos_add_y = (KEY_DIR_MENU - font_size) / 2;
            window_draw(app, 374, of_y + 170 + 286 + 6, 212, KEY_DIR_MENU, 1, 0, 100);
            drawString_sub(app, RENTALIN.TEXT.no10103, 394, of_y + 170 + 286 + 6 + pos_add_y, 8);
            // Progress is capped at the target, so 12 done toward a goal of 10 shows as 10/10.
            num = rireki_hen_dat_get(app, (int)app.have_item_list[app.itemIdx]);
            if( num > trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 0] ) {
                num = trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 0];
            }
            draw_kazu_str_sub(app, num, 1, 486, of_y + 170 + 286 + 6 + pos_add_y, 0, 8, 10);
            drawString_sub(app, RENTALIN.TEXT.no10104, 498, of_y + 170 + 286 + 6 + pos_add_y, 8);
            draw_kazu_str_sub(app, trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 0], 1, 556, of_y + 170 + 286 + 6 + pos_add_y, 0, 8, 10);
        }
        
        setFont(0, KEY_DIR_6);
        end = y = 0;
        top_i = i = 0;
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        j = 0;
        if( app.selOptSta != 0 ) {
            j = 1;
        }
        item_list_draw2(app, 94, 278, 376, 72, 390, 80, app.have_item_list, rireki_jyouken_str_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, j, KEY_DIR_10, 0, app.selOptSta != 0 ? -1 : 14, 0);
        // While the list is scrolled sideways, queued drawing is flushed and 2D requests restart
        // at the camera layer's zoom before the arrows and dialog are drawn.
        if (app.menu_pos_add_x != 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], -1);
        }
        // Page arrows appear only when there is more than one page of 6.
        if( app.have_item_list_max > 6 ) {
            draw_page_allow(app, of_y + 254, null);
        }
        
        // --- Window Options Processing ---
        if (app.selOptSta != 0 || app.selOpt != 0)
        {
            // Dims the whole 960x640 screen under the dialog.
            fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
            // States 1 and 3 both show a claim dialog built from the same reward text. They differ
            // only in the table entry used and in the extra note that state 3 draws.
            if (app.selOptSta == 1 || app.selOptSta == 3)
            {
                if (app.selOptSta == 1)
                {
                    sel_str[0] = menu_sel_str_tbl[74][0];
                }
                else
                {
                    sel_str[0] = menu_sel_str_tbl[78][0];
                }
                if (trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1] == 98)
                {
                    sel_str[1] = RENTALIN.TEXT.no10105 + trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2] + RENTALIN.TEXT.no10106;
                }
                else
                {
                    sel_str[1] = RENTALIN.TEXT.no10107 + item_nam_tbl[trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1]];
                    if (trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2] > 1)
                    {
                        if (!gameSystem.japan)
                        {
                            sel_str[1] += " x ";
                        }
                        if (trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 1] == 569)
                        {
                            sel_str[1] += get_str_small_num(app, trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2], 1) + RENTALIN.TEXT.no10108;
                        }
                        else
                        {
                            sel_str[1] += get_str_small_num(app, trophy_housyuu_data_tbl[app.have_item_list[app.itemIdx], 2], 1) + RENTALIN.TEXT.no10109;
                        }
                    }
                }
                if (app.selOptSta == 1)
                {
                    sel_window_draw(app, 146, 140, sel_str, menu_sel_ans_str_tbl[74], 2, app.selAsk, 14, 0, 0);
                }
                else
                {
                    sel_window_draw(app, 146, 140, sel_str, menu_sel_ans_str_tbl[78], 2, app.selAsk, 14, 0, 0);
                }
                if (app.selOptSta == 3)
                {
                    __setColor(app, (int)0xFFFFFF);
                    drawString_sub(app, RENTALIN.TEXT.no10110, 480, 190, 9);
                }
            }
            // selOpt lasts for one drawn frame and is cleared here.
            if (app.selOpt != 0)
            {
                app.selOpt = 0;
            }
        }
    }
    
    
    /// <summary>
    /// 履歴 (ごほうび) 画面: 一覧は have_item_list のごほうび番号, 6 個で 1 頁 (selUse = 頁数)。
    /// </summary>
    private void menu_rireki_init(GameLib app) {
        int max = (trophy_housyuu_data_tbl != null) ? trophy_housyuu_data_tbl.GetLength(0) : 0;
        app.sftKeyChg = 3;
        app.sub_cock_draw_cancel_flg = 1;
        app.have_item_list_max = 0;
        for (int i = 0; i < max; i++) {
            app.have_item_list[app.have_item_list_max++] = (short)i;
        }
        app.itemIdx = app.itemIdxSta = 0;
        app.selUse = (app.have_item_list_max + 5) / 6;
        app.selOptSta = 0;
        app.selOpt = 0;
        app.selAsk = 0;
        menu_flick_init(app);
        page_window_touch_init(app);
        add_menu(new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret));
    }

    /// <summary>
    /// 一覧のカーソル (キー 14..19) と、条件を満たしたごほうびの受け取り (selOptSta 1: はい / いいえ)。
    /// 受け取ると印を付けて保存し、品物 (98 は課金ポイント) を渡す。
    /// </summary>
    private void menu_rireki_ctrl(GameLib app) {
        int sel_flg = 0;
        if (app.have_item_list_max <= 0) {
            return;
        }
        if (app.selOptSta == 0) {
            if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0x3fL << 14)) != 0) {
                int idx = get_sc_key_idx(app.joyTrg & (0x3fL << 14)) + app.itemIdxSta;
                if (idx == app.itemIdx) {
                    sel_flg = 1;
                } else if (idx < app.have_item_list_max) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.itemIdx = idx;
                }
            } else {
                item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0) {
                int st = trophy_jyouken_clear_chk(app, app.have_item_list[app.itemIdx]);
                if (st == 1) {
                    snd_req_sub(app, KEY_DIR_11, 1);
                    app.selOptSta = 1;
                    app.selAsk = 0;
                } else {
                    snd_req_sub(app, KEY_DIR_10, 1);
                }
            }
        } else {
            if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & 0xC000L) != 0) {
                int idx = get_sc_key_idx(app.joyTrg & 0xC000L);
                if (idx == app.selAsk) {
                    sel_flg = 1;
                } else {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selAsk = idx;
                }
            } else if ((app.joyCnt & 0xC9L) != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selAsk = (app.selAsk + 1) & 1;
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0) {
                snd_req_sub(app, KEY_DIR_11, 1);
                int idx = app.have_item_list[app.itemIdx];
                if (app.selOptSta == 1 && app.selAsk == 0 && trophy_jyouken_clear_chk(app, idx) == 1) {
                    rireki_trophy_housyuu_add(app, idx);
                    if (trophy_housyuu_data_tbl[idx, 1] == 98) {
                        sint_add(app, app.kakin_hensu, 0, trophy_housyuu_data_tbl[idx, 2]);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        kakin_point_update(app);
                    } else {
                        app.item_chk_cnt = trophy_housyuu_data_tbl[idx, 2];
                        item_chk(app, trophy_housyuu_data_tbl[idx, 1], 1);
                    }
                }
                app.selOptSta = 0;
            }
        }
    }

    
    Delegate warp_bg_draw;

    /// <summary>
    /// ワープ (道具・特技) の行き先: 行ったことのある町 (warp_list_make, shop_item_list / menu_one_page_data) を
    /// 拡大ワールドマップ (mnuFlg 1048576, world_map_show) の上のボタン (キー 14..) で選ぶ。draw は下の画面の描画
    /// </summary>
    private void menu_item_warp_init(GameLib app, Delegate draw) {
        warp_bg_draw = draw;
        app.mnuMax = warp_list_make(app, app.shop_item_list, 0);
        app.menu_csr = 0;
        app.genFlg = 0;
        app.selOdr = (short)((app.mnuMax > 0) ? 0 : -1);
        app.mnuFlg |= 1048576;
        add_menu(new Delegate(menu_item_warp_ctrl), new Delegate(menu_item_warp_draw), new Delegate(menu_item_warp_ret));
    }

    private void menu_item_warp_ctrl(GameLib app) {
        int sel_flg = 0;
        if (app.mnuMax <= 0) {
            return;
        }
        if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0xffffL << 14)) != 0) {
            int idx = get_sc_key_idx(app.joyTrg & (0xffffL << 14));
            if (app.genFlg != 0 && idx == 0) {      //!< 確かめの「いいえ」(キー 14): 戻ると同じ
                menu_item_warp_ret(app);
                return;
            }
            if (idx == ((app.genFlg != 0) ? 1 : app.menu_csr)) {      //!< 確かめ中は「はい」(キー 15)
                sel_flg = 1;
            } else if (idx >= 0 && idx < app.mnuMax && app.genFlg == 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.menu_csr = idx;
            }
        } else if (app.genFlg == 0 && (app.joyCnt & 9) != 0) {
            int n = app.menu_csr + (((app.joyCnt & 1) != 0) ? -1 : 1);
            if (n >= 0 && n < app.mnuMax) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.menu_csr = n;
            }
        }
        if ((app.joyTrg & _KEY_DIR_SELECT) == 0 && sel_flg == 0) {
            return;
        }
        snd_req_sub(app, KEY_DIR_11, 1);
        if (app.genFlg == 0) {
            app.genFlg = 1;
            return;
        }
        //!< 払う: 特技 (item_use_mode 5) は SP、道具はその道具 1 個
        if (app.item_use_mode == 5) {
            int chr = app.use_item_chr;
            if (chr >= 0) {
                int sp = app.scr_hensu[410 + chr] - GetSkillMP(chr, app.use_item_num);
                app.scr_hensu[410 + chr] = (short)((sp < 0) ? 0 : sp);
            }
        } else if (app.use_item_num >= 0) {
            item_chk(app, app.use_item_num, 0);
        }
        //!< 行き先の町のマップ (map_bit_tbl の最初のマップ) へ飛ぶ
        int point = app.shop_item_list[app.menu_csr];
        app.worpMap = map_bit_tbl[point][0];
        app.worpFlg = 2;
        app.worpMuki = 3;
        app.worpPosX = -1;
        app.worpPosY = -1;
        app.scr_hensu[6] = 6;
        app.genFlg = 0;
        app.item_use_mode = 0;
        app.use_item_num = -1;
        kill_menu_all();
        app.mnuFlg = 0;
        app.gamPha = 11;
    }

    private void menu_item_warp_draw(GameLib app) {
        if (warp_bg_draw != null) {
            app.mnuFlg &= ~1048576;
            warp_bg_draw(app);
            app.mnuFlg |= 1048576;
        }
        world_map_show(app);
    }

    /// <summary>
    /// 戻る: 確かめ中なら確かめをやめる。でなければ地図を閉じて下の画面へ
    /// </summary>
    private void menu_item_warp_ret(GameLib app) {
        if (app.genFlg != 0) {
            app.genFlg = 0;
            return;
        }
        app.mnuFlg &= ~1048576;
        app.item_use_mode = 0;
        app.use_item_num = -1;
        kill_menu();
    }

    /// <summary>
    /// Back closes an open dialog first; only a second back leaves the screen.
    /// </summary>
    private void menu_rireki_ret(GameLib app) {
        if( app.selOptSta != 0 ) {
            app.selOptSta = 0;
        } else {
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.menu_title = RENTALIN.TEXT.no10111;
            app.selMnu = 8;
            kill_menu();
        }
    }
    
    private int trophy_housyuu_hen_get(int hidx) {
        return trophy_housyuu_get_hen_tbl[hidx];
    }
    
    /// <summary>
    /// Indexes at or past the table length are ignored silently. Both flags are set before
    /// data_idx_save, so the saved sys_save already holds the claim.
    /// </summary>
    private void rireki_trophy_housyuu_add(GameLib app, int idx) {
        if( idx < trophy_housyuu_data_tbl.GetLength(0) ) {
            if( trophy_housyuu_data_tbl[idx, 3] != 0 ) {
                app.sys_save[trophy_housyuu_data_tbl[idx, 3]] = 1;
            }
            app.scr_hensu[trophy_housyuu_get_hen_tbl[idx]] = 1;
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
        }
    }
    
    /// <summary>
    /// Rebuilds the claimed flags in scr_hensu from sys_save. Rewards whose column 3 is 0 have no
    /// saved slot, so their flag is left unchanged here.
    /// </summary>
    private void rireki_trophy_housyuu_init(GameLib app) {
        for( int i = 0 ; i < trophy_housyuu_data_tbl.GetLength(0) ; i++ ) {
            if( ( trophy_housyuu_data_tbl[i, 3] == 0 ) || ( app.sys_save[trophy_housyuu_data_tbl[i, 3]] == 0 ) ) {
                continue;
            }
            app.scr_hensu[trophy_housyuu_get_hen_tbl[i]] = 1;
        }
    }
    
    /// <summary>
    /// Takes a reward index, not a rireki_hen_tbl row; column 4 picks the row. The checks run in
    /// order, so the two quest-count markers in [0] win over [2] and [1]. Any other combination
    /// returns 0.
    /// </summary>
    private long rireki_hen_dat_get(GameLib app, int idx) {
        long x = 0;

        idx = trophy_housyuu_data_tbl[idx, 4];
        if( rireki_hen_tbl[idx][0] == KEY_ALL_WORK_IDX ) {
            x = app.main_quest_clear_cnt;
        } else if (rireki_hen_tbl[idx][0] == 121) {
            x = app.sub_quest_clear_cnt;
        } else if(rireki_hen_tbl[idx][2] == 99) {
            x = app.sys_save[rireki_hen_tbl[idx][0]];
        } else if(rireki_hen_tbl[idx][1] == 0) {
            x = app.scr_hensu[rireki_hen_tbl[idx][0]];
        } else if(rireki_hen_tbl[idx][1] == 1) {
            x = sint_get(app, app.scr_hensu, rireki_hen_tbl[idx][0]);
        }
        return x;
    }
    
    /// <summary>
    /// Returns 2 when already claimed, 1 when the target is reached but unclaimed, and 0 otherwise.
    /// The claimed check comes first, so a claimed reward never reports 1.
    /// </summary>
    private int trophy_jyouken_clear_chk(GameLib app, int idx) {
        int rt = 0;
        if( app.scr_hensu[trophy_housyuu_get_hen_tbl[idx]] != 0 ) {
            rt = 2;
        } else if( trophy_housyuu_data_tbl[idx, 0] <= rireki_hen_dat_get(app, idx) ) {
            rt = 1;
        }
        return rt;
    }
    
    /// <summary>
    /// Returns 1 as soon as any reward is claimable but unclaimed.
    /// </summary>
    private int rireki_trophy_chk(GameLib app) {
        int rt, k;
        
        rt = 0;
        for( k = 0 ; k < trophy_housyuu_data_tbl.GetLength(0) ; k++ ) {
            if( trophy_jyouken_clear_chk(app, k) == 1 ) {
                rt = 1;
                break;
            }
        }
        return rt;
    }
    
    /// <summary>
    /// Counts entries whose scr_flg[400 + quest] is 2. Each count uses the list that set_quest_list
    /// has just put in have_item_list, so the calls must stay interleaved this way. The second list
    /// stays in have_item_list afterwards.
    /// </summary>
    private void trophy_jyoken_work_init(GameLib app) {
        set_quest_list(app, 0);
        int i;
        for (app.main_quest_clear_cnt = 0, i = 0; i < app.have_item_list_max; ++i)
        {
            if (app.scr_flg[400 + app.have_item_list[i]] == 2)
            {
                ++app.main_quest_clear_cnt;
            }
        }
        set_quest_list(app, 1);
        for (app.sub_quest_clear_cnt = 0, i = 0; i < app.have_item_list_max; ++i)
        {
            if (app.scr_flg[400 + app.have_item_list[i]] == 2)
            {
                ++app.sub_quest_clear_cnt;
            }
        }
    }
    
    public void board_point_all_open(GameLib app) {
    }
    
    /// <summary>
    /// Counts go to counter 3391.
    /// </summary>
    public void board_point_open_count_up(GameLib app, int add) {
        Update_Counter(app, 3391, add);
    }

    private void job_lv_master_chk(GameLib app, int chr, int job) {
    }
    
    /// <summary>
    /// Opens on party slot 0. scr_hensu[269 + slot] holds that slot's character, and focus starts
    /// in the list (selSys 1).
    /// </summary>
    private void menu_skill_init(GameLib app) {
        int sc_chr;

        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        
        app.show_chr_sel = 1;
        app.show_chr = 0;
        sc_chr = app.scr_hensu[269 + app.show_chr];

        app.selPos = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.selSubMnu = 0;
        app.skill_sort_flg = 0;
        app.skill_sort_idx = -1;
        app.selBtl = 0;
        app.sftKeyChg2 = 0;
        use_zoku_set(app, sc_chr, 2);
        use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
        app.menu_title = RENTALIN.TEXT.no10112;
        menu_flick_init(app);
        page_window_touch_init(app);
        app.selSys = 1;
        sel_ctrl_init(app, 1, app.show_chr, app.player_max);

        add_menu(new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret));
    }
    
    /// <summary>
    /// Per-frame input for the skill menu. mode means: 1 confirm by tap, 2 character picked by
    /// touch, 3 cursor moved by touch, 5 focus pulled into the list, 6 auto-heal, 7 character
    /// cycled by button, 8 start reordering.
    /// </summary>
    private void menu_skill_ctrl(GameLib app) {
        int i = 0, us;
        int mode = 0;
        int tmp_skill;
        int tmp_d = 0;
        int page_touch_y;
        int pos_add_y = 0;
        int dispItem = 8;
        int sc_chr;
        int tmp_chr;

        sc_chr = app.scr_hensu[269 + app.show_chr];
        tmp_chr = app.show_chr;
		
        // The page bar sits higher in battle, and its touch area follows.
        page_touch_y = 80;
        if( app.battle_flg ) {
            page_touch_y = 10;
        }
		
        if (app.dialogFlg == 0)
        {
            // Touch keys are ignored while the held-key mask is set, while the list is sliding,
            // and while auto-heal is running.
            if ((app.joyCnt & 2249) == 0 && app.menu_pos_add_x == 0 && app.heal_auto_pha == 0)
            {
                if (app.skill_sort_flg != 0)
                {
                    if ((app.joyTrg & 267386880) != 0)
                    {
                        // Row touch keys start at key index 6, so key 9 on a page starting at 8
                        // selects item 11.
                        i = get_sc_key_idx(app.joyTrg & 267386880) - 6 + app.itemIdxSta;
                        // The first tap on a row only moves the cursor; tapping the selected row
                        // again confirms it (mode 1).
                        if (app.itemIdx != i)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.itemIdx = i;
                        }
                        else
                        {
                            mode = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 1032192) != 0)
                {
                    // Changing group resets the cursor and rebuilds the list. In battle, the list
                    // is filtered by the bit for the group's attribute, 1 << use_zoku_tbl[selGrp].
                    i = get_sc_key_idx(app.joyTrg & 1032192);
                    if (app.selGrp != i)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.selGrp = i;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        if (!app.battle_flg)
                        {
                            use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
                            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                            app.selSys = 1;
                        }
                        else
                        {
                            use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], sc_chr, 1);
                            app.item_show_mode = 2;
                            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                            app.selSys = 1;
                        }
                    }
                    else if (app.selSys == 0)
                    {
                        app.selSys = 1;
                    }
                    // Marks the tap as used, so character cycling and list handling are skipped
                    // this frame.
                    tmp_d = 1;
                }
                else if ((app.joyTrg & 267386880) != 0)
                {
                    i = get_sc_key_idx(app.joyTrg & 267386880) - 6 + app.itemIdxSta;
                    if (app.itemIdx != i)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.itemIdx = i;
                        mode = 3;
                    }
                    else
                    {
                        mode = 1;
                    }
                    // A tap while focus is on the group or character row only moves focus into the
                    // list. mode 5 replaces 1 or 3, so it never confirms.
                    if (app.selSys == 0 || app.selSys == 2)
                    {
                        app.selSys = 1;
                        mode = 5;
                    }
                }
                else if (!app.battle_flg)
                {
                    if ((app.joyTrg & 8321499136) != 0)
                    {
                        // Character touch keys start at key index 14.
                        i = get_sc_key_idx(app.joyTrg & 8321499136) - 14;
                        app.show_chr = (sbyte)i;
                        mode = 2;
                    }
                    else if ((app.joyTrg & _KEY_DIR_20) != 0)
                    {
                        mode = 6;
                    }
                    else if ((app.joyTrg & _KEY_DIR_21) != 0)
                    {
                        mode = 8;
                    }
                }
            }
            // Shoulder buttons cycle characters and wrap around; with player_max 4, going back
            // from slot 0 gives slot 3. This never happens in battle, while sorting, or while
            // sliding.
            if (tmp_d == 0 && !app.battle_flg && app.heal_auto_pha == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0 && app.menu_pos_add_x == 0 && app.skill_sort_flg == 0)
            {
                if (Input_GetButtonDown(9))
                {
                    --app.show_chr;
                    if (app.show_chr < 0)
                    {
                        app.show_chr += app.player_max;
                    }
                    mode = 7;
                }
                else if (Input_GetButtonDown(8))
                {
                    ++app.show_chr;
                    if (app.show_chr >= app.player_max)
                    {
                        app.show_chr = 0;
                    }
                    mode = 7;
                }
            }
            if (tmp_d == 0)
            {
                if (app.heal_auto_pha != 0)
                {
                    if (app.heal_auto_pha == 1)
                    {
                        if ((app.joyCnt & 9) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            // Toggles the yes/no answer between 0 and 1.
                            app.selAsk = app.selAsk + 1 & 1;
                        }
                        else if ((app.joyTrg & 103079217152) != 0)
                        {
                            if ((app.joyTrg & 103079215104) != 0)
                            {
                                app.selAsk = get_sc_key_idx(app.joyTrg & 103079215104) - KEY_DIR_7;
                            }
                            if (app.selAsk == 0)
                            {
                                // Result codes map to message phases 3 to 9. Code 4, or any
                                // unlisted code, leaves phase 2. The list is rebuilt because
                                // healing can change which skills are usable.
                                tmp_skill = hp_auto_heal(app, (int)app.show_chr);
                                use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
                                app.heal_auto_pha = 2;
                                if (tmp_skill == 1)
                                {
                                    app.heal_auto_pha = 3;
                                }
                                else if (tmp_skill == 2)
                                {
                                    app.heal_auto_pha = 4;
                                }
                                else if (tmp_skill == 3)
                                {
                                    app.heal_auto_pha = 5;
                                }
                                else if (tmp_skill == 5)
                                {
                                    app.heal_auto_pha = 6;
                                }
                                else if (tmp_skill == 6)
                                {
                                    app.heal_auto_pha = 7;
                                }
                                else if (tmp_skill == 7)
                                {
                                    app.heal_auto_pha = 8;
                                }
                                else if (tmp_skill == 8)
                                {
                                    app.heal_auto_pha = 9;
                                }
                                if (tmp_skill == 1 || tmp_skill == 2 || tmp_skill == 3 || tmp_skill == 7 || tmp_skill == 8)
                                {
                                    snd_req_sub(app, KEY_DIR_11, 1);
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_13, 1);
                                }
                            }
                            else
                            {
                                app.heal_auto_pha = 0;
                                snd_req_sub(app, KEY_DIR_11, 1);
                            }
                        }
                    }
                    else if ((app.joyTrg & 34359740416) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        app.heal_auto_pha = 0;
                    }
                }
                else if (app.selSys == 0 && app.menu_pos_add_x == 0)
                {
                    us = sel_ctrl(app);
                    if (us != app.selGrp)
                    {
                        app.selGrp = us;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        if (!app.battle_flg)
                        {
                            use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
                        }
                        else
                        {
                            use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], sc_chr, 1);
                            app.item_show_mode = 2;
                        }
                    }
                    else if (app.have_item_list_max > 0)
                    {
                        if (app.battle_flg && (app.joyTrg & _KEY_DIR_SELECT) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_11, 1);
                            app.selSys = 1;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                        }
                    }
                }
                else if ((app.selSys == 2 || mode == 2 || mode == 7) && app.menu_pos_add_x == 0)
                {
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || mode != 0)
                    {
                        if (mode == 7)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_11, 1);
                        }
                        app.selPos = 0;
                        app.selGrp = 0;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.selSubMnu = 0;
                        app.sftKeyChg2 = 0;
                        app.selSys = 1;
                        if (mode != 0)
                        {
                            sc_chr = app.scr_hensu[269 + app.show_chr];
                            use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
                        }
                        menu_flick_init(app);
                        page_window_touch_init(app);
                    }
                    else
                    {
                        us = app.show_chr;
                        app.show_chr = (sbyte)sel_ctrl(app);
                        if (us != app.show_chr)
                        {
                            sc_chr = app.scr_hensu[269 + app.show_chr];
                            use_skill_list_set(app, 0, sc_chr, KEY_DIR_5);
                        }
                    }
                }
                else
                {
                    i = 0;
                    if (mode != 2)
                    {
                        // Start of the last page: 20 items at 8 per page gives 16, and exactly 16
                        // items gives 8.
                        us = app.have_item_list_max / dispItem * dispItem;
                        if (us == app.have_item_list_max)
                        {
                            us -= dispItem;
                        }
                        // The flick check returns 2 to jump to the first page and 3 to jump to the
                        // last. The page bar returns the tapped page plus 1, or 0 when nothing was
                        // tapped.
                        i = menu_flick_chk(app, app.itemIdxSta, us);
                        if (i == 0)
                        {
                            i = page_window_touch_ctrl(app, 480, page_touch_y + 78 - 2 + pos_add_y, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + dispItem - 1) / dispItem, app.itemIdxSta / dispItem, 1);
                            if (i > 0)
                            {
                                if (i - 1 != app.itemIdxSta / dispItem)
                                {
                                    snd_req_sub(app, KEY_DIR_11, 1);
                                    menu_flick_set(app, i - 1, app.itemIdxSta, dispItem, 0, 1);
                                }
                                else
                                {
                                    // Tapping the page already shown only resets the page-bar
                                    // touch state.
                                    page_window_touch_init(app);
                                }
                            }
                        }
                        else if (i == 2)
                        {
                            menu_flick_set(app, 0, app.itemIdxSta, dispItem, 1, 1);
                        }
                        else if (i == 3)
                        {
                            menu_flick_set(app, us / dispItem, app.itemIdxSta, dispItem, 1, 1);
                        }
                    }
                    if (i == 0)
                    {
                        if (!app.battle_flg && app.selSys == 1 && app.menu_pos_add_x == 0 && app.skill_sort_flg == 0 && Input_GetButtonDown(6))
                        {
                            mode = 6;
                        }
                        if ((((app.joyTrg & _KEY_DIR_SELECT) != 0 || mode == 1) && (app.battle_flg || app.selBtl == 0) && app.have_item_list_max > 0) || (((app.joyTrg & _KEY_DIR_SELECT) != 0 && !app.battle_flg && app.selBtl != 0) || (mode == 6 || mode == 8)))
                        {
                            if (!app.battle_flg)
                            {
                                if (mode == 6)
                                {
                                    snd_req_sub(app, KEY_DIR_11, 1);
                                    // With no skills, the result message for phase 4 is shown
                                    // directly, without asking.
                                    if (app.have_item_list_max == 0)
                                    {
                                        app.heal_auto_pha = 4;
                                    }
                                    else if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6, 0) > 0 && (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 1082368) == 0)
                                    {
                                        app.heal_auto_pha = 1;
                                        app.selAsk = 0;
                                    }
                                    else
                                    {
                                        app.dialogFlg = 2;
                                        dialog(app, RENTALIN.TEXT.no10113);
                                    }
                                }
                                else if (mode == 8 || app.selBtl != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_11, 1);
                                    app.skill_sort_flg = 1;
                                    app.skill_sort_idx = -1;
                                    app.itemIdxKeep = app.itemIdx;
                                    app.itemIdxStaKeep = app.itemIdxSta;
                                    app.now_list_cnt_max = app.have_item_list_max;
                                    use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], KEY_DIR_6);
                                    app.itemIdx = 0;
                                    app.itemIdxSta = 0;
                                    app.selBtl = 0;
                                    app.menu_title = RENTALIN.TEXT.no10114;
                                }
                                else if (app.skill_sort_flg != 0)
                                {
                                    // The first confirm marks a row and the second swaps the two
                                    // entries. Confirming the same row twice swaps it with itself
                                    // and changes nothing.
                                    if (app.skill_sort_idx == -1)
                                    {
                                        app.skill_sort_idx = app.itemIdx;
                                    }
                                    else
                                    {
                                        us = app.shop_buy_num_list[app.skill_sort_idx];
                                        app.shop_buy_num_list[app.skill_sort_idx] = app.shop_buy_num_list[app.itemIdx];
                                        app.shop_buy_num_list[app.itemIdx] = (short)us;
                                        app.skill_sort_idx = -1;
                                    }
                                }
                                else if (skill_use_chk(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], get_chr_sp(app, app.scr_hensu[269 + app.show_chr]), 0) == 0)
                                {
                                    if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6, 0) > 0 && (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 1082368) == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_11, 1); 
                                        // These skills run immediately instead of asking for a
                                        // target, but only while scr_hensu[SYS_KEY_BUTTON_ON] is 0
                                        // and scr_hensu[299] is not positive. Otherwise a dialog
                                        // explains the refusal.
                                        if ((skill_data_tbl[app.have_item_list[app.itemIdx]][8] == KEY_ALL_WORK_IDX || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == KEY_ALL_WORK_IDX) && skill_data_tbl[app.have_item_list[app.itemIdx]][7] == 0)
                                        {
                                            if (app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 0)
                                            {
                                                app.mnuFlg |= 1048576;
                                                menu_item_warp_init(app, new Delegate(menu_skill_draw));
                                                app.item_use_mode = 5;
                                                app.use_item_num = app.have_item_list[app.itemIdx];
                                                app.use_item_chr = app.scr_hensu[269 + app.show_chr];
                                                app.use_item_wait_cnt = 0;
                                            }
                                            else
                                            {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, RENTALIN.TEXT.no10115); 
                                            }
                                        }
                                        else
                                        {
                                            app.joy_wait = 3;
                                            // These skills choose among the party members when
                                            // column 3 is 0. All other skills open a two-choice
                                            // selection.
                                            if (skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 10 || skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 136 || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 136)
                                            {
                                                if (skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0)
                                                {
                                                    app.item_use_mode = 5;
                                                    app.selUse = 0;
                                                    sel_ctrl_sub_init(app, 1, app.selUse, (int)app.player_max, 1, 1);
                                                }
                                                else
                                                {
                                                    app.item_use_mode = 6;
                                                    app.selUse = 0;
                                                    sel_ctrl_init(app, 0, app.selUse, 2);
                                                }
                                            }
                                            else
                                            {
                                                app.item_use_mode = 6;
                                                app.selUse = 0;
                                                sel_ctrl_init(app, 0, app.selUse, 2);
                                            }
                                            app.use_item_num = app.have_item_list[app.itemIdx];
                                            app.use_item_chr = app.scr_hensu[269 + app.show_chr];
                                            app.mnuFlg |= 8192;
                                            app.sftKeyChg2 = 0;
                                            app.show_chr_sel = 0;
                                            app.not_flip_cnt = 1;
                                            app.use_item_wait_cnt = 0;
                                        }
                                    } else {
                                        snd_req_sub(app, KEY_DIR_11, 1);
                                        app.dialogFlg = 2;
                                        dialog(app, RENTALIN.TEXT.no10116);
                                    }
                                }
                            }
                            else
                            {
                                us = app.have_item_list[app.itemIdx];
                                // Empty entries (-1) are ignored.
                                if (us != -1)
                                {
                                    // Column 8 equal to KEY_DIR_11 is refused while every battle
                                    // player is counted as living or excluded. Column 8 equal to
                                    // KEY_ALL_WORK_IDX needs btl_esc_flg. Column 9 equal to 386
                                    // needs the items in columns 12 (unless -1) and 13.
                                    if (skill_data_tbl[us][8] != KEY_DIR_11 || living_chr_get(app,0) + jyogai_chk(app,0) != app.btl_ply_max)
                                    {
                                        if (skill_data_tbl[us][8] != KEY_ALL_WORK_IDX || app.btl_esc_flg)
                                        {
                                            if (skill_data_tbl[us][9] != 386 || (skill_data_tbl[us][12] == -1 || item_get(app,skill_data_tbl[us][12]) > 0) && item_get(app,skill_data_tbl[us][13]) > 0)
                                            {
                                                sc_chr = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
                                                app.skillIdxSta = us;
                                                // The current phase is pushed before the SP check
                                                // and popped back if the check fails, which keeps
                                                // the return stack balanced.
                                                app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                                                app.selUse = 0;
                                                app.btl_com_dat = 2;
                                                // A combo skips the SP check.
                                                if (app.bcombo_ply_flg || skill_use_chk(app,sc_chr, app.skillIdxSta, get_btl_chr_sp_write(app, (int)app.btl_act_que_tbl[0]), 1) == 0)
                                                {
                                                    snd_req_sub(app, KEY_DIR_11, 1); 
                                                    app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
                                                    app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                                                    app.not_flip_cnt = 1;
                                                    app.sftKeyChg2 = 0;
                                                    app.tag_set_flg = false;
                                                    app.itemIdxKeep = app.itemIdx;
                                                    app.itemIdxStaKeep = app.itemIdxSta;
                                                    // Type 10 or 11 skills, unless column 3 is 14, go to
                                                    // phase 6 with position reset; all others go to
                                                    // phase 7.
                                                    if ((skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11) && skill_data_tbl[app.skillIdxSta][3] != 14)
                                                    {
                                                        app.btl_pha = 6;
                                                        fast_tag_set(app, 0);
                                                        btl_alpha_pos_reset(app);
                                                    }
                                                    else
                                                    {
                                                        app.btl_pha = 7;
                                                        fast_tag_set(app, 1);
                                                    }
                                                    // Records that the select key, not a tap, confirmed
                                                    // the skill.
                                                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
                                                    {
                                                        app.tap_key_select = true;
                                                    }
                                                }
                                                else
                                                {
                                                    app.ret_btl_pha_idx--;
                                                    app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (app.battle_flg || app.selBtl == 0)
                        {
                            us = app.itemIdx;
                            // Mode 6 is a single column moved one row at a time with 3 visible
                            // rows. Presses past either end are dropped so the cursor does not
                            // move.
                            if (app.item_show_mode == 6)
                            {
                                if ((app.joyCnt & 8) == 0 || app.itemIdx != app.have_item_list_max - 1)
                                {
                                    if ((app.joyCnt & 1) == 0 || app.itemIdx != 0)
                                    {
                                        item_csr_ctrl3(app, 3, (int)app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
                                    }
                                }
                            }
                            else
                            {
                                // Default layout is two columns, so 8 items make 4 rows.
                                item_csr_ctrl3(app, dispItem / 2, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                            }
                            if (us == app.itemIdx)
                            {
                                // Up on the top row, outside battle and not sorting, moves focus
                                // out of the list. Otherwise it wraps to the page's bottom row in
                                // the same column, stepping back by 2 past the end; with 5 items,
                                // 1 becomes 7, then 5, then 3.
                                if ((app.joyCnt & 1) != 0)
                                {
                                    if (!app.battle_flg && app.selBtl == 0 && app.skill_sort_flg == 0)
                                    {
                                        app.selBtl = 1;
                                    }
                                    else
                                    {
                                        app.itemIdx = app.itemIdx + dispItem - 2;
                                        while (app.itemIdx >= app.have_item_list_max)
                                        {
                                            app.itemIdx -= 2;
                                        }
                                        if (app.itemIdx < 0)
                                        {
                                            app.itemIdx += 2;
                                        }
                                    }
                                }
                                else if ((app.joyCnt & 8) != 0)
                                {
                                    // Down on the bottom row wraps to the page's top row, keeping
                                    // the column by itemIdx % 2.
                                    app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                                }
                                if (us != app.itemIdx)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1); 
                                }
                            }
                        } else if ((app.joyCnt & 9) != 0) {
                            app.selBtl = 0;
                            snd_req_sub(app, KEY_DIR_10, 1); 
                        }
                    }
                    us = app.itemIdxSta;
                    i = menu_flick_ctrl(app, ref app.itemIdxSta, (int)dispItem, 0);
                    if (i != 0)
                    {
                        // A pending flick jump sets the page start and, if given, the cursor, then
                        // is cleared. A normal flick moves the cursor as far as the page start
                        // moved.
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {
                            app.itemIdx += app.itemIdxSta - us;
                        }
                        // Clamps the cursor to the last item; with an empty list this makes it -1.
                        if (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx = (int)app.have_item_list_max - 1;
                        }
                    }
                }
            }
        }
    }
    
    private void menu_skill_draw(GameLib app) {
        chr_skill_draw(app, 0);
    }
}
