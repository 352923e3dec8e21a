/*
 * Holds a creature's tail genes as four stats in consecutive slots of a shared genetic value
 * store: a yes/no tail flag and three floats for length, thickness and curvature. The private
 * properties read and write slots 0 to 3 through the base class, and the public ones expose each
 * stat's value. The constructor must run first, since it creates the stat objects that the public
 * setters then initialise. Mutate, Clamp, Randomise and Blank each work on the stats and then,
 * apart from Mutate, hand on to the base class.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public class GeneticTail : Gene
    {
        private BooleanGeneticStat hasTail { get { return GetBooleanStat(0); } set { SetStat(0, value); } }
        /// <summary>
        /// Wether this creature has a tail.
        /// </summary>
        public bool HasTail { get { return hasTail.Value; } private set { hasTail.Initialise(value); } }
        
        private FloatingGeneticStat tailLength { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        /// <summary>
        /// By default, the tail length of the creature.
        /// </summary>
        public float TailLength { get { return tailLength.Value; } private set { tailLength.Initialise(value); } }
        
        private FloatingGeneticStat tailThickness { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        /// <summary>
        /// Tail thickness multiplier for the creature.
        /// </summary>
        public float TailThickness { get { return tailThickness.Value; } private set { tailThickness.Initialise(value); } }
        
        private FloatingGeneticStat tailCurvature { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        /// <summary>
        /// Tail curvature starting direction.
        /// </summary>
        public float TailCurvature { get { return tailCurvature.Value; } private set { tailCurvature.Initialise(value); } }

        /// <summary>
        /// The ref counter is where this gene starts; passing 4 matches the four stat slots, and
        /// the call moves the counter on so the next gene starts after them.
        /// </summary>
        public GeneticTail(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            this.geneticValuesReference = GeneticValues;
            this.cData = cData;

            //Initialise the startindex and length of this gene and skip to the next gene group
            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(4, ref currentGene);

            //Create the data storage components
            hasTail = new BooleanGeneticStat(sData.BooleanGeneticStatTypes["hasTail"]);
            tailLength = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["tailLength"]);
            tailThickness = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["tailThickness"]);
            tailCurvature = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["tailCurvature"]);
        }

        /// <summary>
        /// Every stat gets the same rate, including the tail flag.
        /// </summary>
        public override void Mutate(float mutationRate)
        {
            hasTail.Mutate(mutationRate);
            tailLength.Mutate(mutationRate);
            tailThickness.Mutate(mutationRate);
            tailCurvature.Mutate(mutationRate);
        }

        /// <summary>
        /// Only the three float stats are clamped here; the tail flag goes straight to the base
        /// class step.
        /// </summary>
        public override void Clamp()
        {
            tailLength.Clamp();
            tailThickness.Clamp();
            tailCurvature.Clamp();
            base.Clamp();
        }

        public override void Randomise()
        {
            // A draw above 0.5 gives a tail, so roughly half of random creatures get one.
            HasTail = (GameRandom.NextDouble() > 0.5) ? true : false;
            // Length falls in [0, 3), since the draw is scaled by 1.5 and then 2.
            TailLength = (float)GameRandom.NextDouble() * 1.5f * 2f;
            TailThickness = (float)GameRandom.NextDouble() * 2f;
            // The angle is drawn in degrees over [-50, 120) and then turned into radians; a draw
            // of 0.5 gives 35 degrees, about 0.61 radians.
            TailCurvature = MathHelper.ToRadians((float)GameRandom.NextDouble() * 170f - 50f);
            base.Randomise();
        }

        /// <summary>
        /// Sets fixed starting values: no tail, a short length of 0.1, thickness multiplier 1 and
        /// no curvature.
        /// </summary>
        public override void Blank()
        {
            TailLength = 0.1f;
            TailThickness = 1f;
            TailCurvature = 0f;
            HasTail = false;
            base.Blank();
        }
    }
}
