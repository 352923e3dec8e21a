/*
 * Particle settings for a big water splash. Up to 6000 splash-textured particles live five seconds
 * each; they are thrown upward and outward, pulled down by strong gravity, and grow as they age.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;


namespace Particles
{
    class LargeSplashParticleSystem : ParticleSystem
    {
        public LargeSplashParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\WaterSplash";

            settings.MaxParticles = 6000;

            settings.Duration = TimeSpan.FromSeconds(5);

            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = 46;
            settings.MaxVerticalVelocity = 150;

            // With gravity of -400 and starting upward speeds of 46 to 150, even the fastest
            // particle peaks after about 0.375 seconds, well inside its lifetime.
            settings.Gravity = new Vector3(-0f, -400, 0);

            settings.EmitterVelocitySensitivity = 1f;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 50;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 400;
        }
    }
}
