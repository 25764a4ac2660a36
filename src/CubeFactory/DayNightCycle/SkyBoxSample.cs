/*
 * Keyframe of three sky colors. As the earlier of two samples, it blends each color toward the
 * later one, and blends further toward the DayNightCycle override when one is active. It then
 * stores the results in DayNightCycle, sets them on the shared instanced skybox material, and sets
 * the fog color.
 */
namespace CubeFactory.DayNightCycle
{
    using System;
    using UnityEngine;

    [Serializable]
    public class SkyBoxSample : CycleSample
    {
        public Color color_sky;
        public Color color_equator;
        public Color color_ground;
        [NonSerialized]
        protected float override_percent;
        [NonSerialized]
        protected Color override_color_sky;
        [NonSerialized]
        protected Color override_color_equator;
        [NonSerialized]
        protected Color override_color_ground;
        /// <summary>
        /// Shared by all samples and fetched on first use.
        /// </summary>
        private static Material relatedSkyBox;

        public override void init()
        {
        }

        public override void interpolateSamples<T>(SampleInterpolator<T> si, CycleSample sampleB, long interSampleInterpolation_fpm)
        {
            if (relatedSkyBox == null)
            {
                relatedSkyBox = SkyboxUtility.GetInstancedSkybox();
            }
            SkyBoxSample sample = this;
            SkyBoxSample sample2 = (SkyBoxSample)sampleB;
            // Example: a fraction of 5000 becomes 0.5, the midpoint between the two colors.
            Color color = Color.Lerp(sample.color_sky, sample2.color_sky, ((float)interSampleInterpolation_fpm) / 10000f);
            Color color2 = Color.Lerp(sample.color_equator, sample2.color_equator, ((float)interSampleInterpolation_fpm) / 10000f);
            Color color3 = Color.Lerp(sample.color_ground, sample2.color_ground, ((float)interSampleInterpolation_fpm) / 10000f);
            // The sample's own override fields only receive the values copied from DayNightCycle.
            if (DayNightCycle.GetOverrideColor(ref this.override_color_sky, ref this.override_color_equator, ref this.override_color_ground, ref this.override_percent))
            {
                color = Color.Lerp(color, this.override_color_sky, this.override_percent);
                color2 = Color.Lerp(color2, this.override_color_equator, this.override_percent);
                color3 = Color.Lerp(color3, this.override_color_ground, this.override_percent);
            }
            DayNightCycle.setSkyboxColor01(color);
            DayNightCycle.setSkyboxColor02(color2);
            DayNightCycle.setSkyboxColor03(color3);
            relatedSkyBox.SetColor("_SkyColor", color);
            relatedSkyBox.SetColor("_EquatorColor", color2);
            relatedSkyBox.SetColor("_GroundColor", color3);
            // The fog follows the equator blend without the override, so an override changes the
            // sky but not the fog.
            RenderSettings.fogColor = Color.Lerp(sample.color_equator, sample2.color_equator, ((float)interSampleInterpolation_fpm) / 10000f);
        }
    }
}
