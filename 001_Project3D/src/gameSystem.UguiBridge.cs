using System.Collections.Generic;
using System.Linq;
using TEXT = RENTALIN.TEXT;

public partial class gameSystem
{
	string codeThanksDialog;
	float timerThanksDialog;
	public static string[] Scenario_Text;		// scenario titles for uGUI (uGUI/Node.cs, indexed by the point value); their text is not in the project
	public static string[] Scenario_Text_Lock;		// the same while the scenario is locked; their text is not in the project


	private void drawButtonKakinPointShop(GameLib app, bool active = false, int mode = 0)
	{
		if (isDrawButtonKakinPointShop)
		{
			int ana_base_x = 100;
			int y = 100;
			int num = KEY_DIR_ANA_ALL;
			int rgb = 16777215;
			bool isDisactive = false;
			// Below 15000, the button is drawn disabled and num is fixed at 100.
			if (sint_get(app, app.kakin_hensu, 0) < 15000)
			{
				isDisactive = true;
				num = 100;
			}
			if (active)
			{
				// num is scaled by a percentage with integer division. For example, 100 at 55%
				// gives 55.
				num = num * icade_col_par_get() / 100;
				// The colour changes from 0xFFFFFF to 0xFFFF00 while active.
				rgb = 16776960;
			}
			drawLayoutItem(app, layoutItemButtonKakinPointShop[mode], isDisactive, ana_base_x, y, num, rgb, 0, 0, false, false);
			// This clears the request, so the button is drawn once per request.
			isDrawButtonKakinPointShop = false;
		}
	}

	private void initThanksDialog(GameLib app)
	{
		// init leaves the dialog off, the code isDrawThanksDialog reads as none (set as no10209, read as no10210)
		codeThanksDialog = TEXT.no10210;
		timerThanksDialog = 0f;
	}

	private bool isDrawThanksDialog()
	{
		return !codeThanksDialog.Equals(TEXT.no10210);
	}

	private void menu_kakin_init(GameLib app)
	{
		// The current selSys is saved here so menu_kakin_ret can restore it when the shop closes.
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get(app);
		kakin_sel_ctrl_init(app, 0);
		app.kakin_shop_flg = 1;
		app.gatya_event_flg = 0;
		app.cptDrw |= 67108864;
		add_menu(menu_kakin_ctrl, menu_kakin_draw, menu_kakin_ret);
		app.selEqu = 0;
		app.menu_title = TEXT.no10211;
		// Image slots 48 and 58 are freed in menu_kakin_ret. Both sides must keep using the same
		// numbers.
		image_ptn_set_name_png(app, TEXT.no10212, 48, sys03_ptn, 465, 20, 120);
		image_ptn_set_name_png(app, TEXT.no10213, 58, sys04_ptn, 468, KEY_DIR_12, 120);
		app.koukoku_buy_chk = 0;
		app.bk_kakin_point = -1;
	}

	private void menu_kakin_ctrl(GameLib app)
	{
		kakin_chk_ctrl(app);
	}

	private void menu_kakin_draw(GameLib app)
	{
		// Bit 26 is set again on every draw so that it stays set for as long as the shop is open.
		app.cptDrw |= 67108864;
		if (app.kakin_shop_flg == 1 && app.selSys == 0)
		{
			app.sftKeyChg = 3;
		}
		kakin_chk_draw(app);
	}

	private void menu_kakin_ret(GameLib app)
	{
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg = 1;
		// The menu is left only once kakin_shop_flg reaches 99. Any other value keeps the shop
		// open.
		if (app.kakin_shop_flg == 99)
		{
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			image_delete(app, 48);
			image_delete(app, 58);
			sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = TEXT.no10214;
			kill_menu();
			exitKakinShop(app);
		}
	}

	private void bcombo_data_init(GameLib app)
	{
	}

	private void bcom_name_set(GameLib app, int chr_no, int bcom_idx)
	{
	}

	private int bcom_set_max_get(GameLib app, int chr)
	{
		int num = 0;
		return num;
	}

	private int bcom_parts_set_max_get(GameLib app, int chr, int combo_no)
	{
		int num = 0;
		return num;
	}

	private void bcname_data_get(GameLib app, int chr_no, int bcon_idx)
	{
	}

	private void bskill_data_chk(GameLib app)
	{
	}

	private int combo_cost_get(GameLib app, int chr, int combo_sel)
	{
		int num = 0;
		return num;
	}

