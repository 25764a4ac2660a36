/*
 * Base for day-cycle keyframes placed at dayPercentage_fpm on the 0 to 10000 day scale.
 * SampleInterpolator calls init once on each sample, then calls interpolateSamples on the earlier
 * of two neighbours.
 */
namespace CubeFactory.DayNightCycle
{
    public abstract class CycleSample
    {
        public long dayPercentage_fpm;
        public string time24h = "";

        protected CycleSample()
        {
        }

        public abstract void init();
        public abstract void interpolateSamples<T>(SampleInterpolator<T> si, CycleSample sampleB, long interSampleInterpolation_fpm) where T: CycleSample;
    }
}
