using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// Dust thrown up behind a rover wheel rolling on dry ground.
    /// </summary>
    class WheelDustParticleSystem : ParticleSystem
    {
        public WheelDustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            // Four wheels adding a particle each frame for two seconds stay well under this.
            settings.MaxParticles = 4000;

            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 0.5f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 15;

            // The dust settles slowly and drifts with the same sideways wind as the smoke.
            settings.Gravity = new Vector3(-5, -2, 0);

            settings.EndVelocity = 0.2f;

            settings.MinRotateSpeed = -0.5f;
            settings.MaxRotateSpeed = 0.5f;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;

            settings.MinEndSize = 40;
            settings.MaxEndSize = 80;

            // Earthy browns between these two.
            settings.MinColor = new Color(150, 130, 100);
            settings.MaxColor = new Color(200, 180, 150);
        }
    }
}
