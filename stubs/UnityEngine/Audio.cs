// Stand-in for the engine's audio (AudioSource, AudioClip; namespace UnityEngine.Audio): sources keep clip, volume and play state; no sound is made and nothing ends by itself.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Placeholder clip (as handed out for missing sound files): no samples.
		public AudioClip()
		{
		}

		public float length { get; private set; }
	}

	// isPlaying is true from Play (with a clip) until Stop or Pause; there is no playback clock to end it.
	public sealed class AudioSource : Behaviour
	{
		float m_Volume = 1f;
		bool m_Playing;
		readonly List<AudioClip> m_OneShots = new List<AudioClip>();

		public AudioClip clip;
		public bool loop;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool isPlaying { get { return m_Playing; } }

		// The clips started with PlayOneShot since the last Stop, oldest first.
		public IList<AudioClip> oneShots { get { return m_OneShots.AsReadOnly(); } }

		public void Play()
		{
			m_Playing = clip != null;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_OneShots.Clear();
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) m_OneShots.Add(clip);
		}
	}
}

namespace UnityEngine.Audio
{
	// The code only imports this namespace; a namespace exists for the compiler once it holds a type.
	internal static class NamespaceAnchor
	{
	}
}
