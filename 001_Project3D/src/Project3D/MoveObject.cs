/*
 * An object that moves by a fixed vector every frame and turns back when it hits people, objects
 * or other movers, pausing for stopTime after each hit. Event queries never hit it. Meeting
 * another mover on a crossing axis makes it wait instead of reversing, which hitMoveObjectFlag
 * marks until the way ahead is clear.
 */
using System;
using UnityEngine;

namespace Project3D
{
	public class MoveObject : TalkEventObject
	{
		public override HitObjectData GetEventData(Box box,MeshType type)
		{
			return HitObjectData.Null;
		}
		public override HitObjectData GetEventData(Segment3 seg,MeshType type)
		{
			return HitObjectData.Null;
		}
		
		protected override void SetMeshData()
		{
			this.Size = Vector3.one*0.45f;
			this.WallType = MeshType.Object;
			this.GroundType = MeshType.Human | MeshType.Object;
			SetWallMeshData(this.Size);
			SetGroundMeshData(this.Size,false);
		}
		
		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			this.prevPos = this.Position;
			// Speed comes from prop[0] and is not scaled by deltaTime. For example, forward
			// (0,0,1) with prop[0] 0.05 moves 0.05 units per OnNext call.
			this.moveVec = forward * data.prop[0];
			// Tiny components left by rotating forward are zeroed so the axis tests below
			// (moveVec.x != 0) pick only the real movement axis.
			if(Mathf.Abs(moveVec.x) < 0.00001f)
			{
				moveVec.x = 0;
			}
			if(Mathf.Abs(moveVec.z) < 0.00001f)
			{
				moveVec.z = 0;
			}
		}
		[SerializeField] Vector3 moveVec;
		
		public bool stopFlag = false;
		public bool hitMoveObjectFlag = false;
		public float stopTime = 2.0f;
		public float stopCount = 0.0f;
		public override void OnNext(float deltaTime)
		{
			if(stopFlag)
			{
				this.Velocity = Vector3.zero;
				stopCount+=deltaTime;
				// While waiting on a crossing mover, the pause ends as soon as a probe ahead finds
				// nothing, without waiting out stopTime.
				if(hitMoveObjectFlag && this.moveVec.x != 0.0f)
				{
					var hit = FieldManager.GetNextX(GetHitCheckData(Position,moveVec,MeshType.Human | MeshType.Object | MeshType.MoveObject));
					if(hit.isHit == false)
					{
						stopCount = stopTime;
					}
				}
				if(hitMoveObjectFlag && this.moveVec.z != 0.0f)
				{
					var hit = FieldManager.GetNextZ(GetHitCheckData(Position,moveVec,MeshType.Human | MeshType.Object | MeshType.MoveObject));
					if(hit.isHit == false)
					{
						stopCount = stopTime;
					}
				}
				if(this.stopCount >= this.stopTime)
				{
					stopFlag = false;
					hitMoveObjectFlag = false;
				}
				return;
			}
			// Moves first, then probes ahead on each moving axis. A hit there reverses or holds
			// the object and starts a pause.
			UpdatePosition(this.Position + this.moveVec);
			if(this.moveVec.x != 0.0f)
			{
				InvertedX();
			}
			if(this.moveVec.z != 0.0f)
			{
				InvertedZ();
			}
			this.Velocity = moveVec;
		}
		/// <summary>
		/// Hitting a mover on the same axis, or anything else, reverses this axis. A mover without
		/// X motion makes this one wait without reversing. If the other is already waiting, nothing
		/// happens, so only one of the pair yields.
		/// </summary>
		void InvertedX()
		{
			HitObjectData hitData = FieldManager.GetNextX(GetHitCheckData(Position,moveVec,MeshType.Human | MeshType.Object | MeshType.MoveObject));
			if(hitData.isHit == true)
			{
				if(hitData.ObjectID == ObjectID.MoveObject)
				{
					MoveObject obj = hitData.obj.GetComponent<MoveObject>();
					if(obj.hitMoveObjectFlag) return;
					if(obj.moveVec.x != 0.0f)
					{
						this.moveVec.x = -this.moveVec.x;
					}else
					{
						hitMoveObjectFlag = true;
					}
				}else
				{
					this.moveVec.x = -this.moveVec.x;
				}
				stopFlag = true;
				stopCount = 0.0f;
				VX = 0;
			}
		}
		/// <summary>
		/// The same rules as InvertedX, applied to the Z axis.
		/// </summary>
		void InvertedZ()
		{
			HitObjectData hitData = FieldManager.GetNextZ(GetHitCheckData(Position,moveVec,MeshType.Human | MeshType.Object | MeshType.MoveObject));
			if(hitData.isHit == true)
			{
				if(hitData.ObjectID == ObjectID.MoveObject)
				{
					MoveObject obj = hitData.obj.GetComponent<MoveObject>();
					if(obj.hitMoveObjectFlag) return;
					if(obj.moveVec.z != 0.0f)
					{
						this.moveVec.z = -this.moveVec.z;
					}else
					{
						hitMoveObjectFlag = true;
					}
				}else
				{
					this.moveVec.z = -this.moveVec.z;
				}
				stopFlag = true;
				stopCount = 0.0f;
				VZ = 0;
			}
		}
	}
}
