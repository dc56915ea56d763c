using UnityEngine;

namespace uGUI
{
	/// <summary>
	/// HP / MP gauge of the status menu: the bar is scaled along x to value / max (0 to 1). The numbers
	/// themselves are written by StatusDrawer.
	/// </summary>
	public class Gauge : MonoBehaviour
	{
		// バー (左端を基点にしたもの)。無ければ自分自身を伸縮する
		[SerializeField]
		private Transform m_Bar;

		public void Init(int value, int max)
		{
			float rate = max > 0 ? Mathf.Clamp01((float)value / max) : 0f;
			var bar = m_Bar != null ? m_Bar : transform;
			var scale = bar.localScale;
			scale.x = rate;
			bar.localScale = scale;
		}
	}
}
