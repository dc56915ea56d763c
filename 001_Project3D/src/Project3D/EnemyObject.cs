using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// フィールドの敵 (シンボル)
	/// <para>箱は敵の判定 (MeshType.Enemy) にだけ答える: プレイヤーが触れると GetEnemyID で敵の番号が返る</para>
	/// </summary>
	public class EnemyObject : FieldObject
	{
		public override HitObjectData GetEventData(Box box, MeshType type)
		{
			if (!TileUtility.HasMask(type, MeshType.Enemy)) return HitObjectData.Null;
			HitData hit = ShapeUtility.GetHitData(Box, box);
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}

		public override HitObjectData GetEventData(Segment3 seg, MeshType type)
		{
			if (!TileUtility.HasMask(type, MeshType.Enemy)) return HitObjectData.Null;
			HitData hit = ShapeUtility.GetHitData(Box, seg);
			return (!hit.isHit) ? HitObjectData.Null : new HitObjectData(this, hit);
		}
	}
}
