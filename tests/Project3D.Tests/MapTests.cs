// Map change from the program's start: a new game walks (arrow keys) onto map 0's warp, map 1 is read with the
// player at the warp's target, dark under the field camera's sight vignette, and map 1's warp leads back.
using Project3D;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MapTests
{
	static bool MapRead(gameSystem.GameLib app, int map)
	{
		return Play.StepUntil(() => app.scr_hensu[299] == map && Glb.Wk.game_system.coroutine_pha == 0 && FieldManager.Player != null, 200);
	}

	[Fact]
	public void WarpToMap1AndBack()
	{
		var app = Play.NewGame();
		var gs = Glb.Wk.game_system;
		// The opening message of map 0, page by page.
		for (int i = 0; i < 10 && gs.Scr_lock_chk(app); i++) { EngineLoop.Step(15); Play.Key(KeyCode.Return); }
		Assert.False(gs.Scr_lock_chk(app));

		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(MapRead(app, 1));
		Vector3 p = FieldManager.ObjectPosGet(app.plyIdx);
		Assert.Equal((1f, 1f), (p.x, p.z));
		var sight = FieldManager.Camera.GetComponent<VignetteAndChromaticAberration>();
		Assert.True(Play.StepUntil(() => sight.intensity > 0.35f, 100));

		Play.Key(KeyCode.RightArrow, 30);
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(MapRead(app, 0));
		p = FieldManager.ObjectPosGet(app.plyIdx);
		Assert.Equal((3f, 6f), (p.x, p.z));
		Assert.Empty(EngineLoop.Errors);
	}
}
