/*
 * Turns analog stick input, mouse buttons, mapped pad buttons and the on-screen button rectangles
 * in sys_button_key into the held and trigger bit words of gameLibWork. icade_key_ctrl runs it:
 * check_dim_key_get first lays the active rectangles out in a grid of up to 10 columns per row,
 * then dim_key_move_ctrl reads input, moves a cursor over that grid with auto-repeat and presses
 * the button under it through sys_key_chk. dim_key_move_ctrl clears tag_typ_flg and dim_key_flg at
 * its end, so sys_key_req_num_tag must set them again before each call. Pad buttons reach their
 * bits through the icade_joy_* tables, which icade_joy_data_work_set builds from the slots
 * sys_save[102..108].
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
    int battle_auto_cancel;
    int battle_auto_trg;
    int battle_auto_wait;
    int battle_semi_auto_trg;
    int battle_waza_trg;
    /// <summary>
    /// Number of the button (sys_button_key column KEY_DIR_SC_UP) to put the cursor on at the next
    /// grid rebuild. -1 means no pending placement.
    /// </summary>
    int check_dim_key_csr_num;
    /// <summary>
    /// Rebuilds to wait before the pending placement above is applied. A negative value becomes 0
    /// once the grid has at least one row and one column.
    /// </summary>
    int check_dim_key_csr_num_chg_wait;
    /// <summary>
    /// Cursor column and row in check_key_dim_tbl. Columns run 0..9 and rows run
    /// 0..check_key_dim_y-1.
    /// </summary>
    int check_dim_key_csr_x;
    int check_dim_key_csr_y;
    /// <summary>
    /// Index into sys_button_key of the button most recently placed while the grid is built. It
    /// also serves as a scratch cell value during the cursor search.
    /// </summary>
    int check_key_dim_min_idx;
    int check_key_dim_min_x;
    int check_key_dim_min_y;
    /// <summary>
    /// Write position (x, y) and used extents (x_max, y_max) of the grid that check_dim_key_get
    /// fills.
    /// </summary>
    int check_key_dim_sx;
    int check_key_dim_sy;
    int check_key_dim_x;
    int check_key_dim_x_max;
    int check_key_dim_y;
    int check_key_dim_y_max;
    /// <summary>
    /// Set by icade_joy_data_get when a selected button's table entry is -2 (escape) or -3 (menu).
    /// Every call clears them again.
    /// </summary>
    bool code_escape_on;
    bool code_menu_on;
    /// <summary>
    /// Set only by sys_key_req_num_tag with tag 1 and cleared at the end of each dim_key_move_ctrl.
    /// While set, cursor moves update the selection number.
    /// </summary>
    int dim_key_flg;
    long global_joy;
    long global_trg;
    int icade_btn_num;
    /// <summary>
    /// Set to 99999 in any frame that produces input bits. Smaller values count down once per
    /// frame. sys_key_chk and the select path write bits into joy only while it is above zero.
    /// </summary>
    int icade_btn_on_cnt;
    int icade_cur_loop_typ;
    int icade_cur_snd_ok;
    sbyte[] icade_joy_act = new sbyte[KEY_DIR_SC_UP];		// one per pad button 0..KEY_DIR_SC_UP-1
    /// <summary>
    /// Per button: 0 means its table entry is always returned, and non-zero means it is returned
    /// only after an action request.
    /// </summary>
    sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_SC_UP];
    /// <summary>
    /// Per button: the row of icade_joy_tbl that it reads.
    /// </summary>
    sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_SC_UP];
    /// <summary>
    /// Union of every bit produced for the game in the current dim_key_move_ctrl call. It is zeroed
    /// at the start of each call.
    /// </summary>
    long icade_joy_mem;
    // rows 0..10 (icade_joy_data_idx is 0..3 or 4 + 0..6), column 0 read; the key bits are not in the project but for row 4,
    // the decide button of sys_save[102], which gives the decide bit (_KEY_DIR_SELECT)
    long[][] icade_joy_tbl = { new long[1], new long[1], new long[1], new long[1], new long[] { _KEY_DIR_SELECT }, new long[1], new long[1], new long[1], new long[1], new long[1], new long[1] };
    /// <summary>
    /// While non-zero, icade_joy_data_get returns 0 and sys_key_chk sets no bits.
    /// </summary>
    int icade_not_flip_flg;
    int icade_page_over;
    int icade_page_over_x;
    int icade_page_over_y;
    int ios_btag_scut_flg;
    int ios_save_scut_flg;
    bool l_code_escape_on;
    int map_trb_button_ret;
    /// <summary>
    /// Frames during which back and menu events are suppressed after one fires.
    /// </summary>
    int menu_ok_wait;
    long new_gpad_key;
    int not_game_pad_time;
    long old_gpad_key;
    long real_ana_key;
    long real_ana_key_old;
    long real_ana_key_trg;
    long reset_gpad_key;
    int st_select_key;
    /// <summary>
    /// Key request state. 1 means a request is pending, 2 means it was consumed this frame, and 3
    /// is reset to 0 at the end of the frame.
    /// </summary>
    int sys_key_flg;
    int sys_key_req_num;
    int sys_key_req_tag;
    static int sys_key_wait;
    int sys_menu_csr_add_x;
    int sys_menu_csr_add_x_old;
    int sys_menu_csr_add_y;
    int sys_menu_csr_add_y_old;
    int sys_menu_csr_select_idx;
    /// <summary>
    /// Frames since the last key activity. It drives cursor auto-repeat.
    /// </summary>
    int sys_move_key_timer;
    int tag_typ_flg;
    int trb_button_ret;
    int zoom_down_flg;
    /// <summary>
    /// Frames left during which direction bits stay stripped after a zoom or trb_button_ret frame.
    /// </summary>
    int zoom_up_down_flg_old;
    int zoom_up_flg;

    /// <summary>
    /// Runs once per frame after check_dim_key_get. It reads the analog stick and mouse buttons
    /// into real_ana_key, handles the cursor select and release states, produces trigger and held
    /// bits from mapped pad buttons, moves the grid cursor with auto-repeat, and finally clears the
    /// per-frame request flags.
    /// </summary>
    private void dim_key_move_ctrl()
    {
        int dim_key_flg_chk;
        int btn_trg;
        long sio;
        long trg = 0;
        long pad_key = 0;
        int kakin_flg = 0;
        long add_trg = 0;
        int zoom_key_timeout = 0;

        // menu_ok_wait is decremented here before it is tested further down. Setting it to 2
        // therefore suppresses back and menu on exactly one following call: 2 becomes 1 (still
        // suppressed), then 1 becomes 0 (allowed).
        if (menu_ok_wait > 0)
        {
            menu_ok_wait--;
        }
        if (sys_key_clr_time > 0)
        {
            sys_key_clr_time--;
        }
        // These flags only hold for the current call, so they start false on every frame.
        l_code_escape_on = false;
        bool menu_key_on = false;
        code_escape_on = false;
        code_menu_on = false;
        int zoom_up_key_on = 0;
        GameLib gameLib = gameLibWork;
        // Keeps last frame's direction bits so that newly pressed ones can be found below.
        real_ana_key_old = real_ana_key;
        real_ana_key = 0;
        dim_key_flg_chk = dim_key_flg;
        trb_button_ret = 0;
        map_trb_button_ret = 0;
        icade_opt_chg_btn = -1;
        icade_page_over = 0;
        icade_joy_mem = 0;
        int dim_key_map_mouse_move_press_key_on = 0;
        // While kakin_save_flg is set, the analog stick is not read and the direction bits come
        // only from the mouse buttons.
        if (gameLib.kakin_save_flg != 0)
        {
            kakin_flg = 1;
        }

        int set_ana_key = 0;
        float ana_key_tmp_x;
        float ana_key_tmp_y;
        int ana_key_tmp_int_x;
        int ana_key_tmp_int_y;

        int tmp_plus;
        int tmp_minus;

        tmp_plus = tmp_minus = set_ana_key;
        ana_key_tmp_int_x = ana_key_tmp_int_y = set_ana_key;

        ana_key_tmp_x = ana_key_tmp_y = 0;
        if (kakin_flg == 0 && ana_key_tmp_x == 0 && ana_key_tmp_y == 0) {
            // The stick axes are scaled by 1000 so that the dead zone and angle below work in
            // integers.
            ana_key_tmp_x = get_ana_key_x() * 1000;
            ana_key_tmp_y = get_ana_key_y() * 1000;

            // The analog stick is ignored while not_game_pad_time is positive.
            if (not_game_pad_time > 0) {
                ana_key_tmp_x = 0;
                ana_key_tmp_y = 0;
            }

            // tmp_plus and tmp_minus end up holding the absolute values of x and y, whatever their
            // names say.
            ana_key_tmp_int_x = tmp_plus = (int)ana_key_tmp_x;
            ana_key_tmp_int_y = tmp_minus = (int)ana_key_tmp_y;
            if (tmp_plus < 0)
            {
                tmp_plus *= -1;
            }
            if (tmp_minus < 0)
            {
                tmp_minus *= -1;
            }
            // Dead zone: the stick only counts when at least one axis reaches 100. For example,
            // x=50 and y=80 are dropped, while x=500 passes.
            if (tmp_plus < 100 && tmp_minus < 100)
            {
                ana_key_tmp_x = ana_key_tmp_y = 0;
            }
        }
        if (ana_key_tmp_x != 0 || ana_key_tmp_y != 0) {
            if (tmp_plus >= 100 || tmp_minus >= 100)
            {
                int tmp2;
                int ana_def = 417;
                int ana_range = 607;
                dim_key_map_mouse_move_press_key_on = 1;
                // Maps -1000..1000 onto 0..200 around the centre (100,100) to get an angle in 4096
                // steps. For example, x=500 gives (1500)/10=150. The angle is then reversed and
                // shifted by SYS_KEY_BUTTON_OFF.
                tmp2 = search_deg4096(100, 100, (ana_key_tmp_int_x + 1000) / 10, (ana_key_tmp_int_y + 1000) / 10, 0);
                tmp2 = 4096 - tmp2;
                tmp2 = tmp2 + SYS_KEY_BUTTON_OFF;

                // Wraps the angle back into 0..4095 after the reversal and offset.
                while (tmp2 < 0) {
                    tmp2 += 4096;
                }
                while (tmp2 >= 4096) {
                    tmp2 -= 4096;
                }
                // Splits the circle into four 607-wide single-bit arcs and four 417-wide two-bit
                // arcs (4*607 + 4*417 = 4096). Each two-bit arc ORs the bits of its neighbours: 72
                // = 64|8, 136 = 128|8, 129 = 128|1 and 65 = 64|1. The boundaries fall at 607,
                // 1024, 1631, 2048, 2655, 3072 and 3679.
                if (tmp2 < ana_range) {
                    real_ana_key |= 64;
                }
                else if (tmp2 < (ana_range + ana_def)) {
                    real_ana_key |= 72;
                }
                else if (tmp2 < (ana_range + ana_def + ana_range)) {
                    real_ana_key |= 8;
                }
                else if (tmp2 < (ana_range + ana_def + ana_range + ana_def)) {
                    real_ana_key |= 136;
                }
                else if (tmp2 < (ana_range + ana_def + ana_range + ana_def + ana_range)) {
                    real_ana_key |= 128;
                }
                else if (tmp2 < (ana_range + ana_def + ana_range + ana_def + ana_range + ana_def)) {
                    real_ana_key |= 129;
                }
                else if (tmp2 < (ana_range + ana_def + ana_range + ana_def + ana_range + ana_def + ana_range)) {
                    real_ana_key |= 1;
                }
                else {
                    real_ana_key |= 65;
                }
            }
        }

        // Mouse buttons 0..3 supply the same four bits only when the stick did not. Holding button
        // 4 arms the select pulse that is sent at the end of the method.
        if(dim_key_map_mouse_move_press_key_on==0){
            if(Input_GetButton(0)||Input_GetButtonDown(0)){
                real_ana_key|=1;
            }
            if(Input_GetButton(1)||Input_GetButtonDown(1)){
                real_ana_key|=8;
            }
            if(Input_GetButton(2)||Input_GetButtonDown(2)){
                real_ana_key|=64;
            }
            if(Input_GetButton(3)||Input_GetButtonDown(3)){
                real_ana_key|=128;
            }
            if(Input_GetButton(4)){
                zoom_key_timeout = 1;
            }
        }

        // Bits set now but not last frame. For example, old 64 and new 72 give a trigger of 8.
        real_ana_key_trg = real_ana_key & ~real_ana_key_old;

        chk_real_ana_key_trg = real_ana_key_trg;
        chk_real_ana_key = real_ana_key;
        chk_real_ana_key_old = real_ana_key_old;

        // Battle timers each count down by one per frame and stop at 0.
        if (battle_auto_wait > 0)
            --battle_auto_wait;
        if (battle_auto_trg > 0)
            --battle_auto_trg;
        if (battle_semi_auto_trg > 0)
            --battle_semi_auto_trg;
        if (battle_waza_trg > 0)
            --battle_waza_trg;
        if (battle_auto_cancel > 0)
            --battle_auto_cancel;
        // Option change: when tag flag 4096 is requested and a pad button numbered 4 or higher is
        // pending, the button under the cursor is checked. If its KEY_DIR_SC_DN column equals
        // KEY_DIR_SC_UP, its KEY_DIR_SC_UP value is recorded. sys_key_flg is cleared so that the
        // button press below does not fire as well.
        if ((tag_typ_flg & 4096) != 0 && sys_key_flg == 1 && icade_btn_num >= 4) {
            btn_trg = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
            if (btn_trg != -1) {
                int def_num = (int)sys_button_key[btn_trg, KEY_DIR_SC_DN];
                if (def_num == KEY_DIR_SC_UP) {
                    int chg_num = (int)sys_button_key[btn_trg, KEY_DIR_SC_UP];
                    icade_opt_chg_num = chg_num;
                    icade_opt_chg_btn = icade_btn_num;
                    sys_key_flg = 0;
                }
            }
        }


        // sys_menu_csr_select == 1 is a select press. It is moved to 2 so the press is handled
        // only once. In grid mode the button under the cursor is pressed at its top-left corner
        // with action 1, and its index is kept so the release can reach the same button.
        if (sys_menu_csr_select == 1) {
            sys_key_clr_time = 2;
            sys_key_flg = 0;
            sys_menu_csr_select = 2;
            if (dim_key_flg_chk != 0) {
                btn_trg = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
                sys_menu_csr_select_idx = btn_trg;
                if (btn_trg != -1)
                    sys_key_chk((int)sys_button_key[btn_trg, 0], (int)sys_button_key[btn_trg, 1], 1);
            }
            else {
                // Outside grid mode the pending pad button's bits are added as triggers directly.
                // They reach joyTrg only while icade_btn_on_cnt is positive.
                sio = icade_joy_data_get(icade_btn_num);
                if (icade_btn_on_cnt > 0) {
                    gameLibWork.joyTrg |= sio;
                    gameLibWork.joyNowTrg |= sio;
                }
                icade_joy_mem |= sio;
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
        else if (sys_menu_csr_select < 0) {
            sys_key_flg = 0;
            sys_menu_csr_select = 0;
            if (dim_key_flg_chk != 0 && sys_menu_csr_select_idx != -1) {
                sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx, 0], (int)sys_button_key[sys_menu_csr_select_idx, 1], 2);
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
       
        // old_gpad_key keeps last frame's pad bits. trg is the set of bits newly present in
        // add_trg, and reset_gpad_key is a mask that clears bits held last frame but no longer
        // held now.
        reset_gpad_key = 0;
        old_gpad_key = new_gpad_key;

        ios_save_scut_flg = 0;
        ios_btag_scut_flg = 0;

        global_joy = pad_key = add_trg;

        // Strips the four direction bits (201 = 1|8|64|128) from the held pad word.
        pad_key &= ~201L;

        global_trg = trg = ((old_gpad_key & add_trg) ^ -1L) & add_trg;

        reset_gpad_key = (old_gpad_key & (pad_key ^ -1L)) ^ -1L;
        new_gpad_key = pad_key;

        if ((add_trg & _KEY_DIR_SELECT) == 0)
        {
            // Runs on a pending key request or a new trigger. It resets auto-repeat, marks a
            // pending request as consumed (1 becomes 2) and adds that button's bits as triggers.
            if (menu_key_on || l_code_escape_on || trg != 0 || sys_key_flg == 1)
            {
                sys_move_key_timer = 0;
                if (sys_key_flg == 1)
                {
                    sys_key_flg = 2;
                }
                // icade_joy_data_get also sets code_escape_on and code_menu_on. Those flags are
                // tested below before the held-state call clears them again.
                sio = icade_joy_data_get(icade_btn_num) | trg;
                // Tag flags 8192, 16384, 32768 and 65536 each block one direction bit: 64, 128, 8
                // and 1 in that order.
                if ((tag_typ_flg & 8192) != 0)
                    sio &= ~64L;
                if ((tag_typ_flg & 16384) != 0)
                    sio &= ~128L;
                if ((tag_typ_flg & 32768) != 0)
                    sio &= ~8L;
                if ((tag_typ_flg & 65536) != 0)
                    sio &= ~1L;

                gameLibWork.joyTrg |= sio;
                gameLibWork.joyAddTrg |= sio;
                gameLibWork.joyNowTrg |= sio;
                icade_joy_mem |= sio;

                btntrg_tag_typ_set();

                if (menu_ok_wait > 0)
                {
                    l_code_escape_on = code_escape_on = false;
                    menu_key_on = code_menu_on = false;
                }
                // Firing back or menu arms menu_ok_wait so that the next call cannot fire again.
                if (l_code_escape_on || code_escape_on)
                {
                    menu_ok_wait = 2;
                    onKeyEventBack(1);
                }
                if (menu_key_on || code_menu_on)
                {
                    menu_ok_wait = 2;
                    onKeyEventMenu();
                }
            }
        }

        // Held state: the bits of every selected pad button, the direction-tag buttons and the pad
        // word, with released bits masked out.
        sio = icade_joy_data_get(KEY_DIR_SC_UP);
        sio |= dim_key_tag_dir_btn_get(1920);
        sio |= pad_key;
        sio &= reset_gpad_key;
        // On a trb_button_ret or zoom frame, and for the frames counted by zoom_up_down_flg_old,
        // direction bits are stripped. DEF_KEY_MOVE is kept in the reset mask, so the masking of
        // joy and joyAdd below leaves those bits unchanged.
        if (trb_button_ret != 0 || zoom_up_key_on != 0 || zoom_up_down_flg_old != 0)
        {
            sio &= ~64L;
            sio &= ~128L;
            sio &= ~8L;
            sio &= ~1L;
            reset_gpad_key |= DEF_KEY_MOVE;
        }
        if (zoom_up_down_flg_old > 0)
        {
            zoom_up_down_flg_old--;
        }

        // A zoom frame keeps directions blocked for two more frames. For example, with zoom at
        // frame n, frame n+1 sees 2 and frame n+2 sees 1, so both stay blocked. A trb frame blocks
        // one more frame, and only if no count is running.
        if (zoom_up_key_on != 0) {
            zoom_up_down_flg_old = 2;
        }
        else if (trb_button_ret != 0 && zoom_up_down_flg_old == 0)
        {
            zoom_up_down_flg_old = 1;
        }

        if ((tag_typ_flg & 8192) != 0)
        {
            sio &= ~64L;
        }
        if ((tag_typ_flg & 16384) != 0)
        {
            sio &= ~128L;
        }
        if ((tag_typ_flg & 32768) != 0)
        {
            sio &= ~8L;
        }
        if ((tag_typ_flg & 65536) != 0)
        {
            sio &= ~1L;
        }

        // Bits that were released are cleared from the held words, then this frame's held bits are
        // ORed in.
        gameLibWork.joy &= reset_gpad_key;
        gameLibWork.joyAdd &= reset_gpad_key;
        gameLibWork.joy |= sio;
        gameLibWork.joyAdd |= sio;
        icade_joy_mem |= sio;

        // Cursor auto-repeat. With the timer at 0 the cursor moves at once and the delta is
        // stored. When the timer reaches 8, the stored delta is replayed and the timer is set back
        // to 4, so after the first move, repeats come 8 calls later and then every 4 calls.
        if (sys_key_flg != 0)
        {
            if (sys_move_key_timer == 0 || sys_move_key_timer >= 8)
            {
                if (sys_move_key_timer >= 8)
                {
                    sys_move_key_timer = 4;
                    sys_menu_csr_add_x = sys_menu_csr_add_x_old;
                    sys_menu_csr_add_y = sys_menu_csr_add_y_old;
                    btntrg_tag_typ_set();
                }
                else
                {
                    sys_menu_csr_add_x_old = sys_menu_csr_add_x;
                    sys_menu_csr_add_y_old = sys_menu_csr_add_y;
                }
                dim_key_csr_move(sys_menu_csr_add_x, sys_menu_csr_add_y);
                sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
            }
        }

        if (sys_key_flg == 3)
        {
            sys_key_flg = 0;
        }


        // The static sys_key_wait only counts down while no key request is active.
        if (sys_key_flg == 0 && sys_key_wait > 0)
        {
            sys_key_wait--;
        }

        sys_move_key_timer++;

        // The per-frame request state is cleared here. It must be set again before the next call.
        dim_key_flg = 0;
        tag_typ_flg = 0;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;
        icase_joy_act_clr();

        // Once set to 99999 it stays there in this method, because only smaller values count down.
        if (icade_joy_mem != 0)
        {
            icade_btn_on_cnt = 99999;
        }
        else if (icade_btn_on_cnt > 0 && icade_btn_on_cnt !=99999)
        {
            icade_btn_on_cnt--;
        }
        
        // While zooming, all four direction bits (201) are removed from every output word.
        if (zoom_down_flg != 0 || zoom_up_flg != 0)
        {
            global_trg &= ~201L;
            global_joy &= ~201L;
            global_trg &= ~201L;
            gameLibWork.joy &= ~201L;
            gameLibWork.joyAdd &= ~201L;
            gameLibWork.joyTrg &= ~201L;
            gameLibWork.joyAddTrg &= ~201L;
            icade_joy_mem &= ~201L;

        }

        // Holding mouse button 4 produces a _KEY_DIR_SELECT pulse in joyCntPad. The first frame
        // pulses and sets the counter to 10, and the counter falls by one per call. Whenever it
        // drops below 5 while the button is still held, 5 is added and another pulse is sent. That
        // gives the first repeat 6 calls after the press and then one every 5 calls. joyPad holds
        // the bit on every held frame.
        gameLib.joyCntPad = 0;
        gameLib.joyPad = 0;
        if (gameLib.joyCntPadCnt > 0)
        {
            gameLib.joyCntPadCnt--;
        }
        if (zoom_key_timeout != 0)
        {
            if (gameLib.joyCntPadCnt == 0)
            {
                gameLib.joyCntPad = _KEY_DIR_SELECT;
                gameLib.joyCntPadCnt = 10;
            }
            else if (gameLib.joyCntPadCnt < 5)
            {
                gameLib.joyCntPadCnt += 5;
                gameLib.joyCntPad = _KEY_DIR_SELECT;
            }
            gameLib.joyPad = _KEY_DIR_SELECT;
        }

        st_select_key = 0;
    }

    /// <summary>
    /// Turns the pending cursor delta into a side code, with x taking priority over y: x&lt;0 gives
    /// 3, x&gt;0 gives 1, y&lt;0 gives 0 and y&gt;0 gives 2. Under tag flag 2048 that code is
    /// recorded as the pending button. It also triggers the direction-tag button requested for that
    /// side.
    /// </summary>
    private void btntrg_tag_typ_set()
    {
        long _sio;
        int hit;
        GameLib gameLib = gameLibWork;

        hit = -1;
        if (sys_menu_csr_add_x < 0)
        {
            hit = 3;
        }
        else if (sys_menu_csr_add_x > 0)
        {
            hit = 1;
        }
        else if (sys_menu_csr_add_y < 0)
        {
            hit = 0;
        }
        else if (sys_menu_csr_add_y > 0)
        {
            hit = 2;
        }

        if ((tag_typ_flg & 2048) != 0)
        {
            if (hit == 3 || hit == 1 || hit == 0 || hit == 2)
            {
                icade_btn_num_trg = hit;

            }
        }

        // Sides 0 and 2 share one check, and sides 3 and 1 share the other. At most one bit comes
        // from each pair, and each bit also needs the matching tag flag.
        if ((tag_typ_flg & 128) != 0 && hit == 0)
        {
            _sio = dim_key_tag_dir_btn_get(128);
            gameLibWork.joyTrg |= _sio;
            gameLibWork.joyAddTrg |= _sio;
            gameLibWork.joyNowTrg |= _sio;
            icade_joy_mem |= _sio;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && hit == 2)
        {
            _sio = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
            gameLibWork.joyTrg |= _sio;
            gameLibWork.joyAddTrg |= _sio;
            gameLibWork.joyNowTrg |= _sio;
            icade_joy_mem |= _sio;
        }

        if ((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && hit == 3)
        {
            _sio = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
            gameLibWork.joyTrg |= _sio;
            gameLibWork.joyAddTrg |= _sio;
            gameLibWork.joyNowTrg |= _sio;
            icade_joy_mem |= _sio;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && hit == 1)
        {
            _sio = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
            gameLibWork.joyTrg |= _sio;
            gameLibWork.joyAddTrg |= _sio;
            gameLibWork.joyNowTrg |= _sio;
            icade_joy_mem |= _sio;
        }
    }
    /// <summary>
    /// Moves the grid cursor by (addx, addy) and does nothing while the grid has no rows. Rows
    /// wrap. Empty cells (-1) are skipped: moving right restarts the row at column 0, and moving
    /// left (or any move when icade_cur_loop_typ is 0) steps back a column. A wrap can inject a
    /// direction bit as a page-over trigger.
    /// </summary>
    private void dim_key_csr_move(int addx, int addy)
    {
        if (check_key_dim_y > 0)
        {
            if (addx != 0 || addy != 0) {
                int ox;
                int oy;
                int mx;
                int my;
                int ix;
                ox = check_dim_key_csr_x;
                oy = check_dim_key_csr_y;
                check_dim_key_csr_x += addx;
                check_dim_key_csr_y += addy;
                // Moving up from row 0 lands on the last row, and moving down past the last row
                // returns to row 0.
                while (check_dim_key_csr_y < 0) {
                    check_dim_key_csr_y += check_key_dim_y;
                }
                while (check_dim_key_csr_y >= check_key_dim_y) {
                    check_dim_key_csr_y = 0;
                }
                // Negative columns wrap by the fixed grid width of 10.
                while (check_dim_key_csr_x < 0) {
                    check_dim_key_csr_x += 10;
                }
                mx = my = 0;
                // Walks until the cursor lands on a filled cell. mx and my record the direction of
                // any skip or wrap that happened.
                while (check_dim_key_csr_x >= 0 &&
                    check_dim_key_csr_y >= 0 &&check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1) {
                    if (addx > 0)
                    {
                        check_dim_key_csr_x = 0;
                        mx = 1;
                    }
                    else if (addx < 0 || icade_cur_loop_typ == 0)
                    {
                        check_dim_key_csr_x--;
                        mx = -1;
                    }
                    if (icade_cur_loop_typ == 1) {
                        if (addy > 0)
                        {
                            check_dim_key_csr_y = 0;
                            my = 1;
                        }
                        else if (addy < 0)
                        {
                            check_dim_key_csr_y--;
                            my = -1;
                        }
                    }
                    
                }
                if (check_dim_key_csr_x < 0) {
                    check_dim_key_csr_x = 0;
                }
                if (check_dim_key_csr_y < 0) {
                    check_dim_key_csr_y = 0;
                }
                // The cursor sound is muted when the move turned into a page-over trigger.
                ix = icade_cur_snd_ok;
                if (mx != 0 || my != 0)
                {
                    GameLib gameLib = gameLibWork;
                    long _sio = 0;
                    // A wrap only becomes a trigger when the direction is blocked by tag flags
                    // 8192/16384 (x) or 32768/65536 (y). The same flags that strip those bits
                    // elsewhere here inject them instead.
                    if (mx > 0 && (tag_typ_flg & 8192) != 0)
                    {
                        _sio |= 64;
                    }
                    else if (mx < 0 && (tag_typ_flg & 16384) != 0)
                    {
                        _sio |= 128;
                    }
                    if (my > 0 && (tag_typ_flg & 32768) != 0)
                    {
                        _sio |= 8;
                    }
                    else if (my < 0 && (tag_typ_flg & 65536) != 0)
                    {
                        _sio |= 1;
                    }
                    if (_sio != 0)
                    {
                        gameLibWork.joyTrg |= _sio;
                        gameLibWork.joyAddTrg |= _sio;
                        gameLibWork.joyNowTrg |= _sio;
                        icade_joy_mem |= _sio;
                        icade_page_over = 1;
                        icade_page_over_x = check_dim_key_csr_x;
                        icade_page_over_y = check_dim_key_csr_y;
                        ix = 0;
                    }
                }
                // The selection number changes only when the cell changed and dim_key_flg was
                // requested.
                if (ox != check_dim_key_csr_x || oy != check_dim_key_csr_y)
                {
                    if (dim_key_flg != 0)
                    {
                        icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, ix);
                    }

                }
            }
        }
    }
    /// <summary>
    /// Rebuilds check_key_dim_tbl by visiting active buttons in the order chk_dim_near_idx returns,
    /// row-major by their quarter-scaled top-left corner. A new row starts whenever the next
    /// button's quarter y is greater than the last one's, and unused columns up to 10 are filled
    /// with -1. It then applies any pending cursor placement.
    /// </summary>
    private void check_dim_key_get()
    {
        int cnt;
        int idx2;
        int res;
        int flg;

        flg = 0;
        check_key_dim_min_idx = -1;
        check_key_dim_x = check_key_dim_y = 0;
        check_key_dim_x_max = check_key_dim_y_max = 0;
        // Example: corners (0,0), (40,0) and (0,40) give quarter positions (0,0), (10,0) and
        // (0,10). Row 0 holds the first two buttons followed by -1s, and row 1 holds the third.
        // The result is x_max 2 and y_max 2.
        while (flg == 0)
        {
            idx2 = chk_dim_near_idx(check_key_dim_min_idx);
            if (check_key_dim_min_idx == -1 && idx2 != -1)
            {
                check_key_dim_sx = check_key_dim_sy = 0;
                check_key_dim_min_idx = idx2;
            }
            else if (idx2 != -1)
            {
                int i, j;
                i = (int)sys_button_key[idx2, 0] / 4;
                j = (int)sys_button_key[idx2, 1] / 4;

                if (j > check_key_dim_min_y)
                {
                    for (cnt = check_key_dim_x; cnt < 10; cnt++)
                    {
                        check_key_dim_tbl[cnt][check_key_dim_y] = -1;
                    }
                    check_key_dim_y++;
                    check_key_dim_y_max = check_key_dim_y;
                    if (check_key_dim_x_max < check_key_dim_x)
                    {
                        check_key_dim_x_max = check_key_dim_x;
                    }
                    check_key_dim_x = 0;
                }
                check_key_dim_min_idx = idx2;
            }
            else
            {
                flg = 1;
            }
            if (flg == 0 && check_key_dim_min_idx != -1)
            {
                check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
                check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx, 0] / 4;
                check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx, 1] / 4;
                check_key_dim_x++;
            }
        }

        // Closes the last row, which is still open when the search runs out.
        if (check_key_dim_x > 0)
        {
            for (cnt = check_key_dim_x; cnt < 10; cnt++)
            {
                check_key_dim_tbl[cnt][check_key_dim_y] = -1;
            }
            check_key_dim_y++;
            check_key_dim_y_max = check_key_dim_y;
            if (check_key_dim_x_max < check_key_dim_x)
            {
                check_key_dim_x_max = check_key_dim_x;
            }
        }
        if (check_dim_key_csr_num != -1)
        {
            if (check_dim_key_csr_num_chg_wait < 0 &&
                check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
            {
                check_dim_key_csr_num_chg_wait = 0;
            }
            // Finds the first cell, in row-major order, whose button number matches
            // check_dim_key_csr_num. If none matches the cursor goes to (0,0), because the buffers
            // start at 0. The pending number is cleared either way.
            if (check_dim_key_csr_num_chg_wait == 0)
            {
                if (check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
                {
                    int buf_x = 0;
                    int buf_y = 0;
                    int ck_flg = 0;

                    buf_x = buf_y = 0;
                    for (flg = 0; flg < check_key_dim_y_max; flg++)
                    {
                        for (idx2 = 0; idx2 < check_key_dim_x_max; idx2++)
                        {
                            check_key_dim_min_idx = check_key_dim_tbl[idx2][flg];
                            if (check_key_dim_min_idx != -1)
                            {
                                res = (int)sys_button_key[check_key_dim_min_idx, KEY_DIR_SC_UP];
                                if (res == check_dim_key_csr_num)
                                {
                                    buf_x = idx2;
                                    buf_y = flg;
                                    ck_flg = 1;
                                    break;
                                }
                            }
                        }
                        if (ck_flg != 0)
                        {
                            break;
                        }

                    }
                    check_dim_key_csr_x = buf_x;
                    check_dim_key_csr_y = buf_y;
                }
                else
                {
                    check_dim_key_csr_x = check_dim_key_csr_y = 0;
                }
                check_dim_key_csr_num = -1;
            }
            else if (check_dim_key_csr_num_chg_wait > 0)
            {
                check_dim_key_csr_num_chg_wait--;
            }
        }
    }
    /// <summary>
    /// Returns the active button with the smallest key strictly greater than idx's key, or -1 if
    /// there is none. The key is gy*SYS_KEY_BUTTON_MOVE_END + gx, using quarter-scaled corners.
    /// Passing -1 starts from the smallest key. Because the comparison is strict, of two buttons
    /// sharing a key only the lower index is ever returned.
    /// </summary>
    private int chk_dim_near_idx(int idx)
    {
        int cnt1;
        int min = 9999999;
        int gx1 = 0, gy1 = 0;
        int gx2, gy2;
        int buf_idx;
        int order;

        buf_idx = -1;
        if (idx != -1)
        {
            gx1 = (int)sys_button_key[idx, 0] / 4;
            gy1 = (int)sys_button_key[idx, 1] / 4;
            idx = gy1 * SYS_KEY_BUTTON_MOVE_END + gx1;
        }

        for (cnt1 = 0; cnt1 < KEY_ALL_WORK_IDX; ++cnt1)
        {
            if (sys_button_key[cnt1, KEY_DIR_SC_UP] != -1)
            {
                // Only buttons whose column 11 value is 11 or 14..44 can be grid cells.
                order = ((int)sys_button_key[cnt1, 11]);
                switch(order)
                {
                    case 11:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                        break;

                    default:
                        continue;
                }

                gx2 = (int)sys_button_key[cnt1, 0] / 4;
                gy2 = (int)sys_button_key[cnt1, 1] / 4;

                int opp = gy2 * SYS_KEY_BUTTON_MOVE_END + gx2;
                if (opp < min && opp > idx)
                {
                    min = opp;
                    buf_idx = cnt1;
                }
            }
        }
        return buf_idx;
    }
    /// <summary>
    /// Resets each active button's rectangle (columns 0..3) from columns 4..7. It then makes
    /// KEY_DIR_1 passes, and in each pass every rectangle grows by one unit on each side in turn
    /// (left, top, right, bottom) where the grown rectangle would not overlap another active
    /// button. Buttons whose KEY_DIR_SC_DN column is 5 never block growth.
    /// </summary>
    private void sys_key_resize()
    {
        int i;
        int j;
        int k;
        int b;
        int bx1, by1, bx2, by2;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
            {
                sys_button_key[i, 0] = sys_button_key[i, 4];
                sys_button_key[i, 1] = sys_button_key[i, 5];
                sys_button_key[i, 2] = sys_button_key[i, 6];
                sys_button_key[i, 3] = sys_button_key[i, 7];
            }
        }
        for (k = 0; k < KEY_DIR_1; k++)
        {
            for (i = 0; i < KEY_ALL_WORK_IDX; i++)
            {
                if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
                {
                    for (j = 0; j < 4; j++)
                    {
                        int tx1, ty1, tx2, ty2;
                        int flg;

                        tx1 = (int)sys_button_key[i, 0];
                        ty1 = (int)sys_button_key[i, 1];
                        tx2 = (int)sys_button_key[i, 0] + (int)sys_button_key[i, 2];
                        ty2 = (int)sys_button_key[i, 1] + (int)sys_button_key[i, 3];
                        flg = 0;

                        switch (j)
                        {
                            case 0:
                                tx1--;
                                break;

                            case 1:
                                ty1--;
                                break;

                            case 2:
                                tx2++;
                                break;

                            case 3:
                                ty2++;
                                break;
                        }

                        for (b = 0; b < KEY_ALL_WORK_IDX; b++)
                        {
                            if (sys_button_key[b, KEY_DIR_SC_UP] != -1)
                            {
                                if (i != b)
                                {
                                    if (sys_button_key[b, KEY_DIR_SC_DN] != 5)
                                    {
                                        bx1 = (int)sys_button_key[b, 0];
                                        by1 = (int)sys_button_key[b, 1];
                                        bx2 = (int)sys_button_key[b, 0] + (int)sys_button_key[b, 2];
                                        by2 = (int)sys_button_key[b, 1] + (int)sys_button_key[b, 3];

                                        // Half-open overlap test: rectangles that only touch edges
                                        // do not overlap. For example, a right edge at 12 against
                                        // a left edge at 12 is allowed.
                                        if (tx1 < bx2 && tx2 > bx1 && ty1 < by2 && ty2 > by1)
                                        {
                                            flg = 1;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (flg == 0)
                        {
                            sys_button_key[i, 0] = tx1;
                            sys_button_key[i, 1] = ty1;
                            sys_button_key[i, 2] = tx2 - tx1;
                            sys_button_key[i, 3] = ty2 - ty1;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Presses the buttons whose half-open rectangle contains (x, y), after first re-growing all
    /// rectangles. Actions 1 and 3 set bit 1 &lt;&lt; column 11, and only action 1 also sets the
    /// trigger words and menu_select_flg. Action 2 is accepted but only the resize is done.
    /// </summary>
    private void sys_key_chk(int x, int y, int action)
    {
        int i;
        int hit_cnt = 0;
        GameLib gameLib = gameLibWork;

        if (action != 1 && action != 3 && action != 2)
        {
            return;
        }

        sys_key_resize();

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int b;
            b = (int)sys_button_key[i, KEY_DIR_SC_UP];
            if (b != -1 && x >= sys_button_key[i, 0] &&
                        x < sys_button_key[i, 0] + (int)sys_button_key[i, 2] &&
                        y >= sys_button_key[i, 1] &&
                        y < sys_button_key[i, 1] + (int)sys_button_key[i, 3])
            {
                if (action == 1 || action == 3)
                {
                    int set_flg = 0;
                    int order = (int)sys_button_key[i, KEY_DIR_SC_DN];
                    if (order == 1)
                    {
                        gameLib.selNum = shared_data._selNum = b;
                    }
                    set_flg = 1;

                    // After the first counted hit, a button of type 5 ends the scan, so it cannot
                    // add its bit on top of the hit.
                    if (hit_cnt > 0 && sys_button_key[i, KEY_DIR_SC_DN] == 5)
                    {
                        break;
                    }
                    if (set_flg != 0 && icade_not_flip_flg == 0)
                    {
                        long trg;
                        trg = 1L << (int)sys_button_key[i, 11];
                        // Bits reach joy only while icade_btn_on_cnt is positive, and only those
                        // hits are counted. icade_joy_mem records the bit either way.
                        if (icade_btn_on_cnt > 0)
                        {
                            gameLibWork.joy |= trg;
                            gameLibWork.joyAdd |= trg;
                            if (action == 1)
                            {
                                gameLibWork.joyTrg |= trg;
                                gameLibWork.joyAddTrg |= trg;
                                gameLibWork.joyNowTrg |= trg;
                                shared_data.menu_select_flg = 1;
                            }
                            hit_cnt++;
                        }
                        icade_joy_mem |= trg;
                    }

                }

            }
        }
    }

    /// <summary>
    /// Each active button's lifetime in column 14 drops by one per call. At 0 or below the button
    /// is deactivated by setting its KEY_DIR_SC_UP column to -1. A lifetime of 1 is therefore
    /// removed on the first call.
    /// </summary>
    private void sys_key_time_chk()
    {
        int i;

        for (i = 0; i < KEY_ALL_WORK_IDX; ++i)
        {
            if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
            {
                sys_button_key[i, 14]--;
                if (sys_button_key[i, 14] <= 0)
                {
                    sys_button_key[i, KEY_DIR_SC_UP] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Records the requested button number and tag. Tag 0 sets no flag, tag 1 also turns on
    /// dim_key_flg, and any other tag sets bit 1 &lt;&lt; tag in tag_typ_flg. For example, tag 13
    /// gives 8192, which blocks bit 64. C# masks the shift count to 5 bits for int.
    /// </summary>
    private void sys_key_req_num_tag(int num, int tag)
    {
        switch (tag)
        {
            case 1:
                dim_key_flg = 1;
                tag_typ_flg |= (1 << tag);
                break;

            case 0:
                break;

            default:
                tag_typ_flg |= (1 << tag);
                break;
        }

        sys_key_req_num = num;
        sys_key_req_tag = tag;
    }


    /// <summary>
    /// Writes the seven default button numbers into sys_save[102..108], stopping at the -1
    /// sentinel.
    /// </summary>
    private void icade_btn_data_init()
    {
        int cnt;
        GameLib gameLib = gameLibWork;
        short[] default_set = {9, 11, 4, 8, 10, 7, 5, -1};
        for (cnt = 0; default_set[cnt] != -1; cnt++)
        {
            gameLibWork.sys_save[102 + cnt] = (sbyte)default_set[cnt];
        }
    }
    /// <summary>
    /// Returns true when any of the slots sys_save[102..108] still holds 0, which means the mapping
    /// needs defaults.
    /// </summary>
    private bool icade_btn_data_init_chk()
    {
        bool res = false;

        if (gameLibWork.sys_save[102] == 0)
        {
            res = true;
        }
        else
        {
            int cnt;
            for (cnt = 102; cnt <= 108; cnt++)
            {
                if (gameLibWork.sys_save[cnt] == 0)
                {
                    res = true;
                    break;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// The grid must be rebuilt before input is read so that the cursor indexes the current
    /// buttons.
    /// </summary>
    private void icade_key_ctrl() 
    {
        check_dim_key_get();
        dim_key_move_ctrl();
    }
    /// <summary>
    /// Clears the action requests, which last for one frame.
    /// </summary>
    private void icase_joy_act_clr()
    {
        int i;

        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            icade_joy_act[i] = 0;
        }
    }
    /// <summary>
    /// Converts a key code to a button number through the two key-code tables. Unknown codes (index
    /// -1) are ignored.
    /// </summary>
    private void xplay_btn_act_req(int keyCode, int type)
    {
        int idx;

        idx = icade_key_code_tbl_idx_get(keyCode);
        if (idx != -1)
        {
            int key_code;
            key_code = icade_key_code_idx_get(idx);
            icase_joy_act_req_set(key_code, type);
        }
    }
    /// <summary>
    /// Requests an action on the button stored in save slot idx. Only slots 102..108 are accepted.
    /// </summary>
    private void icase_joy_act_req(int idx, int type)
    {
        if (idx >= 102 && idx <= 108)
        {
            int key_code;

            key_code = gameLibWork.sys_save[idx];
            icase_joy_act_req_set(key_code, type);
        }
    }
    /// <summary>
    /// Only buttons 4..KEY_DIR_SC_UP-1 that are action-checked take requests. type+1 is stored so
    /// that 0 keeps meaning "none".
    /// </summary>
    private void icase_joy_act_req_set(int idx, int type)
    {
        if (idx >= 4 && idx < KEY_DIR_SC_UP)
        {
            if (icade_joy_act_chk[idx] != 0)
            {
                icade_joy_act[idx] = (sbyte)(type + 1);
            }
        }
    }
    /// <summary>
    /// Action-checked buttons return their row entry only when an action is pending, reading column
    /// request-1. Other buttons always return column 0 of their row.
    /// </summary>
    private long icase_joy_act_chk(int idx)
    {
        int data_idx;
        long _sio = 0;
        data_idx = icade_joy_data_idx[idx];
        if (icade_joy_act_chk[idx] != 0)
        {
            int conv_idx;
            conv_idx = icade_joy_act[idx];
            if (conv_idx > 0)
            {
                _sio = icade_joy_tbl[data_idx][conv_idx - 1];
            }
        }
        else
        {
            _sio = icade_joy_tbl[data_idx][0];
        }
        return _sio;
    }
    /// <summary>
    /// Buttons 0..3 always read rows 0..3 directly. Every other button is looked up in
    /// sys_save[102..108]: a match at slot 102+k gives row 4+k, and wk_act_chk[k] makes slots
    /// 105..108 action-checked. With the defaults, button 9 gets row 4 and button 5 gets row 10.
    /// Buttons found in no slot keep their previous row.
    /// </summary>
    private void icade_joy_data_work_set()
    {
        int i;
        int j;
        int k;
        int order;
        GameLib gameLib = gameLibWork;
        sbyte[] wk_act_chk = { 0, 0, 0, 1, 1, 1, 1 };
        icade_joy_data_idx[0] = 0;
        icade_joy_data_idx[1] = 1;
        icade_joy_data_idx[2] = 2;
        icade_joy_data_idx[3] = 3;
        icade_joy_act_chk[0] = 0;
        icade_joy_act_chk[1] = 0;
        icade_joy_act_chk[2] = 0;
        icade_joy_act_chk[3] = 0;

        for (i = 4; i < KEY_DIR_SC_UP; i++)
        {
            order = -1;
            for (j = 102; j <= 108; j++)
            {
                if (gameLibWork.sys_save[j] == i)
                {
                    order = j;
                    break;
                }
            }
            if (order != -1)
            {
                k = order - 102;
                icade_joy_data_idx[i] = (sbyte)(4 + k);
                icade_joy_act_chk[i] = wk_act_chk[k];
            }
        }
        icase_joy_act_clr();
    }
    /// <summary>
    /// ORs the table bits of button btnNum, or of every button when btnNum &gt;= KEY_DIR_SC_UP.
    /// Only buttons marked in icade_button_selected contribute. Entries -2 and -3 set the escape
    /// and menu flags instead of bits. The flags are cleared on entry, so the latest call decides
    /// them.
    /// </summary>
    private long icade_joy_data_get(int btnNum)
    {
        long _sio = 0;
        code_escape_on = code_menu_on = false;

        if (btnNum < 0 || icade_not_flip_flg != 0)
        {
            return 0;
        }

        int i, flg;
        if (btnNum >= KEY_DIR_SC_UP)
        {
            flg = 0x0FFF;
        }
        else
        {
            flg = (1 << btnNum);
        }
        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            if ((flg & (1 << i)) != 0)
            {
                if (icade_button_selected[i])
                {
                    long btn;
                    btn = icase_joy_act_chk(i);
                    if (btn == -2)
                    {
                        code_escape_on = true;
                    }
                    else if (btn == -3)
                    {
                        code_menu_on = true;
                    }
                    else if (btn != 0)
                    {
                        _sio |= btn;
                    }
                }
            }
        }
        return _sio;
    }

    /// <summary>
    /// Returns the first active button whose column typ equals dat, or -1 if there is none.
    /// </summary>
    private int sys_button_key_idx_get(int typ, int dat)
    {
        int cnt;
        int idx = -1;

        for (cnt = 0; cnt < KEY_ALL_WORK_IDX; cnt++)
        {
            if (sys_button_key[cnt, KEY_DIR_SC_UP] != -1 && sys_button_key[cnt, typ] == dat)
            {
                idx = cnt;
                break;
            }
        }
        return idx;
    }
    /// <summary>
    /// Returns bit 1 &lt;&lt; column 11 of the first active button whose KEY_DIR_SC_DN column
    /// equals tag. Tag 0, a missing button or column value 0 gives 0.
    /// </summary>
    private long dim_key_tag_joy_get(int tag)
    {
        long _sio = 0;

        if (tag != 0)
        {
            int idx;
            idx = sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
            if (idx != -1)
            {
                int tag_num;
                tag_num = (int)sys_button_key[idx, 11];
                if (tag_num != 0)
                {
                    _sio = 1L << tag_num;
                }
            }
        }
        return _sio;
    }
    /// <summary>
    /// Picks at most one tag from each of two pairs, and the first pair member wins: flag 128 with
    /// button 0 gives tag 7, otherwise SYS_KEY_BUTTON_OFF with button 2 gives 9. In the second
    /// pair, SYS_KEY_BUTTON_MOVE_END with button 3 gives 10, otherwise SYS_KEY_BUTTON_ON with
    /// button 1 gives 8. The two tags' bits are ORed.
    /// </summary>
    private long dim_key_tag_dir_btn_get(int tagFlg)
    {
        long _sio = 0;
        int num = 0;

        if ((tagFlg & 128) != 0 && icade_button_selected[0])
        {
            num = 7;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2])
        {
            num = 9;
        }
        _sio |= dim_key_tag_joy_get(num);

        num = 0;
        if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3])
        {
            num = 10;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1])
        {
            num = 8;
        }
        _sio |= dim_key_tag_joy_get(num);

        return _sio;
    }
    /// <summary>
    /// Returns the button number in grid cell (x, y), or -1 for an empty cell.
    /// </summary>
    private int icade_pos_num_get(int x, int y)
    {
        int idx;
        int num;
        GameLib gameLib = gameLibWork;

        idx = check_key_dim_tbl[x][y];
        num = -1;
        if (idx != -1)
        {
            num = (int)sys_button_key[idx, KEY_DIR_SC_UP];
        }
        return num;
    }
    /// <summary>
    /// Makes the button in the cell the current selection in both gameLib and shared_data. The
    /// cursor sound plays only when snd is non-zero. Empty cells change nothing.
    /// </summary>
    private void icade_csr_move_num_set(int x, int y, int snd)
    {
        int num;
        GameLib gameLib = gameLibWork;

        num = icade_pos_num_get(x, y);
        if (num >= 0)
        {
            gameLib.selNum = shared_data._selNum = num;
            if (snd != 0)
            {
                snd_req_sub(gameLib, KEY_DIR_10, 1);
            }
        }
    }
}
