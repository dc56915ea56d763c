using System.Collections.Generic;
using Pnt;
using UnityEngine;
using Xunit;

public class RouteSearchTests
{
	// The walk as GSYS.route_ctrl_init / route_ctrl_get drive it: a 512x512 map of ' ' with walls,
	// a RouteSearch over it and a People that is asked for its next point until it finishes.
	static List<Point2D> Walk(char[,] map, int px, int py, int ox, int oy)
	{
		var rs = new RouteSearch(map, 512, 512, 1);
		rs.goal.x = ox; rs.goal.y = oy;
		rs.first.x = px; rs.first.y = py;
		rs.st.x = System.Math.Max(px - 25, 0); rs.st.y = System.Math.Max(py - 25, 0);
		rs.ed.x = System.Math.Min(px + 25, 512); rs.ed.y = System.Math.Min(py + 25, 512);
		var people = new People(rs, px, py, ox, oy, -1);
		people.old_update_x = -1; people.old_update_y = -1;
		people.final_goal.x = ox; people.final_goal.y = oy;
		var path = new List<Point2D> { new Point2D(px, py) };
		int x = px, y = py;
		for (int i = 0; i < 200 && people.finish_flg == 0; i++) {
			Point2D next = people.update(x, y);
			people.move_add_record(x, y, next.x, next.y);
			path.Add(new Point2D(next.x, next.y));
			x = next.x; y = next.y;
		}
		return path;
	}

	static char[,] MapWithWall()
	{
		var map = new char[512, 512];
		for (int y = 0; y < 512; y++) for (int x = 0; x < 512; x++) map[x, y] = ' ';
		for (int y = 0; y < 30; y++) { map[20, y] = '#'; map[21, y] = '#'; }
		return map;
	}

	[Fact]
	public void PeopleFindAWayAroundAWall()
	{
		EngineLoop.Reset();
		var map = MapWithWall();
		var path = Walk(map, 10, 10, 30, 10);
		Point2D last = path[path.Count - 1];
		Assert.Equal((30, 10), (last.x, last.y));
		// Each leg is straight and no point of it touches the wall (a point covers 2x2 cells).
		for (int i = 1; i < path.Count; i++) {
			Point2D a = path[i - 1], b = path[i];
			Assert.True(a.x == b.x || a.y == b.y, $"leg {i} is not straight");
			for (int t = 0, n = System.Math.Max(System.Math.Abs(b.x - a.x), System.Math.Abs(b.y - a.y)); t <= n; t++) {
				int cx = a.x + System.Math.Sign(b.x - a.x) * t, cy = a.y + System.Math.Sign(b.y - a.y) * t;
				Assert.True(map[cx, cy] == ' ' && map[cx + 1, cy] == ' ' && map[cx, cy + 1] == ' ' && map[cx + 1, cy + 1] == ' ', $"({cx},{cy}) is in the wall");
			}
		}
	}
}
