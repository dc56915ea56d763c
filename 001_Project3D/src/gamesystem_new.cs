using System;
using UnityEngine;
using Random = System.Random;

public partial class gameSystem
{
    private void chr_skill_draw(gameSystem.GameLib app, int m_mode)
    {
        int num1 = 80;
        int num3;
        int num5 = 0;
        int num14 = 0;
        int num15 = 0;
        int num16 = 1;
        int num17 = 8;
        int num18 = 0;
        this.__setColor(app, 16777215);
        if (m_mode == 1)
        {
            // In battle mode the character comes from the head of the action queue. Otherwise it
            // comes from the character tab being shown.
            num3 = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
            num1 = 10;
            num5 = 17;
            int ptnHeight1 = this.get_ptn_height(app, 657);
            int ptnWidth1 = this.get_ptn_width(app, 658);
            int num6 = 490;
            this.draw_ptn_sub2f(app, 657, 18, num1 - 10, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 658, 18, num1 - 10 + ptnHeight1, 1f, (float)(num6 - ptnHeight1 * 2) / (float)this.get_ptn_height(app, 658), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 659, 18, num1 - 10 + num6 - ptnHeight1, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            // The frame is built as a nine-slice: corner pieces are kept at size and edge pieces
            // are scaled. The top and bottom edges are split into two halves around a centre piece
            // at x 480, and the halves use num7 / 2 in integer division.
            int num7 = 924 - ptnWidth1 * 2;
            this.draw_ptn_sub2f(app, 668, 18 + ptnWidth1, num1 - 10, (float)(num7 / 2) / (float)this.get_ptn_width(app, 668), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 666, 18 + ptnWidth1 + num7 / 2, num1 - 10, (float)(num7 / 2) / (float)this.get_ptn_width(app, 666), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 667, 480 - this.get_ptn_width(app, 667) / 2, num1 - 10, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 669, 18 + ptnWidth1, num1 - 10 + ptnHeight1, (float)num7 / (float)this.get_ptn_width(app, 669), (float)(num6 - ptnHeight1 * 2) / (float)this.get_ptn_height(app, 669), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 660, 18 + ptnWidth1, num1 - 10 + num6 - this.get_ptn_height(app, 660), (float)(num7 / 2) / (float)this.get_ptn_width(app, 660), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 662, 18 + ptnWidth1 + num7 / 2, num1 - 10 + num6 - this.get_ptn_height(app, 660), (float)(num7 / 2) / (float)this.get_ptn_width(app, 662), 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 661, 480 - this.get_ptn_width(app, 661) / 2, num1 - 10 + num6 - this.get_ptn_height(app, 660), 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 665, 942 - ptnWidth1, num1 - 10, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 664, 942 - ptnWidth1, num1 - 10 + ptnHeight1, 1f, (float)(num6 - ptnHeight1 * 2) / (float)this.get_ptn_height(app, 664), 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn_sub2f(app, 663, 942 - ptnWidth1, num1 - 10 + num6 - ptnHeight1, 1f, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.setFont(0, 20);
        }
        else
        {
            num3 = app.scr_hensu[269 + app.show_chr];
            this.draw_chara_tab(app, app.selSys == 2, 28);
        }
        if (app.skill_sort_flg != 0)
            this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
        this.window_draw(app, 32, num1, 896, 76, 1, 0, 100);
        if (m_mode == 1)
            this.window_draw(app, 32, num1 + 104, 896, 378 - num5, 1, 0, 100);
        else
            this.window_draw(app, 32, num1 + 104, 896, 352 - num5, 1, 0, 100);
        // num16 selects the list layout, num17 is the number of items per page, and num15 = 0
        // turns the cursor off. Menu flag bit 8192 also turns the cursor off.
        if (m_mode == 0 || m_mode == 1)
        {
            num15 = 1;
            if (m_mode == 0)
            {
                num16 = 2;
                if (((int)app.mnuFlg & 8192) != 0)
                    num15 = 0;
            }
            else if (m_mode == 1)
            {
                num18 = 1;
                if (app.item_show_mode == 6)
                {
                    num16 = 11;
                    num17 = 3;
                }
                else if (app.selBtl == 1)
                    num16 = 2;
                num14 = 0;
            }
        }
        else if (m_mode == 4)
        {
            num17 = 8;
            num16 = 3;
            if (app.selSys == 2)
            {
                num16 = 11;
                num17 = 6;
            }
            num14 = 0;
            num15 = 1;
            if (((int)app.mnuFlg & 8192) != 0)
                num15 = 0;
        }
        else if (m_mode == 14)
        {
            num16 = 10;
            num17 = 6;
            num15 = 1;
        }
        else if (m_mode == 15)
        {
            num16 = 18;
            num17 = 8;
            num15 = 1;
        }
        if (m_mode != 1)
            this.menu_title_draw(app, 18, num1 - 80, (int[])null, 505);
        if ((m_mode != 4 || app.selSys < 2) && (m_mode != 14 && (m_mode != 1 || app.selBtl != 4)))
        {
            // Page count is the number of items divided by items per page, rounded up. For
            // example, 17 items at 8 per page give 3 pages, and index 9 falls on page 1. While a
            // flick jump is pending, its target index decides the page shown.
            if (app.menu_flick_jump_idx >= 0)
                this.page_window_draw(app, 480, num1 + 78 - 2 + num14, 24, 40, (app.have_item_list_max + num17 - 1) / num17, app.menu_flick_jump_idx / num17, 0, 960, 1);
            else
                this.page_window_draw(app, 480, num1 + 78 - 2 + num14, 24, 40, (app.have_item_list_max + num17 - 1) / num17, app.itemIdxSta / num17, app.menu_pos_add_x, 960, 1);
        }
        this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // The empty-list text is drawn only once horizontal scrolling has stopped.
        if (app.have_item_list_max <= 0 && app.menu_pos_spd_x == 0 && (m_mode != 4 && app.selSys == 1 || m_mode == 4 && (num16 != 11 && num16 != 10 || app.have_item_list[app.itemIdx] != 0)))
        {
            this.__setColor(app, 16777215);
            this.setShadowColor(app, 0);
            this.setFont(0, 19);
            if (gameSystem.japan)
                this.drawString_sub(app, "選択できるものがありません", 480, num1 + 16 + 13, 1);
            else
                this.drawString_sub(app, "No selectable items.", 480, num1 + 16 + 13, 1);
            this.setFont(0, 20);
        }
        if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0 && (m_mode != 4 && app.selSys == 1 || m_mode == 4 && (num16 != 11 && num16 != 10 || app.have_item_list[app.itemIdx] != 0)))
        {
            this.__setColor(app, 16777215);
            this.setShadowColor(app, 0);
            // While sorting, the list and the description both come from shop_buy_num_list instead
            // of have_item_list. A negative entry has no description.
            if (app.skill_sort_flg == 0)
            {
                if (app.have_item_list[app.itemIdx] >= 0)
                {
                    this.setFont(0, 19);
                    // Each skill has two description lines, at skill_setumei_tbl[skill * 2] and
                    // [skill * 2 + 1].
                    for (int num2 = 0; num2 < 2; ++num2)
                        this.drawString_sub(app, this.skl_setumei_chk(app, num3, gameSystem.skill_setumei_tbl[app.have_item_list[app.itemIdx] * 2 + num2], app.have_item_list[app.itemIdx]), 49, num1 + 16 + num14 + num2 * 26, 8);
                    this.setFont(0, 20);
                }
            }
            else if (app.shop_buy_num_list[app.itemIdx] >= 0)
            {
                this.setFont(0, 19);
                for (int num2 = 0; num2 < 2; ++num2)
                    this.drawString_sub(app, this.skl_setumei_chk(app, num3, gameSystem.skill_setumei_tbl[app.shop_buy_num_list[app.itemIdx] * 2 + num2], app.shop_buy_num_list[app.itemIdx]), 49, num1 + 16 + num14 + num2 * 26, 8);
                this.setFont(0, 20);
            }
        }
        // List state: 2 means the cursor is off and 1 means the selection is inactive.
        int num4 = 0;
        if (num15 == 0)
            num4 = 2;
        else if (m_mode != 4 && m_mode != 14 && app.selSys != 1 || m_mode == 0 && app.selBtl != 0 || m_mode == 14 && app.selOptSta != 0)
            num4 = 1;
        if (m_mode == 1 && app.selBtl == 4)
        {
            if (num16 == 11)
                this.item_list_draw2(app, 86, 312, 786, 60, 0, 93, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 1, app.itemIdx, num4, num16, num18, 20, 0);
            else
                this.item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 2, app.itemIdx, num4, num16, num18, 20, 0);
        }
        else if (num16 != 11 && num16 != 10)
        {
            if (m_mode == 1)
                this.item_list_draw2(app, 94, num1 + 104 + 22, 376, 72, 390, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 2, app.itemIdx, num4, num16, num18, 20, 0);
            else if (app.skill_sort_flg == 0)
                this.item_list_draw2(app, 94, num1 + 104 + 22, 376, 72, 390, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 2, app.itemIdx, num4, num16, num18, 20, 0);
            else
                this.item_list_draw2(app, 94, num1 + 104 + 22, 376, 72, 390, 80, app.shop_buy_num_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 2, app.itemIdx, num4, num16, num18, 20, 0);
        }
        else
            this.item_list_draw2(app, 86, 219, 786, 60, 0, 93, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, num17, app.have_item_list_max, 1, app.itemIdx, num4, num16, num18, 20, 0);
        // Page arrows appear only when the items do not fit on one page.
        if (app.have_item_list_max > num17 && (m_mode == 14 && (app.selAsk != 0 || app.selEqu != 0) || m_mode == 0 && app.selSys == 1 || m_mode == 4 || (m_mode == 1 && app.selSys == 1 || m_mode == 15)))
            this.draw_page_allow(app, num1 + 254 - num5 / 2, (int[])null);
        if (m_mode == 0 && ((int)app.mnuFlg & 8192) == 0 && app.selSys == 1 && app.skill_sort_flg == 0)
        {
            int by = 0;
            int num20 = 100;
            num14 = 0;
            int ch = 100;
            // While key 34 is held, the button is drawn shifted by 3 pixels as a pressed look, at
            // its normal scale.
            if ((app.joy & key_idx_flg_tbl[34]) != 0L)
                num20 = 120;
            if (num20 != 100)
            {
                num20 = 100;
                by = 3;
                num14 = 3;
            }
            int num7 = 1505;
            int bx = 0;
            // Setting sys_save[149] to 0 puts the button at the right edge (x 864) with a
            // different pattern and a 20-pixel inner offset.
            if (app.sys_save[149] == 0)
            {
                num7 = 1506;
                bx = 20;
            }
            if (app.menu_pos_add_x == 0)
            {
                int num12 = (1 - app.sys_save[149]) * 864 + by;
                int num24 = 542 + num14;
                int num25 = 46 * num20 / 100;
                int num26 = this.get_ptn_height(app, 579) * num20 / 100;
                this.draw_ptn_sub2(app, num7, num12, num24, 100 * num20 / 100, 100 * num20 / 100, 0, 100, ch, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, 579, num12 + 16 + bx, num24 + (num25 - num26) / 2 + 6, 100 * num20 / 100, 100 * num20 / 100, 0, 100, ch, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, 364, num12 - 6 + bx, num24 + (num25 - num26) / 2 + 40, 100 * num20 / 100, 100 * num20 / 100, 0, 100, ch, 0, 0, 0, 0, 0, 0);
                // The button only takes input while no heal dialog is open.
                if (app.heal_auto_pha == 0)
                    this.sys_key_req(34, num12, num24, 90, 80, 1, 2);
            }
            if (app.menu_pos_add_x == 0)
                this.draw_menu_icon_button(app, 688, 860, 20, 100, app.heal_auto_pha != 0 ? 0 : 35, 100, app.selBtl != 0 ? this.icade_col_par_get() : 100, 0, 0, 0, 0);
        }
        if (app.heal_auto_pha != 0)
        {
            this.__setColor(app, 16777215);
            this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
            // Phase 1 is the two-choice confirmation. Phases 2-9 each show one result message, and
            // any touch on the screen (key 35 over the full area) closes it.
            if (app.heal_auto_pha == 1)
            {
                string[] _strarr = new string[2]
                {
          RENTALIN.TEXT.no530,
          RENTALIN.TEXT.no531
                };
                this.sel_window_draw(app, 146, 140, _strarr, this.menu_sel_ans_str_tbl[5], 2, app.selAsk, 35, 0, 0);
                this.setFont(0, 20);
                this.__setColor(app, 16777215);
                this.drawString_sub(app, this.get_chr_name(app, app.scr_hensu[269 + app.show_chr]) + RENTALIN.TEXT.no532, 480, 196, 9);
                this.drawString_sub(app, RENTALIN.TEXT.no533, 480, 226, 9);
                this.__setColor(app, 16711680);
                this.drawString_sub(app, RENTALIN.TEXT.no534, 480, 254, 9);
                this.setFont(0, 20);
            }
            else
            {
                this.draw_ptn(app, 1504, 146, 140);
                this.setShadowColor(app, 0);
                if (app.heal_auto_pha == 2)
                    this.drawString_sub(app, RENTALIN.TEXT.no535, 480, 292, 9);
                else if (app.heal_auto_pha == 3)
                    this.drawString_sub(app, RENTALIN.TEXT.no536, 480, 292, 9);
                else if (app.heal_auto_pha == 4)
                    this.drawString_sub(app, RENTALIN.TEXT.no537, 480, 292, 9);
                else if (app.heal_auto_pha == 5)
                    this.drawString_sub(app, RENTALIN.TEXT.no538, 480, 292, 9);
                else if (app.heal_auto_pha == 6)
                    this.drawString_sub(app, RENTALIN.TEXT.no539, 480, 292, 9);
                else if (app.heal_auto_pha == 7)
                    this.drawString_sub(app, RENTALIN.TEXT.no540, 480, 292, 9);
                else if (app.heal_auto_pha == 8)
                    this.drawString_sub(app, RENTALIN.TEXT.no541, 480, 292, 9);
                else if (app.heal_auto_pha == 9)
                    this.drawString_sub(app, RENTALIN.TEXT.no542, 480, 292, 9);
                // The icon bobs through 5 vertical positions, moving one step every 4 ticks.
                this.draw_ptn(app, 77, 726, 420 + app.sysTim / 4 % 5);
                this.sys_key_req(35, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
        // The world map is drawn over this screen only when menu flag bit 1048576 is set, and
        // effects only when an effect draw flag is on.
        if (((int)app.mnuFlg & 1048576) == 0)
            return;
        this.world_map_show(app);
        if (app.efe_draw_flg == 0 && app.efe_fade_draw_flg == 0)
            return;
        this.efe_draw(app);
    }
    private int get_skill_icon(int skill_no)
    {
        int index1 = -1;
        // Column 1 is an inclusive lower bound and column 2 an exclusive upper bound on the skill
        // number. The first matching row wins. The result is -1 when no row covers the skill.
        for (int index2 = 0; index2 < this.skill_icon_idx_tbl.GetLength(0); ++index2)
        {
            if (skill_no >= this.skill_icon_idx_tbl[index2, 1] && skill_no < this.skill_icon_idx_tbl[index2, 2])
            {
                int num = this.skill_icon_idx_tbl[index2, 0];
                int index3 = num;
                // A base icon listed in skill_icon_chg_tbl is swapped according to the lowest set
                // bit among bits 0-2 of the skill's data word 1. Bit b selects column b + 1, and
                // the first matching change row is used.
                for (int index4 = 0; index4 < this.skill_icon_chg_tbl.GetLength(0); ++index4)
                {
                    if (this.skill_icon_chg_tbl[index4, 0] == index3 && this.skill_data_tbl[skill_no][1] != 0)
                    {
                        int index5;
                        for (index5 = 0; index5 < 3 && ((int)this.skill_data_tbl[skill_no][1] & 1 << index5) == 0; ++index5)
                            ;
                        if (index5 < 3)
                        {
                            num = this.skill_icon_chg_tbl[index4, index5 + 1];
                            break;
                        }
                    }
                }
                index1 = num;
                break;
            }
        }
        return index1;
    }
    private int player_num_get(gameSystem.GameLib app)
    {
        int num = 0;
        // Six party slots are counted. A negative entry at scr_hensu[269 + i] marks an empty slot.
        for (int index = 0; index < 6; ++index)
        {
            if (app.scr_hensu[269 + index] >= 0)
                ++num;
        }
        return num;
    }
    private void soubi_para_draw(gameSystem.GameLib app, int chr, int i_idx, int x, int y, int mode)
    {
        int num1 = 4;
        int num4 = -1;
        int[] nums1 = new int[8];
        int[] nums2 = new int[8];
        string[] strArray = new string[8]
        {
      RENTALIN.TEXT.no543,
      RENTALIN.TEXT.no544,
      RENTALIN.TEXT.no545,
      RENTALIN.TEXT.no546,
      RENTALIN.TEXT.no547,
      RENTALIN.TEXT.no548,
      RENTALIN.TEXT.no549,
      RENTALIN.TEXT.no550
        };
        if (gameSystem.party_stat_draw_disable != 0)
            return;
        this.__setColor(app, 16777215);
        this.setShadowColor(app, 0);
        int num6 = 1 << chr;
        // Mode values of 150 and above carry a stored-entry index (mode - 150) and are treated as
        // slot 0.
        if (mode >= 150)
        {
            num4 = mode - 150;
            mode = 0;
        }
        // "Already equipped" case. Mode 2 compares against three consecutive slot entries; every
        // other mode except 0 compares against one slot.
        if (i_idx == app.scr_hensu[this.soubi_idx_tbl[mode] + chr] && mode != 0 && mode != 2 || mode == 2 && (i_idx == app.scr_hensu[this.soubi_idx_tbl[mode] + chr] || i_idx == app.scr_hensu[this.soubi_idx_tbl[mode + 1] + chr] || i_idx == app.scr_hensu[this.soubi_idx_tbl[mode + 2] + chr]))
        {
            this.setFont(0, 20);
            this.drawString_sub(app, RENTALIN.TEXT.no551, x + 94, y + 42, 8);
            this.setFont(0, 20);
        }
        else if (((int)this.item_dat_tbl[i_idx][3] & num6) == 0)
        {
            this.setFont(0, 20);
            this.__setColor(app, 16728878);
            this.drawString_sub(app, RENTALIN.TEXT.no552, x + 94, y + 42, 8);
            this.setFont(0, 20);
        }
        else
        {
            this.setFont(0, 20);
            nums1[0] = this.chr_para_get(app, chr, 8, 0);
            nums1[1] = this.chr_para_get(app, chr, 9, 0);
            nums1[2] = this.get_equ_wep_atk(app, chr, 0, 0, 0);
            nums1[3] = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            nums1[4] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
            nums1[5] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            nums1[6] = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
            nums1[7] = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
            // Values from 220 up index amr_def_tbl from zero and add their defence to row 4 only.
            // Row 5 is the same sum without this term and without scr_hensu[976 + chr].
            if (app.scr_hensu[522 + chr] >= 220)
                nums1[4] += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 220];
            if (app.scr_hensu[3392 + chr] >= 294)
                nums1[4] += (int)this.amr_def_tbl[app.scr_hensu[3392 + chr] - 220];
            int index1 = app.scr_hensu[this.soubi_idx_tbl[mode] + chr];
            int chr1 = 0;
            if (mode == 0)
            {
                chr1 = app.scr_hensu[1732 + chr];
                if (i_idx != 9999 && num4 != -1)
                {
                    short num9 = (short)((int)app.scr_hensu[1750 + num4] & (int)byte.MaxValue);
                    // The candidate is rebuilt from the packed word at scr_hensu[1750 + num4]: its
                    // high byte goes to bits 16 and up, and its low byte plus 100 goes to the low
                    // part. For example, 0x0305 becomes (3 << 16) | 105 = 196713. Since + binds
                    // tighter than |, the 100 is added before the OR.
                    i_idx = ((int)app.scr_hensu[1750 + num4] >> 8 & (int)byte.MaxValue) << 16 | ((int)num9 & (int)byte.MaxValue) + 100;
                }
            }
            else if (mode == 9)
            {
                chr1 = app.scr_hensu[1738 + chr];
                if (i_idx != 9999 && num4 != -1)
                {
                    short num10 = (short)((int)app.scr_hensu[1750 + num4] & (int)byte.MaxValue);
                    i_idx = ((int)app.scr_hensu[1750 + num4] >> 8 & (int)byte.MaxValue) << 16 | ((int)num10 & (int)byte.MaxValue) + 100;
                }
            }
            // The candidate is equipped on trial so that the same stat reads taken after it give
            // the "after" values. The equipment that was there before is put back at the end of
            // this branch.
            this.item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1, false);
            nums2[0] = this.chr_para_get(app, chr, 8, 0);
            nums2[1] = this.chr_para_get(app, chr, 9, 0);
            nums2[2] = this.get_equ_wep_atk(app, chr, 0, 0, 0);
            nums2[3] = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            nums2[4] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
            nums2[5] = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            nums2[6] = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
            nums2[7] = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
            if (app.scr_hensu[522 + chr] >= 220)
                nums2[4] += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 220];
            if (app.scr_hensu[3392 + chr] >= 294)
                nums2[4] += (int)this.amr_def_tbl[app.scr_hensu[3392 + chr] - 220];
            int num11 = 0;
            for (int index2 = 0; index2 < nums2.Length; ++index2)
            {
                // A stat row counts when it changes. The main stat of the slot being edited
                // (attack for 514 and 1744, defence for 522 and 3392) always counts, so it shows
                // even when the change is zero.
                if (nums2[index2] - nums1[index2] != 0 || this.soubi_idx_tbl[mode] == 514 && index2 == 2 || this.soubi_idx_tbl[mode] == 522 && index2 == 4 || this.soubi_idx_tbl[mode] == 3392 && index2 == 4 || this.soubi_idx_tbl[mode] == 1744 && index2 == 2)
                    ++num11;
            }
            this.setFont(0, 20);
            int num12 = y + 10;
            int num13 = 22;
            int num14 = 0;
            int num15 = 0;
            int num16 = 0;
            // At most num1 (4) changed rows fit. When more rows change, every other 60-tick period
            // of sysTim skips the first four and shows the rest. For example, with 6 changed rows
            // the display alternates between rows 1-4 and rows 5-6.
            if (num11 > num1 && app.sysTim / 60 % 2 != 0)
                num15 = num1;
            for (int index2 = 0; index2 < nums2.Length; ++index2)
            {
                if (nums2[index2] - nums1[index2] != 0 || this.soubi_idx_tbl[mode] == 514 && index2 == 2 || this.soubi_idx_tbl[mode] == 522 && index2 == 4 || this.soubi_idx_tbl[mode] == 3392 && index2 == 4 || this.soubi_idx_tbl[mode] == 1744 && index2 == 2)
                {
                    // Rows before the page start, and rows beyond the four visible lines, are
                    // counted but not drawn.
                    if (num14 < num15 || num16 >= num1)
                    {
                        ++num14;
                    }
                    else
                    {
                        // Only the size of the change is drawn. The prefix text and colour carry
                        // its direction, with the red colour used for a decrease.
                        int num17 = nums2[index2] - nums1[index2];
                        if (num17 < 0)
                            num17 *= -1;
                        if (nums2[index2] < nums1[index2])
                        {
                            this.__setColor(app, 16728878);
                            this.drawString_sub(app, RENTALIN.TEXT.no553, x + 112 - 10, num12 + num16 * num13, 8);
                        }
                        else
                        {
                            this.__setColor(app, 65535);
                            this.drawString_sub(app, RENTALIN.TEXT.no554, x + 112 - 10, num12 + num16 * num13, 8);
                        }
                        this.draw_kazu_str_sub(app, num17, 1, x + 154 + 4, num12 + num16 * num13, 0, 8, 10);
                        this.drawString_sub(app, strArray[index2], x + 74 - 8, num12 + num16 * num13, 8);
                        ++num14;
                        ++num16;
                    }
                }
            }
            this.setFont(0, 20);
            // This restores what was equipped before the trial, repacking the weapon with its high
            // byte from chr1. If the slot was empty, 9999 is used. Skipping this would leave the
            // character wearing the previewed item.
            if (index1 >= 0)
            {
                if ((mode == 0 || mode == 9) && chr1 > 0)
                    index1 = (chr1 & (int)byte.MaxValue) << 16 | index1 & (int)ushort.MaxValue;
                this.item_soubi_sub(app, mode, index1, chr, -1, 1, 1, false);
            }
            else
                this.item_soubi_sub(app, mode, 9999, chr, -1, 1, 1, false);
        }
    }

    //==========================================================================
    // 装備・能力値
    //==========================================================================

    /// <summary>
    /// Parameter p of character chr: 0 attack, 1 defence, 2 STR, 3 VIT, 4 INT, 5 SPD, 6 HP, 7 MP, 8 max HP,
    /// 9 max MP (gameSystem.UguiBridge.cs GetCharaStatus / uGUI StatusDrawer, gameSystem.SystemMenu.cs "2 レベル"... "4 知性").
    /// Each stat is the base plus the two bonus blocks (8 shorts a block, one per character) plus the
    /// uno bonus; para_flg 1 leaves the uno bonus out (get_uno_para reads chr_para_get with it).
    /// </summary>
    private int chr_para_get(gameSystem.GameLib app, int chr, int p, int para_flg = 0)
    {
        int v;
        if (chr < 0)
            return 0;
        switch (p)
        {
            case 0:
                return get_equ_wep_atk(app, chr, 0, para_flg, 0);
            case 1:
                v = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
                if (app.scr_hensu[522 + chr] >= 220 && app.scr_hensu[522 + chr] - 220 < amr_def_tbl.Length)
                    v += amr_def_tbl[app.scr_hensu[522 + chr] - 220];
                if (app.scr_hensu[3392 + chr] >= 294 && app.scr_hensu[3392 + chr] - 220 < amr_def_tbl.Length)
                    v += amr_def_tbl[app.scr_hensu[3392 + chr] - 220];
                break;
            case 2:
                v = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
                break;
            case 3:
                v = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
                break;
            case 4:
                v = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
                break;
            case 5:
                v = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
                break;
            case 6:
                return this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
            case 7:
                return app.scr_hensu[410 + chr];
            case 8:
                v = this.sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
                v += get_uno_para(app, chr, 8, para_flg);
                return (v > 99999) ? 99999 : v;
            case 9:
                v = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
                v += get_uno_para(app, chr, 9, para_flg);
                return (v > 9999) ? 9999 : v;
            default:
                return 0;
        }
        v += get_uno_para(app, chr, p, para_flg);
        return (v > 9999) ? 9999 : v;
    }

    /// <summary>
    /// Rebuilds what follows from the stats of character chr (after an equipment or bonus change): HP
    /// and MP are brought down to the new maximum.
    /// </summary>
    private void all_stat_add(gameSystem.GameLib app, int chr, int mode)
    {
        if (chr < 0 || chr >= 8)
            return;
        int hp_max = this.chr_para_get(app, chr, 8, 0);
        if (this.chr_para_get(app, chr, 6, 0) > hp_max)
            this.sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, hp_max);
        int mp_max = this.chr_para_get(app, chr, 9, 0);
        if (app.scr_hensu[410 + chr] > mp_max)
            app.scr_hensu[410 + chr] = (short)mp_max;
    }

