public partial class gameSystem {
    /// <summary>
    /// Read as menu_face_tbl[1, i] in soubi_param_draw; i is the character number, or 5 when the
    /// swap in soubi_param_draw applies, so every column used must hold a pattern number that
    /// draw_ptn accepts.
    /// </summary>
    int[,] menu_face_tbl = new int[5, 9];		// content not in the project; sized to the indexes read: rows 0..4, characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs)
    /// <summary>
    /// Indexed by item number minus 400 in menu_soubi_sub_ctrl, and only for slot types 5 and above
    /// other than 9; a rank value in scr_hensu below the entry blocks equipping.
    /// </summary>
    int[] ace_rank_tbl = new int[100];		// content not in the project; sized to the indexes read: accessories 400..499 (id - 400)

    /// <summary>
    /// Two consecutive strings per item: entry n*2 is the first description line and n*2+1 the
    /// second, e.g. item 105 uses entries 210 and 211.
    /// </summary>
    static string[] item_setumei_tbl = System.Array.ConvertAll(new string[ITEM_NUM_MAX * 2], _ => "");		// content not in the project; sized to the indexes read: two lines per item, item numbers 0..ITEM_NUM_MAX-1; empty strings

    /// <summary>
    /// Draws the stat panel for character chr. It first draws the current values and records them
    /// in old_para. When an item list is open, it then equips the highlighted entry for a moment,
    /// recomputes the same eight values, marks each changed one as higher or lower, and puts the
    /// slot's previous item back. The restore must come after every comparison, or the panel and
    /// the real equipment would both show the preview.
    /// </summary>
    void soubi_param_draw( GameLib app, int x, int y, int chr ) {
        int tmp1, tmp2, tmp3, tmp4, tmp5, i, tati_generation;
        int atk_idx_sta = 0;
        // Rows 1..5 each give three base indexes into scr_hensu; a stat is the sum of
        // scr_hensu[base + chr] over the three bases, so each base is followed by one entry per
        // character.
        int[][] eqp_idx_tbl = new int[][] {
            new int[] {402},
            new int[] {418, 554, 730},
            new int[] {474, 562, 936},
            new int[] {490, 570, 944},
            new int[] {498, 586, 960},
            new int[] {506, 578, 952}
        };
        string[] str_tbl = new string[] {
            RENTALIN.TEXT.no10025, RENTALIN.TEXT.no10026, RENTALIN.TEXT.no10027, RENTALIN.TEXT.no10028, RENTALIN.TEXT.no10029, RENTALIN.TEXT.no10030
        };
        int[] bonus_tbl = new int[] {896, 904, 912, 920, 928};
        // Slots 0..5 match the entries of str_tbl, slot 6 is attack and slot 7 defence; filled
        // before any preview so the second pass has something to compare with.
        int[] old_para = new int[8];

        // Character 1 reads slot numbers from soubi_tbl2 and every other character from soubi_tbl;
        // the list menus make the same choice through shop_buy_num_list[show_chr] != 1.
        if ( chr != 1 ) tmp2 = soubi_tbl[app.selEqu];
        else tmp2 = soubi_tbl2[app.selEqu];

        i = chr;
        // Only the face column changes here, e.g. chr 4 with scr_hensu[121] == 1 draws column 5;
        // every stat below still uses chr.
        if ( app.scr_hensu[121] == 1 && i == 4 ) i++;

// 背景
        __setColor( app, 0xffffff );
        setHutiColor( app, 0 );
        window_draw( app, x, y, 746, 104, 64, 0, 100 );
        draw_ptn( app, menu_face_tbl[1, i], x + 4, y + 4 );
// 基本
        setFont( 0, 20 );
        for ( tmp1 = 0 ; tmp1 < 2 ; tmp1++ ) {
            tmp3 = x + 90 + 10;
            tmp4 = y + 20 + tmp1 * 40;
            sub_window_draw( app, tmp3, tmp4, 154, 1 );
            drawString_sub( app, str_tbl[tmp1], tmp3 + 10 - 4, tmp4 + 4, 8 );
            // Row 0 comes straight from chr_para_get and, unlike the other rows, is not clamped to
            // 9999.
            if ( tmp1 == 0 ) tmp5 = chr_para_get( app, chr, 8, 0 );
            else {
                // Three equipment entries plus get_uno_para with selector 9; e.g. 5000 + 4000 +
                // 1500 + 0 = 10500 is shown as 9999.
                tmp5 = app.scr_hensu[eqp_idx_tbl[tmp1][0] + chr] + app.scr_hensu[eqp_idx_tbl[tmp1][1] + chr] + 
                    app.scr_hensu[eqp_idx_tbl[tmp1][2] + chr] + get_uno_para( app, chr, 9, 0 );
                if ( tmp5 > 9999 ) tmp5 = 9999;
            }
            old_para[tmp1] = tmp5;
            draw_kazu_str_sub( app, tmp5, 1, tmp3 + 74, tmp4 + 4, 0, 8, 10 );
        }
// 守備
        for ( tmp1 = 2 ; tmp1 < 6 ; tmp1++ ) {
            // tmp1 2..5 fill a 2x2 grid column by column: (tmp1-2)/2 gives columns 0,0,1,1 and
            // (tmp1-2)%2 gives rows 0,1,0,1, so tmp1 = 5 lands at x+586, y+60.
            tmp3 = x + 422 + 10 + ( ( tmp1 - 2 ) / 2 ) * 154;
            tmp4 = y + 20 + ( ( tmp1 - 2 ) % 2 ) * 40;
            sub_window_draw( app, tmp3, tmp4, 148, 1 );
            drawString_sub( app, str_tbl[tmp1], tmp3 + 10 - 4, tmp4 + 4, 8 );
            // The get_uno_para selector follows the row, 2 for tmp1 = 2 up to 5 for tmp1 = 5.
            tmp5 = app.scr_hensu[eqp_idx_tbl[tmp1][0] + chr] + app.scr_hensu[eqp_idx_tbl[tmp1][1] + chr] +
                app.scr_hensu[eqp_idx_tbl[tmp1][2] + chr] + get_uno_para( app, chr, 2 + ( tmp1 - 2 ), 0 );
            if ( tmp5 > 9999 ) tmp5 = 9999;
            old_para[tmp1] = tmp5;
            draw_kazu_str_sub( app, tmp5, 1, tmp3 + 76, tmp4 + 4, 0, 8, 10 );
        }
// 攻撃力
        sub_window_draw( app, x + 250 + 10, y + 20, 166, 1 );
        drawString_sub( app, RENTALIN.TEXT.no10031, x + 250 + 10 + 10 - 4, y + 20 + 4, 8 );
        // Attack is taken whole from get_equ_wep_atk and is not clamped.
        tmp5 = get_equ_wep_atk( app, chr, 0, 0, 0 );
        old_para[6] = tmp5;
        draw_kazu_str_sub( app, tmp5, 1, x + 250 + 10 + 84, y + 20 + 4, 0, 8, 10 );
// 守備力
        sub_window_draw( app, x + 250 + 10, y + 20 + 40, 166, 1 );
        drawString_sub( app, RENTALIN.TEXT.no10032, x + 250 + 10 + 10 - 4, y + 20 + 40 + 4, 8 );
        // Defence adds four equipment entries and get_uno_para selector 1, with no 9999 clamp.
        tmp5 = app.scr_hensu[ 490 + chr ] + app.scr_hensu[ 570 + chr ] + app.scr_hensu[ 944 + chr ] + app.scr_hensu[ 976 + chr ] + get_uno_para( app, chr, 1, 0 );
        // A value v >= 220 in scr_hensu[522 + chr] adds amr_def_tbl[v - 220], e.g. 225 adds
        // amr_def_tbl[5].
        if ( app.scr_hensu[ 522 + chr ] >= 220 ) tmp5 += amr_def_tbl[ app.scr_hensu[ 522 + chr ] - 220 ];
        // This check starts at 294 but still subtracts 220, so the smallest value accepted, 294,
        // reads amr_def_tbl[74].
        if ( app.scr_hensu[ 3392 + chr ] >= 294 ) tmp5 += amr_def_tbl[ app.scr_hensu[ 3392 + chr ] - 220 ];
        old_para[7] = tmp5;
        draw_kazu_str_sub( app, tmp5, 1, x + 250 + 10 + 84, y + 20 + 40 + 4, 0, 8, 10 );

        // The preview runs only while an item list is shown, has entries, and is not sliding
        // sideways.
        if ( app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0 ) {
            // Keeps the item currently in this slot so that it can be re-equipped after the
            // preview.
            tati_generation = app.scr_hensu[ soubi_idx_tbl[tmp2] + chr ];
            // 9999 is a distinct list entry; it is passed to item_soubi_sub unchanged instead of
            // being converted.
            tmp1 = app.have_item_list[ app.itemIdx ];
            if ( soubi_type_tbl[tmp2] == 0 || soubi_type_tbl[tmp2] == 9 ) {
                // For slot types 0 and 9 the value from scr_hensu[1732 + chr] or scr_hensu[1738 +
                // chr] is kept to rebuild the packed value on restore.
                if ( soubi_type_tbl[tmp2] == 0 ) atk_idx_sta = app.scr_hensu[ 1732 + chr ];
                else atk_idx_sta = app.scr_hensu[ 1738 + chr ];
                if ( tmp1 != 9999 ) {
                    tmp3 = app.scr_hensu[ 1750 + app.have_item_list[ app.itemIdx ] ] & 0xff;
                    // Packs the entry scr_hensu[1750 + item]: its second byte goes to bits 16..23
                    // and its low byte plus 100 to the low bits, because + binds tighter than |.
                    // e.g. 0x0305 gives (3 << 16) | 105 = 196713.
                    tmp1 = ( ( app.scr_hensu[ 1750 + app.have_item_list[ app.itemIdx ] ] >> 8 ) & 0xff ) << 0x10 | ( tmp3 & 0xff ) + 100;
                }
            }
            // Applies the highlighted entry to the slot so that the recomputation below sees its
            // effect.
            item_soubi_sub( app, tmp2, tmp1, app.shop_buy_num_list[app.show_chr], -1, 1, 1, false );

            // Same formulas as the first pass, recomputed after the temporary equip.
            for ( tmp1 = 0 ; tmp1 < 2 ; tmp1++ ) {
                tmp3 = x + 90 + 10;
                tmp4 = y + 20 + tmp1 * 40;
                if ( tmp1 == 0 ) tmp5 = chr_para_get( app, chr, 8, 0 );
                else {
                    tmp5 = app.scr_hensu[eqp_idx_tbl[tmp1][0] + chr] + app.scr_hensu[eqp_idx_tbl[tmp1][1] + chr] + 
                        app.scr_hensu[eqp_idx_tbl[tmp1][2] + chr] + get_uno_para( app, chr, 9, 0 );
                    if ( tmp5 > 9999 ) tmp5 = 9999;
                }
                // Unchanged values draw nothing; a rise draws the no10033 label in 0x00ffd2, a
                // drop the no10034 label in 0xff0000, and then both numbers.
                if ( tmp5 - old_para[tmp1] != 0 ) {
                    if ( tmp5 - old_para[tmp1] > 0 ) {
                        __setColor( app, 0x00ffd2 );
                        drawString_sub( app, RENTALIN.TEXT.no10033, tmp3 + 86, tmp4 + 4, 8 );
                    }
                    else {
                        __setColor( app, 0xff0000 );
                        drawString_sub( app, RENTALIN.TEXT.no10034, tmp3 + 86, tmp4 + 4, 8 );
                    }
                    para_num_str_draw( app, tmp5, old_para[tmp1], tmp3 + 138, tmp4 + 4, 0, 8, 10 );
                }
            }
// 守備
            for ( tmp1 = 2 ; tmp1 < 6 ; tmp1++ ) {
                // Same grid positions as the first defence loop, so the markers line up with the
                // boxes drawn above.
                tmp3 = x + 422 + 10 + ( ( tmp1 - 2 ) / 2 ) * 154;
                tmp4 = y + 20 + ( ( tmp1 - 2 ) % 2 ) * 40;
                tmp5 = app.scr_hensu[eqp_idx_tbl[tmp1][0] + chr] + app.scr_hensu[eqp_idx_tbl[tmp1][1] + chr] +
                    app.scr_hensu[eqp_idx_tbl[tmp1][2] + chr] + get_uno_para( app, chr, 2 + ( tmp1 - 2 ), 0 );
                if ( tmp5 > 9999 ) tmp5 = 9999;
                if ( tmp5 - old_para[tmp1] != 0 ) {
                    if ( tmp5 - old_para[tmp1] > 0 ) {
                        __setColor( app, 0x00ffd2 );
                        drawString_sub( app, RENTALIN.TEXT.no10035, tmp3 + 88, tmp4 + 4, 8 );
                    }
                    else {
                        __setColor( app, 0xff0000 );
                        drawString_sub( app, RENTALIN.TEXT.no10036, tmp3 + 88, tmp4 + 4, 8 );
                    }
                    para_num_str_draw( app, tmp5, old_para[tmp1], tmp3 + 130, tmp4 + 4, 0, 8, 10 );
                }
            }
// 攻撃力
            tmp5 = get_equ_wep_atk( app, chr, 0, 0, 0 );
            // The attack and defence comparisons follow the same higher, lower or unchanged rule
            // as the loops.
            if ( tmp5 - old_para[6] != 0 ) {
               if ( tmp5 - old_para[6] > 0 ) {
                    __setColor( app, 0x00ffd2 );
                    drawString_sub( app, RENTALIN.TEXT.no10037, x + 250 + 10 + 96, y + 20 + 4, 8 );
                }
                else {
                    __setColor( app, 0xff0000 );
                    drawString_sub( app, RENTALIN.TEXT.no10038, x + 250 + 10 + 96, y + 20 + 4, 8 );
                }
                para_num_str_draw( app, tmp5, old_para[6], x + 250 + 10 + 148, y + 20 + 4, 0, 8, 10 );
            }
// 守備力
            tmp5 = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr] + get_uno_para( app, chr, 1, 0 );
            // Same amr_def_tbl additions as the first pass, so a difference can only come from the
            // previewed item.
            if ( app.scr_hensu[ 522 + chr ] >= 220 ) tmp5 += amr_def_tbl[ app.scr_hensu[ 522 + chr ] - 220 ];
            if ( app.scr_hensu[ 3392 + chr ] >= 294 ) tmp5 += amr_def_tbl[ app.scr_hensu[ 3392 + chr ] - 220 ];
            if ( tmp5 - old_para[7] != 0 ) {
                if ( tmp5 - old_para[7] > 0 ) {
                    __setColor( app, 0x00ffd2 );
                    drawString_sub( app, RENTALIN.TEXT.no10039, x + 250 + 10 + 96, y + 20 + 40 + 4, 8 );
                }
                else {
                    __setColor( app, 0xff0000 );
                    drawString_sub( app, RENTALIN.TEXT.no10040, x + 250 + 10 + 96, y + 20 + 40 + 4, 8 );
                }
                para_num_str_draw( app, tmp5, old_para[7], x + 250 + 10 + 148, y + 20 + 40 + 4, 0, 8, 10 );
            }
            // A negative saved value means the slot held nothing to restore, so 9999 is passed
            // instead.
            if ( tati_generation >= 0 ) {
                if ( soubi_type_tbl[tmp2] == 0 || soubi_type_tbl[tmp2] == 9 ) {
                    // For weapon types the saved byte goes back into bits 16..23 over the low 16
                    // bits of the saved item, e.g. atk_idx_sta 0x0102 and item 0x0069 give
                    // 0x020069.
                    tati_generation = ( atk_idx_sta & 0xff ) << 0x10 | ( tati_generation & 0xffff );
                }
                item_soubi_sub( app, tmp2, tati_generation, app.shop_buy_num_list[app.show_chr], -1, 1, 1, false );
            }
            else {
                item_soubi_sub( app, tmp2, 9999, app.shop_buy_num_list[app.show_chr], -1, 1, 1, false );
            }
        }

