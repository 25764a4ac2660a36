// Stand-in for whisper.unity (speech to text): no model is loaded, so a recognition hands back an empty text.
using System.Threading.Tasks;
using UnityEngine;

namespace Whisper {
	public class WhisperResult {
		public readonly string Result;

		public WhisperResult(string result) {
			Result = result;
		}
	}

	public class WhisperManager : MonoBehaviour {
		public Task InitModel() {
			return Task.CompletedTask;
		}

		public Task<WhisperResult> GetTextAsync(float[] samples, int frequency, int channels) {
			return Task.FromResult(new WhisperResult(""));
		}
	}
}
