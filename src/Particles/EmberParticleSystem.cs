using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Particles {
    /// <summary>
    /// Custom particle system for creating an ember effect.
    /// </summary>
    class EmberParticleSystem : ParticleSystem {
        /// <summary>
        /// Destination factor One adds the ember colour onto what is already drawn instead of
        /// scaling it down, so overlapping embers brighten.
        /// </summary>
        public EmberParticleSystem(Game game, ContentManager content)
            : base(game, content) {
        }

        /// <summary>
        /// Set up the constants that will control the look of the ember effect.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings) {
            settings.TextureName = "Particles\\Ember";
            // Caps how many embers can be shown at one time.
            settings.MaxParticles = 1000;
            settings.Duration = TimeSpan.FromSeconds(1.2);
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;
            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 20;
            // Embers rise
            settings.Gravity = new Vector3(-10, 60, 0);
            // Speed is scaled to 0.75 of the launch velocity by the end of each particle's life.
            settings.EndVelocity = .75f;
            settings.MinRotateSpeed = -.1f;
            settings.MaxRotateSpeed = .1f;
            settings.MinStartSize = 3;
            settings.MaxStartSize = 4;
            // End sizes of 5 to 6 exceed start sizes of 3 to 4, so embers grow as they fade.
            settings.MinEndSize = 5;
            settings.MaxEndSize = 6;
            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;
            // Use additive blending.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
