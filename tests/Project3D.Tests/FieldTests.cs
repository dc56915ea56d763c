// The field jobs from the program's start (Play.Field: a new game on map 0, field00, its opening message read), driven by
// the program's own input: arrow keys walk, B jumps, Return talks (the first key after a touch only wakes the keys,
// icade_btn_on_cnt), taps move a message's pages and pick a choice's row. The player starts at (2, 1, 4): the floor's top is at height 1.
using System.Linq;
using Project3D;
using UnityEngine;
using Xunit;

public class FieldTests
{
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
		Assert.InRange(player.Y, 0.99f, 1.01f);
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

	// B with an arrow held jumps up to two cells along it (PlayerObject.GetJumpPos), onto ground level with the feet or one
	// block higher; the floor's top is at height 1, where the landing's ground search (FieldManager.GetNextGround) looks.
	static float Jump(KeyCode arrow)
	{
		InputFeed.PressKey(arrow);
		EngineLoop.Step(2);
		Play.Key(KeyCode.B);
		InputFeed.ReleaseKey(arrow);
		float top = 0f;
		for (int i = 0; i < 30; i++)
		{
			EngineLoop.Step();
			top = System.Math.Max(top, FieldManager.Player.Y);
		}
		return top;
	}

	[Fact]
	public void TheJumpKeyLiftsThePlayerOntoTheStepAndCarriesItForward()
	{
		Play.Field();
		Walk(KeyCode.UpArrow, 21);
		float top = Jump(KeyCode.RightArrow);

		// The step at (3, 6) is one block high: the arc rises above it and lands on its top (walking, the player stops at
		// its face, x 2.24).
		var player = FieldManager.Player;
		Assert.True(top > 2.01f);
		Assert.InRange(player.Y, 1.99f, 2.01f);
		Assert.InRange(player.X, 2.6f, 3.4f);

		// Off the step down onto the floor, two cells; along the floor two cells; at the wall column (x 7) one cell only.
		Jump(KeyCode.DownArrow);
		Assert.Equal(new Vector3(3f, 1f, 4f), player.transform.position);
		Jump(KeyCode.RightArrow);
		Assert.Equal(new Vector3(5f, 1f, 4f), player.transform.position);
		Jump(KeyCode.RightArrow);
		Assert.Equal(new Vector3(6f, 1f, 4f), player.transform.position);

		// Toward map 0's warp at (2, 1) (FieldManager.IsHitWarp): the jump lands before it, and the map stays.
		Walk(KeyCode.LeftArrow, 40);
		Walk(KeyCode.DownArrow, 10);
		Jump(KeyCode.DownArrow);
		Assert.Equal(new Vector3(2f, 1f, 2f), player.transform.position);
		Assert.Equal(0, Play.App.scr_hensu[299]);
		Assert.Empty(EngineLoop.Errors);
	}

	// Map 0's script: the townsperson (character 5, at (4, 2)) talks two pages and asks; the first answer sets flag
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

