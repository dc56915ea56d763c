/*
 * Intersection tests of query segments or boxes against tile shapes: vertical walls, ground
 * triangles and axis-aligned boxes. For segment queries HitData.L is the fraction along the query
 * where the hit lies; for box overlap it is the distance to the nearest face. HitData.Null carries
 * float.MaxValue, so callers keep the nearest hit by comparing L. Shapes arrive by value and are
 * shifted by the tile offset before testing, and wall tests work in 2D on the horizontal plane
 * before checking height separately.
 */
using UnityEngine;

namespace Project3D
{
	[System.Serializable]
	public struct HitData
	{
		public bool isHit;
		public Vector3 pos;
		public Vector3 normal;
		public float L;

		public HitData( Vector3 pos, Vector3 normal, float L )
		{
			this.isHit = true;
			this.pos = pos;
			this.normal = normal;
			this.L = L;
		}

		public static HitData Null { get { return new HitData() { L = float.MaxValue }; } }

		public override string ToString()
		{
			return string.Format( "{0}:pos:{1} | L:{2} | normal:{3}", isHit, pos, L, normal );
		}
	}

	public static class ShapeUtility
	{
		//--------------------------------------------------------------------------------
		// Wall
		//--------------------------------------------------------------------------------
		public static HitData GetHitData( this WallMeshData data, Vector3 ofs, Segment3 seg, MeshType layer )
		{
			if( !TileUtility.HasMask( layer, data.Type ) ) { return HitData.Null; }

			// data is a copy, so this shift into world space leaves the caller's wall unchanged.
			data.seg.s += ofs.ZtoY();

			var _seg = new Segment2( seg.s.ZtoY(), seg.v.ZtoY() );

			float L, L2;
			if( data.seg.GetHit( _seg, out L, out L2 ) )
			{
				// L2 is the fraction along the query, so the query's 3D height there decides the
				// vertical check; the allowed range includes the bottom and excludes the top.
				var h = seg.Fraction( L2 ).y;
				if( h < data.minY + ofs.y || h >= data.maxY + ofs.y ) { return HitData.Null; }

				return new HitData( data.seg.Fraction( L ).YtoZ( h ), data.seg.normal.YtoZ( 0 ), L2 );
			}

			return HitData.Null;
		}

		//--------------------------------------------------------------------------------
		// Ground
		//--------------------------------------------------------------------------------
		public static HitData GetHitData( this GroundMeshData mesh, Vector3 pos, Segment3 seg, MeshType layer )
		{
			if( !TileUtility.HasMask( layer, mesh.type ) ) { return HitData.Null; }

			mesh.p0 = mesh.p0 + pos;
			mesh.p1 = mesh.p1 + pos;
			mesh.p2 = mesh.p2 + pos;

			float L;
			// GetPoint finds where the segment crosses the triangle's plane, and IsHit checks that
			// this point lies inside the triangle.
			if( GetPoint( mesh, seg, out L ) && IsHit( mesh, seg.Fraction( L ) ) )
			{
				return new HitData( seg.Fraction( L ), mesh.normal, L );
			}

			return HitData.Null;
		}

