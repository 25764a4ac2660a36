/*
 * Finds the two keyframes around a day position and the fraction between them, then lets the
 * earlier keyframe apply the result. Samples must be sorted by dayPercentage_fpm, and the last and
 * first samples are neighbours across the end of the day.
 */
namespace CubeFactory.DayNightCycle
{
    using UnityEngine;

    public class SampleInterpolator<T> where T: CycleSample
    {
        private T[] samples;
        [HideInInspector]
        public long lastCalculatedLong01_fpm;

        public SampleInterpolator(T[] samples)
        {
            this.samples = samples;
            foreach (T local in this.samples)
            {
                local.init();
            }
        }

        public void interpolateSamples(long dayPercentage_fpm)
        {
            // With fewer than two samples nothing changes, including lastCalculatedLong01_fpm.
            if (this.samples.Length >= 2)
            {
                int index = 0;
                int index2 = 0;
                long interSampleInterpolation_fpm = 0L;
                for (int i = 0; i < this.samples.Length; i++)
                {
                    if (this.samples[i].dayPercentage_fpm >= dayPercentage_fpm)
                    {
                        index = i;
                        break;
                    }
                }
                // Index 0 covers both a time before the first sample and a time after the last,
                // because the search leaves it at 0 in both cases. Example with samples at 2000,
                // 6000 and 9000: time 9500 is 500 into the 3000-long span that starts at 9000, and
                // time 1000 is 2000 into it.
                if (index == 0)
                {
                    index2 = this.samples.Length - 1;
                    long num4 = this.samples[index2].dayPercentage_fpm;
                    long num3 = this.samples[index].dayPercentage_fpm;
                    long num6 = 10000L - num4;
                    num6 += num3;
                    long num7 = (dayPercentage_fpm >= num4) ? (dayPercentage_fpm - num4) : ((10000L - num4) + dayPercentage_fpm);
                    interSampleInterpolation_fpm = FixedPointMath.fpm_div(num7, num6);
                }
                else
                {
                    index2 = index - 1;
                    long num8 = this.samples[index2].dayPercentage_fpm;
                    long num9 = this.samples[index].dayPercentage_fpm;
                    long num10 = dayPercentage_fpm - num8;
                    interSampleInterpolation_fpm = FixedPointMath.fpm_div(num10, num9 - num8);
                }
                CycleSample sampleA = this.samples[index2];
                CycleSample sampleB = this.samples[index];
                // The call dispatches on the sample's own type, so each kind of sample decides
                // what the fraction drives.
                sampleA.interpolateSamples<T>(this, sampleB, interSampleInterpolation_fpm);
            }
        }
    }
}
