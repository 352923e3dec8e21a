/*
 * A circle shape whose radius, perimeter and area are stored fields that Initialise sets together
 * and outside code can only read; before Initialise runs, all three read 0.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpeciesALRE.Instancing;

namespace SpeciesALRE.World.Creatures
{
    public class Circle : Shape2D
    {
        float radius;
        float area;
        float perimeter;

        public float Radius
        {
            get { return radius; }
            private set { radius = value; }
        }

        public float Area
        {
            get { return area; }
            private set { area = value; }
        }

        public float Perimeter
        {
            get { return perimeter; }
            private set { perimeter = value; }
        }

        public void Initialise(float radius)
        {
            this.Radius = radius;
            this.Perimeter = MathHelper.TwoPi * radius;
            // Example: radius 2 gives a perimeter of 2π·2 and an area of π·2², both 4π, about
            // 12.57.
            this.Area = MathHelper.Pi * (float)System.Math.Pow(radius, 2);
        }
    }
}
