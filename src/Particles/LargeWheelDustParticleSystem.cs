using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// The big dust cloud a rover wheel throws up when it pushes hard against dry ground.
    /// </summary>
    class LargeWheelDustParticleSystem : ParticleSystem
    {
        public LargeWheelDustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            settings.MaxParticles = 3000;

            settings.Duration = TimeSpan.FromSeconds(4);
            settings.DurationRandomness = 0.5f;

            settings.MinHorizontalVelocity = 5;
            settings.MaxHorizontalVelocity = 25;

            settings.MinVerticalVelocity = 20;
            settings.MaxVerticalVelocity = 40;

            settings.Gravity = new Vector3(-10, -5, 0);

            // Ends at a tenth of its launch speed, so the cloud billows out and then hangs.
            settings.EndVelocity = 0.1f;

            settings.MinRotateSpeed = -0.3f;
            settings.MaxRotateSpeed = 0.3f;

            settings.MinStartSize = 30;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 150;
            settings.MaxEndSize = 300;

            settings.MinColor = new Color(150, 130, 100);
            settings.MaxColor = new Color(200, 180, 150);
        }
    }
}
