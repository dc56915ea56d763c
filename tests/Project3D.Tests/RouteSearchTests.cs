// The route search (GSYS.next_map_posi_get / next_map_posi_ctrl, RouteSearch, People) from the program's start: a tap on
// the field walks the player to the tapped place along the route round a wall; a place it can't reach walks nobody.
using Project3D;
using UnityEngine;
using Xunit;

public class RouteSearchTests
{
	[Fact]
	public void ATapBeyondTheStepWalksThePlayerRoundIt()
	{
		Play.Field();
		Play.Key(KeyCode.UpArrow, 21);
		EngineLoop.Step(5);
		var player = FieldManager.Player;
		Assert.InRange(player.X, 1.99f, 2.01f);
		Assert.InRange(player.Z, 5.9f, 6.1f);

		// The place (4, 6) beyond the step at (3, 6), where the camera shows it.
		Vector3 at = FieldManager.Camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(4f, 1f, 6f));
		Play.Tap(at.x, at.y);
		float low = 6f, high = 0f;
		for (int i = 0; i < 80; i++)
		{
			EngineLoop.Step();
			low = System.Math.Min(low, player.Z);
			high = System.Math.Max(high, player.Y);
		}

		// It went down a row round the step and up again, on the ground all the way.
		Assert.InRange(player.X, 3.9f, 4.1f);
		Assert.InRange(player.Z, 5.8f, 6.1f);
		Assert.True(low < 5.5f);
		Assert.True(high < 1.01f);
		Assert.Empty(EngineLoop.Errors);
	}

	// A tap on a wall (2, 7), the townsperson's cell (4, 2), the area behind the wall column (9, 4) or off the map (-3, 4)
	// sets no place to walk to: the player stays and the arrows walk it at once.
	[Fact]
	public void ATapThatTheRouteCantReachWalksNobodyAndTheArrowsStillWalk()
	{
		var app = Play.Field();
		var player = FieldManager.Player;
		var camera = FieldManager.Camera.GetComponent<Camera>();
		foreach (var place in new[] { new Vector3(2f, 1f, 7f), new Vector3(4f, 1f, 2f), new Vector3(9f, 1f, 4f), new Vector3(-3f, 1f, 4f) })
		{
			Vector3 at = camera.WorldToScreenPoint(place), from = player.transform.position;
			Assert.InRange(at.x, 0f, 960f);
			Assert.InRange(at.y, 0f, 640f);
			Play.Tap(at.x, at.y);
			EngineLoop.Step(30);
			Assert.True((player.transform.position - from).sqrMagnitude < 0.0001f, $"{place}: {player.transform.position}");
			Assert.Equal(-1, app.ply_next_pos_x);
			Play.Key(KeyCode.DownArrow, 3);
			Assert.True(player.Z < from.z - 0.1f, $"{place}: the arrow walks");
			Play.Key(KeyCode.UpArrow, 3);
			EngineLoop.Step(5);
		}

		// Map 1's cells by its own attribute file: a tap on its wall column (5, 2) walks nobody, one on its warp (4, 1)
		// walks there round the room and back to map 0.
		Play.Key(KeyCode.DownArrow, 30);
		Assert.True(Play.MapRead(app, 1));
		EngineLoop.Step(20);
		Vector3 start = player.transform.position, wall = camera.WorldToScreenPoint(new Vector3(5f, 1f, 2f));
		Play.Tap(wall.x, wall.y);
		EngineLoop.Step(30);
		Assert.True((player.transform.position - start).sqrMagnitude < 0.0001f, $"{player.transform.position}");
		Vector3 warp = camera.WorldToScreenPoint(new Vector3(4f, 1f, 1f));
		Play.Tap(warp.x, warp.y);
		Assert.True(Play.StepUntil(() => app.scr_hensu[299] == 0, 150));
		Assert.Empty(EngineLoop.Errors);
	}
}
