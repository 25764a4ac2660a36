// Stand-in for the engine's video player (UnityEngine.Video): nothing is decoded or shown; a prepared video plays for its clip's length.
namespace UnityEngine.Video
{
	public sealed class VideoClip : Object
	{
		public double length { get; set; }
		public uint width { get; set; }
		public uint height { get; set; }
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;
		public event ErrorEventHandler errorReceived;

		bool playing;
		bool paused;
		float startedAt;
		float playedBefore;

		public VideoClip clip { get; set; }
		public string url { get; set; }
		public Camera targetCamera { get; set; }
		public RenderTexture targetTexture { get; set; }
		public bool isLooping { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPrepared { get; private set; }
		public Texture texture => isPrepared ? targetTexture : null;
		public double length => clip != null ? clip.length : 0.0;

		public double time
		{
			get
			{
				double t = playedBefore + (playing && !paused ? Time.time - startedAt : 0f);
				return isLooping || length <= 0.0 ? t : System.Math.Min(t, length);
			}
		}

		// Playing until the clip's length has passed in game time.
		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !isLooping && time >= length)
				{
					playing = false;
					loopPointReached?.Invoke(this);
				}
				return playing && !paused;
			}
		}

		public bool isPaused => paused;

		public void Prepare()
		{
			isPrepared = true;
			prepareCompleted?.Invoke(this);
		}

		public void Play()
		{
			if (!isPrepared)
				Prepare();
			if (!playing)
				playedBefore = 0f;
			if (!playing || paused)
				startedAt = Time.time;
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			if (playing && !paused)
				playedBefore += Time.time - startedAt;
			paused = true;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			playedBefore = 0f;
			isPrepared = false;
		}
	}
}
