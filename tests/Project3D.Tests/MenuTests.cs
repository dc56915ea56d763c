using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using uGUI;

// The field menu as a player reaches it from the program's start (Play.FieldMenu: the title, the name entry, the field):
// the menu key opens it and, in a menu, steps back; an icon opens on its second tap (the first picks it). The uGUI
// screens' parts are tapped by name (their prefabs, whose layout would place the parts, are engine assets the project
// lacks: uGUI.PrefabParts builds them blank).
public class MenuTests
{
	// The screen on show: the uGUI one, else the title the drawn one set (a text slot, whose placeholder is its name).
	static string Screen(gameSystem.GameLib app) => uGUIMenu.ActiveFlag ? uGUIMenu.MenuID.ToString() : app.menu_title;

	// Whether the part NAME of the uGUI screen is on show (active with the windows it stands in).
	static bool Shows(string name) => uGUIMenu.Main.GetComponentsInChildren<Transform>().Any(t => t.name == name);

	// Back with the menu key (or KEY, the back key, which the screen's menu label turns into the menu key's step back) from
	// the screen on show to the field menu (a frame of the closed screen after it), and with the next one out to the field.
	static void Back(gameSystem.GameLib app, KeyCode key = KeyCode.Menu)
	{
		Play.Key(key);
		Assert.False(uGUIMenu.ActiveFlag);
		Assert.NotEqual(0, app.mnuFlg);
		Play.Key(key);
		Assert.Equal(0, app.mnuFlg);
		Assert.Empty(EngineLoop.Errors);
	}

	// (icon 9, the save, is SaveTests'.)
	public static IEnumerable<object[]> Screens => new[]
	{
		new object[] { 1, nameof(RENTALIN.TEXT.no10112) },		// skills
		new object[] { 6, nameof(RENTALIN.TEXT.no10152) },		// tactics
		new object[] { 3, nameof(RENTALIN.TEXT.no10074) },		// memo (its quest list's title, menu_quest_init)
		new object[] { 4, nameof(RENTALIN.TEXT.no10356) },		// missions
	};

	[Theory, MemberData(nameof(Screens))]
	public void IconOpensItsScreenAndTheMenuKeyGoesBack(int icon, string screen)
	{
		var app = Play.FieldMenu();
		Play.Icon(icon);
		Assert.Equal(screen, Screen(app));
		Back(app);
	}

	// The status screen (icon 0) shows member 0, no armour on a new game (the slot's empty title, not item 0), and opens its
	// skill page, which hides the top (its name button takes no tap there) and shows the skill list, hidden on the top; the
	// menu key and the back key go back to the top, then the back key out. The name dialog's OK takes no tap until the
	// name button shows it; in it an empty entry keeps the name, a blank one and one of 130 letters are refused (OK does
	// nothing), a good one is stored.
	[Fact]
	public void StatusOpensItsSkillPageAndGoesBack()
	{
		var app = Play.FieldMenu();
		Play.Icon(0);
		Assert.Equal(MenuID.Status_TOP, uGUIMenu.MenuID);
		Assert.Contains(" m_CharaName=Aria ", Host.Ui());
		Assert.Contains(" m_EquipName1=" + nameof(RENTALIN.TEXT.no10221) + " ", Host.Ui());
		foreach (var key in new[] { KeyCode.Menu, (KeyCode)27 })
		{
			Assert.Equal((true, false, false), (Shows("m_NameButton"), Shows("m_SkillMenu"), Shows("m_SkillButtons0")));
			Host.TapUi("m_SkillButton");
			Assert.Equal(MenuID.Status_Skill, uGUIMenu.MenuID);
			Assert.Equal((false, false, true), (Shows("m_NameButton"), Shows("m_CharaName"), Shows("m_SkillMenu")));
			Host.TapUi("m_NameButton");
			Host.TapUi("m_NameButton");
			Assert.False(Shows("m_NameOKButton"));
			Play.Key(key);
			Assert.Equal(MenuID.Status_TOP, uGUIMenu.MenuID);
		}
		Host.TapUi("m_NameOKButton");
		foreach (var (typed, name) in new[] { ("", "Aria"), ("   ", "Aria"), (new string('a', 130), "Aria"), ("Bob", "Bob") })
		{
			if (!Shows("m_NameOKButton")) Host.TapUi("m_NameButton");
			Host.TypeName(typed);
			Host.TapUi("m_NameOKButton");
			Assert.Equal(name, Glb.Wk.game_system.GetCharaName(0));
		}
		Assert.False(Shows("m_NameOKButton"));
		Assert.Contains(" m_CharaName=Bob ", Host.Ui());
		Back(app, (KeyCode)27);
	}