        // Puts the font back to the size set before the labels, so later drawing is not affected.
        setFont( 0, 20 );
    }

    /// <summary>
    /// Back-button handler for the equipment screen. It undoes one level per press, in this order:
    /// the 1&lt;&lt;0x13 bit of mnuFlg, then selUse together with selGrp, then selBtlBk, then an
    /// open item list, and finally the whole equipment menu.
    /// </summary>
    void menu_soubi_ret( GameLib app ){
        if ( ( ( app.mnuFlg & (1<<0x13) ) != 0 ) ) app.mnuFlg &= ~( 1<<0x13 );
        else if ( app.selUse != 0 ) {
            app.selUse = 0;
            app.selGrp = 0;
        }
        else if ( app.selBtlBk != 0 ) app.selBtlBk = 0;
        else {
            app.selOptSta = 0; //返されてきたとき選択から始まる
            if ( app.selOptSta == 0 ){
                // With an item list open, returns to slot selection with the cursor on selEqu
                // among 5 choices.
                if ( app.show_equ_sel != 0 ) {
                    app.show_equ_sel = 0;
                    sel_ctrl_init( app, 0, app.selEqu, 5 );
                }
                else{
                    // Leaving the menu: clears the character selection, puts the main menu cursor
                    // back on selMnu and pops this menu with kill_menu.
                    app.sftKeyChg2 = 0;
                    app.genCnt = 0;
                    app.show_chr_sel = 0;
                    sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
                    app.sub_cock_draw_cancel_flg = 0;
                    app.menu_title = RENTALIN.TEXT.no10041;
                    kill_menu();
                }
            }
            else {app.selOptSta = 0;}
        }
    }

    /// <summary>
    /// Opens the item list for the selected slot and pushes its ctrl, draw and ret handlers. selEqu
    /// is saved in genCnt first, because menu_soubi_sub_ret restores it from there.
    /// </summary>
    void menu_soubi_sub_init( GameLib app ){
        string[] title_tbl = new string[] {
            RENTALIN.TEXT.no10042, RENTALIN.TEXT.no10043, RENTALIN.TEXT.no10044, RENTALIN.TEXT.no10045, RENTALIN.TEXT.no10046,
            RENTALIN.TEXT.no10047, RENTALIN.TEXT.no10048, RENTALIN.TEXT.no10049, RENTALIN.TEXT.no10050, RENTALIN.TEXT.no10051
        };
        string[] title_tbl2 = new string[] {
            RENTALIN.TEXT.no10052, RENTALIN.TEXT.no10053, RENTALIN.TEXT.no10054, RENTALIN.TEXT.no10055, RENTALIN.TEXT.no10056, RENTALIN.TEXT.no10057,
            RENTALIN.TEXT.no10058, RENTALIN.TEXT.no10059, RENTALIN.TEXT.no10060, RENTALIN.TEXT.no10061, RENTALIN.TEXT.no10062, RENTALIN.TEXT.no10063
        };
        // A short input wait and a cursor at the first entry, so that the key press that opened
        // the list does not act on it.
        app.joy_wait = 5;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.genCnt = app.selEqu;
        app.show_equ_sel	= 1;

        if ( app.shop_buy_num_list[app.show_chr] != 1 ){
            // When selItm is set, the slot comes from selOpt instead: offset 4 here, e.g. selOpt 1
            // gives selEqu 5, and offset 6 for character 1. selEqu must stay inside title_tbl (10
            // entries) or title_tbl2 (12 entries).
            if ( app.selItm != 0 ) app.selEqu = app.selOpt + 4;
            // Fills have_item_list and have_item_list_max, which the ctrl and draw handlers read.
            soubi_list_set( app, app.shop_buy_num_list[app.show_chr], soubi_tbl[app.selEqu] );
            app.menu_title = title_tbl[app.selEqu];
        }
        else {
            if ( app.selItm != 0 ) app.selEqu = app.selOpt + 6;
            soubi_list_set( app, app.shop_buy_num_list[app.show_chr], soubi_tbl2[app.selEqu] );
            app.menu_title = title_tbl2[app.selEqu];
        }
        menu_flick_init( app );
        page_window_touch_init( app );

        add_menu( menu_soubi_sub_ctrl, menu_soubi_sub_draw, menu_soubi_sub_ret );
    }

    /// <summary>
    /// Per-frame input for the equipment list: page flicks and touch paging, direct taps,
    /// confirming a choice, and cursor movement. Confirming runs through the slot and item checks
    /// before item_soubi is called.
    /// </summary>
    void menu_soubi_sub_ctrl( GameLib app ){
        int tmp, i, se_flg, last_sta, key_idx, flick_ret;
        int atk_up_flg = 0;
        // A page holds 8 entries, or 6 for slot types 0 and 9; menu_soubi_sub_draw uses the same
        // sizes, and the two must agree.
        int fade_cnt = 8, fade_cnt2 = 80;

        se_flg = 0;

        i = app.shop_buy_num_list[app.show_chr];
        if ( i != 1 ) tmp = soubi_tbl[app.selEqu];
        else tmp = soubi_tbl2[app.selEqu];

        if ( soubi_type_tbl[tmp] == 0 || soubi_type_tbl[tmp] == 9 ) {
            fade_cnt = 6;
        }
        // Start index of the last page, e.g. 20 entries with 8 per page gives 16; 16 entries give
        // 16, which equals the count, so it steps back to 8.
        last_sta = app.have_item_list_max / fade_cnt * fade_cnt;
        if ( last_sta == app.have_item_list_max ) last_sta -= fade_cnt;

        // Result 0 means no flick, so touch paging is tried; 2 jumps to the first page and 3 to
        // the last.
        flick_ret = menu_flick_chk( app, app.itemIdxSta, last_sta );
        if ( flick_ret == 0 ) {
            // The page count rounds up, e.g. (20 + 7) / 8 = 3; a positive result is a page number
            // plus one.
            flick_ret = page_window_touch_ctrl( app, 480, fade_cnt2 + 78-2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + fade_cnt - 1 ) / fade_cnt, app.itemIdxSta / fade_cnt, 1 );
            if ( flick_ret > 0 ) {
                page_window_touch_jump_set( app, flick_ret-1, app.itemIdxSta, fade_cnt, 1 );
            }
        }
        else if ( flick_ret == 2 ) {
            menu_flick_set( app, 0, app.itemIdxSta, fade_cnt, 1, 1 );
        }
        else if ( flick_ret == 3 ) {
            menu_flick_set( app, last_sta / fade_cnt, app.itemIdxSta, fade_cnt, 1, 1 );
        }

        if ( flick_ret == 0 ) {
            // A touch key picks an entry on the current page by adding itemIdxSta; tapping the
            // entry that is already highlighted counts as confirming it (se_flg).
            if ( ( app.joyCnt & 2249 ) == 0 && ( app.joyTrg & ( 0xffL << 0x0e ) ) != 0 ) {
                key_idx = get_sc_key_idx( app.joyTrg & ( 0xffL << 0x0e ) ) + app.itemIdxSta;
                if ( app.itemIdx != key_idx ) {
                    snd_req_sub( app, KEY_DIR_10, 1 );
                    app.itemIdx = key_idx;
                }
                else {se_flg = 1;}
            }
            if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || se_flg != 0 ) {
                if ( app.have_item_list_max > 0 ) {
                    // Any one of these lets the choice through: the 9999 entry, a slot type below
                    // 2 or equal to 9, a nonzero item_dat_tbl[item][2], a zero from
                    // chr_soubi_chk2, or an item already in this slot. The else-if below covers
                    // the remaining case and only shows the no10067 dialog.
                    if ( app.have_item_list[app.itemIdx] == 9999 || soubi_type_tbl[tmp] < 2 || soubi_type_tbl[tmp] == 9 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 ||
                                 chr_soubi_chk2( app, i, app.have_item_list[app.itemIdx] ) == 0 || app.scr_hensu[ soubi_idx_tbl[tmp] + i ] == app.have_item_list[app.itemIdx] ) {
                        snd_req_sub( app, KEY_DIR_11, 1 );
                        bool flg = true;
                        // Items 493 and 494 are refused when the other slot position already holds
                        // one: for type 3 the 0x2 bit and for type 4 the 0x1 bit of either
                        // ace_soubi_pos_chk2 result. && binds tighter than || here.
                        if ( app.have_item_list[app.itemIdx] == 493 || app.have_item_list[app.itemIdx] == 494 ) {
                            int tmp1 = ace_soubi_pos_chk2( app, i, 493 );
                            int tmp2 = ace_soubi_pos_chk2( app, i, 494 );
                            if ( soubi_type_tbl[tmp] == 3 && ( ( tmp1 & 0x2 ) != 0 || ( tmp2 & 0x2 ) != 0 ) ||
                                 soubi_type_tbl[tmp] == 4 && ( ( tmp1 & 0x1 ) != 0 || ( tmp2 & 0x1 ) != 0 ) ) {
                                flg = false;
                            }
                        }
                        if ( flg == false ) {
                            app.dialogFlg = 2;
                            dialog( app, RENTALIN.TEXT.no10064 );
                        }
                        else {
                            atk_up_flg = app.have_item_list[app.itemIdx];
                            // Slot types 5 and above, except 9, need scr_hensu[3429 + i*6 +
                            // selOpt] to reach ace_rank_tbl[item - 400]; e.g. i = 2 and selOpt = 1
                            // read index 3442. The item must lie in 400..499.
                            if ( soubi_type_tbl[tmp] >= 5 && soubi_type_tbl[tmp] != 9 && atk_up_flg != 9999 && app.scr_hensu[ 3429 + i * 6 + app.selOpt ] < ace_rank_tbl[atk_up_flg-400] ) {
                                app.dialogFlg = 2;
                                dialog( app, RENTALIN.TEXT.no10065 );
                            }
                            else {
                                if ( soubi_type_tbl[tmp] == 0 || soubi_type_tbl[tmp] == 9 ) {
                                    if ( atk_up_flg != 9999 ) {
                                        // Same packing as in soubi_param_draw: the second byte
                                        // goes to bits 16..23 and the low byte plus 100 to the low
                                        // bits.
                                        atk_up_flg = app.scr_hensu[ 1750 + app.have_item_list[app.itemIdx] ] & 0xff;
                                        atk_up_flg = ( ( app.scr_hensu[ 1750 + app.have_item_list[app.itemIdx] ] >> 8 ) & 0xff ) << 0x10 | ( atk_up_flg & 0xff ) + 100;
                                    }
                                }

                                // Equips, rebuilds the list for the slot, and for slots 3..8 also
                                // calls narabi_top_hensu_set, before closing the list with
                                // kill_menu.
                                item_soubi( app, tmp, atk_up_flg, i, -1, 0 );
                                soubi_list_set( app, i, tmp );
                                if ( tmp >= 3 && tmp < 9 ) narabi_top_hensu_set( app, 1 );
                                if ( uno_event_chk( app ) != 0 && app.show_chr >= app.player_max ) all_stat_add( app, i, 0 );
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.show_equ_sel = 0;
                                app.joy_wait = 5;
                                app.menu_title = RENTALIN.TEXT.no10066;
                                kill_menu();
                            }
                        }
                    }
                    else if ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 0 && chr_soubi_chk2( app, i, app.have_item_list[app.itemIdx] ) != 0 &&
                                app.scr_hensu[ soubi_idx_tbl[tmp] + app.shop_buy_num_list[app.show_chr] ] != app.have_item_list[app.itemIdx]) {
                        app.dialogFlg = 2;
                        dialog( app, RENTALIN.TEXT.no10067 );
                    }
                }
            }
            else {
                // Keeps the old index so that a move by item_csr_ctrl3 (half a page of rows, 2
                // columns) can be detected; the extra jumps below apply only when it did not move.
                atk_up_flg = app.itemIdx;
                item_csr_ctrl3( app, fade_cnt / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
                if ( atk_up_flg == app.itemIdx ) {
                    if ( ( app.joyCnt & 1 ) != 0 ) {
                        // Steps to the same column on the page's last row and then back 2 at a
                        // time until inside the list, e.g. index 1 with 8 per page and 6 entries:
                        // 7 becomes 5.
                        app.itemIdx += fade_cnt - 2;
                        while ( app.itemIdx >= app.have_item_list_max ) app.itemIdx -= 2;
                        if ( app.itemIdx < 0 ) app.itemIdx += 2;
                    }
                    else if ( ( app.joyCnt & 8 ) != 0 ) {
                        // Returns to the page's first row and keeps the column through the parity
                        // of the index.
                        app.itemIdx = app.itemIdxSta + ( app.itemIdx % 2 );
                    }
                    if ( atk_up_flg != app.itemIdx ) snd_req_sub( app, KEY_DIR_10, 1 );
                }
            }
        }

        // atk_up_flg now holds the page start from before the flick, so the cursor can move by the
        // same amount.
        atk_up_flg = app.itemIdxSta;
        flick_ret = menu_flick_ctrl( app, ref app.itemIdxSta, fade_cnt, 0 );	// 慣性がかかって飛ぶ
        if ( flick_ret != 0 ) {
            // A pending jump sets both the start and the cursor and is then cleared to -1;
            // otherwise the cursor shifts with the scroll, e.g. start 0 to 8 moves cursor 3 to 11,
            // and is then clamped to the last entry.
            if ( app.menu_flick_jump_idx >= 0 ) {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                if ( app.menu_flick_jump_csr >= 0 ) {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            }
            else {
                app.itemIdx += ( app.itemIdxSta - atk_up_flg );
            }
            if ( app.itemIdx >= app.have_item_list_max ) app.itemIdx = app.have_item_list_max - 1;
        }
    }

    /// <summary>
    /// Draws the equipment list screen: page indicator, title with a slot icon, the item list, the
    /// description of the highlighted entry, and the stat panel from soubi_param_draw.
    /// </summary>
    void menu_soubi_sub_draw( GameLib app ){
        int tmp, tmp2, i, j;
        int atk_idx_sta = 0;
        // Layout for item_list_draw2; slot types 0 and 9 change the page size to 6, raise the list
        // top by 7 and change two of the spacing arguments.
        int fade_cnt = 8;
        int fade_cnt2 = 80, fade_cnt3, fade_cnt4, fade_cnt5, fade_cnt6, fade_cnt7, fade_cnt8;
        int[] dummy_tbl = new int[8];

        i = app.shop_buy_num_list[app.show_chr];
        if ( i != 1 ) tmp2 = soubi_tbl[app.selEqu];
        else tmp2 = soubi_tbl2[app.selEqu];

        fade_cnt3 = 94;
        fade_cnt4 = fade_cnt2 + 104 + 22;
        fade_cnt5 = 376;
        fade_cnt6 = 72;
        fade_cnt7 = 390;
        fade_cnt8 = 80;
        if ( soubi_type_tbl[tmp2] == 0 || soubi_type_tbl[tmp2] == 9 ) {
            fade_cnt = 6;
            fade_cnt3 = 94;
            fade_cnt4 = fade_cnt2 + 104 + 22 - 7;
            fade_cnt5 = 376;
            fade_cnt6 = 102;
            fade_cnt7 = 390;
            fade_cnt8 = 110;
        }

        // While a flick jump is pending, the indicator shows the destination page with no sideways
        // offset.
        if ( app.menu_flick_jump_idx >= 0 ) {
            page_window_draw( app, 480, fade_cnt2 + 78-2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + fade_cnt - 1 ) / fade_cnt, app.menu_flick_jump_idx / fade_cnt, 0, 960, 1 );
        }
        else {
            page_window_draw( app, 480, fade_cnt2 + 78-2, KEY_DIR_10, KEY_DIR_26, (app.have_item_list_max + fade_cnt - 1 ) / fade_cnt, app.itemIdxSta / fade_cnt, app.menu_pos_add_x, 960, 1 );
        }

        // The title icon starts from the character's item_base_tbl entry and is replaced by slot:
        // type 1 (or types 1 and 2 for character 1) gives 502, slot 5 and above 550, slot 3 and
        // above 503; a remaining 557 becomes 542.
        if ( i != 1 ) {
            tmp = get_item_icon( item_base_tbl[9+i] );
            if ( soubi_type_tbl[soubi_tbl[app.selEqu]] == 1 ) tmp = 502;
            else if ( soubi_tbl[app.selEqu] >= 5 ) tmp = 550;
            else if ( soubi_tbl[app.selEqu] >= 3 ) tmp = 503;
            if ( tmp == 557 ) tmp = 542;
        }
        else {
            tmp = get_item_icon( item_base_tbl[9+i] );
            if ( soubi_type_tbl[soubi_tbl2[app.selEqu]] == 1 || soubi_type_tbl[soubi_tbl2[app.selEqu]] == 2 ) tmp = 502;
            else if ( soubi_tbl2[app.selEqu] >= 5 ) tmp = 550;
            else if ( soubi_tbl2[app.selEqu] >= 3 ) tmp = 503;
            if ( tmp == 557 ) tmp = 542;
        }
        window_draw( app, (int)( KEY_DIR_18 ), fade_cnt2, 896, 76, 1, 0, 100 );
        menu_title_draw( app, (int)(KEY_DIR_4 ), fade_cnt2 - 80, null, tmp );
        window_draw( app, (int)( KEY_DIR_18 ), fade_cnt2 + 104, 896, 352, 1, 0, 100 );

        // Registers the whole screen as the drag area so that flicks anywhere scroll the list.
        drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );
        item_list_draw2( app, fade_cnt3, fade_cnt4, fade_cnt5, fade_cnt6, fade_cnt7, fade_cnt8, app.have_item_list, item_nam_tbl, app.itemIdxSta, fade_cnt, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14, 0 );
        // Page arrows appear only when there is more than one page.
        if ( app.have_item_list_max > fade_cnt ) {
            draw_page_allow( app, fade_cnt2+254, null );	
        }

