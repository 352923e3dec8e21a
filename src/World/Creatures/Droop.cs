/*
 * Computes an angle in radians that grows with Magnitude toward Target degrees and can be capped
 * at plus or minus Maximum.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    // Used by creatures to store an amount of droop, computed from a magnitude and a target angle
    // and optionally limited to a maximum.
    public class Droop
    {
        public float Magnitude { get; set; }
        public float? Maximum { get; set; }
        public Bone Collider { get; set; }
        public float Target { get; set; }

        public float Amount { get; private set; }

        /// <summary>
        /// Amount = (1 - e^-|Magnitude/50000|) * Target in radians; Magnitude 50000 and Target 90
        /// give about 0.632 * 1.571 = 0.993. Returns true only when the cap was applied.
        /// </summary>
        public bool CalculateAmount()
        {
            if(Maximum != null)
            {
                Amount = FractionOfTarget(Magnitude / 50000) * MathHelper.ToRadians(Target);
                if (Amount >= Maximum)
                {
                    Amount = (float)Maximum;
                    return true;
                }
                else if (Amount <= -Maximum)
                {
                    Amount = -(float)Maximum;
                    return true;
                }
            }
            else
                Amount = FractionOfTarget(Magnitude / 50000) * MathHelper.ToRadians(Target);

            return false;
        }

        /// <summary>
        /// This is 0 at x = 0 and rises toward 1 as |x| grows. It ignores sign, so Amount's sign
        /// follows Target.
        /// </summary>
        public float FractionOfTarget(double x)
        {
            return (float)(1 - 1 / Math.Exp(Math.Abs(x)));
        }
    }
}
