// Stand-in for the Unity engine (UnityEngine): audio. Plain: no sound is made; an AudioSource keeps
// its fields and its play state. After Play it is playing until Stop, or until its clip's length
// has passed in unscaled time (never, when looping or without a clip).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		// For hosts and tests: a clip of the given length in seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;

		bool _playing;
		float _startTime;

		public bool isPlaying
		{
			get { return _playing && (clip == null || loop || Time.realtimeSinceStartup - _startTime < clip.length); }
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			_playing = true;
			_startTime = Time.realtimeSinceStartup + delay;
		}

		public void Stop() { _playing = false; }
	}
}
