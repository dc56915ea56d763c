// Stand-in for the engine's Standard Assets image effects (UnityStandardAssets.ImageEffects) and the namespace UnityStandardAssets.CrossPlatformInput: camera effects that keep their settings and draw nothing.
namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
	}

	public class Vortex : MonoBehaviour
	{
	}

	public class Twirl : MonoBehaviour
	{
	}

	public class SepiaTone : MonoBehaviour
	{
	}

	public class Bloom : MonoBehaviour
	{
	}
}

namespace UnityStandardAssets.CrossPlatformInput
{
	// The code only imports this namespace; a namespace exists for the compiler once it holds a type.
	internal static class NamespaceAnchor
	{
	}
}
