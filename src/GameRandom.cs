using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE
{
    //   Seeded Random Numbers
    //
    //   Unlike standard random number generators, this shared one
    //   can be seeded at the start of a level, making it easier to
    //   guarantee repeatable results.

    public static class GameRandom
    {
        /// <summary>
        /// Replaces the shared generator; the same seed followed by the same sequence of calls
        /// gives the same numbers. System.Random is not thread-safe, so calls should come from one
        /// thread.
        /// </summary>
        public static void SetSeed(int seed)
        {
            internalRandom = new Random(seed);
        }


        public static int Next()
        {
            return internalRandom.Next();
        }

        /// <summary>
        /// maxValue is exclusive: Next(3) gives 0, 1 or 2.
        /// </summary>
        public static int Next(int maxValue)
        {
            return internalRandom.Next(maxValue);
        }

        public static int Next(int minValue, int maxValue)
        {
            // minValue is inclusive and maxValue exclusive.
            return internalRandom.Next(minValue, maxValue);
        }

        public static double NextDouble()
        {
            return internalRandom.NextDouble();
        }

        public static float NextFloat()
        {
            return (float)internalRandom.NextDouble();
        }

        public static void NextBytes(byte[] buffer)
        {
            internalRandom.NextBytes(buffer);
        }

        /// <summary>
        /// Default generator with a time-based seed, so runs differ until SetSeed is called.
        /// </summary>
        static Random internalRandom = new Random();
    }
}
