/*
 * Runs the shared machinery behind the game's menu screens. A stack of up to 15 menu levels holds
 * a ctrl, draw and return delegate for each level. menu_ctrl drives it once per frame, sending
 * input to an open dialog, to the top level or to the main icon menu, and then draws. Cursor
 * helpers keep the selection on GameLib, and the list and window drawers register screen keys
 * through sys_key_req, so taps come back as joyTrg bits. Portrait drawers build a body pattern
 * with face and mouth overlays, the gacha checks estimate whether a number of draws could push
 * owned counts past their caps, and the weapon helpers read and keep 9-value weapon records inside
 * scr_hensu at fixed offsets.
 */
using UnityEngine;
using System;

//
// ひとつのシステムルーチンなどをまとめるクラス
//
//=============================================================================
public partial class gameSystem {
	/// <summary>
	/// Depth of the menu stack: the number of filled levels in menu_func_tbl. Level delegate_idx -
	/// 1 is the top that menu_exec runs, and add_menu writes the next level at delegate_idx.
	/// </summary>
	int delegate_idx;
	/// <summary>
	/// Which entry of the top level menu_exec is running (0 ctrl, 1 draw, 2 ret). It is set just
	/// before the call, so the called delegate can tell which role it was run in.
	/// </summary>
	int menu_func_exec_idx;
	/// <summary>
	/// This flag and menu_ret_req_flg go back to 0 whenever the stack is reset by menu_init or
	/// menu_work_init.
	/// </summary>
	int menu_ret_cancel_flg;
	int menu_ret_req_flg;
	/// <summary>
	/// A ret delegate sets this during menu_ctrl's back-key handling to skip the shared cancel
	/// sound. menu_ctrl clears it before and after the call, so it never carries into the next
	/// frame.
	/// </summary>
	int menu_ret_snd_cancel_flg;



private Delegate[][] menu_func_tbl = System.Array.ConvertAll(new Delegate[15][], _ => new Delegate[3]);		// menu stack [depth][ctrl, draw, ret]: one level per add_menu call site (15); menu_work_init reads the triples without making them

private int[] stat_bup_start_tbl = new int[9];		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs)
private int[] stat_hyoujyou_start_tbl = new int[9];		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs)
private int[,] stat_hyoujyou_ofs_tbl = new int[9, 4];		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs), columns 0..3
/// <summary>
/// Colour values for __setColor, indexed by the colour numbers that col_idx_tbl and col_idx_tbl2
/// give for each slot count (used by wep_name_draw).
/// </summary>
private int[] col_tbl;
private short[][][] gatya_rare_tbl = System.Array.ConvertAll(new short[4][][], _ => new short[2][] { new short[0], new short[0] });		// content not in the project; sized to the indexes read: rows 0..3, modes 0..1, groups (as gatya_seed_item_tbl / gatya_item_tbl, no groups)
private short[][][][] gatya_item_tbl = System.Array.ConvertAll(new short[2][][][], _ => new short[1][][] { new short[0][] });		// content not in the project; sized to the indexes read: modes 0..1, row 0, groups looped by Length
private short[][][][] gatya_seed_item_tbl = new short[2][][][] { new short[0][][], new short[0][][] };		// content not in the project; sized to the indexes read: modes 0..1 (gameSystem.Gacha.cs caps mode at 1), groups looped by Length
private int[] col_idx_tbl = new int[5];		// content not in the project; sized to the indexes read: slot counts 0..4 (get_wep_slot_num)
private int[] col_idx_tbl2 = new int[5];		// content not in the project; sized to the indexes read: slot counts 0..4 (get_wep_slot_num)

