/*
 * Configures a reddish smoke-plume particle effect by filling the base ParticleSystem's settings.
 * It sets up to 1000 particles, each living eight seconds. They rise fast, drift sideways under a
 * gravity that pulls toward negative X and slightly down, and grow from small to large puffs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Particles
{
    class SmokePlumeRedParticleSystem : ParticleSystem
    {
        public SmokePlumeRedParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Set the particle system values
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(8);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 60;
            settings.MaxVerticalVelocity = 100;

            // The negative X component bends the plume sideways as well as down.
            settings.Gravity = new Vector3(-20, -5, 0);

            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -0.1f;
            settings.MaxRotateSpeed = 0.1f;

            settings.MinStartSize = 15;
            settings.MaxStartSize = 30;

            // End sizes are several times the start sizes (15–30 up to 100–400), so puffs spread
            // out as they age.
            settings.MinEndSize = 100;
            settings.MaxEndSize = 400;

            // Each particle's colour is picked between pink and white.
            settings.MinColor = Color.Pink;
            settings.MaxColor = Color.White;
        }
    }
}
