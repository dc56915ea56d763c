/*
 * Gives gameSystem a helper that fetches an image-effect component on the base camera, or adds it
 * when it is absent. Small records pair each effect with a copy of the script numbers that set it.
 * The static list is shared by every record.
 */
using System.Collections.Generic;

/// <summary>
/// スクリプトの画面効果 (カメラの ImageEffects を 1 つ持ち、指示の数値を覚える)
/// </summary>
public partial class gameSystem
{
	// ゲームのカメラ ("Main Camera") の画面効果コンポーネント (無ければ付ける)
	T GetCamera<T>() where T : UnityEngine.Component
	{
		T effect = Glb.Wk.base_camera.GetComponent<T>();
		if (effect == null) effect = Glb.Wk.base_camera.AddComponent<T>();
		return effect;
	}

	public class ImageEffect
	{
		public static List<ImageEffect> _list = new List<ImageEffect>();

		public int[]	num;					// 指示の数値 (msg_num の写し)

		/// <summary>
		/// A null msg_num throws here, and later edits to num never reach msg_num.
		/// </summary>
		public void Init(int[] msg_num)
		{
			// msg_num は次の指示で書き換わるので写しを持つ
			num = (int[])msg_num.Clone();
		}
	}

	public class Twirl : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Twirl effect;
	}

	public class Vortex : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Vortex effect;
	}

	public class Vignette : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect;
	}

	public class SepiaTone : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.SepiaTone effect;
	}

	public class Bloom : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Bloom effect;
	}
}
