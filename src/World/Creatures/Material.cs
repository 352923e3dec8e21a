/*
 * Holds the mechanical and thermal properties and three textures of one material type, all filled
 * by Initialise from cData.importedMaterials[Type]. The imported asset is read as a texture array
 * whose first three slots give the skin, flesh and hard tissue textures. Each property is parsed
 * from the asset's Variables using invariant culture. Setters are private, so Initialise is the
 * only writer in this class. Until it runs, every property is zero and every texture is null.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE.World.Creatures {
    public class Material {
        /// <summary>
        /// Index into cData.importedMaterials, kept after Initialise.
        /// </summary>
        int Type;

        float density; public float Density { get { return density; } private set { density = value; } }
        float compressiveStrength; public float CompressiveStrength { get { return compressiveStrength; } private set { compressiveStrength = value; } }
        float tensileStrength; public float TensileStrength { get { return tensileStrength; } private set { tensileStrength = value; } }
        float shearStrength; public float ShearStrength { get { return shearStrength; } private set { shearStrength = value; } }
        float yieldRatio; public float YieldRatio { get { return yieldRatio; } private set { yieldRatio = value; } }
        float coefficientOfFriction; public float CoefficientOfFriction { get { return coefficientOfFriction; } private set { coefficientOfFriction = value; } }

        float ignitionTemperature; public float IgnitionTemperature { get { return ignitionTemperature; } private set { ignitionTemperature = value; } }
        float burningEmission; public float BurningEmission { get { return burningEmission; } private set { burningEmission = value; } }
        float meltingPoint; public float MeltingPoint { get { return meltingPoint; } private set { meltingPoint = value; } }
        float boilingPoint; public float BoilingPoint { get { return boilingPoint; } private set { boilingPoint = value; } }
        float thermalCapacity; public float ThermalCapacity { get { return thermalCapacity; } private set { thermalCapacity = value; } }
        float thermalConductivity; public float ThermalConductivity { get { return thermalConductivity; } private set { thermalConductivity = value; } }
        float operatingTemperature; public float OperatingTemperature { get { return operatingTemperature; } private set { operatingTemperature = value; } }
        float heatOutput; public float HeatOutput { get { return heatOutput; } private set { heatOutput = value; } }
        float acousticalAbsorption; public float AcousticalAbsorption { get { return acousticalAbsorption; } private set { acousticalAbsorption = value; } }

        /// <summary>
        /// Filled from slots 0, 1 and 2 of the asset array; they have no accessors.
        /// </summary>
        Texture2D skinTexture;
        Texture2D fleshTexture;
        Texture2D hardTissueTexture;

        ImportedAsset importedMaterial; public ImportedAsset ImportedMaterial { get { return importedMaterial; } }

        /// <summary>
        /// The parameter has the same name as the field, so this.Type is needed to store it. Values
        /// are assigned one after another, so if a parse throws, the properties before it are
        /// already set and the ones after it keep their earlier values.
        /// </summary>
        public void Initialise(CreatureData cData, int Type) {
            this.Type = Type;

            importedMaterial = cData.importedMaterials[Type];

            // The asset must be a Texture2D array with at least three entries, otherwise the cast
            // or the indexing throws.
            skinTexture = ((Texture2D[])importedMaterial.asset)[0];
            fleshTexture = ((Texture2D[])importedMaterial.asset)[1];
            hardTissueTexture = ((Texture2D[])importedMaterial.asset)[2];

            // Invariant culture makes a stored "2.5" read as two and a half even on machines whose
            // locale uses a comma as the decimal separator. A malformed string makes float.Parse
            // throw a FormatException.
            this.Density = float.Parse(importedMaterial.Variables["Density"], CultureInfo.InvariantCulture);
            this.CompressiveStrength = float.Parse(importedMaterial.Variables["CompressiveStrength"], CultureInfo.InvariantCulture);
            this.TensileStrength = float.Parse(importedMaterial.Variables["TensileStrength"], CultureInfo.InvariantCulture);
            this.ShearStrength = float.Parse(importedMaterial.Variables["ShearStrength"], CultureInfo.InvariantCulture);
            this.YieldRatio = float.Parse(importedMaterial.Variables["YieldRatio"], CultureInfo.InvariantCulture);
            this.CoefficientOfFriction = float.Parse(importedMaterial.Variables["CoefficientOfFriction"], CultureInfo.InvariantCulture);
            // The remaining keys hold heat, fire, phase-change and sound properties, using the
            // same PascalCase key style as the ones above.
            this.IgnitionTemperature = float.Parse(importedMaterial.Variables["IgnitionTemperature"], CultureInfo.InvariantCulture);
            this.BurningEmission = float.Parse(importedMaterial.Variables["BurningEmission"], CultureInfo.InvariantCulture);
            this.MeltingPoint = float.Parse(importedMaterial.Variables["MeltingPoint"], CultureInfo.InvariantCulture);
            this.BoilingPoint = float.Parse(importedMaterial.Variables["BoilingPoint"], CultureInfo.InvariantCulture);
            this.ThermalCapacity = float.Parse(importedMaterial.Variables["ThermalCapacity"], CultureInfo.InvariantCulture);
            this.ThermalConductivity = float.Parse(importedMaterial.Variables["ThermalConductivity"], CultureInfo.InvariantCulture);
            this.OperatingTemperature = float.Parse(importedMaterial.Variables["OperatingTemperature"], CultureInfo.InvariantCulture);
            this.HeatOutput = float.Parse(importedMaterial.Variables["HeatOutput"], CultureInfo.InvariantCulture);
            this.AcousticalAbsorption = float.Parse(importedMaterial.Variables["AcousticalAbsorption"], CultureInfo.InvariantCulture);
        }

    }
}
