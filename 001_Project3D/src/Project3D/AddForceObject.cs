/*
 * A field object whose size is re-oriented by its own rotation after initialisation.
 */
using UnityEngine;

namespace Project3D
{
	public class AddForceObject : FieldObject
	{
		public override void Init(ObjectInitData data)
		{
			base.Init(data);
			this.Size = (this.Rotation * this.Size).Abs();
		}

	}
}
