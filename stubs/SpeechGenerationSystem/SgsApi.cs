// Stand-in for the Speech Generation System (text to speech): no voice model is loaded, so no speech is generated.
using System;

namespace SpeechGenerationSystem {
	public struct PcmData {
		public float[] Value;
		public int Length;
		public int Channels;
		public int SampleRate;
	}

	public class SgsApi : IDisposable {
		public PcmData PcmData { get; private set; }

		public void Init(string dataPath, string modelPath, string configPath, int speakerId) {
		}

		/// <summary>Fails without a voice model; PcmData then holds no samples.</summary>
		public bool GenerateSpeech(string text) {
			PcmData = new PcmData { Value = new float[0] };
			return false;
		}

		public void Dispose() {
		}
	}
}
