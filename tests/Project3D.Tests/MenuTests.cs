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

	public static IEnumerable<object[]> Screens => new[]
	{
		new object[] { 1, nameof(RENTALIN.TEXT.no10112) },		// skills
		new object[] { 5, "Soubi_TOP" },				// equipment
		new object[] { 6, nameof(RENTALIN.TEXT.no10152) },		// tactics
		new object[] { 8, nameof(RENTALIN.TEXT.no10200) },		// system
	};

	[Theory, MemberData(nameof(Screens))]
	public void IconOpensItsScreenAndTheMenuKeyGoesBack(int icon, string screen)
	{
		var app = FieldMenu();
		Icon(icon);
		Assert.Equal(screen, Screen(app));
		Play.Key(KeyCode.Menu);								// back to the field menu (a frame of the closed screen after it)
		Assert.False(uGUIMenu.ActiveFlag);
		Assert.NotEqual(screen, app.menu_title);
		Assert.NotEqual(0, app.mnuFlg);
		Play.Key(KeyCode.Menu);								// and out to the field
		Assert.Equal(0, app.mnuFlg);
		Assert.Empty(EngineLoop.Errors);
	}
	// The system menu's buttons (menu_sys_draw: five, screen keys 14..18) open its screens on a tap: button 3 its options
	// (selMnu 12 + button); the menu key goes back to the system menu (selMnu 8), whose buttons take taps again.
	[Fact]
	public void SystemMenuOpensItsOptionsAndGoesBack()
	{
		var app = FieldMenu();
		Icon(8);
		Play.Tap(362, 640 - 290);								// button 3: x 270 + 90, y 80 + 94 + 114 (a 4 x 4 plain pattern)
		Assert.Equal(15, app.selMnu);
		EngineLoop.Step(5);
		Play.Key(KeyCode.Menu);
		Assert.Equal(8, app.selMnu);
		Play.Tap(272, 640 - 176);								// button 0, the help: x 270, y 80 + 94
		Assert.Equal(12, app.selMnu);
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

	// The name entry of a new game refuses an emptied field (the hero has no name yet to fall back to).
	[Fact]
	public void NameEntryRefusesAnEmptyName()
	{
		var app = Play.Title();
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step();
		Host.TypeName("");
		EngineLoop.Step(10);
		Play.Tap(279, 296);										// the accept button (key 21)
		Assert.Equal(0, app.selGrp);							// still editing, no confirmation
		Assert.Equal(gameSystem.KEY_DIR_25, Host.Phase);
	}

	// gatya_play's display of a multi-draw: the opening effect 266, then each item's effect (267 + rarity) in its place,
	// then the end.
	[Fact]
	public void GachaDisplayPlaysEveryItemToTheEnd()
	{
		var app = Play.Title();
		var gacha = Gatya.Object.Init(480, 320, 266);
		foreach (int rarity in new[] { 1, 3, 2 }) gacha.SetItemList(new Gatya.Item(rarity, 100 + rarity));
		gacha.StartAnimation();
		gacha.StartAnimation();
		(int, int)[] Effects() => app.draw_2d_req_efe_tbl.Where(e => e[0] != -1).Select(e => (e[0], e[1])).ToArray();

		EngineLoop.Step(60);									// 2 s: the opening only
		Assert.Equal(new[] { (266, 480) }, Effects());
		Assert.False(gacha.endFlag);
		EngineLoop.Step(100);									// 3 s, 3 x 0.1 s and 1.6 s later
		Assert.Equal(new[] { (266, 480), (268, 480), (270, 556), (269, 404) }, Effects());
		Assert.True(gacha.endAnimation);
		Assert.True(gacha.endFlag);
	}
}
