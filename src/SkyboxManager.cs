/*
 * Blends environment-event overrides onto the sky, clouds and lights. PrepareOverride snapshots
 * the current cloud variation, override colors, ambient gradient state, light targets and cloud
 * motion as blend sources, and each Override call then interpolates from those sources toward the
 * event's values by a 0–1 blend. Cloud values go to atmosPad and colors go to dayNightCycle at
 * once, while light targets are only stored until the get…Override methods scale a light.
 * LateUpdate keeps exactly one of sun and moon enabled, whichever is brighter.
 */
using CubeFactory.DayNightCycle;
using UnityEngine;



public class SkyboxManager : MonoBehaviour
{


	public PolyverseSkies polyverseSkies;
	public DayNightCycle dayNightCycle;
	public Mewlist.MassiveClouds.AtmosPad atmosPad;
	public CubeFactory.AtmosSynchronization atmosSynchronization;

	public Light sun, moon;

	/// <summary>
	/// Negative when no sky color override was active at the last PrepareOverride, so
	/// OverrideSkyboxColor applies the event's values directly.
	/// </summary>
	private float blendSourceSkyColorPercent = -1f;
	/// <summary>
	/// Intensity multipliers: PrepareOverride copies the targets into the sources, and each
	/// Override call recomputes the targets.
	/// </summary>
	private float blendSourceSunIntensity = 1.0f;
	private float blendSourceMoonIntensity = 1.0f;
	private float targetSunIntensity = 1.0f;
	private float targetMoonIntensity = 1.0f;

	private float defaultCloudVariation;
	private float blendSourceCloudVariation;

	public Transform indirectKeyLightDirection;
	public Color indirectAmbientLightColor;
	[ColorUsage(true, true)]
	public Color indirectKeyLightColor;

	private Color blendSourceSkyColor;
	private Color blendSourceEquatorColor;
	private Color blendSourceGroundColor;

	private Gradient blendSourceAmbientGradient;
	private float blendSourceAmbientGradientAmount;
	private float blendSourceAmbientGradientBlend;

	/// <summary>
	/// Blend fields hold the snapshot from PrepareOverride, and target fields hold the latest
	/// blended result, which becomes the next snapshot.
	/// </summary>
	private float blendCloudSpeedModifier = 1f;
	private float targetCloudSpeedModifier = 1f;

	private Vector3 blendAdditionalScrollVelocity = Vector3.zero;
	private Vector3 targetAdditionalScrollVelocity = Vector3.zero;

	public void Start()
	{
		// The atmosPad pointer's y at startup is the default that events without a pointer
		// override blend toward.
		this.defaultCloudVariation = this.atmosPad.Pointer.y;
		this.blendSourceCloudVariation = this.defaultCloudVariation;
		UpdateGlobalIndirectKeyLightDirection();
	}

	public void LateUpdate()
	{
		// Equal intensities count as daytime.
		bool daytime = sun.intensity + float.Epsilon >= moon.intensity;
		// The flags are written only when they are in the wrong state.
		if (daytime && (sun.enabled == false || moon.enabled == true))
		{
			sun.enabled = true;
			moon.enabled = false;
		}
		else if (!daytime && (sun.enabled == true || moon.enabled == false))
		{
			sun.enabled = false;
			moon.enabled = true;
		}
	}

	public void PrepareOverride()
	{
		this.blendSourceCloudVariation = this.atmosPad.Pointer.y;

		// A false return means no override color was set, which is recorded as a negative percent.
		if (CubeFactory.DayNightCycle.DayNightCycle.GetOverrideColor(ref this.blendSourceSkyColor, ref this.blendSourceEquatorColor, ref this.blendSourceGroundColor, ref this.blendSourceSkyColorPercent) == false)
			this.blendSourceSkyColorPercent = -1;

		this.blendSourceAmbientGradientAmount = dayNightCycle.overrideAmbientAmount;
		this.blendSourceAmbientGradientBlend = dayNightCycle.overrideAmbientBlend;
		this.blendSourceAmbientGradient = dayNightCycle.overrideAmbientGradient;

		// Starting from the current targets lets a new event continue from a half-finished blend
		// instead of jumping.
		this.blendSourceSunIntensity = this.targetSunIntensity;
		this.blendSourceMoonIntensity = this.targetMoonIntensity;

		this.blendCloudSpeedModifier = this.targetCloudSpeedModifier;
		this.blendAdditionalScrollVelocity = this.targetAdditionalScrollVelocity;
	}

	public float getDefaultCloudVariation()
	{
		return this.defaultCloudVariation;
	}

	public void OverrideCloudSpeedModifier(float modifier, float blend)
	{
		// Example: source 1, modifier 3 and blend 0.5 give 2.
		this.targetCloudSpeedModifier = Mathf.Lerp(this.blendCloudSpeedModifier, modifier, blend);
		atmosPad.OverrideCloudSpeedModifier(this.targetCloudSpeedModifier);
	}

