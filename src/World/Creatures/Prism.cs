/*
 * Describes a straight prism from a 2D cross-section and a length, working out volume and surface
 * area once in Initialise; until then the figures are zero and the cross-section null.
 */
namespace SpeciesALRE.World.Creatures
{
    public class Prism
    {
        private float length;
        public float Length { get { return length; } private set { length = value; } }

        private Shape2D crossSection;
        public Shape2D CrossSection { get { return crossSection; } private set { crossSection = value; } }

        private float volume;
        public float Volume { get { return volume; } private set { volume = value; } }

        private float surfaceArea;
        public float SurfaceArea { get { return surfaceArea; } private set { surfaceArea = value; } }

        public void Initialise(Shape2D CrossSection, float Length)
        {
            this.Length = Length;
            this.CrossSection = CrossSection;
            Volume = CrossSection.Area * Length;
            // Sides plus both end caps: a 1 by 1 square over length 3 gives 4 × 3 + 1 × 2 = 14,
            // with a volume of 3.
            SurfaceArea = CrossSection.Perimeter * Length + CrossSection.Area * 2;
        }
    }
}
