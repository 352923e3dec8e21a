/*
 * Head gene holding two genetic stats at relative slots 0 and 1: a floating head scale and a
 * mapped head type, which uses the creature data's head mutation map. The constructor claims two
 * slots starting at currentGene and moves currentGene past them. Mutate changes both stats, Clamp
 * limits only the scale, and Randomise and Blank set both values before calling the base versions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Genes
{
    #region HEAD GENE
    public class GeneticHead : Gene
    {
        /// <summary>
        /// Generic wrapper for genetically-controlled stats, with varying types.
        /// </summary>
        FloatingGeneticStat headScale
        {
            get { return GetFloatingStat(0); }
            set { SetStat(0, value); }
        }
        MappedGeneticStat headType
        {
            get { return GetMappedStat(1); }
            set { SetStat(1, value); }
        }
        public float HeadScale
        {
            get { return headScale.Value; }
            private set { headScale.Initialise(value); }
        }
        public int HeadType
        {
            get { return headType.Value; }
            private set { headType.Initialise(value); }
        }


        public GeneticHead(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            SetStartIndex(currentGene);
            // currentGene is passed by reference, so the next gene built starts right after these
            // two slots.
            SetLengthAndAppendCurrentGene(2, ref currentGene);

            headScale = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["headScale"]);
            headType = new MappedGeneticStat(sData.MappedGeneticStatTypes["headType"], cData.headMutationMap);
        }

        public override void Mutate(float mutationRate)
        {
            headScale.Mutate(mutationRate);
            headType.Mutate(mutationRate);
        }

        public override void Clamp()
        {
            // Only the scale is clamped here. The head type is not limited by this method.
            headScale.Clamp();
        }
        public override void Randomise()
        {
            HeadType = GameRandom.Next(cData.numberOfHeads);
            // The random double is scaled by 0.5 and offset by 0.15, so a draw of 0.4 gives a head
            // scale of 0.35.
            HeadScale = (float)GameRandom.NextDouble() * 0.5f + 0.15f;

            base.Randomise();
        }
        public override void Blank()
        {
            // Blank resets the head to type 0 and scale 0.3 before the base reset runs.
            HeadType = 0;
            HeadScale = 0.3f;

            base.Blank();
        }
    }
    #endregion
}
