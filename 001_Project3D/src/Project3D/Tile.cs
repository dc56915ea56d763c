using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Project3D
{
	public class TileTable : ScriptableObject
	{
		public TileShapeData[] tiles;

		public static TileShapeData GetTileShape( int id )
		{
			// Out-of-range ids fall back to tile 0, so the table must hold at least one shape.
			if( id < 0 || id >= DataTable.TileTable.tiles.Length )
			{
				return DataTable.TileTable.tiles[0];
			}

			return DataTable.TileTable.tiles[id];
		}
	}

	[System.Serializable]
	public struct TileShapeData
	{
		public string name;
		public WallMeshData[] wall;
		public GroundMeshData[] ground;

		/// <summary>
		/// Nearest hit by smallest L, or Null when none hit; L is a fraction of the query, so hits
		/// from different walls compare directly.
		/// </summary>
		public HitData GetHitWall( Vector3 ofs, Segment3 min, Segment3 max, MeshType layer )
		{
			var data = HitData.Null;

			for( var i = 0; i < wall.Length; i++ )
			{
				var _data = ShapeUtility.GetHitData( wall[i], ofs, min, max, layer );
				if( _data.isHit && data.L > _data.L ) { data = _data; }
			}
			return data;
		}

		public HitData GetHitWall( Vector3 ofs, Segment3 seg, MeshType layer )
		{
			var data = HitData.Null;
			for( var i = 0; i < wall.Length; i++ )
			{
				var _data = ShapeUtility.GetHitData( wall[i], ofs, seg, layer );
				if( _data.isHit && data.L > _data.L ) { data = _data; }
			}
			return data;
		}

		public HitData GetHitGround( Vector3 ofs, Segment3 seg, MeshType layer )
		{
			var data = HitData.Null;

			for( var i = 0; i < ground.Length; i++ )
			{
				var _data = ShapeUtility.GetHitData( ground[i], ofs, seg, layer );
				if( _data.isHit && data.L > _data.L ) { data = _data; }
			}

			return data;
		}

		/// <summary>
		/// Ground triangles are drawn only when groundFlag is set.
		/// </summary>
		public void Draw( Vector3 pos, bool groundFlag = false )
		{
			for( var i = 0; i < wall.Length; i++ )
			{
				wall[i].Draw( pos );
			}

			if( groundFlag )
			{
				for( var i = 0; i < ground.Length; i++ )
				{
					ground[i].Draw( pos );
				}
			}
		}

        /// <summary>
        /// Walls and ground are built separately, then merged; the ground mesh is built even when
        /// empty.
        /// </summary>
        public Mesh GetMesh( Vector3 pos )
        {
            var mesh = new Mesh();

            var vertices = wall.SelectMany( x => x.GetVertices( pos ) );
            // Each wall emits 4 vertices, so its indices start at Index * 4; each ground triangle
            // emits 3.
            var triangles = wall.Indexed().SelectMany( x => x.Element.GetTriangles( x.Index * 4 ) );
            var normals = wall.SelectMany( x => x.GetNormals() );

            mesh.SetVertices( vertices.ToList() );
            mesh.SetTriangles( triangles.ToArray(), 0 );
            mesh.SetNormals( normals.ToList() );

            var mesh2 = new Mesh();

            vertices = ground.SelectMany( x => x.GetVertices( pos ) );
            triangles = ground.Indexed().SelectMany( x => x.Element.GetTriangles( x.Index * 3 ) );
            normals = ground.SelectMany( x => x.GetNormals() );

            mesh2.SetVertices( vertices.ToList() );
            mesh2.SetTriangles( triangles.ToArray(), 0 );
            mesh2.SetNormals( normals.ToList() );

            return wall.Length > 0 ? MeshExtentions.MeshCombine( mesh2, mesh ) : mesh2;
        }
    }

    /// <summary>
    /// A single triangle relative to the tile offset.
    /// </summary>
    [System.Serializable]
    public struct GroundMeshData
    {
        public Vector3 p0;
        public Vector3 p1;
        public Vector3 p2;

        /// <summary>
        /// Stored, not derived from the vertices; used as the plane normal in hit tests and as the
        /// mesh normal.
        /// </summary>
        public Vector3 normal;

        public MeshType type;

        public void Draw( Vector3 ofs )
        {
            var color = Gizmos.color;
            Gizmos.color = type == MeshType.Ground ? Color.green : Color.white;

            Gizmos.DrawLine( ofs + p0, ofs + p1 );
            Gizmos.DrawLine( ofs + p0, ofs + p2 );
            Gizmos.DrawLine( ofs + p1, ofs + p2 );

            // ofs + p0 + ((p1 - p0) + (p2 - p0)) / 3 is the centroid.
            Gizmos.DrawRay( ofs + p0 + ( ( p1 - p0 + ( p2 - p0 ) ) / 3f ), normal * 0.1f );

            Gizmos.color = color;
        }

        public Mesh GetMesh( Vector3 ofs )
        {
            var mesh = new Mesh();

            var vertices = new List<Vector3>() { p0 + ofs, p1 + ofs, p2 + ofs };
            var triangles = new int[] { 0, 1, 2 };
            var normals = Enumerable.Repeat( normal, 3 ).ToList();

            mesh.SetVertices( vertices );
            mesh.SetTriangles( triangles, 0 );
            mesh.SetNormals( normals );

            return mesh;
        }

        public IEnumerable<Vector3> GetVertices( Vector3 ofs )
        {
            return new Vector3[] { p0 + ofs, p1 + ofs, p2 + ofs };
        }

        public IEnumerable<int> GetTriangles( int offset )
        {
            return new int[] { offset, offset + 1, offset + 2 };
        }

        public IEnumerable<Vector3> GetNormals()
        {
            return Enumerable.Repeat( normal, 3 );
        }
    }

    /// <summary>
    /// A vertical quad over seg from minY to maxY, relative to the tile offset.
    /// </summary>
    [System.Serializable]
    public struct WallMeshData
    {
        public Segment2 seg;

        public float minY;
        public float maxY;

        [EnumFlags]
        public MeshType Type;

        public void Draw( Vector3 pos )
        {
            var color = Gizmos.color;

            // Exactly JumpWall is yellow; any wall carrying the Cliff bit is cyan.
            Gizmos.color = Type == MeshType.JumpWall ? Color.yellow : TileUtility.HasMask( Type, MeshType.Cliff ) ? Color.cyan : Color.white;

            var seg = this.seg;
            seg.s += pos.ZtoY();

            Gizmos.DrawLine( seg.s.YtoZ( minY + pos.y ), seg.s.YtoZ( maxY + pos.y ) );
            Gizmos.DrawLine( seg.s.YtoZ( minY + pos.y ), seg.e.YtoZ( minY + pos.y ) );
            Gizmos.DrawLine( seg.e.YtoZ( minY + pos.y ), seg.e.YtoZ( maxY + pos.y ) );
            Gizmos.DrawLine( seg.s.YtoZ( maxY + pos.y ), seg.e.YtoZ( maxY + pos.y ) );

            Gizmos.DrawRay( seg.Fraction( 0.5f ).YtoZ( pos.y + minY + ( ( maxY - minY ) / 2f ) ), seg.normal.YtoZ( 0 ) * 0.1f );

            Gizmos.color = color;
        }

        public IEnumerable<Vector3> GetVertices( Vector3 ofs )
        {
            var seg = this.seg;
            seg.s = seg.s + ofs.ZtoY();
            // Order: start bottom, start top, end bottom, end top; triangle indices rely on it.
            return new Vector3[] { seg.s.YtoZ( minY + ofs.y ), seg.s.YtoZ( maxY + ofs.y ), seg.e.YtoZ( minY + ofs.y ), seg.e.YtoZ( maxY + ofs.y ) };
        }

        public IEnumerable<int> GetTriangles( int offset )
        {
            return new int[] { 0, 2, 1, 2, 3, 1 }.Select( x => x + offset );
        }

        public IEnumerable<Vector3> GetNormals()
        {
            return Enumerable.Repeat( seg.normal.YtoZ( 0 ), 4 );
        }

        public Mesh GetMesh( Vector3 ofs )
        {
            var mesh = new Mesh();

            var seg = this.seg;
            seg.s = seg.s + ofs.ZtoY();

            var vertices = new List<Vector3>()
            {
                seg.s.YtoZ(minY+ofs.y),
                seg.s.YtoZ(maxY+ofs.y),
                seg.e.YtoZ(minY+ofs.y),
                seg.e.YtoZ(maxY+ofs.y)
            };
            var triangles = new int[] { 0, 1, 2, 1, 3, 2 };

            mesh.SetVertices( vertices );
            mesh.SetTriangles( triangles, 0 );
            return mesh;
        }
    }

    public static class TileUtility
    {
        /// <summary>
        /// True if any bit is shared, so a layer of several flags matches a wall with any one of
        /// them; an empty layer matches nothing.
        /// </summary>
        public static bool HasMask( this MeshType self, MeshType flag ) { return ( self & flag ) != 0; }

        /// <summary>
        /// NotSE covers only NotPut; NotPut also covers NotPutGround.
        /// </summary>
        public static bool NotSE( this TileType type ) { return type == TileType.NotPut; }

        public static bool NotPut( this TileType type ) { return type == TileType.NotPut || type == TileType.NotPutGround; }

		public static MapGimmickID GetGimmickID(this TileType type)
		{
			// Types not listed map to None.
			switch (type)
			{
				case TileType.Damage:
				case TileType.Spike: return MapGimmickID.Damage;
				case TileType.L_Water:
				case TileType.R_Water:
				case TileType.U_Water:
				case TileType.D_Water:
				case TileType.UL_Water:
				case TileType.UR_Water:
				case TileType.DL_Water:
				case TileType.DR_Water:
					return MapGimmickID.Water;
				case TileType.Ladders:
				case TileType.Ladders_2: return MapGimmickID.Ladders;
				case TileType.L_Move:
				case TileType.R_Move:
				case TileType.U_Move:
				case TileType.D_Move: return MapGimmickID.Arrow;
				case TileType.Tunnel: return MapGimmickID.SmallHole;
                case TileType.L_Push:
                case TileType.R_Push:
                case TileType.U_Push:
                case TileType.D_Push: return MapGimmickID.Wind;
                case TileType.Ice: return MapGimmickID.Ice;
                case TileType.AutoMove: return MapGimmickID.AutoMove;
            }

			return MapGimmickID.None;
		}

        /// <summary>
        /// Relies on TileType declaring the four values from L to D contiguously; any value placed
        /// between them would also count.
        /// </summary>
        public static bool IsMove( this TileType self ) { return TileType.L_Move <= self && self <= TileType.D_Move; }
        public static bool IsPush( this TileType self ) { return TileType.L_Push <= self && self <= TileType.D_Push; }

        public static Vector3 GetVelocity( this TileType self, Vector3 pos )
        {
            // Offset from pos to the centre of its unit cell. Example: pos (2.3, 0, 5.8) gives v =
            // (0.2, 0.5, -0.3), so L_Move yields (-1, 0, -0.3).
            var v = new Vector3( Mathf.FloorToInt( pos.x ) + 0.5f, Mathf.FloorToInt( pos.y ) + 0.5f, Mathf.FloorToInt( pos.z ) + 0.5f ) - pos;

			// Move and Push go at unit speed along the arrow while pulling toward the cell centre
			// on the cross axis; y is always 0.
			switch (self)
			{
				case TileType.L_Move:
				case TileType.L_Push: return new Vector3(-1, 0, v.z);
                // Water speed scales with GlobalShader.MoveDir.
                case TileType.L_Water: return Vector3.left * GlobalShader.MoveDir;
				case TileType.R_Move:
				case TileType.R_Push: return new Vector3(1, 0, v.z);
                case TileType.R_Water: return Vector3.right * GlobalShader.MoveDir;
				case TileType.U_Move:
				case TileType.U_Push: return new Vector3(v.x, 0, 1);
                case TileType.U_Water: return Vector3.forward * GlobalShader.MoveDir;
				case TileType.D_Move:
				case TileType.D_Push: return new Vector3(v.x, 0, -1);
                case TileType.D_Water: return Vector3.back * GlobalShader.MoveDir;
                // 0.71 is close to 1/√2, keeping the diagonal length near MoveDir.
                case TileType.UL_Water: return new Vector3(-1 * GlobalShader.MoveDir, 0, 1 * GlobalShader.MoveDir) * 0.71f; //全体に作用する最大の速さを超えないように
                case TileType.UR_Water: return new Vector3(1 * GlobalShader.MoveDir, 0, 1 * GlobalShader.MoveDir) * 0.71f; //!!全体に作用する最大の速さを超えないように!!
                case TileType.DL_Water: return new Vector3(-1 * GlobalShader.MoveDir, 0, -1 * GlobalShader.MoveDir) * 0.71f; //!!全体に作用する最大の速さを超えないように!!
                case TileType.DR_Water: return new Vector3(1 * GlobalShader.MoveDir, 0, -1 * GlobalShader.MoveDir) * 0.71f; //!!全体に作用する最大の速さを超えないように!!
            }

            // Every other type yields no velocity.
            return Vector3.zero;
        }
    }
}
