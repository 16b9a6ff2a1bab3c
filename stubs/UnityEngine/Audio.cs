// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener): plain state holders that read
// back what was set; nothing is played, and a source plays until it is stopped or paused.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		bool m_IsPlaying;

		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop;
		public float minDistance = 1.0f;
		public float maxDistance = 500.0f;
		public float dopplerLevel = 1.0f;
		public float spread;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		public bool isPlaying { get { return m_IsPlaying; } }

		// As in the engine, a disabled source or one on an inactive object does not play.
		public void Play()
		{
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_IsPlaying = true;
		}

		public void Stop()
		{
			m_IsPlaying = false;
		}

		public void Pause()
		{
			m_IsPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
