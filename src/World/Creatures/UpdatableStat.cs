using System;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A bounded live value (health, energy, biomass, pregnancy). Changes are queued during a
    /// frame, one running Delta per cause of the delta enum given to the constructor, and applied
    /// together by Resolve.
    /// Initialise(value, min, max) gives a capped stat whose Maximum is the cap. Initialise(value)
    /// gives a stat bounded below by 0 and uncapped, whose Maximum is the highest value it has
    /// reached (a creature's peak biomass) until ResetMaximum.
    /// </summary>
    public class UpdatableStat : FloatingStat
    {
        /// <summary>
        /// One entry per name of the delta enum, indexed by the enum value (every delta enum runs
        /// 0, 1, 2...).
        /// </summary>
        Delta[] deltas;

        float minimum = 0;
        float maximum = 0;
        bool capped = false;

        float lastFrameDeltaTotal = 0;

        public float Maximum
        {
            get { return maximum; }
        }

        /// <summary>
        /// The sum of the changes applied by the last Resolve, before any bound cut them short.
        /// </summary>
        public float LastFrameDeltaTotal
        {
            get { return lastFrameDeltaTotal; }
        }

        public UpdatableStat(StatDescription statDescription, Type deltaEnumType)
            : base(statDescription)
        {
            string[] names = Enum.GetNames(deltaEnumType);
            deltas = new Delta[names.Length];
            for (int i = 0; i < names.Length; i++)
                deltas[i] = new Delta(names[i]);
        }

        /// <summary>
        /// Uncapped, bounded below by 0. The maximum starts at value and then follows the peak.
        /// Queued changes are dropped.
        /// </summary>
        public override void Initialise(float value)
        {
            this.minimum = 0;
            this.capped = false;
            this.maximum = value;
            base.Initialise(value);
            ClearDeltas();
        }

        /// <summary>
        /// Capped to [minimum, maximum]; a value outside them is clamped, e.g. a saved pregnancy
        /// above its new cap. Queued changes are dropped.
        /// </summary>
        public void Initialise(float value, float minimum, float maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.capped = true;
            base.Initialise(Math.Max(minimum, Math.Min(maximum, value)));
            ClearDeltas();
        }

        /// <summary>
        /// Adds amount (negative for a loss) to this frame's total for cause, which must be a value
        /// of the delta enum given to the constructor.
        /// </summary>
        public void QueueChange(Enum cause, float amount)
        {
            deltas[Convert.ToInt32(cause)].AdjustValue(amount);
        }

        /// <summary>
        /// Applies and clears every queued change, keeping the value within its bounds. Returns the
        /// part of the change that did not fit: negative for a shortfall below the minimum (energy
        /// 5, queued -8, minimum 0 gives value 0 and returns -3), positive for an overflow above
        /// the cap, 0 when it all fit.
        /// </summary>
        public float Resolve()
        {
            float total = 0;
            for (int i = 0; i < deltas.Length; i++)
            {
                total += deltas[i].Value;
                deltas[i].SetValue(0);
            }
            lastFrameDeltaTotal = total;

            float newValue = this.value + total;
            float remainder = 0;

            if (newValue < minimum)
            {
                remainder = newValue - minimum;
                newValue = minimum;
            }
            else if (capped && newValue > maximum)
            {
                remainder = newValue - maximum;
                newValue = maximum;
            }

            base.Initialise(newValue);

            if (!capped && newValue > maximum)
                maximum = newValue;

            return remainder;
        }

        /// <summary>
        /// Sets Maximum: the new cap of a capped stat (applied at the next Resolve), or the new
        /// peak of an uncapped one, which still rises if the value passes it.
        /// </summary>
        public void ResetMaximum(float maximum)
        {
            this.maximum = maximum;
        }

        void ClearDeltas()
        {
            for (int i = 0; i < deltas.Length; i++)
                deltas[i].SetValue(0);
            lastFrameDeltaTotal = 0;
        }
    }
}
