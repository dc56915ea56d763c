/*
 * Event block with its own collision mesh, all relative to Position. The mesh has four vertical
 * wall segments, and ground triangles: a top quad at height 2*Size.y and, unless turned off, a
 * bottom quad at 0. Init calls SetMeshData, which subclasses replace to shape or retype these
 * pieces. The Get* queries sweep segments from the mover's box against the pieces and keep the hit
 * with the smallest L. Box contact events are reported only when a game-system check keyed by Key
 * passes.
 */
using UnityEngine;


namespace Project3D
{
	/// <summary>
	/// リフトの台など位置情報
	/// 触れたらイベント
	/// </summary>
	public class TalkEventObject : FieldObject
	{
		[SerializeField,EnumFlags]
		protected MeshType WallType;
		[SerializeField,EnumFlags]
		protected MeshType GroundType;

		[SerializeField]
		WallMeshData[]	walls;
		[SerializeField]
		GroundMeshData[] grounds;

		protected virtual void SetMeshData()
		{
			// Walls are built 0.5 taller, and Size is restored before the ground is built, so
			// walls rise 1.0 above the top surface. For example, with Size.y 0.5 the walls span 0
			// to 2 and the top is at 1. Type and both mesh types are forced here, whatever was
			// serialized.
			Size.y += 0.5f;
			Type = ObjectID.TalkEvent;
			WallType = MeshType.Lift;
			GroundType = MeshType.Lift;
			SetWallMeshData(Size);
			Size.y -= 0.5f;
			SetGroundMeshData(Size);
		}

		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			SetMeshData();
		}

		protected void SetWallMeshData(Vector3 Size)
		{
			walls = new WallMeshData[4];

			Vector2 size = Size.ZtoY();
			
			// Each side starts at a corner and runs twice the half-extent. Walls 0 and 1 lie at +X
			// and −X, and walls 2 and 3 at either end of the second axis. GetHitX and GetHitZ
			// depend on this order when picking the side that faces the mover.
			Vector2[] point = { size, -size, new Vector2(-size.x, size.y), new Vector2(size.x, -size.y) };
			Vector2[] offset = {
				new Vector2(0, -size.y*2),
				new Vector2(0, size.y*2),
				new Vector2(size.x*2, 0),
				new Vector2(-size.x*2, 0),
			};
			for (int i = 0; i < 4; ++i)
			{
				walls[i].seg = new Segment2(point[i],offset[i]);
				walls[i].minY = 0.0f;
				walls[i].maxY = Size.y * 2.0f;
				walls[i].Type = WallType;
			}
		}

		protected void SetGroundMeshData(Vector3 Size,bool collison = true)
		{
			grounds = new GroundMeshData[4];
			grounds[0].normal = Vector3.up;
			// The top quad is two triangles at 2*Size.y that share the diagonal from (−x, −z) to
			// (x, z). If collison is false, entries 2 and 3 keep their default values.
			grounds[0].p0 = new Vector3(-Size.x, Size.y * 2, -Size.z);
			grounds[0].p1 = new Vector3(-Size.x, Size.y * 2, Size.z);
			grounds[0].p2 = new Vector3(Size.x, Size.y * 2, Size.z);
			grounds[0].type = GroundType;
			grounds[1].normal = Vector3.up;
            grounds[1].p0 = new Vector3(-Size.x, Size.y * 2, -Size.z);
            grounds[1].p1 = new Vector3(Size.x, Size.y * 2, Size.z);
            grounds[1].p2 = new Vector3(Size.x, Size.y * 2, -Size.z);
            grounds[1].type = GroundType;
			if (collison)
			{
				grounds[2].normal = Vector3.up;
				grounds[2].p0 = new Vector3(-Size.x, 0, -Size.z);
				grounds[2].p1 = new Vector3(-Size.x, 0, Size.z);
				grounds[2].p2 = new Vector3(Size.x, 0, Size.z);
				grounds[2].type = MeshType.Collision;
				grounds[3].normal = Vector3.up;
				grounds[3].p0 = new Vector3(-Size.x, 0, -Size.z);
                grounds[3].p1 = new Vector3(Size.x, 0, Size.z);
                grounds[3].p2 = new Vector3(Size.x, 0, -Size.z);
				grounds[3].type = MeshType.Collision;
			}
		}

		public override HitData GetHitX(HitCheckData obj)
		{
			Vector3	p = obj.pos;
			float	x = obj.v.x;
			// The sweep is lengthened by the mover's half-extent in its direction of travel, so
			// its leading face is tested. Zero velocity gives a zero-length sweep. The two
			// segments run from opposite corners of the box.
			x += (x<0)? -obj.size.x :(x>0)?obj.size.x:0;

			var	seg = new Segment3( p + new Vector3( 0, -obj.size.y, -obj.size.z ) , new Vector3( x, 0, 0 ) );
			var	seg2 = new Segment3( p + new Vector3( 0, obj.size.y , obj.size.z ) , new Vector3( x, 0, 0 ) );
            var index = (x < 0) ? 0 : 1;
			return ShapeUtility.GetHitData(walls[index], Position, seg, seg2, obj.MeshType);
		}

