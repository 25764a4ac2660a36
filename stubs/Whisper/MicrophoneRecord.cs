// Stand-in for whisper.unity's microphone recorder: keeps the recording state; a recording holds silence as long as it lasted.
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

		float startTime;

		public void StartRecord() {
			IsRecording = true;
			startTime = Time.realtimeSinceStartup;
		}

		public void StopRecord() {
			if (!IsRecording) return;
			IsRecording = false;
			OnRecordStop?.Invoke(new AudioChunk { Data = new float[(int)((Time.realtimeSinceStartup - startTime) * FREQUENCY)], Frequency = FREQUENCY, Channels = 1 });
		}
	}
}
