// Stand-in for the engine's particle system (ParticleSystem, its MainModule, ParticleSystemStopAction): it keeps its play state and settings and emits nothing;
// its playback time runs while it plays.
namespace UnityEngine
{
	public enum ParticleSystemStopAction
	{
		None = 0,
		Disable = 1,
		Destroy = 2,
		Callback = 3,
	}

	// Playing from creation (playOnAwake, the engine's default) until Stop; alive while playing or paused.
	// Stopping with stopAction Destroy destroys the object, Disable deactivates it.
	// time runs by deltaTime * playbackSpeed each frame while it plays in an active object (EngineLoop.Step, after
	// Update); a system that does not loop stops when time reaches duration (no particle outlives it: none is emitted).
	// loop and duration start as the engine's defaults (looping, 5 s).
	public sealed class ParticleSystem : Component
	{
		bool m_Playing = true;
		bool m_Paused;
		ParticleSystemStopAction m_StopAction;

		public float time;
		public float duration = 5f;
		public bool loop = true;
		public float playbackSpeed = 1f;
		public float startSize = 1f;
		public Color startColor = Color.white;

		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public ParticleSystemStopAction stopAction
			{
				get { return m_System.m_StopAction; }
				set { m_System.m_StopAction = value; }
			}
		}

		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!m_Playing) return;
			m_Playing = false;
			m_Paused = true;
		}

		public bool IsAlive()
		{
			return m_Playing || m_Paused;
		}

		internal void Advance(float deltaTime)
		{
			if (!m_Playing || m_Destroyed || !gameObject.activeInHierarchy) return;
			time += deltaTime * playbackSpeed;
			if (loop || time < duration) return;
			time = duration;
			m_Playing = false;
			if (m_StopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
			else if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
		}
	}
}
