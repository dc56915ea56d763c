/*
 * Gathers the SpringManager components under a model at construction, so SetRatio can set
 * dynamicRatio on all of them at once.
 */
using UnityEngine;
using UnityChan;

namespace Project3D
{
	public class SpringBoneManagers
	{
		public SpringManager[] array;

		public SpringBoneManagers( GameObject model )
		{
			array = model.GetComponentsInChildren<SpringManager>();
		}

		public void SetRatio( float value )
		{
			for( var i = 0; i < array.Length; i++ )
			{
				array[i].dynamicRatio = value;
			}
		}
	}
}
