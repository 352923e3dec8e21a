/*
 * Configures a blue-white rising smoke plume of up to 1000 particles, each living eight seconds.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particles
{
    class SmokePlumeBlueParticleSystem : ParticleSystem
    {
        public SmokePlumeBlueParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\smoke";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(8);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            // The vertical velocity range is well above the horizontal one, so particles rise
            // mostly straight up.
            settings.MinVerticalVelocity = 60;
            settings.MaxVerticalVelocity = 100;

            // Gravity pulls mainly toward negative X and slightly downward, so the plume leans to
            // one side as it rises.
            settings.Gravity = new Vector3(-20, -5, 0);

            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -0.1f;
            settings.MaxRotateSpeed = 0.1f;

            settings.MinStartSize = 15;
            settings.MaxStartSize = 30;

            // Particles grow a lot over their life, from 15–30 at the start to 100–400 at the end.
            settings.MinEndSize = 100;
            settings.MaxEndSize = 400;

            // Colours range between light blue and white.
            settings.MinColor = Color.LightBlue;
            settings.MaxColor = Color.White;
        }
    }
}
