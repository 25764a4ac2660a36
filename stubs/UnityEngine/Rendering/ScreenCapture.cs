// Stand-in for the engine's ScreenCapture and ScalableBufferManager: there is no GPU, so a capture of the screen holds its size with clear pixels.
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static Texture2D CaptureScreenshotAsTexture(int superSize = 1) => new Texture2D(Screen.width * superSize, Screen.height * superSize, TextureFormat.RGBA32, false);

		public static void CaptureScreenshot(string filename, int superSize = 1) => File.WriteAllBytes(filename, CaptureScreenshotAsTexture(superSize).EncodeToPNG());
	}

	public static class ScalableBufferManager
	{
		public static float widthScaleFactor { get; private set; } = 1f;
		public static float heightScaleFactor { get; private set; } = 1f;

		public static void ResizeBuffers(float widthScale, float heightScale)
		{
			widthScaleFactor = widthScale;
			heightScaleFactor = heightScale;
		}
	}
}
