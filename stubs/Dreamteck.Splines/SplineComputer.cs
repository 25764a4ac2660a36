// Stand-in for Dreamteck Splines: a SplineComputer keeps its points and evaluates them by straight segments between them.
using UnityEngine;

namespace Dreamteck.Splines {
	/// <summary>
	/// Positions follow straight segments between the points whatever type is set, unlike Dreamteck
	/// Splines, which curves the path for CatmullRom, BSpline and Bezier splines.
	/// </summary>
	public class Spline {
		public enum Type { CatmullRom, BSpline, Bezier, Linear }
	}

	public struct SplinePoint {
		public Vector3 position;
		public Vector3 normal;
	}

	public class SplineSample {
		public Vector3 position;
		public Vector3 up;
		public Vector3 forward;

		public Quaternion rotation => Quaternion.LookRotation(forward, up);
	}

	public class SplineComputer : MonoBehaviour {
		public Spline.Type type = Spline.Type.Linear;
		public int sampleRate = 10;

		[SerializeField]
		SplinePoint[] points = new SplinePoint[0];

		public Vector3 EvaluatePosition(double percent) {
			return Evaluate(percent).position;
		}

		/// <summary>Percent 0..1 runs evenly over the segments; inside a segment the point moves in a straight line.</summary>
		public SplineSample Evaluate(double percent) {
			SplineSample sample = new SplineSample { up = Vector3.up, forward = Vector3.forward };
			if (points.Length == 0) return sample;
			if (points.Length == 1) {
				sample.position = points[0].position;
				return sample;
			}
			double clamped = percent < 0.0 ? 0.0 : (percent > 1.0 ? 1.0 : percent);
			double scaled = clamped * (points.Length - 1);
			int index = (int)scaled;
			if (index >= points.Length - 1) index = points.Length - 2;
			float t = (float)(scaled - index);
			SplinePoint a = points[index];
			SplinePoint b = points[index + 1];
			sample.position = Vector3.Lerp(a.position, b.position, t);
			Vector3 direction = b.position - a.position;
			if (direction != Vector3.zero) sample.forward = direction.normalized;
			Vector3 normal = Vector3.Lerp(a.normal, b.normal, t);
			if (normal != Vector3.zero) sample.up = normal.normalized;
			return sample;
		}
	}
}
