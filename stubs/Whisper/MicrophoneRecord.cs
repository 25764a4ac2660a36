// Stand-in for whisper.unity's microphone recorder: keeps the recording state; with no device, a recording holds no samples.
using UnityEngine;

namespace Whisper.Utils {
	public struct AudioChunk {
		public float[] Data;
		public int Frequency;
		public int Channels;
	}

	public delegate void OnRecordStopDelegate(AudioChunk recordedAudio);

	public class MicrophoneRecord : MonoBehaviour {
		const int FREQUENCY = 16000;

		public string SelectedMicDevice { get; set; }
		public bool IsRecording { get; private set; }

		public event OnRecordStopDelegate OnRecordStop;

		public void StartRecord() {
			IsRecording = true;
		}

		public void StopRecord() {
			if (!IsRecording) return;
			IsRecording = false;
			OnRecordStop?.Invoke(new AudioChunk { Data = new float[0], Frequency = FREQUENCY, Channels = 1 });
		}
	}
}