	private void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y)
	{
	}

	private int combo_skill_use_chk(GameLib app, int chr, int skl_no)
	{
		int result = 0;
		return result;
	}

	private void magic_list_set(GameLib app, int mag_chr, int zoku, int mode)
	{
		app.have_item_list_max = 0;
		for (int i = 0; i < 48; i++)
		{
			// Each character's known skills are an 18-wide bit field at 26409 + mag_chr * 18. Bit
			// numbers are 1-based, so skill i is bit i + 1. HasSkill reads the same field.
			if (sint_bit_get(app, app.scr_hensu, 26409 + mag_chr * 18, 18, i + 1) == 0)
			{
				continue;
			}
			// When mode is 0, only skills whose column 2 is below 12 are listed.
			if (skill_data_tbl[i][2] < 12 || mode != 0)
			{
				// zoku is 1-based. zoku 1 tests bit 0 of column 1, zoku 3 tests bit 2.
				if (((skill_data_tbl[i][1] & (1 << zoku - 1)) != 0 && i < 124) || (zoku == 5 && i >= 124))
				{
					// A match on the first element slot (864 + mag_chr * 4), or mode 1, always
					// qualifies. The other three slots qualify only when the level at 840, 848 or
					// 856 + mag_chr reaches the skill's column 6.
					if (i >= 124 || zoku == app.scr_hensu[864 + mag_chr * 4] || mode == 1 || (zoku == app.scr_hensu[865 + mag_chr * 4] && app.scr_hensu[840 + mag_chr] >= skill_data_tbl[i][6]) || (zoku == app.scr_hensu[866 + mag_chr * 4] && app.scr_hensu[848 + mag_chr] >= skill_data_tbl[i][6]) || (zoku == app.scr_hensu[867 + mag_chr * 4] && app.scr_hensu[856 + mag_chr] >= skill_data_tbl[i][6]))
					{
						short[] have_item_list = app.have_item_list;
						short num;
						// The post-increment stores i at the old count and then raises
						// have_item_list_max by one.
						app.have_item_list_max = (short)((num = app.have_item_list_max) + 1);
						have_item_list[num] = (short)i;
					}
				}
			}
		}
	}

	private void bcombo_name_input_init(GameLib app, int chr, int idx)
	{
	}

	private int get_now_bcombo_max(GameLib app)
	{
		return 3;
	}

	private int get_now_bcombo_parts_max(GameLib app)
	{
		return 4;
	}

	private void menu_bcombo_init(GameLib app)
	{
	}

	private void menu_bcombo_ctrl(GameLib app)
	{
	}

	private void menu_bcombo_draw(GameLib app)
	{
	}

	private void menu_bcombo_ret(GameLib app)
	{
	}





	private short[] sys03_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)

	private short[] sys04_ptn = new short[0];		// content not in the project; sized to the indexes read: patterns read up to Length (image_ptn_set)

	public void AutoEquip(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		saikyou_soubi_set(gameLib, chr, 0);
	}

	public void AllEquip()
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		for (int i = 0; i < gameLib.player_max; i++)
		{
			// This passes the character number stored at 269 + i, not the position i. GetChara, by
			// contrast, builds from position i.
			AutoEquip(gameLib.scr_hensu[269 + i]);
		}
	}

	public System.Collections.Generic.List<uGUI.CharaStatus> GetChara()
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		System.Collections.Generic.List<uGUI.CharaStatus> list = new System.Collections.Generic.List<uGUI.CharaStatus>();
		for (int i = 0; i < gameLib.player_max; i++)
		{
			list.Add(new uGUI.CharaStatus(i));
		}
		return list;
	}

	public string GetCharaName(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return get_chr_name(gameLib, chr);
	}

	public bool GetBoardNum(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return gameLib.scr_flg[86 + chr] != 0;
	}

	/// <summary>
	/// How far the growth-board area (scr_hensu[6000..25601], 9 boards of 2178) has been filled, kept in
	/// scr_hensu[2178] (gameSystem.MessageCodes.cs creates boards while it is below 19602).
	/// </summary>
	public int GetBoardNum(gameSystem.GameLib app)
	{
		return app.scr_hensu[2178];
	}

	/// <summary>
	/// Script command: lays out growth board id from the board asset (uGUI.GrowthBoardData) in its save
	/// slot (the layout of SetBoardData / GetBoardData) and counts it in scr_hensu[2178]. With open set the
	/// growth-board screen is shown.
	/// </summary>
	public void CreateGrowthBoard(gameSystem.GameLib app, int id, bool open)
	{
		const int board_size = 2178;
		if (id < 0 || (id + 1) * board_size > 19602)
		{
			return;
		}
		short[] data = uGUI.GrowthBoardData.InitData();
		for (int i = 0; i < board_size && id * board_size + i < data.Length; i++)
		{
			app.scr_hensu[6000 + id * board_size + i] = data[id * board_size + i];
		}
		int used = app.scr_hensu[2178] + board_size;
		app.scr_hensu[2178] = (short)((used > 19602) ? 19602 : used);
		if (open)
		{
			uGUI.GrowthBoardMenu.BoardID = id / 4;	// the board's slot is chr + 4 * BoardID (GetBoardData)
			OpenMenu(uGUI.MenuID.GrowthBoard_TOP);
		}
	}

	/// <summary>
	/// Opens a uGUI screen (status, equipment, growth board) from the field menu: a new menu root
	/// (PrefabData.uGUIMenu) takes the party (GetChara) and shows the screen, which goes on the menu stack so
	/// that the frames and the back key reach it (menu_ugui_ctrl / draw / ret); it names the menu label, as the
	/// other screens do, so that the back key steps back as the menu key.
	/// </summary>
	public void OpenMenu(uGUI.MenuID id)
	{
		gameLibWork.sftKeyChg = 3;
		if (!uGUI.uGUIMenu.ActiveFlag)
		{
			add_menu(menu_ugui_ctrl, menu_ugui_draw, menu_ugui_ret);
		}
		uGUI.uGUIMenu.Reset();
		uGUI.uGUIObject.Create<uGUI.uGUIMenu>(PrefabData.uGUIMenu);
		uGUI.uGUIMenu.Chara = GetChara();
		uGUI.uGUIMenu.ChangeMenu(id);
	}

	// A frame of the uGUI screen: a button stays selected for the keys, and the one sound the screen asked for
	// plays (uGUIMenu.SoundID; -1 mutes the frame): cursor and refusal as the menus' cursor, the rest as their decision.
	private void menu_ugui_ctrl(gameSystem.GameLib app)
	{
		uGUI.uGUIMenu.Run();
		int se = uGUI.uGUIMenu.SoundID;
		if (se > 0)
		{
			snd_req_sub(app, (se == (int)uGUI.SoundID.Cursor || se == (int)uGUI.SoundID.Cancel) ? KEY_DIR_10 : KEY_DIR_11, 1);
		}
		uGUI.uGUIMenu.SoundID = 0;
	}

	// The main menu stays drawn under the screen's canvas; menu_main_draw shows its time and party panels only
	// when the screen asks for them (uGUIMenu.CockDrawFlag: not over the growth board).
	private void menu_ugui_draw(gameSystem.GameLib app)
	{
		menu_main_draw(app, 0, 0);
	}

	// Back key: the screen steps back (a dialog, a list, a tab); when it has nothing left to close it goes and
	// the main menu takes the keys again.
	private void menu_ugui_ret(gameSystem.GameLib app)
	{
		if (uGUI.uGUIMenu.OnBackButton())
		{
			uGUI.uGUIMenu.Enabled = false;	// the screen's Update does not run again in this frame
			uGUI.uGUIMenu.Reset();
			kill_menu();
			sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
		}
	}

	public string GetItemName(int item)
	{
		return item_nam_tbl[item];
	}

	/// <summary>
	/// Icon of an item for the uGUI screens (pattern number less 500, as GetSkillIconID).
	/// </summary>
	public int GetItemIconID(int item)
	{
		return get_item_icon(item) - 500;
	}

	/// <summary>
	/// Icon of the empty equipment slot num of character chr (as drawn by gameSystem.StatusMenu.cs): the
	/// character's base weapon icon for slot 0, the armour icons for the others.
	/// </summary>
	public int GetItemIconID(int chr, int num)
	{
		int icon = get_item_icon(item_base_tbl[9 + chr]);
		if (num != 0)
		{
			if (num < soubi_type_tbl2.Length && (soubi_type_tbl2[num] == 1 || soubi_type_tbl2[num] == 2))
			{
				icon = 502;
			}
			else if (num >= 3)
			{
				icon = 503;
			}
		}
		if (icon == 557)
		{
			icon = 542;
		}
		return icon - 500;
	}

	public string GetSkillName(int skill)
	{
		return skill_name_tbl[skill];
	}

	/// <summary>
	/// The two description lines of a skill (skill_setumei_tbl[skill * 2 + n]) with the character's
	/// values filled in.
	/// </summary>
	public string GetSkillText(int chr, int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return skl_setumei_chk(gameLib, chr, skill_setumei_tbl[skill * 2], skill) + "\n" + skl_setumei_chk(gameLib, chr, skill_setumei_tbl[skill * 2 + 1], skill);
	}

	public int GetSkillMP(int chr, int skill)
	{
		return GetSkillMP(chr, GetSkillLevel2(chr, skill), skill);
	}

	/// <summary>
	/// SP cost of a skill at a level: the table cost (skill_data_tbl column 0), adjusted for a party
	/// member as in battle (ace_shouhi_sp_get).
	/// </summary>
	public int GetSkillMP(int chr, int level, int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		if (skill < 0 || skill >= skill_data_tbl.Length)
		{
			return 0;
		}
		int sp = skill_data_tbl[skill][0];
		for (int i = 0; i < 6; i++)
		{
			if (gameLib.scr_hensu[269 + i] == chr)
			{
				return ace_shouhi_sp_get(gameLib, i, sp, skill, level);
			}
		}
		return sp;
	}

	/// <summary>
	/// Support (type 11) skill: the type that gameSystem.BattleAI.cs gathers as support skills.
	/// </summary>
	public bool IsSupportSkill(int skill)
	{
		return skill >= 0 && skill < skill_data_tbl.Length && skill_data_tbl[skill][2] == 11;
	}

	/// <summary>
	/// Character chr learns skill: its learnt bit is set and it goes to the end of the character's skill
	/// order (as the learn command of gameSystem.MessageCodes.cs).
	/// </summary>
	public void SetSkill(int chr, int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		if (skill < 0 || skill >= 110)
		{
			return;
		}
		if (sint_bit_get(gameLib, gameLib.scr_hensu, 26409 + chr * KEY_DIR_18, KEY_DIR_18, skill + 1) == 0)
		{
			gameLib.scr_hensu[26665 + chr * 110 + skill] = (short)(get_skill_num(gameLib, chr) + 1);
			sint_bit_set(gameLib, gameLib.scr_hensu, 26409 + chr * KEY_DIR_18, KEY_DIR_18, skill + 1, 1);
		}
	}

	public void SetBoardData(int chr, int id, short[] data)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		for (int i = 0; i < data.Length; i++)
		{
			// A board starts at 6000 + (chr + 4 * id) * 2178. For example chr 1, id 1 gives board
			// 5 at offset 16890. data must not be longer than 2178, or it runs into the next
			// board. chr + 4 * id must stay below 9 for GetBoardDataALL to return the board.
			gameLib.scr_hensu[6000 + (chr + 4 * id) * 2178 + i] = data[i];
		}
	}

	public void SetCharaStatus(int chr, uGUI.CharaStatus c, int[] list)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// Stat indexes are 0 HP, 1 MP, 2 STR, 3 VIT, 4 MND, 5 SPD. Stats are keyed by c.ID, while
		// the skill slots below use chr.
		stat_add_set(gameLib, c.ID, 2, c.STR, 1, 0);
		stat_add_set(gameLib, c.ID, 3, c.VIT, 1, 0);
		stat_add_set(gameLib, c.ID, 4, c.MND, 1, 0);
		stat_add_set(gameLib, c.ID, 5, c.SPD, 1, 0);
		stat_add_set(gameLib, c.ID, 0, c.MaxHP, 1, 0);
		stat_add_set(gameLib, c.ID, 1, c.MaxMP, 1, 0);
		sint_add2(gameLib, gameLib.scr_hensu, 394 + c.ID, 1115 + c.ID, c.MaxHP);
		if (chr_para_get(gameLib, c.ID, 8, 0) <= chr_para_get(gameLib, c.ID, 6, 0))
		{
			sint_set2(gameLib, gameLib.scr_hensu, 394 + c.ID, 1115 + c.ID, chr_para_get(gameLib, c.ID, 8, 0));
		}
		add_chr_sp(gameLib, c.ID, c.MaxMP);
		foreach (int item in list)
		{
			SetSkill(chr, item);
			// Every entry in list raises the level by one, so a skill listed twice gains two
			// levels.
			gameLib.scr_hensu[25603 + chr * 200 + item]++;
			if (IsSupportSkill(item))
			{
				// Support skills keep their level in three consecutive slots. GetBoardSkillMP
				// relies on this when it moves to skill + 1 or skill + 2 for levels 2 and 3.
				gameLib.scr_hensu[25603 + chr * 200 + item + 1] = gameLib.scr_hensu[25603 + chr * 200 + item];
				gameLib.scr_hensu[25603 + chr * 200 + item + 2] = gameLib.scr_hensu[25603 + chr * 200 + item];
			}
			// The cap is 3 for support skills and 99 for all others.
			if (gameLib.scr_hensu[25603 + chr * 200 + item] > GetSkillLevelMax(item))
			{
				gameLib.scr_hensu[25603 + chr * 200 + item] = (short)GetSkillLevelMax(item);
			}
		}
	}

	public void SetItem(System.Collections.Generic.IEnumerable<int> list)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		foreach (int item in list)
		{
			item_chk(gameLib, item, 1);
		}
	}

	public System.Collections.Generic.IEnumerable<uGUI.Board> GetBoardDataALL()
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// Saved variables from 6000 hold 9 boards of 2178 shorts each (19602 / 2178 = 9). Each
		// board splits into 18-short nodes, so 2178 / 18 = 121 nodes per board.
		System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<short>> scr_hensu = gameLib.scr_hensu.Skip(6000).Take(19602).Chunk(2178);
		System.Collections.Generic.List<uGUI.Board> list = new System.Collections.Generic.List<uGUI.Board>();
		foreach (System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<short>> item in scr_hensu.Select((System.Collections.Generic.IEnumerable<short> x) => x.Chunk(18)))
		{
			uGUI.Board item2 = default(uGUI.Board);
			item2.Init(item.Select((System.Collections.Generic.IEnumerable<short> x) => new uGUI.Node(x)));
			item2.SetCost();
			list.Add(item2);
		}
		return list;
	}

	public uGUI.Board GetBoardData(int chr, int id)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// This uses the same board layout as SetBoardData, so it reads exactly what that method
		// wrote.
		IEnumerable<uGUI.Node> nodes = gameLib.scr_hensu.Skip(6000 + (chr + 4 * id) * 2178).Take(2178).Chunk(18)
			.Select((System.Collections.Generic.IEnumerable<short> i) => new uGUI.Node(i));
		uGUI.Board board = default(uGUI.Board);
		board.Init(nodes);
		board.SetCost();
		return board;
	}

	public int GetBoardOpenHensu(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// Characters 4 and above all share slot 63. Characters 0 to 3 each use 64 + chr.
		if (chr >= 4)
		{
			return gameLib.scr_hensu[63];
		}
		return gameLib.scr_hensu[64 + chr];
	}

	public int GetSkillIconID(int skill)
	{
		return get_skill_icon(skill) - 500;
	}

	private static readonly int[] ItemSkillIndex = new int[0];		// content not in the project; sized to the indexes read: searched only

	public string GetItemSkillName(int value)
	{
		int num = 53;
		// Item-skill names start at entry 53 of item_nam_tbl and follow the order of
		// ItemSkillIndex.
		return item_nam_tbl[num + GetItemSkillIndex(value)];
	}

	public bool GetItemSkillOpenFlag(int value)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return gameLib.scr_hensu[68 + GetItemSkillIndex(value)] != 0;
	}

	private int GetItemSkillIndex(int value)
	{
		int[] itemSkillIndex = ItemSkillIndex;
		// First throws InvalidOperationException when value is not in ItemSkillIndex. Call this
		// only for values where GetChangeSkill returns false.
		return itemSkillIndex.Select((int x, int i) => new
		{
			x = x,
			i = i
		}).First(x => x.x == value).i;
	}

	public bool GetChangeSkill(int value)
	{
		return !ItemSkillIndex.Any((int x) => x == value);
	}

	public uGUI.ItemData GetSkillData(int chr, uGUI.Node node)
	{
		uGUI.ItemData result = default(uGUI.ItemData);
		int value = node.Value;
		result.title = GetSkillName(value);
		result.iconID = GetSkillIconID(value);
		result.text = GetSkillText(chr, value);
		return result;
	}

	public string GetSkillName(uGUI.POINT type, int skill)
	{
		// The remainder picks the base skill and the type picks a block of 30. For example, 47
		// with WIND gives 17 + 60 = 77. Any type other than WATER or WIND stays in 0 to 29.
		skill %= 30;
		switch (type)
		{
		case uGUI.POINT.WATER:
			skill += 30;
			break;
		case uGUI.POINT.WIND:
			skill += 60;
			break;
		}
		return GetSkillName(skill);
	}



	// Stones not in the project: one (UP, its node alone) and the reset stone, the last two bag items with an item_dat_tbl row (30, 31).
	private int RebornItemID = 30;

	private int RebornItemIDMax = 31;

	private bool[] RebornItemKakinFlag = { false };

	private int[] RebornItemPosNum = { 0 };

	private uGUI.POINT[] RebornItemType = { uGUI.POINT.UP };

	private int[] RebornHPValue = new int[30];		// content not in the project; sized to the indexes read: count capped at 29

	private int[] RebornParaValue = new int[30];		// content not in the project; sized to the indexes read: count capped at 29

	private int ResetStoneID = 31;

	public uGUI.RebornData GetRebornData(int index)
	{
		// index comes in relative to the first stone. The name and text tables use the absolute
		// item id, while the Reborn arrays use the relative one.
		index += RebornItemID;
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		uGUI.RebornData result = default(uGUI.RebornData);
		result.ID = index;
		result.Type = RebornItemType[index - RebornItemID];
		result.title = item_nam_tbl[index];
		// item_setumei_tbl holds two text lines per item, at id * 2 and id * 2 + 1.
		result.text = get_quest_setumei_chg(gameLib, item_setumei_tbl[index * 2]) + TEXT.no10215 + get_quest_setumei_chg(gameLib, item_setumei_tbl[index * 2 + 1]);
		result.Kakin = RebornItemKakinFlag[index - RebornItemID];
		result.PosNum = RebornItemPosNum[index - RebornItemID];
		result.Num = get_have_item_num(gameLib, index, 1, 0);
		return result;
	}

	public void RebornUsed(int id)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		item_chk(gameLib, id, 0);
	}

	public int[] GetCharaStatus(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// Characters 6 and above get 13 zeros.
		if (chr < 6)
		{
			int[] array = new int[13];
			array[0] = gameLib.scr_hensu[738 + chr] + 1;
			array[1] = chr_para_get(gameLib, chr, 6, 0);
			array[2] = chr_para_get(gameLib, chr, 8, 0);
			array[3] = chr_para_get(gameLib, chr, 7, 0);
			array[4] = chr_para_get(gameLib, chr, 9, 0);
			array[5] = get_equ_wep_atk(gameLib, chr, 0, 0, 0);
			// The armor table is added only for ids of 220 and up, offset by 220. For example, id
			// 223 reads amr_def_tbl[3].
			array[6] = gameLib.scr_hensu[490 + chr] + gameLib.scr_hensu[570 + chr] + gameLib.scr_hensu[944 + chr] + gameLib.scr_hensu[976 + chr] + ((gameLib.scr_hensu[522 + chr] >= 220) ? amr_def_tbl[gameLib.scr_hensu[522 + chr] - 220] : 0);
			array[7] = chr_para_get(gameLib, chr, 2, 0);
			array[8] = chr_para_get(gameLib, chr, 3, 0);
			array[9] = gameLib.scr_hensu[506 + chr] + gameLib.scr_hensu[578 + chr] + gameLib.scr_hensu[952 + chr];
			array[10] = gameLib.scr_hensu[498 + chr] + gameLib.scr_hensu[586 + chr] + gameLib.scr_hensu[960 + chr];
			array[11] = gameLib.scr_hensu[26403 + chr];
			// Each character has two slots here (746 + chr * 2), read as one value.
			array[12] = sint_get(gameLib, gameLib.scr_hensu, 746 + chr * 2);
			return array;
		}
		return new int[13];
	}

	public string GetBoardSkillMP(int chr, int skill)
	{
		int num = 0;
		if (IsSupportSkill(skill))
		{
			int skillLevel = GetSkillLevel(chr, skill);
			switch (skillLevel)
			{
			case 2:
				skill++;
				break;
			case 3:
				skill += 2;
				break;
			}
		}
		num = GetSkillMP(chr, skill);
		if (num <= 0)
		{
			return TEXT.no10216;
		}
		return string.Format(TEXT.no10217, num);
	}

	public string GetBoardSkillMP(int chr, int level, int skill)
	{
		int num = 0;
		if (IsSupportSkill(skill))
		{
			switch (level)
			{
			case 2:
				skill++;
				break;
			case 3:
				skill += 2;
				break;
			}
		}
		num = GetSkillMP(chr, level, skill);
		if (num <= 0)
		{
			return TEXT.no10218;
		}
		return string.Format(TEXT.no10219, num);
	}

	public int GetSkillLevel(int chr, int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return gameLib.scr_hensu[25603 + chr * 200 + skill];
	}

	public bool HasSkill(int chr, int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		if (IsSupportSkill(skill))
		{
			// Support skills count as owned once their level is above 0. All other skills use the
			// known-skill bit field.
			return GetSkillLevel(chr, skill) > 0;
		}
		return sint_bit_get(gameLib, gameLib.scr_hensu, 26409 + chr * 18, 18, skill + 1) != 0;
	}

	public int GetSkillLevelMax(int skill)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		if (IsSupportSkill(skill))
		{
			return 3;
		}
		return 99;
	}

	public int GetMaxStatus(uGUI.POINT type)
	{
		if (type == uGUI.POINT.HP || type == uGUI.POINT.MP)
		{
			return 9999;
		}
		return 999;
	}

	public int GetRebornValue(uGUI.POINT type, int count)
	{
		// count is capped at 29, so both value tables need at least 30 entries.
		if (count >= 30)
		{
			count = 29;
		}
		if (type == uGUI.POINT.HP || type == uGUI.POINT.MP)
		{
			return RebornHPValue[count];
		}
		return RebornParaValue[count];
	}

	public bool NotRebornStone()
	{
		// This checks the whole range of stone ids that GetRebornItemNum counts.
		return GetRebornItemNum() <= 0;
	}

	public int GetRebornItemNum(bool ResetStoneFlag = false)
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
		if (ResetStoneFlag)
		{
			// Range covers RebornItemID up to RebornItemIDMax - 1, because the end is exclusive.
			// The reset stone is counted only when the flag is set.
			return get_have_item_num(app, ResetStoneID, 1, 0) + Enumerable.Range(RebornItemID, RebornItemIDMax - RebornItemID).Select((int x) => get_have_item_num(app, x, 1, 0)).Sum();
		}
		return Enumerable.Range(RebornItemID, RebornItemIDMax - RebornItemID).Select((int x) => get_have_item_num(app, x, 1, 0)).Sum();
	}

	public System.Collections.Generic.List<uGUI.RebornData> GetRebornData(uGUI.Node node)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		System.Collections.Generic.List<uGUI.RebornData> list = new System.Collections.Generic.List<uGUI.RebornData>();
		// item_list_make refills have_item_list. Only the first have_item_list_max entries are
		// valid.
		item_list_make(gameLib, 0);
		foreach (short item in from x in gameLib.have_item_list.Take(gameLib.have_item_list_max)
			where x >= RebornItemID && x < RebornItemIDMax || x == ResetStoneID
			select x)
		{
			uGUI.RebornData item2 = default(uGUI.RebornData);
			item2.ID = item;
			item2.title = item_nam_tbl[item];
			item2.text = get_quest_setumei_chg(gameLib, item_setumei_tbl[item * 2]) + TEXT.no10220 + get_quest_setumei_chg(gameLib, item_setumei_tbl[item * 2 + 1]);
			item2.Num = get_have_item_num(gameLib, item, 1, 0);
			if (item == ResetStoneID)
			{
				// The reset stone has no entry in the Reborn arrays, so its fields are fixed here.
				item2.Type = uGUI.POINT.Reset;
				item2.Kakin = true;
				item2.PosNum = 0;
			}
			else
			{
				item2.Type = RebornItemType[item - RebornItemID];
				item2.Kakin = RebornItemKakinFlag[item - RebornItemID];
				item2.PosNum = RebornItemPosNum[item - RebornItemID];
			}
			list.Add(item2);
		}
		return list;
	}

	public int GetGP(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		return gameLib.scr_hensu[26403 + chr];
	}

	public void SubGP(int chr, int value)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// The result floors at 0 instead of going negative.
		int num = gameLib.scr_hensu[26403 + chr] - (short)value;
		if (num < 0)
		{
			num = 0;
		}
		gameLib.scr_hensu[26403 + chr] = (short)num;
	}

	public uGUI.ItemData GetCharaItem(int chr, int id)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		uGUI.ItemData result = default(uGUI.ItemData);
		int num;
		// Slot mapping is id 0 to slot 1, id 1 to slot 3, and anything else to slot 4.
		// GetHaveItems uses the same mapping.
		switch (id)
		{
		case 0:
			num = 1;
			break;
		case 1:
			num = 3;
			break;
		default:
			num = 4;
			break;
		}
		// A slot that soubi_idx_tbl does not hold (the project has 3 of its entries) reads as empty.
		short value = (num < soubi_idx_tbl.Length) ? gameLib.scr_hensu[soubi_idx_tbl[num] + chr] : (short)(-1);
		// -1 marks an empty slot. It is reported as ID 9999, with the icon chosen by character and
		// slot.
		if (value == -1)
		{
			result.ID = 9999;
			result.title = TEXT.no10221;
			result.text = TEXT.no10222;
			result.iconID = GetItemIconID(chr, num);
		}
		else
		{
			result.ID = value;
			result.title = item_nam_tbl[value];
			result.text = get_quest_setumei_chg(gameLib, item_setumei_tbl[value * 2]) + TEXT.no10223 + get_quest_setumei_chg(gameLib, item_setumei_tbl[value * 2 + 1]);
			result.iconID = GetItemIconID(value);
		}
		return result;
	}

	public IEnumerable<uGUI.ItemData> GetHaveItems(int chr, int type)
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
		soubi_list_set(app, chr, (type == 0) ? 1 : ((type == 1) ? 3 : 4));
		return from index in app.have_item_list.Take(app.have_item_list_max)
			select new uGUI.ItemData(index, (index == 9999) ? TEXT.no10224 : item_nam_tbl[index], (index == 9999) ? TEXT.no10225 : (get_quest_setumei_chg(app, item_setumei_tbl[index * 2]) + TEXT.no10226 + get_quest_setumei_chg(app, item_setumei_tbl[index * 2 + 1])), (index == 9999) ? 0 : get_have_item_num(app, index, 1, 0), (index == 9999) ? (-1) : GetItemIconID(index));
	}

	private string GetCharaWeaponName(gameSystem.GameLib app, int chr, int id)
	{
		int equ_wep_atk = get_equ_wep_atk(app, chr, 2, 0, 0);
		if (equ_wep_atk != 0)
		{
			return string.Format(TEXT.no10227, item_nam_tbl[id], equ_wep_atk);
		}
		return item_nam_tbl[id];
	}

	private string GetCharaWeaponATK(gameSystem.GameLib app, int chr)
	{
		int equ_wep_atk = get_equ_wep_atk(app, chr, 2, 0, 0);
		if (equ_wep_atk != 0)
		{
			return string.Format(TEXT.no10229, get_equ_wep_atk(app, chr, 1, 0, 0), equ_wep_atk);
		}
		return string.Format(TEXT.no10228, get_equ_wep_atk(app, chr, 1, 0, 0));
	}

	public uGUI.WeaponData GetCharaWeapon(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		uGUI.WeaponData result = default(uGUI.WeaponData);
		int num = gameLib.scr_hensu[1732 + chr];
		short num2 = gameLib.scr_hensu[soubi_idx_tbl[0] + chr];
		// A zero at 1732 + chr means no weapon is equipped, so the 9999 marker is used.
		if (num == 0)
		{
			num2 = 9999;
			result.ID = 9999;
			result.iconID = -1;
		}
		else
		{
			// This packs the value at 1732 + chr into the high 16 bits and the item id into the
			// low 16 bits. For example, 3 and 100 give 196708.
			result.ID = (num << 16) | num2;
		}
		result.title = ((num2 != 9999) ? GetCharaWeaponName(gameLib, chr, num2) : TEXT.no10230);
		result.text = ((num2 != 9999) ? (get_quest_setumei_chg(gameLib, item_setumei_tbl[num2 * 2]) + TEXT.no10232 + get_quest_setumei_chg(gameLib, item_setumei_tbl[num2 * 2 + 1])) : TEXT.no10231);
		result.ATK = ((num2 != 9999) ? GetCharaWeaponATK(gameLib, chr) : TEXT.no10233);
		result.iconID = ((num2 != 9999) ? GetItemIconID(num2) : GetItemIconID(chr, 0));
		result.Params = new int[4] { 0, 0, 0, 0 };
		result.states = new int[4] { -1, -1, -1, -1 };
		// Params come from weapon parameters 2 to 5 and states from 10 to 13. Both are read even
		// when no weapon is equipped.
		for (int i = 0; i < 4; i++)
		{
			result.Params[i] = get_wep_param(gameLib, gameLib.scr_hensu[1732 + chr], 2 + i);
			result.states[i] = get_wep_param(gameLib, gameLib.scr_hensu[1732 + chr], 10 + i);
		}
		return result;
	}

	private string GetWeaponName(gameSystem.GameLib app, int ID, int index)
	{
		int num = get_have_wep_atk(app, index, 2);
		if (num != 0)
		{
			return string.Format(TEXT.no10234, item_nam_tbl[ID], get_have_wep_atk(app, index, 2));
		}
		return item_nam_tbl[ID];
	}

	private string GetWeaponATK(gameSystem.GameLib app, int ID, int index)
	{
		int num = get_have_wep_atk(app, index, 2);
		if (num != 0)
		{
			return string.Format(TEXT.no10236, get_have_wep_atk(app, index, 1), num);
		}
		return string.Format(TEXT.no10235, get_have_wep_atk(app, index, 1));
	}

	public IEnumerable<uGUI.WeaponData> GetHaveWeapons(int chr)
	{
		gameSystem.GameLib cApp = Glb.Wk.game_system.gameLibWork;
		System.Collections.Generic.List<uGUI.WeaponData> list = new System.Collections.Generic.List<uGUI.WeaponData>();
		soubi_list_set(cApp, chr, 0);
		return from x in from x in cApp.have_item_list.Take(cApp.have_item_list_max)
				// x is a weapon-list index (soubi_list_set_sub, as saikyou_soubi_set reads it): the item is its entry's low byte + 100, and
				// the id handed on is the packed (record << 16 | item) that GetCharaWeapon gives and SetEquip's preview writes back
				select new
				{
					EquipID = (x == 9999) ? x : (short)((cApp.scr_hensu[1750 + x] & 0xff) + 100),
					EquipNum = (int)x
				}
			select (x.EquipID == 9999) ? new uGUI.WeaponData(9999, TEXT.no10230, TEXT.no10233, TEXT.no10231, -1) : new uGUI.WeaponData(((cApp.scr_hensu[1750 + x.EquipNum] >> 8) & 0xff) << 16 | x.EquipID, getName(x.EquipID, x.EquipNum), getATK(x.EquipID, x.EquipNum), getText(x.EquipID), getIconID(x.EquipID));
		string getName(short ID, int index)
		{
			int num = get_have_wep_atk(cApp, index, 2);
			return (num == 0) ? item_nam_tbl[ID] : string.Format(TEXT.no10234, item_nam_tbl[ID], get_have_wep_atk(cApp, index, 2));
		}
		string getATK(short ID, int index)
		{
			int num = get_have_wep_atk(cApp, index, 2);
			return (num == 0) ? string.Format(TEXT.no10235, get_have_wep_atk(cApp, index, 1)) : string.Format(TEXT.no10236, get_have_wep_atk(cApp, index, 1), num);
		}
		string getText(short ID)
		{
			return get_quest_setumei_chg(cApp, item_setumei_tbl[ID * 2]) + TEXT.no10238 + get_quest_setumei_chg(cApp, item_setumei_tbl[ID * 2 + 1]);
		}
		int getIconID(short ID)
		{
			return GetItemIconID(ID);
		}
	}

	public int GetSkillLevel2(int chr, int index)
	{
		int skillLevel = GetSkillLevel(chr, index);
		// Level 0 is shown as level 1.
		if (skillLevel == 0)
		{
			skillLevel = 1;
		}
		return skillLevel;
	}

	public IEnumerable<uGUI.ItemData> GetHaveSkills(int chr)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		use_skill_list_set(gameLib, 0, chr, 17);
		return from index in gameLib.have_item_list.Take(gameLib.have_item_list_max)
			select new uGUI.ItemData(index, GetSkillName(index) + TEXT.no10241 + GetSkillLevel2(chr, index), GetSkillText(chr, index), GetSkillMP(chr, index), GetSkillIconID(index));
	}

	public void SetEquip(int chr, int id, int mode, bool flag = true)
	{
		gameSystem.GameLib gameLib = Glb.Wk.game_system.gameLibWork;
		// Menu modes 2 and 3 map to slots 3 and 4. Any other mode passes through unchanged.
		switch (mode)
		{
		case 0:
			mode = 0;
			break;
		case 1:
			mode = 1;
			break;
		case 2:
			mode = 3;
			break;
		case 3:
			mode = 4;
			break;
		}
		if (!flag)
		{
			item_soubi_sub(gameLib, mode, id, chr, -1, 1, 1, false);
		}
		else
		{
			item_soubi(gameLib, mode, id, chr, -1, 0);
		}
	}
}
