// The program started as the host starts it (Host.BuildScene: the scene GSYS looks up, Awake/Start, focus), then
// stepped frame by frame with the engine's input: the boot reaches the title, whose handler draws (logo_cnt counts)
// and a tap moves on; the back button opens the quit dialog and a second press closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	const KeyCode Back = (KeyCode)27;

	[Fact]
	public void TitleRunsAndATapMovesOn()
	{
		var app = Play.Title();

		// The title's picture (2), version (3) and the logo's sheet, blank images named after their slots.
		EngineLoop.Step();
		Assert.Subset(new HashSet<string> { "no1631", "no1632", "no164123" }, new HashSet<string>(Host.Images()));

		// Phase 6: draw_title brings the logo in (logo_cnt counts up) and nothing moves on by itself.
		int logo = app.logo_cnt;
		EngineLoop.Step(5);
		Assert.Equal(6, Host.Phase);
		Assert.True(app.logo_cnt > logo);

		// A tap on the screen key (key 14), here by a finger of id 1, skips the logo: the title waits for a tap (7).
		InputFeed.TouchDown(1, new Vector2(480, 320));
		EngineLoop.Step();
		InputFeed.TouchUp(1);
		EngineLoop.Step();
		Assert.Equal(7, Host.Phase);
		Assert.Equal(-1, app.logo_cnt);
		EngineLoop.Step(5);
		Assert.Equal(7, Host.Phase);

		// The next tap leaves the title with its sound on "SEObject": the name entry (39) or, with a save on the device,
		// the save list (25).
		Play.Tap(480, 320);
		EngineLoop.Step();
		Assert.Contains(Host.Phase, new[] { gameSystem.KEY_DIR_25, gameSystem.KEY_DIR_11 });
		Assert.Contains("se025", Velroren.SndDrv.audio_se.oneShots.Select(c => c.name));
		Assert.Empty(EngineLoop.Errors);
	}

	// A new game's name entry (39): an emptied field is refused (the hero has no name yet to fall back to); the name typed
	// into the field (Host.TypeName), then the accept button (key 21) and the confirmation's (key 21) tapped: the game goes
	// to the field (13) and the map read puts map 0 on the field's map.
	[Fact]
	public void NameEntryLeadsIntoTheField()
	{
		var app = Play.Title();
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step(5);
		Play.Tap(480, 320);
		EngineLoop.Step();
		Assert.Equal(gameSystem.KEY_DIR_25, Host.Phase);
		EngineLoop.Step(2);
		Host.TypeName("");
		EngineLoop.Step(10);
		Play.Tap(279, 296);
		Assert.Equal(0, app.selGrp);							// still editing, no confirmation
		Host.TypeName("Aria");
		EngineLoop.Step(10);
		Play.Tap(279, 296);
		Assert.Equal(1, app.selGrp);							// the confirmation
		EngineLoop.Step(10);
		Play.Tap(279, 300);
		Assert.Equal(gameSystem.KEY_DIR_SC_DN, Host.Phase);
		Assert.Equal("Aria", Glb.Wk.game_system.GetCharaName(0));
		Assert.True(Play.StepUntil(() => app.fldNum == 0 && Glb.Wk.game_system.coroutine_pha == 0));
		Assert.Same(Project3D.FieldManager.CurrentMap, Project3D.FieldManager.MapObject.MapData);
		Assert.Equal("field00", Project3D.FieldManager.CurrentMap.name);
		EngineLoop.Step(300);
		Assert.Equal(gameSystem.KEY_DIR_SC_DN, Host.Phase);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void BackOpensTheQuitDialogAndASecondPressClosesIt()
	{
		var app = Play.Title();
		EngineLoop.Step(3);
		Assert.Equal(0, app.game_end_flg);

		// First press: onKeyEventBack sets 1, paint darkens the frame (2), the dialog opens (3). The title stands still.
		Play.Key(Back);
		Assert.Equal(3, app.game_end_flg);
		Assert.Equal(new[] { "menu_sel_str_tbl4_0", "menu_sel_ans_str_tbl4_0  menu_sel_ans_str_tbl4_1" }, Host.Texts());	// its question, yes and no
		int logo = app.logo_cnt;
		EngineLoop.Step(5);
		Assert.Equal(3, app.game_end_flg);
		Assert.Equal(logo, app.logo_cnt);
		Assert.Equal(6, Host.Phase);

		// Second press: cancelled (4) and closed (0); the title goes on, its logo comes in to its end and the title
		// waits for a tap (7); the game does not quit.
		Play.Key(Back);
		Assert.Equal(0, app.game_end_flg);
		EngineLoop.Step(5);
		Assert.True(app.logo_cnt > logo);
		Assert.Equal(6, Host.Phase);
		Assert.True(Play.StepUntil(() => Host.Phase == 7, 100));
		Assert.False(EngineLoop.QuitRequested);
		Assert.Empty(EngineLoop.Errors);
	}
}
