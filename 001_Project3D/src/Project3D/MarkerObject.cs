/*
 * A renderer-backed marker whose visibility is the renderer's enabled state. Its colour comes from
 * a table by ID and is applied through one reused property block, so the material itself is not
 * changed.
 */
using UnityEngine;

namespace Project3D
{
	public class MarkerObject : MonoBehaviour
	{
		Renderer m_renderer;
		/// <summary>
		/// Looks up the Renderer on first use and caches it.
		/// </summary>
		Renderer renderer => m_renderer ?? (m_renderer = GetComponent<Renderer>());
		public bool Enabled
		{
			get
			{
				return renderer.enabled;
			}
			set
			{
				if(renderer.enabled != value)
				{
					renderer.enabled = value;
				}
			}
		}
		public int ColorID;
		void Start()
		{
			this.gameObject.layer = 0;
		}
		MaterialPropertyBlock block = null;
		public void SetData(int colorID)
		{
			this.ColorID = colorID;
			if(this.block == null)
			{
				this.block = new MaterialPropertyBlock();
			}
			this.block.SetColor("_Color",DataTable.GetMarkerColor(colorID));
			renderer.SetPropertyBlock(this.block);
		}
	}
}
