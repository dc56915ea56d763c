/*
 * Builds menu skill lists from each character's owned-skill bits and saved ordering, replaces
 * marker sequences in text with player names, stores and reloads player names as UTF-8 bytes
 * inside the scr_flg array, and drives the minimap. Every method works on the shared GameLib
 * passed as app and reads or writes its arrays and tables directly. name_data_set writes the byte
 * layout that name_str_set reads back, get_chr_name sends names for character numbers 7 and up
 * through get_pname_chg, and mini_map_write_new draws the map image and then calls
 * mini_map_parts_set to lay warp and event rectangles over it. The static timers and counters
 * below are shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;


public partial class gameSystem
{
    // A name takes 128 flags (length byte + at most 127 bytes, chk_input_string); the code and its tables use scr_flg[0..1712] and the quests' 400+no (quest_narabi_tbl, no <= 2504): the 7 names take the end of the 7000.
    private int[] name_flg_tbl = { 6104, 6232, 6360, 6488, 6616, 6744, 6872 };
    /// <summary>
    /// Any nonzero value moves the minimap touch region 70 pixels in from the screen edge it sits
    /// on, whichever side sys_save[148] picks.
    /// </summary>
    public static int iphoneX;
    private static string[] chr_name_tbl = System.Array.ConvertAll(new string[16], _ => "");		// content not in the project; sized to the indexes read: chr_no 7 and up (no bound in the code: 16, as GameLib job_brain_tbl); empty strings
    /// <summary>
    /// Fills have_item_list with skill ids the character owns, using mode to choose the id range,
    /// the filter, and whether to sort by the saved per-character order or by id.
    /// have_item_list_max ends as the number of ids found. The zoku argument does not affect the
    /// result.
    /// </summary>
    private void use_skill_list_set(gameSystem.GameLib app, int zoku, int chr, int mode)
    {
        int i = 0;
        int j = 0;
        int order_base = 0;
        int k = 0;
        int[] zoku_ofs_tbl = new int[]
        {
            896,
            904,
            912,
            920,
            928
        };
        int[] zoku_sel_tbl = new int[]
        {
            -1,
            -1,
            -1,
            -1,
            -1
        };
        // Every call starts from a zero count and an all -1 shop_item_list, so -1 marks an empty
        // order slot during compaction. When chr is negative, or mode is 5, 9 to 12 or 15, the
        // call stops after this reset and the list stays empty.
        app.have_item_list_max = 0;
        for (i = 0; i < 106; i++)
        {
            app.shop_item_list[i] = -1;
        }
        if (chr >= 0)
        {
            // The saved order for skill i of character chr is at scr_hensu[26665 + chr * 110 + i],
            // a 1-based slot number. Each character has 110 entries, of which only the first 106
            // are read.
            order_base = 26665;
            // This branch takes modes 0, 1 and 2, and any negative mode, which then scans all 106
            // skills like modes 0 and 1.
            if (mode <= 2)
            {
                if (mode == 2)
                {
                    i = 0;
                    j = 48;
                }
                else
                {
                    i = 0;
                    j = 106;
                }
                while (i < j)
                {
                    // The owned test reads the character's 32-entry block of scr_hensu that starts
                    // at 26409 + chr * 32, using the 1-based index i + 1.
                    if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                    {
                        // Mode 2 keeps every owned skill among ids 0 to 47. Mode 1 keeps skills
                        // whose column 2 is below 12. Mode 0 keeps skills whose column 2 is 10 or
                        // 12 and whose column 8 is not 260 or 261. In all of these modes, the last
                        // clause also admits a skill whose column 2 is neither 10 nor 12 when
                        // column 8 or column 9 equals 253 or 136.
                        if (mode == 2 || (mode == 1 && this.skill_data_tbl[i][2] < 12) || (mode == 0 && ((this.skill_data_tbl[i][2] == 10 || this.skill_data_tbl[i][2] == 12) && this.skill_data_tbl[i][8] != 260 && this.skill_data_tbl[i][8] != 261)) || (this.skill_data_tbl[i][2] != 10 && this.skill_data_tbl[i][2] != 12 && (this.skill_data_tbl[i][8] == 253 || this.skill_data_tbl[i][9] == 253 || this.skill_data_tbl[i][8] == 136 || this.skill_data_tbl[i][9] == 136)))
                        {
                            // The skill goes into its saved slot, not the next free one. For
                            // example, with chr 1 and skill 5 the order value is read from
                            // scr_hensu[26780]; a value of 3 puts skill 5 into shop_item_list[2].
                            app.shop_item_list[(int)(app.scr_hensu[order_base + chr * 110 + i] - 1)] = (short)i;
                            app.have_item_list_max += 1;
                        }
                    }
                    i++;
                }
                // Compaction copies the filled slots into have_item_list in slot order, skipping
                // the -1 gaps, so the final list follows the saved order. Entries of
                // have_item_list past the copied ones are left unchanged.
                j = (k = 0);
                i = j;
                while (i < 106)
                {
                    if (app.shop_item_list[i] != -1)
                    {
                        app.have_item_list[k++] = app.shop_item_list[i];
                    }
                    i++;
                }
            }
            else if (mode == 19)
            {
                // Mode 19 uses mode 0's filter over all 106 skills and also rejects skills whose
                // column 8 is 20, 21, 22 or 262.
                i = 0;
                while (i < 106)
                {
                    if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                    {
                        if (((this.skill_data_tbl[i][2] == 10 || this.skill_data_tbl[i][2] == 12) && this.skill_data_tbl[i][8] != 260 && this.skill_data_tbl[i][8] != 261 && this.skill_data_tbl[i][8] != 20 && this.skill_data_tbl[i][8] != 21 && this.skill_data_tbl[i][8] != 262 && this.skill_data_tbl[i][8] != 22) || (this.skill_data_tbl[i][2] != 10 && this.skill_data_tbl[i][2] != 12 && (this.skill_data_tbl[i][8] == 253 || this.skill_data_tbl[i][9] == 253 || this.skill_data_tbl[i][8] == 136 || this.skill_data_tbl[i][9] == 136)))
                        {
                            app.shop_item_list[(int)(app.scr_hensu[order_base + chr * 110 + i] - 1)] = (short)i;
                            app.have_item_list_max += 1;
                        }
                    }
                    i++;
                }
                j = (k = 0);
                i = j;
                while (i < 106)
                {
                    if (app.shop_item_list[i] != -1)
                    {
                        app.have_item_list[k++] = app.shop_item_list[i];
                    }
                    i++;
                }
            }
            else if (mode == 4)
            {
                // Mode 4 keeps only skills whose column 2 is below 12. Unlike mode 1, it has no
                // extra clause for 253 or 136.
                i = 0;
                while (i < 106)
                {
                    if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                    {
                        if (this.skill_data_tbl[i][2] < 12)
                        {
                            app.shop_item_list[(int)(app.scr_hensu[order_base + chr * 110 + i] - 1)] = (short)i;
                            app.have_item_list_max += 1;
                        }
                    }
                    i++;
                }
                j = (k = 0);
                i = j;
                while (i < 106)
                {
                    if (app.shop_item_list[i] != -1)
                    {
                        app.have_item_list[k++] = app.shop_item_list[i];
                    }
                    i++;
                }
            }
            else if (mode != 5 && (mode < 9 || mode > 12))
            {
                if (mode == 13)
                {
                    for (j = 200; j < 200; j++)
                    {
                        if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, j + 1) != 0)
                        {
                            short[] list = app.have_item_list;
                            short pos = app.have_item_list_max;
                            app.have_item_list_max = (short)(pos + 1);
                            list[(int)pos] = (short)j;
                        }
                    }
                    // Mode 13 appends owned ids 200 to 300 straight into have_item_list in
                    // ascending id order and ignores the saved order. Because the count was reset,
                    // the list starts at index 0.
                    for (j = 200; j < 301; j++)
                    {
                        if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, j + 1) != 0)
                        {
                            short[] list = app.have_item_list;
                            short pos = app.have_item_list_max;
                            app.have_item_list_max = (short)(pos + 1);
                            list[(int)pos] = (short)j;
                        }
                    }
                }
                else if (mode == 14)
                {
                    for (j = 200; j < 200; j++)
                    {
                        if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, j + 1) != 0)
                        {
                            short[] list = app.have_item_list;
                            short pos = app.have_item_list_max;
                            app.have_item_list_max = (short)(pos + 1);
                            list[(int)pos] = (short)j;
                        }
                    }
                }
                else if (mode != 15)
                {
                    if (mode == 16)
                    {
                        // Mode 16 appends owned ids 0 to 47 in id order, with no filter and no
                        // saved ordering.
                        for (j = 0; j < 48; j++)
                        {
                            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, j + 1) != 0)
                            {
                                short[] list = app.have_item_list;
                                short pos = app.have_item_list_max;
                                app.have_item_list_max = (short)(pos + 1);
                                list[(int)pos] = (short)j;
                            }
                        }
                    }
                    else if (mode == 17)
                    {
                        // Mode 17 places every owned skill among ids 0 to 105 by its saved order,
                        // with no filter, and then compacts the slots like the modes above.
                        j = 0;
                        k = 106;
                        i = j;
                        while (i < k)
                        {
                            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                            {
                                app.shop_item_list[(int)(app.scr_hensu[order_base + chr * 110 + i] - 1)] = (short)i;
                                app.have_item_list_max += 1;
                            }
                            i++;
                        }
                        k = (j = 0);
                        i = k;
                        while (i < 106)
                        {
                            if (app.shop_item_list[i] != -1)
                            {
                                app.have_item_list[j++] = app.shop_item_list[i];
                            }
                            i++;
                        }
                    }
                    else if (mode == 0)
                    {
                        for (i = 0; i < 3; i++)
                        {
                            j = this.skl_start_tbl[i];
                            k = j + this.skl_max_tbl[i];
                            for (i = j; i < k; i = j)
                            {
                                if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                                {
                                    short[] list = app.have_item_list;
                                    short pos = app.have_item_list_max;
                                    app.have_item_list_max = (short)(pos + 1);
                                    list[(int)pos] = (short)i;
                                }
                                j = i + 1;
                            }
                        }
                        j = this.skl_start_tbl[3 + chr];
                        k = j + this.skl_max_tbl[3 + chr];
                        for (i = j; i < k; i = j)
                        {
                            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                            {
                                short[] list = app.have_item_list;
                                short pos = app.have_item_list_max;
                                app.have_item_list_max = (short)(pos + 1);
                                list[(int)pos] = (short)i;
                            }
                            j = i + 1;
                        }
                    }
                    else if (mode == 20)
                    {
                        // Mode 20 writes the skills by saved order into shop_buy_num_list instead.
                        // It does not compact them, so have_item_list is left untouched and only
                        // the count is updated.
                        for (i = 0; i < 106; i++)
                        {
                            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                            {
                                app.shop_buy_num_list[(int)(app.scr_hensu[order_base + chr * 110 + i] - 1)] = (short)i;
                                app.have_item_list_max += 1;
                            }
                        }
                    }
                    else
                    {
                        // The remaining modes (3, 6, 7, 8, 18 and any mode of 21 or more) append
                        // owned ids 48 to 105 in id order.
                        i = 48;
                        while (i < 106)
                        {
                            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
                            {
                                short[] list = app.have_item_list;
                                short pos = app.have_item_list_max;
                                app.have_item_list_max = (short)(pos + 1);
                                list[(int)pos] = (short)i;
                            }
                            i++;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Counts the owned skills of chr inside one group from skl_start_tbl and skl_max_tbl. The
    /// group is picked by the lowest set bit among bits 0 to 2 of zoku.
    /// </summary>
    private int skill_zoku_cnt(gameSystem.GameLib app, int chr, int zoku)
    {
        int start = 0;
        int end = 0;
        int cnt = 0;
        int i;
        for (i = 0; i < 3; i++)
        {
            // Only the first set bit counts. For example, zoku 6 (binary 110) selects group 1 and
            // ignores group 2.
            if ((zoku & 1 << (i & 0x1F)) != 0)
            {
                start = this.skl_start_tbl[i];
                end = start + this.skl_max_tbl[i];
                break;
            }
        }
        // If zoku has none of its low three bits set, start and end both stay 0, so the loop does
        // not run and the result is 0.
        for (i = start; i < end; i++)
        {
            if (this.sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, i + 1) != 0)
            {
                cnt++;
            }
        }
        return cnt;
    }
    private string get_pname_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder buf = new StringBuilder();
        string result = RENTALIN.TEXT.no500;
        int no = -1;
        int is_num = 0;
        if (name != RENTALIN.TEXT.no501)
        {
            int len = name.Length;
            for (int pos = 0; pos < len; pos++)
            {
                string one = name.Substring(pos, 1);
                // A character that parses as a non-negative integer sets is_num to 1, and any
                // other character sets it to 0. A character equal to no502 skips the parse and
                // keeps the previous character's is_num, so it can block the marker test that
                // follows.
                if (one != RENTALIN.TEXT.no502)
                {
                    try
                    {
                        if (int.Parse(name.Substring(pos, 1)) >= 0)
                        {
                            is_num = 1;
                        }
                        else
                        {
                            is_num = 0;
                        }
                    }
                    catch (Exception)
                    {
                        is_num = 0;
                    }
                }
                // A marker counts only when is_num is 0. If the replacement is not made (digit 6
                // or more, or not below player_max), the marker text itself is appended, and the
                // letter and digit are still consumed.
                if (is_num == 0 && one == RENTALIN.TEXT.no503)
                {
                    pos++;
                    char c = name[pos];
                    if (c == 'P')
                    {
                        pos++;
                        no = int.Parse(name.Substring(pos, 1));
                        if (no < 6)
                        {
                            one = app.ply_name_tbl[no];
                        }
                    }
                    else if (c == 'I')
                    {
                        pos++;
                        no = int.Parse(name.Substring(pos, 1));
                        if (no < app.player_max)
                        {
                            no = app.scr_hensu[269 + no];
                            one = app.ply_name_tbl[no];
                        }
                    }
                    else
                    {
                        // For any other letter, stepping back one place means the letter is read
                        // again on the next pass, so only the marker string is appended now.
                        pos--;
                    }
                }
                buf.Append(one);
            }
            result = buf.ToString();
        }
        return result;
    }
    /// <summary>
    /// Character numbers 0 to 6 read the stored name directly. Higher numbers read chr_name_tbl and
    /// pass it through the marker replacement.
    /// </summary>
    private string get_chr_name(gameSystem.GameLib app, int chr_no)
    {
        string result;
        if (chr_no < 7)
        {
            result = app.ply_name_tbl[chr_no];
        }
        else
        {
            string pname_chg = this.get_pname_chg(app, gameSystem.chr_name_tbl[chr_no]);
            result = pname_chg;
        }
        return result;
    }
    /// <summary>
    /// Rebuilds ply_name_tbl[chr_no] from scr_flg. The byte at name_flg_tbl[chr_no] holds the
    /// length, and that many bytes follow it, which are decoded as UTF-8.
    /// </summary>
    private void name_str_set(gameSystem.GameLib app, int chr_no)
    {
        // The entry is set to no504 first, so it keeps that value if building the byte array or
        // decoding throws.
        app.ply_name_tbl[chr_no] = RENTALIN.TEXT.no504;
        byte[] bytes = new byte[(int)app.scr_flg[this.name_flg_tbl[chr_no]]];
        int i;
        for (i = 0; i < bytes.Length; i++)
        {
            // The (byte) cast undoes the sbyte storage used by name_data_set. For example, a
            // stored -29 reads back as 227.
            bytes[i] = (byte)app.scr_flg[this.name_flg_tbl[chr_no] + 1 + i];
        }
        app.ply_name_tbl[chr_no] = System.Text.Encoding.UTF8.GetString(bytes);
    }
    /// <summary>
    /// Encodes name as UTF-8 into the block that name_str_set reads, writing the length first and
    /// then each byte.
    /// </summary>
    private void name_data_set(gameSystem.GameLib app, string name, int chr_no)
    {
        int i = 0;
        int cnt = 0;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
        if (bytes != null)
        {
            // The length goes in as sbyte, so it stays correct only up to 127 bytes. Bytes left
            // over from a longer earlier name are not cleared, but the new length byte keeps
            // name_str_set from reading them.
            app.scr_flg[this.name_flg_tbl[chr_no]] = (sbyte)bytes.Length;
            for (i = 0; i < bytes.Length; i++)
            {
                // Bytes above 127 are stored as negative values. For example, 0xE3 (227) is stored
                // as -29.
                app.scr_flg[this.name_flg_tbl[chr_no] + 1 + i] = (sbyte)(bytes[i] & 255);
            }
        }
    }
    private string get_quest_setumei_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder buf = new StringBuilder();
        string result = RENTALIN.TEXT.no505;
        int no = 0;
        if (name != RENTALIN.TEXT.no506)
        {
            int len = name.Length;
            for (int pos = 0; pos < len; pos++)
            {
                string one = name.Substring(pos, 1);
                // The pos + 1 < len test means a marker in the last position is copied as it is
                // and nothing is read past the end.
                if (pos + 1 < len && one == RENTALIN.TEXT.no507)
                {
                    pos++;
                    char c = name[pos];
                    if (c == 'P')
                    {
                        try
                        {
                            pos++;
                            no = int.Parse(name.Substring(pos, 1));
                            if (no < 6)
                            {
                                one = app.ply_name_tbl[no];
                            }
                        }
                        catch (Exception)
                        {
                            // If the character after P is missing or is not a digit, pos goes back
                            // to the P. The marker is appended, and the P and the following
                            // character are then copied as ordinary text.
                            pos--;
                        }
                    }
                    else
                    {
                        pos--;
                    }
                }
                buf.Append(one);
            }
            result = buf.ToString();
        }
        return result;
    }
    /// <summary>
    /// Marker replacement for tutorial text. While title_jump is 0, each marker becomes a player
    /// name, or no511 when the digit is 6 or more. When title_jump is nonzero, each marker becomes
    /// no512.
    /// </summary>
    private string get_tut_pname_chg(gameSystem.GameLib app, string name)
    {
        StringBuilder buf = new StringBuilder();
        string result = RENTALIN.TEXT.no508;
        int no = 0;
        if (name != RENTALIN.TEXT.no509)
        {
            int len = name.Length;
            for (int pos = 0; pos < len; pos++)
            {
                string one = name.Substring(pos, 1);
                if (one == RENTALIN.TEXT.no510)
                {
                    // The character after the marker is always consumed. If it is not P, no keeps
                    // the digit read for an earlier marker, or 0 if there was none, so that
                    // earlier name is used.
                    pos++;
                    if (name[pos] == 'P')
                    {
                        pos++;
                        no = int.Parse(name.Substring(pos, 1));
                    }
                    if (app.title_jump == 0)
                    {
                        if (no < 6)
                        {
                            one = app.ply_name_tbl[no];
                        }
                        else
                        {
                            one = RENTALIN.TEXT.no511;
                        }
                    }
                    else
                    {
                        one = RENTALIN.TEXT.no512;
                    }
                }
                buf.Append(one);
            }
            result = buf.ToString();
        }
        return result;
    }
    
    /// <summary>
    /// Set to 1 each time mini_map_draw gets past its screenshot checks.
    /// </summary>
    private static int mini_map_write_flg = 0;
    
    /// <summary>
    /// While either screenshot timer is above 0, mini_map_draw returns at once and changes nothing.
    /// </summary>
    private static int screen_shot_timer = 0;
    
    private static int screen_shot_timer2 = 0;
    
    /// <summary>
    /// Reset to 0 whenever mini_map_draw hides the minimap.
    /// </summary>
    private static int mini_map_on_cnt = 0;
    
    /// <summary>
    /// Run once per frame. It counts down the minimap wait timers, decides whether the minimap is
    /// shown, passes the display size setting to FieldManager.MiniMapCtrl, and registers touch key
    /// 37 over the visible minimap.
    /// </summary>
    private void mini_map_draw(gameSystem.GameLib app)
    {
        if (gameSystem.screen_shot_timer > 0 || gameSystem.screen_shot_timer2 > 0)
        {
            return;
        }
        int[][] ofs_tbl = new int[][]
		{
			new int[]
			{
				12,
				148
			},
			new int[]
			{
				12,
				148
			},
			new int[]
			{
				12,
				148
			},
			new int[]
			{
				12,
				148
			}
		};
        int[][] dir_tbl = new int[][]
		{
			new int[]
			{
				-1,
				0,
				3,
				-1
			},
			new int[]
			{
				3,
				2,
				-1,
				-1
			},
			new int[]
			{
				1,
				-1,
				-1,
				2
			},
			new int[]
			{
				-1,
				-1,
				1,
				0
			}
		};
        int map_x = app.scr_x - 1920;
        int map_y = app.scr_y - 1920;
        int map_w = 7680;
        int map_h = 7680;
        int cel_w = 128;
        int cel_h = 128;
        if (gameSystem.screen_shot_timer > 0 || gameSystem.screen_shot_timer2 > 0)
        {
            return;
        }
        gameSystem.mini_map_write_flg = 1;
        map_x = app.scr_min_x;
        map_y = app.scr_min_y;
        map_w = app.scr_max_x - map_x;
        map_h = app.scr_max_y - map_y;
        cel_w = map_w / 60;
        cel_h = map_h / 60;
        if (map_x < app.scr_min_x)
        {
            map_x = app.scr_min_x;
        }
        else if (map_x > app.scr_max_x - map_w)
        {
            if (app.scr_max_x - map_w < 0)
            {
                map_x = app.scr_min_x;
            }
            else if (app.scr_max_x - map_w < app.scr_min_x)
            {
                map_x = app.scr_min_x;
            }
            else
            {
                map_x = app.scr_max_x - map_w;
            }
        }
        if (map_y < app.scr_min_y)
        {
            map_y = app.scr_min_y;
        }
        else if (map_y > app.scr_max_y - map_h)
        {
            if (app.scr_max_y - map_h < 0)
            {
                map_y = app.scr_min_y;
            }
            else if (app.scr_max_y - map_h < app.scr_min_y)
            {
                map_y = app.scr_min_y;
            }
            else
            {
                map_y = app.scr_max_y - map_h;
            }
        }
        int draw_x = 0;
        int draw_y = 0;
        int cel_cnt_x = cel_w;
        int cel_cnt_y = cel_h;
        if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < cel_cnt_x)
        {
            cel_cnt_x = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
        }
        if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < cel_cnt_y)
        {
            cel_cnt_y = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
        }
        // Both timers drop by one per call and stop at 0. Only mini_map_draw_wait is used below to
        // hide the map.
        if (app.mini_map_wait > 0)
        {
            app.mini_map_wait--;
        }
        if (app.mini_map_draw_wait > 0)
        {
            app.mini_map_draw_wait--;
        }
        // The map is hidden while the draw wait is still running, while efe_wait_pha is nonzero,
        // while an effect whose low 7 bits are 11, 12, 14 or 22 is active, or when sys_save[142]
        // is 2 or more and short_menu_dis is positive. For example, efe_draw_flg 139 gives 139 &
        // 127 = 11, so the map is hidden.
        if (app.mini_map_draw_wait > 0 || app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && ((app.efe_draw_flg & 127) == 11 || (app.efe_draw_flg & 127) == 12 || (app.efe_draw_flg & 127) == 14 || (app.efe_draw_flg & 127) == 22)) || (app.sys_save[142] >= 2 && app.short_menu_dis > 0))
        {
            // Passing 0 hides the map, and in this case no touch key is registered this frame.
            Project3D.FieldManager.MiniMapCtrl(0);
            gameSystem.mini_map_on_cnt = 0;
        }
        else
        {
            // sys_save[65] is passed through as the display mode. Values 1 and 2 register a 160 or
            // 240 pixel square key, and any other value registers none.
            Project3D.FieldManager.MiniMapCtrl(app.sys_save[65]);
            int key_x;
            // A nonzero sys_save[148] anchors the key at the left edge. Otherwise it is anchored
            // at the right edge, with the key extending left from key_x.
            if (app.sys_save[148] != 0)
            {
                key_x = 20 - this.screen_ofx;
                if (gameSystem.iphoneX != 0)
                {
                    key_x += 70;
                }
                if (app.sys_save[65] == 1)
                {
					this.sys_key_req(37, key_x, 20 - this.screen_ofy, 160, 160, 1, 2);
                }
                else if (app.sys_save[65] == 2)
                {
					this.sys_key_req(37, key_x, 20 - this.screen_ofy, 240, 240, 1, 2);
                }
            }
            else
            {
                // Right-edge example: with screen_ofx 0, iphoneX set and sys_save[65] 2, key_x is
                // 940 - 70 = 870, so the key covers x from 630 to 870.
                key_x = 940 + this.screen_ofx;
                if (gameSystem.iphoneX != 0)
                {
                    key_x -= 70;
                }
                if (app.sys_save[65] == 1)
                {
					this.sys_key_req(37, key_x - 160, 20 - this.screen_ofy, 160, 160, 1, 2);
                }
                else if (app.sys_save[65] == 2)
                {
					this.sys_key_req(37, key_x - 240, 20 - this.screen_ofy, 240, 240, 1, 2);
                }
            }
        }
    }
    /// <summary>
    /// Draws a filled rectangle for each visible warp and for each type-12 event character. Map
    /// cells are scaled by 4, each rectangle is clipped to the window that starts at (sx, sy) and
    /// measures size_x by size_y, and the result is moved to screen offset (ofx, ofy).
    /// </summary>
    private void mini_map_parts_set(gameSystem.GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy)
    {
        int scale = 4;
        for (int i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                int visible = 1;
                // When scr_hensu[299] is 0 or less, a warp near a map_pos_tbl entry is hidden
                // until that entry's flags are set. When it is positive, every active warp is
                // shown.
                if (app.scr_hensu[299] <= 0)
                {
                    int j;
                    for (j = 1; j < this.map_pos_tbl.Length; j++)
                    {
                        // Entry 0 of map_pos_tbl is skipped. A warp matches when its cell is from
                        // 2 before to 1 after the entry's cell on both axes, and the first
                        // matching entry is used.
                        if ((int)app.worp_x[i] / app.map_cel_size >= (int)this.map_pos_tbl[j][0] - 2 && (int)app.worp_x[i] / app.map_cel_size < (int)this.map_pos_tbl[j][0] + 2 && (int)app.worp_y[i] / app.map_cel_size >= (int)this.map_pos_tbl[j][1] - 2 && (int)app.worp_y[i] / app.map_cel_size < (int)this.map_pos_tbl[j][1] + 2)
                        {
                            break;
                        }
                    }
                    if (j < this.map_pos_tbl.Length)
                    {
                        for (int k = 0; k < 2; k++)
                        {
                            // Each of the entry's two map_bit_tbl values that is 0 or more must
                            // have its bit set in the 3-entry block at scr_hensu[312]. The first
                            // one that is clear hides the warp, while negative values are ignored.
                            if (this.map_bit_tbl[j][k] >= 0 && (this.sint_bit_get(app, app.scr_hensu, 312, 3, (int)(this.map_bit_tbl[j][k] + 1)) == 0))
                            {
                                visible = 0;
                                break;
                            }
                        }
                    }
                }
                if (visible != 0)
                {
                    // The cell index is multiplied by 4, plus 1 when the position is not on a cell
                    // boundary. For example, worp_x 130 with a cell size of 60 gives 130 / 60 = 2,
                    // then 8, and the remainder 10 raises it to 9.
                    int x = (int)app.worp_x[i] / app.map_cel_size * scale;
                    int y = (int)app.worp_y[i] / app.map_cel_size * scale;
                    if ((int)app.worp_x[i] % app.map_cel_size != 0)
                    {
                        x++;
                    }
                    if ((int)app.worp_y[i] % app.map_cel_size != 0)
                    {
                        y++;
                    }
                    // Size in cells times 4. Integer division means an attribute smaller than one
                    // cell gets zero width or height.
                    int w = (int)app.worp_atr_size_x[i] / app.map_cel_size * scale;
                    int h = (int)app.worp_atr_size_y[i] / app.map_cel_size * scale;
                    // The rectangle is drawn only if it overlaps the window. It is then trimmed on
                    // the side where it sticks out, left before right and top before bottom.
                    if (x + w >= sx && x < sx + size_x && y + h >= sy && y < sy + size_y)
                    {
                        if (x < sx)
                        {
                            int dx = sx - x;
                            x += dx;
                            w -= dx;
                        }
                        else if (x + w > sx + size_x)
                        {
                            int dx = x + w - (sx + size_x);
                            w -= dx;
                        }
                        if (y < sy)
                        {
                            int dy = sy - y;
                            y += dy;
                            h -= dy;
                        }
                        else if (y + h > sy + size_y)
                        {
                            int dy = y + h - (sy + size_y);
                            h -= dy;
                        }
                        // The position becomes relative to the window origin and is then moved to
                        // the screen position given by ofx and ofy.
                        x = x - sx + ofx;
                        y = y - sy + ofy;
                        int color = 65280;
                        this.__setColor(app, color);
                        this._fillRect(x, y, w, h);
                    }
                }
            }
        }
        // Event characters of type 12 use the same scaling and clipping, but they have no
        // visibility flags and no one-unit adjustment for being off a cell boundary.
        for (int i = 0; i < app.eveChrCnt; i++)
        {
            if (app.gchr_flg[i] != 0 && app.gchr_char_type[i] == 12)
            {
                int x = (int)app.gchr_x[i] / app.map_cel_size * scale;
                int y = (int)app.gchr_y[i] / app.map_cel_size * scale;
                int w = (int)app.gchr_atr_size_x[i] / app.map_cel_size * scale;
                int h = (int)app.gchr_atr_size_y[i] / app.map_cel_size * scale;
                if (x + w >= sx && x < sx + size_x && y + h >= sy && y < sy + size_y)
                {
                    if (x < sx)
                    {
                        int dx = sx - x;
                        x += dx;
                        w -= dx;
                    }
                    else if (x + w > sx + size_x)
                    {
                        int dx = x + w - (sx + size_x);
                        w -= dx;
                    }
                    if (y < sy)
                    {
                        int dy = sy - y;
                        y += dy;
                        h -= dy;
                    }
                    else if (y + h > sy + size_y)
                    {
                        int dy = y + h - (sy + size_y);
                        h -= dy;
                    }
                    x = x - sx + ofx;
                    y = y - sy + ofy;
                    int color = 65280;
                    this.__setColor(app, color);
                    this._fillRect(x, y, w, h);
                }
            }
        }
    }
    /// <summary>
    /// Draws the minimap. It shows part of image 57 around the scroll character, overlays warp and
    /// event rectangles, and draws a blinking 4 by 4 marker at the character. map_px is passed by
    /// reference because the position shift made for pos is also seen by the caller.
    /// </summary>
    private void mini_map_write_new(gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, ref int map_px, int map_py, int ofx, int ofy, int pos = -1)
    {
        int base_y = 498;
        int base_x = 22;
        int area_no = app.scr_hensu[90];
        int[] work = new int[2];
        int scale = 2;
        int div = 2;
        // Nothing is drawn until the map has a size and image 57 is loaded.
        if (app.map_size_x != 0 && this.shared_data.all_img[57] != -1)
        {
            int cel_x = sx_base / app.map_cel_size;
            int cel_y = sy_base / app.map_cel_size;
            int rem_x = sx_base % app.map_cel_size;
            int rem_y = sy_base % app.map_cel_size;
            int area_w = (int)((short)((this.screen_width + 59) / 60)) / 2 * 4;
            int area_h = (int)((short)((this.screen_height + 59) / 60)) / 2 * 4;
            area_w = (app.scr_max_x - app.scr_min_x) / 60;
            area_h = (app.scr_max_y - app.scr_min_y) / 60;
            int view_w = area_w;
            int view_h = area_h;
            int top_x;
            int top_y;
            int unused_flg = 0;
            int alpha = 100;
            int frame_x = 8;
            int frame_y = 8;
            // The window is 64 cells square when sys_save[65] is 2 and 32 cells square otherwise.
            if (app.sys_save[65] == 2)
            {
                view_w = 64;
                view_h = 64;
            }
            else
            {
                view_w = 32;
                view_h = 32;
            }
            // Any pos other than -1 or 1 moves the map left by the window width in screen units.
            // That is 32 * 2 * 2 = 128 for the small map and 256 for the large one.
            if (pos != -1 && pos != 1)
            {
                map_px -= view_w * scale * 2;
            }
            // The scroll character's cell sets where the window is centred. The clamps that follow
            // use 60 as the cell size.
            int chr_x = app.gchr_x[app.v2_scr_chr] / app.map_cel_size;
            int chr_y = app.gchr_y[app.v2_scr_chr] / app.map_cel_size;
            top_x = view_w;
            top_y = view_h;
            int gap;
            int start_x;
            int start_y;
            // A map no wider than the window is centred instead. For example, a 20-cell map in a
            // 32-cell window gives a gap of 6, so top_x becomes -6, which is turned into left
            // padding below.
            if ((app.scr_max_x - app.scr_min_x) / 60 <= top_x)
            {
                gap = (top_x - (app.scr_max_x - app.scr_min_x) / 60) / 2;
                if (gap < 0)
                {
                    gap *= -1;
                }
                top_x = -gap;
            }
            else
            {
                // A wider map centres the window on the character and keeps it inside the map. For
                // example, with a 100-cell map starting at 0 and a 32-cell window, a character at
                // cell 10 gives -6, clamped to 0, and one at cell 90 gives 74, clamped to 68.
                start_x = chr_x - top_x / 2;
                start_y = chr_y - top_y / 2;
                if (start_x < app.scr_min_x / 60)
                {
                    start_x = app.scr_min_x / 60;
                }
                else if (start_x + top_x > app.scr_max_x / 60)
                {
                    start_x = app.scr_max_x / 60 - top_x;
                }
                top_x = start_x;
            }
            if ((app.scr_max_y - app.scr_min_y) / 60 <= top_y)
            {
                gap = (top_y - (app.scr_max_y - app.scr_min_y) / 60) / 2;
                if (gap < 0)
                {
                    gap *= -1;
                }
                top_y = -gap;
            }
            else
            {
                start_x = chr_x - top_x / 2;
                start_y = chr_y - top_y / 2;
                if (start_y < app.scr_min_y / 60)
                {
                    start_y = app.scr_min_y / 60;
                }
                else if (start_y + top_y > app.scr_max_y / 60)
                {
                    start_y = app.scr_max_y / 60 - top_y;
                }
                top_y = start_y;
            }
            int pad_x = 0;
            int pad_y = 0;
            // A negative start becomes padding. In the 20-cell example, pad_x is 6 and the visible
            // width shrinks to 26 cells, so the image is drawn inset rather than scrolled before
            // the map's edge.
            if (top_x < 0)
            {
                pad_x = top_x * -1;
                view_w -= pad_x;
                top_x = 0;
            }
            if (top_y < 0)
            {
                pad_y = top_y * -1;
                view_h -= pad_y;
                top_y = 0;
            }
            // The character's position inside the window, at 2 units per cell.
            int mark_x = (app.gchr_x[app.v2_scr_chr] / 60 - top_x) * scale;
            int mark_y = (app.gchr_y[app.v2_scr_chr] / 60 - top_y) * scale;
            // The 8 taken off pad_x cancels frame_x, which is added back at every draw below.
            pad_x *= scale;
            pad_x -= 8;
            pad_y *= scale;
            top_x *= scale;
            top_y *= scale;
            view_w *= scale;
            view_h *= scale;
            div = 1;
            // The source rectangle starts at top_x in 2-per-cell units plus the sub-cell remainder
            // of sx_base divided by 30, and it spans the visible window.
            this.SprReqSub(this.shared_data.all_img[57], pad_x + map_px + frame_x, pad_y + map_py + frame_y, (rem_x / (60 / scale) + top_x) / div, (rem_y / (60 / scale) + top_y) / div, view_w / div, view_h / div, 0, 0, 200 * div, 200 * div, 0, -1, 0, alpha, 100);
            int mod_x = top_x % 5;
            int mod_y = top_y % 5;
            int blk_x = top_x / 5;
            int blk_y = top_x / 5;
            // The overlay gets the window origin and size doubled, which matches the
            // 4-units-per-cell scale used inside mini_map_parts_set. It is drawn 2 pixels up and
            // to the left of the map image.
            this.mini_map_parts_set(app, (rem_x / (60 / scale) + top_x) * 2, (rem_y / (60 / scale) + top_y) * 2, view_w * 2, view_h * 2, 0, 0, (pad_x + map_px + frame_x) - 2, (pad_y + map_py + frame_y) - 2);

            int color;
            // The marker colour switches every 8 ticks of sysTim, so it blinks.
            if ((app.sysTim / 8 & 1) == 0)
            {
                color = 1052896;
            }
            else
            {
                color = 16777215;
            }
            this.__setColor(app, color);
            // The marker position is doubled to the same 4-per-cell scale as the overlay, and 2 is
            // subtracted so the 4 by 4 square is centred on the character.
            this._fillRect(pad_x + map_px + frame_x + mark_x * 2 - 2, pad_y + map_py + frame_y + mark_y * 2 - 2, 4, 4);
        }
    }
}
