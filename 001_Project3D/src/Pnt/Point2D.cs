/*
 * A mutable pair of integer grid coordinates; as a class, assignment shares one object rather than
 * copying it.
 */
namespace Pnt {
	public class Point2D {
		public int x;
		public int y;

		public Point2D(int xw, int yw) {
			this.x = xw;
			this.y = yw;
		}
	}
}
