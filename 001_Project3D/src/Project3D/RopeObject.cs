/*
 * Rope that swaps between two collision shapes when a field gimmick flag changes. With the flag
 * off it is a full box with Rope walls and normal hit and event tests. With it on it becomes a
 * thin ground plate: no walls, and the X/Z and event queries return Null. DistinctUntilChanged
 * lets SetMode run on the first value and then only on changes, and AddTo ends the subscription
 * with this object.
 */
using UnityEngine;
using UniRx;

namespace Project3D
{
	/// <summary>
	/// ロープ（雲）
	/// </summary>
	public class RopeObject : TalkEventObject
	{
		public bool Flag;
		public Vector3 GroundSize;
		public Vector3 BoxSize;

		public override Vector3 Scale
		{
			get { return Model.transform.localScale; }
			set { Model.transform.localScale = value; }
		}

		protected override void SetMeshData()
		{
			SetWallMeshData(Size);
			SetGroundMeshData(Size);
		}

		public override HitObjectData GetEventData(Segment3 seg, MeshType type)
		{
			if (Flag)
				return HitObjectData.Null;
			HitData hit = ShapeUtility.GetHitData(Box, seg);
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}

		public override HitObjectData GetEventData(Box box, MeshType type)
		{
			if (Flag)
				return HitObjectData.Null;
			return base.GetEventData(box, type);
		}

		public override HitData GetHitX(HitCheckData obj)
		{
			if (Flag)
				return HitData.Null;
			return base.GetHitX(obj);
		}
		public override HitData GetHitZ(HitCheckData obj)
		{
			if (Flag)
				return HitData.Null;
			return base.GetHitZ(obj);
		}

		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			GroundSize = BoxSize = Size;
			GroundSize.y = 0.05f;
			// The plate is narrowed to 0.2 on X when the X extent is 0.5, and on Z otherwise. For
			// example, Size (0.5, 1, 2) gives a plate of (0.2, 0.05, 2).
			if (Mathf.Abs(GroundSize.x - 0.5f) < 0.00001f)
				GroundSize.x = 0.2f;
			else
				GroundSize.z = 0.2f;
			FieldManager.UpdateStream.Select((_) => FieldManager.CheckGimmick(GimmickID))
				.DistinctUntilChanged()
				.Subscribe((x)=> 
				{ 
					SetMode(x);
				}).AddTo(this);
		}

		private void SetMode(bool flag)
		{
			Flag = flag;
			if (flag)
			{
				Size = GroundSize;
				WallType = MeshType.None;
				GroundType = MeshType.Ground;
				SetMeshData();
			}
			else
			{
				Size = BoxSize;
				WallType = MeshType.Rope;
				GroundType = MeshType.Collision;
				SetMeshData();
			}
		}
	}
}
