using System.Linq;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// モデルのコンポーネント配列のキャッシュ (毎回 GetComponentsInChildren しないため)
	/// </summary>
	public class ArrayCacheData
	{
		/// <summary>
		/// アニメーター (AnimatorUpdate.Animator)
		/// </summary>
		public AnimatorUpdate[] animators;
		public Renderer[] renderers;

		public ArrayCacheData(GameObject model)
		{
			if (model == null)
			{
				animators = new AnimatorUpdate[0];
				renderers = new Renderer[0];
				return;
			}
			var list = model.GetComponentsInChildren<AnimatorUpdate>(true);
			// AnimatorUpdate finds its Animator in Start; the cache may be read before that, and
			// one without an Animator is left out.
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].Animator == null)
				{
					list[i].Animator = list[i].GetComponentInChildren<Animator>();
				}
			}
			animators = list.Where(x => x.Animator != null).ToArray();
			renderers = model.GetComponentsInChildren<Renderer>(true);
		}
	}
}
