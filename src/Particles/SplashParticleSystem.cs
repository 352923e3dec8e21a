using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particles
{
    /// <summary>
    /// The small splash of a swimming creature or a wheel in water; LargeSplashParticleSystem is
    /// its big sibling for fast rovers.
    /// </summary>
    class SplashParticleSystem : ParticleSystem
    {
        public SplashParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\WaterSplash";

            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 20;

            settings.MinVerticalVelocity = 20;
            settings.MaxVerticalVelocity = 50;

            // Gravity brings the spray back down within the particle's life.
            settings.Gravity = new Vector3(0, -100, 0);

            settings.MinStartSize = 5;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 80;
        }
    }
}
