// Stand-in for FastNoiseLite (noise library): seeded 2D gradient, value and cellular noise with fractal layering, values about -1..1.
using System;

public class FastNoiseLite {
	public enum NoiseType { OpenSimplex2, OpenSimplex2S, Cellular, Perlin, ValueCubic, Value }
	public enum FractalType { None, FBm, Ridged, PingPong, DomainWarpProgressive, DomainWarpIndependent }
	public enum CellularDistanceFunction { Euclidean, EuclideanSq, Manhattan, Hybrid }
	public enum CellularReturnType { CellValue, Distance, Distance2, Distance2Add, Distance2Sub, Distance2Mul, Distance2Div }
	public enum DomainWarpType { OpenSimplex2, OpenSimplex2Reduced, BasicGrid }

	int seed;
	float frequency = 0.01f;
	NoiseType noiseType = NoiseType.OpenSimplex2;
	FractalType fractalType = FractalType.None;
	int octaves = 3;
	float lacunarity = 2f;
	float gain = 0.5f;
	float weightedStrength;
	float pingPongStrength = 2f;
	CellularDistanceFunction cellularDistanceFunction = CellularDistanceFunction.EuclideanSq;
	CellularReturnType cellularReturnType = CellularReturnType.Distance;
	float cellularJitter = 1f;
	DomainWarpType domainWarpType;
	float domainWarpAmp = 1f;

	public FastNoiseLite(int seed = 1337) {
		this.seed = seed;
	}

	public void SetNoiseType(NoiseType noiseType) { this.noiseType = noiseType; }
	public void SetFrequency(float frequency) { this.frequency = frequency; }
	public void SetFractalType(FractalType fractalType) { this.fractalType = fractalType; }
	public void SetFractalOctaves(int octaves) { this.octaves = octaves; }
	public void SetFractalLacunarity(float lacunarity) { this.lacunarity = lacunarity; }
	public void SetFractalGain(float gain) { this.gain = gain; }
	public void SetFractalWeightedStrength(float weightedStrength) { this.weightedStrength = weightedStrength; }
	public void SetFractalPingPongStrength(float pingPongStrength) { this.pingPongStrength = pingPongStrength; }
	public void SetCellularDistanceFunction(CellularDistanceFunction function) { cellularDistanceFunction = function; }
	public void SetCellularReturnType(CellularReturnType returnType) { cellularReturnType = returnType; }
	public void SetCellularJitter(float jitter) { cellularJitter = jitter; }
	// Domain warping is a separate pass that no file runs; its settings are only kept.
	public void SetDomainWarpType(DomainWarpType domainWarpType) { this.domainWarpType = domainWarpType; }
	public void SetDomainWarpAmp(float domainWarpAmp) { this.domainWarpAmp = domainWarpAmp; }

	/// <summary>The noise at (x, y), layered by the fractal type.</summary>
	public float GetNoise(float x, float y) {
		x *= frequency;
		y *= frequency;
		if (fractalType != FractalType.FBm && fractalType != FractalType.Ridged && fractalType != FractalType.PingPong) return Single(seed, x, y);

		// Each octave is scaled by gain and its frequency by lacunarity; the sum is brought back to about -1..1.
		float sum = 0f, amplitude = 1f, bounding = 0f;
		for (int i = 0; i < octaves; i++) {
			bounding += amplitude;
			amplitude *= gain;
		}
		amplitude = bounding > 0f ? 1f / bounding : 1f;
		for (int i = 0; i < octaves; i++) {
			float value = Single(seed + i, x, y);
			if (fractalType == FractalType.Ridged) {
				value = 1f - Math.Abs(value) * 2f;
			} else if (fractalType == FractalType.PingPong) {
				float t = (value + 1f) * pingPongStrength;
				t -= (int)(t * 0.5f) * 2f;
				value = (t < 1f ? t : 2f - t) * 2f - 1f;
			}
			sum += value * amplitude;
			float unit = fractalType == FractalType.FBm ? Math.Min(value + 1f, 2f) * 0.5f : (value + 1f) * 0.5f;
			amplitude *= 1f + (unit - 1f) * weightedStrength;
			amplitude *= gain;
			x *= lacunarity;
			y *= lacunarity;
		}
		return sum;
	}

	float Single(int seed, float x, float y) {
		switch (noiseType) {
			case NoiseType.Cellular: return Cellular(seed, x, y);
			case NoiseType.Value: return Value(seed, x, y, false);
			case NoiseType.ValueCubic: return Value(seed, x, y, true);
			// The simplex kinds are served by the gradient noise, on the same grid.
			default: return Gradient(seed, x, y);
		}
	}

