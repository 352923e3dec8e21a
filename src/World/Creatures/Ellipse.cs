/*
 * Keeps two radii and approximates the ellipse's perimeter and area as those of a circle whose
 * radius is their mean.
 */
using System;

namespace SpeciesALRE.World.Creatures
{
    public class Ellipse : Shape2D
    {
        public float Radius1 { get; private set; }
        public float Radius2 { get; private set; }

        public float Area { get; private set; }
        public float Perimeter { get; private set; }

        public void Initialise(float radius1, float radius2)
        {
            Radius1 = radius1;
            Radius2 = radius2;
            // Example: radii 2 and 4 give a radius of 3, perimeter 6π ≈ 18.85 and area 9π ≈ 28.27.
            float commmonRadius = (radius1 + radius2) * 0.5f;
            Perimeter = (float)(2 * Math.PI * commmonRadius);
            Area = (float)(Math.PI * Math.Pow(commmonRadius, 2));
        }
    }
}
