/*
 * Measures the wall-clock time between frame starts. Whichever of FixedUpdate or Update runs first
 * in a new frame stores the stopwatch's elapsed milliseconds in lastFrametime and restarts it.
 */
using System.Diagnostics;

using UnityEngine;

namespace RENMETIX
{
	public class LoadBalancingStartFrameTracker : MonoBehaviour
	{
		public Stopwatch stopWatch = new Stopwatch();

		public float lastFrametime;

		private int currentFrame;

		private void FixedUpdate()
		{
			TryStartFrame();
		}

		private void Update()
		{
			TryStartFrame();
		}

		private void TryStartFrame()
		{
			int newFrame = Time.frameCount;

			// Both callbacks can run several times per frame; the frame-count check makes only the
			// first call count.
			if (currentFrame != newFrame)
			{
				lastFrametime = stopWatch.ElapsedMillisecondsFloat();
				stopWatch.Restart();
				currentFrame = newFrame;
			}
		}
	}
}
