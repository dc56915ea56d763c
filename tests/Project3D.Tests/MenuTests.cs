using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using uGUI;

// The field menu as a player reaches it from the program's start (Play.NewGame: the title, the name entry, the field):
// the menu key opens it and, in a menu, steps back; an icon opens on its second tap (the first picks it). The uGUI
// screens' parts are tapped by name (their prefabs, whose layout would place the parts, are engine assets the project
// lacks: uGUI.PrefabParts builds them blank).
public class MenuTests
{
	// A new game on the field, its opening message read (a tap a page), then the field menu on the menu key, its icons
	// gathered (menu_act_time).
	static gameSystem.GameLib FieldMenu()
	{
		var app = Play.NewGame();
		Assert.True(Play.StepUntil(() => Host.Texts().Count > 0, 120));
		for (int i = 0; i < 10 && Host.Texts().Count > 0; i++)
		{
			Play.Tap(480, 320);
			EngineLoop.Step(20);
		}
		Play.Key(KeyCode.Menu);
		Assert.True(Play.StepUntil(() => app.mnuFlg != 0 && app.menu_act_time == 0));
		return app;
	}

	// Two taps on icon i (menu_main_draw: screen key 14 + i, 140 x 100 from cel_ofsz_tbl's place under the window's top 0x50).
	static void Icon(int i)
	{
		int[] at = { 110, 44, 238, 24, 368, 24, 496, 24, 624, 24, 752, 44, 110, 194, 238, 214, 368, 214, 496, 214, 624, 214, 752, 194 };
		for (int t = 0; t < 2; t++)
		{
			Play.Tap(at[i * 2] + 49, 640 - (0x50 + at[i * 2 + 1] + 50));
			EngineLoop.Step(5);
		}
	}

	// The screen on show: the uGUI one, else the title the drawn one set (a text slot, whose placeholder is its name).
	static string Screen(gameSystem.GameLib app) => uGUIMenu.ActiveFlag ? uGUIMenu.MenuID.ToString() : app.menu_title;

	// Back with the menu key from the screen on show to the field menu (a frame of the closed screen after it), and with
	// the next one out to the field.
	static void Back(gameSystem.GameLib app)
	{
		Play.Key(KeyCode.Menu);
		Assert.False(uGUIMenu.ActiveFlag);
		Assert.NotEqual(0, app.mnuFlg);
		Play.Key(KeyCode.Menu);
		Assert.Equal(0, app.mnuFlg);
		Assert.Empty(EngineLoop.Errors);
	}

	// (icon 9, the save, is SaveTests'.)
	public static IEnumerable<object[]> Screens => new[]
	{
		new object[] { 1, nameof(RENTALIN.TEXT.no10112) },		// skills
		new object[] { 6, nameof(RENTALIN.TEXT.no10152) },		// tactics
	};

	[Theory, MemberData(nameof(Screens))]
	public void IconOpensItsScreenAndTheMenuKeyGoesBack(int icon, string screen)
	{
		var app = FieldMenu();
		Icon(icon);
		Assert.Equal(screen, Screen(app));
		Back(app);
	}

	// The system menu's five buttons (menu_sys_draw: screen keys 14..18, three on a row and two 90 further right below)
	// open help, monster book, history, options (selMnu 12 + button) and the quit dialog; the menu key goes back to it.
	[Fact]
	public void SystemMenuOpensEachButtonAndGoesBack()
	{
		var app = FieldMenu();
		Icon(8);
		Assert.Equal(nameof(RENTALIN.TEXT.no10200), app.menu_title);
		for (int i = 0; i < 5; i++)
		{
			Play.Tap(275 + i % 3 * 170 + i / 3 * 90, 640 - (80 + 94 + i / 3 * 114 + 10));
			Assert.True(i < 4 ? app.selMnu == 12 + i : app.genCnt == 1);
			EngineLoop.Step(5);
			Play.Key(KeyCode.Menu);
			Assert.Equal(8, app.selMnu);
			Assert.Equal(0, app.genCnt);
		}
		Back(app);
	}

	// Equipment (icon 5): the weapon slot lists the weapon map 0's opening gives after "nothing"; the second tap on it
	// equips it and the member's attack rises by the weapon's.
	[Fact]
	public void EquipmentEquipsAWeaponAndTheAttackRises()
	{
		var app = FieldMenu();
		Icon(5);
		int atk = uGUIMenu.Chara[0].ATK;
		Host.TapUi("Buttons0");
		Assert.Equal(MenuID.Soubi_Wep, uGUIMenu.MenuID);
		Host.TapUi("m_WeaponButtons1");
		Host.TapUi("m_WeaponButtons1");
		Assert.Equal(MenuID.Soubi_TOP, uGUIMenu.MenuID);
		Assert.True(uGUIMenu.Chara[0].ATK > atk);
		Back(app);
	}

	// Growth board (icon 10, member 0's board from map 0's opening): a node opens on its second tap and the dialog's
	// submit for its cost in GP; a node costing more than the GP left is refused (no dialog, GP kept).
	[Fact]
	public void GrowthBoardOpensANodeForGPAndRefusesTooLittle()
	{
		var app = FieldMenu();
		Icon(10);
		int gp = Glb.Wk.game_system.GetGP(0);
		Host.TapUi("m_NodeObject#2");						// node 1 (the template first): STR, cost 5
		Host.TapUi("m_NodeObject#2");
		Assert.Equal(MenuID.GrowthBoard_Open, uGUIMenu.MenuID);
		Host.TapUi("m_OpenSubmit");
		Assert.Equal(gp - 5, Glb.Wk.game_system.GetGP(0));
		Host.TapUi("m_NodeObject#3");						// node 2: VIT, cost 10
		Host.TapUi("m_NodeObject#3");
		Assert.Equal(MenuID.GrowthBoard_TOP, uGUIMenu.MenuID);
		Assert.Equal(gp - 5, Glb.Wk.game_system.GetGP(0));
		Back(app);
	}

	// The farm (icon 2) opens once the story reaches 85 (main_menu_lock_chk): map 0's townsperson's second talk (label 11,
	// after the choice's first answer) sets it.
	[Fact]
	public void FarmOpensAfterTheTownspersonsSecondTalk()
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
		Play.Key(KeyCode.Menu);
		Assert.True(Play.StepUntil(() => app.mnuFlg != 0 && app.menu_act_time == 0));
		Icon(2);
		Assert.Equal(nameof(RENTALIN.TEXT.no10329), app.menu_title);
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
		Play.Key(KeyCode.Menu);
		Assert.True(Play.StepUntil(() => app.mnuFlg != 0 && app.menu_act_time == 0));
		Icon(8);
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

	// Taps: one on the second answer's own line (y 538, over the first row's widened zone before) takes it; on the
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

	// An icon no screen is joined to (0) and one the code locks in a new game (2, the farm, until scr_hensu[20] is 85:
	// main_menu_lock_chk) are refused: the field menu stays.
	[Fact]
	public void IconsWithoutAScreenOrLockedAreRefused()
	{
		var app = FieldMenu();
		string menu = app.menu_title;
		foreach (int icon in new[] { 0, 2 })
		{
			Icon(icon);
			Assert.Equal(menu, app.menu_title);
			Assert.Equal(icon, app.selMnu);
		}
		Play.Key(KeyCode.Menu);
		Assert.Equal(0, app.mnuFlg);
		Assert.Empty(EngineLoop.Errors);
	}
}