	// The system menu's five buttons (menu_sys_draw: screen keys 14..18, three on a row and two 90 further right below)
	// open help, monster book, history, options (selMnu 12 + button) and the quit dialog; the menu key goes back to it.
	[Fact]
	public void SystemMenuOpensEachButtonAndGoesBack()
	{
		var app = Play.FieldMenu();
		Play.Icon(8);
		Assert.Equal(nameof(RENTALIN.TEXT.no10200), app.menu_title);
		for (int i = 0; i < 5; i++)
		{
			Play.Tap(275 + i % 3 * 170 + i / 3 * 90, 640 - (80 + 94 + i / 3 * 114 + 10));
			Assert.True(i < 4 ? app.selMnu == 12 + i : app.genCnt == 1);
			EngineLoop.Step(5);
			if (i == 1) Assert.Equal(new[] { nameof(RENTALIN.TEXT.no10200), "0" }, Host.Texts());	// the book lists no monster before a battle
			Play.Key(KeyCode.Menu);
			Assert.Equal(8, app.selMnu);
			Assert.Equal(0, app.genCnt);
		}
		Back(app);
	}

	// The quit dialog's answers by tap (sel_window_draw, mode 1: the first, yes, takes key 15, the second, no, key 14): no
	// closes it, yes (its first tap moves the cursor there, the second answers) leaves for the title.
	[Fact]
	public void SystemMenusQuitDialogClosesOnNoAndQuitsOnYes()
	{
		var app = Play.FieldMenu();
		Play.Icon(8);
		Play.Tap(580, 302);
		Assert.Equal(1, app.genCnt);
		Play.Tap(630, 380);
		Assert.Equal((0, 8), (app.genCnt, app.selMnu));
		Play.Tap(580, 302);
		Twice(318, 380);
		Assert.True(Play.StepUntil(() => Host.Phase == 5));
	}

	// Help (the system menu's first button): its first page, R turns to the next and L back (menu_help_ctrl).
	[Fact]
	public void HelpShowsItsPagesAndTurnsThem()
	{
		Play.FieldMenu();
		Play.Icon(8);
		Play.Tap(275, 640 - 184);
		Assert.Contains("help_str_tbl0_0", Host.Texts());
		Play.Key(KeyCode.R);
		Assert.Contains("help_str_tbl1_0", Host.Texts());
		Play.Key(KeyCode.L);
		Assert.Contains("help_str_tbl0_0", Host.Texts());
		Assert.Empty(EngineLoop.Errors);
	}

	// Equipment (icon 5) with two weapons: the opening's weapon 100 (attack 10) and weapon 101 (20) bought at the field shop. The
	// weapon slot opens the weapon list; equipping one (its second tap), changing to the other and removing it keeps both in the bag (the list, "nothing" first, holds the other each time
	// and both at the end) and the attack follows; the other weapon tried in the list (its first tap) and the list left keeps
	// the weapon on and the other in the bag. The list's buttons show only while it is open, the top's slots and its Auto
	// button only while it is closed; the confirm dialog only between its button and its cancel. The back key goes out, also right after Auto is answered.
	[Fact]
	public void EquipmentChangesAndRemovesAWeaponAndKeepsBoth()
	{
		var app = Play.Field();
		var gs = Glb.Wk.game_system;
		Play.Key(KeyCode.RightArrow, 21);							// to the shopkeeper (ShopTests)
		Play.Key(KeyCode.UpArrow, 21);
		Play.Key(KeyCode.RightArrow, 5);
		Buy(app, 4);
		Play.Menu(app);
		Play.Icon(5);
		int atk = uGUIMenu.Chara[0].ATK;
		Assert.Equal(3, gs.GetHaveWeapons(0).Count());
		Assert.False(Shows("Dialog_Submit"));
		foreach (var (button, bag, add) in new[] { ("m_WeaponButtons1", 2, 10), ("m_WeaponButtons1", 2, 20), ("m_WeaponButtons0", 3, 0) })
		{
			Assert.Equal((true, false), (Shows("Buttons0"), Shows("m_WeaponButtons0")));
			Host.TapUi("Buttons0");
			Assert.Equal(MenuID.Soubi_Wep, uGUIMenu.MenuID);
			Assert.Equal((false, true), (Shows("Buttons0"), Shows("m_WeaponButtons0")));
			Host.TapUi("AutoButton");								// the top's, hidden with it: no dialog over the list
			Host.TapUi("AutoButton");
			Assert.False(Shows("Dialog_Submit"));
			Host.TapUi(button);
			Host.TapUi(button);
			Assert.Equal(MenuID.Soubi_TOP, uGUIMenu.MenuID);
			Assert.Equal(bag, gs.GetHaveWeapons(0).Count());
			Assert.Equal(atk + add, uGUIMenu.Chara[0].ATK);
			if (add == 10)											// weapon 100: its four starting options, each with its level
				Assert.Equal(new[] { 5, 10, 1, 5 }, gs.GetCharaWeapon(0).Params);
			if (add != 0)
			{
				Host.TapUi("Buttons0");
				Host.TapUi("m_WeaponButtons1");
				Play.Key(KeyCode.Menu);
				Assert.Equal(MenuID.Soubi_TOP, uGUIMenu.MenuID);
				Assert.Equal(bag, gs.GetHaveWeapons(0).Count());
				Assert.Equal(atk + add, uGUIMenu.Chara[0].ATK);
			}
		}
		Host.TapUi("AutoButton");
		Assert.True(Shows("Dialog_Submit"));
		Host.TapUi("Dialog_Cancel");
		Host.TapUi("Dialog_Submit");
		Assert.Equal((3, atk), (gs.GetHaveWeapons(0).Count(), uGUIMenu.Chara[0].ATK));
		Host.TapUi("AutoButton");									// answered: the first back leaves the screen
		Host.TapUi("Dialog_Submit");
		Back(app, (KeyCode)27);
	}

