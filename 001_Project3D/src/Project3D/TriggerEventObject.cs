/*
 * Event trigger volume with no physical collision, since the X/Y/Z hit queries always return Null.
 * While active, each OnNext finds the event overlapping its Box. It adds a HitCharaData pair only
 * when the hit key differs from last frame's, so staying in contact is recorded once.
 */
namespace Project3D
{
	/// <summary>
	/// トリガー判定用関連データ
	/// </summary>
	public class TriggerEventObject : FieldObject
	{
		public HitObjectData Hit;
		public override void Init(ObjectInitData data)
		{
			base.Init(data);
		}
		public override HitData GetHitX(HitCheckData data)
		{
			return HitData.Null;
		}
		public override HitObjectData GetHitY(HitCheckData data)
		{
			return HitObjectData.Null;
		}
		public override HitData GetHitZ(HitCheckData data)
		{
			return HitData.Null;
		}
		public override void OnNext(float deltaTime)
		{
			if (!gameObject.activeSelf)
				return;
			HitObjectData hit = FieldManager.GetEventData(Box, MeshType.EventTrigger, Key);
			if (hit.isHit && hit.Key != Hit.Key)
				FieldManager.HitCharaData.Add(new HitCharaData(Key, hit.Key));
			Hit = hit;
		}
	}
}
