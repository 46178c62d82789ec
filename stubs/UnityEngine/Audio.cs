// Part of the stand-in for the Unity 4.x engine (not available here): AudioSource, AudioClip and AudioListener; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; a blank clip lasts 1 s.</summary>
		public float length { get; set; } = 1f;
	}

	/// <summary>isPlaying stays true from Play until the clip's length has passed (real time) or Stop.</summary>
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		double m_StartedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }

		public bool isPlaying
		{
			get { return m_Playing && clip != null && EnginePlayer.realtime - m_StartedAt < clip.length; }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartedAt = EnginePlayer.realtime;
		}

		public void Stop() { m_Playing = false; }

		internal override void Copied() { m_Playing = false; }
	}

	public class AudioListener : Behaviour
	{
	}
}
