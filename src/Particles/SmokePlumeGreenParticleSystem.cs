/*
 * Particle settings for a pale-green smoke plume. The puffs are large and long-lived, rise
 * quickly, drift toward negative x under a sideways gravity, and grow as they age.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Particles
{
    class SmokePlumeGreenParticleSystem : ParticleSystem
    {
        public SmokePlumeGreenParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            // With 8-second lifetimes, 1000 particles allow about 125 new particles per second
            // before every slot is in use.
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(8);
            
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 60;
            settings.MaxVerticalVelocity = 100;

            settings.Gravity = new Vector3(-20f, -5f, 0);

            // Each particle slows to three quarters of its starting speed by the end of its life.
            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -0.1f;
            settings.MaxRotateSpeed = 0.1f;

            settings.MinStartSize = 15;
            settings.MaxStartSize = 30;

            // Size is interpolated over the particle's life, so a puff can grow from 15 up to as
            // much as 400.
            settings.MinEndSize = 100;
            settings.MaxEndSize = 400;


            settings.MinColor = Color.PaleGreen;
            settings.MaxColor = Color.White;
        }
    }
}
