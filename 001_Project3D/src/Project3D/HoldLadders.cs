/*
 * A hold object whose segment hit is reported as a ladder only when the hit normal equals the
 * object's forward, so that one face acts as a ladder. Other faces give a plain hit, and queries
 * without EventTrigger get none.
 */
using System;
using UnityEngine;

namespace Project3D
{
	public class HoldLadders : HoldObject
	{
		public override HitObjectData GetEventData(Segment3 seg, MeshType type)
		{
			if(!TileUtility.HasMask(type,MeshType.EventTrigger)) return HitObjectData.Null;
			HitData hitData = ShapeUtility.GetHitData(this.Box,seg);
			if(hitData.isHit == false) return HitObjectData.Null;
			HitObjectData r = new HitObjectData(this,hitData,TileType.NONE);
			if(r.normal == this.forward)
			{
				r.ObjectID = ObjectID.Ladders;
				r.GimID = MapGimmickID.BoxLadders;
				r.Type = TileType.Ladders;
			}
			return r;
		}
	}
}
