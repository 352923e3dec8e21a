/*
 * Turns a genome and body plan into a creature's working figures. The constructor creates three
 * limbs, a head, a skin, five features and the derived stats, registering them in one stat
 * collection; Build then initialises them in a fixed order, because later steps read figures set
 * by earlier ones, such as energy loss from stamina and speed. Beyond the derived stats, Build
 * works out bite and limb damage, sums eye, ear, weapon and healing features into eyesight range,
 * feature damage, scariness and healing rate, and sets hearing from grounded bone mass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public class Phenotype
    {
        public const float childhoodCostMultiplier = 5f;
        public const float childhoodLengthRatio = 0.3f;
        public const float reachMultiplier = 5000f;

        public DerivedStat childhoodCost;

        public DerivedStat childhoodLength;

        public DerivedStat vegeDiet;
        public DerivedStat meatDiet;

        private DerivedStat walkSpeed;

        public float WalkSpeed { get { return walkSpeed.Value; } }

        private DerivedStat runSpeed;

        public float RunSpeed { get { return runSpeed.Value; } }

        /// <summary>
        /// Defaults until Build sets them from size: size 1.5 gives a lifespan of 200 × 1.5 = 300
        /// and a bias of 1.5 / 3 = 0.5, the bias clamped to 0..1.
        /// </summary>
        public float LifeSpan = 100;
        public float LifeSpanBias = 0.5f;

        public float birthEnergyCost = 200;

        public DerivedStat hPMax;

        public DerivedStat energyMax;

        public float energyWalkLoss;
        public float energyRunLoss;

        private DerivedStat walkStamina;
        public float WalkStamina { get { return walkStamina.Value; } }
        private DerivedStat runStamina;
        public float RunStamina { get { return runStamina.Value; } }

        /// <summary>
        /// Starting value; Build adds a tenth of each healing feature's scaled secondary stat to
        /// it.
        /// </summary>
        public float healingRate = 0.01f;
        public float scariness = 0.5f;

        public float eyesightFOV = 0;
        public float eyesightRange = 0;
        public float hearingRange = 0;

        public float dMGBite;

        public float dMGLimb1;
        public float dMGLimb2;
        public float dMGLimb3;
        public float dMGTail;

        public float dmgFeatures;

        public DerivedStat AttackDamage;

        public List<PheneticFeature> Features = new List<PheneticFeature>();
        public List<PheneticLimb> Limbs = new List<PheneticLimb>();

        public DerivedStat reach;

        public float decor;

        public DerivedStat windResistanceValue;

        public float childSize;
        public float adultSize;

        public DerivedStat diet;
        public float eatRate;

        public PheneticHead Head;

        public PheneticSkin Skin;

        public Dictionary<string, IStat> StatCollection = new Dictionary<string, IStat>();

        public Phenotype(StatData sData)
        {
            // Exactly three limbs and five features are made; Build indexes limbs 0 to 2 and
            // features up to the genome's feature count, which must not exceed five.
            this.Limbs.Add(new PheneticLimb(sData, this.StatCollection, 0));
            this.Limbs.Add(new PheneticLimb(sData, this.StatCollection, 1));
            this.Limbs.Add(new PheneticLimb(sData, this.StatCollection, 2));

            this.Head = new PheneticHead(sData, this.StatCollection);
            this.Skin = new PheneticSkin(sData, this.StatCollection);

            this.Features.Add(new PheneticFeature(sData, this.StatCollection, 0));
            this.Features.Add(new PheneticFeature(sData, this.StatCollection, 1));
            this.Features.Add(new PheneticFeature(sData, this.StatCollection, 2));
            this.Features.Add(new PheneticFeature(sData, this.StatCollection, 3));
            this.Features.Add(new PheneticFeature(sData, this.StatCollection, 4));

            reach = this.AddNewDerivedStat(sData.DerivedStatTypes["reach"]);

            childhoodLength = this.AddNewDerivedStat(sData.DerivedStatTypes["childhoodLength"]);

            childhoodCost = this.AddNewDerivedStat(sData.DerivedStatTypes["childhoodCost"]);

            walkSpeed = AddNewDerivedStat(sData.DerivedStatTypes["walkSpeed"]);

            runSpeed = AddNewDerivedStat(sData.DerivedStatTypes["runSpeed"]);

            walkStamina = AddNewDerivedStat(sData.DerivedStatTypes["walkStamina"]);

            runStamina = AddNewDerivedStat(sData.DerivedStatTypes["runStamina"]);

            windResistanceValue = this.AddNewDerivedStat(sData.DerivedStatTypes["drag"]);

            energyMax = this.AddNewDerivedStat(sData.DerivedStatTypes["energyMax"]);

            hPMax = this.AddNewDerivedStat(sData.DerivedStatTypes["hPMax"]);

            AttackDamage = this.AddNewDerivedStat(sData.DerivedStatTypes["attackDamage"]);

            diet = this.AddNewDerivedStat(sData.DerivedStatTypes["diet"]);
            vegeDiet = this.AddNewDerivedStat(sData.DerivedStatTypes["vegeDiet"]);
            meatDiet = this.AddNewDerivedStat(sData.DerivedStatTypes["meatDiet"]);
        }

        public DerivedStat AddNewDerivedStat(DerivedStatDescription description)
        {
            DerivedStat derStat = new DerivedStat(description);
            // Dictionary.Add throws on a repeated key, so each derived stat's description name
            // must differ from every name already in the collection.
            StatCollection.Add(description.Name, derStat);
            return derStat;
        }

        public void Build(Genome genome, BodyPlan bodyPlan, CreatureData cData)
        {
            this.Limbs[0].Initialise(genome.Limbs[0], bodyPlan.Limbs[0]);
            this.Limbs[1].Initialise(genome.Limbs[1], bodyPlan.Limbs[1]);
            this.Limbs[2].Initialise(genome.Limbs[2], bodyPlan.Limbs[2]);

            this.Head.Initialise(genome.Head, bodyPlan.Head);
            this.Skin.Initialise(genome.Skin, bodyPlan.BodyCovering);

            this.LifeSpan = 200 * genome.GSize.Size;
            this.LifeSpanBias = MathHelper.Clamp(genome.GSize.Size / 3,0,1);

            this.childhoodLength.Initialise(this);
            this.childhoodCost.Initialise(genome, bodyPlan, this);
            // Birth costs the childhood cost plus a fixed 200, so childhoodCost has to be
            // initialised just before.
            this.birthEnergyCost = childhoodCost.Value + 200;

            this.childSize = genome.GSize.Size * 0.5f;
            this.adultSize = genome.GSize.Size;

            this.hPMax.Initialise(genome, bodyPlan, this);
            this.windResistanceValue.Initialise(genome, bodyPlan);



            //calculate figures from stats
            walkSpeed.Initialise(genome, bodyPlan, this);
            runSpeed.Initialise(genome, bodyPlan, this);
            energyMax.Initialise(genome, bodyPlan, this);

            walkStamina.Initialise(genome, bodyPlan, this);
            runStamina.Initialise(genome, bodyPlan, this);

            // Loss grows with speed and falls with stamina: stamina 2 and speed 10 give (1 / 2) ×
            // 0.01 × 10 = 0.05; a stamina of zero makes the float division give infinity.
            this.energyWalkLoss = (1 / walkStamina.Value) * 0.01f * walkSpeed.Value;
            this.energyRunLoss = (1 / runStamina.Value) * 0.01f * runSpeed.Value;

            this.reach.Initialise(genome, bodyPlan, this);

            this.dMGBite = CalculateBiteDamage(this.Head.BiteDamageBase, genome.Head.HeadScale, genome.Neck.HasNeck, genome.Neck.NeckThickness, genome.Neck.NeckLength, genome.GSize.Size);
            
            // Limb damage uses the adult size, not the child size.
            this.dMGLimb1 = CalculateLimbDamage(this.Limbs[0], this.adultSize);
            this.dMGLimb2 = CalculateLimbDamage(this.Limbs[1], this.adultSize);
            this.dMGLimb3 = CalculateLimbDamage(this.Limbs[2], this.adultSize);

            vegeDiet.Initialise(this);
            meatDiet.Initialise(this);

            eatRate = Head.EatRateBase;

            this.diet.Initialise(this);

            this.eyesightRange = 0;

            int eyeNum = 0;

            this.dmgFeatures = 0;
            this.scariness = 0;

            // Only the first NumberOfFeatures features are initialised and scanned; a feature
            // whose gene has model type 0 counts for nothing, and the drawable's category chooses
            // how its two base stats, each multiplied by the gene's scale, are used.
            for (int i = 0; i < genome.NumberOfFeatures.NumberOfFeatures; i++)
            {
                this.Features[i].Initialise(genome.Features[i], bodyPlan.features[i]);

                if (Features[i].Gene.ModelType != 0)
                {
                    float length, aperture;
                    if (Features[i].Drawable.category == 1)
                    {
                        //EYES!
                        aperture = Features[i].PrimaryBaseStat * Features[i].Gene.Scale * Math.Max(Features[i].Drawable.Normal.X, 0) * 0.9f + 0.1f;
                        // An eye adds twice its aperture to the sight range; aperture maps the
                        // scaled primary stat times the normal's X, floored at zero, into 0.1 plus
                        // 0.9 of that: primary 0.5, scale 1 and normal X 1 give 0.55, adding 1.1.
                        length = Features[i].SecondaryBaseStat * Features[i].Gene.Scale * Math.Abs(Features[i].Drawable.Normal.Z) * 0.7f + 0.3f;//this is all pretty arbitrary
                        eyesightRange += aperture * 2;
                        eyeNum += 1;
                    }
                    else if (Features[i].Drawable.category == 2)
                    {
                        //EARS!
                        length = Features[i].PrimaryBaseStat * Features[i].Gene.Scale;
                        aperture = Features[i].SecondaryBaseStat * Features[i].Gene.Scale;//this is all pretty arbitrary

                        // Ears add their scaled secondary stat to the same eyesight total and are
                        // counted like eyes.
                        eyesightRange += aperture;
                        eyeNum += 1;
                    }
                    else if (Features[i].Drawable.category == 3)
                    {
                        //WEAPON OF SOME KIND!
                        float attackDamage = Features[i].PrimaryBaseStat * Features[i].Gene.Scale;
                        float scariness = Features[i].SecondaryBaseStat * Features[i].Gene.Scale;

                        // Weapons add to both feature damage and scariness; scariness was zeroed
                        // above, so only weapons raise it.
                        this.dmgFeatures += attackDamage;
                        this.scariness += scariness;
                    }
                    else if (Features[i].Drawable.category == 4)
                    {
                        //sonar
                        float attackDamage = Features[i].PrimaryBaseStat * Features[i].Gene.Scale;
                        float scariness = Features[i].SecondaryBaseStat * Features[i].Gene.Scale;
                    }
                    else if (Features[i].Drawable.category == 5)
                    {
                        //herbivore fimbriae
                        
                    }
                    else if (Features[i].Drawable.category == 6)
                    {
                        //healing factor
                        float healthPoints = Features[i].PrimaryBaseStat * Features[i].Gene.Scale;
                        float healingRate = Features[i].SecondaryBaseStat * Features[i].Gene.Scale;
                        // Example: secondary stat 0.5 at scale 2 adds 0.1 to the healing rate.
                        this.healingRate += healingRate * 0.1f;
                    }
                    else if (Features[i].Drawable.category == 7)
                    {
                        //decor is currently covered by padding calculation, those stats are not used in pheno steads
                        float padding = Features[i].PrimaryBaseStat * Features[i].Gene.Scale;
                        float decor = Features[i].SecondaryBaseStat * Features[i].Gene.Scale;
                    }
                }
            }
            // Example: one eye adding 1.1 gives 1.1 × 500 + 30 = 580; with no eyes or ears the
            // range is the base 30.
            eyesightRange *= 500;
            eyesightRange += 30f;

            // Hearing starts at 200, adds the mass of each bone in ground contact, then is scaled:
            // grounded mass 50 gives (200 + 50) × 0.12 = 30.
            hearingRange = 200f;
            foreach (Bone bone in bodyPlan.allBones)
            {
                if(bone.groundContact)
                {
                    hearingRange += bone.Mass;
                }
            }
            hearingRange *= 0.12f;

            // Runs after every damage figure above has been set.
            AttackDamage.Initialise(this);
        }

        /// <summary>
        /// A limb of type None does no damage. Otherwise the tip's damage times its scale plus 50
        /// per unit of bicep and tricep is taken if there is a tip, quartered for a leg, then
        /// multiplied by the limb's damage base and twice the size; without a tip it stays zero.
        /// Example: tip damage 2, scale 1, bicep plus tricep 0.1, not a leg, damage base 1, size 1
        /// gives (2 + 5) × 2 = 14.
        /// </summary>
        public static float CalculateLimbDamage(PheneticLimb Limb, float actualSize)
        {
            float attackDamage = 0;

            if (Limb.Gene.Type != LimbType.None)
            {
                if (Limb.Gene.TipType != LimbTipType.None)
                    attackDamage = Limb.TipDamageBase * Limb.Gene.TipScale +
                        (Limb.Gene.Bicep + Limb.Gene.Tricep) * 50f;

                if (Limb.isLeg)
                    attackDamage /= 4;

                attackDamage *= Limb.DamageBase * actualSize * 2f;//this is just fiddling whatever
            }
            return attackDamage;
        }
        /// <summary>
        /// The head gives base × head scale × size × 4, and a neck adds thickness × length × 80 ×
        /// size: base 1, scale 1, size 2 and a 0.5 by 0.5 neck give 8 + 40 = 48.
        /// </summary>
        public static float CalculateBiteDamage(float biteDMGBase, float headScale, bool hasNeck, float neckThickness, float neckLength, float actualSize)
        {
            float bite = biteDMGBase * headScale * actualSize * 4f;

            if (hasNeck) bite += neckThickness * neckLength * 40f * actualSize * 2f;
            return bite;
        }
        
    }
}
