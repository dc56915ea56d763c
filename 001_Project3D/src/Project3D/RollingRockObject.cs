/*
 * Rolls a rock along its starting facing at a fixed speed, with gravity added to VY each frame.
 * GetNextPos moves it one axis at a time (X, then Z, then Y) through FieldManager and clamps it
 * against any surface it hits. OnNext flips both the velocity and the roll direction when the move
 * leaves the rock where it was, or when another rolling rock meets it head-on. It then commits the
 * position and spins the model about its center.
 */
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// 転がる岩
	/// </summary>
	public class RollingRockObject : FieldObject
	{
		public Vector3 startPos;
		public Quaternion startRot;
		public Quaternion rot;
		public float moveSpeed;
		public float rotSpeed;
		public int dir;

		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			startPos = Position;
			startRot = rot = Rotation;
			moveSpeed = data.prop[0];
			rotSpeed = data.prop[1];
			Velocity = startRot * transform.forward * moveSpeed;
			NotMoveRot = true;
			dir = 1;
		}

		private	Vector3	GetNextPos( Vector3 v )
		{
			Vector3	p = Position;
			float	x;

			var	h = FieldManager.GetNextX( GetHitCheckData(p + OffsetY,v, MeshType.RollingRock ) );

			//	めり込み排除＆壁の判定ＸＺ
			if (h.isHit){
				// On a hit, the rock is set 0.01 off the surface along its normal, then drawn back
				// by Size.x against its motion, so its side touches the wall rather than its
				// center.
				p.x = h.pos.x + h.normal.x * 0.01f;
				p.x += (v.x<0)?Size.x:-Size.x;
				x = p.x;
			}else{
				x = p.x + v.x;
			}

            h = FieldManager.GetNextZ(GetHitCheckData(p + OffsetY, v, MeshType.RollingRock));
			if ( h.isHit ){
				p.z = h.pos.z + h.normal.z * 0.01f;
				p.z += (v.z<0)?Size.z:-Size.z;
			}else{
				p.z += v.z;
			}

			// X is written only after the Z test, so both wall checks start from the same unmoved
			// position.
			p.x = x;
			
			//	地形判定Ｙ
            h = FieldManager.GetNextY(GetHitCheckData(p + OffsetY, v, MeshType.RollingRock));

			isGround = h.isHit;
			if ( h.isHit ){
				p.y = h.pos.y;
				// Landing (v.y <= 0) rests the base on the hit height. A hit while rising puts the
				// rock Size.y*2 below it.
				p.y += (v.y<=0)?0:-Size.y*2;
				VY = 0;
			}else{
				p.y += v.y;
			}

			return	p;
		}

		public override void OnNext(float deltaTime)
		{
			if (!OnNextFlag)
				return;

			//	イベント中は動かない
			if ( FieldManager.EventFlag ){ return; }

			//  重力移動
			VY += -GravityScale;
			
			var p = GetNextPos( Velocity );
			//	前のポジションと同じだったら方向を入れ替える
			if ( p == Position ){
				Velocity = -Velocity;
				dir = -dir;
			}

			Box box = new Box( p + OffsetY, Box.size );

			//	転がった先に別の岩がいたら方向を入れ替える
			var	info = FieldManager.GetEventData( box, MeshType.Object, Key );
			if ( info.isHit ){
				// Only a rock whose contact normal is exactly opposite the travel direction counts
				// as head-on.
				if ( info.GimID == MapGimmickID.RollingRock && info.normal == -Velocity.normalized )
				{
					Velocity = -Velocity;
					dir = -dir;
				}
			}

			UpdatePosition(p);

			Model.transform.RotateAround(Center, Model.transform.right, deltaTime * rotSpeed * dir);
		}

		// An event only holds the rock (OnNext); it rolls on after it, its velocity kept.
		public override void OnEvent()
		{
		}

		public override HitObjectData GetEventData(Box box, MeshType type)
		{
			HitData hit = ShapeUtility.GetHitData(Box, box);
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}
	}
}
