/*
 * Sets up short-lived particles that spray upward from their emitter and fall back under gravity.
 * It does this by overriding the base ParticleSystem's settings hook, and the class keeps no state
 * of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// Powdery ice kicked up by a rover wheel on frozen water, also shed by freezing creatures.
    /// </summary>
    class WheelIceDustParticleSystem : ParticleSystem
    {
        public WheelIceDustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            settings.MaxParticles = 3000;

            settings.Duration = TimeSpan.FromSeconds(1.5);
            // Unlike the sleeping Z, lifetimes vary here, so the powder thins out gradually
            // instead of vanishing all at once.
            settings.DurationRandomness = 0.5f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 20;

            // Ice crystals fall back faster than dust.
            settings.Gravity = new Vector3(0, -20, 0);

            settings.EndVelocity = 0.3f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 50;

            // Each particle's tint lies between these two colours, so the powder ranges from light
            // blue to white.
            settings.MinColor = Color.LightBlue;
            settings.MaxColor = Color.White;
        }
    }
}