	public void SetCloudAnimationAdditionalScrollVelocity(Vector3 modifier, float blend)
	{
		this.targetAdditionalScrollVelocity = Vector3.Lerp(this.blendAdditionalScrollVelocity, modifier, blend);
		atmosPad.SetCloudAnimationAdditionalScrollVelocity(this.targetAdditionalScrollVelocity);
	}

	public void OverrideCloudVariation(float target, float blend)
	{
		atmosPad.SetVariation(Mathf.Lerp(this.blendSourceCloudVariation, target, blend));
	}

	public void OverrideSkyboxColor(Color sky, Color equator, Color ground, float p, float blend)
	{
		if (this.blendSourceSkyColorPercent >= 0f)
		{
			Color skyBlended = Color.Lerp(this.blendSourceSkyColor, sky, blend);
			Color equatorBlended = Color.Lerp(this.blendSourceEquatorColor, equator, blend);
			Color groundBlended = Color.Lerp(this.blendSourceGroundColor, ground, blend);
			// The percent is lerped toward p scaled by blend; for example, source 0.4, p 1 and
			// blend 0.5 give lerp(0.4, 0.5, 0.5) = 0.45, and blend 1 reaches p.
			float percentBlended = Mathf.Lerp(this.blendSourceSkyColorPercent, p * blend, blend);
			this.dayNightCycle.SetOverrideColor(skyBlended, equatorBlended, groundBlended, percentBlended);
		}
		else
		{
			this.dayNightCycle.SetOverrideColor(sky, equator, ground, p * blend);
		}
	}

	public void OverrideMoonLightPower(float power, float blend)
	{
		// A negative power returns the moon toward full intensity 1.
		if (power >= 0f)
		{
			targetMoonIntensity = Mathf.Lerp(blendSourceMoonIntensity, power, blend);
		}
		else
		{
			targetMoonIntensity = Mathf.Lerp(blendSourceMoonIntensity, 1f, blend);
		}
	}

	public void OverrideSunLightPower(float power, float blend)
	{
		if (power >= 0f)
			targetSunIntensity = Mathf.Lerp(blendSourceSunIntensity, power, blend);
		else
			targetSunIntensity = Mathf.Lerp(blendSourceSunIntensity, 1f, blend);
	}

	/// <summary>
	/// Multiplies in place, so each call compounds on the intensity the light already has.
	/// </summary>
	public void getSunLightOverride(ref Light light)
	{
		light.intensity *= targetSunIntensity;
	}

	public void getMoonLightOverride(ref Light light)
	{
		light.intensity *= targetMoonIntensity;
	}

	public void OverrideSkyboxAmbientGradient(Gradient targetGradient, float amount, float blend)
	{
		// Only stores the values; getAmbientGradientOverride applies them when it evaluates the
		// ambient color.
		this.dayNightCycle.overrideAmbientAmount = amount;
		this.dayNightCycle.overrideAmbientGradient = targetGradient;
		this.dayNightCycle.overrideAmbientBlend = blend;
	}

	public void getAmbientGradientOverride(float dayPercentage_float, ref Color c)
	{
		// Runs while either the new override or the snapshotted one still has weight.
		if (this.dayNightCycle.overrideAmbientBlend > 0f || this.blendSourceAmbientGradientBlend > 0f)
		{
			Color cBlendSource = c;
			if (this.blendSourceAmbientGradientAmount > 0f)
			{
				// Mixes the snapshotted gradient's color in by amount × old blend to form the
				// starting point.
				Color blendSourceColor = this.blendSourceAmbientGradient.Evaluate(dayPercentage_float);
				cBlendSource = Color.Lerp(c, blendSourceColor, this.blendSourceAmbientGradientAmount * this.blendSourceAmbientGradientBlend);
			}

			Color cSource = this.dayNightCycle.overrideAmbientGradient.Evaluate(dayPercentage_float);

			// Without a snapshot, blend is applied twice, so blend 0.5 moves c only a quarter of
			// the way toward the target color.
			cSource = Color.Lerp(c, cSource, this.dayNightCycle.overrideAmbientAmount);

			Color cOverride = Color.Lerp(cBlendSource, cSource, this.dayNightCycle.overrideAmbientBlend);
			c = Color.Lerp(c, cOverride, this.dayNightCycle.overrideAmbientBlend);
		}
	}

	void UpdateGlobalIndirectKeyLightDirection()
	{
		// Negated so shaders receive the direction toward the light; it is called only from Start,
		// so later field changes do not reach the shaders.
		Shader.SetGlobalVector("_GlobalIndirectKeyLightDirection", -indirectKeyLightDirection.forward);
		Shader.SetGlobalColor("_GlobalIndirectKeyLightColor", indirectKeyLightColor);
		Shader.SetGlobalColor("_GlobalIndirectAmbientColor", indirectAmbientLightColor);
	}
}
