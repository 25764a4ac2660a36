/*
 * Draws a preview of one vein's shape into an editor texture. DrawEditor creates the 256 by 128
 * texture, pixel buffer and shape generator on its first call, and until then each late update
 * returns at once. After that, each late update clears the buffer to opaque black and reseeds the
 * generator from the edited seed. It then re-reads the noise settings and paints white every cell
 * within the sampled radius of the vein's center.
 */
using System;
using RENMETIX;
using UnityEngine;

public sealed class OreVeinDebugGeneratorSystem : RENMETIX.SystemManager.System {
	private int seed = 1337;
	private OreVeinTuning tuning;

	private OreVeinShapeGenerator shapeGenerator;

	private Texture2D debugVeinTexture;

	private DebugVeinPixel[] debugVeinPixels;

	private struct DebugVeinPixel {
		/// <summary>
		/// The field order matches the ARGB32 byte order because SetPixelData copies these structs
		/// as raw bytes.
		/// </summary>
		public byte a, r, g, b; // NB: layout
	}

	public override void OnAddedToWorld() {
		this.tuning = Resources.Load<OreVeinTuning>("OreVeinTuning");
	}

	[EventHandler]
	private void Handle(OnLateUpdate _) {
		if (debugVeinTexture == null) {
			return;
		}

		for (int i = 0; i < this.debugVeinPixels.Length; i++) {
			debugVeinPixels[i] = new DebugVeinPixel() {
				r = 0, g = 0, b = 0, a = 255
			};
		}
		var cellPos = new Vector3Int(x: this.debugVeinTexture.width / 2, y: this.debugVeinTexture.height - 1, z: this.debugVeinTexture.width / 2);

		this.shapeGenerator.SetSeed((ulong)seed);
		this.shapeGenerator.RefreshNoise();
		this.shapeGenerator.SetOreVeinPosition(cellPos);

		for (int y = this.debugVeinTexture.height - 1; y >= 0; --y) {
			for (int x = 0; x < this.debugVeinTexture.width; ++x) {
				var center = this.shapeGenerator.SampleCenter(y: y);
				var radius = this.shapeGenerator.SampleRadius(y: y);
				// Only center.x is tested, so the picture is an x-y slice; with center.x 128 and
				// radius 5, cells 123 to 133 turn white.
				if (Math.Abs(value: x - center.x) <= radius) {
					SetPixel(x: x, y: y);
				}
			}
		}

		debugVeinTexture.SetPixelData(data: this.debugVeinPixels, mipLevel: 0);
		debugVeinTexture.Apply();
	}

	public override void DrawEditor(EditorGUI gui) {
		gui.Object(tuning);
		gui.Int(label: "Seed:", param: ref seed);

		if (this.debugVeinTexture == null) {
			this.debugVeinTexture = new Texture2D(width: 256, height: 128, textureFormat: TextureFormat.ARGB32, mipChain: false, linear: false);
			this.debugVeinPixels = new DebugVeinPixel[debugVeinTexture.width * debugVeinTexture.height];

			this.shapeGenerator = new OreVeinShapeGenerator(tuning: this.tuning);
		}

		gui.DrawTexture(debugVeinTexture, width: 512, height: 512);
	}

	private void SetPixel(int x, int y) {
		// Cell row y goes to data row height - 1 - y, so y 127, where the vein is positioned,
		// lands in row 0.
		this.debugVeinPixels[x + (debugVeinTexture.height - y - 1) * debugVeinTexture.width] = new DebugVeinPixel() {
			r = 255, g = 255, b = 255, a = 255
		};
	}
}
