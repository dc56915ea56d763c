// Save and load from the program's start: the field menu's save (icon 9) writes a slot, a new scene of the program on
// the same device lists it on the title's save list (name, play time) and loads it back into the field.
using System.IO;
using Project3D;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// Screen pixels (origin bottom left) of the field menu's icon 9, of save list row N and of the confirmation's "yes".
	static void Icon9() => Play.Tap(545, 296);
	static void Row(int n) => Play.Tap(480, 518 - n * 92);
	static void Yes() => Play.Tap(318, 406);

	// A new scene of the program on the same device: the title, its two taps, and the save list it shows.
	static gameSystem.GameLib SaveList()
	{
		var app = Play.Title();
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step(5);
		return app;
	}

	[Fact]
	public void SavedInTheFieldMenuLoadsFromTheTitleOfANewScene()
	{
		var app = Play.NewGame("Aria");
		// The opening's message (its script runs while scr_hensu[0] is set): a tap a page until the player is free.
		Assert.True(Play.StepUntil(() => app.scr_msg_wait != 0, 90));
		for (int i = 0; i < 5 && (app.scr_msg_wait != 0 || app.scr_hensu[0] != 0); i++)
		{
			EngineLoop.Step(30);
			Play.Tap(480, 320);
			EngineLoop.Step(10);
		}
		Assert.True(app.scr_msg_wait == 0 && app.scr_hensu[0] == 0);
		Play.Key(KeyCode.RightArrow, 36);
		EngineLoop.Step(60);
		Play.Key(KeyCode.DownArrow, 2);							// turned down (180 degrees)
		EngineLoop.Step(30);
		Vector3 place = FieldManager.PlayerCellPos;
		float facing = FieldManager.ObjectAngleGet(app.plyIdx);
		var symbol = (app.emy_chr_img[0], app.emy_pos_lv[0]);		// the map's symbol, slot 0 of the 16 saved
		Assert.NotEqual(2f, place.x);								// walked off the place the map gives a new game
		Save(0);
		string dir = Application.persistentDataPath;
		Assert.Equal(62312, new FileInfo(Path.Combine(dir, "no14262.bmp")).Length);		// slot 0, a file of its own
		Assert.Equal(256, new FileInfo(Path.Combine(dir, "no14260.bmp")).Length);		// the system record
		// The quick slot (3, the list's last row) is damaged: cut short.
		string quick = Path.Combine(dir, "no14265.bmp");
		File.WriteAllBytes(quick, File.ReadAllBytes(quick)[..1000]);

		app = SaveList();
		Assert.Equal(gameSystem.KEY_DIR_11, Host.Phase);
		Assert.Contains(Host.Texts(), t => t.StartsWith("1  Aria  1  0:  00"));
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, System.Array.ConvertAll(app.sav_tmp_dat, d => d[0]));
		// Back on the list goes back to the title, not to the quit dialog; the next tap opens the list again.
		Play.Key((KeyCode)27);
		EngineLoop.Step(2);
		Assert.Equal(7, Host.Phase);
		Assert.Equal(0, app.game_end_flg);
		Play.Tap(480, 320);
		EngineLoop.Step(5);
		Assert.Equal(gameSystem.KEY_DIR_11, Host.Phase);

		Row(0);
		Yes();
		Assert.True(Play.StepUntil(() => FieldManager.Player != null && Glb.Wk.game_system.coroutine_pha == 0, 120));
		EngineLoop.Step(5);
		Assert.Equal(0, app.scr_hensu[299]);
		Assert.Equal(place, (Vector3)FieldManager.PlayerCellPos);
		Assert.Equal((180f, facing), (facing, FieldManager.ObjectAngleGet(app.plyIdx)));
		Assert.Equal(symbol, (app.emy_chr_img[0], app.emy_pos_lv[0]));
		Assert.Equal("Aria", Glb.Wk.game_system.GetCharaName(0));
		Assert.Empty(EngineLoop.Errors);
	}

	// The field menu's save (icon 9): row n picked and taken, yes.
	static void Save(int n)
	{
		Play.Key(KeyCode.Menu);
		EngineLoop.Step(10);
		Icon9();
		Icon9();
		EngineLoop.Step(5);
		Row(n);
		Row(n);
		Yes();
	}

	// The same after the opening's message read (a tap a page).
	static void SaveIn(int n)
	{
		Assert.True(Play.StepUntil(() => Host.Texts().Count > 0, 120));
		for (int i = 0; i < 10 && Host.Texts().Count > 0; i++)
		{
			Play.Tap(480, 320);
			EngineLoop.Step(20);
		}
		Save(n);
	}

	// With a save on the device the title's save list starts a new game on an empty row (its confirmation, then the name
	// entry); that game is saved in the other slot, and the next start lists both and loads the new one.
	[Fact]
	public void ANewGameFromTheSaveListIsSavedInAnotherSlotAndBothLoad()
	{
		Play.NewGame("Aria");
		SaveIn(0);
		SaveList();
		Row(1);
		Row(1);
		Yes();
		EngineLoop.Step();
		Play.Name("Bea");
		Assert.Equal(gameSystem.KEY_DIR_SC_DN, Host.Phase);
		SaveIn(1);

		SaveList();
		Assert.Contains(Host.Texts(), t => t.StartsWith("1  Aria"));
		Assert.Contains(Host.Texts(), t => t.StartsWith("2  Bea"));
		Row(1);
		Yes();
		Assert.True(Play.StepUntil(() => FieldManager.Player != null && Glb.Wk.game_system.coroutine_pha == 0, 120));
		Assert.Equal("Bea", Glb.Wk.game_system.GetCharaName(0));
		Assert.Empty(EngineLoop.Errors);
	}

	// Back from the save screen (the menu key) the field menu has its own title again, not the save screen's.
	[Fact]
	public void TheFieldMenuHasItsTitleBackAfterTheSaveScreen()
	{
		var app = Play.FieldMenu();
		string menu = app.menu_title;
		Icon9();
		Icon9();
		Assert.Equal(nameof(RENTALIN.TEXT.no9781), app.menu_title);
		Play.Key(KeyCode.Menu);
		Assert.Equal(menu, Host.Texts()[0]);
		Assert.Empty(EngineLoop.Errors);
	}

	// The new game's opening (system event 4 that iniMesFlg starts once), skipped by the back key, gives its gold, GP and
	// weapon once: a warp to map 1 and back, then the save loaded on the title, read map 0 again with no opening and the
	// gifts as they were.
	[Fact]
	public void TheOpeningsGiftsComeOnceAcrossAWarpAndALoad()
	{
		var app = Play.NewGame();
		var gs = Glb.Wk.game_system;
		Assert.True(Play.StepUntil(() => app.scr_msg_idx != -1, 120));
		EngineLoop.Step(10);
		Play.Key((KeyCode)27);
		Assert.True(Play.StepUntil(() => !gs.Scr_lock_chk(app), 10));
		(int, int, int) Gifts() => (app.scr_hensu[308], gs.GetGP(0), System.Linq.Enumerable.Count(gs.GetHaveWeapons(0)));	// weapons: "nothing" and the opening's
		Assert.Equal((15, 10, 2), Gifts());
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 1));
		Play.Key(KeyCode.RightArrow, 30);
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 0));
		Assert.False(Play.StepUntil(() => app.scr_msg_idx != -1, 60));
		Assert.Equal((15, 10, 2), Gifts());
		Save(0);

		app = SaveList();
		gs = Glb.Wk.game_system;
		Row(0);
		Yes();
		Assert.True(Play.MapRead(app, 0));
		Assert.False(Play.StepUntil(() => app.scr_msg_idx != -1, 60));
		Assert.Equal((15, 10, 2), Gifts());
		Assert.Empty(EngineLoop.Errors);
	}
}
