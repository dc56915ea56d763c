// Map change from the program's start: a new game walks (arrow keys) onto map 0's warp, map 1 is read with the
// player at the warp's target, dark under the field camera's sight vignette, and map 1's warp leads back; the
// return-to-world question shows the world map; map 0's airship is boarded, carried and left; the minimap camera follows, hides under the menu and
// shows on a new game at the size the system record keeps.
using Project3D;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MapTests
{
	[Fact]
	public void WarpToMap1AndBack()
	{
		var app = Play.Field();
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 1));
		Vector3 p = FieldManager.ObjectPosGet(app.plyIdx);
		Assert.Equal((1f, 1f), (p.x, p.z));
		var sight = FieldManager.Camera.GetComponent<VignetteAndChromaticAberration>();
		Assert.True(Play.StepUntil(() => sight.intensity > 0.35f, 100));

		Play.Key(KeyCode.RightArrow, 30);
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 0));
		p = FieldManager.ObjectPosGet(app.plyIdx);
		Assert.Equal((3f, 6f), (p.x, p.z));
		Assert.Empty(EngineLoop.Errors);
	}

	// On map 1 the X key asks to go back to the world; Return answers yes: the world map (41), then the decide key reads
	// the world (map 0).
	[Fact]
	public void WorldMapAnsweredYesAndBack()
	{
		var app = Play.Field();
		Play.Key(KeyCode.Return);								// the first key after the taps only wakes the keys
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 1));
		Play.Key(KeyCode.X);
		Assert.Equal(1, app.world_map_ret_flg);
		Assert.Equal(new[] { "world_map_ret_str_tbl0", "menu_sel_ans_str_tbl4_0  menu_sel_ans_str_tbl4_1" }, Host.Texts());	// its question, yes and no
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => Host.Phase == gameSystem.KEY_DIR_27));
		EngineLoop.Step(10);
		Play.Key(KeyCode.Return);
		Assert.True(Play.MapRead(app, 0));
		Assert.Empty(EngineLoop.Errors);
	}

	// The airship beside the player (map 0's slot 2, where the ride code keeps it) boards on a talk and goes with the
	// party at twice a walk's speed; Return on the ground lands it: the map's music plays again, the airship stands on
	// the landing cell, the townsperson where it stood, and the airship is still there after a map read (map 1 and back).
	[Fact]
	public void AirshipBoardedCarriedAndLeft()
	{
		var app = Play.Field();
		Play.Key(KeyCode.Return);								// the first key after the taps only wakes the keys
		Vector3 townsperson = FieldManager.ObjectPosGet(5);
		Play.Key(KeyCode.LeftArrow, 3);
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => app.scr_flg[37] == 2, 10));
		EngineLoop.Step(10);
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.DownArrow, 10);
		Assert.Equal(2, app.scr_flg[37]);
		Assert.True(Vector3.Distance(FieldManager.ObjectPosGet(app.plyIdx), FieldManager.ObjectPosGet(2)) < 0.01f);
		Host.Sounds();
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => app.scr_flg[37] == 0, 10));
		Vector3 p = FieldManager.ObjectPosGet(app.plyIdx), ship = FieldManager.ObjectPosGet(2);
		Assert.Equal((2f, 5f), (p.x, p.z));				// set down on the cell it flew to, two cells on
		Assert.Equal((2f, 5f), (ship.x, ship.z));
		Assert.Equal(townsperson, FieldManager.ObjectPosGet(5));
		Assert.Contains("bgm000", Host.Sounds());

		Play.Key(KeyCode.RightArrow, 5);
		Play.Key(KeyCode.DownArrow, 20);
		Assert.True(Play.MapRead(app, 1));
		Play.Key(KeyCode.RightArrow, 30);
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 0));
		ship = FieldManager.ObjectPosGet(2);
		Assert.Equal((2f, 5f), (ship.x, ship.z));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void MinimapCameraFollowsThePlayer()
	{
		Play.Field();
		Play.Key(KeyCode.L);
		Play.Key(KeyCode.RightArrow, 12);
		var mini = FieldManager.MiniMapCamera;
		Assert.True(mini.activeInHierarchy);
		Assert.Equal(FieldManager.Player.transform.position.x, mini.transform.position.x, 3);
		Assert.True(FieldManager.Player.X > 2.5f);
		// The field menu hides it, and closing the menu shows it again.
		Play.Menu(Play.App);
		Assert.False(mini.activeInHierarchy);
		Play.Key(KeyCode.Menu);
		Assert.True(Play.StepUntil(() => mini.activeInHierarchy));
		Assert.Empty(EngineLoop.Errors);

		// The system record keeps its size. The next scene on this device lists the quick slot that the walk
		// wrote; a new game from an empty row makes the minimap under the player, whom the first frames hide, and shows
		// it, 160 pixels, once the opening shows the player.
		Play.Title();
		for (int i = 0; i < 2; i++)
		{
			EngineLoop.Step(5);
			Play.Tap(480, 320);
		}
		EngineLoop.Step(5);
		Assert.Equal(gameSystem.KEY_DIR_11, Host.Phase);
		Play.Tap(480, 518);
		Play.Tap(480, 518);
		Play.Tap(318, 406);
		EngineLoop.Step();
		Play.Name("Ivo");
		Assert.True(Play.StepUntil(() => Host.Texts().Count > 0, 120));
		mini = FieldManager.MiniMapCamera;
		Assert.True(FieldManager.Player.gameObject.activeSelf && mini.activeInHierarchy);
		Assert.Equal(160f, mini.GetComponentInChildren<UnityEngine.UI.RawImage>().rectTransform.sizeDelta.x);
		Assert.Empty(EngineLoop.Errors);
	}
}