// The boxes (content not in the project): [mode][box][entry] = { counter (scr_hensu[27215 + n]), level, item, how many the box holds };
// each mode one box of two items: item 2 eight times and item 3 three times, drawn by those weights (gatya_item_generate) until the box is empty
private static readonly short[][][][] gatya_box_item_tbl = System.Array.ConvertAll(new short[2][][][], _ => new short[][][] { new short[][] { new short[] { 0, 0, 2, 8 }, new short[] { 1, 0, 3, 3 } } });
/// <summary>
/// The second box set, which get_have_gatya_item_max uses whenever kakin_gatya_mode is nonzero. It
/// has a single mode, so that function forces mode to 0 for it. Its one entry is item 2, held once,
/// on counter 0.
/// </summary>
private static readonly short[][][][] gatya_box_item_tbl2 = new short[][][][] { new short[][][] { new short[][] { new short[] { 0, 0, 2, 1 } } } };

  //-----------------------------------------------------------------------------
  // ルート検索ループ（通常マップ用）
  //-----------------------------------------------------------------------------
  public void route_search_loop(GameLib app,int flg,int norisiro)
  {
    // While this setting is 1, the stored next-position fields are neither shifted nor recomputed.
    if (app.sys_save[KEY_DIR_14] == 1)	// パワーSW
    {
    	return;
    }

    int focus_diff_x = 0,focus_diff_y = 0;
  int	diff_x,diff_y;
    
    diff_x = diff_y = 0;
    
    // norisiro is doubled before use, and the x-axis moves add a further 240. Example: flg 2 with
    // norisiro 10 gives diff_x = -(20 + 240) = -260 and focus_diff_y = scr_max_y.
    norisiro *= 2;

    // Bits 1 and 4 are opposite directions on one axis, and bits 2 and 8 on the other; 1 wins over
    // 4 and 2 wins over 8 when both are set. The x fields move by diff_y + focus_diff_x and the y
    // fields by diff_x + focus_diff_y, so each axis takes the other axis's shift.
    if ((flg & 1) != 0)
    {
      diff_y = -(norisiro);
      focus_diff_x = app.scr_max_x;
    }
    else if ((flg & 4) != 0)
    {
      diff_y = norisiro;
      focus_diff_x = -app.scr_max_x;
    }

    if ((flg & 2) != 0)
    {
      diff_x = -(norisiro+240);
      focus_diff_y = app.scr_max_y;
    }
    else if ((flg & 8) != 0)
    {
      diff_x = norisiro+240;
      focus_diff_y = -app.scr_max_y;
    }

    // A ply_next_pos_x of -1 means no target is stored, so nothing moves. Example: flg 1, norisiro
    // 10 and scr_max_x 480 move every stored x field by 480 - 20 = 460.
    if (app.ply_next_pos_x != -1)
    {
      app.ply_next_pos_x       += (short)(diff_y+focus_diff_x);
      app.ply_next_pos_y       += (short)(diff_x+focus_diff_y);

      app.ply_next_pos_start_x += (short)(diff_y+focus_diff_x);
      app.ply_next_pos_start_y += (short)(diff_x+focus_diff_y);

      // The display, old and correction positions are each shifted only while they hold a value,
      // because -1 marks them as unset and must stay -1.
      if (app.ply_next_pos_disp_x != -1)
      {
        app.ply_next_pos_disp_x += (short)(diff_y+focus_diff_x);
        app.ply_next_pos_disp_y += (short)(diff_x+focus_diff_y);
      }
      if (app.ply_next_pos_old_x != -1)
      {
      // 90度方向変換でnext_pos_old_x / yがオーバーフローする場合がある･･・
        app.ply_next_pos_old_x  += (short)(diff_y+focus_diff_x);
        app.ply_next_pos_old_y  += (short)(diff_x+focus_diff_y);
      }
      if (app.ply_next_hosei_x != -1)
      {
        app.ply_next_hosei_x    += (short)(diff_y+focus_diff_x);
        app.ply_next_hosei_y    += (short)(diff_x+focus_diff_y);
      }

      int	gcel_x,gcel_y;
      Pnt.Point2D calc_point;
      calc_point = new Pnt.Point2D(0,0);

      // After the shift the next cell is worked out again. The first try uses the player
      // character's current position; if that gives a negative x, the second try uses the shifted
      // old position.
      calc_point = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.ply_next_pos_disp_x,app.ply_next_pos_disp_y,app.ply_next_talk_id);
      if (calc_point.x < 0)
      {
        calc_point = GSYS.next_map_posi_get(app.ply_next_pos_old_x,app.ply_next_pos_old_y,app.ply_next_pos_disp_x,app.ply_next_pos_disp_y,app.ply_next_talk_id);
      }
      // If both tries give a negative x, the target is dropped: the next position and its display
      // position go back to -1, so later calls skip all the shifting.
      if (calc_point.x < 0)
      {
        calc_point.x *= -1;
        calc_point.y *= -1;
      
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
      }
      else
      {
        // Otherwise next_map_posi_ctrl gives the cell at the player's position and replaces the
        // shifted next position. Only the start, display, old and correction fields keep the
        // shifted values.
        calc_point = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
        gcel_x = calc_point.x;
        gcel_y = calc_point.y;
    
        app.ply_next_pos_x = (short)gcel_x;
        app.ply_next_pos_y = (short)gcel_y;
      }
    }
  }

  //-----------------------------------------------------------------------------
    static string sys_dialog_titile = "";
    /// <summary>
    /// The pending system dialog is kept in these statics, shared by every gameSystem instance; an
    /// empty title means no dialog is pending.
    /// </summary>
    static string sys_dialog_msg = "";
  private	void	sys_dialog_ctrl_init(GameLib app)
  {
    // ダイアログ初期化
    sys_dialog_titile = "";
    sys_dialog_msg = "";
  }
  
  //-----------------------------------------------------------------------------
  private	void	sys_dialog_ctrl(GameLib app)
  {
  // ダイアログ処理（共通・毎フレームコールする）
    if (sys_dialog_titile != "")
    {
      // The pending title and message are copied into the dialog text slots. dialog is passed an
      // empty string, so it keeps this diaStr and keeps any dialogFlg already set.
      app.diaStr = sys_dialog_titile;
      app.diaSubStr = sys_dialog_msg;
      dialog(app,"");
      // All pad state is zeroed and the screen keys are reset. The handlers that run after this in
      // the same frame therefore see no press left over from before the dialog appeared.
      app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
      sys_key_init(-1,-1);
      // Clearing the title makes the request one-shot, so the next frame does not open the dialog
      // again.
      sys_dialog_titile = "";
    }
  }

  //-----------------------------------------------------------------------------
  private	void	sys_dialog_req(GameLib app,string title,string msg)
  {
  // ダイアログ要求
  }
  
  //-----------------------------------------------------------------------------
  private	void	all_chr_ptn_set(GameLib app,int flg)
  {
    int	i;
    
    // Visits only character slots 0..15. The bits are ORed in only for slots that gchr_chk_life
    // accepts; other slots keep their flags.
    for (i = 0;i < 16;i++)
    {
      if (gchr_chk_life(app,i))
      {
        app.gchr_flg[i] |= flg;
      }
    }
  }
  //-----------------------------------------------------------------------------
  private	void	all_chr_ptn_reset(GameLib app,int flg)
  {
    int	i;
    
    for (i = 0;i < 16;i++)
    {
      if (gchr_chk_life(app,i))
      {
        // Mirror of all_chr_ptn_set: the given bits are cleared from live slots only.
        app.gchr_flg[i] &= (~flg);
      }
    }
  }

  //-----------------------------------------------------------------------------
  //                                                侍画面のメニュー制御 ここから

  //-----------------------------------------------------------------------------
  private void menu_init()
  {
    int i;
    // Gives every level a fresh 3-entry array, dropping any delegates it held, then resets the
    // depth and the return flags.
    for (i = 0;i < menu_func_tbl.Length; i++)
    {
      menu_func_tbl[i] = new Delegate[3];
    }
    
    delegate_idx = 0;
    menu_ret_snd_cancel_flg = 0;
    menu_ret_cancel_flg = 0;
    menu_ret_req_flg = 0;
  }

  //-----------------------------------------------------------------------------
  private void menu_work_init()
  {
    int i;
    // Nulls the entries in place instead of reallocating, so it relies on each level's array
    // having already been made by the field initializer or by menu_init.
    for (i = 0;i < menu_func_tbl.Length; i++)
    {
      menu_func_tbl[i][0] = null;
      menu_func_tbl[i][1] = null;
      menu_func_tbl[i][2] = null;
    }
    
    delegate_idx = 0;
    menu_ret_snd_cancel_flg = 0;
    menu_ret_cancel_flg = 0;
    menu_ret_req_flg = 0;
  }

  //-----------------------------------------------------------------------------
  private void add_menu(	Delegate func_ctrl,
							Delegate func_draw,
							Delegate func_ret)
  {
    // A push happens only while the stack is below its 15 levels and the slot at that depth is
    // empty. Otherwise the call is ignored with no error and delegate_idx stays the same. Because
    // of the empty check, a level left non-null, not popped through kill_menu, blocks later pushes
    // at that depth.
    if ((delegate_idx < menu_func_tbl.Length) &&
        (menu_func_tbl[delegate_idx][0] == null) )
    {
      menu_func_tbl[delegate_idx][0] = func_ctrl;
      menu_func_tbl[delegate_idx][1] = func_draw;
      menu_func_tbl[delegate_idx][2] = func_ret;
      delegate_idx++;
    }
  }

  //-----------------------------------------------------------------------------
  private void kill_menu()
  {
    // Pops the top level by nulling its three entries; on an empty stack it does nothing.
    if (delegate_idx > 0)
    {
      menu_func_tbl[delegate_idx - 1][0] = null;
      menu_func_tbl[delegate_idx - 1][1] = null;
      menu_func_tbl[delegate_idx - 1][2] = null;
      delegate_idx--;
    }
  }

  //-----------------------------------------------------------------------------
  private void menu_exec(GameLib app,int	idx)
  {
    // Runs entry idx (0 ctrl, 1 draw, 2 ret) of the top level only; lower levels get no call. With
    // nothing stacked the call does nothing. idx must be 0..2 and that entry must be non-null.
    if (delegate_idx > 0)
    {
      menu_func_exec_idx = idx;
      menu_func_tbl[delegate_idx - 1][idx](app);
    }
  }

  //-----------------------------------------------------------------------------
  private void kill_menu_all()
  {
    // Pops every level without calling any ret delegate, so no level does its leave-time work;
    // compare kill_menu_ret_all.
    while(delegate_idx > 0)
    {
      kill_menu();
    }
  }

  //-----------------------------------------------------------------------------
  private void kill_menu_ret_all(GameLib app)
  {
    // Each pass calls the top level's ret. The loop ends only because each ret pops its own level
    // through kill_menu; a ret that leaves the stack unchanged keeps this loop running. Afterwards
    // menu bit 0x10 is cleared, the map is marked for redraw and both soft-key states are reset.
    while(delegate_idx > 0)
    {
      menu_func_tbl[delegate_idx - 1][2](app);
    }
    app.mnuFlg &= (~0x10);
    app.map_rewrite_flg = 1;
    app.sftKeyChg = 0;
    app.sftKeyChg2 = 0;
  }

  //-----------------------------------------------------------------------------
  //                                                メニューの共通部品
  //-----------------------------------------------------------------------------

  //-----------------------------------------------------------------------------
  // ダイアログを開く: str (空なら diaStr のまま) を出し、決定・戻る・画面タップで閉じる (dialog_ctrl)。
  // dialogFlg は呼び出し側が決める (2: 通常, 4: 終了); 0 のままなら 2。
  private void dialog(GameLib app, string str)
  {
    if (!string.IsNullOrEmpty(str))
    {
      app.diaStr = str;
    }
    if (app.dialogFlg == 0)
    {
      app.dialogFlg = 2;
    }
    // diaTim restarts at 0 on every open, and dialog_ctrl accepts a close only once diaTim passes
    // 4, so reopening an open dialog also restarts that delay.
    app.diaTim = 0;
  }

  //-----------------------------------------------------------------------------
  // 開いているダイアログの入力 (毎フレーム)。閉じたフレームの入力は下に流さない
  private void dialog_ctrl(GameLib app)
  {
    if (app.dialogFlg == 0)
    {
      return;
    }
    app.diaTim++;
    // A few frames pass before the dialog takes a key, so the press that opened it does not close it.
    if (app.diaTim > 4 && (app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1 | _KEY_DIR_0)) != 0)
    {
      snd_req_sub(app, KEY_DIR_11, 1);
      app.dialogFlg = 0;
      app.diaStr = "";
      app.diaSubStr = null;
      app.dia_sub_str[0] = null;
      app.joyTrg = 0;
    }
  }

  //-----------------------------------------------------------------------------
  // 開いているダイアログの描画: 画面を暗くして窓に diaStr / diaSubStr / dia_sub_str[0]。画面全体がキー 14
  private void dialog_draw(GameLib app)
  {
    if (app.dialogFlg == 0)
    {
      return;
    }
    // Text starts at y 236 inside the 668x240 window at (146, 200). Each line, including the
    // pieces of a string split at '\n', moves down 30. That gives seven lines (236 to 416) before
    // the text passes the window's bottom edge at 440.
    int y = 236;
    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
    window_draw(app, 146, 200, 668, 240, 1, 0, 100);
    setFont(0, 20);
    __setColor(app, 0xffffff);
    string[] lines = { app.diaStr, app.diaSubStr, app.dia_sub_str[0] };
    foreach (string s in lines)
    {
      if (string.IsNullOrEmpty(s))
      {
        continue;
      }
      foreach (string l in s.Split('\n'))
      {
        drawString_sub(app, l, 480, y, 1);
        y += 30;
      }
    }
    sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
  }

  //-----------------------------------------------------------------------------
  // メニュー (mnuFlg) の 1 フレーム: ダイアログ中はダイアログ、戻るキーは一番上の ret、ほかは ctrl。
  // 積んだメニューが無いときはメインメニュー。そのあと一番上を描く
  private void menu_ctrl(GameLib app)
  {
    // Only one input path runs per frame. An open dialog takes all input; otherwise the stacked
    // top level takes it; and only when nothing is stacked does the main menu take it.
    if (app.dialogFlg != 0)
    {
      dialog_ctrl(app);
    }
    else if (delegate_idx > 0)
    {
      // With a level stacked, the back key goes to that level's ret, which must pop the level. The
      // ret can set menu_ret_snd_cancel_flg to play its own sound in place of the shared cancel
      // sound.
      if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
      {
        menu_ret_snd_cancel_flg = 0;
        menu_exec(app, 2);
        if (menu_ret_snd_cancel_flg == 0)
        {
          snd_req_sub(app, KEY_DIR_11, 1);
        }
        menu_ret_snd_cancel_flg = 0;
      }
      else
      {
        menu_exec(app, 0);
      }
    }
    else
    {
      menu_main_ctrl(app);
    }

    // Drawing is skipped when the input step closed the menu (mnuFlg 0), for example after the
    // main menu's back key. The dialog is drawn last so that it sits over the menu.
    if (app.mnuFlg == 0)
    {
      return;
    }
    if (delegate_idx > 0)
    {
      // As with input, only the top level draws. A level that wants the screens beneath it visible
      // must draw them itself.
      menu_exec(app, 1);
    }
    else
    {
      menu_main_draw(app, 0, 0);
    }
    dialog_draw(app);
  }

  //-----------------------------------------------------------------------------
  // メインメニュー (12 アイコン, selMnu) の入力。開くアニメ (menu_act_time < 0) の間は待つ。
  // 6: 戦略 (gameSystem.FormationMenu.cs が戻り先を 6 にする), 8: システム (システムの下の画面が戻り先を 8 にする)
  private void menu_main_ctrl(GameLib app)
  {
    // menu_act_time counts up from a negative value to 0 during the opening animation, and all
    // input is ignored until it reaches 0.
    if (app.menu_act_time < 0)
    {
      app.menu_act_time++;
      return;
    }
    // The back key closes the whole menu at once. The stack is emptied without ret calls, mnuFlg
    // goes to 0, the map is marked for redraw and the field manager's update flag is raised.
    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
    {
      snd_req_sub(app, KEY_DIR_11, 1);
      kill_menu_all();
      app.mnuFlg = 0;
      app.map_rewrite_flg = 1;
      app.sftKeyChg = 0;
      app.sftKeyChg2 = 0;
      app.scr_hensu[7] = 0;
      Project3D.FieldManager.UpdateFlag = true;
      return;
    }
    int sel_flg = 0;
    // The icons are screen keys 14..25 (0x14.. with the character select), as menu_main_draw registers them.
    if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0xfffL << 14)) != 0)
    {
      // A tap is taken only while none of the joyCnt bits 1, 8, 64, 128 or 0x800 is held. Tapping
      // the icon already under the cursor confirms it, like the select key. Tapping another icon
      // only moves the cursor there and resets the cursor to a 6-column wrapping grid.
      int idx = get_sc_key_idx(app.joyTrg & (0xfffL << 14));
      if (idx == app.selMnu)
      {
        sel_flg = 1;
      }
      else if (idx >= 0)
      {
        snd_req_sub(app, KEY_DIR_10, 1);
        app.selMnu = idx;
        sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
      }
    }
    else
    {
      // Without a tap, the cursor moves with the direction keys through sel_ctrl, using the grid
      // that sel_ctrl_sub_init set.
      app.selMnu = sel_ctrl(app);
    }
    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0)
    {
      // A locked icon (main_menu_lock_chk returns 0), or icon 11 while crack_flg is set, only
      // plays the KEY_DIR_10 sound and nothing opens.
      if (main_menu_lock_chk(app, app.selMnu) == 0 || (shared_data.crack_flg != 0 && app.selMnu == 11))
      {
        snd_req_sub(app, KEY_DIR_10, 1);
        return;
      }
      switch (app.selMnu)
      {
      // Evidence per icon: 1 skills (menu_main_draw marks the member for icon 1 only while selSys is 2, the skills screen's tab focus:
      // chr_skill_draw, menu_skill_ret); 2 farm (its harvest badge, gameSystem.FloorMoves.cs); 5 equipment (menu_main_draw hides the party
      // panel for it, menu_soubi_ret; its uGUI screen stands in); 6 tactics (gameSystem.FormationMenu.cs sets selMnu 6); 8 system (its
      // screens set selMnu 8); 10 growth board (men_idx_tbl gives it a member choice, CockDrawFlag hides the panels for it only).
      // 0, 3, 4 and 7 are the icons with neither a screen above nor a member choice (men_idx_tbl -1); the code names no icon for the
      // status screen, the memo and the missions, which nothing else opens, so they take them in order: 0 the status screen (uGUI
      // Status_TOP with its own member tabs), 3 the memo (menu_memo_ret goes back to this menu: sel_ctrl_sub_init on selMnu) and 4
      // the missions beside it (the memo's second tab draws the missions' title picture 516, menu_memo_draw's bonus_tbl); 7 none.
      case 0:
        snd_req_sub(app, KEY_DIR_11, 1);
        OpenMenu(uGUI.MenuID.Status_TOP);
        break;
      case 3:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_memo_init(app);
        break;
      case 4:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_mission_init(app);
        break;
      case 1:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_skill_init(app);
        break;
      case 2:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_farm_init(app);
        break;
      case 5:
        snd_req_sub(app, KEY_DIR_11, 1);
        OpenMenu(uGUI.MenuID.Soubi_TOP);
        break;
      case 10:
        if (!GetChara().Exists(c => GetBoardNum(c.ID)))
        {
          snd_req_sub(app, KEY_DIR_10, 1);	// no member has a board to show yet
          break;
        }
        snd_req_sub(app, KEY_DIR_11, 1);
        OpenMenu(uGUI.MenuID.GrowthBoard_TOP);
        break;
      case 6:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_senryaku_init(app);
        break;
      case 8:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_sys_init(app);
        break;
      // Save: the field's save shortcut opens it as selMnu 9 (gameSystem.Player3D.cs:744/769), locked as icon 9 (gameSystem.FloorMoves.cs:526).
      case 9:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_save_init(app);
        break;
      // 11: the points shop, the icon the install check (crack_flg) dims and refuses above, as the store would
      case 11:
        snd_req_sub(app, KEY_DIR_11, 1);
        menu_kakin_init(app);
        break;
      default:
        // Which screen the other icons open is not in the project (menu_main_draw only draws them).
        snd_req_sub(app, KEY_DIR_10, 1);
        break;
      }
    }
  }

  //-----------------------------------------------------------------------------
  // カーソル選択の初期化: vec 0 縦, 1 横, 2 xlen 列の格子; max 個, loop 0 以外で端から反対へ
  private void sel_ctrl_init(GameLib app, int vec, int num, int max)
  {
    sel_ctrl_sub_init(app, vec, num, max, 1, 1);
  }

  private void sel_ctrl_sub_init(GameLib app, int vec, int num, int max, int xlen, int loop)
  {
    app.selVec = vec;
    app.selNum = num;
    app.selMax = max;
    app.selXlen = (xlen < 1) ? 1 : xlen;
    app.selLoopMode = loop;
  }

  //-----------------------------------------------------------------------------
  // カーソル選択: 方向キー (joyCnt: 1 上, 8 下, 128 左, 64 右) で selNum を動かして返す
  private int sel_ctrl(GameLib app)
  {
    int num = app.selNum;
    int max = app.selMax;
    int dx = 0, dy = 0, step = 0;

    // When max is 0 or less the selection is returned unchanged, which also keeps the modulo below
    // from dividing by zero.
    if (max <= 0)
    {
      return num;
    }
    // Up wins over down and left wins over right when both are held. joyCnt is the held state, not
    // the trigger state.
    if ((app.joyCnt & 1) != 0) dy = -1;
    else if ((app.joyCnt & 8) != 0) dy = 1;
    if ((app.joyCnt & 128) != 0) dx = -1;
    else if ((app.joyCnt & 64) != 0) dx = 1;

    // vec decides which keys count: 0 uses only up/down, 1 uses only left/right, and any other
    // value uses both, with a vertical step of selXlen. Example: vec 2, selXlen 6, max 12, num 4
    // and down give step 6 and n 10.
    if (app.selVec == 0) step = dy;
    else if (app.selVec == 1) step = dx;
    else step = dx + dy * app.selXlen;

    if (step != 0)
    {
      int n = num + step;
      // With loop on, n wraps into 0..max-1 even when it goes negative. With max 12, n -1 gives
      // ((-1 % 12) + 12) % 12 = 11, and down from 10 gives 16, which becomes 4. Without loop, a
      // step past either end keeps num.
      if (app.selLoopMode != 0)
      {
        n = ((n % max) + max) % max;
      }
      else if (n < 0 || n >= max)
      {
        n = num;
      }
      // The sound and the write to selNum happen only on a real move, so pushing against an edge
      // is silent.
      if (n != num)
      {
        snd_req_sub(app, KEY_DIR_10, 1);
        app.selNum = n;
      }
    }
    // a choice set past max by a tap stays (the points shop's group 4 of kakin_sel_ctrl_init's 4, reached by its key alone)
    return app.selNum;
  }

  //-----------------------------------------------------------------------------
  // 一覧のカーソル: rows 行 x cols 列の頁, max 個。上下は 1 行, 左右は 1 個。端では動かない (頁送りは呼び出し側)。
  // idx が頁 (sta から rows*cols 個) から出たら sta を 1 行ずらす
  private void item_csr_ctrl3(GameLib app, int rows, int max, int cols, ref int idx, ref int sta)
  {
    int n = idx;
    // An empty list puts both the cursor and the page start at 0.
    if (max <= 0)
    {
      idx = sta = 0;
      return;
    }
    // Up and down move a whole row (cols items); left and right move one item and work only when
    // there is more than one column. Only one key is taken per call, checked in the order up,
    // down, left, right.
    if (cols < 1) cols = 1;
    if (rows < 1) rows = 1;
    if ((app.joyCnt & 1) != 0) n -= cols;
    else if ((app.joyCnt & 8) != 0) n += cols;
    else if (cols > 1 && (app.joyCnt & 128) != 0) n--;
    else if (cols > 1 && (app.joyCnt & 64) != 0) n++;
    // A move that would leave 0..max-1 is dropped, so the cursor stops at the ends.
    if (n >= 0 && n < max && n != idx)
    {
      snd_req_sub(app, KEY_DIR_10, 1);
      idx = n;
    }
    // Clamps an idx left past the end after the list has shrunk.
    if (idx >= max) idx = max - 1;
    // The page start then moves in whole rows until idx is on the page. Example: rows 3, cols 2,
    // sta 0 and idx moving to 7: 7 >= 0 + 6, so sta += ((7 - 6) / 2 + 1) * 2 = 2, and the page
    // shows items 2..7. Going up to idx 2 from sta 4: sta -= ((4 - 2 + 1) / 2) * 2 = 2.
    if (idx < sta) sta -= ((sta - idx + cols - 1) / cols) * cols;
    if (idx >= sta + rows * cols) sta += ((idx - (sta + rows * cols)) / cols + 1) * cols;
    if (sta < 0) sta = 0;
  }

  //-----------------------------------------------------------------------------
  // 画面のタイトル: (x, y) に看板とアイコン ptn (負なら無し) と title (null なら menu_title)
  private void menu_title_draw(GameLib app, int x, int y, string title, int ptn)
  {
    // Title text sits 24 right of x, or, when ptn is given, after the icon with 8 pixels on each
    // side of it.
    int tx = x + 24;
    sub_window_draw(app, x, y + 16, 400, 0);
    if (ptn >= 0)
    {
      draw_ptn(app, ptn, x + 8, y + 8);
      tx = x + 8 + get_ptn_width(app, ptn) + 8;
    }
    if (title == null)
    {
      title = app.menu_title;
    }
    // An empty string draws only the board and the icon; the pattern overload relies on this.
    if (!string.IsNullOrEmpty(title))
    {
      setFont(0, 20);
      __setColor(app, 0xffffff);
      drawString_sub(app, title, tx, y + 28, 8);
    }
  }

  // 見出しを画像の並び (パターン番号) で渡す形: menu_title (strs が null のとき) かパターンを並べる
  private void menu_title_draw(GameLib app, int x, int y, int[] strs, int ptn, int line = 0)
  {
    if (strs == null)
    {
      menu_title_draw(app, x, y, (string)null, ptn);
      return;
    }
    menu_title_draw(app, x, y, "", ptn);
    // The pattern strip starts where title text would: after the icon, or at x + 8 + 16 = x + 24
    // without one. line skips the first entries, and negative entries are skipped without taking
    // space.
    int tx = x + 8 + ((ptn >= 0) ? get_ptn_width(app, ptn) + 8 : 16);
    for (int i = line; i < strs.Length; i++)
    {
      if (strs[i] >= 0)
      {
        draw_ptn(app, strs[i], tx, y + 24);
        tx += get_ptn_width(app, strs[i]);
      }
    }
  }

  //-----------------------------------------------------------------------------
  // 質問の窓: strs の行と、n 個の答え ans を横に並べる。cur が光る。答え i はキー key_base + i、mode 1 なら key_base - i (負なら無し)
  private void sel_window_draw(GameLib app, int x, int y, string[] strs, string[] ans, int n, int cur, int key_base, int mode, int flg)
  {
    // No caption and no offset are used. A cur outside 0..n-1 lights no answer.
    sel_window_draw_sub(app, x, y, strs, ans, null, n, (sbyte)cur, key_base, mode, flg, 0, 0);
  }

  // 見出し caption つきの質問の窓 (n 個の答えを 2 列まで)。答えのキーは sel_window_draw と同じ
  private void sel_window_draw_sub(GameLib app, int x, int y, string[] strs, string[] ans, string caption, int n, sbyte cur, int key_base, int mode, int flg, int ofx, int ofy)
  {
    // The window is centred: its width is 960 - 2x, so x is both the left and the right margin.
    // Answers take at most 2 columns. Example: n 3, two lines, no caption gives cols 2, rows 2 and
    // h = 40 + 2*30 + 2*70 = 240.
    int w = 960 - x * 2;
    int lines = (strs != null) ? strs.Length : 0;
    int cols = (n > 2) ? 2 : ((n < 1) ? 1 : n);
    int rows = (n + cols - 1) / cols;
    int h = 40 + lines * 30 + rows * 70 + ((caption != null) ? 30 : 0);
    int ty = y + ofy + 24;

    x += ofx;
    window_draw(app, x, y + ofy, w, h, 1, 0, 100);
    setFont(0, 20);
    __setColor(app, 0xffffff);
    if (caption != null)
    {
      drawString_sub(app, caption, 480 + ofx, ty, 1);
      ty += 30;
    }
    for (int i = 0; i < lines; i++)
    {
      if (!string.IsNullOrEmpty(strs[i]))
      {
        drawString_sub(app, strs[i], 480 + ofx, ty, 1);
      }
      ty += 30;
    }
    // Each answer cell is (w - 40) / cols wide and its box is drawn 10 narrower, 60 high, with
    // rows 70 apart. Example: x 100 gives w 760; with 2 columns, bw is 360 and the boxes are 350
    // wide at x 120 and 480. The lit box uses window style 16384 and yellow text.
    int bw = (w - 40) / cols;
    for (int i = 0; i < n; i++)
    {
      int bx = x + 20 + (i % cols) * bw;
      int by = ty + 10 + (i / cols) * 70;
      window_draw(app, bx, by, bw - 10, 60, (i == cur) ? 16384 : 1, 0, 100);
      __setColor(app, (i == cur) ? 0xffff00 : 0xffffff);
      // A null or short ans array leaves boxes without text, but they are still drawn and keyed.
      if (ans != null && i < ans.Length && ans[i] != null)
      {
        drawString_sub(app, ans[i], bx + (bw - 10) / 2, by + 18, 1);
      }
      if (key_base >= 0)
      {
        sys_key_req((mode == 1) ? key_base - i : key_base + i, bx, by, bw - 10, 60, 1, 2);
      }
    }
    __setColor(app, 0xffffff);
  }

  //-----------------------------------------------------------------------------
  // 一覧の描画: list[sta ..] を cols 列で disp 個まで (x, y から px, py おき, 1 枠 w x h)。
  // 名前は names[list[i]] (9999 = 「なし」は名前なし)。アイテム名ならアイコンと数、スキル名ならアイコン。
  // state 0: カーソル表示, 1: 選択していない, 2: カーソル無し。枠 i はキー key_base + i (負なら無し)
  private void item_list_draw2(GameLib app, int x, int y, int w, int h, int px, int py, short[] list, string[] names, int sta, int disp, int max, int cols, int idx, int state, int kind, int sub, int key_base, int ofs)
  {
    // Copies the short list into an int array and draws with the int overload; a null list becomes
    // an empty one.
    int[] l = new int[(list != null) ? list.Length : 0];
    for (int i = 0; i < l.Length; i++) l[i] = list[i];
    item_list_draw2(app, x, y, w, h, px, py, l, names, sta, disp, max, cols, idx, state, kind, sub, key_base, ofs);
  }

  private void item_list_draw2(GameLib app, int x, int y, int w, int h, int px, int py, int[] list, string[] names, int sta, int disp, int max, int cols, int idx, int state, int kind, int sub, int key_base, int ofs)
  {
    if (cols < 1) cols = 1;
    setFont(0, 20);
    // Draws at most disp entries starting from sta and stops at max, so max must not exceed
    // list.Length. The position pos on the page fixes the cell: column pos % cols, row pos / cols.
    for (int pos = 0; pos < disp && sta + pos < max; pos++)
    {
      int i = sta + pos;
      int ex = x + (pos % cols) * px + ofs;
      int ey = y + (pos / cols) * py;
      int no = list[i];
      bool cur = (i == idx && state == 0);
      // State 0 lights idx with style 16384 and yellow text. State 1 dims every entry except idx,
      // using KEY_DIR_ANA_ALL in place of 100.
      window_draw(app, ex, ey, w, h, cur ? 16384 : 1, 0, (state == 1 && i != idx) ? KEY_DIR_ANA_ALL : 100);
      __setColor(app, cur ? 0xffff00 : 0xffffff);
      int tx = ex + 16;
      // Negative ids, 9999 and ids past the end of names leave the box without text.
      if (no >= 0 && no != 9999 && names != null && no < names.Length)
      {
        int icon = -1;
        // The icon kind is chosen by whether names is the very same array as the item or skill
        // name table (a reference comparison), so a copied array gets no icons. When there is an
        // icon, the text moves to ex + 60.
        if (names == item_nam_tbl)
        {
          icon = get_item_icon(no);
        }
        else if (names == skill_name_tbl)
        {
          icon = get_skill_icon(no);
        }
        if (icon >= 0)
        {
          draw_ptn_sub2(app, icon, ex + 10, ey + (h - 48) / 2, 75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          tx = ex + 60;
        }
        drawString_sub(app, names[no], tx, ey + (h - 20) / 2, 8);
        // Owned counts are shown only for item ids outside 100..219, the weapon-id range the
        // weapon records use, so weapons show no count.
        if (names == item_nam_tbl && (no < 100 || no >= 220))
        {
          draw_kazu_str_sub(app, get_have_item_num(app, no, 1, 0), 1, ex + w - 16, ey + (h - 20) / 2, 0, 8, 10);
        }
      }
      // Keys are key_base + pos, the position on the page, not the list index. State 2 registers
      // no keys.
      if (key_base >= 0 && state != 2)
      {
        sys_key_req(key_base + pos, ex, ey, w, h, 1, 2);
      }
    }
    __setColor(app, 0xffffff);
  }

  //-----------------------------------------------------------------------------
  // パーティーの状態: 仲間ごとに HP/SP の帯。sel が光り (99 は全員)、chosen に印。y は下からの高さ (ofs_y)
  private void party_stat_draw(GameLib app, int sel, int chosen, int ofs_x, int ofs_y, int slide, int zoom)
  {
    // Boxes 150 wide are centred on x 480: x0 = 480 - max*75 + ofs_x. Example: max 4 gives x0 180
    // and boxes at 180, 330, 480 and 630.
    int max = player_num_get(app);
    int w = 150;
    int x0 = 480 - (max * w) / 2 + ofs_x;
    int y0 = 520 + ofs_y + slide;
    setFont(0, 18);
    // Draws at most 6 members. A negative id in scr_hensu[269 + i] skips that box but keeps its
    // place, leaving a gap.
    for (int i = 0; i < max && i < 6; i++)
    {
      int chr = app.scr_hensu[269 + i];
      if (chr < 0)
      {
        continue;
      }
      int x = x0 + i * w;
      bool on = (sel == i || sel == 99);
      window_draw(app, x, y0, w - 6, 112, on ? 16384 : 1, 0, 100);
      __setColor(app, on ? 0xffff00 : 0xffffff);
      drawString_sub(app, get_chr_name(app, chr), x + 10, y0 + 8, 8);
      __setColor(app, 0xffffff);
      draw_kazu_str_sub(app, chr_para_get(app, chr, 6, 0), 1, x + w - 20, y0 + 40, 0, 8, 10);
      draw_kazu_str_sub(app, chr_para_get(app, chr, 7, 0), 1, x + w - 20, y0 + 70, 0, 8, 10);
      if (chosen == i)
      {
        // Pattern 117 is drawn just above the top-right of the chosen member's box as its mark.
        draw_ptn(app, 117, x + w - 30, y0 - 10);
      }
    }
    __setColor(app, 0xffffff);
    setFont(0, 20);
  }

  //-----------------------------------------------------------------------------
  // キャラクター画面の見出しタブ: 仲間ごとの名前タブ。show_chr が光る (active: タブに選択がある)。
  // タブ i はキー key_base + i
  private void draw_chara_tab(GameLib app, bool active, int key_base)
  {
    // Tabs are 106 apart starting at x 300, each keyed over 102x72 at the top edge. Unlike
    // party_stat_draw, the count here comes from player_max.
    int max = app.player_max;
    setFont(0, 18);
    for (int i = 0; i < max && i < 6; i++)
    {
      int chr = app.scr_hensu[269 + i];
      if (chr < 0)
      {
        continue;
      }
      int x = 300 + i * 106;
      bool on = (i == app.show_chr);
      draw_ptn(app, on ? 1508 : 1509, x, 0);
      int col = 100;
      // The current tab's icon takes its colour from icade_col_par_get only while the tab row is
      // active and sys_save[KEY_DIR_17] is nonzero; otherwise it is drawn at 100.
      if (on && active && app.sys_save[KEY_DIR_17] != 0)
      {
        col = icade_col_par_get();
      }
      __setColor(app, on ? 0xffff00 : 0xffffff);
      drawString_sub(app, get_chr_name(app, chr), x + 51, 46, 1);
      draw_ptn_sub2(app, get_item_icon(item_base_tbl[9 + chr]), x + 34, 8, 60, 60, 0, 100, col, 0, 0, 0, 0, 0, 0);
      sys_key_req(key_base + i, x, 0, 102, 72, 1, 2);
    }
    __setColor(app, 0xffffff);
    setFont(0, 20);
  }



  //-----------------------------------------------------------------------------
  private void para_num_draw(GameLib app,int num,int num2,int x,int y,int size)
  {
  // ステータスのデータ表示
    int flg = 0;

    // Shows the difference from num2 rather than num: flg 1 when num is lower, 2 when it is
    // higher, and the value is the absolute difference. Example: num 40 and num2 55 give flg 1 and
    // 15. When the two are equal, num itself is shown with flg 0.
    if ((num - num2) < 0)
    {
      flg = 1;
      num = num2 - num;
    }
    else if ((num - num2) > 0)
    {
      flg = 2;
      num -= num2;
    }
    
    draw_kazu_img(app,num,1,x,y,flg,size);
  }
  //-----------------------------------------------------------------------------
  private void para_num_str_draw(GameLib app,int num,int num2,int x,int y,int size,int mode,int ofx)
  {
  // ステータスのデータ表示
    int col = 0xffffff;

    // Same arithmetic as para_num_draw: num 70 and num2 55 draw 15, and equal values draw num as
    // it is.
    if ((num - num2) < 0)
    {
      col = 0xff432e;
      num = num2 - num;
    }
    else if ((num - num2) > 0)
    {
      col = 0xff;
      num -= num2;
    }
    
    draw_kazu_str_sub(app,num,1,x,y,size,mode,ofx);
  }
  
  //-----------------------------------------------------------------------------
  private	void	menu_bup_draw_sub2(GameLib app,int x,int y,int chr,int mode,
		int f_hyoujyou,int m_hyoujyou,int gray_flg,int ofs_w,int sin)
  {
    int fp = -1,mp = -1,fx,fy;
    int col = 100,si;
    int	chk = 0;
    
    // Returns at once when the portrait's image is not loaded (all_img -1). chr indexes the
    // 9-entry start and offset tables, so it must be 0..8.
    int cidx = app.all_idx[stat_bup_start_tbl[chr]];
    if (shared_data.all_img[cidx] == -1)
    {
      return;
    }

    // gray_flg 0 draws at full colour 100, 1 dims to KEY_DIR_ANA_ALL, 2 uses the icade_col_par_get
    // value, and 3 scales that value by KEY_DIR_ANA_ALL / 100.
    if (gray_flg == 1)
    {
      col = KEY_DIR_ANA_ALL;
    }
    else if (gray_flg >= 2)
    {
      col = icade_col_par_get();
      if (gray_flg == 3)
      {
        col = (col * KEY_DIR_ANA_ALL) / 100;
      }
    }

    si = stat_bup_start_tbl[chr];
    
    // mode picks the body pattern as an offset from the character's base pattern; modes not listed
    // use the base pattern.
    if (mode == 6)
    {
      si += KEY_DIR_SC_UP;
    }
    else if (mode == 5)
    {
      si += KEY_DIR_SC_DN;
    }
    else if (mode == 8)
    {
      si += 14;
    }
    else if (mode == 0)
    {
      si += 8;
    }
    else if (mode == 2)
    {
      si += 1;
    }

    int	ptn_p;
    // Values 0 and 1 of the pattern's four in all_ptn are subtracted from x and y, with half of
    // ofs_w added back to x. This gives the origin that the face and mouth offsets in
    // stat_hyoujyou_ofs_tbl are measured from.
    ptn_p = si*4;
    fx = x - (app.all_ptn[ptn_p] - (ofs_w/2));
    fy = y - app.all_ptn[ptn_p+1];
    draw_ptn_sub2(app,si,x,y,100,100,0,100,col,(ofs_w/2)*-1,0,ofs_w,0,0,0);

    // Face and mouth are chosen separately. The face is f_hyoujyou - 1; the mouth is 8 + m - 1 in
    // mode 0 and 7 + m - 1 otherwise; 0 means none. Both count from the character's
    // stat_hyoujyou_start_tbl entry.
    if (f_hyoujyou != 0)
    {
      fp = f_hyoujyou - 1;
    }
    
    if (m_hyoujyou != 0)
    {
      if (mode == 0)
      {
        mp = 8 + (m_hyoujyou - 1);
      }
      else
      {
        mp = 7 + (m_hyoujyou - 1);
      }
    }

    // For chr above 0, a value chk can switch the face. chk is scr_hensu[KEY_DIR_25 + chr - 1]
    // when sin is -1, 0 when sin is -2, and sin itself otherwise. At 85 or more a chosen face
    // moves 4 patterns on, and no face becomes face 3. Example: f_hyoujyou 2 and chk 90 give fp 1
    // + 4 = 5.
    if (chr > 0)
    {
      if (sin == -1)
      {
        chk = app.scr_hensu[KEY_DIR_25+(chr-1)];
      }
      else if (sin != -2)
      {
        chk = sin;
      }
      if (chk >= 85)
      {
        if (fp >= 0)
        {
          fp += 4;
        }
        else
        {
          fp = 3;
        }
      }
    }
    
    if (fp >= 0)
    {
      draw_ptn_sub2(app,stat_hyoujyou_start_tbl[chr]+fp,fx+stat_hyoujyou_ofs_tbl[chr,0],fy+stat_hyoujyou_ofs_tbl[chr,1],100,100,0,100,col,0,0,0,0,0,0);
    }
    
    if (mp >= 0)
    {
      draw_ptn_sub2(app,stat_hyoujyou_start_tbl[chr]+mp,fx+stat_hyoujyou_ofs_tbl[chr,2],fy+stat_hyoujyou_ofs_tbl[chr,3],100,100,0,100,col,0,0,0,0,0,0);
    }
  }
  
  //-----------------------------------------------------------------------------
  private void menu_bup_draw_sub(GameLib app,int x,int y,int chr,int mode,
		int hyoujyou,int gray_flg,int ofs_w,int sin)
  {
    // Works like menu_bup_draw_sub2, except that one hyoujyou sets both the face (hyoujyou - 1)
    // and the mouth, and modes 3 and 1 add KEY_DIR_5 and KEY_DIR_6. Example: mode 0 and hyoujyou 3
    // give face 2 and mouth 10.
    int fp = -1,mp = -1,fx,fy;
    int col = 100,si;
    int	chk = 0;
    
    int cidx = app.all_idx[stat_bup_start_tbl[chr]];
    if (shared_data.all_img[cidx] == -1)
    {
      return;
    }

    if (gray_flg == 1)
    {
      col = KEY_DIR_ANA_ALL;
    }
    else if (gray_flg >= 2)
    {
      col = icade_col_par_get();
      if (gray_flg == 3)
      {
        col = (col * KEY_DIR_ANA_ALL) / 100;
      }
    }

    si = stat_bup_start_tbl[chr];
    
    if (mode == 6)
    {
      si += KEY_DIR_SC_UP;
    }
    else if (mode == 5)
    {
      si += KEY_DIR_SC_DN;
    }
    else if (mode == 8)
    {
      si += 14;
    }
    else if (mode == 0)
    {
      si += 8;
    }
    else if (mode == 2)
    {
      si += 1;
    }
    else if (mode == 3)
    {
      si += KEY_DIR_5;
    }
    else if (mode == 1)
    {
      si += KEY_DIR_6;
    }

    int	ptn_p;
    ptn_p = si*4;
    fx = x - (app.all_ptn[ptn_p] - (ofs_w/2));
    fy = y - app.all_ptn[ptn_p+1];
    draw_ptn_sub2(app,si,x,y,100,100,0,100,col,(ofs_w/2)*-1,0,ofs_w,0,0,0);

    if (hyoujyou != 0)
    {
      fp = hyoujyou - 1;
    
      if (mode == 0)
      {
        mp = 8 + (hyoujyou - 1);
      }
      else
      {
        mp = 7 + (hyoujyou - 1);
      }
    }

    if (chr > 0)
    {
      if (sin == -1)
      {
        chk = app.scr_hensu[KEY_DIR_25+(chr-1)];
      }
      else if (sin != -2)
      {
        chk = sin;
      }
      if (chk >= 85)
      {
        if (fp >= 0)
        {
          fp += 4;
        }
        else
        {
          fp = 3;
        }
      }
    }
    
    if (fp >= 0)
    {
      draw_ptn_sub2(app,stat_hyoujyou_start_tbl[chr]+fp,fx+stat_hyoujyou_ofs_tbl[chr,0],fy+stat_hyoujyou_ofs_tbl[chr,1],100,100,0,100,col,0,0,0,0,0,0);
    }
    
    if (mp >= 0)
    {
      draw_ptn_sub2(app,stat_hyoujyou_start_tbl[chr]+mp,fx+stat_hyoujyou_ofs_tbl[chr,2],fy+stat_hyoujyou_ofs_tbl[chr,3],100,100,0,100,col,0,0,0,0,0,0);
    }
  }
  
  //-----------------------------------------------------------------------------
  private void menu_bup_draw(GameLib app,int x,int y,int chr,int hyoujyou,int tere,int alpha)
  {
    // chr must be 0..5 and hyoujyou 0..5. Each hyouzyou_tbl row gives a face and a mouth number,
    // with 0 meaning none. Example: hyoujyou 4 gives face 1 and mouth 1, drawn at ptn_idx +
    // face_ptn_ofs_tbl[0] and ptn_idx + face_ptn_ofs_tbl[KEY_DIR_1].
    int[] chr_ptn_tbl = new int[]{1877,1931,1985,2039,2093,2147};
    int[,] hyouzyou_tbl = new int[,]{{0,0},{1,1},{2,2},{3,3},{1,1},{0,0}};
    int	fp=-1,mp=-1,ptn_idx;
    
    ptn_idx = chr_ptn_tbl[chr];
    
    int	cidx = app.all_idx[ptn_idx];
    if (shared_data.all_img[cidx] == -1)
    {
      return;
    }

    // alpha applies to the body only; the face and mouth are drawn at 100.
    draw_ptn_sub2(app,ptn_idx,x,y,100,100,0,alpha,100,0,0,0,0,0,0);

    int	ptn_p;
    int	px,py;
    ptn_p = ptn_idx*4;
    px = app.all_ptn[ptn_p];
    py = app.all_ptn[ptn_p+1];
    ptn_p = chr_ptn_tbl[chr]*4;
    x -= px - app.all_ptn[ptn_p];
    y -= py - app.all_ptn[ptn_p+1];

    // With tere set, the face comes from the KEY_DIR_22 part of face_ptn_ofs_tbl. It is drawn even
    // for rows 0 and 5, which otherwise have no face.
    if (tere != 0)
    {
      fp = ptn_idx + face_ptn_ofs_tbl[KEY_DIR_22 + hyouzyou_tbl[hyoujyou,0]];
    }
    else
    {
      if (hyouzyou_tbl[hyoujyou,0] > 0)
      {
        fp = ptn_idx + face_ptn_ofs_tbl[hyouzyou_tbl[hyoujyou,0]-1];
      }
    }

    if (hyouzyou_tbl[hyoujyou,1] > 0)
    {
      mp = ptn_idx + face_ptn_ofs_tbl[KEY_DIR_1 + (hyouzyou_tbl[hyoujyou,1]-1)];
    }
    
    if (fp >= 0)
    {
      // face_pos_tbl[chr] holds the face offset in entries 0 and 1 and the mouth offset in entries
      // 2 and 3.
      px = x + face_pos_tbl[chr][0];
      py = y + face_pos_tbl[chr][1];
    
      draw_ptn_sub2(app,fp,px,py,100,100,0,100,100,0,0,0,0,0,0);
    }

    if (mp >= 0)
    {
      px = x + face_pos_tbl[chr][2];
      py = y + face_pos_tbl[chr][3];
    
      draw_ptn_sub2(app,mp,px,py,100,100,0,100,100,0,0,0,0,0,0);
    }
  }

  //-----------------------------------------------------------------------------
  private int	get_have_gatya_item_max(GameLib app,int mode,int play_num)
  {
  // 所持アイテム数上限チェック
    int	i,j,k;
    int	ret = 0;
    int	cost,cnt = 0,max;
    int	cnt_kazu = play_num;
    int	[,] buy_work = new int[100,3];
    short[][][][]	item_tbl;
    short	[] tmp_work = new short[441];
    
    // The box table follows kakin_gatya_mode. Returns 0 when no item would pass 99, and otherwise
    // (number of items over << 16) | the first such item id.
    if (app.kakin_gatya_mode == 0)
    {
      item_tbl = gatya_box_item_tbl;
    }
    else
    {
      item_tbl = gatya_box_item_tbl2;
      mode = 0;
    }

    // buy_work rows hold [0] the item id (-1 when free), [1] how many the box can still give and
    // [2] how many a finished first box has given. At most 100 distinct items fit.
    for (i = 0;i < 100;i++)
    {
      buy_work[i,0] = -1;
    }
    
    // box_listからアイテムリストワークを作成する
    // ※買うところに無い場合・下限を超えた場合アイテムリストワークはカウントしない・カウント数は0とする
    for (i = 0;i < app.gatya_box_list_max.Length;i++)
    {
      for (j = 0;j < app.gatya_box_list_max[i];j++)
      {
        // Only ids below 100 or from 220 upward are counted; 100..219 is the weapon range. Each
        // item is entered once. What it can still give is the box amount minus its draw counter
        // scr_hensu[27215 + counter], and an item with nothing left is not entered. Example: item
        // 2, amount 8, with its counter at 5 can still give 3.
        if ((item_tbl[mode][i][app.gatya_box_list[i,j]][2] < 100) ||
            (item_tbl[mode][i][app.gatya_box_list[i,j]][2] >= 220))
        {
          for (k = 0;k < buy_work.GetLength(0);k++)
          {
            if (buy_work[k,0] == item_tbl[mode][i][app.gatya_box_list[i,j]][2])
            {
              break;
            }
            else if ((buy_work[k,0] != item_tbl[mode][i][app.gatya_box_list[i,j]][2]) && (buy_work[k,0] == -1))
            {
              cost = item_tbl[mode][i][app.gatya_box_list[i,j]][3] - app.scr_hensu[27215 + item_tbl[mode][i][app.gatya_box_list[i,j]][0]];
              if (cost > 0)
              {
                buy_work[k,0] = item_tbl[mode][i][app.gatya_box_list[i,j]][2];
                buy_work[k,1] = cost;
                buy_work[k,2] = 0;
                break;
              }
            }
          }
        }
      }
    }

    // カウント数のチェック
    cnt = 0;
    for (i = 0;i < buy_work.GetLength(0);i++)
    {
      if (buy_work[i,0] != -1)
      {
        cnt += buy_work[i,1];
      }
    }

    // If play_num is more than all the boxes can still give, the boxes run out and refill. Every
    // remaining amount moves to [2], the draws left become play_num - cnt, and [1] becomes each
    // item's full amount in a fresh box. The 441 counters from 27215 are saved, cleared for the
    // rebuild and then copied back, and the list is rebuilt again, so the draw state is left as it
    // was.
    if (cnt < play_num)
    {
      for (i = 0;i < buy_work.GetLength(0);i++)
      {
        if (buy_work[i,0] != -1)
        {
          buy_work[i,2] = buy_work[i,1];
        }
      }
    
      play_num -= cnt;
      cnt_kazu = play_num;
    
      Array.Copy(app.scr_hensu,27215,tmp_work,0,441);
      gatya_item_limit_clr(app,1);

      gatya_box_list_init(app,1,app.kakin_gatya_level);
      for (i = 0;i < app.gatya_box_list_max.Length;i++)
      {
        for (j = 0;j < app.gatya_box_list_max[i];j++)
        {
          if ((item_tbl[mode][i][app.gatya_box_list[i,j]][2] < 100) ||
              (item_tbl[mode][i][app.gatya_box_list[i,j]][2] >= 220))
          {
            for (k = 0;k < buy_work.GetLength(0);k++)
            {
              if (buy_work[k,0] == item_tbl[mode][i][app.gatya_box_list[i,j]][2])
              {
                buy_work[k,1] = item_tbl[mode][i][app.gatya_box_list[i,j]][3];
                break;
              }
              else if ((buy_work[k,0] != item_tbl[mode][i][app.gatya_box_list[i,j]][2]) && (buy_work[k,0] == -1))
              {
                buy_work[k,0] = item_tbl[mode][i][app.gatya_box_list[i,j]][2];
                buy_work[k,1] = item_tbl[mode][i][app.gatya_box_list[i,j]][3];
                buy_work[k,2] = 0;
                break;
              }
            }
          }
        }
      }

      Array.Copy(tmp_work,0,app.scr_hensu,27215,441);
      gatya_box_list_init(app,1,app.kakin_gatya_level);
    }


    // 購入アイテム数の計算＆下限チェック
    max = 0;
    // For each item the worst case is owned + [2] + min(draws left, [1]). Example: item 2 with 3
    // left, item 3 with 1 left and play_num 10 give cnt 4 and 6 draws left. Item 2 then adds 3 +
    // min(6, 8) = 9 to what is owned, which passes 99 when 91 or more are owned.
    for (i = 0;i < buy_work.GetLength(0);i++)
    {
      if (buy_work[i,0] != -1)
      {
        cnt_kazu = play_num;
        cnt = get_have_item_num(app,buy_work[i,0],0,0) + buy_work[i,2];
      
        if (cnt_kazu > buy_work[i,1])
        {
          cnt_kazu = buy_work[i,1];
        }
        cnt += cnt_kazu;
      
        if (cnt > 99)
        {
          if (ret == 0)
          {
            ret = buy_work[i,0];
          }
          max++;
        }
      }
    }
    
    if (max > 0)
    {
      ret = (max << 16)|ret;
    }
    
    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private int	get_have_seed_max(GameLib app,int mode,int play_num)
  {
  // 所持シード数上限チェック
    int	i,j,k,cnt;
    int	ret = 0;
    int	chk_flg,max;
    int	[,] chk_seed = new int[KEY_DIR_ANA_ALL,2];
    
    // chk_seed rows hold [0] the seed id (-1 when free) and [1] the largest amount one draw can
    // give of it.
    for (i = 0;i < chk_seed.GetLength(0);i++)
    {
      chk_seed[i,0] = -1;
      chk_seed[i,1] = 0;
    }

    // Only groups whose gatya_rare_tbl[3][mode][group] is above 0 are read. Their entries are id,
    // amount pairs, and a larger amount for an id already listed replaces the smaller one.
    for (chk_flg = 0;chk_flg < gatya_seed_item_tbl[mode].Length;chk_flg++)
    {
      if (gatya_rare_tbl[3][mode][chk_flg] > 0)
      {
        for (i = 0;i < gatya_seed_item_tbl[mode][chk_flg].Length;i++)
        {
          for (j = 0;j < gatya_seed_item_tbl[mode][chk_flg][i].Length;j += 2)
          {
            for (k = 0;k < chk_seed.GetLength(0);k++)
            {
              if ((chk_seed[k,0] == gatya_seed_item_tbl[mode][chk_flg][i][j]) &&
                  (chk_seed[k,1] >= gatya_seed_item_tbl[mode][chk_flg][i][j+1]))
              {
                break;
              }
              else if (((chk_seed[k,0] == gatya_seed_item_tbl[mode][chk_flg][i][j]) &&
                        (chk_seed[k,1] <  gatya_seed_item_tbl[mode][chk_flg][i][j+1])) ||
                       ((chk_seed[k,0] != gatya_seed_item_tbl[mode][chk_flg][i][j]) &&
                        (chk_seed[k,0] == -1)))
              {
                chk_seed[k,0] = gatya_seed_item_tbl[mode][chk_flg][i][j];
                chk_seed[k,1] = gatya_seed_item_tbl[mode][chk_flg][i][j+1];
                break;
              }
            }
          }
        }
      }
    }

    for (i = 0;i < chk_seed.GetLength(0);i++)
    {
      // Ids with bit 0x1000 set are counted against GetBoardNum instead of owned items, and their
      // low 12 bits go to spe_board_chk. When spe_board_chk returns nonzero, their amount triples.
      if ((chk_seed[i,0] != -1) &&
          ((chk_seed[i,0] & 0x1000) != 0) &&
          (spe_board_chk(app,chk_seed[i,0] & 0x0fff) != 0))	// デモ用SP看板配置されてる
      {
        chk_seed[i,1] *= 3;
      }
    }

    max = 0;
    for (i = 0;i < chk_seed.GetLength(0);i++)
    {
      if (chk_seed[i,0] != -1)
      {
        if ((chk_seed[i,0] & 0x1000) != 0)
        {
          // Each draw is assumed to give the largest amount, so the total is current + amount *
          // play_num, built up in a loop. Board ids are capped at 19602 and other seeds at 99.
          // Example: 95 owned, amount 2 and play_num 3 give 101, which is over 99.
          cnt = GetBoardNum(app);
          
          for (k = 0;k < play_num;k++)
          {
            cnt += chk_seed[i,1];
          }
          
          if (cnt > 19602)
          {
            if (ret == 0)
            {
              ret = chk_seed[i,0];
            }
            max++;
          }
        }
        else
        {
          cnt = get_have_item_num(app,chk_seed[i,0],0,0);
          
          for (k = 0;k < play_num;k++)
          {
            cnt += chk_seed[i,1];
          }
          
          if (cnt > 99)
          {
            if (ret == 0)
            {
              ret = chk_seed[i,0];
            }
            max++;
          }
        }
      }
    }
    
    if (max > 0)
    {
      ret = (max << 16)|ret;
    }
    
    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private int	get_have_equ_max(GameLib app,int mode,int play_num)
  {
  // 所持武器枠数上限チェック
    int	i,j,k,cnt;
    int	ret = 0;
    int	chk_flg,max;
    int	[] chk_equ = new int[KEY_DIR_ANA_ALL];
    
    for (i = 0;i < chk_equ.Length;i++)
    {
      chk_equ[i] = -1;
    }

    // Collects each distinct equipment id from row 0 of the enabled groups (gatya_rare_tbl[3]
    // above 0). Each id counts one per draw, as though every draw gave it, so owned + play_num
    // over 99 counts as over. The return packs (count << 16) | first id, or is 0 when none is
    // over.
    for (chk_flg = 0;chk_flg < gatya_item_tbl[mode][0].Length;chk_flg++)
    {
      if (gatya_rare_tbl[3][mode][chk_flg] > 0)
      {
        for (i = 0;i < gatya_item_tbl[mode][0][chk_flg].Length;i++)
        {
          for (k = 0;k < chk_equ.GetLength(0);k++)
          {
            if (chk_equ[k] == gatya_item_tbl[mode][0][chk_flg][i])
            {
              break;
            }
            else if (chk_equ[k] == -1)
            {
              chk_equ[k] = gatya_item_tbl[mode][0][chk_flg][i];
              break;
            }
          }
        }
      }
    }

    max = 0;
    for (i = 0;i < chk_equ.Length;i++)
    {
      if (chk_equ[i] != -1)
      {
        cnt = get_have_item_num(app,chk_equ[i],0,0);

        for (j = 0;j < play_num;j++)
        {
          cnt += 1;
        }
        
        if (cnt > 99)
        {
          if (ret == 0)
          {
            ret = chk_equ[i];
          }
          max++;
        }
      }
    }
    
    if (max > 0)
    {
      ret = (max << 16)|ret;
    }
    
    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private void wep_work_init(GameLib app)
  {
  // 武器配置ワークの初期化
    int	i,j;
    
    // The weapon records are 150 blocks of 9 values starting at scr_hensu[1900] and ending at
    // 3249. Value 0 of a block is the item (-1 when free) and values 1..8 start at 0. Record
    // number n (1-based) starts at 1900 + (n - 1) * 9.
    for (i = 0;i < 150;i++)
    {
      app.scr_hensu[1900 + 9*i] = -1;	// 武器アイテム

      for (j = 1;j < 9;j++)
      {
        app.scr_hensu[1900 + 9*i + j] = 0;	// 装備状況・スロットアイテム等・未使用
      }
    }
    
    // scr_hensu[1750..1899] is the owned weapon list, with -1 for an empty entry. Each entry holds
    // the item id minus 100 in its low byte and the 1-based record number in the next byte, as the
    // readers below unpack it.
    for (i = 0;i < 150;i++)
    {
      app.scr_hensu[1750 + i] = -1;
    }
  }
  
  //-----------------------------------------------------------------------------
  private int	get_empty_wep_work(GameLib app)
  {
  // 武器配置ワークの空きエリアを返す
    int	i,ret = -1;
    
    // Returns the 0-based index of the first free record, or -1 when all 150 are in use. The
    // record numbers the other helpers take are this index plus 1.
    for (i = 0;i < 150;i++)
    {
      if (app.scr_hensu[1900 + 9*i] == -1)
      {
        ret = i;
        break;
      }
    }

    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private void wep_work_clr(GameLib app,int param_idx)
  {
  // 武器ワークを消去する
    int	i,p;
    
    // param_idx is the 1-based record number. Only 1..150 pass the range check; anything else,
    // including 0 and -1, does nothing.
    p = (param_idx-1)*9;
    if ((p >= 0) && (p < 1350))
    {
      app.scr_hensu[1900 + p] = -1;		// 武器アイテム

      for (i = 1;i < 9;i++)
      {
        app.scr_hensu[1900 + p + i] = 0;	// 装備状況・スロットアイテム等・未使用
      }
    }
  }

  //-----------------------------------------------------------------------------
  private int	get_wep_slot_num(GameLib app,int param_idx)
  {
  // 武器ワークを解析する
    int	i,j;
    int	ret = 0;
    
    // Counts the slot states (weapon parameters 10..13) that are above 0 and not KEY_DIR_31. The
    // result, 0..4, is the index into col_idx_tbl and col_idx_tbl2.
    for (i = 0;i < 4;i++)
    {
      j = get_wep_param(app,param_idx,10+i);	// スロット装備状況

      if ((j > 0) && (j != KEY_DIR_31))
      {
        ret += 1;
      }
    }
    
    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private int	get_wep_slot_num_empty(GameLib app,int param_idx)
  {
  // 武器ワークを解析する(開いてるスロット数)
    int	i,j;
    int	ret = 0;
    
    // Counts only slots whose state is exactly 0, so negative states and KEY_DIR_31 are counted by
    // neither this function nor get_wep_slot_num.
    for (i = 0;i < 4;i++)
    {
      j = get_wep_param(app,param_idx,10+i);	// スロット装備状況

      if (j == 0)
      {
        ret += 1;
      }
    }
    
    return ret;
  }
  
  //-----------------------------------------------------------------------------
  private void wep_work_err_chk(GameLib app)
  {
  // 武器空白部検索
    int	i,j;
    int[] chk_tbl = new int[150];
    
    // Slots 514..519 and 1744..1749 hold weapon ids (100 to 219), and their 1-based record numbers
    // are at 1732+i and 1738+i.
    for (i = 0;i < 6;i++)
    {
      if ((app.scr_hensu[514 + i] >= 100) &&
          (app.scr_hensu[514 + i] < 220) &&
          (app.scr_hensu[1732 + i] > 0))
      {
        chk_tbl[app.scr_hensu[1732 + i] - 1] = 1;
      }
      
      if ((app.scr_hensu[1744 + i] >= 100) &&
          (app.scr_hensu[1744 + i] < 220) &&
          (app.scr_hensu[1738 + i] > 0))
      {
        chk_tbl[app.scr_hensu[1738 + i] - 1] = 1;
      }
    }

    int	pidx;

    for (i = 0;i < 150;i++)
    {
      // An owned-list entry gives its record number in bits 8..15, and 0 there marks no record.
      if (app.scr_hensu[1750 + i] != -1)
      {
        pidx = (short)((app.scr_hensu[1750+i] >> 8) & 0xff);

        if (pidx > 0)
        {
          chk_tbl[pidx - 1] = 1;
        }
      }
    }
    
    for (i = 0;i < 150;i++)
    {
      if (app.scr_hensu[1900 + i * 9] != -1)
      {
        // The inner loop stops early only at j == i when that record is marked, so j reaches 150
        // exactly when record i is unmarked. wep_work_clr then takes i + 1 as the 1-based record
        // number, freeing records that no equipped slot or owned entry points at.
        for (j = 0;j < 150;j++)
        {
          if ((j == i) && (chk_tbl[j] == 1))
          {
            break;
          }
        }
        if (j >= 150)
        {
          wep_work_clr(app,i + 1);
        }
      }
    }
  }
  
  //-----------------------------------------------------------------------------
  private	string	get_wep_name_code(GameLib app,int item_no,int atk_lv,int slot_num,int mode)
  {
  // 武器装備名称文字列取得
    string str;

    // Picks one of four text formats by whether the attack level is nonzero and by mode. It fills
    // in the colour number for the slot count, the item name and, when nonzero, the level.
    // slot_num must be 0..4.
    if (atk_lv == 0)
    {
      if (mode == 0)
      {
          str = string.Format(RENTALIN.TEXT.no9763, col_idx_tbl[slot_num], item_nam_tbl[item_no]);
      }
      else
      {
          str = string.Format(RENTALIN.TEXT.no9764, col_idx_tbl[slot_num], item_nam_tbl[item_no]);
      }
    }
    else
    {
      if (mode == 0)
      {
          str = string.Format(RENTALIN.TEXT.no9765, col_idx_tbl[slot_num], item_nam_tbl[item_no], atk_lv);
      }
      else
      {
          str = string.Format(RENTALIN.TEXT.no9766, col_idx_tbl[slot_num], item_nam_tbl[item_no], atk_lv);
      }
    }
    return str;
  }

  //-----------------------------------------------------------------------------
  private	string	get_wep_name_code2(GameLib app,int item_no,int atk_lv,int slot_num,int mode)
  {
  // 武器装備名称文字列取得
    string str;

    // Same as get_wep_name_code, but with col_idx_tbl2 and its own four formats.
    if (atk_lv == 0)
    {
      if (mode == 0)
      {
          str = string.Format(RENTALIN.TEXT.no9767, col_idx_tbl2[slot_num], item_nam_tbl[item_no]);
      }
      else
      {
          str = string.Format(RENTALIN.TEXT.no9768, col_idx_tbl2[slot_num], item_nam_tbl[item_no]);
      }
    }
    else
    {
      if (mode == 0)
      {
          str = string.Format(RENTALIN.TEXT.no9769, col_idx_tbl2[slot_num], item_nam_tbl[item_no], atk_lv);
      }
      else
      {
          str = string.Format(RENTALIN.TEXT.no9770, col_idx_tbl2[slot_num], item_nam_tbl[item_no], atk_lv);
      }
    }
    return str;
  }

  //-----------------------------------------------------------------------------
  private	string	get_have_wep_name_code(GameLib app,int list_idx,int mode)
  {
  // 所持武器名称文字列取得
    int item_no,param_idx;

    // list_idx selects where the weapon is held. 0..149 is the owned list. 150..155 are the slots
    // at scr_hensu[514 + n], with record numbers at 1732 + n. 156 and up are the slots at 1744 +
    // n, with records at 1738 + n. Example: 152 reads the item from scr_hensu[516] and the record
    // from scr_hensu[1734].
    if (list_idx >= 156)
    {
      list_idx -= 156;

      item_no = app.scr_hensu[1744 + list_idx];
      if ((app.scr_hensu[1744 + list_idx] >= 100) && (app.scr_hensu[1744 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1738 + list_idx];
      }
      else
      {
        // A slot that does not hold a weapon id (100..219) becomes item 0 with record -1.
        item_no = 0;
        param_idx = -1;
      }
    }
    else if (list_idx >= 150)
    {
      list_idx -= 150;

      item_no = app.scr_hensu[514 + list_idx];
      if ((app.scr_hensu[514 + list_idx] >= 100) && (app.scr_hensu[514 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1732 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else
    {
      // An owned entry unpacks as low byte + 100 for the item and the next byte for the record
      // number. Example: 0x0305 is item 105 in record 3.
      item_no = (short)(app.scr_hensu[1750+list_idx]&0x00ff) + 100;
      param_idx = (short)((app.scr_hensu[1750+list_idx] >> 8) & 0xff);
    }
    
    int	atk_lv;
    // Weapon parameter 1 is the attack level put into the name, and the record's slot count picks
    // the colour number.
    atk_lv = get_wep_param(app,param_idx,1);
    return get_wep_name_code(app,item_no,atk_lv,get_wep_slot_num(app,param_idx),mode);
  }
  
  //-----------------------------------------------------------------------------
  private	string	get_have_wep_name_code2(GameLib app,int list_idx,int mode)
  {
  // 所持武器名称文字列取得
    int item_no,param_idx;

    // Decodes the holder the same way as get_have_wep_name_code, then finishes with
    // get_wep_name_code2.
    if (list_idx >= 156)
    {
      list_idx -= 156;

      item_no = app.scr_hensu[1744 + list_idx];
      if ((app.scr_hensu[1744 + list_idx] >= 100) && (app.scr_hensu[1744 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1738 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else if (list_idx >= 150)
    {
      list_idx -= 150;

      item_no = app.scr_hensu[514 + list_idx];
      if ((app.scr_hensu[514 + list_idx] >= 100) && (app.scr_hensu[514 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1732 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else
    {
      item_no = (short)(app.scr_hensu[1750+list_idx]&0x00ff) + 100;
      param_idx = (short)((app.scr_hensu[1750+list_idx] >> 8) & 0xff);
    }
    
    int	atk_lv;
    atk_lv = get_wep_param(app,param_idx,1);
    return get_wep_name_code2(app,item_no,atk_lv,get_wep_slot_num(app,param_idx),mode);
  }

  //-----------------------------------------------------------------------------
  private	int	get_have_wep_col_num(GameLib app,int param_idx,int mode = 0)
  {
  // 所持武器の色を取得
    if (mode == 0)
    {
      // Mode 0 reads col_idx_tbl and any other mode reads col_idx_tbl2, both indexed by the
      // record's slot count (0..4).
      return col_idx_tbl[get_wep_slot_num(app,param_idx)];
    }
    else
    {
      return col_idx_tbl2[get_wep_slot_num(app,param_idx)];
    }
  }

  //-----------------------------------------------------------------------------
  private	void wep_name_draw(GameLib app,int list_idx,int x,int y,int col_mode,int mode)
  {
  // 所持武器名称描画
    int item_no,param_idx;
    int	col_bak,col2_bak,atk_lv;
    string	str;
    
    // The current text colour and outline colour are saved. For col_mode 0 or 9 the slot-count
    // colour set below is undone after drawing; any other col_mode draws in the caller's colour
    // and restores nothing.
    col_bak = shared_data.now_col;
    col2_bak = app.huti_col;

    if (list_idx >= 156)
    {
      list_idx -= 156;

      item_no = app.scr_hensu[1744 + list_idx];
      if ((app.scr_hensu[1744 + list_idx] >= 100) && (app.scr_hensu[1744 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1738 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else if (list_idx >= 150)
    {
      list_idx -= 150;

      item_no = app.scr_hensu[514 + list_idx];
      if ((app.scr_hensu[514 + list_idx] >= 100) && (app.scr_hensu[514 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1732 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else
    {
      item_no = (short)(app.scr_hensu[1750+list_idx]&0x00ff) + 100;
      param_idx = (short)((app.scr_hensu[1750+list_idx] >> 8) & 0xff);
    }

    // col_mode 0 takes the colour number from col_idx_tbl and col_mode 9 from col_idx_tbl2, and
    // each number is looked up in col_tbl.
    if (col_mode == 0)
    {
      __setColor(app,col_tbl[get_have_wep_col_num(app,param_idx)]);
    }
    else if (col_mode == 9)
    {
      __setColor(app,col_tbl[get_have_wep_col_num(app,param_idx,1)]);
    }
      
    atk_lv = get_wep_param(app,param_idx,1);

    // A level of 0 or less shows the plain item name; a higher level uses a format with the name
    // and the level.
    if (atk_lv <= 0)
    {
      str = item_nam_tbl[item_no];
    }
    else
    {
      str = string.Format(RENTALIN.TEXT.no9771,item_nam_tbl[item_no],atk_lv);
    }

    drawString_sub(app,str,x,y,mode);

    if ((col_mode == 0)||(col_mode == 9))
    {
      __setColor(app,col_bak);
      setHutiColor(app,col2_bak);
    }
  }
  
  //-----------------------------------------------------------------------------
  private	string	wep_name_get(GameLib app,int list_idx)
  {
  // 所持武器名称文字列取得
    int item_no,param_idx;

    // Returns the text for the same weapon that wep_name_draw shows, without setting colour or
    // drawing, and uses its own level format.
    if (list_idx >= 156)
    {
      list_idx -= 156;

      item_no = app.scr_hensu[1744 + list_idx];
      if ((app.scr_hensu[1744 + list_idx] >= 100) && (app.scr_hensu[1744 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1738 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else if (list_idx >= 150)
    {
      list_idx -= 150;

      item_no = app.scr_hensu[514 + list_idx];
      if ((app.scr_hensu[514 + list_idx] >= 100) && (app.scr_hensu[514 + list_idx] < 220))
      {
        param_idx = app.scr_hensu[1732 + list_idx];
      }
      else
      {
        item_no = 0;
        param_idx = -1;
      }
    }
    else
    {
      item_no = (short)(app.scr_hensu[1750+list_idx]&0x00ff) + 100;
      param_idx = (short)((app.scr_hensu[1750+list_idx] >> 8) & 0xff);
    }
    
    int	atk_lv = get_wep_param(app,param_idx,1);
	string	str;
    if (atk_lv <= 0)
    {
      str = item_nam_tbl[item_no];
    }
    else
    {
      str = string.Format(RENTALIN.TEXT.no9772,item_nam_tbl[item_no],atk_lv);
    }

    return str;
  }
	
}
