// Stand-in for the engine's video player (UnityEngine.Video): nothing is decoded or shown; a prepared video plays for its clip's length.
namespace UnityEngine.Video
{
	public sealed class VideoClip : Object
	{
		[field: SerializeField] public double length { get; set; }
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		public event ErrorEventHandler errorReceived;

		bool playing;
		bool paused;
		float startedAt;
		float playedBefore;

		[field: SerializeField] public VideoClip clip { get; set; }
		[field: SerializeField] public Camera targetCamera { get; set; }
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public bool isLooping { get; set; }
		public bool isPrepared { get; private set; }
		public Texture texture => isPrepared ? targetTexture : null;

		double played => playedBefore + (playing && !paused ? Time.time - startedAt : 0f);

		// Playing until the clip's length has passed in game time.
		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !isLooping && played >= (clip != null ? clip.length : 0.0))
					playing = false;
				return playing && !paused;
			}
		}

		public bool isPaused => paused;

		/// <summary>
		/// Preparation finishes at once in this stub, whereas in Unity Prepare works in the
		/// background and isPrepared turns true only later.
		/// </summary>
		public void Prepare() => isPrepared = true;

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
