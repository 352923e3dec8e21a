/*
 * Configures a particle system for red attack sprites: up to 9600 particles, each lasting 1.2
 * seconds, moving sideways and upward, pulled down by gravity, with sizes from 40 to 60 and slight
 * spin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particles
{
    class BloodParticleSystem : ParticleSystem
    {
        public BloodParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\attackSpriteRed";

            settings.MaxParticles = 9600;

            settings.Duration = TimeSpan.FromSeconds(1.2f);

            settings.DurationRandomness = 0;

            // Both speed ranges start at zero, so a particle moves up to 60 sideways and up to 100
            // upward, while the -80 gravity below pulls it down.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 100;

            settings.Gravity = new Vector3(0, -80, 0);

            settings.MinStartSize = 40;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 40;
            settings.MaxEndSize = 60;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;
        }
    }
}
