/*
 * Swings a block back and forth. Each OnNext advances the phase count and offsets a point along
 * the axis perpendicular to forward by sin(count) times rotTime. It then puts that point at
 * distance Size.y from Position, in the direction away from the pivot at Position + OffsetY, and
 * tilts Rotation to point back at the pivot. GetEventData tests hits at the swinging point, not at
 * Position.
 */
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// ゆれるブロック
	/// </summary>
	public class PendulumObject : FieldObject
	{
		[SerializeField]
		float rotTime;
		[SerializeField]
		float rotCount;

		public float count;
		public Vector3 Pos;
		public Vector3 v;

		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			Pos = Position;
			Model.transform.localPosition += Vector3.up * 4.0f;
			rotTime = -3.0f;
			rotCount = 3.0f;
			// The first prop value is the starting phase, so blocks placed side by side can swing
			// out of step.
			count = data.prop[0];
			v = Vector3.Cross(forward, Vector3.up);
			// Size is rotated into world axes, and Abs keeps every extent positive.
			Size = (Rotation * Size).Abs();
		}

		public override HitObjectData GetEventData(Box box, MeshType type)
		{
			Box b = Box;
			b.pos = Pos + OffsetY;
			HitData hit = ShapeUtility.GetHitData(b, box);
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}

		public override void OnNext(float deltaTime)
		{
			count += deltaTime * rotCount;
			Pos = Position + v * Mathf.Sin(count) * rotTime;
			Vector3 o = Pos - (Position + OffsetY);
			Vector3 p = Position + (o.normalized * Size.y);
			Pos = p;
			HitOffset = Pos - Position;
			Vector3 po = ((Position + OffsetY) - p).normalized;
			Rotation = Quaternion.FromToRotation(Vector3.up, po) * Quaternion.LookRotation(forward, Vector3.up);
		}
	}

}
