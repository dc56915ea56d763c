/*
 * Positions, scales, shows or hides and orients an object through its transform and its Renderer,
 * which is fetched on first use and cached.
 */
using UnityEngine;

namespace Project3D
{
	public class ShadowObject : MonoBehaviour
	{
		Renderer m_renderer;

		Renderer renderer { get { return m_renderer ?? ( m_renderer = GetComponent<Renderer>() ); } }

		public Vector3 Position { get { return transform.position; } set { transform.position = value; } }

		public Vector3 Scale { get { return transform.localScale; } set { transform.localScale = value; } }

		public bool Enabled { get { return renderer.enabled; } set { if( renderer.enabled != value ) { renderer.enabled = value; } } }

		public void SetRotation( Vector3 normal )
		{
			if( normal == Vector3.zero )
			{
				return;
			}

			// Turns the object so its local up axis points along normal; a zero normal is ignored
			// because LookRotation cannot use it.
			transform.rotation = Quaternion.LookRotation( normal ) * Quaternion.Euler( 90, 0, 0 );
		}
	}
}
