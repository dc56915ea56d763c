/*
 * Handles three jobs for the game system: opening the message history from the message window, a
 * share prompt that grants rewards and opens a share link, and the coroutine that rebuilds the
 * field when a map is entered. twitter_req arms the prompt state in the twitter_req_* fields.
 * twitter_ctrl then advances that state each frame and consumes the frame's input, while
 * twitter_draw renders from the same state. share_url_req routes a confirmed choice to
 * twitter_url_req or line_url_req, which build an escaped query and open it with
 * Application.OpenURL. coroutine_map_res_read runs over several frames: coroutine_pha 1 reloads
 * the map's assets, 2 marks that step done, and 0 marks the end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;

public partial class gameSystem {
    public int coroutine_make_flg;
    /// <summary>
    /// Phase of coroutine_map_res_read. At 1 the coroutine reloads the map assets (only when the
    /// field or plane changed). It sets 2 once that block is passed, so a run started at 2 skips
    /// it. It sets 0 when the whole read is finished.
    /// </summary>
    public int coroutine_pha;
    /// <summary>
    /// Kind of share the prompt was opened for. It picks both the text drawn in twitter_draw and
    /// the reward and share text applied in twitter_ctrl.
    /// </summary>
    int twitter_req_mode;
    /// <summary>
    /// Prompt state: 0 means closed, 1 means the opening zoom (counted in twitter_req_time), and 2
    /// means waiting for a choice. Both twitter_ctrl and twitter_draw switch on it.
    /// </summary>
    int twitter_req_stat;
    /// <summary>
    /// Frames spent in state 1. State 2 starts at 5, and twitter_draw scales the panel by 0.2 per
    /// frame up to that point.
    /// </summary>
    int twitter_req_time;
    /// <summary>
    /// Highlighted choice, kept in 1..2 by the left/right wrap. It indexes twitter_str in
    /// twitter_draw, so 1 is the TWITTER entry and 2 is the LINE entry.
    /// </summary>
    int twitter_sel_idx;


    /// <summary>
    /// twitter_ctrl and twitter_draw never read this; coroutine_map_res_read reads column 0 of row
    /// scr_hensu[260] to decide whether scr_hensu[268] is cleared on map entry.
    /// </summary>
    short[][] map_escape_tbl = System.Array.ConvertAll(new short[100][], _ => new short[4]);		// content not in the project; sized to the indexes read: rows scr_hensu[260] (a map: maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), columns 0..3
    string[] gatya_rare_str_tbl = System.Array.ConvertAll(new string[6], _ => "");		// content not in the project; sized to the indexes read: twitter_req_mode 1..3 + 2; empty strings
    /// <summary>
    /// Read by the daily share text in twitter_ctrl, which formats the entry for scr_hensu[260]
    /// into the share message.
    /// </summary>
    static string[] map_str = System.Array.ConvertAll(new string[100], _ => "");		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)); empty strings

    /// <summary>
    /// Returns 1 on the frame the history view is opened, and 0 otherwise. It returns 0 at once
    /// while no message is shown (scr_msg_idx -1, which gctrl_gchr_init sets on map entry). The
    /// view only opens when none of the listed overlays or scr_hensu[277] states are active.
    /// </summary>
    int rireki_ctrl(GameLib app) {
        if (app.scr_msg_idx == -1) {
            return 0;
        }
        if ((app.scr_flg[177] == 0) && (app.scr_flg[136] != 2)) {
            int key_discretion = 0;
            if (app.rireki_disp_flg == 0
                    && app.yad_plate_flg == 0
                    && app.scr_hensu[277] != 5
                    && app.scr_hensu[301] == 0
                    && app.scr_msg_shop_msg_flg == 0
                    && app.scr_hensu[277] != 8
                    && app.scr_hensu[277] != 9
                    && app.scr_hensu[277] != 4
                    && app.scr_hensu[277] != 10
                    && app.scr_hensu[277] != KEY_DIR_SC_DN
                    ) {

                // Either scr_hensu[276] is 0, or scr_hensu[277] is neither 0 nor 2. Only under
                // that gate is the soft-key label set and the trigger polled.
                if (app.scr_hensu[276] == 0
                        || (app.scr_hensu[277] != 0
                        && app.scr_hensu[277] != 2)) {
                    app.sftKeyChg2=KEY_DIR_27;
                    // The trigger is joyTrg bit 512 or the on-screen history button. It is read
                    // only after every gate above has passed.
                    if ((app.joyTrg & 512L) != 0 || hp_history_btn_chk(1)) {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        rireki_init(app);
                        // When the message wait is 2, any positive uin_cnt is saved into
                        // uin_cnt_copy before uin_cnt is zeroed. A zero or negative count leaves
                        // the earlier copy in place.
                        if (app.scr_msg_wait == 2) {
                            if (app.uin_cnt > 0) {
                                app.uin_cnt_copy = app.uin_cnt;
                            }
                            app.uin_cnt = 0;
                        }
                        else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8){
                            cptDraw_clr(app, app.bup_not_clr);
                        }
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

    bool koukoku_event_after_chk(GameLib app) {
        bool flag = false;
        // True once scr_hensu[KEY_DIR_7] reaches 75 or more, and false below that.
        if (app.scr_hensu[KEY_DIR_7] >= 75) {
            flag = true;
        }
        return flag;
    }

    void obj_set_active(GameLib app,bool active) {
        // The app argument is not used; the flag goes straight to the field manager's map
        // visibility.
        Project3D.FieldManager.MapSetShow(active);
    }


    /// <summary>
    /// Opens the prompt only when sys_save[72] is nonzero; otherwise the call does nothing. It
    /// restarts the zoom timer and puts the highlight back on the first choice, so the prompt never
    /// reopens on a stale state.
    /// </summary>
    void twitter_req(GameLib app, int mode) {
        if (app.sys_save[72] != 0) {
            twitter_req_mode = mode;
            twitter_req_stat = 1;
            twitter_req_time = 0;
            twitter_sel_idx = 1;
            app.not_flip_cnt = 1;
        }
    }

    /// <summary>
    /// Per-frame input and result handling for the share prompt. Each call copies app.joy into
    /// twitter_joy and then zeroes every input field, so nothing after it in the frame sees the
    /// keys. It does this even while the prompt is closed.
    /// </summary>
    void twitter_ctrl(GameLib app) {
        int key_flg = 0;
        int share_flg = 0;
        string str;
        // shop_name and shop_point are indexed by twitter_req_mode - 4. Both hold four entries, so
        // the shop modes must map to 0..3.
        string[] shop_name = { RENTALIN.TEXT.no1431, RENTALIN.TEXT.no1432, RENTALIN.TEXT.no1433, RENTALIN.TEXT.no1434};
        int[] shop_point = { 5, 10, KEY_DIR_1, KEY_DIR_6};

        if (app.mnuFlg == 0) {
            shared_data.key_spr_not_draw = 1;
        }
        switch (twitter_req_stat) {
        case 1:
            twitter_req_time++;
            if (twitter_req_time >= 5) {
                twitter_req_stat = 2;
            }
            break;
        case 2:
            // Direct picks (joyTrg bits 98304) count only while none of the held bits 2249 are
            // down. A direct pick both selects the choice and confirms it in the same frame.
            if ((app.joyCnt & 2249L) == 0) {
                if ((app.joyTrg & 98304L) != 0) {
                    twitter_sel_idx = get_sc_key_idx(app.joyTrg & 98304L);
                    key_flg = 1;
                }
            }
            // SOFT1 closes the prompt with share_flg 1, meaning no share. SELECT or a direct pick
            // gives 1 + twitter_sel_idx, so 2 or 3. Left and right (bits 128 and 64) cycle the
            // highlight, wrapping 1 -> 2 -> 1.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_11, 1);
                share_flg = 1;
            } else
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_flg != 0) {
                snd_req_sub(app, KEY_DIR_11, 1);
                share_flg = 1 + twitter_sel_idx;
            } else if ((app.joyCnt & 128L) != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                twitter_sel_idx--;
                if (twitter_sel_idx <= 0) {
                    twitter_sel_idx = 2;
                }
            } else if ((app.joyCnt & 64L) != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                twitter_sel_idx++;
                if (twitter_sel_idx > 2) {
                    twitter_sel_idx = 1;
                }
            }
            // Any nonzero share_flg closes the prompt. A value of 2 or more shares with mode
            // share_flg - 2; for example, twitter_sel_idx 2 gives share_flg 3 and mode 1.
            if (share_flg >= 1) {
                twitter_req_stat = 0;
                if (app.mnuFlg == 0) {
                    shared_data.key_spr_not_draw = 0;
                }
                if (share_flg >= 2) {
                    // Mode 0 is the daily share. daily_chk(…, 1) both tests and stamps today's
                    // date in the save. When it passes, item 579 is granted before the link opens,
                    // and the dialog naming the item is raised after the link opens.
                    if (twitter_req_mode == 0) {
                        bool do_daily = false;
                        if (daily_chk(app, 1) != 0) {
                            app.item_chk_cnt = 3;
                            item_chk(app, 579, 1);
                            do_daily = true;
                        }
                        str = string.Format(RENTALIN.TEXT.no1435, map_str[app.scr_hensu[260]]);
                        share_url_req(app, share_flg - 2, new string[] { str, RENTALIN.TEXT.no1436 });
                        if (do_daily) {
                            app.dialogFlg = 2;
                            dialog(app, item_nam_tbl[579] + RENTALIN.TEXT.no1437);
                        }
                    } else if (twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.RARE || twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.KADOU_RARE) {
                        // A single rare pull grants 10 points. The share text takes
                        // gatya_rare_str_tbl[mode + 2].
                        kakin_point_add(app, 10, 1);
                        str = string.Format(RENTALIN.TEXT.no1438, gatya_rare_str_tbl[twitter_req_mode - 1 + 2 + 1]);
                        share_url_req(app, share_flg - 2, new string[] { str, RENTALIN.TEXT.no1439 });
                    } else if (twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.RARE_USELST3) {
                        // The points scale with the count: for example, a gatya_rare_cnt of 3
                        // grants 30, and the share text shows that count.
                        kakin_point_add(app, 10 * app.gatya_rare_cnt, 1);
                        str = string.Format(RENTALIN.TEXT.no1440, get_str_small_num(app, app.gatya_rare_cnt, 1));
                        share_url_req(app, share_flg - 2, new string[] { str, RENTALIN.TEXT.no1441 });
                    } else if (twitter_req_mode >= (int)COM_TWITTER_REQ_TYPE.SHOP_SHARE && twitter_req_mode <= (int)COM_TWITTER_REQ_TYPE.SHOP_45TH_SHARE) {
                        // For a shop share, the shop's scr_flg slot is set to 2 and its sys_save
                        // slot to 1. The first 256 bytes of sys_save are written out before the
                        // link opens, so the reward mark persists even if the app is left for the
                        // browser.
                        app.scr_flg[223 + twitter_req_mode - 4] = 2;
                        kakin_point_add(app, shop_point[twitter_req_mode - 4], 1);
                        app.sys_save[77 + twitter_req_mode - 4] = 1;
                        data_idx_save(app, app.sys_save, 0, 0, 256);
                        str = string.Format(RENTALIN.TEXT.no1442, shop_name[twitter_req_mode - 4]);
                        share_url_req(app, share_flg - 2, new string[] { str, RENTALIN.TEXT.no1443 });
                    }
                } else {
                    // Cancelling a shop share puts the shop's scr_flg slot back to 0, undoing the
                    // mark that asked for the share.
                    if (twitter_req_mode >= (int)COM_TWITTER_REQ_TYPE.SHOP_SHARE && twitter_req_mode <= (int)COM_TWITTER_REQ_TYPE.SHOP_45TH_SHARE) {
                        app.scr_flg[223 + twitter_req_mode - 4] = 0;
                    }
                }
            }
            break;
        }
        // twitter_draw restores twitter_joy into app.joy only for the menu check-point draw, so
        // input still reaches that widget while it is cleared for everything else.
        app.twitter_joy = app.joy;
        app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
    }

    /// <summary>
    /// Draws the prompt for the state in twitter_req_stat and draws nothing while it is 0. It also
    /// registers the touch rectangles (sys_key_req) for the choices that get_sc_key_idx reads back
    /// in twitter_ctrl.
    /// </summary>
    void twitter_draw(GameLib app) {
        int index;
        int no;
        int help_mode;
        int base_y = 140;
        int img_x = get_ptn_width(app, 1504);
        int img_y = get_ptn_height(app,1504);
        int help_wide;
        int help_x;
        
        string str;
        string[] twitter_str = { RENTALIN.TEXT.no1444, "TWITTER", "LINE" };
        string[] twitter_cap_str = { RENTALIN.TEXT.no1447,RENTALIN.TEXT.no1448,RENTALIN.TEXT.no1449,RENTALIN.TEXT.no1450};
        int[] twitter_point = { 5, 10, KEY_DIR_1, KEY_DIR_6 };

        switch (twitter_req_stat) {
        case 1:
            fillRectRGB(0, 0, 960, 640, unchecked((int)0xb2000000), 0, 1);
            // The zoom keeps the panel centred on 146 + img_x / 2. For example, with img_x 500 and
            // time 2, x = 146 + 250 - 250*40/100 = 296 at scale 0.4, so the 200-pixel-wide panel
            // still centres at 396.
            if (twitter_req_time < 5) {
                draw_ptn_sub2f(app, 1504, 146 + img_x / 2 - img_x / 2 * twitter_req_time * 20 / 100, base_y + img_y / 2 - img_y / 2 * twitter_req_time * 20 / 100, (float)twitter_req_time * (float)0.2, (float)twitter_req_time * (float)0.2, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            } else {
                draw_ptn_sub2f(app, 1504, 146, base_y, 1, 1, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
            break;
        case 2:
            fillRectRGB(0, 0, 960, 640, unchecked((int)0xb2000000), 0, 1);
            draw_ptn_sub2f(app, 1504, 146, base_y, 1, 1, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            setFont(0, KEY_DIR_6);
            int bx = base_y + KEY_DIR_12;
            // The text lines start at bx and step down by KEY_DIR_10. Each mode leaves some rows
            // empty, and the two closing lines sit at rows 6 and 7 for every mode.
            if (twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.DAILY) {
                drawString_sub(app, RENTALIN.TEXT.no1451, 480, bx, 9);
                drawString_sub(app, RENTALIN.TEXT.no1452, 480, bx + KEY_DIR_10 * 2, 9);
                drawString_sub(app, RENTALIN.TEXT.no1453, 480, bx + KEY_DIR_10 * 3, 9);
            } else if (twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.RARE || twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.KADOU_RARE) {
                drawString_sub(app, RENTALIN.TEXT.no1454, 480, bx, 9);
                str = string.Format(RENTALIN.TEXT.no1455, gatya_rare_str_tbl[twitter_req_mode - 1 + 2 + 1]);
                drawString_sub(app, str, 480, bx + KEY_DIR_10, 9);
                drawString_sub(app, RENTALIN.TEXT.no1456, 480, bx + KEY_DIR_10 * 3, 9);
                drawString_sub(app, RENTALIN.TEXT.no1457, 480, bx + KEY_DIR_10 * 4, 9);
            } else if (twitter_req_mode == (int)COM_TWITTER_REQ_TYPE.RARE_USELST3) {
                drawString_sub(app, RENTALIN.TEXT.no1458, 480, bx, 9);
                str = string.Format(RENTALIN.TEXT.no1459, get_str_small_num(app, app.gatya_rare_cnt, 1));
                drawString_sub(app, str, 480, bx + KEY_DIR_10, 9);
                // In Japanese, the first reward line is drawn as plain text and only the second is
                // formatted. Elsewhere both lines are formatted with the count times 10.
                if (japan) {
                    drawString_sub(app, RENTALIN.TEXT.no1460, 480, bx + KEY_DIR_10 * 3, 9);
                    str = string.Format(RENTALIN.TEXT.no1461, get_str_small_num(app, app.gatya_rare_cnt * 10, 1));
                    drawString_sub(app, str, 480, bx + KEY_DIR_10 * 4, 9);
                } else {
                    str = string.Format(RENTALIN.TEXT.no1460, get_str_small_num(app, app.gatya_rare_cnt * 10, 1));
                    drawString_sub(app, str, 480, bx + KEY_DIR_10 * 3, 9);
                    str = string.Format(RENTALIN.TEXT.no1461, get_str_small_num(app, app.gatya_rare_cnt * 10, 1));
                    drawString_sub(app, str, 480, bx + KEY_DIR_10 * 4, 9);
                }
            }
            drawString_sub(app, RENTALIN.TEXT.no1462, 480, bx + KEY_DIR_10 * 6, 9);
            drawString_sub(app, RENTALIN.TEXT.no1463, 480, bx + KEY_DIR_10 * 7, 9);
            // help_wide is a third of the panel width. help_x centres a third-wide slot on the
            // panel, and outside Japanese it is recentred on x 480 using the LINE icon's width,
            // since that icon is then hidden.
            help_wide = get_ptn_width(app, 1504) / 3;
            help_x = 146 + get_ptn_width(app, 1504) / 2 - get_ptn_width(app, 1504) / 3 / 2;

            if (!japan) {
              help_x = 480 - get_ptn_width(app, KEY_DIR_SC_DN)/2;
            }

            for (int i = 0; i < twitter_str.Length; ++i) {
                // Entry 0 is the prompt caption, not a choice, so the loop starts the buttons at
                // index 1. index = i - 1 then places them from slot 0.
                if (i == 0) {
                    continue;
                }
                __setColor(app, 0xffffff);
                help_mode = 0;
                no = KEY_DIR_2;
                int alpha = 100;
                // The highlight (blinking alpha from icade_col_par_get and a yellow colour) is
                // shown only when sys_save[KEY_DIR_17] is nonzero. Otherwise both choices draw
                // alike.
                if (i == twitter_sel_idx && app.sys_save[KEY_DIR_17] != 0) {
                    help_mode = 0;
                    no |= 16384;
                    alpha = icade_col_par_get();
                    __setColor(app, 0xffff00);
                }
                index = i - 1;
                if (twitter_str[i] == "LINE") {
                    // The LINE icon and its touch area exist only in Japanese, so outside it only
                    // the TWITTER choice can be tapped.
                    if (japan) {
                        sys_key_req(14 + i, help_x - KEY_DIR_26 + index * help_wide, base_y + 242 - KEY_DIR_6, 80, 80, 1, 2);
                        SprReqSub(shared_data.sys_tex_font[KEY_DIR_SC_DN], help_x - KEY_DIR_26 + index * help_wide, base_y + 242 - KEY_DIR_6, 0, 0, 80, 80, 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                    }
                } else if (twitter_str[i] == "TWITTER") {
                    sys_key_req(14 + i, help_x - KEY_DIR_26 + index * help_wide, base_y + 242 - KEY_DIR_6, 80, 80, 1, 2);
                    SprReqSub(shared_data.sys_tex_font[14], help_x - KEY_DIR_26 + index * help_wide, base_y + 242 - KEY_DIR_6, 0, 0, 80, 80, 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                } else {
                    window_draw(app, 212 + i * 220, base_y + 242 - KEY_DIR_6, 186, 70, no, help_mode, 100);
                    sys_key_req(14 + i, 212 + i * 220, base_y + 242 - KEY_DIR_6, 186, 80, 1, 2);
                    drawString_sub(app, twitter_str[i], 302 + i * 220, base_y + 242 - KEY_DIR_6 + (70 - font_size) / 2, 9);
                }
            }
            setFont(0, KEY_DIR_6);
            // The real input is restored only for this draw and zeroed again right after, as
            // twitter_ctrl left it.
            app.joy = app.twitter_joy;
            menu_ckpt_item_draw(app, 0, (int)app.sys_save[149] * 864, 542, 2, 0, 8);
            app.joy = 0;

            break;
        }
        return;
    }

    /// <summary>
    /// Joins the escaped parts with the no1467 separator, appends an escaped language-specific
    /// tail, and puts the whole string into the {0} slot of the no1466 template before opening it.
    /// </summary>
    void twitter_url_req(GameLib app, params string[] para) {
        string url = RENTALIN.TEXT.no1466;
        StringBuilder sb = new StringBuilder();
        string opened;
        for (int i = 0; i < para.Length; ++i) {
            if (i > 0) {
                sb.Append(RENTALIN.TEXT.no1467);
            }
            sb.Append(WWW.EscapeURL(para[i]));
        }
        if (japan) {
            sb.Append(WWW.EscapeURL(RENTALIN.TEXT.no1468));
        }
        else {
            sb.Append(WWW.EscapeURL(RENTALIN.TEXT.no1469));
        }
        opened = string.Format(url, sb.ToString());
        Application.OpenURL(opened);
    }

    /// <summary>
    /// Same build as twitter_url_req, but each part first has two substrings replaced and is
    /// escaped as UTF-8 explicitly. The tail is also escaped as UTF-8.
    /// </summary>
    void line_url_req(GameLib app, params string[] para) {
        string url = RENTALIN.TEXT.no1470;
        StringBuilder sb = new StringBuilder();
        {
            for (int i = 0; i < para.Length; ++i) {
                if (i > 0) {
                    sb.Append(RENTALIN.TEXT.no1471);
                }
                string bufer = para[i];
                // Both replacements run before escaping, so they match the raw text and not its
                // escaped form.
                bufer=bufer.Replace(RENTALIN.TEXT.no1472,RENTALIN.TEXT.no1473);
                bufer=bufer.Replace(RENTALIN.TEXT.no1474,RENTALIN.TEXT.no1475);
                sb.Append(WWW.EscapeURL(bufer, System.Text.Encoding.UTF8));
            }
        }
        if (japan) {
            sb.Append(WWW.EscapeURL(RENTALIN.TEXT.no1476, System.Text.Encoding.UTF8));
        }
        else {
            sb.Append(WWW.EscapeURL(RENTALIN.TEXT.no1477, System.Text.Encoding.UTF8));
        }
        string opened = string.Format(url, sb.ToString());
        Application.OpenURL(opened);
    }

    void share_url_req(GameLib app, int mode, params string[] para) {
        // Only SHARE_TYPE.TWITTER goes to the first builder; every other mode value opens the LINE
        // link.
        if (mode == (int)SHARE_TYPE.TWITTER) {
            twitter_url_req(app, para);
        } else {
            line_url_req(app, para);
        }
    }

    /// <summary>
    /// Returns 1 when no daily share is stored yet (stored year 0) or when at least a whole day has
    /// passed since the stored date; otherwise it returns 0. With a nonzero mode, a 1 also stores
    /// today's date and writes the save.
    /// </summary>
    int daily_chk(GameLib app,int mode) {
        int year;
        int month;
        int day;
        int flag = 0;
        int old_year;
        int old_month;
        int old_day;
        DateTime dt_now = DateTime.Now;

        year = dt_now.Year;
        month = dt_now.Month;
        day = dt_now.Day;
        old_year = bdat_get(app, app.sys_save, (int)SYS_SAVE_IDX.TWIYTTER_DAILY_YEAR, 2);
        old_month = app.sys_save[(int)SYS_SAVE_IDX.TWIYTTER_DAILY_MONTH];
        old_day = app.sys_save[(int)SYS_SAVE_IDX.TWIYTTER_DAILY_DAY];
        if (old_year != 0) {
            DateTime dt_old = new DateTime(old_year, old_month, old_day);
            // The stored date counts from midnight while now carries the clock time. For example,
            // stored day D and now D+1 at 00:10 gives Days 1, which passes; any time on day D
            // itself gives 0.
            if ((dt_now - dt_old).Days >= 1) {
                flag = 1;
            }
        } else {
            flag = 1;
        }
        if (flag != 0 && mode != 0) {
            // The year takes two bytes through bdat_set, and month and day one sbyte each. The
            // same first 256 bytes of sys_save are then written out.
            bdat_set(app, app.sys_save, (int)SYS_SAVE_IDX.TWIYTTER_DAILY_YEAR, (short)year, 2);
            app.sys_save[(int)SYS_SAVE_IDX.TWIYTTER_DAILY_MONTH] = (sbyte)month;
            app.sys_save[(int)SYS_SAVE_IDX.TWIYTTER_DAILY_DAY] = (sbyte)day;
            data_idx_save(app, app.sys_save, 0, 0, 256);
        }
        return flag;
    }

    /// <summary>
    /// The map-entry read, run as a coroutine. Each step is followed by a collection, an unload of
    /// unused assets and a one-frame yield, which spreads the loading over frames. It ends with
    /// coroutine_pha 0.
    /// </summary>
    public IEnumerator coroutine_map_res_read(GameLib app) {
        int scr_size = 0;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // The 3D field begins here, on every path of the read (phase 2 and a re-read of the same map
        // included): its manager and tile map, once, and the field camera on the game's "Main Camera",
        // which gets the sight vignette as it gets the script's image effects (GetCamera). The map
        // props of a battle fought before (FieldManager.CreateBattleMapObject) go now.
        Project3D.FieldManager.Init();
        Project3D.FieldManager.SetMapObject();
        if (Project3D.FieldManager.Camera == null) {
            GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            Project3D.FieldManager.SetCamera(Glb.Wk.base_camera);
        }
        Project3D.FieldManager.OnBattleEnd();

        // The asset reload runs only when the caller set phase 1. Everything after the block runs
        // for both phase 1 and phase 2.
        if (coroutine_pha == 1){

            // The heavy reload happens only when scr_hensu[299] (field) or scr_hensu[300] (plane)
            // differs from the loaded fldNum / plaNum. Re-entering the same map only rebuilds the
            // fonts when map_op_del_flg asks for it.
            if ((app.fldNum != app.scr_hensu[299])||(app.plaNum != app.scr_hensu[300])){

                if (app.scr_hensu[299] <= 0){
                                // The put size is the screen size in 60-pixel cells, rounded up: a
                                // 960x640 screen gives (960+59)/60 = 16 by (640+59)/60 = 11. The
                                // world (0 or below) differs only in its mini-map size.
                                app.map_put_size_x = (short)((screen_width + 59)/60);
                                app.map_put_size_y = (short)((screen_height + 59)/60);
                                app.map_cel_size = (short)60;
                                app.map_cel_line_x = (short)((screen_width + 59)/60);
                                app.mini_map_put_size_x = (short)KEY_DIR_10;
                                app.mini_map_put_size_y = (short)KEY_DIR_10;
                } else {
                                app.map_put_size_x = (short)((screen_width + 59)/60);
                                app.map_put_size_y = (short)((screen_height + 59)/60);
                                app.map_cel_size = (short)60;
                                app.map_cel_line_x = (short)((screen_width + 59)/60);
                                app.mini_map_put_size_x = (short)KEY_DIR_SHARP;
                                app.mini_map_put_size_y = (short)KEY_DIR_SHARP;
                }

                mov_yuka_chk_init(app);

                app.enco_chk_flg = 0;

                // With the field manager on, all draw and focus pauses are lifted and the cameras
                // are enabled. Any exception from the name-input or battle-camera calls is
                // swallowed so the read goes on.
                if (GSYS.FieldManagerOn !=0) {
                    GSYS.draw_pause_camera = 0;
                    GSYS.draw_pause = 0;
                    GSYS.focus_pause = 0;
                    if (Glb.Wk.game_system!=null){
                        g2d_camera_enable(-2);

                        camera.enabled = true;
                    }

                    try{
                        NameInput.ShowFlag = true;

                        if (app.gamPha != KEY_DIR_25) {
                            btl_camera_enable(app, true);
                        }

                    } catch (Exception){}
                }

                

                Project3D.FieldManager.TransistMap(chk_load_map(app,app.scr_hensu[299]),0.0f,0.0f,0.0f);

                // Field objects 0..199 match the 200 character slots that gctrl_gchr_init later
                // resets. The ids from 5000 up to 5000 + KEY_DIR_16 - 1 are cleared as well.
                for (int i = 0; i < 200; ++i)
                {
                    Project3D.FieldManager.DeleteObject(i);
                }

                for (int i = 0; i < KEY_DIR_16; ++i )
                {
                    Project3D.FieldManager.DeleteObject(i + 5000);
                }


                if (app.scr_hensu[299] <= 0){
                    obj_set_active(app,false);
                }

                light_obj_set(app);
                gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);

                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                Resources.UnloadUnusedAssets();
                yield return 0;
                
				map_emy_tbl_get(app,app.scr_hensu[299],app.scr_hensu[300]);

                // The ids are stored only after the tables are loaded, so a later entry with the
                // same ids takes the short path.
                app.fldNum = (sbyte)app.scr_hensu[299];
                app.plaNum = (sbyte)app.scr_hensu[300];

                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                Resources.UnloadUnusedAssets();
                yield return 0;

                // Maps 0 and below use font size 32; every other map uses 64.
                if (app.scr_hensu[299] <= 0 && app.scr_hensu[299] != 99) {
                    char_font_set(app, 32);
                } else {
                    char_font_set(app, 64);
                }
                app.map_op_del_flg = false;
            } else {
                if (app.map_op_del_flg) {
                    if (app.scr_hensu[299] <= 0 && app.scr_hensu[299] != 99) {
                        char_font_set(app, 32);
                    } else {
                        char_font_set(app, 64);
                    }
                    ply_speed = 1f;
                    app.map_op_del_flg = false;
                }
            }

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            Resources.UnloadUnusedAssets();
            yield return 0;
            image_ptn_set_name_png(app, RENTALIN.TEXT.no1562, 0, null, -1, 2, 120);

            System.GC.WaitForPendingFinalizers();
            Resources.UnloadUnusedAssets();
            yield return 0;
            image_ptn_set_name_png(app, RENTALIN.TEXT.no1563, 12, null, -1, 20, 120);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            Resources.UnloadUnusedAssets();
            yield return 0;

            map_chr_img_set2(app, app.scr_hensu[299]);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;

        }

        // Marks the reload as done before the rest of the read, so later steps see phase 2 whether
        // or not the reload ran.
        coroutine_pha = 2;

        // Packs field and plane as field * 4 + plane; for example, field 3 plane 1 gives 13. It is
        // later copied to OldmapNum.
        app.mapNum = (int)((app.scr_hensu[299]<<2)+app.scr_hensu[300]);
        gctrl_gchr_init(app);
        gchr_init(app);
        // A new game (new_game_flg, set where the name entry ends and kept until the player's first spawn) has
        // its opening once: system event 4 (iniMesFlg 1) on the first frame the player stands on the field.
        if (app.new_game_flg != 0) {
            app.iniMesFlg = 1;
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // Script data is built in app.scr_data in two parts: the common file (index 0) from offset
        // 0, then the map's file (field + 1) appended at scr_size. Korean first tries a named
        // record and falls back to file_read when that returns 0 or less.
        string buff = string.Format(RENTALIN.TEXT.no1564, japan ? "mstr" : "emstr", 0);
        {
            bool success = false;
            int size_add = 0;
            if (CHK_GSYS.getLanguage() == GameLib.LANGUAGE_TYPE.L_KOREAN) {
                if ((size_add = getRecordName(app, buff + RENTALIN.TEXT.no1565, app.scr_data, app.scr_data.Length, 0)) > 0) {
                    success = true;
                    scr_size = size_add;
                }
            }
            if (!success) {
                scr_size = file_read(buff, app.scr_data, 0, app.scr_data.Length, 1);
            }
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // A map id of 999 gets no map script or scr_init and only has scr_hensu[6] cleared. The
        // same 999 guard keeps map_escape_tbl from being indexed below.
        if (app.scr_hensu[260] != 999)
        {
			int buffer_Aa_flg = 0;
			int size_add = 0;
			buff = string.Format(RENTALIN.TEXT.no1566, japan ? "mstr" : "emstr", app.scr_hensu[299] + 1);
			if (CHK_GSYS.getLanguage() == GameLib.LANGUAGE_TYPE.L_KOREAN) {
				if ((size_add = getRecordName(app, buff + RENTALIN.TEXT.no1567, app.scr_data, app.scr_data.Length, scr_size)) > 0) {
					buffer_Aa_flg = 1;
					scr_size += size_add;
				}
			}
			if (buffer_Aa_flg == 0) {
				scr_size += file_read(buff, app.scr_data, scr_size, app.scr_data.Length, 1);
			}

            // scr_init runs over the combined length of both files.
            scr_init(app,0,scr_size);
            app.scr_hensu[0] = 3;
        }
        else
        {
            app.scr_hensu[6] = 0;
        }

        effect_work_init();

        app.air_ship_ofy = 0;
        app.air_ship_addy = 0;
        app.submarine_flg = 0;
        Velroren.SndDrv.snd_req_wait = KEY_DIR_6;
        // A pending scr_flg[62] applies only on the world (0 or below): it sets the airship
        // offset, clears itself, refreshes scr_flg[KEY_DIR_23] from airship_typ_get and, for state
        // 3 of scr_flg[KEY_DIR_ANA_ALL4], starts effect 9998 and clears that flag.
        if (app.scr_flg[62] != 0)
        {
            if (app.scr_hensu[299] <= 0)
            {
                app.air_ship_ofy = 96;
                app.scr_flg[62] = 0;

                app.scr_flg[KEY_DIR_23] = (sbyte)airship_typ_get(app);
                app.scr_flg[58] = 0;
                if (app.scr_flg[KEY_DIR_ANA_ALL4] == 3)
                {
                    efe_set(app, 11, 4, 9998, 9998, 0);
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
            }
        }

        // On map 0, ship types 1 and 2 both clear scr_flg[58] and scr_flg[KEY_SENSOR_INIT]; only
        // type 2 also lifts the ship by 96.
        if (app.scr_hensu[299] == 0)
        {
            if ((app.scr_flg[KEY_DIR_23] == 1))
            {
                app.scr_flg[KEY_SENSOR_INIT] = 0;
                app.scr_flg[58] = 0;
            }
            else if (app.scr_flg[KEY_DIR_23] == 2)
            {
                app.scr_flg[58] = 0;
                app.scr_flg[KEY_SENSOR_INIT] = 0;

                app.air_ship_ofy = 96;
            }
        }

        // A continue keeps the raised offset for ship types 2 and 5. A set scr_flg[60] also
        // suppresses the map name.
        if (app.continue_flg != 0)
        {
            if (app.scr_flg[KEY_DIR_23] == 2|| app.scr_flg[KEY_DIR_23] == 5)
            {
                app.air_ship_ofy = 96;
            }

            if (app.scr_flg[60] != 0)
            {
                app.map_name_cancel = 1;
            }
        }
        GSYS.ev_suspend_resume_flg = 0;


        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // A fresh entry zeroes scr_hensu[100 .. 100+KEY_DIR_6-1], but keeps the first two when
        // niku_reset_cancel_flg is set; that flag is cleared at the end of the read. A continue
        // instead may roll scr_hensu[310] as srnd % 4 + 1.
        if (app.continue_flg == 0)
        {
            for (int i = 0; i < KEY_DIR_6; ++i)
            {
                if ((app.niku_reset_cancel_flg != 0) && (i < 2))
                {
                    continue;
                }
                app.scr_hensu[100 + i] = 0;
            }
            app.encounter_init_flg = 1;

            app.scr_hensu[763] = 0;
            app.scr_hensu[176] = 0; 
            sp_chr_init(app);
        }
        else
        {
            // The roll needs scr_hensu[310] and scr_hensu[1094] at 0 and scr_hensu[1106] in 0..3.
            if ((app.scr_hensu[310] == 0)&&(app.scr_hensu[1094] == 0) && (app.scr_hensu[1106] >= 0) && ((app.scr_hensu[1106] + 1) < 5)) {
                app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
            }
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        app.scr_hensu[261] = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.map_rewrite_flg = 1;

        app.joy_wait = 8;

        app.map_effect_mode = 0;

        app.null_parts_map_num = app.scr_hensu[299];
        int idx = app.scr_hensu[300];

        app.OldmapNum = app.mapNum;

        // Only the low four bits of the plane pick the pattern, stop, warp and height tables. For
        // example, a plane of 17 reads table 1.
        idx &= 0x0f;
        gctrl_map_ptn_tbl_get(app,app.scr_hensu[299],idx);
        map_ex_ptn_tbl_get(app, app.scr_hensu[299], idx);
        app.scr_min_x = app.scr_min_y = 0;
        // The scroll limits are in pixels at 60 per cell; a map 40 cells wide stops at 2400.
        app.scr_max_x = app.map_size_x * 60;
        app.scr_max_y = app.map_size_y * 60;


        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        // scr_hensu[290] at 0 uses one full-screen view. Any other value splits the screen into
        // two views, each half as wide. For a 960 screen that is 16 columns -> (16+1)>>1 = 8
        // columns and 480 pixels per view, with the second view starting at x 480.
        if (app.scr_hensu[290] == 0) {
            gctrl_v2_scr_data_set(app, 0,
                                     app.scr_hensu[3701],
                                     0, 0,
                                     (short)((screen_width + 59)/60),
                                     (short)((screen_height + 59)/60),
                                     screen_width,
                                     screen_height);
            gctrl_v2_scr_stop_set(app, 0,
                                   app.scr_min_x, app.scr_min_y,
                                   app.scr_max_x, app.scr_max_y);
        } else {
            v2_scr_cnt_set(app, 1);
            gctrl_v2_scr_data_set(app, 0,
                                     0,
                                     0, 0,
                                     (short)(((int)(screen_width + 59)/60 + 1)>>1),
                                     (short)((screen_height + 59)/60),
                                     screen_width>>1,
                                     screen_height);
            gctrl_v2_scr_stop_set(app, 0,
                                   app.scr_min_x, app.scr_min_y,
                                   app.scr_max_x, app.scr_max_y);
            gctrl_v2_scr_data_set(app, 1,
                                     1,
                                     (int)screen_width>>1, 0,
                                     (short)(((int)(screen_width + 59)/60 + 1)>>1),
                                     (short)((screen_height + 59)/60),
                                     screen_width>>1,
                                     screen_height);
            gctrl_v2_scr_stop_set(app, 1,
                                   app.scr_min_x, app.scr_min_y,
                                   app.scr_max_x, app.scr_max_y);
        }
        gctrl_v2_scr_push(app, 0);

        gctrl_map_height_get(app, app.scr_hensu[299], idx);

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        Resources.UnloadUnusedAssets();
        yield return 0;

        gctrl_map_stop_get(app, app.scr_hensu[299], idx);

        // The warp data just read is handed to the 3D field with the cell size, so its warps line
        // up with the 2D cells.
        gctrl_map_worp_get(app, app.scr_hensu[299], idx);
        Project3D.FieldManager.SetWarp(app.worp_x, app.worp_y, app.worp_target_atr_size_x, app.worp_target_atr_size_y, app.map_cel_size, app.worp_chr_cnt);

        app.map_scroll_hosei_flg = 1;

        emy_data_init(app, 0);
        emy_pos_area_init(app);

        // scr_flg[60] carries over into scr_flg[59] as 0 -> 0, 1 -> 1 and any other value -> 3,
        // and is then cleared so it applies once.
        if (app.scr_flg[60] == 0){
            app.scr_flg[59] = 0;
        } 
        else {
            if (app.scr_flg[60] == 1){
                app.scr_flg[59] = 1;
            }
            else{
                app.scr_flg[59] = 3;
            }
            app.scr_flg[60] = 0;
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;

        app.scr_btl_field = -1;
        app.btbg_kousei_tbl_sub_idx = 0;
        map_name_chk(app, app.scr_hensu[260]);
        map_name_floor_chk(app, app.scr_hensu[260]);

        // Values of 2 and above start an effect (9999 for 4 and 9998 otherwise) and are then
        // cleared.
        if (app.scr_flg[KEY_DIR_ANA_ALL4] >= 2)
        {
            if (app.scr_flg[KEY_DIR_ANA_ALL4] == 4)
            {
                efe_set(app, 11, 4, 9999, 9999, 0);
            }
            else
            {
                efe_set(app, 11, 4, 9998, 9998, 0);
            }
            app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
        }

        // The 999 test comes first, so the && short-circuit never indexes the 100-row
        // map_escape_tbl with 999.
        if ((app.scr_hensu[260] != 999)&&(map_escape_tbl[app.scr_hensu[260]][0] != 9999))
        {
            app.scr_hensu[268] = 0;
        }

        app.niku_reset_cancel_flg = 0;
        btl_wait_jyoken_reset(app);
        btl_eve_work_init(app);
        cock_half_wait_init(app);
        map_top_obj_init(app);

        // The phase is cleared before the last cleanup, so the coroutine reads as finished even
        // though its last steps run without a yield.
        coroutine_pha = 0;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
		// scr_hensu[1094] and scr_hensu[1096] are raised to 0 if negative, so no negative value
		// leaves the map read.
		if (app.scr_hensu[1094] < 0) {
			app.scr_hensu[1094] = 0;
		}
		if (app.scr_hensu[1096] < 0) {
			app.scr_hensu[1096] = 0;
		}
    }

    /// <summary>
    /// On entering a map: the per-battler delays of follow-up hits (btl_req_wait_time and their
    /// marks) and the command menu slide are cleared, so no battle wait carries over.
    /// </summary>
    void btl_wait_jyoken_reset(GameLib app)
    {
        // btl_req_wait_time_chk is indexed with the same i, so it must be at least as long as
        // btl_req_wait_time.
        for (int i = 0; i < app.btl_req_wait_time.Length; i++)
        {
            app.btl_req_wait_time[i] = 0;
            app.btl_req_wait_time_chk[i] = false;
        }
        app.btl_menu_move_time = 0;
        app.btl_menu_move_set_time = 0;
        app.btl_menu_move_set_flg = false;
    }

    /// <summary>
    /// On entering a map: the work of a battle started by an event is cleared (surprise state of a
    /// symbol encounter, retry, result and end marks, conversation), so the next battle
    /// starts clean.
    /// </summary>
    void btl_eve_work_init(GameLib app)
    {
        app.symbol_sensei_flg = 0;
        app.btl_retry_flg = 0;
        app.btl_result_flg = false;
        app.result_start_flg = false;
        app.btl_end_flg = false;
        app.btl_start_mov = false;
        app.kaiwa_flg = false;
    }

    // Map id of the 3D field for map map_no (FieldManager.TransistMap): the map number itself; for the world (0 or below), whose 3D map the read hides (obj_set_active), map 0, the one FieldManager.Init loads.
    int chk_load_map(GameLib app, short map_no) {
        return (map_no > 0) ? map_no : 0;
    }

    // Map entry: the objects of slots 0..199 were deleted (coroutine_map_res_read), so every slot
    // loses its model and image and is made again (gchr_model_make); no page, path, footprint or
    // left-over warp parameter of the old map carries over. gchr_init then clears the characters.
    void gctrl_gchr_init(GameLib app) {
        for (int i = 0; i < 200; i++) {
            app.gchr_image[i] = -1;
            app.gchr_load[i] = -1;
            app.gchr_image_num[i] = 0;
            app.gchr_char_type[i] = 0;
            app.gchr_hp[i] = 0;
            app.gchr_alpha[i] = 100;
            scr_chr_tbl_made[i] = false;
        }
        // Dropping the script pages and the gosub depth means no call stack from the old map's
        // script survives. scr_msg_idx -1 keeps rireki_ctrl returning 0 until the new map shows a
        // message.
        scr_pages = null;
        scr_gosub_sp = 0;
        app.scr_msg_idx = -1;
        app.scr_msg_wait = 0;
        app.makParCnt = 0;
        app.chrMakChk = true;
        FootPrint._list.Clear();
        foot_print_cell = -1;
    }
}