	// The message history (rireki_ctrl on L, pad button 9: hp_history_btn_chk(1)) while a page runs: three talks answered
	// no (the second answer, label 21, sets no flag, so the talk starts again; the first skipped to its question) fill it past a screen; in the fourth, after
	// two pages, it opens at its bottom on those pages, a tap on its bar scrolls it to the top, the menu key closes it (again
	// after a second opening) and the talk goes on. With no message running the key opens nothing.
	[Fact]
	public void TheHistoryKeyShowsThePagesReadScrollsAndClosesBackToTheTalk()
	{
		var app = Play.Field();
		Walk(KeyCode.RightArrow, 21);
		Walk(KeyCode.DownArrow, 12);
		for (int talk = 0; talk < 4; talk++)
		{
			Play.Key(KeyCode.Return);
			Play.Key(KeyCode.Return);
			Assert.True(Play.StepUntil(() => Host.Texts().Count > 0, 60));
			EngineLoop.Step(30);
			if (talk == 0)
			{
				// The back key (the menu key here) skips the pages up to the question, and stops there: Down, Return answer.
				Play.Key(KeyCode.Menu);
				EngineLoop.Step(10);
				Assert.Equal(3, Host.Texts().Count);
				Assert.Equal(0, app.scr_flg[1000]);
				Play.Key(KeyCode.DownArrow);
				Play.Key(KeyCode.Return);
				Assert.True(Play.StepUntil(() => string.Concat(Host.Texts()).Contains("2no8471no847_no847pno847ano847gno847eno8471"), 30));
				Play.Tap(480, 320);
				EngineLoop.Step(20);
				continue;
			}
			Play.Tap(480, 320);
			EngineLoop.Step(30);
			Play.Tap(480, 320);
			EngineLoop.Step(30);
			if (talk == 3)
			{
				Play.Key(KeyCode.L);
				Assert.True(Play.StepUntil(() => Host.Texts().Count == 17, 30));
				Assert.Equal(1, app.rireki_disp_flg);
				Assert.Equal(new[] { "msg10_page1", "msg10_page2" }, Host.Texts().Skip(15));
				Play.Tap(860, 540);
				EngineLoop.Step();
				Assert.StartsWith("msg0_page2", Host.Texts()[0]);
				Play.Key(KeyCode.Menu);
				Assert.Equal(0, app.rireki_disp_flg);
				Assert.Equal(3, Host.Texts().Count);		// page 3 again: its line and the two answers
				Play.Key(KeyCode.L);						// opened again in the same talk, it closes again
				Assert.True(Play.StepUntil(() => Host.Texts().Count == 17, 30));
				Play.Key(KeyCode.Menu);
				Assert.Equal(0, app.rireki_disp_flg);
				Assert.Equal(3, Host.Texts().Count);
			}
			Play.Tap(300, 80);							// the second answer's line, below the first answer's key
			Assert.True(Play.StepUntil(() => string.Concat(Host.Texts()).Contains("2no8471no847_no847pno847ano847gno847eno8471"), 30));
			Play.Tap(480, 320);
			EngineLoop.Step(20);
		}
		Assert.False(Glb.Wk.game_system.Scr_lock_chk(app));
		Play.Key(KeyCode.L);
		EngineLoop.Step(15);
		Assert.Equal(0, app.rireki_disp_flg);
		Assert.Empty(Host.Texts());
		Assert.Empty(EngineLoop.Errors);
	}

	// Right along the corridor until the player reaches x.
	static void RightTo(float x)
	{
		InputFeed.PressKey(KeyCode.RightArrow);
		Assert.True(Play.StepUntil(() => FieldManager.Player.X >= x - 0.05f, 400));
		InputFeed.ReleaseKey(KeyCode.RightArrow);
		EngineLoop.Step(5);
	}

	static void Action()
	{
		Play.Key(KeyCode.Return);
		EngineLoop.Step(5);
		Play.Key(KeyCode.Return);
	}

