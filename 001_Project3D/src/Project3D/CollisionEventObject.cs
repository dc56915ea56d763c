/*
 * A field object that reports overlaps as event hits and does nothing per frame. A box query
 * counts only if the game-system event check for this object's Key also passes. A segment query
 * needs only geometric contact with the box. Objects one unit or wider get a hit offset taken from
 * their size.
 */
using UnityEngine;

namespace Project3D
{
	public class CollisionEventObject : FieldObject 
	{
		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			// For objects at least one unit wide in X or Z, HitOffset comes from the XZ size. For
			// example, size x=2, z=3 gives x = 2-0.5 = 1.5 and z = -3+0.5 = -2.5. With gravity on,
			// y becomes the ground height under the object minus its own Y.
			if(this.Size.x >= 1.0f || this.Size.z >= 1.0f)
			{
				this.HitOffset = this.Size.GetXZ();
				this.HitOffset.z = -this.HitOffset.z;
				this.HitOffset.x -= 0.5f;
				this.HitOffset.z += 0.5f;
				if(data.GravityFlag == true)
				{
					var hitData = FieldManager.GetGroundData(this,true);
					float groundY = hitData.pos.y;
					this.HitOffset.y = (groundY - this.Y);
				}
			}
		}
		public override void OnNext(float deltaTime)
		{
		}
		public override HitObjectData GetEventData(Box box,MeshType type)
		{
			HitData hitData = ShapeUtility.GetHitData(this.Box,box);
			if(hitData.isHit == false) return HitObjectData.Null;
			// The geometric overlap is discarded unless the event check for this Key returns true.
			if(!Glb.Wk.game_system.Scr_event_go_chk_sub_hit(Glb.Wk.game_system.gameLibWork,(short)this.Key,1,1)) return HitObjectData.Null;
			return new HitObjectData(this,hitData,TileType.NONE);
		}
		public override HitObjectData GetEventData(Segment3 seg,MeshType type)
		{
			HitData hitData = ShapeUtility.GetHitData(this.Box,seg);
			if(hitData.isHit == false) return HitObjectData.Null;
		    return new HitObjectData(this,hitData,TileType.NONE);
		}
	}
}
