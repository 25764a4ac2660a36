/*
 * Drives the scene's time of day through one instance stored in a static field.
 * updateDayNightCycle takes a day position on a 0 to 10000 scale and runs the sky color, sun
 * rotation and moon rotation samplers. It then evaluates curves for light intensities, reflection
 * strength, star brightness and ambient color, lets the SkyboxManager override lights and ambient,
 * and gives shadows to whichever light is brighter. Static accessors share sky colors, lights and
 * an override color with other code, and fall back to null, -1 or magenta when no instance exists.
 */
namespace CubeFactory.DayNightCycle
{
    using System;
    using UnityEngine;

    public class DayNightCycle : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; updateDayNightCycle and getShadowCastingLight use it without a null check,
        /// so Awake must run before either is called.
        /// </summary>
        private static DayNightCycle singleton;
        public Light light_sun;
        public Light light_moon;
        public AnimationCurve sunLight_intensity;
        public AnimationCurve moonLight_intensity;
        public AnimationCurve globalReflectionStrength;
        public float starIntensityLow;
        public float starIntensityHigh;
        public AnimationCurve star_intensity;
        public Gradient ambientGradient;
        public SkyBoxSample[] skyBoxSamples;
        public SampleInterpolator<SkyBoxSample> skyBoxSampler;
        public RotationSample[] sunRotationSamples;
        private SampleInterpolator<RotationSample> sunRotationSampler;
        public RotationSample[] moonRotationSamples;
        private SampleInterpolator<RotationSample> moonRotationSampler;
        /// <summary>
        /// Fraction of the day, 0 to 1, written by the last valid update.
        /// </summary>
        [NonSerialized, HideInInspector]
        public float dayPercentage;
        [NonSerialized]
        protected float override_percent;
        [NonSerialized]
        protected Color override_color_sky;
        [NonSerialized]
        protected Color override_color_equator;
        [NonSerialized]
        protected Color override_color_ground;
        [NonSerialized]
        public Gradient overrideAmbientGradient;
        [NonSerialized]
        public float overrideAmbientAmount;
        [NonSerialized]
        public float overrideAmbientBlend;
        private Color skyBoxColor01 = Color.black;
        private Color skyBoxColor02 = Color.black;
        private Color skyBoxColor03 = Color.black;
        private Material relatedSkyBox;

        /// <summary>
        /// At zero or below, the stored colors are kept but GetOverrideColor reports no override.
        /// </summary>
        public void SetOverrideColor(Color sky, Color equator, Color ground, float overridePercent)
        {
            this.override_percent = overridePercent;
            if (overridePercent > 0f)
            {
                this.override_color_sky = sky;
                this.override_color_equator = equator;
                this.override_color_ground = ground;
            }
        }

        /// <summary>
        /// Fills the refs only when an override is active, and otherwise leaves them untouched and
        /// returns false; SkyBoxSample blends toward these colors by overridePercent.
        /// </summary>
        public static bool GetOverrideColor(ref Color sky, ref Color equator, ref Color ground, ref float overridePercent)
        {
            if ((singleton != null) && (singleton.override_percent > 0f))
            {
                overridePercent = singleton.override_percent;
                sky = singleton.override_color_sky;
                equator = singleton.override_color_equator;
                ground = singleton.override_color_ground;
                return true;
            }
            return false;
        }

        private void Awake()
        {
            // The samplers are built here because their constructors call init on every sample,
            // which for rotation samples parses the angle strings.
            singleton = this;
            this.relatedSkyBox = SkyboxUtility.GetInstancedSkybox();
            this.skyBoxSampler = new SampleInterpolator<SkyBoxSample>(this.skyBoxSamples);
            this.sunRotationSampler = new SampleInterpolator<RotationSample>(this.sunRotationSamples);
            this.moonRotationSampler = new SampleInterpolator<RotationSample>(this.moonRotationSamples);
            Shader.SetGlobalVector("GlobalSunDirection", new Vector4(0f, 15f, 0f));
            Shader.SetGlobalVector("GlobalMoonDirection", new Vector4(0f, 15f, 0f));
        }

