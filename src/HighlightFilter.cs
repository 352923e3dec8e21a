using System;

namespace SpeciesALRE
{
    public class HighlightFilter
    {
        public HighlightFilterType CurrentHighlightFilter = HighlightFilterType.Default;
        public String CurrentHighlightStat = null;

        public float minHighlight = 0.0f;
        public float maxHighlight = 1.0f;

        /// <summary>
        /// Hold the range from before the last Reset, so the previous bounds stay readable after
        /// the current ones are cleared.
        /// </summary>
        public float oldMinHighlight = 0.0f;
        public float oldMaxHighlight = 1.0f;

        public void Reset()
        {
            oldMinHighlight = minHighlight;
            oldMaxHighlight = maxHighlight;

            // Inverts the range (min far above max); float.MinValue is the most negative float,
            // not the smallest positive one.
            minHighlight = float.MaxValue;
            maxHighlight = float.MinValue;
        }
    }
}
