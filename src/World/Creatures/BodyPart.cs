using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public abstract class BodyPart
    {
        private bool Expressed { get; set; }
        public Bone[] Bones { get; internal set; }

        public float Density { get { return Bone.DENSITY; } }
        public float SurfaceArea { get; private set; }
        public float Volume { get; private set; }
        public float Mass { get; private set; }

        /// <summary>
        /// Area and volume are reset before summing so repeated calls don't accumulate. When not
        /// expressed, all three (Mass too) come out zero.
        /// </summary>
        public void CalculateSolids( bool expressed )
        {
            this.Expressed = expressed;
            this.SurfaceArea = 0;
            this.Volume = 0;

            if ( this.Expressed )
            {
                foreach ( Bone bone in this.Bones )
                {
                    this.Volume += bone.Shape.Volume;
                    this.SurfaceArea += bone.Shape.SurfaceArea;
                }
            }

            // For example, a total bone volume of 2 gives a mass of 1.8392.
            this.Mass = this.Density * this.Volume;
        }
    }

    /// <summary>
    /// A BodyPart with no bones
    /// </summary>
    public class Hub : BodyPart
    {
        internal BodyCovering bodyCovering;
    }
}
