/*
 * A holdable field object with fixed size and wall and ground mesh data. Each frame it falls under
 * gravity onto Ground meshes while OnNextFlag is set. It answers segment queries only when the
 * query's mesh type includes EventTrigger.
 */
using System;
using UnityEngine;

namespace Project3D
{
	public class HoldObject : TalkEventObject
	{
		/// <summary>
		/// Sealed so every subclass keeps this size, type and mesh setup. The ground mesh is built
		/// with the extra flag set to true.
		/// </summary>
		protected sealed override void SetMeshData()
		{
			this.Size = new Vector3(0.45f,0.5f,0.45f);
			this.GimmickID = MapGimmickID.HoldObject;
			this.Type = ObjectID.HoldObject;
			this.WallType = MeshType.JumpWall;
			this.GroundType = MeshType.Ground;
			SetWallMeshData(this.Size);
			SetGroundMeshData(this.Size,true);
		}
		public override void OnNext(float deltaTime)
		{
			if(!this.OnNextFlag) return;
			this.SetGravity(MeshType.Ground);
		}
		
		public override HitObjectData GetEventData(Segment3 seg,MeshType type)
		{
			if(!TileUtility.HasMask(type,MeshType.EventTrigger)) return HitObjectData.Null;
			HitData hitData = ShapeUtility.GetHitData(this.Box,seg);
			if(hitData.isHit == false) return HitObjectData.Null;
			return new HitObjectData(this,hitData,TileType.NONE);
		}
		
	}
}
