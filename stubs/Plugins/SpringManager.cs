// Stand-in for the third-party spring-bone manager component (UnityChan.SpringManager): keeps the ratio of spring motion
// that the field code sets; it moves no bones.
using UnityEngine;

namespace UnityChan
{
	public class SpringManager : MonoBehaviour
	{
		/// <summary>How much of the spring motion applies: 0 none, 1 full.</summary>
		public float dynamicRatio = 1.0f;
	}
}