	static int Hash(int seed, int x, int y) {
		unchecked {
			int h = seed ^ (x * 501125321) ^ (y * 1136930381);
			h *= 0x27d4eb2d;
			return h ^ (h >> 15);
		}
	}

	static float HashUnit(int seed, int x, int y) {
		return (Hash(seed, x, y) & 0xffff) / 32767.5f - 1f;
	}

	static float Fade(float t) {
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	static float Lerp(float a, float b, float t) {
		return a + (b - a) * t;
	}

	static int Floor(float v) {
		return v >= 0f ? (int)v : (int)v - 1;
	}

	static float Gradient(int seed, float x, float y) {
		int x0 = Floor(x), y0 = Floor(y);
		float fx = x - x0, fy = y - y0;
		float u = Fade(fx), v = Fade(fy);
		float a = Corner(seed, x0, y0, fx, fy);
		float b = Corner(seed, x0 + 1, y0, fx - 1f, fy);
		float c = Corner(seed, x0, y0 + 1, fx, fy - 1f);
		float d = Corner(seed, x0 + 1, y0 + 1, fx - 1f, fy - 1f);
		return Lerp(Lerp(a, b, u), Lerp(c, d, u), v) * 1.4142135f;
	}

	static float Corner(int seed, int x, int y, float dx, float dy) {
		double angle = (Hash(seed, x, y) & 0xffff) / 65536.0 * Math.PI * 2.0;
		return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
	}

	/// <summary>
	/// Value noise here blends the four surrounding corners linearly, or with the quintic fade when
	/// smooth; FastNoiseLite's Value type interpolates with a Hermite curve instead, and its
	/// ValueCubic type blends a 4 by 4 block of corners with cubic curves.
	/// </summary>
	static float Value(int seed, float x, float y, bool smooth) {
		int x0 = Floor(x), y0 = Floor(y);
		float fx = x - x0, fy = y - y0;
		float u = smooth ? Fade(fx) : fx, v = smooth ? Fade(fy) : fy;
		return Lerp(Lerp(HashUnit(seed, x0, y0), HashUnit(seed, x0 + 1, y0), u),
			Lerp(HashUnit(seed, x0, y0 + 1), HashUnit(seed, x0 + 1, y0 + 1), u), v);
	}

	float Cellular(int seed, float x, float y) {
		int cx = Floor(x), cy = Floor(y);
		float distance0 = float.MaxValue, distance1 = float.MaxValue;
		int closestHash = 0;
		for (int ix = cx - 1; ix <= cx + 1; ix++) {
			for (int iy = cy - 1; iy <= cy + 1; iy++) {
				int hash = Hash(seed, ix, iy);
				float px = ix + 0.5f + ((hash & 0xff) / 255f - 0.5f) * cellularJitter;
				float py = iy + 0.5f + (((hash >> 8) & 0xff) / 255f - 0.5f) * cellularJitter;
				float dx = px - x, dy = py - y;
				float distance;
				switch (cellularDistanceFunction) {
					case CellularDistanceFunction.Euclidean: distance = (float)Math.Sqrt(dx * dx + dy * dy); break;
					case CellularDistanceFunction.Manhattan: distance = Math.Abs(dx) + Math.Abs(dy); break;
					case CellularDistanceFunction.Hybrid: distance = Math.Abs(dx) + Math.Abs(dy) + dx * dx + dy * dy; break;
					default: distance = dx * dx + dy * dy; break;
				}
				if (distance < distance0) {
					distance1 = distance0;
					distance0 = distance;
					closestHash = hash;
				} else if (distance < distance1) {
					distance1 = distance;
				}
			}
		}
		switch (cellularReturnType) {
			case CellularReturnType.CellValue: return ((closestHash >> 16) & 0xffff) / 32767.5f - 1f;
			case CellularReturnType.Distance2: return distance1 - 1f;
			case CellularReturnType.Distance2Add: return (distance1 + distance0) * 0.5f - 1f;
			case CellularReturnType.Distance2Sub: return distance1 - distance0 - 1f;
			case CellularReturnType.Distance2Mul: return distance1 * distance0 * 0.5f - 1f;
			case CellularReturnType.Distance2Div: return distance1 > 0f ? distance0 / distance1 - 1f : -1f;
			default: return distance0 - 1f;
		}
	}
}