	// Map 1 (behind map 0's warp) places one gimmick of each kind in its character table, each in a bay below the corridor
	// of row 1: the wind at x 6, the rope over a pit at 8, the damage floor at 10, the pendulum at 19, the object to lift
	// at 30, the ladder at 33. The arrow keys and Return drive the player through them.
	[Fact]
	public void TheGimmicksOfMap1ActOnThePlayerByInput()
	{
		var app = Play.Field();
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 1));
		EngineLoop.Step(20);
		RightTo(6f);
		var player = FieldManager.Player;
		Walk(KeyCode.DownArrow, 25);
		float z = player.Z;
		EngineLoop.Step(10);
		Assert.True(player.Z > z + 0.2f, "the wind pushes the player back");

		Walk(KeyCode.UpArrow, 25);
		RightTo(8f);
		Walk(KeyCode.DownArrow, 40);
		Assert.True(player.Z < 1.5f && player.isGround, "the rope carries the player over the pit");

		Walk(KeyCode.UpArrow, 40);
		RightTo(10f);
		int Hp() => (app.scr_hensu[394 + app.scr_hensu[269]] & 0xffff) | (app.scr_hensu[1115 + app.scr_hensu[269]] << 16);
		int hp = Hp();
		Walk(KeyCode.DownArrow, 20);
		Assert.True(Hp() < hp, "the damage floor hurts");

		// The rolling rock crosses the corridor at x 13: its touch runs its event (map 1's label 13), which hurts the
		// party and sends the player back to the corridor's start; the player crosses while it rolls in its bay.
		Walk(KeyCode.UpArrow, 25);
		var rock = FieldManager.Objects.First(o => o.Type == ObjectID.RollingRock);
		hp = Hp();
		RightTo(12.8f);
		Assert.True(Play.StepUntil(() => player.X < 6f, 300), "the rock sends the player back");
		Assert.Equal(hp - 10, Hp());
		RightTo(12f);
		Assert.True(Play.StepUntil(() => rock.Z < 1.2f, 300), "the rock rolls on after its event");
		RightTo(19f);
		Walk(KeyCode.DownArrow, 20);
		Assert.True(Play.StepUntil(() => player.MoveFlag, 150), "the pendulum knocks the player back");
		Assert.True(Play.StepUntil(() => !player.MoveFlag, 90));

		// The coin (x 22) is taken and counted, the ladder to lift (x 24) lifted and put down, the stone (x 26) broken,
		// by their touch events (labels 16, 18); the small hole (x 28, label 19) drops the player out at the next bay.
		Walk(KeyCode.UpArrow, 30);
		RightTo(22f);
		Walk(KeyCode.DownArrow, 25);
		Assert.Equal(1, app.scr_hensu[255]);
		Assert.Null(FieldManager.Object(16));
		Walk(KeyCode.UpArrow, 25);
		RightTo(24f);
		Walk(KeyCode.DownArrow, 12);
		Action();
		Assert.True(Play.StepUntil(() => player.HoldObject?.Key == 21, 60));
		Walk(KeyCode.UpArrow, 5);
		Walk(KeyCode.DownArrow, 2);
		Action();
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Ground && player.HoldObject == null, 90));
		Walk(KeyCode.UpArrow, 12);
		RightTo(26f);
		Walk(KeyCode.DownArrow, 25);
		Assert.Null(FieldManager.Object(18));
		Walk(KeyCode.UpArrow, 25);
		RightTo(28f);
		Walk(KeyCode.DownArrow, 25);
		Assert.InRange(player.X, 29.95f, 30.05f);
		Walk(KeyCode.DownArrow, 12);
		Action();
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Hold, 60));
		var box = player.HoldObject;
		Walk(KeyCode.RightArrow, 2);
		Action();
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Ground, 90));
		Assert.Null(player.HoldObject);
		Assert.Equal(new Vector3(31f, 1f, 3f), box.transform.position);

		Walk(KeyCode.UpArrow, 12);
		RightTo(33f);
		Walk(KeyCode.DownArrow, 40);
		Action();
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Ladders, 60));
		Walk(KeyCode.DownArrow, 18);
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Ground, 60));
		Assert.InRange(player.Y, 2.99f, 3.01f);

		// The ladder leads onto the wall; the moving block (x 35-37) below it is found by a jump's landing search only
		// from above its top (1.9): a jump from the wall lands on it, and it carries the player.
		RightTo(36f);
		var block = FieldManager.Objects.First(o => o.Type == ObjectID.MoveObject);
		Assert.True(Play.StepUntil(() => Mathf.Abs(block.X - 36.5f) < 0.1f, 400));
		Jump(KeyCode.UpArrow);
		Assert.True(Play.StepUntil(() => player.MoveMode == MoveMode.Ground, 60));
		Assert.InRange(player.Y, 1.89f, 1.91f);
		float x = player.X;
		Assert.True(Play.StepUntil(() => Mathf.Abs(player.X - x) > 1f, 400), "the block carries the player");
		Assert.InRange(player.X - block.X, -0.05f, 0.05f);
		Assert.Empty(EngineLoop.Errors);
	}
}
