// The field jobs from the program's start (Play.Field: a new game on map 0, field00, its opening message read), driven by
// the program's own input: arrow keys walk, B jumps, Return talks (the first key after a touch only wakes the keys,
// icade_btn_on_cnt), taps move a message's pages and pick a choice's row. The player starts at (2, 0, 4).
using System.Linq;
using Project3D;
using UnityEngine;
using Xunit;

public class FieldTests
{
	// The scene the host builds (Host.BuildScene); the first frame runs GSYS.Start.
	internal static GSYS GameScene()
	{
		GSYS gsys = Host.BuildScene();
		EngineLoop.Step();
		return gsys;
	}

	static PlayerObject Walk(KeyCode key, int frames)
	{
		Play.Key(key, frames);
		EngineLoop.Step(5);
		return FieldManager.Player;
	}

	[Fact]
	public void ArrowsWalkThePlayerToTheTileWall()
	{
		Play.Field();
		var player = Walk(KeyCode.RightArrow, 60);

		// The wall between the areas is the column x = 7 (face at 6.5); the player's half width is 0.26.
		Assert.InRange(player.X, 6.2f, 6.25f);
		Assert.InRange(player.Z, 3.99f, 4.01f);
		Assert.InRange(player.Y, -0.01f, 0.01f);
		Assert.Empty(EngineLoop.Errors);
	}

	// The engine keeps no check of the map's bounds: past a floor's last cell the player would step off and fall for
	// good (no ground, so no steering and no menu). Field00's outer cells are walls: the player stops at their face.
	[Fact]
	public void WalkingUpStopsAtTheMapsEdgeAndTheMenuStillOpens()
	{
		var app = Play.Field();
		var player = Walk(KeyCode.UpArrow, 60);

		Assert.InRange(player.Z, 6.2f, 6.25f);
		Assert.True(player.isGround);
		Play.Key(KeyCode.Menu);
		Assert.True(Play.StepUntil(() => app.mnuFlg != 0));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ThePlayerStopsAtTheFaceOfABox()
	{
		Play.Field();
		// No map data of the project places a box (no image of gchr_model_make gives ObjectID.PushBox): one is put at
		// (4, 4) with the call gchr_model_make makes for a field object with a box (x, the map's row 3, half size 0.5).
		FieldManager.CreateObject(20, 0, ObjectID.PushBox, MapGimmickID.None, new Vector3(4f, 9999f, 3f), 0f, Vector3.one * 0.5f, Vector3.one, 0f, -1, false, (int)ShadowType.NoShadow, 0, new float[1]);
		var player = Walk(KeyCode.RightArrow, 40);

		Assert.InRange(player.X, 3.2f, 3.25f);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TheJumpKeyLiftsThePlayerOntoTheStep()
	{
		Play.Field();
		Walk(KeyCode.UpArrow, 21);
		InputFeed.PressKey(KeyCode.RightArrow);
		EngineLoop.Step(2);
		Play.Key(KeyCode.B);
		float top = 0f;
		for (int i = 0; i < 25; i++)
		{
			EngineLoop.Step();
			top = System.Math.Max(top, FieldManager.Player.Y);
		}
		InputFeed.ReleaseKey(KeyCode.RightArrow);
		EngineLoop.Step(5);

		// The step at (3, 6) is one block high: the arc rises above it and lands on its top (walking, the player stops at
		// its face, x 2.24).
		var player = FieldManager.Player;
		Assert.True(top > 1.01f);
		Assert.InRange(player.Y, 0.99f, 1.01f);
		Assert.InRange(player.X, 2.6f, 3.4f);
		Assert.Empty(EngineLoop.Errors);
	}

	// Map 0's script: the townsperson (character 2, at (4, 2)) talks two pages and asks; the first answer sets flag
	// 1000, which shows its line and makes character 4 appear; the next talk to it gives the other line.
	[Fact]
	public void TalkShowsTheMessageTheChoiceSetsTheFlagAndTheNextTalkDiffers()
	{
		var app = Play.Field();
		Walk(KeyCode.RightArrow, 21);
		Walk(KeyCode.DownArrow, 12);
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => string.Concat(Host.Texts()).Contains("1no8470no847_no847pno847ano847gno847eno8471"), 60));
		Play.Tap(480, 320);
		EngineLoop.Step(30);
		Play.Tap(480, 320);
		EngineLoop.Step(30);
		Assert.Equal(3, Host.Texts().Count);				// page 3: its line and the two answers
		Play.Tap(480, 320);								// not on a row: nothing changes
		EngineLoop.Step(5);
		Assert.Equal(3, Host.Texts().Count);
		Assert.Equal(0, app.scr_flg[1000]);
		Assert.DoesNotContain(4, FieldManager.Objects.Select(o => o.Key));

		Play.Tap(300, 640 - 526);							// the first answer's row (y 514, 24 high)
		Assert.True(Play.StepUntil(() => string.Concat(Host.Texts()).Contains("2no8470no847_no847pno847ano847gno847eno8471"), 30));
		Assert.Equal(1, app.scr_flg[1000]);
		Play.Tap(480, 320);
		Assert.True(Play.StepUntil(() => FieldManager.Objects.Any(o => o.Key == 4 && o.gameObject.activeSelf), 30));

		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => string.Concat(Host.Texts()).Contains("1no8471no847_no847pno847ano847gno847eno8471"), 60));
		Assert.Empty(EngineLoop.Errors);
	}
}
