/*
 * Keeps the cloud and atmosphere renderer in step with the player's cloud quality setting and with
 * the day-night cycle. UpdateSettings runs on enable and on every settings change. It picks a
 * quality tier, switches cloud rendering on or off, and sets the deferred fog fallback to the
 * opposite state. Update feeds the current hour and fog color to the atmosphere every frame, and
 * keeps looking for the camera's cloud effect until one is found.
 */
using Mewlist.MassiveClouds;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace CubeFactory
{
	public class AtmosSynchronization : MonoBehaviour, ISettingsListener
	{
		public AtmosQualityTuning tuning;
		public AtmosPad atmosSystem;
		private MassiveCloudsCameraEffect cloudsCameraEffect;
		public bool forceFullQuality;
		public Camera forceCamera;
		public PostProcessVolume forcePostProcessVolume;
		private DeferredFogPostFallbackEffect deferredFogPostFallback;
		private bool activeCloudRendering = true;
		public void Start()
		{
			GlobalStateManager.registerOnSettingsChangedListener(this);
		}
		public void OnDestroy()
		{
			GlobalStateManager.unregisterOnSettingsChangedListener(this);
		}
		public void OnSettingsChanged()
		{
			UpdateSettings();
		}
		public void Update()
		{
			if (atmosSystem.isActiveAndEnabled)
			{
				// The day fraction becomes hours, so 0.5 gives 12; with no DayNightCycle the
				// fraction is -1 and the hour is -24.
				float dayPercentageFloat = DayNightCycle.DayNightCycle.getDayPercentageFloat();
				atmosSystem.SetHour(dayPercentageFloat * 24f);
				// The fog color is written by SkyBoxSample during the day-night update.
				atmosSystem.OverrideFogColor(RenderSettings.fogColor);
			}
			if (!cloudsCameraEffect)
			{
				InitializeCameraEffect();
			}
		}
		public void OnEnable()
		{
			UpdateSettings();
		}
		private void InitializeCameraEffect()
		{
			// Runs from Update until the effect is found, so the on or off state chosen earlier by
			// UpdateSettings is applied to the effect here.
			Camera camera = ((!forceCamera) ? GameRoot.getMainCamera() : forceCamera);
			if ((bool)camera)
			{
				cloudsCameraEffect = camera.GetComponent<MassiveCloudsCameraEffect>();
				if ((bool)cloudsCameraEffect)
				{
					cloudsCameraEffect.enabled = activeCloudRendering;
					Light sunLight = DayNightCycle.DayNightCycle.getSunLight();
					cloudsCameraEffect.sun = sunLight;
					DayNightCycle.DayNightCycle.getMoonLight();
					Light moonLight = DayNightCycle.DayNightCycle.getMoonLight();
					cloudsCameraEffect.moon = ((moonLight != null) ? moonLight.transform : null);
				}
				if (!deferredFogPostFallback)
				{
					PostProcessVolume postProcessVolume = ((!forcePostProcessVolume) ? GameRoot.getSingleton().postProcessingVolume : forcePostProcessVolume);
					if ((bool)postProcessVolume)
					{
						postProcessVolume.profile.TryGetSettings<DeferredFogPostFallbackEffect>(out deferredFogPostFallback);
					}
				}
				if ((bool)deferredFogPostFallback)
				{
					deferredFogPostFallback.active = !activeCloudRendering;
				}
			}
		}
		private void UpdateSettings()
		{
			int num = GlobalStateManager.getSettingsData().cloud_quality;
			// Settings give tiers 0 to 4 and forcing gives 5, so tuning.qualitySettings needs six
			// entries for forced quality; tier 0 turns cloud rendering off.
			num = Mathf.Clamp(num, 0, 4);
			if (forceFullQuality)
			{
				num = 5;
			}
			activeCloudRendering = num != 0;
			atmosSystem.enabled = activeCloudRendering;
			if ((bool)cloudsCameraEffect)
			{
				cloudsCameraEffect.enabled = activeCloudRendering;
			}
			// The fog fallback is active exactly when cloud rendering is off.
			if ((bool)deferredFogPostFallback)
			{
				deferredFogPostFallback.active = !activeCloudRendering;
			}
			if (activeCloudRendering)
			{
				AtmosQualityTuning.QualitySettings qualitySettings = tuning.qualitySettings[num];
				// The cloud quality is floored at 0.0625 even when a tier sets it lower.
				atmosSystem.OverrideCloudQuality(Mathf.Max(qualitySettings.cloudRenderingQuality, 0.0625f));
				atmosSystem.OverrideIterativeRendering(1);
				atmosSystem.OverrideAtmosphericRendering(qualitySettings.atmosphericRenderer);
				atmosSystem.OverrideForcingFullQuality(qualitySettings.forceFullQuality);
				atmosSystem.OverrideVolumeTexture(qualitySettings.texture, qualitySettings.volumeTextureScaling);
			}
			atmosSystem.UpdateParameters();
		}
	}
}
