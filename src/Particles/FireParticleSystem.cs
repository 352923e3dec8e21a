using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// Custom particle system for creating a flickering fire effect.
    /// </summary>
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Set up the constants that describe this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Loaded as a content asset path, so it is relative to the content root.
            settings.TextureName = "Particles\\fire";

            // When this many particles are alive, new ones are refused, so the emission rate
            // multiplied by the lifetime should stay under this cap.
            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(1.2);

            // With a randomness of 1, lifetimes can vary up to double the 1.2 second base.
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;
            
            // Particles start with little upward speed and gain most of their rise from the
            // inverted gravity.
            settings.MinVerticalVelocity = -0;
            settings.MaxVerticalVelocity = 2;

            // Set gravity upside down, so the flames will 'fall' upward.
            settings.Gravity = new Vector3(0, 40, 0);

            // The Color constructor clamps each channel to 0..255, so 1000 and 4000 both give full
            // alpha.
            settings.MinColor = new Color(255, 255, 255, 1000);
            settings.MaxColor = new Color(255, 255, 255, 4000);

            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 40;

            // Use additive blending.
            settings.SourceBlend = Blend.SourceAlpha;
            // Additive blending makes overlapping flames brighten toward white instead of hiding
            // each other.
            settings.DestinationBlend = Blend.One;
        }
    }
}
