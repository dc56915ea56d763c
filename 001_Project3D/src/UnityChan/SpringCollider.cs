/*
 * Holds only a radius, which CharacterOptionSetting scales; the gizmo hook is empty.
 */
using UnityEngine;

namespace UnityChan
{
	public class SpringCollider : MonoBehaviour
	{
		public float radius = 0.5f;

		void OnDrawGizmosSelected()
		{

		}
	}
}
