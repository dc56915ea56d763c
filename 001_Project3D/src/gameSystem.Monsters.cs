/*
 * Picks the monsters for a battle and builds their stat blocks, with helpers for enemy names,
 * split multi-hit damage and target checks. now_monster_set fills app.now_monster_group_tbl with
 * monster numbers, using -1 for an empty slot. btl_mon_name_get turns those numbers into names,
 * and monster_set reads the same list to fill app.monster_dat_tbl. monster_set only works after
 * monster_data_all_read has copied the stat file into app.monster_all_data, because it does
 * nothing while that is null. Columns 0-5 of a stat block come from monster_dat_tbl2; the rest
 * come from four-byte file records, scaled by the monster_stat_tbl row for level - 1 (capped at
 * row 98), with most columns gaining 2 per level past the cap. shoukan_mon_set builds one block in
 * a similar way into app.monster_dat_tbl_uni, but reads the file itself.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Number of usable entries in map_not_set_monster_tbl. now_monster_set draws from that table
    /// only while this is above 0, and it takes the drawn index modulo this count.
    /// </summary>
    int map_not_set_monster_tbl_cnt;
    /// <summary>
    /// monster_set writes the value into column 5 of the monster's block, after the
    /// monster_dat_tbl2 copy, whenever the value is kept.
    /// </summary>
    int[] monster_life_tbl = monster_life_tbl_make();		// life override per monster, 0xFFFF in the low bits = none; the data is not in the project

    // Plain form: no monster has a life override.
    static int[] monster_life_tbl_make()
    {
        // Instance field initializers run after static ones, so monster_name_tbl is already filled
        // here. Its length gives one entry per monster number.
        int[] tbl = new int[monster_name_tbl.Length];
        for (int i = 0; i < tbl.Length; i++)
        {
            // monster_set tests only the low 16 bits against 0xFFFF. Every entry set here is
            // therefore skipped, and column 5 keeps the monster_dat_tbl2 value.
            tbl[i] = 0xFFFF;
        }
        return tbl;
    }

    private int[] map_not_set_monster_tbl = new int[0];		// content not in the project; sized to the indexes read: index below map_not_set_monster_tbl_cnt (0)


    // One row per monster (btl_init's tbl_idx is the monster number); plain form: monster 0 has skill 0, the normal attack.
    private short[][] monster_skill_tbl = { new short[] { 0 } };
    // Plain forms (the project holds none of these tables): one enemy group of one monster.
    // Group row: candidates 0-3, minimum and maximum count 4-5, capped monster and cap 6-7
    // (now_monster_set); group 0 is monster 0 alone (a symbol's party is the candidates, -1 none).
    private short[][] monster_group_tbl = new short[][] {
        new short[] { 0, -1, -1, -1, 1, 1, -1, -1 },
    };
    // One row per monster of monster_name_tbl, columns 0-5 copied into monster_dat_tbl; column 3
    // is the level (1 for monster 0), the rest 0.
    private short[][] monster_dat_tbl2 = monster_dat_tbl2_make();
    // Rows are level - 1 (0..98, monster_set caps at 98), one percent per scaled stat; 100 keeps
    // the file values. 13 columns: monster_dat_tbl holds 19, six of them before the stats.
    private short[][] monster_stat_tbl = monster_stat_tbl_make();

    /// <summary>
    /// Builds one six-column row per monster name, all zero except monster 0's level. A zero in
    /// column 1 matches none of the kinds that now_monster_set tests (1, 2, 3, 7), so a forced
    /// monster keeps its rolled count.
    /// </summary>
    static short[][] monster_dat_tbl2_make()
    {
        short[][] tbl = new short[monster_name_tbl.Length][];
        for (int i = 0; i < tbl.Length; i++)
        {
            tbl[i] = new short[6];
        }
        // Level 1 makes monster_set and shoukan_mon_set use monster_stat_tbl row 0.
        tbl[0][3] = 1;
        return tbl;
    }

    /// <summary>
    /// Builds 99 rows, one per level 1 to 99, with 13 columns each, every cell at 100. Scaling then
    /// leaves file values unchanged: 37 * 100 / 100 = 37.
    /// </summary>
    static short[][] monster_stat_tbl_make()
    {
        short[][] tbl = new short[99][];
        for (int i = 0; i < tbl.Length; i++)
        {
            tbl[i] = new short[13];
            for (int j = 0; j < tbl[i].Length; j++)
            {
                tbl[i][j] = 100;
            }
        }
        return tbl;
    }
    private short[][] ran_dam_draw_wait = new short[0][];		// content not in the project; sized to the indexes read: rows looped by Length
    private float[] fuyuu_pos_ofs = new float[KEY_DIR_6];		// content not in the project; sized to the indexes read: sysTim % KEY_DIR_6
    private string[] hako_name_tbl = System.Array.ConvertAll(new string[6], _ => "");		// content not in the project; sized to the indexes read: enemy numbers 999..1004 (- 999); empty strings
    /// <summary>
    /// Indexed by monster number. The comments at the row ends give the index range each line
    /// covers. The same name can appear at several numbers, so a name does not identify one
    /// monster.
    /// </summary>
    private static readonly string[] monster_name_tbl = {
     "スライム",	 "スライム",	 "スライム",	 "スライム",	 "ドラキー",	 "ドラキーマ",	 "おばけありくい",	 "おばけこうもり",	 "おばけきのこ",	 "ゆうれいそう",//0000 -0009
     "どろにんぎょう",	 "メタルスライム",	 "はぐれメタルべあ",	 "メイジとうもり",	 "バブルスライム",	 "ポイズンウーズ",	 "マドハンド",	 "スライムべス",	 "おばけもぐら",	 "くさったしたい",	//0010 -0019
     "ゾンビーキング",	 "おばけありくいドン",	 "はいがにんぎょう",	 "キャットフライ",	 "おどるほうせき",	 "てんしのはね",	 "いっかくウサギ",	 "おばけきのこ",	 "こうもりおとこ",	 "おおありくい",//0020 -0029
     "うごめくランプ",	 "どくどくまんじゅう",	 "メタルドラゴン",	 "じごくのよろい",	 "まめつぶたち",	 "モンスター",	 "リカント",	 "おおおんどる",	 "ヘルジャスト",	 "スライムおっと",//0030 -0039
     "グレムリン",	 "フローター",	 "キラービー",	 "リカントへい",	 "ミライン",	 "ミッドウーズ",	 "カーバンクル",	 "ドロルン",	 "ブラウニー",	 "かなづちにんじん",//0040 -0049
     "ガップル",	 "ガーゴイル",	 "てまねきネズミ",	 "やみおおかみ",	 "くねくね芋虫",	 "ソルジャーアント",	 "ドッペルゲンガー",	 "マッドハンド",	 "ひとくいおおかみ",	 "バブルマン",//0050 -0059
     "リカール",	 "マージマタンゴ",	 "くさったしたい",	 "バブルスライム",	 "メイジとうもり",	 "バブルリーフ",	 "あやつりじゅつし",	 "グレイトリカント",	 "きめんどうし",	 "ポイズンウーズ",//0060 -0069
     "スライムべス",	 "ちんじゅうぐさ",	 "マドンナチック",	 "ミッドウーズ",	 "わらいふくろう",	 "バブルくらげ",	 "ボーンガゴイル",	 "じんめんガマ",	 "みみせんにん",	 "バブルスライム",//0070 -0079
     "メイジともり",	 "バブルスライム",	 "メイジともり",	 "ポイズンウーズ",	 "ミッドウーズ",	 "ブラウニー",	 "リビングデッド",	 "デッキーヌ",	 "ヘルストライダー",	 "キラーマシン",	 "モーモン",//0080 -0090
    };


    /// <summary>
    /// The first row of ran_dam_draw_wait whose column 0 equals skl_idx decides the result; no
    /// match gives 0. If column 1 is -1, the wait grows linearly with the hit index. Otherwise
    /// column 1 + wait_idx holds that hit's wait directly. shared_data.wait_ofs is added in both
    /// cases.
    /// </summary>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max)
    {
        int ii, kk;
        int dmy = 0;

        for (kk = ran_dam_draw_wait.Length, ii = 0; ii < kk; ii++)
        {
            if (ran_dam_draw_wait[ii][0] == skl_idx)
            {
                if (ran_dam_draw_wait[ii][1] == -1)       //ランダム
                {
                    // Base plus step per hit. With column 2 = 4, column 3 = 3, wait_idx 2 and an
                    // offset of 0, the result is 4 + 6 = 10.
                    return ran_dam_draw_wait[ii][2] + ran_dam_draw_wait[ii][3] * wait_idx + shared_data.wait_ofs;
                }
                else
                {
                    // Guards the row end. A row of length 4 serves wait_idx 0 to 2, and wait_idx 3
                    // returns 0 instead of reading past the end.
                    if (ran_dam_draw_wait[ii].Length <= (1 + wait_idx))
                    {
                        return 0;
                    }
                    else
                    {
                        return ran_dam_draw_wait[ii][1 + wait_idx] + shared_data.wait_ofs;
                    }
                }
            }
        }
        return dmy;
    }


    /// <summary>
    /// Returns 1 when soubi_kouka_chk reports effect 94 for battler idx, else 0.
    /// </summary>
    private int non_death_chk(GameLib app, int idx)
    {
        int ret = 0;

        if (soubi_kouka_chk(app, idx, 94) != 0)
        {
            ret = 1;
        }

        return ret;
    }



    /// <summary>
    /// Splits one damage value over max hits. Each hit is reduced, may be zeroed, and is sent to
    /// dam_draw_req_sub with its own wait, spaced wait_base apart. The returned values are summed
    /// into app.all_damage_point. With flg 99 the loop draws nothing, and only app.keep_snd_wait is
    /// set at the end.
    /// </summary>
    private void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg, int wait_base = 1)
    {

        int ii;

        int ser_dam = dam;

        // The total is reset only for a drawing call, so a flg 99 call leaves the previous total
        // intact.
        if (flg != 99)
        {
            app.all_damage_point = 0;
        }

        for (ii = 0; ii < max; ii++)
        {

            if (flg != 99)
            {
                // Each hit restarts from the original value, so the division below is not repeated
                // across hits.
                dam = ser_dam;



                // Zero damage stays zero, and with app.dam_non_hendou every hit carries the full
                // value.
                if (ser_dam != 0 && !app.dam_non_hendou)
                {
                    if (mode == 0)
                    {
                        // Mode 0 gives every hit half the damage whatever max is. Other modes
                        // share it out: dam 9 over max 3 gives 3 per hit, while mode 0 gives 4 per
                        // hit.
                        dam >>= 1;		//割る
                    }
                    else
                    {
                        dam /= max;
                    }

                    // Nonzero damage never rounds down to nothing. Dam 2 over 3 hits gives 0,
                    // which becomes 1.
                    if (dam <= 0) { dam = 1; }
                }


                // Only when btl_chr_def[idx] is -1, flg is not 6 and effect 112 is absent: a roll
                // of srnd % 100 below KEY_DIR_ANA_ALL zeroes this hit.
                if ((app.btl_chr_def[idx] == -1) && (flg != 6) && (soubi_kouka_chk(app, idx, 112) == 0)) if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                    {
                        dam = 0;
                    }

                // The damage goes in negated, and hit ii is scheduled at wait + ii * wait_base.
                // The call's return replaces dam, and the total below adds it negated back.
                dam = dam_draw_req_sub(app, idx, dam * -1, wait + (ii * wait_base), flg);



                app.all_damage_point += dam * -1;


                // Only hits that came back nonzero add to use_idx's combo count.
                if (dam != 0)
                {
                    skl_combo_num_add(app, use_idx);
                }

                // The draw position steps through 0 to 6 and then wraps, so consecutive hits use
                // seven slots in turn.
                app.dam_draw_position++;

                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            } //if (flg != 99)
        }

        if (flg != 99)
        {
            // After the loop ii equals max, so the stored wait is wait + (max - 1) * 2. For wait
            // 10 and max 3 that is 14. The step is 2 here whatever wait_base is.
            app.keep_atk_wait = (sbyte)(wait + ((ii - 1) << 1));
        }
        else
        {
            app.keep_snd_wait = (sbyte)(wait + ((ii - 1) << 1));
        }
    }



    private void chr_non_draw_req(GameLib app, int skl_no, int chr_no)
    {
    }





    private void dam_sound_req(GameLib app, int skl_idx, int num, int wait)
    {
    }




    /// <summary>
    /// Appends to name rather than replacing it, so the caller clears the builder first. tbl_idx
    /// must be a valid monster_name_tbl index.
    /// </summary>
    private void one_btl_mon_name_get(GameLib app, int tbl_idx, System.Text.StringBuilder name)
    {
        name.Append(monster_name_tbl[tbl_idx]);
    }



    /// <summary>
    /// Fills app.btl_mon_name from the front with the names of the non-negative entries in slots
    /// 0-3 of app.now_monster_group_tbl. Empty slots are skipped, not kept: {5, -1, 7, -1} puts
    /// names at 0 and 1. Entries past the last filled one keep their old text.
    /// </summary>
    private void btl_mon_name_get(GameLib app, int tbl_idx)
    {
        int ii, tbl, ci;
        System.Text.StringBuilder s = new System.Text.StringBuilder();


        ci = 0;

        for (ii = 0; ii < 4; ii++)
        {
            if (ii < 4)
            {
                tbl = app.now_monster_group_tbl[ii];

                if (tbl >= 0)
                {
                    // The builder is reused for each slot and one_btl_mon_name_get only appends,
                    // so it is emptied before each name.
                    s.Length = 0;
                    one_btl_mon_name_get(app, tbl, s);
                    app.btl_mon_name[ci] = s.ToString();
                    ci++;
                }
            }
        }
    }



    /// <summary>
    /// Copies the first max skill numbers of monster_skill_tbl row tbl_idx into enemy chr_idx's
    /// skill list, so the row must hold at least max entries. Any number at or above
    /// skill_name_tbl.Length is replaced by 200. If that table had 150 entries, skill 160 would
    /// become 200.
    /// </summary>
    private void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max)
    {
        int ii;
        int j = skill_name_tbl.Length;
        for (ii = 0; ii < max; ii++)
        {
            app.btl_emy_skill[chr_idx][ii] = monster_skill_tbl[tbl_idx][ii];

            if (app.btl_emy_skill[chr_idx][ii] >= j)
            {
                app.btl_emy_skill[chr_idx][ii] = 200;
            }
        }
    }



    //もんすたーの設定
    private void now_monster_set(GameLib app, int tbl_idx, int mode, short[][] metal_in_monster_group_tbl = null)
    {
        // Fills app.now_monster_group_tbl for one encounter. Mode 0 with scr_hensu[276] at 0
        // copies a fixed row and stops. Otherwise a group row (0-249) gives a rolled count and a
        // monster rolled per slot, while higher rows are copied whole. Flag 16384 in tbl_idx
        // forces one monster into every slot. mst_no_keep_tbl collects the distinct numbers
        // placed, up to four.
        int ii, jj, zz, kk, tbl;
        int now_mon_idx = 0;
        sbyte ser_tbl_ctr = 0;
        short max_tag_ok_cnt = 0;
        short max_tag_ok_cnt_sv = 0;
        short tag_ok_cnt, tag_list_cnt;
        int yosei_gsp = 4, yosei_max;
        int loop_cnt;
        short[][] mst_group;



        max_tag_ok_cnt += (short)soubi_kouka_chk(app, -1, 90);
        max_tag_ok_cnt_sv += (short)soubi_kouka_chk(app, -1, 91);


        // Both the distinct-monster list and the slot lists are cleared first, so slots left
        // unfilled below read as 0 and -1 respectively.
        for (jj = 0; jj < 4; jj++)
        {
            app.mst_no_keep_tbl[jj] = 0;
        }

        for (jj = 0; jj < 4; jj++)
        {
            app.now_monster_group_tbl[jj] = -1;
            app.mon_set_area_tbl[jj] = -1;
        }


        if (mode == 0)
        {
            // The fixed row is chosen by app.btl_emy_pos_num, and all four slots are copied as
            // they are, with no count or candidate rolls.
            if (app.scr_hensu[276] == 0)
            {
                for (jj = 0; jj < 4; jj++)
                {
                    app.now_monster_group_tbl[jj] = app.emy_btl_no_tbl[app.btl_emy_pos_num, jj];
                }

                return;
            }
        }



        tbl = -1;
        // Bit 16384 means the low 10 bits name one monster, and group row 0 supplies only the
        // count limits. For example, 16384 + 12 fills every slot with monster 12.
        if (tbl_idx != -1 && (tbl_idx & 16384) != 0)
        {
            tbl = tbl_idx & 1023;
            tbl_idx = 0;
        }

        // A caller-supplied table replaces monster_group_tbl, and its row 0 is always used.
        if (metal_in_monster_group_tbl != null)
        {
            mst_group = metal_in_monster_group_tbl;
            tbl_idx = 0;
        }
        else
        {
            mst_group = monster_group_tbl;
        }

        if (tbl_idx >= 0 && tbl_idx < 250)
        {
            //モンスター配置
            if (mst_group[tbl_idx][5] == mst_group[tbl_idx][4])
            {
                tag_list_cnt = mst_group[tbl_idx][5];
            }
            else
            {
                tag_list_cnt = (short)(srnd(app) % (mst_group[tbl_idx][5] - mst_group[tbl_idx][4] + 1) + mst_group[tbl_idx][4]);
            }

            jj = -1;

            if (tbl == -1)
            {
                // The capped monster (column 6) applies only to rolled groups. jj stays -1 for a
                // forced monster, which turns the cap off.
                jj = mst_group[tbl_idx][6];
            }

            yosei_max = 0;
            loop_cnt = 0;

            // The count is fitted to the party size from player_num_get. A party below yosei_gsp
            // (4) has a 90 percent chance of facing no more monsters than members. A larger party
            // facing at least as many has a KEY_DIR_6 percent chance of one fewer. A count of 1
            // against a larger party is rolled once more.
            if (player_num_get(app) < yosei_gsp)
            {
                if (tag_list_cnt >= player_num_get(app)) if ((srnd(app) % 100) < 90)
                    {
                        tag_list_cnt = (short)player_num_get(app);
                    }
            }
            else if (tag_list_cnt >= player_num_get(app))
            {
                if ((srnd(app) % 100) < KEY_DIR_6)
                {
                    tag_list_cnt = (short)(player_num_get(app) - 1);
                }
            }
            else if (tag_list_cnt == 1)
            {
                if (mst_group[tbl_idx][5] == mst_group[tbl_idx][4])
                {
                    tag_list_cnt = mst_group[tbl_idx][5];
                }
                else
                {
                    tag_list_cnt = (short)(srnd(app) % (mst_group[tbl_idx][5] - mst_group[tbl_idx][4] + 1) + mst_group[tbl_idx][4]);
                }
            }

            if (tbl != -1)
            {
                // A forced monster's column 1 in monster_dat_tbl2 limits the count: kinds 2, 7 and
                // 3 come alone, and kind 1 comes at most in pairs.
                if (monster_dat_tbl2[tbl][1] == 2 || monster_dat_tbl2[tbl][1] == 7 || monster_dat_tbl2[tbl][1] == 3)
                {
                    tag_list_cnt = 1;
                }
                else if (monster_dat_tbl2[tbl][1] == 1 && tag_list_cnt > 2)
                {
                    tag_list_cnt = 2;
                }
            }


            tag_ok_cnt = 0;
            // Runs until tag_list_cnt slots are accepted. A rejected pick leaves tag_ok_cnt
            // unchanged, so the same slot is rolled again.
            while (tag_ok_cnt < tag_list_cnt)
            {
                if (tbl != -1)
                {
                    app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = (short)tbl;
                }
                else
                {
                    // One roll of 0-99 chooses the candidate column. Below KEY_DIR_11 picks column
                    // 0, below KEY_DIR_ANA_ALL picks column 1, below 75 picks column 2, and
                    // anything else picks column 3.
                    zz = srnd(app) % 100;

                    if (zz < KEY_DIR_11)
                    {
                        //MASTER
                        app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = mst_group[tbl_idx][0];
                    }
                    else if (zz < KEY_DIR_ANA_ALL)
                    {
                        //MASTER
                        if ((map_not_set_monster_tbl_cnt > 0) && ((srnd(app) % 100) < KEY_DIR_ANA_ALL))
                        {

                            // The entry index is (srnd % 100) % count. A roll of 57 with a count
                            // of 4 takes entry 1.
                            app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = (short)map_not_set_monster_tbl[(srnd(app) % 100) % map_not_set_monster_tbl_cnt];

                        }
                        else
                        {
                            app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = mst_group[tbl_idx][1];
                        }
                    }
                    else if (zz < 75)
                    {
                        app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = mst_group[tbl_idx][2];
                    }
                    else
                    {
                        app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = mst_group[tbl_idx][3];
                    }
                }


                // A -1 candidate is a miss: nothing is accepted and the slot is tried again.
                if (app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] != -1)
                {
                    // The capped monster is accepted only while fewer than column 7 copies are
                    // placed. With a cap of 1, a second pick of it is rejected and the slot is
                    // rolled again.
                    if (jj != -1 && mst_group[tbl_idx][7] != -1 && jj == app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx])
                    {
                        if (yosei_max < mst_group[tbl_idx][7])
                        {

                            // A number is added to mst_no_keep_tbl only if it is not already
                            // there, so the list holds each placed monster once.
                            for (kk = 0; kk < 4; kk++)
                            {
                                if (app.mst_no_keep_tbl[kk] == app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx])
                                {
                                    break;
                                }
                            }
                            if (kk == 4)
                            {
                                app.mst_no_keep_tbl[ser_tbl_ctr++] = app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx];
                            }
                            yosei_max++;
                            tag_ok_cnt++;
                        }
                    }
                    else
                    {
                        for (kk = 0; kk < 4; kk++)
                        {
                            if (app.mst_no_keep_tbl[kk] == app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx])
                            {
                                break;
                            }
                        }
                        if (kk == 4)
                        {
                            app.mst_no_keep_tbl[ser_tbl_ctr++] = app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx];
                        }
                        tag_ok_cnt++;
                    }
                }


                loop_cnt++;
                // After 201 passes the current slot gets monster 30 and filling stops. This ends
                // the loop even when the picks keep missing or hitting the cap.
                if (loop_cnt > 200)
                {
                    app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = 30;
                    tag_ok_cnt++;
                    break;
                }//無限ループ防止
            }
        }
        else if (tbl_idx >= 0)             //const LOAD
        {
            // Rows from 250 up are copied entry by entry into the same slot numbers, with no
            // rolls. The whole row length is copied.
            kk = mst_group[tbl_idx].Length;
            for (tag_ok_cnt = 0; tag_ok_cnt < kk; tag_ok_cnt++)
            {
                app.now_monster_group_tbl[tag_ok_cnt + now_mon_idx] = mst_group[tbl_idx][tag_ok_cnt];
            }
        }
    }



    /// <summary>
    /// Builds one monster's stat block into app.monster_dat_tbl_uni from the stat file it reads
    /// into app.any_buff. Bytes 2-3 give dmy, the number of four-byte fields per monster. Columns
    /// 0-5 come from monster_dat_tbl2, and field ii goes to column 6 + ii.
    /// </summary>
    private void shoukan_mon_set(GameLib app, int mon_no)
    {

        string work_name = string.Format(RENTALIN.TEXT.no2250, KEY_DIR_8);


        int ii, chr_idx, dmy, stat_idx;
        int no;
        int monster_stat_max;
        int[] make_tbl;


        no = file_read(work_name, app.any_buff, 0, 524288, 1);

        // Both header counts are 16-bit, with the low byte first.
        monster_stat_max = (app.any_buff[1] & 255) << 8 | (app.any_buff[0] & 255);
        dmy = (app.any_buff[3] & 255) << 8 | (app.any_buff[2] & 255);


        make_tbl = new int[dmy];

        chr_idx = mon_no;
        for (int i = 0; i <= 5; i++)
        {
            app.monster_dat_tbl_uni[i] = monster_dat_tbl2[chr_idx][i];
        }

        for (ii = 0; ii < dmy; ii++)
        {

            // When scr_flg[140] is 2, monster numbers from 999 up read records 100 monsters
            // further on. Otherwise the offset is 4 + (mon * dmy + ii) * 4: monster 3 with 10
            // fields reads field 2 at 132.
            if ((app.scr_flg[140] == 2) && (chr_idx >= 999))
            {
                no = 4 + (((chr_idx + 100) * dmy + ii) * 4);
            }
            else
            {
                no = 4 + (((chr_idx) * dmy + ii) * 4);
            }

            // The value is assembled from four bytes, lowest byte unshifted, next byte shifted by
            // 8, and the upper two shifted by KEY_DIR_2 and KEY_DIR_10.
            make_tbl[ii] = (app.any_buff[no + 3] & 0xff) << KEY_DIR_10 | (app.any_buff[no + 2] & 255) << KEY_DIR_2 | (app.any_buff[no + 1] & 255) << 8 | (app.any_buff[no] & 255);

            // The stat row is level - 1, capped at 98, and j holds the levels past the cap. Level
            // 105 uses row 98 with j = 6, so each scaled column gains 12.
            int k = app.monster_dat_tbl_uni[3] - 1;
            int j = k;


            if (k >= 98)
            {
                k = 98;
            }

            j = j - k;
            int z = 6 + ii;

            // Column KEY_DIR_SC_DN, columns from KEY_DIR_2 on, and a -1 in column 9 are stored as
            // read, with no scaling.
            if ((z == KEY_DIR_SC_DN) || (z >= KEY_DIR_2) || ((z == 9) && (make_tbl[ii] == -1)))
            {
                app.monster_dat_tbl_uni[z] = make_tbl[ii];
            }
            else
            {
                stat_idx = ii;

                // Past the unscaled KEY_DIR_SC_DN column the percent column index drops by one, so
                // that column uses up no slot in monster_stat_tbl.
                if (z >= KEY_DIR_SC_DN)
                {
                    stat_idx--;
                }

                // A percentage of the file value with a floor of 1: a raw 50 at 120 percent gives
                // 60, and a raw 0 still gives 1.
                make_tbl[ii] = monster_stat_tbl[k][stat_idx] * make_tbl[ii];
                app.monster_dat_tbl_uni[z] = make_tbl[ii] / 100;

                if (app.monster_dat_tbl_uni[z] <= 0)
                {
                    app.monster_dat_tbl_uni[z] = 1;
                }

                if (j > 0)
                {
                    // Column KEY_DIR_SC_UP never takes the per-level bonus past the cap.
                    if (z != KEY_DIR_SC_UP)
                    {
                        app.monster_dat_tbl_uni[z] += j * 2;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Loads the stat file used by monster_set into app.monster_all_data, sized to exactly the
    /// bytes read. The field is cleared first and stays null when the read returns 0 or less, and
    /// monster_set then leaves every block untouched.
    /// </summary>
    private void monster_data_all_read(GameLib app)
    {
        app.monster_all_data = null;
        int no, nn, monster_stat_max;

        string work_name = string.Format(RENTALIN.TEXT.no2251, KEY_DIR_8);


        no = file_read(work_name, app.any_buff, 0, 524288, 1);
        if (no > 0)
        {
            nn = (app.any_buff[1] & 255) << 8 | (app.any_buff[0] & 255);
            monster_stat_max = (app.any_buff[3] & 255) << 8 | (app.any_buff[2] & 255);


            app.monster_all_data = new byte[no];
            System.Buffer.BlockCopy(app.any_buff, 0, app.monster_all_data, 0, no);
        }
    }


    private void monster_set(GameLib app, int tbl_idx, int spc = 0)
    {

        // The file header gives the number of fields per monster in bytes 2-3. Records use the
        // same offsets as in shoukan_mon_set.
        if (app.monster_all_data != null)
        {
            int no;
            int ii, jj, chr_idx, kk, ll, mm, stat_idx;
            int nn = 1;
            int[] m;
            short[] li;
            int btl_emy_max;
            int dd;
            int dmy = 0;
            int chk = 0;

            int monster_stat_max;

            int[] make_tbl;

            no = (app.monster_all_data[1] & 255) << 8 | (app.monster_all_data[0] & 255);
            monster_stat_max = (app.monster_all_data[3] & 255) << 8 | (app.monster_all_data[2] & 255);
            make_tbl = new int[monster_stat_max];


            // -2 works like -1 except that chk stops app.btl_emy_lv from being written.
            if (tbl_idx == -2)
            {
                chk = 1;
                tbl_idx = -1;
            }

            // Bit 32768 puts the monster named by the low 15 bits into slot 0 of
            // app.zukan_monster_group_tbl. That monster fills only app.zukan_monster_dat_tbl, and
            // it keeps its table level with no monster_lv_hosei clamp.
            if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
            {
                app.zukan_monster_group_tbl[0] = (short)(tbl_idx & 32767);
                li = app.zukan_monster_group_tbl;
                btl_emy_max = 1;
                dmy = 1;
            }
            else if (tbl_idx == -1)
            {
                li = app.zukan_monster_group_tbl;
                btl_emy_max = 1;
                dmy = 1;
            }
            else
            {
                // The normal case reads four slots of app.now_monster_group_tbl. Filled slots go
                // to monster_dat_tbl[0], [1] and so on in order, so empty slots leave no gaps.
                li = app.now_monster_group_tbl;
                btl_emy_max = 4;
            }

            jj = 0;

            for (ii = 0; ii < btl_emy_max; ii++)
            {

                dd = li[ii];

                if (dd >= 0)
                {
                    if (dmy != 0 || tbl_idx == -1)
                    {
                        m = app.zukan_monster_dat_tbl;
                    }
                    else
                    {
                        m = app.monster_dat_tbl[jj];
                    }

                    // With spc at 0, columns 0-5 are refreshed from monster_dat_tbl2, with column
                    // 5 replaced by monster_life_tbl when that entry is set.
                    if (spc == 0)
                    {
                        for (chr_idx = 0; chr_idx <= 5; chr_idx++)
                        {
                            m[chr_idx] = monster_dat_tbl2[dd][chr_idx];

                            if (chr_idx == 5)
                            {
                                if ((monster_life_tbl[dd] & 0xFFFF) != 0xFFFF)
                                {
                                    m[chr_idx] = monster_life_tbl[dd];
                                }
                            }
                        }
                    }

                    if (chk == 0)
                    {
                        if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
                        {
                            app.btl_emy_lv[jj] = monster_dat_tbl2[dd][3];
                        }
                        else
                        {
                            app.btl_emy_lv[jj] = (short)monster_lv_hosei(app, monster_dat_tbl2[dd][3]);
                        }
                    }

                    // With spc set, only column 13 is rewritten, from field 7 of the record. The
                    // header columns and the other stats keep their earlier values.
                    if (spc != 0)
                    {
                        chr_idx = 7;
                        if ((app.scr_flg[140] == 2) && (dd >= 999))
                        {
                            ll = 4 + (((dd + 100) * monster_stat_max + chr_idx) * 4);
                        }
                        else
                        {
                            ll = 4 + ((dd * monster_stat_max + chr_idx) * 4);
                        }
                        make_tbl[chr_idx] = (app.monster_all_data[ll + 3] & 0xff) << KEY_DIR_10 | (app.monster_all_data[ll + 2] & 255) << KEY_DIR_2 | (app.monster_all_data[ll + 1] & 255) << 8 | (app.monster_all_data[ll] & 255);
                        kk = 6 + chr_idx;
                        m[kk] = make_tbl[chr_idx];
                    } //if (spc != 0)
                    else
                    {
                        for (chr_idx = 0; chr_idx < monster_stat_max; chr_idx++)
                        {

                            if ((app.scr_flg[140] == 2) && (dd >= 999))
                            {
                                ll = 4 + (((dd + 100) * monster_stat_max + chr_idx) * 4);
                            }
                            else
                            {
                                ll = 4 + ((dd * monster_stat_max + chr_idx) * 4);
                            }

                            make_tbl[chr_idx] = (app.monster_all_data[ll + 3] & 0xff) << KEY_DIR_10 | (app.monster_all_data[ll + 2] & 255) << KEY_DIR_2 | (app.monster_all_data[ll + 1] & 255) << 8 | (app.monster_all_data[ll] & 255);

                            if (tbl_idx != -1 && (tbl_idx & 32768) != 0)
                            {
                                mm = ll = m[3] - 1;
                            }
                            else
                            {
                                // m[3] was just copied, so the row is the clamped level - 1, at
                                // most 98. mm holds the levels past 99 and adds 2 each to scaled
                                // columns, as in shoukan_mon_set.
                                mm = ll = monster_lv_hosei(app, m[3]) - 1;
                            }
                            if (ll > 98)
                            {
                                ll = 98;
                            }
                            mm = mm - ll;

                            kk = 6 + chr_idx;
                            // Field 0 is kept unscaled in nn. When column 9 is stored as read,
                            // m[6] is set back to that file value whatever scaling column 6 got
                            // earlier.
                            if (kk == 6)
                            {
                                nn = make_tbl[chr_idx];
                            }

                            if ((kk == KEY_DIR_SC_DN) || (kk >= KEY_DIR_2) || ((kk == 9) && (make_tbl[chr_idx] == -1)))
                            {
                                m[kk] = make_tbl[chr_idx];
                                if (kk == 9)
                                {
                                    m[6] = nn;
                                }
                            }
                            else
                            {
                                stat_idx = chr_idx;

                                if (kk >= KEY_DIR_SC_DN)
                                {
                                    stat_idx--;
                                }

                                make_tbl[chr_idx] = monster_stat_tbl[ll][stat_idx] * make_tbl[chr_idx];
                                m[kk] = make_tbl[chr_idx] / 100;

                                if (m[kk] <= 0)
                                {
                                    m[kk] = 1;
                                }

                                if (mm > 0)
                                {
                                    if (kk != KEY_DIR_SC_UP)
                                    {
                                        m[kk] += mm * 2;
                                    }
                                }

                            }
                        }
                    }
                    // jj counts only filled slots, so it is the next free block index.
                    jj++;
                }
            }
        }
    }




    /// <summary>
    /// The message list has one entry, so sp_idx must be 0. The text is logged under the no2253
    /// heading for time.
    /// </summary>
    private void btl_msg_set(GameLib app, int sp_idx, int time)
    {
        string[] Wwrn_message = new string[] { RENTALIN.TEXT.no2252 };
        btl_msg_log_set(app, RENTALIN.TEXT.no2253, Wwrn_message[sp_idx], time);
    }



    private int reflect_chk(GameLib app, int idx)
    {
        int ret = 0;

        // Command 2 with a skill whose column 8 is KEY_DIR_30 or 138, or any skill index from
        // KEY_DIR_SHARP up to 105, always gives 0.
        if ((app.btl_com_dat == 2) && ((skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_30) || (skill_data_tbl[app.skillIdxSta][8] == 138))
            || ((app.skillIdxSta >= KEY_DIR_SHARP) && (app.skillIdxSta < 106)))
        {
            return ret;
        }



        // Otherwise the result is 1 only when bit 8192 of btl_chr_flg[idx] is set and the command
        // is 2.
        if ((app.btl_chr_flg[idx] & 8192) != 0)
        {
            ret = 1;
            if (app.btl_com_dat != 2)
            {
                ret = 0;
            }
        }


        return ret;
    }




    /// <summary>
    /// idx is a battle index, and enemy slot idx - btl_ply_max uses 3D object 9 + slot. With
    /// btl_ply_max 4, idx 5 is slot 1 and object 10. If that object exists it is queued on its
    /// layer, and its animation runs unless all three hold: bit 256 of column KEY_DIR_7 is set, the
    /// monster number is 999 or more, and btl_chr_agl is 0. app.trans_mode is 0 afterwards.
    /// </summary>
    private void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
    {
        int ii, aa, tm;
        int add = 1;

        add += app.emy_draw_add_cnt;

        tm = flg;

        // A non-negative sysTim % KEY_DIR_6 always falls inside fuyuu_pos_ofs, which has KEY_DIR_6
        // entries.
        float fma = fuyuu_pos_ofs[app.sysTim % KEY_DIR_6];

        aa = emy_draw_rate_get(app, idx);


        //残像
        int btl_emy_zanzou = 0;
        int emy_mob = btl_emy_zanzou;



        int par_set = btl_emy_zanzou, par = 0;


        if (flg == 0)
        {
            if ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                flg = 1;
            }
        }

        if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null)
        {
            g3d_req(GSYS.cobj_data_obj[9 + idx - app.btl_ply_max], get_btl_obj_layer(app, idx, 0), 9 + idx - app.btl_ply_max);


            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 256) == 0 || app.btl_emy_no[idx - app.btl_ply_max] < 999 || app.btl_chr_agl[idx] != 0)
            {
                btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
            }
        }


        flg = tm;
        app.trans_mode = 0;


    }


    /// <summary>
    /// Returns 100 for every enemy.
    /// </summary>
    private int emy_draw_rate_get(GameLib app, int idx)
    {
        int Rate = 100;

        return Rate;
    }




    private string emy_name_get(GameLib app, int idx)
    {
        return emy_name_get_sub(app, idx, 1);
    }


    /// <summary>
    /// Player indices get only the no2254 text. For enemies, a prefix replaces that text while
    /// app.btl_esc_flg is set and mode is not 2. The name then follows: monster numbers 999-1004
    /// with btl_chr_agl 0 take hako_name_tbl[number - 999], so 1001 takes entry 2. Other enemies
    /// take btl_mon_name[slot].
    /// </summary>
    private string emy_name_get_sub(GameLib app, int idx, int mode)
    {
        string ser_wk = RENTALIN.TEXT.no2254;

        if (idx >= app.btl_ply_max)
        {

            if (app.btl_esc_flg && mode != 2)
            {
                ser_wk = get_emy_prefix(app, idx);
            }


            if (app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.btl_emy_no[idx - app.btl_ply_max] < 1005 && app.btl_chr_agl[idx] == 0)
            {
                //箱
                ser_wk = ser_wk + hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 999];
            }
            else
            {
                ser_wk = ser_wk + app.btl_mon_name[idx - app.btl_ply_max];
            }

            if (mode != 0)
            {
                // When mode is not 0, scr_hensu[317] is 999 and the enemy number is not 999, the
                // no2255 text and btl_emy_toppa_lv + 1 are appended.
                if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
                {
                    if (app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999)
                        ser_wk = ser_wk + RENTALIN.TEXT.no2255 + get_str_large_num(app, app.btl_emy_toppa_lv[idx - app.btl_ply_max] + 1, 1);
                }
            }
        }
        return ser_wk;
    }

    /// <summary>
    /// The default is no2256. Bit 0x400000 of btl_chr_flg2 wins over bit 0x1000000 when both are
    /// set.
    /// </summary>
    private string get_emy_prefix(GameLib app, int idx)
    {
        string ser_wk = RENTALIN.TEXT.no2256;
        if ((app.btl_chr_flg2[idx] & 0x400000) != 0)
        {
            ser_wk = RENTALIN.TEXT.no2257;
        }
        else if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
        {
            ser_wk = RENTALIN.TEXT.no2258;
        }
        return ser_wk;
    }



    /// <summary>
    /// Returns 100 when soubi_kouka_chk reports effect 72 for idx, else 0.
    /// </summary>
    private int datk_rand_get(GameLib app, int idx)
    {
        int ret = 0;

        if (soubi_kouka_chk(app, idx, 72) != 0)
        {
            ret = 100;
        }

        return ret;
    }



    private int btl_atk_chk(GameLib app, int tag)
    {
        int ret = 0;

        int dmy = atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1);


        if (app.btl_com_dat != 1)
        {
            dmy = 0;
        }



        // The target can be attacked (1) only when none of btl_chr_flg bits 0x20000, 0x80000 and
        // 0x1000000 is set.
        if ((app.btl_chr_flg[tag] & (0x20000 | 0x80000 | 0x1000000)) == 0)
        {
            ret = 1;
        }

        return ret;
    }





    /// <summary>
    /// Counts rows for the item display. The inner loop only runs jj down to -1, so every item adds
    /// one, plus one more when there are any items: 3 items give 4 and none give 0.
    /// </summary>
    private int get_item_draw_height(GameLib app)
    {
        int ii, jj;
        int ret = 0;

        for (ii = 0; ii < app.get_item_cnt; ii++)
        {
            jj = ii - 1;
            for (; jj >= 0; jj--)
            {
            }
            if (jj < 0) { ret++; }
        }

        if (app.get_item_cnt > 0) { ret++; }

        return ret;
    }




    /// <summary>
    /// Chooses a possibly changed target in this order. Command 2 or 9 with skill column 11 equal
    /// to -102 returns the user idx. Next, a KEY_DIR_6 percent roll keeps tag, as does
    /// tag_emy_chr_chg_chk returning 0. Otherwise a random index on tag's own side goes through
    /// target_reset, with enemies drawn from btl_ply_max onwards.
    /// </summary>
    private int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx)
    {
        int yosei_ptn_max;
        int konran = 0;

        if ((app.btl_com_dat == 2) || (app.btl_com_dat == 9))
        {
            if (skill_data_tbl[skl_idx][11] == -102)
            {
                return idx;
            }
        }

        if (srnd(app) % 100 < KEY_DIR_6)
        {
            return tag;
        }

        if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
        {
            konran = 1;
        }	//２分の１


        if (tag_emy_chr_chg_chk(app) == 0)
        {
            return tag;
        }

        if (tag >= app.btl_ply_max)
        {
            yosei_ptn_max = srnd(app) % app.btl_emy_max + app.btl_ply_max;
            tag = target_reset(app, yosei_ptn_max, 1);
        }
        else
        {
            yosei_ptn_max = srnd(app) % app.btl_ply_max;
            tag = target_reset(app, yosei_ptn_max, 1);
        }

        return tag;
    }


    /// <summary>
    /// Level a monster fights at, from its table level (monster_dat_tbl2 column 3): at least 1,
    /// so that level - 1 always picks a row of monster_stat_tbl, and at most 999.
    /// </summary>
    private int monster_lv_hosei(GameLib app, int lv)
    {
        // Clamping examples: level 0 becomes 1, and 1200 becomes 999.
        if (lv < 1)
        {
            lv = 1;
        }
        else if (lv > 999)
        {
            lv = 999;
        }
        return lv;
    }

    /// <summary>
    /// Level check of the encounter of map cell data cell (the map group it names, as
    /// monster_group_get reads it): 1 when the strongest monster of any group there is at least at
    /// the level of the party's highest member (scr_hensu[738 + chr] + 1), 0 when all are weaker,
    /// which cancels the encounter. A cell without groups gives 0.
    /// </summary>
    private int monster_lv_chk(GameLib app, int cell)
    {
        // cell counts from 1, so cell 0 or a cell past the table returns 0 at once.
        int k = cell - 1;
        int ply_lv = 0;
        int mon_lv = 0;

        if (k < 0 || k >= map_monster_group_tbl.Length)
        {
            return 0;
        }
        for (int i = 0; i < 6; i++)
        {
            // scr_hensu[269..274] hold party member numbers, and a negative value marks an empty
            // place that is skipped.
            int chr = app.scr_hensu[269 + i];
            if (chr >= 0 && app.scr_hensu[738 + chr] + 1 > ply_lv)
            {
                ply_lv = app.scr_hensu[738 + chr] + 1;
            }
        }
        foreach (short grp in map_monster_group_tbl[k])
        {
            // Group numbers outside monster_group_tbl are skipped.
            if (grp < 0 || grp >= monster_group_tbl.Length)
            {
                continue;
            }
            // Only candidate columns 0-3 are checked, and -1 or out-of-range candidates are
            // skipped. A party best of 15 against a strongest monster of 12 returns 0.
            for (int j = 0; j < 4; j++)
            {
                int mon = monster_group_tbl[grp][j];
                if (mon >= 0 && mon < monster_dat_tbl2.Length)
                {
                    int lv = monster_lv_hosei(app, monster_dat_tbl2[mon][3]);
                    if (lv > mon_lv)
                    {
                        mon_lv = lv;
                    }
                }
            }
        }
        return (mon_lv >= ply_lv) ? 1 : 0;
    }

    /// <summary>
    /// 1 for an enemy that stays on the field when its HP runs out (flag KEY_DIR_18, the enemies
    /// btl_cock_draw keeps showing at 0 HP), so its colour and alpha are restored with the living.
    /// </summary>
    private int non_jaaku_mon_chk(GameLib app, int idx)
    {
        // Player indices and indices at or past btl_chr_max always give 0.
        if (idx < app.btl_ply_max || idx >= app.btl_chr_max)
        {
            return 0;
        }
        return ((app.btl_chr_flg[idx] & KEY_DIR_18) != 0) ? 1 : 0;
    }
}