		/// <summary>
		/// Crosses each edge with the vector to the point. The point is inside or on an edge when
		/// all three crosses point the same way, so all pairwise dots are non-negative once tiny
		/// dots are snapped to zero. Measuring from an edge's end point gives the same cross as
		/// measuring from its start.
		/// </summary>
		static bool IsHit( this GroundMeshData mesh, Vector3 pos )
		{
			var v01 = mesh.p1 - mesh.p0;
			var v0p = pos - mesh.p1;
			var v12 = mesh.p2 - mesh.p1;
			var v1p = pos - mesh.p2;
			var v20 = mesh.p0 - mesh.p2;
			var v2p = pos - mesh.p0;

			var c01 = Vector3.Cross( v01, v0p );
			var c12 = Vector3.Cross( v12, v1p );
			var c20 = Vector3.Cross( v20, v2p );

			var d01_12 = Vector3.Dot( c01, c12 );
			var d01_20 = Vector3.Dot( c01, c20 );
			var d12_20 = Vector3.Dot( c12, c20 );

			if( Mathf.Abs( d01_12 ) < 0.000001f ) d01_12 = 0f;
			if( Mathf.Abs( d01_20 ) < 0.000001f ) d01_20 = 0f;
			if( Mathf.Abs( d12_20 ) < 0.000001f ) d12_20 = 0f;

			if( d01_12 >= 0 && d01_20 >= 0 && d12_20 >= 0 )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// d0 and d2 are the start's and end's signed distances to the plane, scaled by the
		/// normal's length. A crossing needs opposite signs or a zero, and a segment lying in the
		/// plane counts as a miss. Example: d0 1 and d2 -3 give L 0.25.
		/// </summary>
		static bool GetPoint( this GroundMeshData mesh, Segment3 seg, out float L )
		{
			var v0 = ( mesh.p0 - seg.s );
			var v2 = ( mesh.p0 - seg.e );

			var d0 = Vector3.Dot( v0, mesh.normal );
			var d2 = Vector3.Dot( v2, mesh.normal );

			if( Mathf.Abs( d0 ) < 0.000001f ) { d0 = 0f; }
			if( Mathf.Abs( d2 ) < 0.000001f ) { d2 = 0f; }

			if( d0 == 0f && d2 == 0f )
			{
				L = float.MaxValue;
				return false;
			}
			else if( ( d0 >= 0 && d2 <= 0 ) || ( d0 <= 0 && d2 >= 0 ) )
			{
				L = Mathf.Abs( d0 ) / ( Mathf.Abs( d0 ) + Mathf.Abs( d2 ) );
				return true;
			}

			L = float.MaxValue;
			return false;
		}

		// あまり使わないかもしれないけど一応
		static bool GetPoint( Vector3 mesh, Vector3 normal, Segment3 seg, out float L )
		{
			var v0 = ( mesh - seg.s );
			var v2 = ( mesh - seg.e );

			var d0 = Vector3.Dot( v0, normal );
			var d2 = Vector3.Dot( v2, normal );

			if( Mathf.Abs( d0 ) < 0.000001f ) { d0 = 0f; }
			if( Mathf.Abs( d2 ) < 0.000001f ) { d2 = 0f; }

			if( d0 == 0f && d2 == 0f )
			{
				L = float.MaxValue;
				return false;
			}
			else if( ( d0 >= 0 && d2 <= 0 ) || ( d0 <= 0 && d2 >= 0 ) )
			{
				L = Mathf.Abs( d0 ) / ( Mathf.Abs( d0 ) + Mathf.Abs( d2 ) );
				return true;
			}

			L = float.MaxValue;
			return false;
		}

		//--------------------------------------------------------------------------------
		// Hit
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Wall 正確には平面だけどね。
		/// </summary>
		public static HitData GetHitData( this WallMeshData wall, Vector3 ofs, Segment3 min, Segment3 max, MeshType layer )
		{
			// Tests a wall against two query segments, with min as the bottom and max as the top
			// of a swept band. Heights are compared only at the segments' starts, and the band
			// must overlap minY to maxY shifted by ofs.y.
			if( !TileUtility.HasMask( layer, wall.Type ) ) { return HitData.Null; }

			if( max.s.y < wall.minY + ofs.y || wall.maxY + ofs.y <= min.s.y ) { return HitData.Null; }

			var seg = wall.seg;
			seg.s += ofs.ZtoY();
			var _min = new Segment2( min.s.ZtoY(), min.v.ZtoY() );
			var _max = new Segment2( max.s.ZtoY(), max.v.ZtoY() );

			// max is passed as TOP and min as BTM, and every hit point takes min's start height.
			var data = GetHit( seg, _max, _min, min.s.y );


			return data;
		}

		/// <summary>
		/// Keeps the nearer of the TOP and BTM crossings by query fraction. If neither crosses, the
		/// wall may still lie wholly between them: each query must reach the wall's line within its
		/// own length while the wall fractions fall past opposite ends, and the hit is then placed
		/// at the wall's start.
		/// </summary>
		static HitData GetHit( this Segment2 seg, Segment2 TOP, Segment2 BTM, float y )
		{
			float L01, L23, L02, L03;

			var hitData = HitData.Null;


			if( seg.GetHit( TOP, out L01, out L02 ) )
			{
				hitData = new HitData( seg.Fraction( L01 ).YtoZ( y ), seg.normal.YtoZ( 0 ), L02 );
			}

			if( seg.GetHit( BTM, out L23, out L03 ) )
			{
				var data = new HitData( seg.Fraction( L23 ).YtoZ( y ), seg.normal.YtoZ( 0 ), L03 );
				if( hitData.L > data.L )
				{
					hitData = data;
				}
			}

			if( hitData.isHit ) { return hitData; }

			// When GetHit rejected a direction its outs are 0, which passes this check but then
			// fails the straddle test below.
			if( L02 < 0f || L02 > 1f || L03 < 0f || L03 > 1f )
			{
				return HitData.Null;
			}

			if( ( L01 > 1f && L23 < 0f ) || ( L01 < 0f && L23 > 1f ) )
			{
				return new HitData( seg.s.YtoZ( y ), seg.normal.YtoZ( 0 ), L02 );
			}

			return HitData.Null;
		}

		//--------------------------------------------------------------------------------
		// Box
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 誤差をある程度考慮した、 Mathf.Approximately | FloatCheck
		/// </summary>
		static int FloatCheck( float x, float y, float tolerance = 0.000001f )
		{
			// Three-way compare with tolerance: 1 when x exceeds y by more than tolerance, -1 when
			// y exceeds x by more than tolerance, else 0; FloatCheck(1.0000005f, 1f) is 0.
			return x > y + tolerance ? 1 : ( y > x + tolerance ? -1 : 0 );
		}



		public static bool IsHit( this Box box, Vector3 p )
		{
			var min = box.pos - box.size;
			var max = box.pos + box.size;

			return
			FloatCheck( min.x, p.x ) <= 0 && FloatCheck( max.x, p.x ) >= 0 &&
			FloatCheck( min.y, p.y ) <= 0 && FloatCheck( max.y, p.y ) >= 0 &&
			FloatCheck( min.z, p.z ) <= 0 && FloatCheck( max.z, p.z ) >= 0;
		}

		public static bool IsHit( this Box a, Box b )
		{
			// Growing a copy of a by b's half-size turns box overlap into whether b's centre lies
			// in the grown box.
			a.size += b.size;
			return IsHit( a, b.pos );
		}

		public static HitData GetHitData( this Box box, Segment3 seg )
		{
			var data = HitData.Null;
			float L;


			// Each face is a plane through the min or max corner with its outward axis as normal.
			// A face hit counts only if its point lies in the box, and later faces replace the
			// result only when nearer.
			if( GetPoint( box.pos - box.size, Vector3.left, seg, out L ) && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.left, L ); }
			if( GetPoint( box.pos + box.size, Vector3.right, seg, out L ) && data.L > L && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.right, L ); }

