/*
 * Battle helpers of the partial gameSystem class, all reading and writing the shared GameLib state
 * passed in as app. Damage starts in btl_damage_get, passes through nor_atk_dam_chk_chk for
 * equipment and state modifiers, and ends at damage_counter_stop. renkei_dam_set runs that chain
 * for each party member aiming at the same target and sends the result to dam_draw_req_sub,
 * counting hits with skl_combo_num_add. stat_chg_draw uses the current skill's row of
 * skill_data_tbl to spread one amount over the living battlers on the acting battler's side.
 * Battlers are indexed with the party in 0 .. btl_ply_max-1 and enemies from btl_ply_max up to
 * btl_chr_max, and most methods branch on that split.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// One row per skill, indexed by the skill number that skillIdxSta and skl_no hold. The first
    /// value repeats the row's index, and rows run 0 to 105, which matches the bound of 106 in
    /// stat_chg_draw. Column 7 is the power that btl_damage_get scales by, column 8 is compared
    /// with 27 and column 11 picks the spreading mode in stat_chg_draw, where the column
    /// KEY_DIR_SC_DN names serves as an amount or divisor. Entries wrapped in unchecked((short)...)
    /// store values above 32767 as negative shorts.
    /// </summary>
    short[][] skill_data_tbl = new short[][] {
	    //16 item 技があらゆるもの
	    new short[]{ 0,1200,0,10000,10000,0,100,0,4,11,100,1,0,0,0,0 },//0    通常攻撃
	    new short[]{ 1,3000,3,10000,10000,0,100,1,99,98,15,3,0,0,0,0 },//1    幻閃
	    new short[]{ 2,3500,3,10000,12000,0,50,8,99,98,15,1,0,0,0,0 },//2    ドラン
	    new short[]{ 3,3000,3,3090,8500,1,100,1,20,21,15,3,0,0,0,0 },//3    リフレ
	    new short[]{ 4,3200,3,3090,5740,1,100,2,22,23,10,3,0,0,0,0 },//4    リジェネ
	    new short[]{ 5,3000,3,3090,5950,1,100,4,12,13,10,3,0,0,0,0 },//5    バイシオ
	    new short[]{ 6,3000,3,3090,5000,1,100,3,24,23,15,3,0,0,0,0 },//6    リカバ
	    new short[]{ 7,3000,3,3060,5900,2,50,0,90,91,15,1,0,0,0,0 },//7    ザンデ
	    new short[]{ 8,3000,3,3060,6100,2,50,0,92,93,15,1,0,0,0,0 },//8    ゼノ
	    new short[]{ 9,2500,3,3060,6150,2,50,0,52,53,5,1,0,0,0,0 },//9    レフレク
	    new short[]{ 10,3100,3,3006,7240,2,100,0,54,55,10,1,0,0,0,0 },//10    シェイド
	    new short[]{ 11,2500,0,10000,10000,0,100,6,99,98,20,0,0,0,0,0 },//11    待機
	    new short[]{ 12,1500,3,3090,5190,2,100,0,26,27,1,3,0,0,0,0 },//12    コンセ
	    new short[]{ 13,2500,2,5770,5741,2,100,0,14,15,1,2,0,0,0,0 },//13    モルフ
	    new short[]{ 14,3000,0,100,6010,2,100,1,36,37,1,1,0,0,0,0 },//14    リアク
	    new short[]{ 15,3000,3,3060,6011,2,100,1,38,39,1,1,0,0,0,0 },//15    リバイスト
	    new short[]{ 16,3000,3,3060,6012,2,100,1,40,39,1,1,0,0,0,0 },//16    パワブレ
	    new short[]{ 17,3000,3,3060,6013,2,100,1,42,43,1,1,0,0,0,0 },//17    プロテト
	    new short[]{ 18,3000,3,10000,7250,0,100,0,16,17,1,3,0,0,0,0 },//18    エナブレ
	    new short[]{ 19,3000,3,10000,7260,0,100,0,18,19,1,3,0,0,0,0 },//19    エクステ
	    new short[]{ 20,4000,0,150,7240,0,100,1,34,35,1,0,0,0,0,0 },//20    エンド
	    new short[]{ 21,3000,3,3090,6014,1,100,1,66,33,1,3,0,0,0,0 },//21    リーンフ
	    new short[]{ 22,2500,3,3090,5011,1,50,0,28,29,20,3,0,0,0,0 },//22    シフトアップ
	    new short[]{ 23,2500,3,3090,5012,1,50,0,30,29,20,3,0,0,0,0 },//23    アタブ
	    new short[]{ 24,2500,3,3090,5013,1,50,0,32,31,20,3,0,0,0,0 },//24    ディフ
	    new short[]{ 25,3000,3,3090,5950,2,100,4,68,69,20,1,0,0,0,0 },//25    バイシオ2
	    new short[]{ 26,4500,4,3030,6490,2,100,1,70,71,5,1,0,0,0,0 },//26    フレイル
	    new short[]{ 27,4500,4,3030,6491,2,100,1,72,71,5,1,0,0,0,0 },//27    フロスバイ
	    new short[]{ 28,1200,0,1994,4740,0,100,1,74,75,5,1,0,0,0,0 },//28    ロックオン
	    new short[]{ 29,3000,3,3090,5300,0,100,0,44,45,5,3,0,0,0,0 },//29    パワライズ
	    new short[]{ 30,2500,3,2981,6510,2,100,5,76,77,10,1,0,0,0,0 },//30    クラッシュ
	    new short[]{ 31,3000,0,10030,3010,0,100,8,46,47,5,3,0,0,0,0 },//31    アナライズ
	    new short[]{ 32,3500,3,3030,5470,2,100,0,60,61,5,1,0,0,0,0 },//32    メルトン
	    new short[]{ 33,3500,3,3030,5480,2,100,0,62,63,5,1,0,0,0,0 },//33    ステキ
	    new short[]{ 34,3000,3,3030,5490,1,100,0,48,49,5,3,0,0,0,0 },//34    オーラブ
	    new short[]{ 35,2500,3,3060,5500,2,100,0,80,81,5,1,0,0,0,0 },//35    タービュ
	    new short[]{ 36,3500,3,3030,5470,2,100,1,94,95,1,1,0,0,0,0 },//36    メルトン
	    new short[]{ 37,3500,3,3030,5480,2,100,1,96,95,1,1,0,0,0,0 },//37    ステキ
	    new short[]{ 38,3000,3,3030,5490,1,100,1,82,81,1,3,0,0,0,0 },//38    オーラブ
	    new short[]{ 39,2500,3,3060,5500,2,100,1,84,81,1,1,0,0,0,0 },//39    タービュ
	    new short[]{ 40,3500,3,10000,2500,1,50,0,102,0,1,3,0,0,0,0 },//40    オーラチャ
	    new short[]{ 41,3500,3,3500,5510,0,100,2,64,65,5,3,0,0,0,0 },//41    リーンブレ
	    new short[]{ 42,3000,3,3090,5500,2,100,1,78,95,1,1,0,0,0,0 },//42    タービュ
	    new short[]{ 43,3000,3,3090,5490,1,100,1,58,59,1,3,0,0,0,0 },//43    オーラブ
	    new short[]{ 44,2000,0,10000,10000,0,100,7,99,98,10,3,0,0,0,0 },//44
	    new short[]{ 45,1000,0,10000,3190,1,100,1,56,57,20,3,0,0,0,0 },//45
	    new short[]{ 46,3000,3,10000,10000,0,100,1,99,98,10,3,0,0,0,0 },//46    幻閃2
	    new short[]{ 47,3000,0,100,4540,0,100,3,202,206,10,0,0,0,0,0 },//47    懸軍万里
	    new short[]{ 48,3000,0,100,4550,0,100,3,204,208,10,0,0,0,0,0 },//48    破釜沈舟
	    new short[]{ 49,3000,0,100,4560,0,100,3,200,210,10,0,0,0,0,0 },//49    乾坤一擲
	    new short[]{ 50,3000,3,3090,6610,0,100,2,214,215,1,1,0,0,0,0 },//50    
	    new short[]{ 51,3000,3,3090,6510,0,100,1,1,1,1,1,0,0,0,0 },//51    
	    new short[]{ 52,4500,3,3090,6210,2,100,0,102,103,20,1,0,0,0,0 },//52    超エンド
	    new short[]{ 53,3000,3,3500,5000,1,100,4,98,99,3,3,0,0,0,0 },//53    HPリカバ
	    new short[]{ 54,3000,3,3110,5950,2,100,4,104,105,3,1,0,0,0,0 },//54    超バイシオ
	    new short[]{ 55,2500,2,5771,5741,2,100,0,106,107,5,2,0,0,0,0 },//55    超モルフ
	    new short[]{ 56,3000,3,5000,5720,0,100,0,132,133,3,0,0,0,0,0 },//56    あくまでゆっくり
	    new short[]{ 57,4000,4,3060,6731,2,100,1,110,111,1,3,0,0,0,0 },//57    暗光弾
	    new short[]{ 58,3500,4,3060,6731,2,50,1,112,111,20,1,0,0,0,0,0 },//58    ダーク
	    new short[]{ 59,0,4,3060,7000,2,100,0,113,119,5,5,0,0,0,0,0 },//59
	    new short[]{ 60,4000,4,3060,6980,2,100,1,114,115,1,3,0,0,0,0 },//60    暗光砲
	    new short[]{ 61,3500,4,3060,6980,2,50,1,116,115,20,1,0,0,0,0,0 },//61    ダーク
	    new short[]{ 62,3500,4,3060,7000,2,100,1,118,119,5,5,0,0,0,0,0 },//62    暗光弾
	    new short[]{ 63,3000,3,3100,5470,2,100,1,85,87,1,1,0,0,0,0,0 },//63    メルトン
	    new short[]{ 64,4000,4,3060,6900,2,100,1,122,123,1,3,0,0,0,0 },//64    私の罪
	    new short[]{ 65,3000,3,3060,6060,2,100,1,83,86,1,1,0,0,0,0,0 },//65
	    new short[]{ 66,4000,4,3060,6900,2,50,1,130,123,20,1,0,0,0,0,0 },//66    私の罪
	    new short[]{ 67,3500,4,3060,6900,2,100,1,130,124,1,3,0,0,0,0,0 },//67    私の罪
	    new short[]{ 68,3000,3,3090,5230,0,100,5,88,135,1,0,0,0,0,0,0 },//68
	    new short[]{ 69,0,3,3070,7271,2,100,4,136,89,3,1,0,0,0,0,0 },//69
	    new short[]{ 70,99,3,11,11,2,100,2,137,138,1,0,0,0,0,0,0,0 },//70
	    new short[]{ 71,4000,4,3060,6901,2,100,0,180,181,15,1,0,0,0,0,0 },//71
	    new short[]{ 72,0,3,3060,7272,2,10,0,unchecked((short)56000),182,4,3,0,0,0,0,0 },//72
	    new short[]{ 73,2000,3,3080,5184,2,100,0,unchecked((short)56000),183,4,3,0,0,0,0,0 },//73
	    new short[]{ 74,200,5,3090,5700,2,100,0,unchecked((short)56000),184,5,3,0,0,0,0,0 },//74
	    new short[]{ 75,4500,4,3030,6491,2,100,1,187,71,5,1,0,0,0,0,0 },//75
	    new short[]{ 76,3000,3,100,5600,2,101,0,105,0,10,3,0,0,0,0,0 },//76
	    new short[]{ 77,2500,3,155,5740,2,256,0,10,141,1,1,0,0,0,0,0 },//77
	    new short[]{ 78,3000,3,1390,5220,2,551,0,147,148,1,1,0,0,0,0,0 },//78
	    new short[]{ 79,2250,3,1390,5120,2,561,0,149,0,1,3,0,0,0,0,0 },//79
	    new short[]{ 80,3500,3,10000,10000,0,100,0,151,151,10,0,0,0,0,0,0 },//80
	    new short[]{ 81,3500,3,10000,10000,0,100,0,152,152,10,0,0,0,0,0,0 },//81
	    new short[]{ 82,3000,3,3060,6902,2,100,1,unchecked((short)56011),153,1,1,0,0,0,0,0 },//82
	    new short[]{ 83,3000,3,3090,5923,2,100,4,103,107,3,1,0,0,0,0,0 },//83
	    new short[]{ 84,3000,3,3110,6020,0,100,1,154,155,1,1,0,0,0,0,0 },//84
	    new short[]{ 85,0,3,3070,8270,2,100,4,157,158,3,1,0,0,0,0,0 },//85
	    new short[]{ 86,0,3,3080,5130,1,100,1,20,21,10,3,0,0,0,0,0 },//86
	    new short[]{ 87,0,3,3080,5330,0,100,0,16,17,10,3,0,0,0,0,0 },//87
	    new short[]{ 88,4500,4,3030,6731,2,100,1,111,56,5,1,0,0,0,0,0 },//88
	    new short[]{ 89,5000,4,3060,7080,2,200,0,unchecked((short)56005),119,5,5,0,0,0,0,0 },//89
	    new short[]{ 90,1234,3,10000,10000,0,100,0,159,159,8,0,0,0,0,0,0 },//90
	    new short[]{ 91,3000,3,3090,5800,1,100,1,20,161,4,3,0,0,0,0,0 },//91
	    new short[]{ 92,0,4,3060,6731,2,10,1,162,56,1,1,0,0,0,0,0 },//92
	    new short[]{ 93,2500,4,3060,7080,2,100,0,unchecked((short)56005),119,1,5,0,0,0,0,0 },//93
	    new short[]{ 94,3000,3,3109,5500,2,151,0,164,166,1,1,0,0,0,0,0 },//94
	    new short[]{ 95,3000,3,3061,3090,1,101,1,unchecked((short)56001),0,3,5,0,0,0,0,0 },//95
	    new short[]{ 96,4000,3,3060,6720,2,100,0,114,168,1,1,0,0,0,0,0 },//96
	    new short[]{ 97,4000,3,3060,6006,2,100,1,170,172,1,1,0,0,0,0,0 },//97
	    new short[]{ 98,2500,3,3090,5336,0,501,0,unchecked((short)56012),185,1,0,0,0,0,0,0 },//98
	    new short[]{ 99,3500,3,3080,4660,0,100,4,unchecked((short)56013),1,2,0,0,0,0,0,0 },//99
	    new short[]{ 100,3000,3,3090,7002,2,100,0,174,176,1,1,0,0,0,0,0 },//100
	    new short[]{ 101,2000,0,10000,10000,0,100,6,10,11,0,0,0,0,0,0,0 },//101
	    new short[]{ 102,1500,3,3090,5191,1,601,0,177,178,1,3,0,0,0,0,0 },//102
	    new short[]{ 103,3200,3,3070,6730,2,100,0,unchecked((short)56005),162,4,1,0,0,0,0,0 },//103
	    new short[]{ 104,2500,3,3060,7080,2,100,0,unchecked((short)56005),119,1,5,0,0,0,0,0 },//104
	    new short[]{ 105,1500,3,10000,10000,0,100,0,124,124,0,0,0,0,0,0,0 }//105
    };
    //アイテム名配列セット
    static string[] item_kouka_nam_tbl = new string[] {
	    RENTALIN.TEXT.no2027,
	    RENTALIN.TEXT.no2028,
	    RENTALIN.TEXT.no2029,
	    RENTALIN.TEXT.no2030,
	    RENTALIN.TEXT.no2031,
	    RENTALIN.TEXT.no2032,
	    RENTALIN.TEXT.no2033,
	    RENTALIN.TEXT.no2034,
	    RENTALIN.TEXT.no2035,
	    RENTALIN.TEXT.no2036,
	    RENTALIN.TEXT.no2037
    };
    //---------------------------------------------------------------------
    // 能力低下・上昇アイコン表示リクエスト
    //---------------------------------------------------------------------
    void	stat_chg_draw(GameLib app, int idx, int damage, int dm_wait) {
        // Spreads one amount over the battlers on the acting battler's side and queues the number
        // pop-ups and effects for it. damage is negated into pa, so a negative damage gives a
        // positive amount to draw. dm_wait is the delay the first index starts from. idx is the
        // battler whose reflection is checked and whose position feeds the effect direction. All
        // of the spreading runs only when column 8 of the skill row is 27 or buki_dan is set.
        int ix,cnt,dam_2;
        int		cmp,tag,idx2,preeff,kifueff;
        int pa;
        int live_num = 0;

        /* ダメージ（回復量）取得 */
        pa = damage * (-1);
        // cmp is the acting battler, the head of the action queue, and its side decides which
        // range the loop below covers.
        cmp = app.btl_act_que_tbl[0];
        tag = 0;
        preeff = 0;
        kifueff = 0;
        int sndflag = 0;
        int buki_dan = 0;
        // buki_dan marks a party member acting with a skill numbered from KEY_DIR_SHARP up to 105
        // whose first element slot (get_chr_zoku mode 0) is 1. It still sets Attack_Target below
        // but skips both the per-target loop and the column-11 value 3 branch.
        if (cmp < app.btl_ply_max && app.skillIdxSta >= KEY_DIR_SHARP && app.skillIdxSta < 106 && get_chr_zoku(app, cmp, 0) == 1) {
            buki_dan = 1;
        }
        // Phase 32 and the request-wait reset happen on every call, even when no skill branch
        // below runs.
        app.btl_pha = 32;
		tag_req_wait_reset(app);
        if (skill_data_tbl[app.skillIdxSta][8] == 27 || buki_dan != 0) {
            app.Attack_Target = (short)cmp;
            // The loop runs only for spreading modes (column 11 of 4 or more) whose KEY_DIR_SC_DN
            // column is neither 96 nor 97.
            if (skill_data_tbl[app.skillIdxSta][11] >= 4 && skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] != 97 && skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] != 96 && buki_dan == 0) {
                ix = 0;
                cnt = app.btl_ply_max;
                preeff = 0;
                // The range defaults to the party, 0 .. btl_ply_max-1, and an enemy actor switches
                // it to btl_ply_max .. btl_chr_max-1. live_num counts the living battlers of that
                // same range, so the shares below divide the amount among the living.
                live_num = living_chr_get(app, 0);
                if (cmp >= app.btl_ply_max) {
                    ix = app.btl_ply_max;
                    cnt = app.btl_chr_max;
                    live_num = living_chr_get(app, 1);
                }
                // kifueff is the running delay: it starts at dm_wait and grows by 5 after every
                // index, living or not, so the pop-ups come one after another.
                kifueff = dm_wait;
                for (; ix < cnt; ix++) {
                    idx2 = ix;
                    // When idx reflects and btl_com_dat is 2, each other index on the side is
                    // redirected to cmp: the reflect effect plays on idx and idx2 becomes cmp.
                    // preeff grows by 10 on each reflection and is added to kifueff, so the extra
                    // delays add up to 10, 30 and 60 for the first three.
                    if (reflect_chk(app, idx) != 0 && ix != cmp && app.btl_com_dat == 2) {
                        efe_pos_set(app, idx, 0);
                        if (idx < app.btl_ply_max) {
                            effect_request(438, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, kifueff, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        } else {
                            effect_request(439, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, kifueff, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        }
                        // btl_ref_draw_time is set on the original index ix, because idx2 still
                        // equals ix here and is swapped to cmp only on the next line.
                        app.btl_ref_draw_time[idx2] = 6;
                        idx2 = cmp;
                        preeff += 10;
                        kifueff += preeff;
                    }
                    // Targets at 0 HP or with bit 0x00080000 of btl_chr_flg are passed over, but
                    // the delay still advances.
                    if (app.btl_chr_hp[idx2] > 0 && (app.btl_chr_flg[idx2] & 0x00080000) == 0) {
                        // Effects are requested only outside auto battle and when sys_save[22] is
                        // 1, while the numbers below are queued either way.
                        if (!app.btl_auto_flg && app.sys_save[22] == 1) {
                            // Mode 8 draws its effect only on the acting battler.
                            if (skill_data_tbl[app.skillIdxSta][11] != 8 || (skill_data_tbl[app.skillIdxSta][11] == 8 && app.btl_act_que_tbl[0] == idx2)) {
                                efe_pos_set(app, idx2, 2);
                                // The first effect drawn gets a btl_req_wait_time of 0 and a delay
                                // of kifueff + 23. Later effects store kifueff (as sbyte) in
                                // btl_req_wait_time and read it back for their delay.
                                if (sndflag == 0) {
                                    app.btl_req_wait_time[idx2] = 0;
                                    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx2 + 1, (int)(kifueff + 23), btl_efe_size_get(app, idx2), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
                                    sndflag=1;
                                } else {
                                    app.btl_req_wait_time[idx2] = (sbyte)kifueff;
                                    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx2 + 1, (int)(app.btl_req_wait_time[idx2] + 23), btl_efe_size_get(app, idx2), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
                                }
                            }
                        }
                        /* 影、ダメージ0は飛ばし */
                        if (ace_shade_chk(app, idx2, 1) == 0 && pa != 0 && (app.btl_chr_flg[idx2] & 0x01000000) == 0) {
                            // If ace_shade_chk flags the target, the amount is zero, or bit
                            // 0x01000000 of btl_chr_flg is set, the else branch queues a 0 pop-up
                            // instead of a share. Each divided share is floored at 1, so a
                            // negative pa also becomes 1.
                            if (skill_data_tbl[app.skillIdxSta][11] == 8) {
                                if (app.btl_act_que_tbl[0] == idx2) {
                                    // Mode 8 gives half only to the acting battler: a pa of 301
                                    // gives 150.
                                    dam_2 = pa / 2;
                                    if (dam_2 <= 0) {
                                        dam_2 = 1;
                                    }
                                    dam_draw_req_sub(app, idx2, dam_2, 24 + kifueff, 0);
                                }
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 7) {
                                // Mode 7 draws the KEY_DIR_SC_DN column itself as the amount, with
                                // draw type 27.
                                dam_draw_req(app, idx2, skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN], 27, 20, 24 + kifueff);
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 9) {
                                // Mode 9 multiplies pa by the column in tenths and splits it over
                                // the living: pa 1000, column 15 and 3 alive give 1000*15/10/3 =
                                // 500.
                                dam_2 = pa * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / 10 / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req_sub(app, idx2, dam_2, 24 + kifueff, 0);
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 10) {
                                // Mode 10 queues two pop-ups per target. The first is the even
                                // share pa / live_num at delay 24; the second is pa / column /
                                // live_num as type 1 at delay 34. With pa 900, column 3 and 3
                                // alive, they show 300 and 100.
                                dam_2 = pa / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req_sub(app, idx2, dam_2, 24 + kifueff, 0);
                                dam_2 = pa / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req(app, idx2, dam_2, 1, 20, 34 + kifueff);
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 5) {
                                // Mode 5 queues only the type 1 amount pa / column / live_num,
                                // with 14 as its base delay instead of 24.
                                dam_2 = pa / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req(app, idx2, dam_2, 1, 20, 14 + kifueff);
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 9) {
                                dam_2 = pa * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / 10 / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req(app, idx2, dam_2, 1, 20, 24 + kifueff);
                            } else {/* 相手への範囲攻撃 */
                                // Any other mode of 4 or above gives an even share: a pa of 1000
                                // over 4 alive gives 250.
                                dam_2 = pa / live_num;
                                if (dam_2 <= 0) {
                                    dam_2 = 1;
                                }
                                dam_draw_req_sub(app, idx2, dam_2, 24 + kifueff, 0);
                                // Mode 6 adds a type 1 pop-up of a fifth of the share when the
                                // column is 98, and a tenth otherwise. With column 99 it also adds
                                // a type 27 pop-up of share / 200: pa 1000 with 1 alive and column
                                // 99 gives 1000, 100 and 5.
                                if (skill_data_tbl[app.skillIdxSta][11] == 6) {
                                    if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 98) {
                                        dam_2 = pa / live_num / 5;
                                    } else {
                                        dam_2 = pa / live_num / 10;
                                    }
                                    if (dam_2 <= 0) {
                                        dam_2 = 1;
                                    }
                                    dam_draw_req(app, idx2, dam_2, 1, 20, 34 + kifueff);
                                    if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 99) {
                                        dam_2 = pa / live_num / 200;
                                        if (dam_2 <= 0) {
                                            dam_2 = 1;
                                        }
                                        dam_draw_req(app, idx2, dam_2, 27, 20, 44 + kifueff);
                                    }
                                }
                            }
                        } else {/* 影飛ばし */
                            // The zero pop-up keeps the same delay slot as a real share would.
                            dam_draw_req(app, idx2, 0,0, 20, 24 + kifueff);
                        }
                    }
                    kifueff += 5;
                }
            }
            // Column 11 value 3 draws one effect on cmp and zeroes pa. Otherwise, a positive pa
            // with live_num still 0 (the loop did not run, or no one on its side was alive) draws
            // a single effect on cmp when effects are shown.
            if (skill_data_tbl[app.skillIdxSta][11] == 3 && buki_dan == 0) {
                if (!app.btl_auto_flg && app.sys_save[22] == 1) {
                    efe_pos_set(app, cmp, 0);
                    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], cmp + 1, 24, btl_efe_size_get(app, cmp), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
                }
                pa = 0;
            } else if (pa > 0 && live_num == 0 && !app.btl_auto_flg && app.sys_save[22] == 1) {
                efe_pos_set(app, cmp, 2);
                app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], cmp + 1, 24, btl_efe_size_get(app, cmp), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
            }
        }
        // The animation timer and btl_damage_point are reset whichever branch ran.
        app.btlaniTime = 0;
        app.btl_damage_point = 0;
    }
    //---------------------------------------------------------------------
    // 連続ダメージセット
    //---------------------------------------------------------------------
    void	skl_combo_num_add(GameLib app, int idx) {
        // Each counted hit adds 1 plus the value of equipment effect 127 on idx, capped at 999: at
        // 998 with an effect value of 3, the sum 1002 is cut to 999.
        app.skl_combo_num++;
        app.skl_combo_num += (short)soubi_kouka_chk(app, idx, 127);
        if (app.skl_combo_num > 999) {
            app.skl_combo_num = 999;
        }
    }
    //---------------------------------------------------------------------
    // アイテムメッセージ表示
    //---------------------------------------------------------------------
    void	item_kouka_msg_set(GameLib app, int item_no, int mode) {
        string str;
        // item_no must be 0 to 10, the indexes of item_kouka_nam_tbl.
        str = item_kouka_nam_tbl[item_no] + RENTALIN.TEXT.no1882;//"の効果が反映されました。"
        // A nonzero mode writes a one-line log with btl_msg_log_set2, and mode 0 writes a two-line
        // log with a fixed second line.
        if (mode != 0) {
            btl_msg_log_set2(app, str, 28);
        } else {
            btl_msg_log_set(app, str, RENTALIN.TEXT.no1883, 28);//"　　つよくなった感じがする……"
        }
    }
    //---------------------------------------------------------------------
    // 通常攻撃装備条件チェック
    //---------------------------------------------------------------------
    int		nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage) {
        // Applies the modifiers of idx to damage that is already computed, using long so the
        // products are taken in 64 bits. tag is the other battler: its btl_chr_flg2 bit 4 and, for
        // an enemy, its monster_dat_tbl row gate two steps, while every effect value is read from
        // idx's equipment. Each percent step adds pa2 * pa / 100 to the current value, so the
        // steps compound in order: 1000 with an effect of 25 becomes 1250, and a following effect
        // of -20 brings it to 1000, not 1050.
        int dam_org;
        long        pa,pa2;

        pa2 = dam_org = damage;
        /* 魔法戦士が攻撃を受けると、ダメージを4倍にする */
        if ((app.btl_chr_flg2[idx] & 0x00002000) != 0) {
            // The flat x4 runs first, so every percent step after it works on the quadrupled
            // amount.
            pa2 = pa2 * 4;
        }
        /* 相手が騎士装備ならダメージアップ */
        if ((pa = soubi_kouka_chk(app, idx, 0x86)) != 0) {
            pa2 = pa2 + (pa2 * pa / 100);
        }
        /* 自分に攻撃した敵が騎士装備ならダメージダウン */
        if ((app.btl_chr_flg2[tag] & 4) != 0) {
            if ((pa = soubi_kouka_chk(app, idx, 0x1B)) != 0) {
                pa2 = pa2 + (pa2 * pa / 100);
            }
        }
        /* 自分が騎士装備ならダメージダウン */
        if ((app.btl_chr_flg2[idx] & 4) != 0) {
            if ((pa = soubi_kouka_chk(app, idx, 0x2E)) != 0) {
                pa2 = pa2 + (pa2 * pa / 100);
            }
        }
        /* 相手がモンスターならさらにダメージアップ */
        if (tag >= app.btl_ply_max && (app.monster_dat_tbl[tag - app.btl_ply_max][KEY_DIR_7] & 0x0400) != 0) {
            // Only an enemy tag has a monster_dat_tbl row, at tag - btl_ply_max, and bit 0x0400 of
            // its KEY_DIR_7 column must be set.
            if ((pa = soubi_kouka_chk(app, idx, 0x0C)) != 0) {
                pa2 = pa2 + (pa2 * pa / 100);
            }
        }
        /* 自分がステロイド中なら、攻撃力アップ */
        if ((app.other_flg & 0x08) != 0) {
            // Under other_flg bit 0x08, an effect 0x0B percent takes priority. Only without it
            // does bit 268435456 of btl_chr_flg3 multiply by 8, and that bit is then cleared so
            // the x8 applies once.
            if ((pa = soubi_kouka_chk(app, idx, 0x0B)) != 0) {
                pa2 = pa2 + (pa2 * pa / 100);
            }else if ((app.btl_chr_flg3[idx] & 268435456) != 0) {
                pa2 = pa2 * 8;
                app.btl_chr_flg3[idx] &= ~268435456;
            }
        }
        /* 黄金花の花びら */
        if (soubi_kouka_chk(app, idx, 0x60) != 0) {
            // Multiplies by the last decimal digit of btl_chr_hp_write[idx]: 1234 gives x4, and
            // 1230 gives 0, which is raised to 1. That raise also turns a zero input into 1.
            pa2 = pa2 * ((int)(app.btl_chr_hp_write[idx] % 10));
            if (pa2 == 0) {
                pa2 = 1;
            }
        }
        damage = (int)pa2;
        // The counter stop caps at 9999, or 99999 when dam_limit_flg is set. The floor below then
        // keeps any nonzero input from ending at 0 or below, while a zero input stays 0 unless the
        // step above raised it.
        damage = damage_counter_stop(app, damage, 0);
        if (dam_org != 0 && damage <= 0) {
            damage = 1;
        }
        return damage;
    }
    //---------------------------------------------------------------------
    // 連携ダメージセット
    //---------------------------------------------------------------------
    int		renkei_dam_set(GameLib app, int tag) {
        int ix,jx,cnt,draw_type,pa,sa,drawy;
        int effect_flg;

        // Returns 1 when at least one party member's hit landed, and 0 otherwise.
        effect_flg = 0;
        
        // Pop-ups start at dam_draw_position 1.
        app.dam_draw_position = 1;
		// drawy starts at 12, or at 8 when effects are shown in manual battle with
		// btl_auto_flg_chg_chk_flg clear. It then steps by 12 in that case and by 8 otherwise,
		// giving 8, 20, 32 versus 12, 20, 28.
		drawy = 12;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
		  drawy = 8;
        cnt = 0;
        for (ix = 0; ix < app.btl_ply_max; ix++) {
            // Party members with bit 0x00080000 of btl_chr_flg2 that aim at tag through
            // renkei_atk_chr_idx, and are not the acting battler, each add one hit.
            if ((app.btl_chr_flg2[ix] & 0x00080000) != 0) {
                if (app.renkei_atk_chr_idx[ix] == tag) {/* 狙っている相手か */
                    if (ix != app.btl_act_que_tbl[0]) {
                        /* ダメージ取得 */
                        pa = btl_damage_get(app, ix, tag, 0, 0);
						// Physical damage with no skill takes equipment effect 101 as a percent,
						// then loses a quarter: a base of 400 with effect 50 gives 600, and minus
						// 150 gives 450 before nor_atk_dam_chk_chk.
						int item_del = soubi_kouka_chk(app, ix, 101);
                        if (item_del != 0) {
							pa += pa*item_del / 100;
						}
						pa -= pa / 4;

                        pa = nor_atk_dam_chk_chk(app, ix, tag, (int)pa);
                        // cnt is set to 1 here, so the inner loop below queues exactly one pop-up
                        // per member.
                        cnt = 1;
                        /* ヒットフラグによって攻撃するかどうかを判定 */
                        if (app.renkei_atk_hit_flg[ix]) {
                            // A hit is floored at 1 and sets effect_flg, while a miss draws 0.
                            if (pa <= 0) {
                                pa = 1;
                            }
                            effect_flg = 1;
                        } else {
                            pa = 0;
                        }

                        draw_type = 2;
                        if (app.renkei_atk_clr_flg[ix]) {
                            draw_type = 6;
                        }
                        sa = pa;
                        for (jx = 0; jx < cnt; jx++) {
                            // The amount is passed negated. A nonzero return counts a combo hit
                            // for member ix, and pa is then restored from sa because the call's
                            // return replaced it.
                            pa = dam_draw_req_sub(app, tag, pa * -1, drawy, draw_type);
                            if (pa != 0) {
                                skl_combo_num_add(app, ix);
                            }
							if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
							  drawy += 12;
							else
							  drawy += 8;
                            // dam_draw_position cycles through 1 .. 6 and then wraps to 0.
                            app.dam_draw_position++;
                            if (app.dam_draw_position >= 7) {
                                app.dam_draw_position = 0;
                            }
                            pa = sa;
                        }
                    }
                }
            }
        }
        return effect_flg;
    }
    //---------------------------------------------------------------------
    // フユウ戻し
    //---------------------------------------------------------------------
    void	btl_fuyuu_pos_reset(GameLib app, int chr_idx) {
        Vector3 v;
        int ix;
        // scr_hensu[269 + chr_idx] holds a party slot's character number (also read by
        // get_chr_zoku), which picks both the root object and the child at 132 + num. An enemy
        // uses root 9 + its enemy offset and child 140 + offset, so the third enemy uses 11 and
        // 142.
        int num = app.scr_hensu[269 + chr_idx];
        if (chr_idx < app.btl_ply_max) {
            ix = num;
            GSYS.cobj_data_obj[132 + num].transform.localPosition = new Vector3(0, 0, 0);
        } else {
            ix = 9 + (chr_idx - app.btl_ply_max);
            GSYS.cobj_data_obj[140 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0, 0, 0);
        }
        // The root is lowered by the recorded offset and the offset is zeroed, so a second call
        // moves nothing further.
        v = GSYS.cobj_data_obj[ix].transform.position;
        v.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
        GSYS.cobj_data_obj[ix].transform.position = v;
        app.kp_add_fuyuu_ofs_y[chr_idx] = 0;
    }
    //---------------------------------------------------------------------
    // ミニ戻し
    //---------------------------------------------------------------------
    void	btl_mini_pos_reset(GameLib app, int chr_idx) {
        Vector3 v;
        int ix;
        // Uses the same root-object mapping as btl_fuyuu_pos_reset, without touching a child
        // object.
        int num = app.scr_hensu[269 + chr_idx];
        if (chr_idx < app.btl_ply_max) {
            ix = num;
        } else {
            ix = 9 + (chr_idx - app.btl_ply_max);
        }
        v = GSYS.cobj_data_obj[ix].transform.position;
        // kp_add_mini_ofs_x is not cleared here, so every call subtracts it again.
        v.x -= app.kp_add_mini_ofs_x[chr_idx];
        GSYS.cobj_data_obj[ix].transform.position = v;
    }
    //---------------------------------------------------------------------
    // ミニニュー初期化
    //---------------------------------------------------------------------
    void	btl_mini_dat_set(GameLib app, int idx) {
        // The scale change takes 30 in manual battle and 3 in auto battle.
        int time = 30;
        if (app.btl_auto_flg) {
            time = 3;
        }
        // Starts status counter 27 on idx and sets bits 0x42000000 in btl_chr_flg2 before the log
        // and scale requests.
        stat_counter_set(app, idx, 27, 5, 8);
        btl_chr_flg_set2(app, idx, 0x42000000);
        // The log text depends on whether the acting battler is an enemy.
        if (app.btl_act_que_tbl[0] >= app.btl_ply_max) {
            btl_msg_log_set(app, RENTALIN.TEXT.no1884, RENTALIN.TEXT.no1885, 30);//"ぷにユーだ！"  "たたかうのだ！"
        } else {
            btl_msg_log_set(app, RENTALIN.TEXT.no1886, RENTALIN.TEXT.no1887, 30);//"ゆゆうだ！"    "たたくのだ！"
        }
        // A btl_chr_vector of 0 requests one scale of 30 times the kept x scale, as an int, so a
        // kept 1.0 gives 30. Otherwise each axis is set: x to -0.3 times the kept x, y to 0.3
        // times the kept y, and z to the current z scale.
        if (app.btl_chr_vector[idx] == 0) {
            btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 30), time, 0);
        } else {
            btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * 0.3f * (-1), app.btl_chr_scale_kp[idx, 1] * 0.3f, app.btl_chr_scale[idx, 2], time, 0);
        }
    }
    //---------------------------------------------------------------------
    // 攻撃時キャラのモーション待機に入ったら
    //---------------------------------------------------------------------
    void	btl_chr_wait_motion_reset(GameLib app, int idx) {
    }
    //---------------------------------------------------------------------
    // キャラフラグセット
    //---------------------------------------------------------------------
    /// <summary>
    /// Raises the bits flg in btl_chr_flg of battler idx.
    /// </summary>
    void	btl_chr_flg_set(GameLib app, int idx, int flg) {
        // An index outside 0 .. btl_chr_max-1 is ignored rather than indexing the array.
        if (idx < 0 || idx >= app.btl_chr_max) {
            return;
        }
        app.btl_chr_flg[idx] |= flg;
    }
    /// <summary>
    /// Raises the bits flg in btl_chr_flg2 of battler idx.
    /// </summary>
    void	btl_chr_flg_set2(GameLib app, int idx, int flg) {
        // Same range guard as btl_chr_flg_set.
        if (idx < 0 || idx >= app.btl_chr_max) {
            return;
        }
        app.btl_chr_flg2[idx] |= flg;
    }
    //---------------------------------------------------------------------
    // 生存キャラ数
    //---------------------------------------------------------------------
    /// <summary>
    /// Number of battlers with HP above 0: side 0 counts the party (0 .. btl_ply_max-1), any other
    /// side the enemies (btl_ply_max .. btl_chr_max-1).
    /// </summary>
    int		living_chr_get(GameLib app, int side) {
        int st = 0, ed = app.btl_ply_max, cnt = 0;
        if (side != 0) {
            st = app.btl_ply_max;
            ed = app.btl_chr_max;
        }
        // stat_chg_draw divides its shares by this count and checks it for 0 after its loop.
        for (int i = st; i < ed; i++) {
            if (app.btl_chr_hp[i] > 0) {
                cnt++;
            }
        }
        return cnt;
    }
    //---------------------------------------------------------------------
    // キャラ属性取得
    //---------------------------------------------------------------------
    /// <summary>
    /// Element of battler idx. For a party member, mode 0..3 picks one of its four element slots
    /// scr_hensu[864 + chr * 4 + mode] (the slots magic_list_set reads); an enemy has the single
    /// element btl_mst_zoku. 0 means none.
    /// </summary>
    int		get_chr_zoku(GameLib app, int idx, int mode) {
        // An out-of-range index returns 0, the same as no element.
        if (idx < 0 || idx >= app.btl_chr_max) {
            return 0;
        }
        if (idx >= app.btl_ply_max) {
            return app.btl_mst_zoku[idx - app.btl_ply_max];
        }
        // A negative character number or a mode outside 0..3 returns 0 rather than reading outside
        // the four slots.
        int chr = app.scr_hensu[269 + idx];
        if (chr < 0 || mode < 0 || mode > 3) {
            return 0;
        }
        return app.scr_hensu[864 + chr * 4 + mode];
    }
    //---------------------------------------------------------------------
    // ダメージ算出
    //---------------------------------------------------------------------
    /// <summary>
    /// Damage of an attack of idx on tag, before equipment effects (nor_atk_dam_chk_chk) and the
    /// counter stop. mode 0 is physical: attack (btl_chr_str) against defence (btl_chr_def); any
    /// other mode is spirit against spirit (btl_chr_mnd). Each side's btl_chr_add_* percent applies.
    /// The base is attack - defence / 2, at least attack / 16, then 94..106 percent at random; a
    /// skill (skl_no != 0) multiplies it by (10 + its power, column 7 through bskill_pw_get) / 10;
    /// a critical (nor_atk_cri_flg[tag]) doubles it. A defence of -1 (metal) takes 1. At least 1.
    /// </summary>
    int		btl_damage_get(GameLib app, int idx, int tag, int skl_no, int mode) {
        long atk, def, dam;

        // An out-of-range idx or tag returns 0, the only result below 1.
        if (idx < 0 || idx >= app.btl_chr_max || tag < 0 || tag >= app.btl_chr_max) {
            return 0;
        }
        if (mode == 0) {
            // The -1 defence check comes before any stats, so it returns 1 even for a critical or
            // a skill.
            if (app.btl_chr_def[tag] == -1) {
                return 1;
            }
            // The (long) cast makes value * percent a 64-bit product: an add of 50 on 200 strength
            // gives 300.
            atk = app.btl_chr_str[idx] + (long)app.btl_chr_str[idx] * app.btl_chr_add_str[idx] / 100;
            def = app.btl_chr_def[tag] + (long)app.btl_chr_def[tag] * app.btl_chr_add_def[tag] / 100;
        } else {
            atk = app.btl_chr_mnd[idx] + (long)app.btl_chr_mnd[idx] * app.btl_chr_add_mnd[idx] / 100;
            def = app.btl_chr_mnd[tag] + (long)app.btl_chr_mnd[tag] * app.btl_chr_add_mnd[tag] / 100;
        }
        // With atk 200 and def 100, the result is 200 - 50 = 150. With atk 100 and def 300, it is
        // 100 - 150 = -50, which is raised to the floor 100/16 = 6.
        dam = atk - def / 2;
        if (dam < atk / 16) {
            dam = atk / 16;
        }
        // The roll scales by 94 to 106 percent: 150 at the lowest roll becomes 141.
        dam = dam * (94 + srnd(app) % 13) / 100;
        if (skl_no > 0 && skl_no < skill_data_tbl.Length) {
            int pw = skill_data_tbl[skl_no][7];
            // Only party members pass the row's power through bskill_pw_get, keyed by their
            // character number, while enemies use column 7 as it stands.
            if (idx < app.btl_ply_max) {
                pw = bskill_pw_get(app, app.scr_hensu[269 + idx], skl_no, pw, 0, 0);
            }
            // A power of 4 gives x14/10, so 141 becomes 197.
            dam = dam * (10 + pw) / 10;
        }
        if (app.nor_atk_cri_flg[tag]) {
            dam *= 2;
        }
        // The clamp to int.MaxValue comes before the cast, so a large long does not wrap.
        if (dam > int.MaxValue) {
            dam = int.MaxValue;
        }
        if (dam < 1) {
            dam = 1;
        }
        return (int)dam;
    }
    //---------------------------------------------------------------------
    // カウンターストップ
    //---------------------------------------------------------------------
    /// <summary>
    /// Caps an amount at the counter stop: 9999, or 99999 when the limit is broken (dam_limit_flg,
    /// or a mode other than 0). The sign is kept.
    /// </summary>
    int		damage_counter_stop(GameLib app, int damage, int mode) {
        int max = 9999;
        if (app.dam_limit_flg || mode != 0) {
            max = 99999;
        }
        // 12345 becomes 9999 and -12345 becomes -9999, while with the limit broken both pass
        // unchanged.
        if (damage > max) {
            damage = max;
        } else if (damage < -max) {
            damage = -max;
        }
        return damage;
    }
}