        public static void updateDayNightCycle(long dayPercentage_fpm, bool setSunAngle)
        {
            // Out-of-range values only log a warning and leave all lighting unchanged; 0 and 10000
            // are both accepted.
            if ((dayPercentage_fpm < 0L) || (dayPercentage_fpm > 10000L))
            {
                Debug.LogWarning("updateDayNightCycle called with %: [FPM]" + dayPercentage_fpm);
            }
            else
            {
                SkyboxManager skyboxManager = GameRoot.getSkyboxManager();
                // The sky sampler also writes RenderSettings.fogColor, which AtmosSynchronization
                // reads every frame.
                singleton.skyBoxSampler.interpolateSamples(dayPercentage_fpm);
                singleton.sunRotationSampler.interpolateSamples(dayPercentage_fpm);
                singleton.moonRotationSampler.interpolateSamples(dayPercentage_fpm);
                if (setSunAngle)
                {
                    // Must follow the sun sampler call, because it reads the angle that call just
                    // stored.
                    GameRoot.setSunAngleFPM(singleton.sunRotationSampler.lastCalculatedLong01_fpm);
                }
                // Example: 2500 gives 0.25, the point at which every curve and the gradient are
                // sampled.
                float time = ((float)dayPercentage_fpm) / 10000f;
                singleton.light_sun.intensity = singleton.sunLight_intensity.Evaluate(time);
                if (skyboxManager != null)
                {
                    // Runs after the curve value is set and receives the light by reference, so it
                    // can change what was just set.
                    skyboxManager.getSunLightOverride(ref singleton.light_sun);
                }
                singleton.light_moon.intensity = singleton.moonLight_intensity.Evaluate(time);
                if (skyboxManager != null)
                {
                    skyboxManager.getMoonLightOverride(ref singleton.light_moon);
                }
                float num2 = singleton.globalReflectionStrength.Evaluate(time);
                Shader.SetGlobalFloat("_GlobalReflectionStrength", num2);
                float t = singleton.star_intensity.Evaluate(time);
                float num4 = Mathf.Lerp(singleton.starIntensityLow, singleton.starIntensityHigh, t);
                singleton.relatedSkyBox.SetFloat("_StarsIntensity", num4);
                Color c = singleton.ambientGradient.Evaluate(time);
                // Ambient light is passed through the _GlobalAmbientLighting shader global
                // instead, with its alpha as the skybox contribution.
                RenderSettings.ambientLight = Color.black;
                if (skyboxManager != null)
                {
                    skyboxManager.getAmbientGradientOverride(time, ref c);
                }
                Shader.SetGlobalColor("_GlobalAmbientLighting", c);
                Shader.SetGlobalFloat("_GlobalAmbientSkyboxContribution", c.a);
                // Ties go to the sun. Example: sun 0.2 and moon 0.5 turn sun shadows off and moon
                // shadows soft.
                bool sunIsBrighterThenMoon = singleton.light_sun.intensity >= singleton.light_moon.intensity;
                // Shadow modes are assigned only when they differ from the wanted state.
                if ((singleton.light_sun.shadows == LightShadows.Soft) != sunIsBrighterThenMoon)
                {
                    singleton.light_sun.shadows = sunIsBrighterThenMoon ? LightShadows.Soft : LightShadows.None;
                }
                if ((singleton.light_moon.shadows == LightShadows.None) != sunIsBrighterThenMoon)
                {
                    singleton.light_moon.shadows = sunIsBrighterThenMoon ? LightShadows.None : LightShadows.Soft;
                }
                singleton.dayPercentage = time;
            }
        }

        public static float getDayPercentageFloat()
        {
            if (singleton != null)
            {
                return singleton.dayPercentage;
            }
            return -1f;
        }

        public static Light getShadowCastingLight()
        {
            // Uses the same rule as the shadow handoff above, where the sun wins ties.
            return (singleton.light_sun.intensity >= singleton.light_moon.intensity) ? singleton.light_sun : singleton.light_moon;
        }

        public static Light getSunLight()
        {
            if (singleton != null)
            {
                return singleton.light_sun;
            }
            return null;
        }

        public static Light getMoonLight()
        {
            if (singleton != null)
            {
                return singleton.light_moon;
            }
            return null;
        }

        public static void setSkyboxColor01(Color c)
        {
            if (singleton != null)
            {
                singleton.skyBoxColor01 = c;
            }
        }

        public static void setSkyboxColor02(Color c)
        {
            if (singleton != null)
            {
                singleton.skyBoxColor02 = c;
            }
        }

        public static void setSkyboxColor03(Color c)
        {
            if (singleton != null)
            {
                singleton.skyBoxColor03 = c;
            }
        }

        public static Color getSkyboxColor01()
        {
            if (singleton != null)
            {
                return singleton.skyBoxColor01;
            }
            // Magenta marks that no cycle instance exists.
            return Color.magenta;
        }

        public static Color getSkyboxColor02()
        {
            if (singleton != null)
            {
                return singleton.skyBoxColor02;
            }
            return Color.magenta;
        }

        public static Color getSkyboxColor03()
        {
            if (singleton != null)
            {
                return singleton.skyBoxColor03;
            }
            return Color.magenta;
        }
    }
}
