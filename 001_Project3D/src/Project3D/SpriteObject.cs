/*
 * While enabled, turns the object on each FieldManager update tick to face along the field
 * camera's forward direction.
 */
using UnityEngine;
using UniRx;

namespace Project3D
{
	public class SpriteObject : MonoBehaviour
	{
		void Start()
		{
			FieldManager.UpdateStream
				.Where( _ => enabled )
				.Subscribe( _ => transform.rotation = Quaternion.LookRotation( FieldManager.Camera.transform.forward ) )
				.AddTo( this );
		}
	}
}
