// The route search (GSYS.next_map_posi_get / next_map_posi_ctrl, RouteSearch, People) from the program's start: a tap on
// the field walks the player to the tapped place along the route round a wall.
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
		Vector3 at = FieldManager.Camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(4f, 0f, 6f));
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
		Assert.True(high < 0.01f);
		Assert.Empty(EngineLoop.Errors);
	}
}
