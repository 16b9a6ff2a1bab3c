// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener): plain state holders that read
// back what was set; nothing is heard. A source plays its clip for the clip's length (on the real clock, as
// sound does not follow Time.timeScale), then stops unless it loops; a paused source resumes where it was.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
	}

	public class AudioClip : Object
	{
		float m_Length;

		// Seconds.
		public float length { get { return m_Length; } }

		// A blank clip of that many samples.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		bool m_IsPlaying;
		bool m_Paused;

		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop;
		public float minDistance = 1.0f;
		public float maxDistance = 500.0f;
		public float dopplerLevel = 1.0f;
		public float spread;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		// Seconds into the clip.
		public float time;

		public bool isPlaying { get { return m_IsPlaying; } }

		// As in the engine, a disabled source or one on an inactive object does not play.
		public void Play()
		{
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (!m_Paused)
				time = 0.0f;
			m_Paused = false;
			m_IsPlaying = true;
		}

		public void Stop()
		{
			m_IsPlaying = false;
			m_Paused = false;
			time = 0.0f;
		}

		public void Pause()
		{
			if (m_IsPlaying)
				m_Paused = true;
			m_IsPlaying = false;
		}

		internal override void EngineUpdate()
		{
			if (!m_IsPlaying || clip == null)
				return;
			time += Time.unscaledDeltaTime;
			if (time < clip.length)
				return;
			if (!loop)
				Stop();
			else
				time = clip.length > 0.0f ? time % clip.length : 0.0f;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
