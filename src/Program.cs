/*
 * Entry point: creates the game, runs it, and disposes of it once Run returns.
 */
using System;

namespace SpeciesALRE
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
