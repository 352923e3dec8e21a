using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// The "Z" that floats up from a sleeping creature about once a second.
    /// </summary>
    class SleepZParticleSystem : ParticleSystem
    {
        public SleepZParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\sleepZ";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(3);

            // Every Z lives the same time, so they rise in an even column.
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 15;

            settings.MinStartSize = 15;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 30;

            // A gentle wobble rather than a spin.
            settings.MinRotateSpeed = -0.2f;
            settings.MaxRotateSpeed = 0.2f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;
        }
    }
}
