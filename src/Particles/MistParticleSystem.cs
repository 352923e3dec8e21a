/*
 * Sets up a smoke-textured particle type whose particles live eight seconds, spin slowly, start
 * very large and grow, and are pushed steadily toward negative X. The class overrides only the
 * settings hook.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particles
{
    class MistParticleSystem : ParticleSystem
    {
        public MistParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Settings class controls the appearance and animation of this particle type.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke" ;

            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(8);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            // Gravity points sideways here, so particles drift along negative X instead of
            // falling.
            settings.Gravity = new Vector3(-10, 0, 0);

            settings.MinRotateSpeed = -0.1f;
            settings.MaxRotateSpeed = 0.1f;

            settings.MinStartSize = 300;
            settings.MaxStartSize = 350;

            // The end-size range begins where the start-size range ends, so no end size is below
            // any start size.
            settings.MinEndSize = 350;
            settings.MaxEndSize = 400;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;
        }
    }
}