		public override HitData GetHitZ(HitCheckData obj)
		{
			Vector3	p = obj.pos;
			float	z = obj.v.z;
			z += (z<0)? -obj.size.z :(z>0)?obj.size.z:0;

			var	seg = new Segment3( p + new Vector3( - obj.size.x, -obj.size.y, 0 ) , new Vector3( 0, 0, z ) );
			var	seg2 = new Segment3( p + new Vector3( obj.size.x , obj.size.y , 0 ) , new Vector3( 0, 0, z ) );
            var index = (z < 0) ? 2 : 3;
			return ShapeUtility.GetHitData(walls[index], Position, seg, seg2, obj.MeshType);
		}

		public override HitObjectData GetHitY(HitCheckData data)
		{
			HitData hit = HitData.Null;

			Vector3 p = data.pos;
			Vector3 e = data.v;
			e.y += (e.y < 0f) ? -data.size.y : ((e.y > 0f) ? data.size.y : 0f);
			Segment3 seg = new Segment3(p, e);
			// The sweep is cast down from the center and from four corners. Corners on the
			// positive sides are pulled in by 0.01. The nearest hit over all probes and triangles
			// wins, and a result is returned even on a miss.
			Vector3[] vector3 = {
				Vector3.zero,
				new Vector3(data.size.x - 0.01f, 0f, data.size.z - 0.01f),
				new Vector3(data.size.x - 0.01f, 0f, -data.size.z),
				new Vector3(-data.size.x, 0f, data.size.z - 0.01f),
				new Vector3(-data.size.x, 0f, -data.size.z)
			};
			for (int i = 0; i < vector3.Length; i++)
			{
				seg = new Segment3(p + vector3[i], e);

				for (int j = 0; j < grounds.Length; j++)
				{
					var check = ShapeUtility.GetHitData(grounds[j], Position, seg, data.MeshType);
					if (check.isHit && hit.L > check.L)
						hit = check;
				}
			}
			return new HitObjectData(this, hit);
		}

		public override HitObjectData GetEventData(Segment3 seg, MeshType type) 
		{
			return new HitObjectData(this, ShapeUtility.GetHitData(Box,seg));
        }

        public override HitObjectData GetEventData(Box box, MeshType type)
        {
			// Without a passing game-system check for this Key, contact produces no event.
			if (!Glb.Wk.game_system.Scr_event_go_chk_sub_hit(Glb.Wk.game_system.gameLibWork, (short)Key, 1, 1)) { return HitObjectData.Null; }
            return new HitObjectData(this, ShapeUtility.GetHitData(Box, box));
        }

        public override HitObjectData GetGroundData(Segment3 seg, MeshType type)
		{
			// Ground is skipped entirely unless the query type shares a flag with GroundType.
			if (!TileUtility.HasMask(type, GroundType))
				return HitObjectData.Null;
			HitData hit = HitData.Null;
			for (int i = 0; i < grounds.Length; i++)
			{
				var check = ShapeUtility.GetHitData(grounds[i], Position, seg, type);
				if (check.isHit && hit.L > check.L)
					hit = check;
			}
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}

		public override HitObjectData GetWallData(Segment3 seg, MeshType type)
		{
			HitData hit = HitData.Null;
			for (int i = 0; i < walls.Length; i++)
			{
                var check = ShapeUtility.GetHitData(walls[i], Position, seg, type);
                if (check.isHit && hit.L > check.L)
					hit = check;
			}
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}
		public override HitObjectData GetWallData(Segment3 seg, Vector3 size, MeshType type)
		{
			HitData hit = HitData.Null;
			// The two sweeps are offset by −size and +size, so they trace opposite corners of the
			// moving box.
			Segment3 seg2 = new Segment3(seg.s - size, seg.v);
			Segment3 seg3 = new Segment3(seg.s + size, seg.v);
			for (int i = 0; i < walls.Length; i++)
			{
				var check = ShapeUtility.GetHitData(walls[i], Position, seg2, seg3, type);
				if (check.isHit && hit.L > check.L)
					hit = check;
			}
			return new HitObjectData(this, hit);
		}

		public override void OnNext(float deltaTime)
		{
			base.OnNext(deltaTime);
			if (FieldManager.EventFlag) { return; }
		}

		public override void Draw()
		{
			// The meshes exist only after Init, so Draw checks them for null.
			if (walls != null)
			{
				for (int i = 0; i < walls.Length; i++)
					walls[i].Draw(Position);
			}
			if (grounds != null)
			{
				for (int i = 0; i < grounds.Length; i++)
					grounds[i].Draw(Position);
			}
		}
	}
}
