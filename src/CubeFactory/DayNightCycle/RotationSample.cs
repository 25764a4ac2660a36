/*
 * Keyframe holding a rotation angle for a light. As the earlier of two samples, it interpolates
 * the angle toward the later one, eases the light's X rotation toward the result, and records the
 * angle on the interpolator.
 */
namespace CubeFactory.DayNightCycle
{
    using System;
    using UnityEngine;

    [Serializable]
    public class RotationSample : CycleSample
    {
        public Light target;
        public string angle_str = "";
        [HideInInspector]
        public long angle_fpm;

        public override void init()
        {
            // Parsed once into fixed point; the division by 10000 below turns this value into
            // degrees.
            this.angle_fpm = ExtensionMethods.toFPM(this.angle_str);
        }

        public override void interpolateSamples<T>(SampleInterpolator<T> si, CycleSample sampleB, long interSampleInterpolation_fpm)
        {
            RotationSample sample = this;
            RotationSample sample2 = (RotationSample)sampleB;
            long num = 0L;
            // When the angle decreases, the later angle is lifted by 3,600,000, which is 360
            // degrees in these units, so the sweep runs forward through 360; the modulo then
            // brings the result back below that.
            if (sample.angle_fpm > sample2.angle_fpm)
            {
                long a = sample.angle_fpm;
                long num3 = sample2.angle_fpm + 0x36ee80L;
                long t = interSampleInterpolation_fpm;
                num = FixedPointMath.fpm_lerp(a, num3, t) % 0x36ee80L;
            }
            else
            {
                long num5 = sample.angle_fpm;
                long b = sample2.angle_fpm;
                long num7 = interSampleInterpolation_fpm;
                num = FixedPointMath.fpm_lerp(num5, b, num7);
            }
            // Eases rather than snaps: with a deltaTime of 0.05 the light moves half way each
            // frame, and at 0.1 or longer it snaps.
            this.target.transform.localRotation = Quaternion.Slerp(this.target.transform.localRotation, Quaternion.Euler(((float)num) / 10000f, 0f, 0f), Mathf.Clamp01(Time.deltaTime * 10f));
            // Stores the target angle, not the eased rotation.
            si.lastCalculatedLong01_fpm = num;
        }
    }
}
