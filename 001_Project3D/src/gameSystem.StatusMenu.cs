/*
 * Runs the status menu of the party screen. menu_stat_ctrl and menu_stat_draw are called in step
 * and both branch on app.selGrp: 0 is the status page, 1 is its skill list and 2 is the name-entry
 * overlay. Both read the shown character's id as scr_hensu[269 + show_chr]. Changing characters
 * deletes the game object kept under the old id before menu_stat_img_set loads the new one.
 * menu_stat_skill_init pushes a separate skill menu through add_menu, storing cursor and group in
 * selEqu, selOpt and the keep fields so that menu_stat_skill_ret can put them back.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Checked only by menu_stat_draw: while it is non-zero, a text line is drawn in place of the
    /// portrait, model and view button.
    /// </summary>
    sbyte menu_stat_img_set_flg;
    /// <summary>
    /// Picks what the status page shows in its picture area: 0 the per-character image, 1 one fixed
    /// image at 60 percent, 2 the 3D model. Screen key 7 or the third button on the button row
    /// steps it through 0, 1, 2 and back to 0.
    /// </summary>
    int stat_view_type;

    /// <summary>
    /// Base offsets into scr_hensu, picked through soubi_tbl or soubi_tbl2. Adding the member id
    /// gives the equipped item's entry.
    /// </summary>
    // [0] the weapon: 514 + chr, where the equip step (item_soubi_sub mode 0), get_equ_wep_atk and wep_work_err_chk keep it;
    // [1] the armour: 522 + chr, whose defence (amr_def_tbl) the status's DEF adds (GetCharaStatus), where get_have_item_num counts
    // it and gamesystem_new.cs's compare (soubi_idx_tbl[mode] == 522, DEF) looks for it (64 + chr is the board's GetBoardOpenHensu)
    private int[] soubi_idx_tbl = new int[] { 514, 522, 6 };
    /// <summary>
    /// Read as soubi_type_tbl[soubi_tbl[type]] by draw_soubi; a value of 1 there swaps the
    /// empty-slot icon for 502.
    /// </summary>
    private int[] soubi_type_tbl = new int[] { 4, 21, 28, 22, 23, 27, 29 };
    /// <summary>
    /// Read as soubi_type_tbl2[soubi_tbl2[type]] by draw_soubi2, where either 1 or 2 gives the
    /// empty-slot icon 502.
    /// </summary>
    private int[] soubi_type_tbl2 = new int[] { 4, 1, 2, 3, 5, 6, 0 };
    /// <summary>
    /// Maps a draw_soubi slot number to the column used for soubi_idx_tbl and soubi_type_tbl; it is
    /// an identity map, so slot n reads column n.
    /// </summary>
    private int[] soubi_tbl = new int[] { 0, 1, 2, 3, 4, 5, 6 };

    /// <summary>
    /// The draw_soubi2 counterpart of soubi_tbl, with the slots in a different order, e.g. slot 1
    /// reads column 1 and slot 4 reads column 5.
    /// </summary>
    private int[] soubi_tbl2 = new int[] { 4, 1, 2, 3, 5, 6, 0 };
    /// <summary>
    /// Indexed by skill number j, in the same order as skill_type_tbl. menu_stat_skill_init only
    /// reads column 6, which must equal the middle byte of an ace_use_skill_type_tbl row for skill
    /// j to be listed.
    /// </summary>
    private short[][] ace_skill_data_tbl = new short[][]
{
            new short[] { 24, 34, 9, 4, 2, 2, 2 },
            new short[] { 26, 36, 10, 4, 2, 2, 3 },
            new short[] { 28, 66, 9, 4, 2, 2, 2 },
            new short[] { 30, 66, 10, 4, 2, 2, 3 },
            new short[] { 31, 63, 10, 4, 2, 2, 10 },
            new short[] { 32, 63, 10, 4, 2, 2, 10 },
            new short[] { 33, 63, 10, 4, 2, 2, 10 },
            new short[] { 34, 63, 10, 4, 2, 2, 10 },
            new short[] { 37, 63, 12, 8, 2, 2, 16 },
            new short[] { 40, 65, 14, 2, 2, 2, 13 },
            new short[] { 48, 70, 0, 5, 2, 2, 1 },
            new short[] { 49, 70, 0, 5, 2, 2, 2 },
            new short[] { 50, 70, 0, 5, 2, 2, 3 },
            new short[] { 51, 70, 0, 5, 2, 2, 4 },
            new short[] { 51, 70, 0, 5, 2, 2, 5 },
            new short[] { 53, 70, 0, 5, 2, 2, 6 },
            new short[] { 54, 70, 0, 5, 2, 2, 7 },
            new short[] { 55, 72, 31, 3, 2, 2, 9 },
            new short[] { 56, 72, 31, 3, 3, 3, 10 },
            new short[] { 57, 71, 26, 4, 2, 2, 3 },
            new short[] { 58, 95, 24, 5, 2, 3, 1 }
};

    /// <summary>
    /// Skill type per skill number j; menu_stat_skill_init matches it against the third byte of an
    /// ace_use_skill_type_tbl row.
    /// </summary>
    private byte[] skill_type_tbl = new byte[] { 0, 0, 2, 2, 6, 7, 5, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 1, 1, 1, 0 };

    /// <summary>
    /// Start of each skill block within the j numbering; with skl_max_tbl, block 1 covers j 9
    /// through 16 (start 9, count 8).
    /// </summary>
    private int[] skl_start_tbl = new int[] { 0, 9, 17, 21 };
    private int[] skl_max_tbl = new int[] { 9, 8, 4, 1 };

    /// <summary>
    /// menu_stat_skill_init does not read this; the equipment drawers take entry 9 + chr as the
    /// item whose icon marks an empty slot.
    /// </summary>
    private short[] item_base_tbl = new short[]
{
            (short)0,
            (short)1,
            (short)5,
            (short)9,
            (short)1321,
            (short)1316,
            (short)1312,
            (short)1320,
            (short)399,
            (short)397,
            (short)2,
            (short)2,
            (short)0,
            (short)1,
            (short)5,
            (short)9,
            (short)0,
            (short)1
};

    /// <summary>
    /// Rows are item ids. menu_stat_skill_init reads column 1 of the item held in the equip slot as
    /// the block number fed to skl_start_tbl and skl_max_tbl, and adds it to use_zoku_tbl as a
    /// group.
    /// </summary>
    private int[][] item_dat_tbl = item_dat_rows(new int[][]
{
            new int[] { 0, 128, 0 },
            new int[] { 3, 64, 1 },
            new int[] { 1340, 16, 2 },
            new int[] { 1341, 16, 2 },
            new int[] { 1342, 16, 2 },
            new int[] { 1343, 16, 2 },
            new int[] { 1344, 16, 2 },
            new int[] { 1345, 16, 2 },
            new int[] { 1346, 16, 2 },
            new int[] { 1347, 16, 2 },
            new int[] { 1348, 16, 2 },
            new int[] { 1349, 16, 2 },
            new int[] { 1350, 16, 2 },
            new int[] { 1351, 16, 2 },
            new int[] { 1352, 16, 2 },
            new int[] { 1353, 16, 2 },
            new int[] { 1354, 16, 2 },
            new int[] { 1355, 16, 2 },
            new int[] { 1356, 16, 2 },
            new int[] { 1357, 16, 2 },
            new int[] { 1358, 16, 2 },
            new int[] { 1359, 16, 2 },
            new int[] { 1360, 16, 2 },
            new int[] { 1361, 16, 2 },
            new int[] { 1362, 16, 2 },
            new int[] { 1363, 16, 2 },
            new int[] { 1364, 16, 2 },
            new int[] { 1365, 16, 2 },
            new int[] { 1366, 16, 2 },
            new int[] { 1367, 16, 2 },
            new int[] { 2, 16, 2 },
            new int[] { 1, 16, 2 }
});
    // The rows the project holds, then empty rows up to item ITEM_NUM_MAX - 1 (get_have_item_num is asked for the farm's item 48, menu_farm_draw, and item 567, gameSystem.WeaponList.cs)
    static int[][] item_dat_rows(int[][] rows) { int[][] t = System.Array.ConvertAll(new int[ITEM_NUM_MAX][], _ => new int[3]); rows.CopyTo(t, 0); return t; }

    /// <summary>
    /// Row ace_data - 400 describes one item in three bytes: the block choice (0 for the item's own
    /// block from item_dat_tbl, 1 for the character's block), the value column 6 of
    /// ace_skill_data_tbl must equal, and the value skill_type_tbl must equal.
    /// </summary>
    private byte[][] ace_use_skill_type_tbl = new byte[][]
{
    new byte[] { 1, 1, 9 },
    new byte[] { 1, 3, 9 },
    new byte[] { 0, 2, 2 },
    new byte[] { 0, 2, 3 },
    new byte[] { 0, 2, 4 },
    new byte[] { 1, 2, 2 },
    new byte[] { 1, 2, 3 },
    new byte[] { 1, 2, 4 },
    new byte[] { 1, 3, 5 },
    new byte[] { 0, 2, 6 },
    new byte[] { 0, 2, 7 },
    new byte[] { 0, 2, 8 },
    new byte[] { 1, 2, 7 },
    new byte[] { 1, 2, 8 },
    new byte[] { 0, 2, 9 },
    new byte[] { 1, 2, 9 },
    new byte[] { 1, 2, 6 },
    new byte[] { 0, 2, 5 },
    new byte[] { 1, 2, 5 },
    new byte[] { 1, 3, 6 },
    new byte[] { 1, 3, 3 },
    new byte[] { 1, 3, 7 },
    new byte[] { 1, 3, 8 },
    new byte[] { 1, 3, 9 },
    new byte[] { 1, 3, 12 },
    new byte[] { 1, 3, 15 },
    new byte[] { 0, 3, 3 },
    new byte[] { 0, 3, 5 },
    new byte[] { 0, 3, 6 },
    new byte[] { 0, 3, 7 },
    new byte[] { 0, 3, 8 },
    new byte[] { 0, 3, 9 },
    new byte[] { 0, 3, 12 },
    new byte[] { 0, 3, 15 },
    new byte[] { 1, 3, 6 },
    new byte[] { 1, 3, 10 },
    new byte[] { 1, 3, 17 },
    new byte[] { 1, 3, 7 },
    new byte[] { 1, 3, 8 },
    new byte[] { 1, 3, 12 },
    new byte[] { 0, 3, 10 },
    new byte[] { 0, 3, 17 },
    new byte[] { 1, 3, 1 }
};
    /// <summary>
    /// Indexed by character id; the number is added to the model path text in the 3D view of
    /// menu_stat_draw, e.g. id 2 reads 3.
    /// </summary>
    public static int[] player_model_tbl = new int[] { 0, 4, 3, 7, 5, 8 };
    /// <summary>
    /// Input handler for the status menu, one branch per selGrp. It changes characters, cursors,
    /// view type and subpage through app fields. The matching draw happens in menu_stat_draw.
    /// </summary>
    private void menu_stat_ctrl(GameLib app)
    {
        // tmp is the id of the character in the shown party slot; every table and scr_hensu block
        // below is indexed by this id, not by the slot.
        int tmp = app.scr_hensu[269 + app.show_chr];
        // Screen-key result for this frame: 1 to 4 pick a character slot, 5 opens name entry, 6
        // opens skills, 7 changes the view; 0 means no key.
        int tmpKey = 0;
        if (app.selGrp == 0)
        {
            // Screen keys are read only while none of the joyCnt bits in 0x8C9 are held.
            if ((app.joyCnt & 0x00000000000008C9L) == 0)
            {
                if ((app.joyTrg & 0x00000000001F8000L) != 0)
                {
                    tmpKey = get_sc_key_idx(app.joyTrg & 0x00000000001F8000L);
                }
                else if ((app.joyTrg & 0x1000000) != 0)
                {
                    tmpKey = 7;
                }
            }
            // chr_no collects every way of changing character this frame; the switch is applied
            // once, at the end of the branch.
            int chr_no = app.show_chr;
            // selOpt 1 means the cursor is on the character tabs, 0 that it is on the button row
            // beneath.
            if (app.selOpt == 1)
            {
                if (((app.joyTrg & 0x80L/*LEFT_TRG*/) != 0))
                {
                    deleteGameObjectRec(app.scr_hensu[269 + chr_no]);
                    snd_req_sub(app, KEY_DIR_10, 1);
                    // Adding the party size before the modulo keeps the value from going negative,
                    // e.g. slot 0 of 4 gives (0 + 4 - 1) % 4 = 3.
                    chr_no = (chr_no + player_num_get(app) - 1) % player_num_get(app);
                }
                else if ((app.joyTrg & 0x40/*RIGHT_TRG*/) != 0)
                {
                    deleteGameObjectRec(app.scr_hensu[269 + chr_no]);
                    snd_req_sub(app, KEY_DIR_10, 1);
                    chr_no = (chr_no + 1) % player_num_get(app);
                }
            }
            else if (app.selOpt == 0)
            {
                if ((app.joyTrg & DEF_KEY_MOVE) != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    // 0xC0 is the two bits the tab branch reads as left and right.
                    if ((app.joyTrg & 0xC0) != 0)
                    {
                        // Left or right moves between buttons 0 and 2: selSys 0 becomes 2, 1
                        // becomes 2, and 2 becomes (2 + 2) & 2 = 0.
                        app.selSys = (app.selSys + 2) & 2;
                    }
                    else
                    {
                        // Up or down cycles between the first two buttons, so from 2 this gives (2
                        // + 1) % 2 = 1.
                        app.selSys = (app.selSys + 1) % 2;
                    }
                }
                else if (((app.joyTrg & _KEY_DIR_SELECT) == 0) && (tmpKey == 0))
                {
                    if (Input_GetButtonDown(9))
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        chr_no = (chr_no + player_num_get(app) - 1) % player_num_get(app);
                    }
                    else if (Input_GetButtonDown(8))
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        chr_no = (chr_no + 1) % player_num_get(app);
                    }
                }
            }
            // A select press acts on the focused row and button; a screen key ignores the cursor
            // and acts at once.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tmpKey != 0)
            {
                snd_req_sub(app, KEY_DIR_11, 1);
                if (app.selOpt == 1 && tmpKey == 0)
                {//キャラ選択
                    app.selOpt = 0;
                }
                else if (((app.selOpt == 0 && app.selSys == 0) && tmpKey == 0) || tmpKey == 5)
                {//キャラ名入力画面へ

                    float fullscreen_kei = 0.0f;
                    // The name box is placed 225 pixels above centre, minus the screen's vertical
                    // offset.
                    int ofy = -255 + 30 - screen_ofy;
                    // Any horizontal screen offset is passed to NameInput.Init as a full-screen
                    // factor of 1.
                    if (screen_ofx != 0)
                        fullscreen_kei = 1.0f;
                    NameInput.Init(get_chr_name(app, tmp), GetCameraRect(), fullscreen_kei, 0, ofy);
                    // selPos 0 puts name entry on the confirm choice, and selGrp 2 hands input to
                    // the name branch below.
                    app.selPos = 0;
                    app.selGrp = 2;
                }
                else if (((app.selOpt == 0 && app.selSys == 1) && tmpKey == 0) || tmpKey == 6)
                {//特技へ
                    app.selGrp = 1;
                    // Builds have_item_list for this character before selGrp 1 starts paging
                    // through it; the list cursor and page also restart at 0.
                    use_skill_list_set(app, 0, tmp, KEY_DIR_3);
                    app.itemIdx = app.itemIdxSta = 0;
                    menu_flick_init(app);
                    page_window_touch_init(app);
                }
                else if (((app.selOpt == 0 && app.selSys == 2) && tmpKey == 0) || tmpKey == 7)
                {
                    stat_view_type = (stat_view_type + 1) % 3;
                }
                // Slot keys 1 to 4 map to party slots 0 to 3.
                if (tmpKey >= 1 && tmpKey <= 4)
                {
                    chr_no = tmpKey - 1;
                }
            }
            // Frees the old character's scene object before show_chr changes, then loads the new
            // character's picture set.
            if (app.show_chr != chr_no)
            {
                deleteGameObjectRec(app.scr_hensu[269 + app.show_chr]);
                app.show_chr = (sbyte)chr_no;
                tmp = app.scr_hensu[269 + app.show_chr];

                //画像切り替え用のセットをする
                menu_stat_img_set(app, tmp);
            }
        }
        else if (app.selGrp == 1)
        {
            // The skill list shows 8 entries a page in two columns.
            int it = 8;
            int can_chg = 0;
            // Start of the last page: 20 entries give 16, while exactly 16 entries give 16 and
            // then 8, so no empty page is allowed.
            int max = (app.have_item_list_max / it) * it;
            if (max == app.have_item_list_max)
            {
                max -= it;
            }
            // Flick result: 0 means no flick, so page taps are tested; 2 jumps to the first page,
            // 3 to the last.
            int fret = menu_flick_chk(app, app.itemIdxSta, max);
            if (fret == 0)
            {
                fret = page_window_touch_ctrl(app,
                                  480, 156,
                                  KEY_DIR_10, KEY_DIR_26,
                                  (app.have_item_list_max + it - 1) / it,
                                  app.itemIdxSta / it,
                                  1);
                // A positive result is the tapped page number plus one.
                if (fret > 0)
                {
                    page_window_touch_jump_set(app, fret - 1, app.itemIdxSta, it, 1);
                }
            }
            else if (fret == 2)
            {
                menu_flick_set(app, 0, app.itemIdxSta, it, 1, 1);
            }
            else if (fret == 3)
            {
                menu_flick_set(app, max / it, app.itemIdxSta, it, 1, 1);
            }
            // Keys, taps and the wheel are read only when no flick or page jump happened this
            // frame.
            if (fret == 0)
            {
                if ((app.joyTrg & 0x00000001F0000000L) != 0)
                {
                    // Character keys are offset by 14 from the screen-key numbering, so key 14
                    // gives slot 0.
                    int idx = get_sc_key_idx(app.joyTrg & 0x00000001F0000000L) - 14;
                    if (idx != app.show_chr)
                    {
                        snd_req_sub(app, KEY_DIR_11, 1);
                        deleteGameObjectRec(app.scr_hensu[269 + app.show_chr]);
                        app.show_chr = (sbyte)idx;
                        tmp = app.scr_hensu[269 + app.show_chr];
                        menu_stat_img_set(app, tmp);
                        use_skill_list_set(app, 0, tmp, KEY_DIR_3);
                        app.itemIdx = app.itemIdxSta = 0;
                        menu_flick_init(app);
                        page_window_touch_init(app);
                        // can_chg keeps the wheel from acting again in the frame a tap was already
                        // used.
                        can_chg = 1;
                    }
                }
                else if ((app.joyTrg & 0xFF00000) != 0)
                {
                    // Entry keys are offset by 6 and are relative to the page, so key 7 on a page
                    // starting at 8 picks entry 9.
                    int no = get_sc_key_idx(app.joyTrg & 0xFF00000L) - 6 +
                         app.itemIdxSta;
                    if (app.itemIdx != no)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.itemIdx = no;
                        can_chg = 1;
                    }
                }
                //マウスホイール
                if (can_chg == 0)
                {
                    int _chr = app.show_chr;

                    if (Input_GetButtonDown(9))
                    {
                        /* マウスホイール↓ */
                        --_chr;
                        if (_chr < 0)
                            _chr += app.player_max;
                    }
                    else if (Input_GetButtonDown(8))
                    {
                        /* マウスホイール↑ */
                        ++_chr;
                        if (_chr >= app.player_max)
                            _chr = 0;
                    }

                    if ((sbyte)_chr != app.show_chr)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        deleteGameObjectRec(app.scr_hensu[269 + app.show_chr]);
                        app.show_chr = (sbyte)_chr;
                        tmp = app.scr_hensu[269 + app.show_chr];
                        menu_stat_img_set(app, tmp);
                        use_skill_list_set(app, 0, tmp, KEY_DIR_3);
                        app.itemIdx = app.itemIdxSta = 0;
                        menu_flick_init(app);
                        page_window_touch_init(app);
                    }
                }
                // max is reused to hold the cursor before item_csr_ctrl3, so the code can tell
                // whether the cursor moved.
                max = app.itemIdx;
                item_csr_ctrl3(app, it / 2, app.have_item_list_max,
                                 2, ref app.itemIdx, ref app.itemIdxSta);
                if (max == app.itemIdx)
                {
                    // If item_csr_ctrl3 left the cursor where it was, bit 1 of joyCnt moves it to
                    // the last row of the page in the same column, stepping back 2 past the end:
                    // cursor 16 of 20 goes to 22, then 20, then 18.
                    if ((app.joyCnt & 1L) != 0)
                    {
                        app.itemIdx = app.itemIdx + it - 2;
                        while (app.itemIdx >= app.have_item_list_max)
                            app.itemIdx -= 2;
                        if (app.itemIdx < 0)
                            app.itemIdx += 2;
                    }
                    else
                    if ((app.joyCnt & 8L) != 0)
                    {
                        // Bit 8 of joyCnt moves the cursor to the first row of the page, keeping
                        // the column given by itemIdx % 2.
                        app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
                    }
                    if (max != app.itemIdx)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    }
                }
            }
            // max now holds the page start before the flick, so the cursor can be moved by the
            // same amount.
            max = app.itemIdxSta;

            fret = menu_flick_ctrl(app, ref app.itemIdxSta, it, 0);
            if (fret != 0)
            {
                // A jump target set by page taps or flick buttons replaces the page; a cursor
                // target, if one was given, replaces the cursor as well, and both are reset to -1
                // after use.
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
                    // A plain flick moves the cursor as far as the page moved, e.g. page 0 to 8
                    // moves cursor 3 to 11.
                    app.itemIdx += app.itemIdxSta - max;
                }
                // The cursor is kept on the last entry when a shorter last page would leave it
                // past the end.
                if (app.itemIdx >= app.have_item_list_max)
                {
                    app.itemIdx = app.have_item_list_max - 1;
                }
            }
        }
        else if (app.selGrp == 2)
        {
            NameInput.FontCheck();
            // tmpKey is reused: 0 confirms the name, 1 passes the click on to NameInput, -1 does
            // nothing.
            tmpKey = (app.joyTrg & _KEY_DIR_7) != 0 ? 0 : (app.joyTrg & _KEY_DIR_8) != 0 ? 1 : -1;
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
            {
                // Select acts on the focused choice, selPos 0 for confirm and 1 for the input box.
                tmpKey = app.selPos;
            }
            else if ((app.joyTrg & 0x9L) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                int max = app.selPos;
                // Either key in 0x9 toggles selPos between 0 and 1.
                app.selPos = (short)((max + 1) % 2);
            }
            if (tmpKey == 0)
            {
                // The name is stored and the overlay closed only when CheckString accepts the
                // text; otherwise the confirm does nothing.
                if (CheckString(NameInput.text))
                {
                    snd_req_sub(app, KEY_DIR_11, 1);
                    SetName(tmp, NameInput.text);
                    NameInput.Delete();
                    app.selGrp = 0;
                }
            }
            else if (tmpKey == 1)
            {
                NameInput.OnClick();
            }
        }
    }


    /// <summary>
    /// Draws a button with draw_win_cur_area and returns its result. The type gets bit 0x4000 only
    /// when flag is true and sys_save[KEY_DIR_17] is non-zero, so the focus look follows both the
    /// cursor and that save setting.
    /// </summary>
    private int draw_button(GameLib app, int x, int y, int w, int h, int type, int key, bool flag, int col = 100)
    {
        if (flag)
            if (app.sys_save[KEY_DIR_17] != 0)
                type |= 0x4000;
        return draw_win_cur_area(app, x, y, w, h, type, 0, col, key);
    }









    /// <summary>
    /// Draws one equipment slot for the character drawn by the second layout of menu_stat_draw. Ids
    /// of 100 and above are drawn as items (100 to 219 with weapon name and options, higher ones
    /// with their item_nam_tbl name); lower ids show a fixed text with an empty-slot icon. Mode 1
    /// uses the smaller font, 2 pixels lower, and the font goes back to size 20 on exit.
    /// </summary>
    private void draw_soubi2(GameLib app, int chr, int type, int shx, int shy, int mode = 0)
    {
        short it = app.scr_hensu[soubi_idx_tbl[soubi_tbl2[type]] + chr];

        int offset = 0;
        if (mode != 0)
        {
            setFont(0, 18);
            offset = 2;
        }
        else
        {
            setFont(0, 20);
        }
        if (it >= 100)
        {
            int icon = get_item_icon(it);
            if (it < 220)
            {

                int var;
                var = app.scr_hensu[1732 + chr];
                int no = 150 + chr;
                // Slot type 0 reads name slot 150 + chr and option value 1732 + chr; any other
                // type reads 156 + chr and 1738 + chr.
                if (type != 0)
                {
                    var = app.scr_hensu[1738 + chr];
                    no = 156 + chr;
                }
                draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                wep_name_draw(app, no, shx + USER_KEY_BUTTON_MAX + 2, shy + KEY_DIR_2 + offset, 9, 8);
                wep_option_draw(app, shx + 66 + KEY_DIR_6, shy + KEY_DIR_ANA_ALL3 - 9, var, 0);
            }
            else
            {
                draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                drawString_sub(app, item_nam_tbl[it],
                                shx + USER_KEY_BUTTON_MAX + 4, shy + KEY_DIR_10 + KEY_DIR_SC_UP + offset, 8);
            }
        }
        else
        {
            // 防具
            int icon = get_item_icon(item_base_tbl[9 + chr]);
            // The empty-slot icon starts as the character's entry in item_base_tbl; columns of
            // type 1 or 2 switch to 502, columns 3 and up to 503.
            if (soubi_type_tbl2[soubi_tbl2[type]] == 1
                || soubi_type_tbl2[soubi_tbl2[type]] == 2)
            {
                icon = 502;
            }
            else
            if (soubi_tbl2[type] >= 3)
            {
                icon = 503;
            }
            // 聖霊のお守り
            if (icon == 557)
            {
                icon = 542;
            }
            draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            drawString_sub(app, RENTALIN.TEXT.no9918,
                            shx + USER_KEY_BUTTON_MAX + 4, shy + KEY_DIR_10 + KEY_DIR_SC_UP + offset, 8);
        }
        setFont(0, 20);
    }
    /// <summary>
    /// Draws one equipment slot like draw_soubi2, but through soubi_tbl and soubi_type_tbl.
    /// Weapon-range ids always use name slot 150 + chr and option value 1732 + chr, and the empty
    /// slot shows a different text.
    /// </summary>
    private void draw_soubi(GameLib app, int chr, int type, int shx, int shy, int mode = 0)
    {
        short it = app.scr_hensu[soubi_idx_tbl[soubi_tbl[type]] + chr];

        int offset = 0;
        if (mode != 0)
        {
            setFont(0, 18);
            offset = 2;
        }
        else
        {
            setFont(0, 20);
        }
        if (it >= 100)
        {
            int icon = get_item_icon(it);
            if (it < 220)
            {
                draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                wep_name_draw(app, 150 + chr, shx + USER_KEY_BUTTON_MAX + 2, shy + KEY_DIR_2 + offset, 9, 8);
                wep_option_draw(app, shx + 66 + KEY_DIR_6, shy + KEY_DIR_ANA_ALL3 - 9, app.scr_hensu[1732 + chr], 0);
            }
            else
            {
                draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                drawString_sub(app, item_nam_tbl[it],
                                shx + USER_KEY_BUTTON_MAX + 4, shy + KEY_DIR_10 + KEY_DIR_SC_UP + offset, 8);
            }
        }
        else
        {
            // 防具
            int icon = get_item_icon(item_base_tbl[9 + chr]);
            // Here only type 1 gives icon 502; columns from 3 upward give 503.
            if (soubi_type_tbl[soubi_tbl[type]] == 1)
            {
                icon = 502;
            }
            else
            if (soubi_tbl[type] >= 3)
            {
                icon = 503;
            }
            // 聖霊のお守り
            if (icon == 557)
            {
                icon = 542;
            }
            draw_ptn_sub2(app, icon, shx + 18, shy + 18, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            drawString_sub(app, RENTALIN.TEXT.no9919,
                            shx + USER_KEY_BUTTON_MAX + 4, shy + KEY_DIR_10 + KEY_DIR_SC_UP + offset, 8);
        }
        setFont(0, 20);
    }

    /// <summary>
    /// Draws the page chosen by selGrp. Groups 0 and 2 share the status page, with the name overlay
    /// added on top for 2, and group 1 draws the skill list. It reads show_chr, selSys, selOpt and
    /// selPos exactly as menu_stat_ctrl leaves them.
    /// </summary>
    private void menu_stat_draw(GameLib app)
    {
        if (app.selGrp == 0 || app.selGrp == 2)
        {
            // The tab row is drawn as focused while selOpt is 1, the character-choice row.
            draw_chara_tab(app, (app.selOpt == 1), KEY_DIR_1);

            //キャラ選択の場合
            int shw_x = 0;
            int shw_y = 0;
            int y = 0;
            int tmp = app.scr_hensu[269 + app.show_chr];
            setFont(0, 20);
            if (menu_stat_img_set_flg != 0)
            {
                __setColor(app, 0xFFFFFF);
                setHutiColor(app, 0);
                drawString_sub(app, RENTALIN.TEXT.no9920, 740, 290, 9);
            }
            else
            {
                switch (stat_view_type)
                {
                    case 0:
                        {
                            // One image number per character id, so ids 0 to 5 are covered.
                            int[] img_no = new int[] { 1930, 1984, 2038, 2092, 2146, 2200 };
                            draw_ptn_sub(app, img_no[tmp], 342, -300, 100, 100, 0);
                        }
                        break;
                    case 1:
                        {
                            // The image is drawn at 60 percent, centred on 732, 340: a width of
                            // 400 gives x = 732 - 400 * 60 / 100 / 2 = 612.
                            draw_ptn_sub2(app, 3158
                                            , 732 - get_ptn_width(app, 3158) * 60 / 100 / 2
                                            , 340 - get_ptn_height(app, 3158) * 60 / 100 / 2
                                            , 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        }
                        break;

                    case 2:
                        {
                            draw3d_start(0, 0, 960, 640);
                            draw3d_camera2(_cam, _rot, app._up, field_of_view);

                            // Once a character's model is in cobj_data_obj it is drawn; otherwise
                            // fbx_data_read is asked for it and nothing is drawn this frame.
                            if (GSYS.cobj_data_obj[tmp] != null)
                            {
                                g3d_req(GSYS.cobj_data_obj[tmp], -1, -1);
                            }
                            else if ((app.scr_hensu[121] == 1) && (tmp == 4))
                            {
                                GSYS.fbx_data_read(tmp, RENTALIN.TEXT.no9921, RENTALIN.TEXT.no9922);
                            }
                            else
                            {
                                GSYS.fbx_data_read(tmp, RENTALIN.TEXT.no9923 + player_model_tbl[tmp], RENTALIN.TEXT.no9924);
                            }
                            draw3d_end(-1);
                        }
                        break;
                }
                sys_key_req(KEY_DIR_10, 532, 90, 400, 502, 1, 2);
                // The view button takes the icade colour only when the save setting is on and the
                // cursor is on button 2.
                draw_menu_icon_button(app, 687, 860, KEY_DIR_6, 100, KEY_DIR_10, 100, (app.sys_save[KEY_DIR_17] != 0) && (app.selSys == 2) ? icade_col_par_get() : 100, 0, 0, 0, 0);
            }

            shw_x = KEY_DIR_MENU;
            shw_y = 80;
            window_draw(app, shw_x, shw_y, 484, 76, 1, 11, 100);
            menu_title_draw(app, 18, 0, null, 519);
            // scr_hensu holds four values per character from 864; the first chooses the icon after
            // image 547.
            draw_ptn_sub(app, 547 + app.scr_hensu[864 + tmp * 4], shw_x + KEY_DIR_SC_UP, shw_y + 14, 100, 100, 0);

            __setColor(app, 0xFFFFFF);
            setShadowColor(app, 0);
            drawString_sub(app, get_chr_name(app, tmp), shw_x + KEY_DIR_ANA_ALL + KEY_DIR_SC_UP, shw_y + KEY_DIR_10, 8);

            // The name button appears only in the Japanese build; its key is dropped while the
            // overlay is open, so it cannot be pressed again.
            if (japan)
            {
                draw_button(app, shw_x + 270 + KEY_DIR_SC_UP, shw_y + 14 - 3, 148, KEY_DIR_SHARP,
                                   KEY_DIR_2, (app.selGrp != 2) ? KEY_DIR_5 : 0,
                                   app.selSys == 0 && app.selOpt == 0 && app.selGrp == 0);
                __setColor(app, 0xFFFFFF);
                if (app.selGrp == 0 && app.selSys == 0 && app.selOpt == 0 && app.sys_save[KEY_DIR_17] != 0)
                {
                    __setColor(app, 0xFFFF00);
                }
                drawString_sub_key(app, RENTALIN.TEXT.no9925,
                                            shw_x + 270 + 74 + KEY_DIR_SC_UP,
                                            shw_y + 14 - 3 + (KEY_DIR_SHARP - font_size) / 2, 9, 19L);
                __setColor(app, 0xFFFFFF);
            }
            shw_x = KEY_DIR_MENU;
            shw_y = 162;
            window_draw(app, KEY_DIR_MENU, 162, 484, 374, 1, 11, 100);
            setFont(0, KEY_DIR_5);
            drawString_sub(app, RENTALIN.TEXT.no9926, shw_x + KEY_DIR_ANA_ALL, shw_y + 14, 8);
            // The stored level counts from 0, so 1 is added for display.
            draw_kazu_str_sub(app, app.scr_hensu[738 + tmp] + 1, 1, shw_x + 110, shw_y + 14, 0, 8, KEY_DIR_SC_UP);

            drawString_sub(app, RENTALIN.TEXT.no9927, shw_x + 220 + KEY_DIR_SC_UP, shw_y + KEY_DIR_4, 8);
            // At stored level 98 or above the value read through sint_get from the two entries at
            // 746 + id * 2 is not drawn, and minus_draw_str draws in its place.
            if (app.scr_hensu[738 + tmp] < 98)
            {
                draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 746 + tmp * 2), 1,
                                                  shw_x + 390 + KEY_DIR_SC_UP, shw_y + KEY_DIR_4, 0, 8, KEY_DIR_SC_UP);
            }
            else
            {
                minus_draw_str(app, shw_x + 390 + KEY_DIR_SC_UP, shw_y + KEY_DIR_4, 7, 0, 8, KEY_DIR_SC_UP);
            }

            //----

            stat_gage_draw3(app, chr_para_get(app, tmp, 6, 0), chr_para_get(app, tmp, 8, 0),
                                            shw_x + KEY_DIR_28 - KEY_DIR_SC_UP, shw_y + USER_KEY_BUTTON_MAX, 0, 184, KEY_DIR_2);
            stat_gage_draw3(app, chr_para_get(app, tmp, 7, 0), chr_para_get(app, tmp, 9, 0),
                                            shw_x + KEY_DIR_28 + KEY_DIR_SC_UP + 192, shw_y + USER_KEY_BUTTON_MAX, 1, 184, KEY_DIR_2);


            drawString_sub(app, RENTALIN.TEXT.no9928, shw_x + 60 - KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 8);
            draw_kazu_str_sub(app, chr_para_get(app, tmp, 6, 0), 1, shw_x + 146 - KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 0, 8, KEY_DIR_SC_UP);

            drawString_sub(app, RENTALIN.TEXT.no9929, shw_x + 146 + KEY_DIR_2 - KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 8);
            // y is reused as an x shift of KEY_DIR_SC_UP for the number when parameter 8 is 10000
            // or more.
            if (chr_para_get(app, tmp, 8, 0) >= 10000)
            {
                y = KEY_DIR_SC_UP;
            }
            draw_kazu_str_sub(app, chr_para_get(app, tmp, 8, 0), 1, shw_x + 206 - KEY_DIR_SC_UP + y, shw_y + KEY_DIR_30, 0, 8, KEY_DIR_SC_UP);
            drawString_sub(app, RENTALIN.TEXT.no9930, shw_x + 60 + 192 + KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 8);
            draw_kazu_str_sub(app, chr_para_get(app, tmp, 7, 0), 1, shw_x + 146 + 192 + KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 0, 8, KEY_DIR_SC_UP);

            drawString_sub(app, RENTALIN.TEXT.no9931, shw_x + 146 + 192 + KEY_DIR_2 + KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 8);
            draw_kazu_str_sub(app, chr_para_get(app, tmp, 9, 0), 1, shw_x + 206 + 192 + KEY_DIR_SC_UP, shw_y + KEY_DIR_30, 0, 8, KEY_DIR_SC_UP);

            setFont(0, KEY_DIR_4);

            string[] sekkei_str = new string[] { RENTALIN.TEXT.no9932, RENTALIN.TEXT.no9933, RENTALIN.TEXT.no9934, RENTALIN.TEXT.no9935, RENTALIN.TEXT.no9936, RENTALIN.TEXT.no9937 };

            int[] sekkei_v = new int[6]{chr_para_get(app, tmp,  0, 0),
                                        chr_para_get(app, tmp,  1, 0),
                                        chr_para_get(app, tmp,  2, 0),
                                        chr_para_get(app, tmp,  3, 0),
                                        chr_para_get(app, tmp,  4, 0),
                                        chr_para_get(app, tmp,  5, 0)};

            // Six stats in three columns of two: y / 2 picks the column 114 pixels apart, y % 2
            // the row, so y = 3 is column 1, row 1.
            for (y = 0; y < 6; y++)
            {
                drawString_sub(app, sekkei_str[y], KEY_DIR_30 + shw_x + KEY_DIR_30 - KEY_DIR_SC_UP + 114 * (y / 2), shw_y + 96 + KEY_DIR_16 * (y % 2), 8);
                draw_kazu_str_sub(app, sekkei_v[y], 1, KEY_DIR_30 + shw_x + KEY_DIR_30 - KEY_DIR_SC_UP + 114 * ((y / 2) + 1) - KEY_DIR_30 + 11, shw_y + 96 + KEY_DIR_16 * (y % 2), 0, 8, 11);
            }
            // Character id 1 uses draw_soubi2 and its own layout; the others use draw_soubi for
            // slots 0 to 3.
            if (tmp != 1)
            {
                // Slot positions in columns of 220 and rows of 60 pixels: three slots down the
                // left, the fourth to the right of the third.
                int[] pos_x = new int[] { 0, 0, 0, 1 };
                int[] pos_y = new int[] { 0, 1, 2, 2 };
                for (y = 0; y < 4; ++y)
                {
                    //装備
                    draw_soubi(app, tmp, y, shw_x + 6 + pos_x[y] * 220, shw_y + 147 + pos_y[y] * 60, 1);
                }
            }
            else
            {
                int[] pos_x = new int[] { 0, 0, 0, 1, 0, 1 };
                int[] pos_y = new int[] { 0, 2, 1, 1, 3, 3 };
                y = 4;
                for (int i = 0; i < y; ++i)
                {
                    int tmpy = shw_y + 147 + pos_y[i] * 60;
                    // Slot 1 is skipped, so this layout draws slots 0, 2 and 3 only.
                    if (i == 1)
                    {
                        continue;
                    }
                    if (pos_y[i] == 3)
                    {
                        tmpy -= 20;
                    }
                    draw_soubi2(app, tmp, i, shw_x + 6 + pos_x[i] * 220, tmpy, 1);
                }
            }
            setFont(0, 20);
            setFont(0, 20);
            //特技へ
            shw_x = 0;
            shw_y = 0;
            // The skills button loses its key while the name overlay is open.
            draw_button(app, shw_x + 202, shw_y + 540, 148, 48, 16,
                (app.selGrp != 2) ? 20 : 0, app.selSys == 1 && app.selOpt == 0 && app.selGrp == 0);
            __setColor(app, 0xFFFFFF);
            if (app.selGrp == 0 && app.selSys == 1 && app.selOpt == 0 && app.sys_save[KEY_DIR_17] != 0)
            {
                __setColor(app, 0xFFFF00);
            }
            drawString_sub_key(app, RENTALIN.TEXT.no9938,
                                        shw_x + 74 + 202,
                                        shw_y + 540 + (KEY_DIR_SHARP - font_size) / 2, 9, 20L);
            __setColor(app, 0xFFFFFF);

            if (app.selGrp == 2)
            {
                // Name entry dims the whole 960 by 640 screen with black at half alpha, then draws
                // its panel above.
                fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
                NameInput.Enabled = true;
                draw_ptn(app, 1504, 146, 140);
                __setColor(app, 0x00FF00);
                setFont(0, 18);
                drawString_sub(app, RENTALIN.TEXT.no9939, 480, shw_y + 345 + USER_KEY_BUTTON_MAX, 9);
                drawString_sub(app, RENTALIN.TEXT.no9940, 480, shw_y + 318 + USER_KEY_BUTTON_MAX, 9);
                setFont(0, 32);
                __setColor(app, 0xFFFFFF);
                // The highlight window marks the input box only with the save setting on and
                // selPos at 1.
                if (app.sys_save[KEY_DIR_17] != 0 && app.selPos == 1)
                    window_draw(app, 349, 220, 257, 76, 16, 0, 100);
                // An accepted name shows the prompt and a full-colour confirm button; otherwise
                // the button is drawn at 50 and another text is shown.
                if (CheckString(NameInput.text))
                {
                    __setColor(app, 0xFFFFFF);
                    drawString_sub(app, RENTALIN.TEXT.no9941, 480, shw_y + 118 + 58, 9);
                    draw_button(app, 390, shw_y + 390 - 84, 180, 57, 16, 21, app.selPos == 0, 100);
                    __setColor(app, 0xFFFFFF);
                    if (app.sys_save[KEY_DIR_17] != 0 && app.selPos == 0)
                    {
                        __setColor(app, 0xFFFF00);
                    }
                    drawString_sub_key(app, RENTALIN.TEXT.no9942,
                                      480, shw_y + 390 + 12 - 84, 9, 21L);
                    __setColor(app, 0xFFFFFF);
                }
                else
                {
                    __setColor(app, 0xFFFFFF);
                    drawString_sub(app, RENTALIN.TEXT.no9943, 480, shw_y + 118 + 58, 9);
                    draw_button(app, 390, shw_y + 390 - 84, 180, 57, 16, 21, app.selPos == 0, 50);
                    __setColor(app, 0xFFFFFF);

                    drawString_sub_key(app, RENTALIN.TEXT.no9944,
                                      480, shw_y + 390 + 12 - 84, 9, 21L);
                    __setColor(app, 0xFFFFFF);
                }
            }
        }
        else if (app.selGrp == 1)
        {
            chr_skill_draw(app, 4);
            menu_title_draw(app, 18, 0, null, 519);
        }
    }

    /// <summary>
    /// Back handler. From the status page it frees the character object, the light and images 79
    /// and 80, then closes the menu. From the skill list or the name overlay it only returns to
    /// selGrp 0, also deleting the name input for the overlay.
    /// </summary>
    private void menu_stat_ret(GameLib app)
    {
        if (app.selGrp == 0)
        {
            deleteGameObjectRec(app.scr_hensu[269 + app.show_chr]);

            UnityEngine.Object.Destroy(app.zukan_light_obj);
            app.zukan_light_obj = null;
            image_delete(app, 79);
            image_delete(app, 80);
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = RENTALIN.TEXT.no9945;
            kill_menu();
        }
        else if (app.selGrp == 1)
        {
            app.selGrp = 0;
        }
        else if (app.selGrp == 2)
        {
            app.selGrp = 0;
            NameInput.Delete();
        }
    }












    /// <summary>
    /// Opens the skill menu and pushes its three handlers. For selSys 0 the list covers the
    /// character's own skill groups. For selSys 1 or 3 and up, it covers only the skills the held
    /// item allows, built from ace_use_skill_type_tbl. Cursor and group are stored first so that
    /// menu_stat_skill_ret can restore them.
    /// </summary>
    private void menu_stat_skill_init(GameLib app)
    {
        if (app.selSys == 1 || app.selSys >= 3)
        {
            // These must be kept before itemIdx is reset below; the item id at the kept cursor
            // becomes ace_data for the item path.
            app.itemIdxKeep = app.itemIdx;
            app.itemIdxStaKeep = app.itemIdxSta;
            app.bcombo_work_bk[0] = app.selEqu;
            app.bcombo_work_bk[1] = app.have_item_list[app.itemIdxKeep];
        }
        app.itemIdx = app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.selUse = 0;
        app.selPos = 1;
        // selEqu keeps the caller's group and selOpt keeps the shown slot; menu_stat_skill_ret
        // reads both back.
        app.selEqu = app.selGrp;
        app.selGrp = 0;
        app.selOpt = app.show_chr;
        app.bcombo_list_show = 0;
        app.menu_title = RENTALIN.TEXT.no9946;//特技
        menu_flick_init(app);
        page_window_touch_init(app);
        app.selPos = 0;
        if (app.selSys == 0)
        {
            //スキル
            use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
            use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 4);
            // The group selector is set up with as many choices as use_zoku_set found.
            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
        }
        else if (app.selSys == 1 || app.selSys >= 3)
        {
            int i, j, l;


            //エースの特別なスキルシステムのセット
            int ace_data = app.bcombo_work_bk[1];
            bool flg = false;
            bool summon_applicable = false;
            // Every row of ace_use_skill_type_tbl holds 3 bytes, so l is 1 and the loop tests one
            // rule.
            for (l = ace_use_skill_type_tbl[ace_data - 400].Length / 3, i = 0; i < l; ++i)
            {
                if (ace_use_skill_type_tbl[ace_data - 400][i * 3 + 0] == 0)
                {
                    // The rule's own block (byte 0 is 0) lists each j in that block whose type and
                    // column 6 match the rule.
                    for (j = skl_start_tbl[item_dat_tbl[ace_data][1]];
                       j < skl_start_tbl[item_dat_tbl[ace_data][1]] + skl_max_tbl[item_dat_tbl[ace_data][1]];
                       ++j)
                    {
                        if (skill_type_tbl[j] == ace_use_skill_type_tbl[ace_data - 400][i * 3 + 2] && ace_skill_data_tbl[j][6] == ace_use_skill_type_tbl[ace_data - 400][i * 3 + 1])
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                            flg = true;
                        }
                    }
                }
                else if (ace_use_skill_type_tbl[ace_data - 400][i * 3 + 0] == 1)
                {
                    // A byte 0 of 1 searches the block numbered 4 plus the character id; its
                    // matches go in only if no own-block skill was already listed.
                    for (j = skl_start_tbl[4 + app.scr_hensu[269 + app.show_chr]];
                  j < skl_start_tbl[4 + app.scr_hensu[269 + app.show_chr]] + skl_max_tbl[4 + app.scr_hensu[269 + app.show_chr]];
                  ++j)
                    {
                        if (skill_type_tbl[j] == ace_use_skill_type_tbl[ace_data - 400][i * 3 + 2] && ace_skill_data_tbl[j][6] == ace_use_skill_type_tbl[ace_data - 400][i * 3 + 1])
                        {
                            if (flg == false)
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)j;
                            }
                            summon_applicable = true;
                        }
                    }
                }
            }

            // Each kind of match that was found adds one group: the item's block first, then 4.
            app.use_zoku_max = 0;
            if (flg)
            {
                app.use_zoku_tbl[app.use_zoku_max++] = (short)item_dat_tbl[ace_data][1];
            }

            if (summon_applicable)
            {
                app.use_zoku_tbl[app.use_zoku_max++] = (short)(4 + 0);
            }
        }
        // selPos 1 marks a list with at least one entry.
        if (app.have_item_list_max > 0)
        {
            app.selPos = 1;
        }

        // add_menu makes the three skill handlers below the active ones.
        add_menu(new Delegate(menu_stat_skill_ctrl), new Delegate(menu_stat_skill_draw), new Delegate(menu_stat_skill_ret));
    }

    /// <summary>
    /// Skill list of the status screen: the group tabs (selGrp, screen keys 14 onward) and the list
    /// (itemIdx, 2 columns, 8 a page); selPos 1 while the list holds entries.
    /// </summary>
    private void menu_stat_skill_ctrl(GameLib app)
    {
        int chr = app.scr_hensu[269 + app.show_chr];
        int old_grp = app.selGrp;
        int i;

        // Groups can be changed only on the selSys 0 path and only when there are at least two.
        if (app.selSys == 0 && app.use_zoku_max > 1)
        {
            // Screen keys 14 to 19 pick a group by number; keys past use_zoku_max are ignored.
            if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0x3fL << 14)) != 0)
            {
                i = get_sc_key_idx(app.joyTrg & (0x3fL << 14));
                if (i >= 0 && i < app.use_zoku_max)
                {
                    app.selGrp = i;
                }
            }
            else if (Input_GetButtonDown(Input_Button.Left) || Input_GetButtonDown(Input_Button.Right))
            {
                // sel_ctrl reads the current group from selNum and returns the new one.
                app.selNum = app.selGrp;
                app.selGrp = sel_ctrl(app);
            }
            // A new group rebuilds the list from entry 0 and resets the selector on the new group.
            if (app.selGrp != old_grp)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.itemIdx = app.itemIdxSta = 0;
                use_skill_list_set(app, 0, chr, 4);
                sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
            }
        }
        // selPos follows whether the list is empty, and the cursor only moves over a list that has
        // entries.
        app.selPos = (short)((app.have_item_list_max > 0) ? 1 : 0);
        if (app.have_item_list_max > 0)
        {
            item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
        }
    }

    /// <summary>
    /// Draws the skill list opened by menu_stat_skill_init.
    /// </summary>
    private void menu_stat_skill_draw(GameLib app)
    {
        chr_skill_draw(app, 14);
    }

    /// <summary>
    /// Back to the status screen: the cursor, group and list that menu_stat_skill_init kept come back.
    /// </summary>
    private void menu_stat_skill_ret(GameLib app)
    {
        // selEqu holds the group the status menu had when the skill menu opened.
        app.selGrp = app.selEqu;
        if (app.selSys == 1 || app.selSys >= 3)
        {
            // The item path also restores the selEqu and cursor it stored; the selSys 0 path
            // starts the cursor over at 0.
            app.selEqu = app.bcombo_work_bk[0];
            app.itemIdx = app.itemIdxKeep;
            app.itemIdxSta = app.itemIdxStaKeep;
        }
        else
        {
            app.itemIdx = app.itemIdxSta = 0;
        }
        // selOpt has held the shown slot since menu_stat_skill_init reused selOpt for it.
        app.show_chr = (sbyte)app.selOpt;
        kill_menu();
    }
}
