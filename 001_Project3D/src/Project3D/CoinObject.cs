/*
 * A collision-event object that forces a fixed small size and no shadow casting before base
 * initialisation runs.
 */
using UnityEngine;

namespace Project3D
{
	public class CoinObject : CollisionEventObject
	{
		public override void Init(ObjectInitData data)
		{
			data.Size = new Vector3(0.3f,0.5f,0.3f);
			data.ShadowType = ShadowType.NoCast;
			base.Init(data);
		}
	}
}