	// Growth board (icon 10, member 0's board from the new game's opening): a node opens on its second tap and the dialog's
	// submit for its cost in GP (not on cancel; once closed, the dialog's buttons take no tap); a node costing more than the GP left is refused (no dialog, GP kept).
	// The back key goes out.
	[Fact]
	public void GrowthBoardOpensANodeForGPAndRefusesTooLittle()
	{
		var app = Play.FieldMenu();
		Play.Icon(10);
		int gp = Glb.Wk.game_system.GetGP(0);
		Host.TapUi("m_NodeObject#2");						// node 1 (the template first): STR, cost 5
		Host.TapUi("m_NodeObject#2");
		Assert.Equal(MenuID.GrowthBoard_Open, uGUIMenu.MenuID);
		Host.TapUi("m_OpenCancel");
		Host.TapUi("m_OpenSubmit");							// closed with its dialog: nothing opens
		Assert.Equal((MenuID.GrowthBoard_TOP, gp), (uGUIMenu.MenuID, Glb.Wk.game_system.GetGP(0)));
		Host.TapUi("m_NodeObject#2");
		Host.TapUi("m_NodeObject#2");
		Host.TapUi("m_OpenSubmit");
		int str = uGUIMenu.Chara[0].STR;
		Host.TapUi("m_OpenSubmit");
		Assert.Equal((gp - 5, str), (Glb.Wk.game_system.GetGP(0), uGUIMenu.Chara[0].STR));
		Host.TapUi("m_NodeObject#3");						// node 2: VIT, cost 10
		Host.TapUi("m_NodeObject#3");
		Assert.Equal(MenuID.GrowthBoard_TOP, uGUIMenu.MenuID);
		Assert.Equal(gp - 5, Glb.Wk.game_system.GetGP(0));
		Back(app, (KeyCode)27);
	}

	static gameSystem.GameLib TalkTwice()
	{
		var app = Play.Field();
		Play.Key(KeyCode.RightArrow, 21);
		EngineLoop.Step(5);
		Play.Key(KeyCode.DownArrow, 12);
		EngineLoop.Step(5);
		for (int talk = 0; talk < 2; talk++)
		{
			Play.Key(KeyCode.Return);
			Play.Key(KeyCode.Return);
			for (int i = 0; i < 10 && !Glb.Wk.game_system.Scr_lock_chk(app); i++) EngineLoop.Step(5);
			for (int i = 0; i < 10 && Glb.Wk.game_system.Scr_lock_chk(app); i++)
			{
				Play.Tap(300, Host.Texts().Count == 3 ? 640 - 526 : 320);	// the first answer's row on the choice's page
				EngineLoop.Step(30);
			}
		}
		return app;
	}

	static void Twice(float x, float y) { for (int t = 0; t < 2; t++) { Play.Tap(x, y); EngineLoop.Step(6); } }

