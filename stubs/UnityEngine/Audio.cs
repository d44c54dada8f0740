// Stand-in for the Unity engine: audio with no output. Sources only keep track of whether a clip is
// still playing, measured in real time (Time.realtimeSinceStartup).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;

		public float length => m_Length;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Loop;
		[SerializeField] float m_Volume = 1f;

		AudioClip playing;
		float playStart;
		float oneShotsEnd = -1f;

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

		// Busy while the clip from Play lasts (always when looping) or a one-shot is still sounding.
		public bool isPlaying
		{
			get
			{
				float now = Time.realtimeSinceStartup;
				return (playing != null && (m_Loop || now < playStart + playing.length)) || now < oneShotsEnd;
			}
		}

		public void Play()
		{
			playing = m_Clip;
			playStart = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = null;
			oneShotsEnd = -1f;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) oneShotsEnd = Math.Max(oneShotsEnd, Time.realtimeSinceStartup + clip.length);
		}
	}
}
