// Stand-in for Massive Clouds (volumetric clouds): the atmosphere pad and camera effect keep the settings they are given; nothing is rendered.
using UnityEngine;

namespace Mewlist.MassiveClouds {
	public class AtmosPad : MonoBehaviour {
		[SerializeField] Vector2 pointer;

		float hour;
		Color fogColor;
		float cloudQuality;
		int iterativeRendering;
		bool atmosphericRendering;
		bool forcingFullQuality;
		Texture3D volumeTexture;
		float volumeTextureScale;
		float cloudSpeedModifier = 1f;
		Vector3 additionalScrollVelocity;

		/// <summary>The pad's position; its y is the cloud variation.</summary>
		public Vector2 Pointer => pointer;

		public void SetHour(float hour) { this.hour = hour; }
		public void SetVariation(float variation) { pointer.y = variation; }
		public void SetCloudAnimationAdditionalScrollVelocity(Vector3 velocity) { additionalScrollVelocity = velocity; }
		public void OverrideFogColor(Color color) { fogColor = color; }
		public void OverrideCloudQuality(float quality) { cloudQuality = quality; }
		public void OverrideIterativeRendering(int iterative) { iterativeRendering = iterative; }
		public void OverrideAtmosphericRendering(bool atmospheric) { atmosphericRendering = atmospheric; }
		public void OverrideForcingFullQuality(bool force) { forcingFullQuality = force; }
		public void OverrideVolumeTexture(Texture3D texture, float scale) { volumeTexture = texture; volumeTextureScale = scale; }
		public void OverrideCloudSpeedModifier(float modifier) { cloudSpeedModifier = modifier; }

		/// <summary>Would hand the settings to the cloud renderer; there is none.</summary>
		public void UpdateParameters() {
		}
	}

	public class MassiveCloudsCameraEffect : MonoBehaviour {
		public Light sun;
		public Transform moon;
	}
}
