// Stand-in for UnityEngine.Time: a fixed-step clock that only EngineLoop moves (one EngineLoop.FrameDelta per frame,
// 1/30 s by default); realtimeSinceStartup moves with it too, so runs are repeatable.
namespace UnityEngine
{
	public class Time
	{
		internal static double s_Time;
		static float s_FixedDeltaTime = 0.02f;

		public static float deltaTime => EngineLoop.FrameDelta;
		public static float realtimeSinceStartup => (float)s_Time;

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		internal static void Advance(float frame)
		{
			s_Time += frame;
		}

		internal static void ResetAll()
		{
			s_Time = 0;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
