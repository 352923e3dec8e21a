using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpeciesALRE;

using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.Instancing
{
    /// <summary>
    /// Holds a model read from processed content and draws many copies of it by passing
    /// per-instance vertex data to each of its parts.
    /// </summary>
    public class InstancedModel
    {
        GraphicsDevice graphicsDevice;

        // Which instancing technique are we currently using?
        InstancingTechnique instancingTechnique;

        // Data read in from the x file.
        List<InstancedModelPart> modelParts = new List<InstancedModelPart>();

        // Loads instancedModel data that was written by the InstancedModelPipeline.
        internal InstancedModel(ContentReader input)
        {
            graphicsDevice = GetGraphicsDevice(input);

            // The part count comes first in the stream, then that many parts in the order they
            // were written; reading in any other order misaligns the stream.
            int parts = input.ReadInt32();

            for (int i = 0; i < parts; i++)
            {
                modelParts.Add(new InstancedModelPart(input, graphicsDevice));
            }

            // Use the most efficient technique the current machine can support.

            InstancingTechnique technique = InstancingTechnique.HardwareInstancing;

            // Steps down the enum until a supported technique is found. Only hardware instancing
            // is ever rejected, so the next value is always accepted and the loop ends.
            while (!IsTechniqueSupported(technique))
            {
                technique++;
            }

            SetInstancingTechnique(technique);
        }

        // A ContentReader gives you access to the GraphicsDevice.
        private static GraphicsDevice GetGraphicsDevice(ContentReader input)
        {
            // Query the service provider.
            IServiceProvider services = input.ContentManager.ServiceProvider;

            // Look up the IGraphicsDeviceService.
            IGraphicsDeviceService graphicsService =
                            (IGraphicsDeviceService)services.
                            GetService(typeof(IGraphicsDeviceService));

            // Return the GraphicsDevice.
            return graphicsService.GraphicsDevice;
        }

        public InstancingTechnique InstancingTechnique
        {
            get { return instancingTechnique; }
        }

        // This is public for cases where we want to deliberately choose an
        // instancing technique that is less efficient that whatever is optimal
        // for the current machine.
        public void SetInstancingTechnique(InstancingTechnique technique)
        {
            // The field is set before the parts are reinitialised, so the stored technique and the
            // parts always agree.
            instancingTechnique = technique;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Initialize(technique);
            }
        }

        public bool IsTechniqueSupported(InstancingTechnique technique)
        {
            switch (technique)
            {
                case InstancingTechnique.HardwareInstancing:
                    // Hardware instancing is only offered when the device reports pixel shader
                    // model 3 or above.
                    return graphicsDevice.GraphicsDeviceCapabilities.PixelShaderVersion.Major >= 3;
                default:
                    return true;
            }
        }


        public void DrawInstances(InstancedVertex[] instanceTransforms, int numberToDraw, Matrix view, Matrix projection, Vector4 visionDisplayParameters, Vector3 highlightCircle, float gameTime)
        {
            // An empty array returns at once; numberToDraw is passed on unchecked and is not
            // compared with the array length.
            if (instanceTransforms.Length == 0)
                return;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Draw(instancingTechnique, instanceTransforms, numberToDraw, view, projection, visionDisplayParameters, highlightCircle, gameTime);
            }
        }
    }
}