	// Facing map 0's shopkeeper: its page tapped away, the field shop's rows are bought (shop_tbl row 1: item 2; the farm's seed
	// 23, the reborn stone 30 and the reset stone 31, 1 gold each; weapon 101, 5; ShopTests buy row 0): buy (the question's
	// first answer), the row (picked, then taken), yes; then the soft key leaves.
	static void Buy(gameSystem.GameLib app, params int[] rows)
	{
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => app.scr_hensu[301] == 1, 60));
		EngineLoop.Step(10);
		Play.Tap(480, 320);
		EngineLoop.Step(6);
		foreach (int row in rows)
		{
			Play.Tap(318, 640 - 204);
			EngineLoop.Step(6);
			Twice(row % 2 == 0 ? 282 : 672, 640 - 242 - row / 2 * 80);	// item_list_draw2 (94, 206, 376 x 72, 390 x 80 apart)
			Play.Tap(318, 640 - 204);
			EngineLoop.Step(6);
		}
		Play.Tap(30, 60);
		EngineLoop.Step(6);
		Assert.Equal(0, app.scr_hensu[301]);
	}

	static void BuySeedAndStones(gameSystem.GameLib app)
	{
		Buy(app, 1, 2, 3);
		Assert.Equal(new short[] { 1, 1, 1 }, new[] { 23, 30, 31 }.Select(i => app.scr_hensu[4932 + i]));	// ITEM_NUM_HENSU + item
	}

	// The farm (icon 2) opens once the story reaches 85 (main_menu_lock_chk): map 0's townsperson's second talk (label 11,
	// after the choice's first answer) sets it. With the shop's seed: a plot's tap lists the seeds held (items 23..32, the stones among them), the seed's tap
	// asks and yes plants it (its growth time, ueki_syuukaku_time, is 0: ripe at once); the plot's tap harvests (the effect
	// 433 ends, star2) its crop, item 36, and empties the plot.
	[Fact]
	public void FarmPlantsAndHarvestsTheShopsSeed()
	{
		var app = TalkTwice();
		Play.Key(KeyCode.UpArrow, 33);
		Play.Key(KeyCode.RightArrow, 5);
		BuySeedAndStones(app);
		Play.Menu(app);
		Play.Icon(2);
		Assert.Equal(nameof(RENTALIN.TEXT.no10329), app.menu_title);
		Play.Tap(186, 69);											// plot 0 (screen key 14)
		EngineLoop.Step(6);
		Assert.Equal(new short[] { 23, 30, 31 }, app.have_item_list.Take(app.have_item_list_max));
		Play.Tap(282, 640 - 242);
		EngineLoop.Step(6);
		Twice(318, 640 - 264);										// the question's first answer (two lines of question above it)
		Assert.Equal((23, 0), (app.scr_hensu[3401], app.scr_hensu[4932 + 23]));
		Play.Tap(186, 69);
		Assert.True(Play.StepUntil(() => app.dialogFlg != 0, 120));
		Assert.Equal(0, app.scr_hensu[3401]);
		Assert.InRange(app.scr_hensu[4932 + 36], 2, 4);
		EngineLoop.Step(30);										// the dialog takes a tap once it has shown a while
		Play.Tap(480, 320);
		EngineLoop.Step(6);
		Assert.Equal(0, app.dialogFlg);
		Assert.Equal(nameof(RENTALIN.TEXT.no10329), app.menu_title);
		Back(app);
	}

	// A reborn on the growth board with the shop's stones: node 1 opened for GP, its second press lists the stones; the reset
	// stone ends the hour the opened node waits, then the reborn stone (UP, odds 100) adds the node's STR again. Both are spent.
	[Fact]
	public void GrowthBoardRebornWithTheShopsStones()
	{
		var app = Play.Field();
		Play.Key(KeyCode.RightArrow, 21);							// to the shopkeeper (ShopTests)
		Play.Key(KeyCode.UpArrow, 21);
		Play.Key(KeyCode.RightArrow, 5);
		BuySeedAndStones(app);
		Play.Menu(app);
		Play.Icon(10);
		Host.TapUi("m_NodeObject#2");
		Host.TapUi("m_NodeObject#2");
		Host.TapUi("m_OpenSubmit");
		int str = uGUIMenu.Chara[0].STR;
		foreach (string stone in new[] { "m_RebornButtons1", "m_RebornButtons0" })
		{
			Host.TapUi("m_NodeObject#2");
			Host.TapUi("m_NodeObject#2");
			Assert.Equal(MenuID.GrowthBoard_Reborn, uGUIMenu.MenuID);
			EngineLoop.Step(2);										// its odds show a frame after it opens (RebornObject.Update)
			Host.TapUi(stone);
			EngineLoop.Step(2);
			Host.TapUi(stone);
			Assert.Equal(MenuID.GrowthBoard_TOP, uGUIMenu.MenuID);
		}
		Assert.Equal(str + 1, uGUIMenu.Chara[0].STR);
		Assert.Equal((0, 0), (app.scr_hensu[4932 + 30], app.scr_hensu[4932 + 31]));
		Back(app);
	}

	// Map 0's townsperson talked to up to its choice (page 3: its line and the two answers, rows 24 high from y 514).
	static void TownspersonsChoice(gameSystem.GameLib app)
	{
		Play.Key(KeyCode.RightArrow, 21);
		EngineLoop.Step(5);
		Play.Key(KeyCode.DownArrow, 12);
		EngineLoop.Step(5);
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.Return);
		for (int i = 0; i < 4 && Host.Texts().Count != 3; i++)
		{
			Play.Tap(480, 320);
			EngineLoop.Step(30);
		}
		Assert.Equal(3, Host.Texts().Count);
	}

	// The second answer's page (label 21: msg21_page1, its glyphs read back one by one).
	static bool SecondAnswer() => string.Concat(Host.Texts()).Contains("2no8471no847_no847pno847ano847gno847eno8471");

	// The options (the system menu's fourth button, selMnu 15) after the choice's page is tapped away.
	static void Options(gameSystem.GameLib app)
	{
		Play.Tap(480, 320);
		Assert.True(Play.StepUntil(() => !Glb.Wk.game_system.Scr_lock_chk(app), 30));
		Play.Menu(app);
		Play.Icon(8);
		Play.Tap(365, 640 - (80 + 94 + 114 + 10));
		Assert.Equal(15, app.selMnu);
		Assert.True(Play.StepUntil(() => app.joy_wait == 0));			// input held off while the screen changes
		EngineLoop.Step();
	}

	// The cursor keys (joyCnt, made by _key_make from the arrows): Down moves the choice to its second answer, which
	// Return takes (the first key after a touch only wakes the keys); on the options Right turns the touch particle on
	// (row 0, sys_save[46]), Down goes to the pad's row and Left steps its value back round to 6.
	[Fact]
	public void ArrowKeysMoveTheChoiceAndTheOptionsCursors()
	{
		var app = Play.Field();
		TownspersonsChoice(app);
		Play.Key(KeyCode.DownArrow);
		Assert.Equal(1, app.sel_idx);
		for (int i = 0; i < 3 && !SecondAnswer(); i++)
		{
			Play.Key(KeyCode.Return);
			EngineLoop.Step(5);
		}
		Assert.True(SecondAnswer());
		Options(app);
		Play.Key(KeyCode.RightArrow);
		Assert.Equal(1, app.sys_save[gameSystem.KEY_DIR_MENU]);
		Play.Key(KeyCode.DownArrow);
		Play.Key(KeyCode.LeftArrow);
		Assert.Equal(1, app.sys_save[gameSystem.KEY_DIR_MENU]);
		Assert.Equal(6, app.sys_save[0x1c]);
		Assert.Empty(EngineLoop.Errors);
	}

	// Taps: one on the second answer's own line (y 538) takes it; on the
	// options a tap on the row taken steps its value, so the touch particle comes on and a tap then makes one.
	[Fact]
	public void TapsTakeTheChoicesSecondRowAndTurnTheTouchParticleOn()
	{
		var app = Play.Field();
		TownspersonsChoice(app);
		Play.Tap(300, 640 - 545);
		Assert.True(Play.StepUntil(SecondAnswer, 30));
		Assert.Equal(0, app.scr_flg[1000]);
		Options(app);
		Play.Tap(480, 640 - 140);
		Assert.Equal(1, app.sys_save[gameSystem.KEY_DIR_MENU]);
		int made = EngineLoop.AllComponents.Count(c => c is Particle);
		Play.Tap(480, 640 - 320);
		Assert.True(EngineLoop.AllComponents.Count(c => c is Particle) > made);
		Assert.Empty(EngineLoop.Errors);
	}

	// An icon no screen is joined to (7), one the code locks in a new game (2, the farm, until scr_hensu[20] is 85:
	// main_menu_lock_chk) and the points shop (11) on this unverified install are refused: the field menu stays.
	[Fact]
	public void IconsWithoutAScreenOrLockedAreRefused()
	{
		var app = Play.FieldMenu();
		string menu = app.menu_title;
		foreach (int icon in new[] { 7, 2, 11 })
		{
			Play.Icon(icon);
			Assert.Equal(menu, app.menu_title);
			Assert.Equal(icon, app.selMnu);
		}
		Assert.Equal(0, app.kakin_shop_flg);
		Play.Key(KeyCode.Menu);
		Assert.Equal(0, app.mnuFlg);
		Assert.Empty(EngineLoop.Errors);
	}
}
