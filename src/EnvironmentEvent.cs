/*
 * Drives one environment effect that an outside caller fades in or out. Awake records each listed
 * particle system's constant emission rates as targets and then zeroes them, so the particles
 * start silent. ActivateEvent fetches the skybox manager and snapshots its current state as the
 * blend source, and BlendTo must come after it because it calls that manager. Each BlendTo call
 * moves a 0–1 progress by delta over blendTime and scales the sky overrides, particle emission,
 * post-process weight and audio volume by it. LateUpdate deactivates the object once the blend has
 * faded out, blendTime has passed since activation and no listed particles remain alive.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class EnvironmentEvent : MonoBehaviour
{
	public Gradient ambientGradientOverride = null;

	[Range(0f, 1f)]
	public float ambientSkyboxOverridePercent = 0f;

	/// <summary>
	/// A negative value blends toward the skybox manager's default cloud variation, and zero or
	/// more is used as the cloud variation target.
	/// </summary>
	public float pointerOverride = -1f;

	public float blendTime = 5f;

	/// <summary>
	/// Camera height above terrain beyond which particle emission fades out through psHeightMask in
	/// BlendTo.
	/// </summary>
	public float particleSpawnHegihtFromGroundThreshold = 10f;

	[Range(0f, 1f)]
	public float skybox_override_percent = 0f;

	public Color color_sky = Color.black;

	public Color color_equator = Color.black;

	public Color color_ground = Color.black;

	public ParticleSystem[] psBlendOnEmission;

	/// <summary>
	/// A negative value blends light intensity back toward 1, and zero or more is the target
	/// intensity multiplier, for both moon and sun.
	/// </summary>
	public float moonLightModifierPercent = -1f;

	public float sunLightModifierPercent = -1f;

	/// <summary>
	/// Moves between 0 and 1 at one unit per second, falling while the camera is above the spawn
	/// height threshold and rising otherwise.
	/// </summary>
	private float psHeightMask = 1f;

	[Range(0f, 10f)]
	public float cloudSpeedModifier = 1f;

	public Vector3 cloudAdditionalScrollVelocity = Vector3.zero;

	private EnvironmentSystem environmentSystem;

	private ParticleSystem.EmissionModule[] particleEmissionModules;

	private tParticleState[] particleState;

	private SkyboxManager skyboxManager;

	private float activationTime;

	private float blendProgress;

	private AudioSource audioSource;

	/// <summary>
	/// Volume set in the inspector, captured in Awake; the played volume is this value scaled by
	/// blend progress.
	/// </summary>
	private float audioSourceVolume;

	public PostProcessVolume postProcessVolume;

	/// <summary>
	/// Emission rates read in Awake, used as the full-strength targets that BlendTo scales.
	/// </summary>
	struct tParticleState
	{
		public ParticleSystem.EmissionModule emissionModule;
		public float emissionTargetTime;
		public float emissionTargetDistance;
		public tParticleState(ParticleSystem.EmissionModule module, float time, float distance)
		{
			this.emissionModule = module;
			this.emissionTargetTime = time;
			this.emissionTargetDistance = distance;
		}
	}

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		if (audioSource)
		{
			audioSourceVolume = audioSource.volume;
		}

		if (this.psBlendOnEmission != null)
		{
			particleEmissionModules = new ParticleSystem.EmissionModule[this.psBlendOnEmission.Length];
			particleState = new tParticleState[this.psBlendOnEmission.Length];

			for (var i = 0; i < this.psBlendOnEmission.Length; i++)
			{
				var module = this.psBlendOnEmission[i].emission;
				// Only the constant of each rate is kept as the target, and the rates are then
				// zeroed so emission starts from nothing and grows with blend progress.
				particleState[i] = new tParticleState(module, module.rateOverTime.constant, module.rateOverDistance.constant);
				module.rateOverDistance = 0f;
				module.rateOverTime = 0f;
				particleEmissionModules[i] = module;
			}
		}

		environmentSystem = GameRoot.World.Systems.Get<EnvironmentSystem>();
	}
	public void OnEnable()
	{
		if (audioSource)
		{
			// Starts silent and looping so that BlendTo can raise the volume as the blend
			// progresses.
			audioSource.volume = 0f;
			audioSource.loop = true;
			audioSource.Play();
		}
	}
	public float getBlendStartTime()
	{
		return this.activationTime;
	}

	public float getBlendProgress()
	{
		return this.blendProgress;
	}

	public void ActivateEvent()
	{
		// Must run before BlendTo, which calls into skyboxManager.
		skyboxManager = GameRoot.getSkyboxManager();
		skyboxManager.PrepareOverride();

		activationTime = Time.time;
	}

	public float BlendTo(float delta, float factor)
	{
		// Example: with blendTime 5 and delta 0.02, each call adds 0.004, so 250 calls (5 seconds
		// at 50 per second) reach 1; negative deltas fade back toward 0.
		blendProgress = Mathf.Clamp01(blendProgress + (delta / blendTime));

		// Calls that fade out change only particles, post-processing and audio, leaving the sky,
		// cloud and light overrides untouched.
		if (delta > 0f)
		{
			if (this.pointerOverride >= 0f)
			{
				skyboxManager.OverrideCloudVariation(this.pointerOverride, blendProgress);
			}
			else
			{
				skyboxManager.OverrideCloudVariation(skyboxManager.getDefaultCloudVariation(), blendProgress);

			}
			skyboxManager.OverrideSkyboxColor(this.color_sky, this.color_equator, this.color_ground, this.skybox_override_percent, blendProgress);
			skyboxManager.OverrideSkyboxAmbientGradient(this.ambientGradientOverride, this.ambientSkyboxOverridePercent, blendProgress);
			skyboxManager.OverrideCloudSpeedModifier(this.cloudSpeedModifier, blendProgress);
			skyboxManager.SetCloudAnimationAdditionalScrollVelocity(this.cloudAdditionalScrollVelocity, blendProgress);
			skyboxManager.OverrideSunLightPower(this.sunLightModifierPercent, blendProgress);
			skyboxManager.OverrideMoonLightPower(this.moonLightModifierPercent, blendProgress);
		}

		// Example: with the threshold at 10 and the camera 15 above terrain, a mask at 1 reaches 0
		// after one second of frames.
		psHeightMask = Mathf.Clamp01(psHeightMask + ((this.environmentSystem.VerticalDistanceToTerrain > this.particleSpawnHegihtFromGroundThreshold) ? -Time.deltaTime : Time.deltaTime));

		// Zero underwater, which silences all blended emission whatever the progress.
		var heightMask = this.environmentSystem.IsUnderwater ? 0f : 1f;

		if (particleEmissionModules != null)
		{
			for (int i = 0; i < particleEmissionModules.Length; i++)
			{
				// Rate = water mask × height mask × progress × stored target; for example, a
				// target of 100 with both masks at 1 and progress 0.3 gives 30.
				particleEmissionModules[i].rateOverTime = heightMask * psHeightMask * blendProgress * particleState[i].emissionTargetTime;
				particleEmissionModules[i].rateOverDistance = heightMask * psHeightMask * blendProgress * particleState[i].emissionTargetDistance;
			}
		}

		if (postProcessVolume)
		{
			postProcessVolume.weight = blendProgress;
		}

		if (audioSource)
		{
			audioSource.volume = audioSourceVolume * blendProgress;
		}

		return blendProgress;
	}

	public void LateUpdate()
	{
		// Deactivates only after the blend has fully faded out and at least blendTime has passed
		// since activation.
		if (this.blendProgress <= 0f)
		{
			if (Time.time - this.activationTime > this.blendTime)
			{
				var active = false;
				if (psBlendOnEmission != null)
				{
					foreach (var ps in psBlendOnEmission)
					{
						// Any system with live particles keeps the object active until those
						// particles die out.
						active |= ps.particleCount > 0;
					}
				}
				if (!active) this.gameObject.SetActive(false);
			}
		}
	}
}
