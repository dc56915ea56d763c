/*
 * Moves field characters on a coarse grid, checks what blocks them, finds characters and warps at
 * a position, and runs the per-frame script step with its camera, time limit and event-state
 * handling. gchr_move turns a direction code into a target position. It checks the target through
 * hit_chk, get_muki_atr, chr_idx_search and worp_hit_chk, then commits the move through
 * gchr_move_add, which snaps each character to its target once FieldManager reports it idle.
 * Characters are addressed by index into parallel arrays on GameLib, which all methods here read
 * and write in place. Story notices gathered by story_notify_req are flushed into notify_que on
 * each notify_ctrl call.
 */
using UnityEngine;
using Project3D;

public partial class gameSystem
{
    /// <summary>
    /// GameLib構造体
    /// </summary>

    public static string[] story_notify_titile = new string[5];
    /// <summary>
    /// Holds messages paired slot for slot with story_notify_titile; only the first
    /// story_notify_cnt slots (at most 5) hold pending notices.
    /// </summary>
    public static string[] story_notify_msg = new string[5];
    public static int story_notify_cnt = 0;

    /// <summary>
    /// Frame countdown after a script or message lock ends; the value 3 marks that the locked state
    /// has already been applied (see run_scr).
    /// </summary>
    public static int hit_on_wait = 0;

    /// <summary>
    /// While above zero, run_scr applies the camera offset with a 0.0 last argument and resets
    /// transitions, counting down once per frame.
    /// </summary>
    static int camera_offset_wait = 0;

    //-----------------------------------------------------------------------------
    // 関数名 ： move_char_exec
    //-----------------------------------------------------------------------------
    // 機能 ： キャラクターの透明化、重ね合わせを移動させる
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        // -1 means the character has no move slot, so there is nothing to fade or blend.
        if (moveChrIdx == -1)
            return;

        // A fade runs only when a speed is set and the target differs from the current value;
        // alpha values are fixed point, scaled by 4096.
        if (app.move_alpha_spd[moveChrIdx] != 0 && app.move_alpha_now[moveChrIdx] != app.move_alpha_obj[moveChrIdx])
        {
            // If the character's model is not loaded, it is built first so SetAlpha has an object;
            // positions and sizes are passed in 60-unit cells.
            if (app.gchr_load[num] == -1)
                gchr_model_make(app, 0, num, 0, app.gchr_char_type[num], app.gchr_x[num] / 60, app.gchr_y[num] / 60,
                    9999, 0, app.gchr_atr_size_x[num] / 60, app.gchr_atr_size_y[num] / 60, 100, 1, 0);

            // A speed of 1 or less, negatives included, sets the alpha at once with no transition
            // time.
            if (app.move_alpha_spd[moveChrIdx] <= 1)
            {
                // Target 409600 gives 409600/4096 = 100, and 0.01 * 100 = 1.0 fully opaque.
                FieldManager.SetAlpha(num, 0.01f * (app.move_alpha_obj[moveChrIdx] / 4096.0f));
            }
            else
            {
                // Higher speeds give a smaller cnt: speed 4 gives cnt 6, and speed 12 clamps to 0.
                int cnt = 10 - app.move_alpha_spd[moveChrIdx];
                if (cnt < 0) cnt = 0;

                float time;
                if(cnt == 10)
                {
                    time = 0.0f;
                }
                else
                {
                    // move_time_3d_calc turns cnt into a transition time in seconds for SetAlpha;
                    // a negative result is clamped to 0 below.
                    time = move_time_3d_calc(cnt);
                }

                if (time <= 0.0f) time = 0.0f;
                FieldManager.SetAlpha(num, 0.01f * (app.move_alpha_obj[moveChrIdx] / 4096.0f), time);

                // The script waits four frames per speed step, so speed 4 adds 16 to this slot's
                // wait time.
                app.move_wait_time[moveChrIdx] += app.move_alpha_spd[moveChrIdx] * 4;
            }
            // The whole fade is handed to FieldManager in this single call, so the request is
            // marked done at once and later calls fall through to the blend branch.
            app.move_alpha_spd[moveChrIdx] = 0;
            app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];

