// The steps every test takes from the program's start, as a user takes them: the scene the host builds
// (Host.BuildScene), frames stepped by the engine's loop, taps and keys through the engine's input.
using System;
using UnityEngine;
using Xunit;

public static class Play
{
	public static gameSystem.GameLib App => Glb.Wk.game_system.gameLibWork;

	public static bool StepUntil(Func<bool> done, int frames = 60)
	{
		for (int f = 0; f < frames && !done(); f++) EngineLoop.Step();
		return done();
	}

	public static void Tap(float x, float y)
	{
		InputFeed.TouchDown(0, new Vector2(x, y));
		EngineLoop.Step();
		InputFeed.TouchUp(0);
		EngineLoop.Step();
	}

	public static void Key(KeyCode key, int frames = 1)
	{
		InputFeed.PressKey(key);
		EngineLoop.Step(frames);
		InputFeed.ReleaseKey(key);
		EngineLoop.Step();
	}

	// The boot up to the title (6) whose draw has begun (GSYS shows black frames of its own while images load).
	public static gameSystem.GameLib Title()
	{
		Host.BuildScene();
		EngineLoop.Step();
		Assert.True(StepUntil(() => Host.Phase == 6));
		int logo = App.logo_cnt;
		Assert.True(StepUntil(() => App.logo_cnt > logo));
		return App;
	}

	// A new game: title, two taps, NAME typed and accepted twice (key 21): the field (13) once map 0 is read.
	public static gameSystem.GameLib NewGame(string name = "Aria")
	{
		var app = Title();
		EngineLoop.Step(5);
		Tap(480, 320);
		EngineLoop.Step(5);
		Tap(480, 320);
		EngineLoop.Step();
		Name(name);
		Assert.True(StepUntil(() => Host.Phase == gameSystem.KEY_DIR_SC_DN && Glb.Wk.game_system.coroutine_pha == 0));
		return app;
	}

	// On the name entry (39): NAME typed into the field (shown a frame after the entry opens), the accept button (key 21)
	// and the confirmation's tapped.
	public static void Name(string name)
	{
		Assert.Equal(gameSystem.KEY_DIR_25, Host.Phase);
		EngineLoop.Step(2);
		Host.TypeName(name);
		EngineLoop.Step(10);
		Tap(279, 296);
		EngineLoop.Step(10);
		Tap(279, 300);
	}

	// A new game on the field with its opening message read (a tap a page) until no event holds the player.
	public static gameSystem.GameLib Field()
	{
		var app = NewGame();
		Assert.True(StepUntil(() => Host.Texts().Count > 0, 120));
		for (int i = 0; i < 10 && Glb.Wk.game_system.Scr_lock_chk(app); i++)
		{
			Tap(480, 320);
			EngineLoop.Step(20);
		}
		Assert.False(Glb.Wk.game_system.Scr_lock_chk(app));
		return app;
	}

	// Steps until map MAP is read and its player stands on the field.
	public static bool MapRead(gameSystem.GameLib app, int map)
	{
		return StepUntil(() => app.scr_hensu[299] == map && Glb.Wk.game_system.coroutine_pha == 0 && Project3D.FieldManager.Player != null, 200);
	}

	// The field (Field), then the field menu (Menu).
	public static gameSystem.GameLib FieldMenu()
	{
		var app = Field();
		Menu(app);
		return app;
	}

	// The field menu on the menu key, its icons in place (menu_act_time).
	public static void Menu(gameSystem.GameLib app)
	{
		Key(KeyCode.Menu);
		Assert.True(StepUntil(() => app.mnuFlg != 0 && app.menu_act_time == 0));
	}

	// Two taps on the field menu's icon i (menu_main_draw: screen key 14 + i, 140 x 100 from cel_ofsz_tbl's place under 0x50).
	public static void Icon(int i)
	{
		int[] at = { 110, 44, 238, 24, 368, 24, 496, 24, 624, 24, 752, 44, 110, 194, 238, 214, 368, 214, 496, 214, 624, 214, 752, 194 };
		for (int t = 0; t < 2; t++)
		{
			Tap(at[i * 2] + 49, 640 - (0x50 + at[i * 2 + 1] + 50));
			EngineLoop.Step(5);
		}
	}
}