    /// <summary>
    /// Equipment slot base of an item, from its equip bits in item_dat_tbl (the same map as
    /// get_have_item_num); -1 when it has none.
    /// </summary>
    private int soubi_set_idx_get(int item_no)
    {
        if (item_no < 0 || item_no >= this.item_dat_tbl.Length)
            return -1;
        int flg = this.item_dat_tbl[item_no][0];
        if ((flg & 2) != 0) return 522;
        if ((flg & 4) != 0) return 3392;
        if ((flg & 8) != 0) return 530;
        if ((flg & SYS_KEY_BUTTON_ON) != 0) return 466;
        if ((flg & SYS_KEY_BUTTON_OFF) != 0) return 594;
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) return 1219;
        if ((flg & 1) != 0) return 514;
        return -1;
    }

    /// <summary>
    /// True when character chr may equip item_no: column 3 of item_dat_tbl is a mask of characters
    /// (gameSystem.WeaponList.cs wep_list_set); items without that row or column are open to everyone.
    /// </summary>
    private bool soubi_chr_ok(int item_no, int chr)
    {
        if (item_no < 0)
            return false;
        if (item_no >= this.item_dat_tbl.Length || this.item_dat_tbl[item_no].Length <= 3)
            return true;
        return (this.item_dat_tbl[item_no][3] & (1 << chr)) != 0;
    }

    /// <summary>
    /// Puts item i_idx into slot mode of character chr without touching the bag (trial equips and
    /// their undo). Weapons (modes 0 and 9) take the packed form (record &lt;&lt; 16 | item); 9999 or a
    /// negative item empties the slot. Other slots are scr_hensu[soubi_idx_tbl[mode] + chr].
    /// </summary>
    private void item_soubi_sub(gameSystem.GameLib app, int mode, int i_idx, int chr, int i_idx2, int a, int b, bool flg)
    {
        if (i_idx == -1)
            i_idx = i_idx2;
        bool empty = i_idx < 0 || i_idx == 9999;
        if (mode == 0 || mode == 9)
        {
            int wep = mode == 0 ? 514 : 1744;
            int rec = mode == 0 ? 1732 : 1738;
            app.scr_hensu[wep + chr] = empty ? (short)-1 : (short)(i_idx & 0xffff);
            app.scr_hensu[rec + chr] = empty ? (short)0 : (short)((i_idx >> 16) & 0xff);
        }
        else if (mode >= 0 && mode < this.soubi_idx_tbl.Length)
        {
            app.scr_hensu[this.soubi_idx_tbl[mode] + chr] = empty ? (short)-1 : (short)i_idx;
        }
    }

    /// <summary>
    /// Equips i_idx (or item_no when i_idx is -1) in slot mode of character chr: the new item leaves
    /// the bag and the old one goes back into it. Weapons come as a weapon-list index or in the packed
    /// form (record &lt;&lt; 16 | item); 9999 unequips.
    /// </summary>
    private void item_soubi(gameSystem.GameLib app, int mode, int i_idx, int chr, int item_no, int flg)
    {
        if (i_idx == -1)
            i_idx = item_no;
        bool empty = i_idx < 0 || i_idx == 9999;
        if (mode == 0 || mode == 9)
        {
            int old_item = app.scr_hensu[(mode == 0 ? 514 : 1744) + chr];
            int old_rec = app.scr_hensu[(mode == 0 ? 1732 : 1738) + chr];
            int wno = 0, rec = 0, list_idx = -1;
            if (!empty)
            {
                if ((i_idx & 0xffff) < 100)
                {
                    // a weapon-list index
                    list_idx = i_idx & 0xffff;
                    wno = (app.scr_hensu[1750 + list_idx] & 0xff) + 100;
                    rec = (app.scr_hensu[1750 + list_idx] >> 8) & 0xff;
                }
                else
                {
                    wno = i_idx & 0xffff;
                    rec = (i_idx >> 16) & 0xff;
                    for (int i = 0; i < 150 && app.scr_hensu[1750 + i] != -1; i++)
                    {
                        if ((app.scr_hensu[1750 + i] & 0xff) == wno - 100 && (rec == 0 || ((app.scr_hensu[1750 + i] >> 8) & 0xff) == rec))
                        {
                            list_idx = i;
                            rec = (app.scr_hensu[1750 + i] >> 8) & 0xff;
                            break;
                        }
                    }
                }
                if (list_idx >= 0)
                    this.del_have_wep_item(app, list_idx, 1);
            }
            this.item_soubi_sub(app, mode, empty ? 9999 : (rec << 16 | wno), chr, -1, 1, 1, false);
            if (old_item >= 100 && old_item < 220)
            {
                if (old_rec > 0)
                    this.add_have_wep_item(app, (old_rec << KEY_DIR_2) | old_item, 1);
                else
                    this.add_have_wep_item(app, old_item, 0);
            }
        }
        else if (mode >= 0 && mode < this.soubi_idx_tbl.Length)
        {
            int old = app.scr_hensu[this.soubi_idx_tbl[mode] + chr];
            if (!empty && this.item_get(app, i_idx) > 0)
                this.item_add(app, i_idx, -1);
            this.item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1, false);
            if (old >= 0 && old != 9999)
                this.item_add(app, old, 1);
        }
        this.all_stat_add(app, chr, 0);
    }

    /// <summary>
    /// Fills have_item_list with what character chr can put in slot mode: first 9999 (nothing), then
    /// weapon-list indices for the weapon slots (0, 9) or item numbers held in the bag for the others.
    /// </summary>
    private void soubi_list_set_sub(gameSystem.GameLib app, int chr, int mode)
    {
        app.have_item_list_max = 0;
        app.have_item_list[app.have_item_list_max++] = 9999;
        if (mode == 0 || mode == 9)
        {
            for (int i = 0; i < 150; i++)
            {
                if (app.scr_hensu[1750 + i] == -1)
                    break;
                if (this.soubi_chr_ok((app.scr_hensu[1750 + i] & 0xff) + 100, chr))
                    app.have_item_list[app.have_item_list_max++] = (short)i;
            }
            return;
        }
        if (mode < 0 || mode >= this.soubi_idx_tbl.Length)
            return;
        int base_idx = this.soubi_idx_tbl[mode];
        for (int item = 0; item < ITEM_NUM_MAX; item++)
        {
            if (item >= 100 && item < 220)
                continue;
            if (this.item_get(app, item) > 0 && this.soubi_set_idx_get(item) == base_idx && this.soubi_chr_ok(item, chr))
                app.have_item_list[app.have_item_list_max++] = (short)item;
        }
    }

    /// <summary>
    /// Builds the candidate list of slot mode for character chr and keeps the list cursor inside it.
    /// </summary>
    private void soubi_list_set(gameSystem.GameLib app, int chr, int mode)
    {
        this.soubi_list_set_sub(app, chr, mode);
        if (app.itemIdx >= app.have_item_list_max)
            app.itemIdx = app.have_item_list_max - 1;
        if (app.itemIdx < 0)
            app.itemIdx = 0;
        if (app.itemIdxSta > app.itemIdx)
            app.itemIdxSta = app.itemIdx;
    }

    /// <summary>
    /// Score of a non-weapon item for the best-equipment choice: its defence (amr_def_tbl from item 220).
    /// </summary>
    private int get_soubi_dat_chr(gameSystem.GameLib app, int chr, int item_no)
    {
        if (item_no < 220 || item_no == 9999 || item_no - 220 >= this.amr_def_tbl.Length)
            return 0;
        return this.amr_def_tbl[item_no - 220];
    }

    // 装備品の効果: アイテムごとに (効果の種類, 値) の組。データはプロジェクトに無い (武器はオプションの種類とレベル)
    private short[][] soubi_kouka_tbl = new short[0][];

    /// <summary>
    /// Sum of the values of equipment effect kind of battle/party member idx (-1: whole party): the
    /// option slots of both weapons (type in param 10+k, level in 2+k) and the effects of the other
    /// equipped items (soubi_kouka_tbl).
    /// </summary>
    private int soubi_kouka_chk(gameSystem.GameLib app, int idx, int kind)
    {
        int ret = 0;
        if (idx < 0)
        {
            int max = app.battle_flg ? app.btl_ply_max : this.player_num_get(app);
            for (int i = 0; i < max && i < 6; i++)
                ret += this.soubi_kouka_chk(app, i, kind);
            return ret;
        }
        if (idx >= 6)
            return 0;
        int chr = app.scr_hensu[269 + idx];
        if (chr < 0)
            return 0;
        int[] rec_tbl = { app.scr_hensu[1732 + chr], app.scr_hensu[1738 + chr] };
        foreach (int rec in rec_tbl)
        {
            if (rec <= 0)
                continue;
            for (int k = 0; k < 4; k++)
            {
                if (this.get_wep_param(app, rec, 10 + k) == kind)
                {
                    int lv = this.get_wep_param(app, rec, 2 + k);
                    if (lv > 0)
                        ret += lv;
                }
            }
        }
        foreach (int slot in chr_soubi_idx_tbl)
        {
            int item = app.scr_hensu[slot + chr];
            if (slot == 514 || slot == 1744 || item < 0 || item >= this.soubi_kouka_tbl.Length || this.soubi_kouka_tbl[item] == null)
                continue;
            for (int k = 0; k + 1 < this.soubi_kouka_tbl[item].Length; k += 2)
            {
                if (this.soubi_kouka_tbl[item][k] == kind)
                    ret += this.soubi_kouka_tbl[item][k + 1];
            }
        }
        return ret;
    }

    /// <summary>
    /// Level of skill skill_no of character chr (level 0 shows as 1; GetSkillLevel2).
    /// </summary>
    private int skill_lv_get(gameSystem.GameLib app, int chr, int skill_no)
    {
        return this.GetSkillLevel2(chr, skill_no);
    }

    /// <summary>
    /// Number of skills character chr has learnt: the set bits of its learnt-skill field
    /// (scr_hensu[26409 + chr * KEY_DIR_18], one bit per order-table entry, gameSystem.MessageCodes.cs).
    /// </summary>
    private int get_skill_num(gameSystem.GameLib app, int chr)
    {
        int n = 0;
        for (int e = 0; e < 110; e++)
        {
            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * KEY_DIR_18, KEY_DIR_18, e + 1) != 0)
                n++;
        }
        return n;
    }

    private void saikyou_soubi_set(gameSystem.GameLib app, int chr, int mode)
    {
        int index1 = 3;
        int[] numArray;
        // Only the first index1 entries of numArray are visited. Character 1 has one more slot
        // type than the others, and a nonzero mode drops the last visited one.
        if (chr != 1)
        {
            index1 = 2;
            numArray = new int[3] { 0, 1, 9 };
        }
        else { 
            index1 = 3;
            numArray = new int[4]
            {
      0,
      1,
      2,
      9
            };
        }
        if (mode != 0)
            --index1;
        for (int index2 = 0; index2 < index1; ++index2)
        {
            // This fills have_item_list with the candidates for this slot type. A list entry of
            // 9999 stands for "nothing" and is never scored.
            this.soubi_list_set_sub(app, chr, numArray[index2]);
            if (app.have_item_list_max > 0)
            {
                bool flag = false;
                int num1 = -1;
                int num2;
                int num3;
                int num4;
                num4 = num3 = num2 = num1;
                if (numArray[index2] == 0)
                {
                    num3 = app.scr_hensu[514 + chr];
                    num2 = app.scr_hensu[1732 + chr];
                }
                else if (numArray[index2] == 9)
                {
                    num3 = app.scr_hensu[1744 + chr];
                    num2 = app.scr_hensu[1738 + chr];
                }
                else
                    num3 = app.scr_hensu[this.soubi_idx_tbl[numArray[index2]] + chr];
                // The baseline is the current slot's value. A candidate must be strictly higher to
                // win, so ties keep the current gear and the earlier of equal candidates is kept.
                int num6 = numArray[index2] != 0 ? (numArray[index2] != 9 ? this.get_soubi_dat_chr(app, chr, app.scr_hensu[this.soubi_idx_tbl[numArray[index2]] + chr]) : this.get_equ_wep_atk(app, chr, 0, 2, 0)) : this.get_equ_wep_atk(app, chr, 0, 0, 0);
                for (int index3 = 0; index3 < app.have_item_list_max; ++index3)
                {
                    if (app.have_item_list[index3] != 9999)
                    {
                        int i_idx;
                        // Weapons (slot types 0 and 9) are scored by trial-equipping each one and
                        // reading the attack value. Other slot types are scored from item data
                        // without being equipped.
                        if (numArray[index2] == 0)
                        {
                            short num7 = (short)((int)app.scr_hensu[1750 + app.have_item_list[index3]] & (int)byte.MaxValue);
                            i_idx = ((int)app.scr_hensu[1750 + app.have_item_list[index3]] >> 8 & (int)byte.MaxValue) << 16 | ((int)num7 & (int)byte.MaxValue) + 100;
                            this.item_soubi_sub(app, 0, i_idx, chr, -1, 1, 1, false);
                            num4 = this.get_equ_wep_atk(app, chr, 0, 0, 0);
                            flag = true;
                        }
                        else if (numArray[index2] == 9)
                        {
                            short num8 = (short)((int)app.scr_hensu[1750 + app.have_item_list[index3]] & (int)byte.MaxValue);
                            i_idx = ((int)app.scr_hensu[1750 + app.have_item_list[index3]] >> 8 & (int)byte.MaxValue) << 16 | ((int)num8 & (int)byte.MaxValue) + 100;
                            this.item_soubi_sub(app, 9, i_idx, chr, -1, 1, 1, false);
                            num4 = this.get_equ_wep_atk(app, chr, 0, 2, 0);
                            flag = true;
                        }
                        else
                            num4 = this.get_soubi_dat_chr(app, chr, app.have_item_list[index3]);
                        if (num4 > num6)
                        {
                            num1 = index3;
                            num6 = num4;
                        }
                    }
                }
                // This undoes the trial equips before the real one, using the packed form for
                // weapons and 9999 when the slot was empty.
                if (numArray[index2] == 0 && flag != false)
                {
                    if (num3 >= 0)
                        this.item_soubi_sub(app, 0, (num2 & (int)byte.MaxValue) << 16 | num3 & (int)ushort.MaxValue, chr, -1, 1, 1, false);
                    else
                        this.item_soubi_sub(app, 0, 9999, chr, -1, 1, 1, false);
                }
                else if (numArray[index2] == 9 && flag != false)
                {
                    if (num3 >= 0)
                        this.item_soubi_sub(app, 9, (num2 & (int)byte.MaxValue) << 16 | num3 & (int)ushort.MaxValue, chr, -1, 1, 1, false);
                    else
                        this.item_soubi_sub(app, 9, 9999, chr, -1, 1, 1, false);
                }
                else if (numArray[index2] != 0 && numArray[index2] != 9)
                {
                    if (num3 >= 0)
                        this.item_soubi_sub(app, this.soubi_type_tbl2[numArray[index2]], num3, chr, -1, 1, 1, false);
                    else
                        this.item_soubi_sub(app, this.soubi_type_tbl2[numArray[index2]], 9999, chr, -1, 1, 1, false);
                }
                if (num1 >= 0)
                {
                    int i_idx = app.have_item_list[num1];
                    if (numArray[index2] == 0 && i_idx != 9999)
                    {
                        short num7 = (short)((int)app.scr_hensu[1750 + app.have_item_list[num1]] & (int)byte.MaxValue);
                        i_idx = ((int)app.scr_hensu[1750 + app.have_item_list[num1]] >> 8 & (int)byte.MaxValue) << 16 | ((int)num7 & (int)byte.MaxValue) + 100;
                    }
                    else if (numArray[index2] == 9 && i_idx != 9999)
                    {
                        short num8 = (short)((int)app.scr_hensu[1750 + app.have_item_list[num1]] & (int)byte.MaxValue);
                        i_idx = ((int)app.scr_hensu[1750 + app.have_item_list[num1]] >> 8 & (int)byte.MaxValue) << 16 | ((int)num8 & (int)byte.MaxValue) + 100;
                    }
                    // The winner is equipped with item_soubi, not with the trial helper, and
                    // weapons use the same packed form that was used for scoring. item_soubi takes the
                    // weapon slots as 0 and 9, as the trial equips above and SetEquip pass them
                    // (soubi_type_tbl2 gives 4 for slot 0).
                    int slot = (numArray[index2] == 0 || numArray[index2] == 9) ? numArray[index2] : this.soubi_type_tbl2[numArray[index2]];
                    this.item_soubi(app, slot, i_idx, chr, -1, 0);
                }
            }
        }
    }

    private int[,] skill_icon_idx_tbl = new int[0, 3];		// content not in the project; sized to the indexes read: rows looped by GetLength(0), columns 0..2
    private int[,] skill_icon_chg_tbl = new int[0, 4];		// content not in the project; sized to the indexes read: rows looped by GetLength(0), columns 0..3
    public static int party_stat_draw_disable;
    private long[] key_idx_flg_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, KEY_ALL_WORK_IDX), i => i < 64 ? 1L << i : 0L));		// the key bit of each key slot: slot i sets bit i (title key 14 is tested as 0x4000, key 11 as _KEY_DIR_SELECT 2048, key 34 as key_idx_flg_tbl[34] on joy); a slot past the 64 bits of joy has none
    public static bool japan = false;
    private static readonly string[] skill_setumei_tbl = System.Array.ConvertAll(new string[106 * 2], _ => "");		// content not in the project; sized to the indexes read: two lines per skill, skills 0..105 (skill_data_tbl rows); empty strings
}