// ボックスより優先
        if ( app.have_item_list_max <= 0 && app.menu_pos_spd_x == 0 ) {
            __setColor( app, 0xffffff );
            if ( japan ) drawString_sub( app, "選択できるものがありません", 480, fade_cnt2 + 16 + 13, 1 );
            else drawString_sub( app, "No selectable items.", 480, fade_cnt2 + 16 + 13, 1 );
        }
        else if ( app.have_item_list_max > 0 && app.menu_pos_spd_x == 0 ) {
            tmp = app.have_item_list[ app.itemIdx ];
            if ( soubi_type_tbl[tmp2] == 0 || soubi_type_tbl[tmp2] == 9 ) {
                if ( tmp != 9999 ) tmp = ( app.scr_hensu[ 1750 + app.have_item_list[ app.itemIdx ] ] & 0xff ) + 100;
            }
            __setColor( app, 0xffffff );
            setShadowColor( app, 0 );
            if ( tmp != 9999 ) {
                // Only indexes 100..580 are described; other values draw no text.
                if ( tmp >= 100 && tmp < 100+481 ) {
                    for ( j = 0 ; j < 2 ; j++ ) {
                        drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[tmp*2+j] ), KEY_DIR_MOVE, fade_cnt2 + 16 + j * 26, 8 );
                    }
                }
            }
            else {
                // The 9999 entry has a fixed text instead of a two-line description.
                drawString_sub( app, RENTALIN.TEXT.no10068, 480, fade_cnt2 + 16, 9 );
            }
        }
        // The stat panel always uses the character number i, not the list entry.
        soubi_param_draw( app, 106, 536, i );
    }

    /// <summary>
    /// Closes the item list without equipping and restores the slot cursor saved in genCnt by
    /// menu_soubi_sub_init.
    /// </summary>
    void menu_soubi_sub_ret( GameLib app ){
        app.show_equ_sel = 0;
        app.menu_title = RENTALIN.TEXT.no10069;
        app.selEqu = app.genCnt;
        kill_menu();
    }
    
    /// <summary>
    /// Opens the memo screen with two tabs. selOptSta 1 gives focus to the quest list; 0 means the
    /// tab row has focus. The list of tab 0 is built at once through menu_quest_init.
    /// </summary>
    void menu_memo_init( GameLib app ){
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selOpt = 0;
        app.selOptSta = 1;
        sel_ctrl_init( app, 1, app.selOpt, 2 );
        app.menu_title = RENTALIN.TEXT.no10070;
        menu_quest_init( app );
        
        add_menu( menu_memo_ctrl, menu_memo_draw, menu_memo_ret );
    }

    /// <summary>
    /// Switches tabs by touch, by the left and right buttons, or by sel_ctrl while the tab row has
    /// focus; otherwise it hands input to menu_quest_ctrl. A tab change rebuilds the list.
    /// </summary>
    void menu_memo_ctrl( GameLib app ){
        int tmp1;
        int atk_up_flg = 0;
        int tmp2;

        tmp1 = app.selOpt;
        // The touch keys give a tab number after subtracting 1; atk_up_flg records the source of
        // the change, 1 for touch and 2 for buttons, which picks the sound later.
        if ( ( app.joyCnt & 2249 ) == 0 && ( app.joyTrg & ( 0x3L << 0x0f ) ) != 0 ) {
            tmp2 = get_sc_key_idx( app.joyTrg & ( 0x3L << 0x0f ) ) - 1;
            if ( tmp2 != app.selOpt ) {
                app.selOpt = tmp2;
                sel_ctrl_sub_init( app, 1, app.selOpt, 2, 1, 1 );
                atk_up_flg = 1;
            }
        }

        if ( ( app.joyTrg & _KEY_DIR_SELECT ) == 0 && app.menu_pos_add_x == 0 ) {
// 左右のボタン。上下のと被らないように
            if ( Input_GetButtonDown(Input_Button.Left) ) {
                // Wraps around through selMax, so with 2 tabs left from 0 goes to 1.
                app.selOpt--;
                if ( app.selOpt < 0 ) app.selOpt += app.selMax;
                atk_up_flg = 2;
                sel_ctrl_sub_init( app, 1, app.selOpt, app.selMax, 1, 1 );
            }
            else if ( Input_GetButtonDown(Input_Button.Right) ) {
                app.selOpt++;
                if ( app.selOpt >= app.selMax ) app.selOpt = 0;
                atk_up_flg = 2;
                sel_ctrl_sub_init( app, 1, app.selOpt, app.selMax, 1, 1 );
            }
        }

        // Confirming on the tab row, or any tab change, gives focus to the list; otherwise
        // sel_ctrl moves between the tabs.
        if ( app.selOptSta == 0 || atk_up_flg != 0 ) {
            if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || atk_up_flg != 0 ) {
                app.selOptSta = 1;
            }
            else if ( atk_up_flg == 0 ) {
                app.selOpt = sel_ctrl( app );
            }
            // Button changes play KEY_DIR_10 and other changes KEY_DIR_11; selSys follows selOpt,
            // and menu_quest_init reads selSys.
            if ( tmp1 != app.selOpt ) {
                if ( atk_up_flg == 2 ) snd_req_sub( app, KEY_DIR_10, 1 );
                else snd_req_sub( app, KEY_DIR_11, 1 );
                app.selSys = app.selOpt;

                // Both entries are menu_quest_init, which branches on selSys itself, so selSys
                // must be 0 or 1 to index the table.
                Delegate[] table = {
                    menu_quest_init,
                    menu_quest_init
                };
                
                table[app.selSys](app);
            }
        }
        else{
            menu_quest_ctrl( app );
        }
    }
    
    /// <summary>
    /// Draws the two tabs and then the quest list. With menu_memo_jump set, the kept indexes are
    /// swapped in for drawing only and the live ones are put back at the end, so ctrl still sees
    /// its own cursor.
    /// </summary>
    void menu_memo_draw( GameLib app ){
        int sta_itemidx = app.itemIdx;
        int sta_gencnt = app.genCnt;
        int sta_staitemidx = app.itemIdxSta;
        int pos_add_x, col, tmp1, tmp2;
        int bonus_idx = 1;
        int pos_base_x = 480;
        int pos_base_y = 80;

        int[] bonus_tbl = new int[] {514, 516};
        string[] str_tbl = new string[] {RENTALIN.TEXT.no10071, RENTALIN.TEXT.no10072};

        if ( app.menu_memo_jump ) {
            app.itemIdxSta = app.itemIdxStaKeep3;
            app.itemIdx = app.itemIdxKeep3;
            app.genCnt = app.genCntKeep;
        }
        setFont( 0, 18 );

        for ( pos_add_x = 0 ; pos_add_x < 2 ; pos_add_x++ ) {
            tmp1 = pos_base_x + pos_add_x * 106;
            tmp2 = pos_base_y - 80;
            __setColor( app, 0xffffff );
            col = 100;
            // Tab frame pattern: 1508 for the selected tab, 1509 for the others.
            int atk_idx_sta = 1509;
            if ( pos_add_x == app.selOpt ) {
                atk_idx_sta = 1508;
                // The icon colour changes only for the selected tab, with sys_save[31] set and the
                // tab row focused; while a dialog is open, diaTim is used.
                if ( app.sys_save[31] != 0 && app.selOptSta == 0 ) {
                    if ( app.dialogFlg == 0 ) col = icade_col_par_get();
                    else col = icade_col_par_get_sub( 1, app.diaTim );
                }
                __setColor( app, 0xffff00 );
            }

            draw_ptn( app, atk_idx_sta, tmp1, tmp2 );
            draw_ptn_sub2( app, bonus_tbl[pos_add_x], tmp1 + 34, tmp2 + 18, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0 );
            if ( japan ) drawString_sub( app, str_tbl[pos_add_x], tmp1 + 58, tmp2 + 54 + 8, 9 );
            else drawString_sub( app, str_tbl[pos_add_x], tmp1 + 58, tmp2 + 54 + 8 - 2, 9 );
            // Registers each tab box as key 15 or 16 so that it can be touched.
            sys_key_req( 15 + pos_add_x, tmp1, tmp2, 102, 72, 1, 2 );
        }
        setFont( 0, 20 );
        menu_quest_draw( app );
        
        if ( app.menu_memo_jump ) {
            app.itemIdx = sta_itemidx;
            app.genCnt = sta_gencnt;
            app.itemIdxSta = sta_staitemidx;
        }
    }

    /// <summary>
    /// Back from the memo screen: puts the main menu cursor back on selMnu, resets genCnt and pops
    /// the menu.
    /// </summary>
    void menu_memo_ret( GameLib app ){
        app.selOptSta = 0;
        if ( app.selOptSta == 0 ){
            sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.menu_title = RENTALIN.TEXT.no10073;
            kill_menu();
        }
        else{
            menu_quest_ret( app );
            app.selOptSta = 0;
        }
    }

    //!< クエスト一覧を have_item_list に作る: mode 0 はメイン (quest_narabi_tbl[0]), 1 はサブ。
    //!< 受けた (scr_flg[400 + 番号] が 0 以外) クエストだけ、表の順に。2500 からの区切りの番号は入れない
    void set_quest_list( GameLib app, int mode ){
        // The list is always rebuilt from empty, so an out-of-range mode leaves it empty.
        app.have_item_list_max = 0;
        if ( mode < 0 || mode >= quest_narabi_tbl.Length ) return;
        for ( int i = 0 ; i < quest_narabi_tbl[mode].Length ; i++ ) {
            int q = quest_narabi_tbl[mode][i];
            // Skips negative numbers, 2500 and above, and numbers whose flag index would fall past
            // scr_flg; have_item_list must have room for every accepted quest.
            if ( q < 0 || q >= 2500 || 400 + q >= app.scr_flg.Length ) continue;
            if ( app.scr_flg[400 + q] != 0 ) {
                app.have_item_list[app.have_item_list_max++] = (short)q;
            }
        }
    }

    //!< メモのクエスト一覧: カーソル (2 列 6 個で 1 頁, キー 19..24) と決定で説明の窓 (selCurPos)
    void menu_quest_ctrl( GameLib app ){
        int sel_flg = 0;
        // With an empty list neither the cursor nor the window can be used.
        if ( app.have_item_list_max <= 0 ) return;
        // While the window is open every other input is ignored.
        if ( app.selCurPos >= 0 ) {
            //!< 説明の窓は決定で閉じる
            if ( ( app.joyTrg & ( _KEY_DIR_SELECT | _KEY_DIR_0 ) ) != 0 ) {
                snd_req_sub( app, KEY_DIR_11, 1 );
                app.selCurPos = -1;
            }
            return;
        }
        if ( ( app.joyCnt & 2249 ) == 0 && ( app.joyTrg & 0x1F80000L ) != 0 ) {
            // The touched key, offset by 5 and by the page start, gives the entry; a tap past the
            // end of the list is ignored.
            int idx = get_sc_key_idx( app.joyTrg & 0x1F80000L ) - 5 + app.itemIdxSta;
            if ( idx == app.itemIdx ) sel_flg = 1;
            else if ( idx < app.have_item_list_max ) {
                snd_req_sub( app, KEY_DIR_10, 1 );
                app.itemIdx = idx;
            }
        }
        else {
            // 3 rows by 2 columns, 6 entries per page, the page size menu_quest_draw uses.
            item_csr_ctrl3( app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
        }
        if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || sel_flg != 0 ) {
            snd_req_sub( app, KEY_DIR_11, 1 );
            // selCurPos holds the position in the list, not the quest number; menu_quest_draw
            // looks the number up.
            app.selCurPos = (short)app.itemIdx;
        }
    }

    /// <summary>
    /// Draws the quest list of the current tab with 6 entries per page and, when selCurPos is
    /// valid, the description window over a darkened screen.
    /// </summary>
    void menu_quest_draw( GameLib app ){
        int y = 80 + 104 + 22;
        window_draw( app, KEY_DIR_18, 80 + 80, 896, 378, 1, 0, 100 );
        if ( app.have_item_list_max > 0 ) {
            // The two conditional arguments change with list focus (selOptSta) and with whether
            // the window is open.
            item_list_draw2( app, 94, y, 376, 72, 390, 80, app.have_item_list, quest_name_tbl, app.itemIdxSta, 6,
                app.have_item_list_max, 2, app.itemIdx, ( app.selOptSta != 0 ) ? 0 : 1, KEY_DIR_13, 0, ( app.selOptSta != 0 && app.selCurPos < 0 ) ? KEY_DIR_5 : -1, 0 );
            // The page indicator appears only beyond one page; the count rounds up, e.g. 13
            // entries give (13 + 5) / 6 = 3.
            if ( app.have_item_list_max > 6 ) {
                page_window_draw( app, 480, 80 + 78 - 2 + 80, KEY_DIR_10, KEY_DIR_26, ( app.have_item_list_max + 5 ) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960, 1 );
            }
        }
        //!< 説明の窓
        if ( app.selCurPos >= 0 && app.selCurPos < app.have_item_list_max ) {
            int q = app.have_item_list[app.selCurPos];
            // Dims the whole 960x640 screen with half-alpha black under the window.
            fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
            window_draw( app, 146, 140, 668, 300, 1, 0, 100 );
            setFont( 0, 20 );
            __setColor( app, 0xffffff );
            if ( quest_name_tbl != null && q < quest_name_tbl.Length ) drawString_sub( app, quest_name_tbl[q], 480, 170, 1 );
            if ( quest_setumei_tbl != null && q < quest_setumei_tbl.Length ) {
                // Draws every line of the quest's description, 28 pixels apart, starting at y 210.
                for ( int i = 0 ; i < quest_setumei_tbl[q].Length ; i++ ) {
                    drawString_sub( app, get_quest_setumei_chg( app, quest_setumei_tbl[q][i] ), 480, 210 + i * 28, 1 );
                }
            }
            // Registers the full screen as key 14 while the window is open.
            sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
        }
    }

    //!< 戻る: 説明の窓を閉じる。無ければタブに戻る
    void menu_quest_ret( GameLib app ){
        if ( app.selCurPos >= 0 ) {
            app.selCurPos = -1;
        }
        else {
            app.selOptSta = 0;
        }
    }

    //!< 説明の窓 (スクリプト命令): nums[0] のアイテムの説明 2 行 (item_setumei_tbl) を窓 (dialog) に出す。
    //!< nums[0] が負なら閉じる。ofx は横の余白 (窓は画面の中央なので使わない)
    void setSetumeiWinCtrl( GameLib app, int[] nums, int cnt, int ofx ){
        // A zero count or a negative id closes the window by clearing dialogFlg.
        if ( cnt <= 0 || nums[0] < 0 ) {
            app.dialogFlg = 0;
            return;
        }
        int id = nums[0];
        // Ids whose second line would fall past the table are ignored and leave the dialog as it
        // is.
        if ( item_setumei_tbl == null || id * 2 + 1 >= item_setumei_tbl.Length ) return;
        // The second line goes into diaSubStr before dialog is called with the first, e.g. id 7
        // shows entries 14 and 15.
        app.diaSubStr = get_quest_setumei_chg( app, item_setumei_tbl[id * 2 + 1] );
        app.dialogFlg = 2;
        dialog( app, get_quest_setumei_chg( app, item_setumei_tbl[id * 2] ) );
    }

    /// <summary>
    /// Builds the list for the tab in selSys and places the cursor on get_top_quest_no. Both
    /// branches end with the same index handling; the first also resets the list count and cursor
    /// before building.
    /// </summary>
    void menu_quest_init( GameLib app ){
        app.show_quest = (sbyte)app.selSys;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        // -1 means the description window is closed.
        app.selCurPos = -1;

        if ( app.show_quest == 0 ) {
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.have_item_list_max = 0;
            set_quest_list( app, app.selSys );

            app.itemIdx = get_top_quest_no( app );
            // Sets the page start: a negative result puts the cursor on 0; at or past the last
            // entry with more than one entry, the start becomes the last index; otherwise the
            // start is the cursor, e.g. cursor 4 gives start 4, so the start need not be a page
            // boundary.
            if ( app.itemIdx < 0 ) app.itemIdx = 0;
            else if ( app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1 ) app.itemIdxSta = app.have_item_list_max - 1;
            else if ( app.itemIdx >= 1 ) app.itemIdxSta = app.itemIdx;
        }
        else {
            set_quest_list( app, app.selSys );
            app.itemIdxSta = 0;

            app.itemIdx = get_top_quest_no( app );
            if ( app.itemIdx < 0 ) app.itemIdx = 0;
            else if ( app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1 ) app.itemIdxSta = app.have_item_list_max - 1;
            else if ( app.itemIdx >= 1 ) app.itemIdxSta = app.itemIdx;
        }
        // On the sub tab, genCnt counts entries numbered 9000 and above or whose scr_flg[400 + q]
        // equals exactly 1; on the main tab it stays 0.
        app.genCnt = 0;
        app.menu_title = RENTALIN.TEXT.no10074;

        if( app.show_quest == 1 ) {
            for ( int i=0 ; i<app.have_item_list_max ; i++ ) {
                if ( app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 1 ) app.genCnt++;
            }
            app.menu_title = RENTALIN.TEXT.no10075;
        }
        // Resets flick and touch paging so that no jump from the previous list carries over.
        menu_flick_init( app );
        page_window_touch_init( app );
    }
}
