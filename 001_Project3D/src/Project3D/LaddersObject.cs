/*
 * A ladder field object whose Scale reads and writes the model transform directly. Every segment
 * hit on its box is tagged as a ladder tile with the ladder gimmick ID.
 */
using System;
using UnityEngine;
namespace Project3D
{
	public class LaddersObject : TalkEventObject
	{
		public override Vector3 Scale
		{
			get{return this.Model.transform.localScale;}
			set{this.Model.transform.localScale = value;}
		}
		public override void Init(ObjectInitData data)
		{
			data.ObjectID = ObjectID.Ladders;
			this.GroundType = MeshType.Object;
			base.Init(data);
			// The size is turned by the rotation so its extents follow the facing. Then the object
			// is pulled 0.4 units back against forward, and mesh data is set from the updated
			// size.
			this.Size = (this.Rotation * this.Size).Abs();
			Position += -forward*0.4f;
			this.SetMeshData();
		}
		public override HitObjectData GetEventData(Segment3 seg, MeshType type)
		{
			HitData hitData = ShapeUtility.GetHitData(this.Box,seg);
			if(hitData.isHit == false) return HitObjectData.Null;
			return new HitObjectData(this,hitData,TileType.NONE)
			{
				Type = TileType.Ladders,
				GimID = MapGimmickID.Ladders,
			};
		}
	}
}