            // Stores the whole-number alpha (0 to 100 for the ranges above), truncated into an
            // sbyte.
            app.gchr_alpha[num] = (sbyte)(app.move_alpha_obj[moveChrIdx] / 4096.0f);
        }
        else if (app.move_blend_add_spd[moveChrIdx] != 0)
        {
            // Additive blend is stepped here once per call. For example, now 0, speed 8192 and max
            // 20480 give 2, 4, then a clamp to 20480 (5), after which the speed is zeroed.
            app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
            // Both directions are handled: a negative speed stops at or below max, a positive one
            // at or above it.
            if ((app.move_blend_add_spd[moveChrIdx] < 0 &&
                app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) ||
                (app.move_blend_add_spd[moveChrIdx] > 0 &&
                app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
            {
                app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                app.move_blend_add_spd[moveChrIdx] = 0;
            }

            app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096.0f);
            app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： gchr_move
    //-----------------------------------------------------------------------------
    // 機能 ： キャラクターを移動させる
    // 引数 ： gameLibWork: GameLibのワーク, num : キャラクターのindex
    // code : 移動方向
    // movesize : 移動量
    // flg : リセットフラグ
    //-----------------------------------------------------------------------------
    void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int hit = 0;
        int atr = 0;
        int hitBeforeX = 0;
        int chrIdx = -1;
        int muki = 0;
        int wallHitFlg = 0;
        int wallX = 0, wallY = 0;
        short x, y, wx, wy;
        short hit_wx = 0;
        int hit_atr_wall = 0;
        sbyte gchr_mukis;
        int m_code = 0;
        int wallHitXM = 0, wallHitYM = 0;
        int atrXP = 0, atrYP = 0;
        int atrXM = 0, atrYM = 0;

        // A negative code repeats the last move direction; -2 also zeroes the step and speed, so
        // only the facing is refreshed and the collision and commit block below is skipped.
        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        // The speed is stored even when the move is later refused.
        app.gchr_spd[num] = (short)speed;

        x = app.gchr_x[num];
        y = app.gchr_y[num];
        // When the KEY_DIR_2 bit is set, the position is left unchanged; only the low direction
        // bits still set the facing.
        if ((code & KEY_DIR_2) == 0)
        {
            m_code = code & KEY_DIR_1;
            switch (code & KEY_DIR_1)
            {
                // Codes 0 to 3 are right (+x), up (-y), left (-x) and down (+y), matching the axis
                // and sign rules of muki_pos_get.
                case 0:
                    x += movesize;
                    wx = (short)(x + movesize);
                    wallHitXM = movesize;
                    break;
                case 1:
                    y -= movesize;
                    wy = y;
                    wallHitYM = -movesize;
                    break;
                case 2:
                    x -= movesize;
                    wx = x;
                    wallHitXM = -movesize;
                    break;
                case 3:
                    y += movesize;
                    wy = (short)(y + movesize);
                    wallHitYM = movesize;
                    break;
                // Diagonals 4 to 7 move on both axes, and code is rewritten to 0 or 2 so the
                // character faces sideways.
                case 4:
                    x += movesize;
                    y -= movesize;
                    code = 0;
                    hit_wx = -1;
                    break;
                case 5:
                    x -= movesize;
                    y -= movesize;
                    code = 2;
                    hit_wx = -1;
                    break;
                case 6:
                    x -= movesize;
                    y += movesize;
                    code = 2;
                    hit_wx = 1;
                    break;
                case 7:
                    x += movesize;
                    y += movesize;
                    code = 0;
                    hit_wx = 1;
                    break;
            }
        }
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);
        // Gchr_flg bit 0x80 keeps the current facing, so the character can move without turning.
        if ((app.gchr_flg[num] & 0x80) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
        }

        gchr_mukis = app.gchr_muki[num];
        if ((app.gchr_flg[num] & 0x0c00) != 0)
        {
            gchr_mukis = app.gchr_move_muki[num]; // 横移動
        }
        // With speed 0 nothing is checked or committed; only the facing above has changed.
        if ((code & KEY_DIR_2) == 0 && speed != 0)
        {
            code &= KEY_DIR_1;
            if (chrSiz > 1)
            {
            }
            else {
                wx = x;
                wy = y;
                if (app.gchr_move_muki[num] == 0)
                {
                    wx = (short)(x + movesize);
                }
                else if (app.gchr_move_muki[num] == 3)
                {
                    wy = (short)(y + movesize);
                }

                // Hit is the raw attribute word at the new position; atr keeps four of its bits
                // that apply to the move direction. Bits in 0x55 block the move, and bits in 0xaa
                // mark something to talk to.
                hitBeforeX = hit = hit_chk(app, x, y, 0, 0);
                atr = get_muki_atr(app, hitBeforeX, app.gchr_move_muki[num]);

                if (num == app.plyIdx)
                {
                    // For the player, a nonzero scr_flg[KEY_DIR_23] replaces the normal attribute
                    // result with a check against the map cell code.
                    if (app.scr_flg[KEY_DIR_23] != 0)
                    {
                        if (app.scr_flg[KEY_DIR_23] == 1)
                        {
                            // In mode 1 the move is allowed only when no character, or only a type
                            // 2, 11 or KEY_DIR_SC_UP one, stands there and the cell code lies in
                            // KEY_DIR_ASTER..KEY_DIR_ANA_ALL; otherwise 0x55 blocks it.
                            chrIdx = chr_idx_search(app, app.plyIdx, x, y, 0);
                            if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP)
                            {
                                wallHitFlg = hit_chk2(app, x, y, 0, 0);
                                if (wallHitFlg >= KEY_DIR_ASTER && wallHitFlg <= KEY_DIR_ANA_ALL)
                                {
                                    hit = atr = 0;
                                }
                                else {
                                    hit = 0x55;
                                }
                            }
                            else {
                                hit = 0x55;
                            }
                        }
                        else {
                            // In other modes, a cell code of 60 blocks the move and any other code
                            // clears both hit and atr.
                            wallHitFlg = hit_chk2(app, x, y, 0, 0);
                            if (wallHitFlg == 60 || wallHitFlg == 60)
                            {
                                hit = 0x55;
                            }
                            else {
                                hit = atr = 0;
                            }
                        }
                    }
                } // if(num == app.plyIdx)

                // Type 1 movers are also stopped by other characters: standing on a warp (the
                // SYS_KEY_BUTTON_ON result) or meeting a type 2 or KEY_DIR_SC_UP character sets
                // the 0xaa bits.
                if (app.gchr_char_type[num] == 1 && ((hit & 0xaa) == 0))
                {
                    chrIdx = chr_idx_search(app, num, (short)x, (short)y, 0);
                    if (chrIdx == SYS_KEY_BUTTON_ON)
                    {
                        hit |= 0xaa;
                    }
                    else if (chrIdx != -1)
                    {
                        if (app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP)
                        {
                            hit |= 0xaa;
                        }
                    }
                }
            } // chrSiz <= 1

            // Atr & 10 tests bits 0x08 and 0x02 of the directional attribute. Flg 2 and the listed
            // character types ignore those bits and go straight to the blocking test.
            if ((atr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 ||
                app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP)
            {
                // Gchr_flg bit 0x00040000 lets a character pass through 0x55 blocks.
                if ((hit & 0x55) == 0 || (app.gchr_flg[num] & 0x00040000) != 0)
                {
                    // SYS_KEY_BUTTON_ON here is the result hit_chk gives off the map, so the move
                    // is dropped without counting a stumble.
                    if (hit == SYS_KEY_BUTTON_ON)
                        return;

                    if (num == app.plyIdx)
                        app.player_walk_end_flg |= 0x02;

                    // The committed direction is saved so a later negative code can repeat it; the
                    // object position is the target that gchr_move_add snaps to.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = x;
                    app.gchr_object_y[num] = y;

                    if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP)
                    {
                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num],
                            app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                    }
                    // Gchr_move_add may snap the character at once if FieldManager reports it
                    // idle, which the player check below relies on.
                    gchr_move_add(app, num);

                    if (num == app.plyIdx)
                    {
                        if (app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
                        {
                            // Encounters are rolled only when the player has fully arrived and
                            // mov_yuka_chk returns 0.
                            if (mov_yuka_chk(app, app.plyIdx) == 0)
                            {
                                encounter_chk(app);
                            }
                        }
                    }

                }
                else {
                    // Blocked attempts are counted up to a cap of 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num]++;
                    }

                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        // A blocked player during a warp walk has worpWalk set to 1 and the
                        // walk-end flag 0x04 raised.
                        if (app.worpWalk != 0)
                        {
                            app.worpWalk = 1;
                            app.player_walk_end_flg |= 0x04;
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                // Bumping into a directional barrier counts as a stumble for living characters;
                // for the player it also runs a talk check in the facing direction.
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num]++;
                }
                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    hit = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
            }
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： gchr_move_add
    //-----------------------------------------------------------------------------
    // 機能 ： キャラクターを移動させる
    // 引数 ： gameLibWork: GameLibのワーク, num : キャラクターのindex	
    //-----------------------------------------------------------------------------	
    int gchr_move_add(GameLib app, int num)
    {
        // Returns 2 when the character stands on its target and 255 while it is still travelling
        // or waiting.
        int ret = 2;

        // The character held in pshChr spends think_cnt calls waiting before it moves, reporting
        // 255 each time.
        if (app.pshChr == num)
        {
            if (app.gchr_think_cnt[num] != 0)
            {
                app.gchr_think_cnt[num]--;
                return 255;
            }
        }

        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
        {
            // The logical position is snapped only once the visual move and rotation have
            // finished, so gchr_x/gchr_y lag behind the target while animating.
            if (FieldManager.ObjectIsMove(num) == false && FieldManager.ObjectIsRotate(num) == false)
            {
                app.gchr_x[num] = app.gchr_object_x[num];
                app.gchr_y[num] = app.gchr_object_y[num];
            }
        }

        // A footprint is recorded at the current logical position on every call that CanFootPrint
        // allows, whether or not the character has arrived.
        if (CanFootPrint(app, num))
        {
            FootPrint._list.Add(new FootPrint(GetFootPrintImage(app, num), app.gchr_x[num], app.gchr_y[num]));
        }

        // Party members 0 and 1 have their position saved for map re-entry on every call.
        gctrl_play_pos_set(app, num);

        // Still different means FieldManager is animating, so the caller must call again.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
        {
            ret = 255;
        }

        if (ret == 2 && num == app.plyIdx)
        {
            app.player_walk_end_flg |= 0x04;
        }

        return ret;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： get_muki_atr
    //-----------------------------------------------------------------------------
    // 機能 ： 向きに応じたアトリビュートを取得する
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    int get_muki_atr(GameLib app, int hit, int muki)
    {
        int atr = 0;

        // For example, hit 0xb6 gives 0x0e for facing 0, 0x0b for facing 1, 0x09 for facing 2 and
        // 0x06 for facing 3; any other facing gives 0.
        switch (muki)
        {
            case 0:
                atr = ((hit >> 2) & 0x0c) | (hit & 0x03);
                break;
            case 1:
                atr = ((hit >> 4) & 0x0f);
                break;
            case 2:
                atr = ((hit >> 4) & 0x0c) | ((hit >> 2) & 0x03);
                break;
            case 3:
                atr = (hit & 0x0f);
                break;
        }

        return (atr);
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： set_hit_atr
    //-----------------------------------------------------------------------------
    // 機能 ： ヒット設定をする（プロトでは何もしていない）
    //-----------------------------------------------------------------------------
    void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
    {
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： hit_chk2
    //-----------------------------------------------------------------------------
    // 機能 ： 壁ヒットチェック
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        // Pixel coordinates become map cells, shifted chrDis cells in the facing; the callers here
        // pass facing 0 and distance 0, so no shift happens.
        x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, (short)(chrDis / app.map_cel_size));
        y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, (short)(chrDis / app.map_cel_size));
        app.hitX = (short)(x * app.map_cel_size);
        app.hitY = (short)(y * app.map_cel_size);

        // Off-map cells report 0xff, which callers treat as not passable; inside the map, the low
        // byte of map_data is returned.
        if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
        {
            return 0xff;
        }
        return app.map_data[x][y] & 0xff;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： hit_chk
    //-----------------------------------------------------------------------------
    // 機能 ： 壁ヒットチェック
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        int val;

        // Uses a fixed 60-unit grid: x 130 becomes cell 2 and hitX 120.
        x = muki_pos_get(app, 0, (short)(x / 60), muki, (short)(chrDis / 60));
        y = muki_pos_get(app, 1, (short)(y / 60), muki, (short)(chrDis / 60));
        app.hitX = (short)(x * 60);  // キャラの当たり判定に対応させる
        app.hitY = (short)(y * 60);

        // The bounds are twice map_size_x and map_size_y, so two of these cells fit across one map
        // cell; off-map returns SYS_KEY_BUTTON_ON, which gchr_move checks for.
        if (x < 0 || x >= (app.map_size_x * 2) || y < 0 || y >= (app.map_size_y * 2))
        {
            return SYS_KEY_BUTTON_ON;
        }
        else {
            // In-map cells read the attribute through get_atr_data, which as shown returns 0.
            val = get_atr_data(app, x * 60, y * 60);
            return (val);
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： get_atr_data
    //-----------------------------------------------------------------------------
    // 機能 ：  プロトではなにもしていない。
    //-----------------------------------------------------------------------------	
    short get_atr_data(GameLib app, int x, int y)
    {
        return 0;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： map_ptn_chk
    //-----------------------------------------------------------------------------
    // 機能 ： パターンが一致するかチェックする。
    // 引数 ： gameLibWork: GameLibのワーク
    //  x : x座標
    //  y : y座標
    //  size_x : 指定x座標（サイズ）
    //  size_y : 指定y座標（サイズ）
    //  ptn    : パターン
    //  mode   : モード
    //-----------------------------------------------------------------------------
    int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
    {
        int i, j;

        // Coordinates become map cells; the loops below do no bounds checks, so the area must lie
        // inside map_data.
        x /= app.map_cel_size;
        y /= app.map_cel_size;

        if (mode == 0)
        {
            // Mode 0 samples every second column and every row: size 2 by 1 checks columns 0 and
            // 2, rows 0 and 1, which is 4 cells. The first cell whose low byte equals ptn returns
            // 1.
            for (i = 0; i < size_x * 2; i += 2)
            {
                for (j = 0; j < size_y * 2; j++)
                {
                    if ((app.map_data[x + i][y + j] & 0xff) == ptn) return 1;
                }
            }
        }
        else {
            // Other modes sample every second row as well, so the same size checks only 2 cells.
            for (i = 0; i < size_x * 2; i += 2)
            {
                for (j = 0; j < size_y * 2; j += 2)
                {
                    if ((app.map_data[x + i][y + j] & 0xff) == ptn) return 1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Finds a character to interact with and returns its index or -1. Modes 0 and 3 look at the
    /// given point and return only type 2, 9, 11 or KEY_DIR_SC_UP characters; other modes look one
    /// step of 60 in the facing and return any other type.
    /// </summary>
    int talk_chk(GameLib app, short x, short y, sbyte muki, int mode)
    {
        int chrIdx;
        int hit;

        switch (mode)
        {
            case 0:
                break;
            case 3:
                break;
            default:
                x = muki_pos_get(app, 0, x, muki, 60);
                y = muki_pos_get(app, 1, y, muki, 60);
                break;
        }

        // Hit_chk is called with facing 0 and distance 0, so the point itself is tested.
        hit = hit_chk(app, x, y, 0, 0);

        switch (mode)
        {
            case 0:
                break;
            case 3:
            case 5:
                break;
            default:
                // Apart from modes 0, 3 and 5, the spot must carry a 0xaa talk bit or nothing is
                // found.
                if ((hit & 0xaa) == 0) return -1;
                break;
        }

        // The search always runs on behalf of the player, whatever character moved.
        chrIdx = chr_idx_search(app, app.plyIdx, x, y, mode);
        if (chrIdx != -1)
        {
            switch (mode)
            {
                case 0:
                    break;
                case 3:
                    break;
                default:
                    // In the talking modes, special object types fall through to the check below,
                    // which then returns -1 for them.
                    if (app.gchr_char_type[chrIdx] != 2 &&
                        app.gchr_char_type[chrIdx] != 11 &&
                        app.gchr_char_type[chrIdx] != 9 && app.gchr_char_type[chrIdx] != KEY_DIR_SC_UP)
                    {
                        return chrIdx;
                    }
                    else
                    {
                        break;
                    }
            }

            if ((mode == 0 || mode == 3) &&
                (app.gchr_char_type[chrIdx] == 2 ||
                app.gchr_char_type[chrIdx] == 11 ||
                app.gchr_char_type[chrIdx] == 9 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP))
            {
                return chrIdx;
            }
            else {
                return -1;
            }
        }

        return -1;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： worp_hani_chk
    //-----------------------------------------------------------------------------
    // 機能 ：  ワープヒットチェック
    //-----------------------------------------------------------------------------
    bool worp_hani_chk(GameLib app, int x, int y, int i)
    {
        int _x, _y;

        // The warp position minus the point, on each axis.
        _x = app.worp_x[i] - x;
        _y = app.worp_y[i] - y;

        // Matches within 23 units on both axes: a warp at (300,300) and a point at (320,290) give
        // -20 and 10, which is a hit.
        if (_x > -24 && _x < 24 && _y > -24 && _y < 24)
            return true;

        return false;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： worp_hit_chk
    //-----------------------------------------------------------------------------
    // 機能 ： ワープヒットチェック
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
    {
        int i;

        // Non-player characters other than type 1, and the player while scr_flg[KEY_DIR_23] is
        // set, never warp; the warp character's flag is set to KEY_DIR_3 instead.
        if ((num != app.plyIdx && app.gchr_char_type[num] != 1) ||
            (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0))
        {
            app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
            return -1;
        }
        for (i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                // A warp is hit when the character's box lies fully inside the warp box, or, in
                // mode 1, when the point is within the 23-unit range of worp_hani_chk.
                if ((x >= app.worp_x[i] && x + app.gchr_atr_size_x[num] <= app.worp_x[i] + app.worp_atr_size_x[i] &&
                     y >= app.worp_y[i] && y + app.gchr_atr_size_y[num] <= app.worp_y[i] + app.worp_atr_size_y[i]) ||
                    (mode == 1 && worp_hani_chk(app, x, y, i)))
                {
                    // Type 1 movers get the warp number itself; others get the shared warp
                    // character index, with the warp number saved in worp_hit_idx for
                    // worp_hit_para_set.
                    if (app.gchr_char_type[num] == 1) { return (i); }
                    app.worp_hit_idx = i;
                    return (app.worp_chr_idx);
                }
            }
        }

        return (-1);
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： worp_hit_para_set
    //-----------------------------------------------------------------------------
    // 機能 ： ワープ時のパラメータをセット
    //-----------------------------------------------------------------------------	
    void worp_hit_para_set(GameLib app)
    {
        int i;
        int idx = app.worp_hit_idx;

        // The warp's position goes into the make, old, object and current positions, so the warp
        // character starts at rest with no pending move.
        app.gchr_flg[app.worp_chr_idx] = 1;
        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[idx];
        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[idx];
        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[idx];
        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[idx];
        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[idx];
        app.worp_snd_flg = 1;
        // The warp's parameter list is copied into makParDat, makParCnt entries in all.
        app.makParCnt = app.worp_para_cnt[idx];
        for (i = 0; i < app.makParCnt; i++)
        {
            app.makParDat[i] = app.worp_para[idx][i];
        }

        if (app.worp_map_name[idx] > 0)
        {
            // A map name of 0 means none; otherwise it is stored less one, so a stored value of 1
            // is also copied to scr_hensu[1114].
            app.scr_hensu[260] = (short)(app.worp_map_name[idx] - 1);
            if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0)
            {
                app.scr_hensu[1114] = app.scr_hensu[260];
            }
        }
        
        if (app.worp_bit_num[idx] > 0)
        {
            // A bit number of 0 means none; otherwise it is recorded and the bit at that number,
            // in the bit array starting at scr_hensu[312], is set if still clear.
            app.scr_hensu[268] = app.worp_bit_num[idx];
            if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[idx]) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[idx], 1);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： worp_chr_clr
    //-----------------------------------------------------------------------------
    // 機能 ： ワープ時にキャラを消す。
    // 引数 ： gameLibWork: GameLibのワーク	
    //-----------------------------------------------------------------------------	
    void worp_chr_clr(GameLib app)
    {
        // Only indices 1 to 199 are marked; 0 and anything out of range are left alone.
        if (app.worp_chr_idx > 0 && app.worp_chr_idx < 200)
        {
            app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_2;
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： chr_idx_search
    //-----------------------------------------------------------------------------
    // 機能 ： 指定座標のキャラクターindexを検索する。
    // 引数 ： gameLibWork: GameLibのワーク	
    // return値 ; チェック結果
    //-----------------------------------------------------------------------------	
    int chr_idx_search(GameLib app, int my, short x, short y, int mode)
    {
        int i, j, idxMax, idxPlus;
        int dis, wp, set;

        wp = -1;
        // Modes 0 and 4 test warps first; a type 1 mover standing on one gets SYS_KEY_BUTTON_ON at
        // once, so it is not treated as a character.
        if (mode == 0 || mode == 4)
        {
            wp = worp_hit_chk(app, my, x, y, 0);
            if (wp >= 0)
            {
                if (app.gchr_char_type[my] == 1) return (SYS_KEY_BUTTON_ON);
            }
        }

        // Modes 0, 3 and 4 scan from the last event character down to 0; other modes scan upward
        // from 0.
        if (mode == 0 || mode == 3 || mode == 4)
        {
            i = app.eveChrCnt - 1;
            j = -1;
            idxMax = -1;
        }
        else {
            i = 0;
            j = 1;
            idxMax = app.eveChrCnt;
        }

        // 会話チェックは反転して行う
        do
        {
            set = -1;
            if (mode <= 1 || mode == 3 || mode == 4)
            {
                if (wp >= 0)
                {
                    // Reaching the warp character's index returns it before the liveness test.
                    // Apart from mode 4, its parameters are loaded unless it is already the event
                    // under the player.
                    if (i == wp)
                    {
                        if (mode != 4)
                        {
                            if (wp != app.ply_atr_now_eve) { worp_hit_para_set(app); }
                        }
                        return (wp);
                    }
                }
                // Box test: the searcher's size placed at (x, y) must lie fully inside the
                // candidate's box at its target position.
                if (x >= app.gchr_object_x[i] &&
                    x + app.gchr_atr_size_x[my] <= app.gchr_object_x[i] + app.gchr_atr_size_x[i] &&
                    y >= app.gchr_object_y[i] &&
                    y + app.gchr_atr_size_y[my] <= app.gchr_object_y[i] + app.gchr_atr_size_y[i])
                {
                    set = i;
                }
            }
            else {
                // Other modes match when the centre distance, with each position offset by
                // KEY_DIR_16, is under 60.
                dis = sub_dis_get(app, x + KEY_DIR_16, y + KEY_DIR_16, app.gchr_x[i] + KEY_DIR_16, app.gchr_y[i] + KEY_DIR_16);
                if (dis < 60) set = i;
            }
            // A match counts only if it is not the searcher, is alive per gchr_chk_life, and lacks
            // the KEY_DIR_18 flag.
            if (i != my && gchr_chk_life(app, i))
            {
                if ((app.gchr_flg[i] & KEY_DIR_18) == 0)
                {
                    if (set != -1)
                    {
                        return set;
                    }
                }
            }
            i += j;
        } while (i != idxMax);

        return -1;
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： muki_pos_get
    //-----------------------------------------------------------------------------
    // 機能 ： muki_posをゲットする。
    // 引数 ： gameLibWork: GameLibのワーク
    //-----------------------------------------------------------------------------
    short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size)
    {
        // Even facings move x and odd facings move y. Facings 0 and 3 add size and facings 1 and 2
        // subtract it, so facing 2 with pos 5 and size 1 gives 4.
        if ((muki & 1) == cod)
        {
            if (((muki + 1) & 2) == 0)
                pos += (short)size;
            else
                pos -= (short)size;
        }
        return (pos);
    }

    // ローカル通知: notify_req で積み、notify_ctrl が毎フレーム端末のリマインダー (FirebaseMessaging.almOff/almOn) へ渡す
    System.Collections.Generic.Queue<string[]> notify_que = new System.Collections.Generic.Queue<string[]>();

    void notify_ctrl_init()
    {
        // Clears any pending notices before the topic is registered.
        notify_que.Clear();
        FirebaseMessaging.topicOn();
    }

    void notify_req(string title, string msg)
    {
        notify_que.Enqueue(new string[] { title, msg });
    }

    void notify_ctrl()
    {
        // The story's notices (story_notify_req) join the queue here; queued notices set the reminders anew.
        story_notify_ctrl(gameLibWork);
        // Any number of queued notices leads to a single almOff then almOn call, and the texts
        // themselves are not passed on.
        if (notify_que.Count > 0)
        {
            notify_que.Clear();
            FirebaseMessaging.almOff();
            FirebaseMessaging.almOn();
        }
    }

    void story_notify_init(GameLib app)
    {
        // Only the count is reset; old strings stay in the arrays until they are overwritten.
        story_notify_cnt = 0;
    }

    void story_notify_ctrl(GameLib app)
    {
        for (int i = 0; i < story_notify_cnt; i++)
        {
            notify_req(story_notify_titile[i], story_notify_msg[i]);
        }

        story_notify_cnt = 0;
    }

    void story_notify_req(GameLib app, string title, string msg)
    {
        // Up to five notices are kept between flushes; any more are dropped.
        if (story_notify_cnt < 5)
        {
            story_notify_titile[story_notify_cnt] = title;
            story_notify_msg[story_notify_cnt] = msg;
            story_notify_cnt++;
        }
    }

    /// <summary>
    /// イベント中はモードフラグを立てる
    /// </summary>
    void checkEventNow()
    {
        GameLib app = gameLibWork;

        // Scr_hensu[0] nonzero means an event is running; the move angle is reset only on the
        // frame the event begins.
        if (app.scr_hensu[0] != 0)
        {
            if (FieldManager.EventFlag != true)
            {
                FieldManager.SetMoveAngleAddInit();
                FieldManager.EventFlag = true;
            }
        }
        else
        {
            if (FieldManager.EventFlag == true)
            {
                FieldManager.EventFlag = false;
            }
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： run_scr
    //-----------------------------------------------------------------------------
    // 機能 ： MA_runのスクリプト実行。
    //-----------------------------------------------------------------------------
    void run_scr(GameLib app)
    {
        // Effect waits are advanced before anything else each frame.
        efe_wait_ctrl(app);

        if (FieldManager.CameraGetPosFlg())
        {
            // 動的移動
            gcam_cam.transform.position = FieldManager.GetCameraPosition();
            gcam_cam.transform.rotation = FieldManager.GetCameraRotation();
        }

        if (app.scr_hensu[299] > 0)
        { // カメラ位置補正（他場所から戻ってきても位置を確実に補正する）
            // Efe_draw_flg & 14 tests effect bits 0x02, 0x04 and 0x08. While any of these or the
            // wait is active, the offset is applied with a 0.0 last argument and transitions are
            // reset; once all are clear, 1.0 is passed.
            if (camera_offset_wait > 0 || app.scr_flg[59] != 0 ||
                (app.efe_draw_flg & 14) != 0)
            { // 各種描画中、間をおいてフラグを戻す
                if (camera_offset_wait > 0) camera_offset_wait--;
                FieldManager.SetCameraOffset(app.scr_hensu[5864], app.scr_hensu[5865], app.scr_hensu[5866], 0.0f);
                FieldManager.Transistreset(); 
            }
            else {
                FieldManager.SetCameraOffset(app.scr_hensu[5864], app.scr_hensu[5865], app.scr_hensu[5866], 1.0f);
            }
        }

        // The limit runs only while the player is free: no script lock, message wait, menu or
        // effect.
        if (app.scr_hensu[176] != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.mnuFlg == 0
            && app.efe_draw_flg == 0)
        {
            if (app.time_limit_stop > 0)
            {
                app.time_limit_stop--;
            }
            else
            {
                time_limit_ctrl(app);
            }
        }
        else {
            // Each pause leaves at least 2 idle frames before the countdown resumes.
            if (app.time_limit_stop < 2) app.time_limit_stop = 2;
        }

        // One-shot request: objects are enabled once and the request cleared.
        if (app.map_obj_enable_req != 0)
        {
            obj_set_active(app, true);
            app.map_obj_enable_req = 0;
        }

        // EventFlag set here can be overwritten later in this frame by the lock handling below.
        checkEventNow(); // イベント中はモードフラグを立てる

        run_scr_sub(app);

        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0)
        {
            // An open menu holds the countdown at 2, so it restarts after the menu closes.
            if (app.mnuFlg != 0)
            {
                hit_on_wait = 2;
            }

            // After a lock (value 3), free frames go 2, 1, 0. On the third, the save lock is
            // cleared, quality reset and balloons and active areas refreshed; from the fourth
            // frame the else branch runs.
            if (hit_on_wait > 0)
            {
                hit_on_wait--;
                sys_key_wait++;
                if (hit_on_wait == 0)
                {
                    if (app.next_save_lock != 0)
                    {
                        app.next_save_lock = 0;
                    }

                    set_game_quality(app, 0);

                    for (int i = 0; i < app.eveChrCnt; i++)
                    {
                        if (FieldManager.Object(i) != null)
                        {
                            FieldManager.Object(i).UpdateFukidashi(1);
                            FieldManager.Object(i).SetActiveArea();
                        }
                    }
                }
            }
            else {
                // Runs on every free frame once the countdown is done: suspend state cleared,
                // event hits off, and the stencil enabled for the player only.
                GSYS.ev_suspend_resume_flg = 0;
                GSYS.ev_suspend_resume_scr_wait = 0;
                FieldManager.SetEventHit(false);
                FieldManager.EventFlag = false;
                FieldManager.SetStencil(false);
                FieldManager.SetStencil(app.plyIdx, true);
            }
            // Cleared on every frame that is not locked.
            app.scr_flg[137] = 0;
        }
        else {
            // 3 marks that balloons are already hidden, so they are hidden only on the first
            // locked frame.
            if (hit_on_wait != 3)
            {
                for (int i = 0; i < app.eveChrCnt; i++)
                {
                    if (FieldManager.Object(i) != null)
                    {
                        FieldManager.Object(i).UpdateFukidashi(0);
                    }
                }
            }
            hit_on_wait = 3;
            FieldManager.SetEventHit(true);
            FieldManager.EventFlag = true;
            FieldManager.SetStencil(false);
        }
    }

    // muki_pos_get for the callers that keep the result in an int.
    int muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size)
    {
        return muki_pos_get(app, cod, pos, muki, size);
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： gctrl_play_pos_set
    //-----------------------------------------------------------------------------
    // 機能 ： A party member's place and facing on this map go to the variables the map entry
    //        starts it from (scr_hensu[3732 + num], [3734 + num], the facing byte of [3873]), unless
    //        the content keep flag (scr_hensu[3700] & 2048) holds them, as in gctrl_chara_worp_3d.
    //-----------------------------------------------------------------------------
    void gctrl_play_pos_set(GameLib app, int num)
    {
        // Only party slots 0 and 1 are saved, and nothing is saved while the keep flag is set.
        if (num < 0 || num > 1 || (app.scr_hensu[3700] & 2048) != 0)
        {
            return;
        }
        app.scr_hensu[3732 + num] = app.gchr_x[num];
        app.scr_hensu[3734 + num] = app.gchr_y[num];
        // Both facings share scr_hensu[3873]: slot 0 in the low byte, slot 1 in the high byte.
        if (num == 0)
        {
            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00) | (app.gchr_muki[num] & 0xff));
        }
        else
        {
            // For example, 0x0302 with slot 1 facing 1 becomes 0x0102.
            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff) | ((app.gchr_muki[num] & 0xff) << 8));
        }
    }

    //-----------------------------------------------------------------------------
    // 関数名 ： time_limit_ctrl
    //-----------------------------------------------------------------------------
    // 機能 ： The time limit of an event (scr_hensu[176] on, seconds left in app.timelimit, saved by
    //        game_save) runs down while the player is free and is shown at the top right. When it
    //        runs out the limit ends and the map's script runs (scr_hensu[0] 3) to take the
    //        consequence.
    //-----------------------------------------------------------------------------
    void time_limit_ctrl(GameLib app)
    {
        // Counts real seconds, so the limit is independent of frame rate.
        app.timelimit -= Time.deltaTime;
        if (app.timelimit <= 0.0f)
        {
            // On expiry nothing is drawn this frame; the event script takes over through
            // scr_hensu[0].
            app.timelimit = 0.0f;
            app.scr_hensu[176] = 0;
            app.scr_hensu[0] = 3;
            return;
        }
        // Rounds up so the display reads 0:01 until time runs out: 75.3 seconds shows as 1:16.
        int sec = (int)System.Math.Ceiling(app.timelimit);
        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
        drawString_sub(app, string.Format("{0}:{1:00}", sec / 60, sec % 60), 900 + screen_ofx, 16 - screen_ofy, 9);
    }

    // muki_pos_get for callers that hold the facing in a short (gameSystem.FieldMove.cs).
    short muki_pos_get(GameLib app, int cod, short pos, short muki, int size)
    {
        return muki_pos_get(app, cod, pos, (sbyte)muki, size);
    }
}