			if( GetPoint( box.pos + box.size, Vector3.up, seg, out L ) && data.L > L && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.up, L ); }
			if( GetPoint( box.pos - box.size, Vector3.down, seg, out L ) && data.L > L && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.down, L ); }

			if( GetPoint( box.pos + box.size, Vector3.forward, seg, out L ) && data.L > L && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.forward, L ); }
			if( GetPoint( box.pos - box.size, Vector3.back, seg, out L ) && data.L > L && IsHit( box, seg.Fraction( L ) ) ) { data = new HitData( seg.Fraction( L ), Vector3.back, L ); }

			return data;

		}

		public static HitData GetHitData( this Box a, Box b )
		{
			if( !IsHit( a, b ) ) { return HitData.Null; }

			var box = a;
			box.size += b.size;
			return GetHitData( box, b.pos );
		}

		static HitData GetHitData( this Box box, Vector3 pos )
		{
			if( !IsHit( box, pos ) )
			{
				return HitData.Null;
			}

			Vector3 dir;
			var l = GetLength( box, pos, out dir );
			return new HitData( pos, dir, l );
		}

		/// <summary>
		/// For each of the six axis directions, l is the distance from pos to that face along its
		/// outward normal, positive when pos is inside, and i % 3 picks the x, y or z half-size.
		/// The smallest absolute distance wins, with earlier directions kept on ties. Example: a
		/// box at the origin with size 1 per axis and pos (0.8,0,0) gives right 0.2, up 1 and left
		/// 1.8, so the result is normal right with 0.2.
		/// </summary>
		static float GetLength( this Box box, Vector3 pos, out Vector3 normal )
		{
			var dir = new[]
			{
				Vector3.right, Vector3.up, Vector3.forward,
				Vector3.left, Vector3.down, Vector3.back
			};

			var min = float.MaxValue;
			normal = Vector3.zero;

			for( var i = 0; i < dir.Length; i++ )
			{
				var p = ( box.pos + dir[i] * box.size[i % 3] ) - pos;
				var l = Vector3.Dot( p, dir[i] );

				if( Mathf.Abs( l ) < Mathf.Abs( min ) )
				{
					min = l;
					normal = dir[i];
				}
			}

			return min;
		}
	}
}
