/*
 * Builds creatures from edited copies of a genome, or takes them from a freshly loaded world. The
 * tests check body sizes and surface areas, standing and grown heights against the terrain, and
 * the head's look direction. They also check how creature data reads the shipped parts file and a
 * mod file that the test writes and then deletes. The last two tests cover recycled creatures and
 * stance, droop and balance. Variant edits a genome copy and Build turns it into a creature. Both
 * use game.world, so after LoadWorld they see the new world's data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using Xunit;

namespace SpeciesALRE.Tests
{
    [Collection("Game")]
    public class BodyTests
    {
        /// <summary>
        /// Stat names read through GetStat. Two tests use them: one checks that a doubled size
        /// raises every stat, the other compares a recycled creature with a fresh one.
        /// </summary>
        static readonly string[] SizeStats = { "mass", "volume", "surfaceArea", "length", "width", "height" };

        readonly TestGame game;
        public BodyTests(GameFixture fixture) { game = fixture.Game; }

        /// <summary>
        /// A copy of the genome with the given size and limb types (front, mid, rear), with or
        /// without a tail and a neck.
        /// </summary>
        Genome Variant(Genome source, float size, bool tailAndNeck, params int[] limbTypes)
        {
            Genome genome = new Genome(game.world.cData, game.world.sData);
            // The copy starts from the source's genes; only the genes set below differ.
            genome.CopyFrom(source, 0, game.world.cData);
            // Only the first gene of each of these parts is overwritten.
            genome.GeneticValues[genome.GSize.StartIndex] = size;
            genome.GeneticValues[genome.Tail.StartIndex] = tailAndNeck ? 1 : 0;
            genome.GeneticValues[genome.Neck.StartIndex] = tailAndNeck ? 1 : 0;
            // limbTypes needs at least three entries, or this indexing throws. The values are
            // indices into the creature data's limbs, so 0 gives the entry with no asset and 1
            // gives Leg, as the data test checks.
            for (int i = 0; i < 3; i++)
                genome.GeneticValues[genome.Limbs[i].StartIndex] = limbTypes[i];
            return genome;
        }

        Creature Build(Genome genome, CreatureData cData = null)
        {
            // Without a creature data, the shared world's is used. The mod test passes its own so
            // the modded limb index is valid.
            cData = cData ?? game.world.cData;
            return new Creature(cData, game.world.sData).InitialiseFromGenome(cData, 0, genome);
        }

        static bool Finite(float value)
        {
            return !float.IsNaN(value) && !float.IsInfinity(value);
        }

        [Fact]
        public void BodyFromGenomeHasPositiveSizesThatGrowWithGeneticSize()
        {
            Genome source = game.blankCreature.Genome;
            Creature small = Build(Variant(source, 1f, true, 1, 1, 1));
            Creature large = Build(Variant(source, 2f, true, 1, 1, 1));
            foreach (string stat in SizeStats)
            {
                float value = small.GetStat(stat).FloatValue;
                Assert.True(value > 0 && Finite(value), stat + " " + value);
                // Strictly larger for every stat, so a stat that stayed equal would fail.
                Assert.True(large.GetStat(stat).FloatValue > value, stat);
            }
            // A torso bone's surface is that of a round prism, its radius the mean of its
            // cross-section's: the circumference times the length, and both ends.
            foreach (Bone bone in small.BodyPlan.Torso.Bones)
            {
                Ellipse section = (Ellipse)bone.Shape.CrossSection;
                float r = (section.Radius1 + section.Radius2) / 2;
                // 2πr(L + r) is the side 2πrL plus two ends of πr² each. For example, r = 1 and L
                // = 3 give 8π, about 25.13. The ratio must be 1 to four decimal places.
                Assert.Equal(1, bone.Shape.SurfaceArea / (MathHelper.TwoPi * r * (bone.Shape.Length + r)), 4);
            }
        }

        [Fact]
        public void CreatureFromGenomeStandsOnTheGroundAndGrowsToFullHeight()
        {
            // Replaces game.world, which the lines after read again.
            game.LoadWorld(11);
            var world = game.world;
            Creature founder = world.creatureList[0];
            // Taken from the creature queue and set up from the founder's genome. It is then added
            // to the world and the creature list at the founder's position.
            Creature creature = world.creatureList.GetCreatureFromQueue().InitialiseFromGenome(world.cData, 0, founder.Genome);
            creature.AddToWorld(world);
            creature._position = founder._position;
            world.creatureList.Add(creature, founder.species);

            game.Frames(1);
            // Posed for its portrait, no torso bone collapses to nothing.
            game.DisplaySpriteRenderer.Draw(creature, true);
            // new Matrix() is the all-zero matrix, which no bone transform may equal.
            Assert.DoesNotContain(new Matrix(), creature.BodyPlan.Torso.aPlayer.BoneTransforms);
            float childHeight = creature.BodyPlan.Torso.OffsetHeight;
            Assert.True(childHeight > 0 && Finite(childHeight), "standing height " + childHeight);
            Assert.True(creature.BodyPlan.HeadHeight > 0 && Finite(creature.BodyPlan.HeadHeight));
            // M42 is the Y translation in these row-vector matrices, so the body sits at terrain
            // height plus its standing height, to two decimal places.
            Assert.Equal(world.terrain.getHeight(creature._position.X, creature._position.Z) + childHeight, creature.BodyPlan.creatureWorldMatrix.M42, 2);

            // Setting the age past childhood length lets the next frame show the grown body.
            creature.Specimen.age.Initialise(creature.Phenotype.childhoodLength.Value + 1);
            game.Frames(1);
            // Grown, it stands twice as high: a child height of 3 becomes 6, to three decimal
            // places.
            Assert.Equal(2 * childHeight, creature.BodyPlan.Torso.OffsetHeight, 3);
            Assert.Equal(world.terrain.getHeight(creature._position.X, creature._position.Z) + 2 * childHeight, creature.BodyPlan.creatureWorldMatrix.M42, 2);
        }

        [Fact]
        public void HeadTurnsStraightToWhatItLooksAtBesideIt()
        {
            var world = game.LoadWorld(11);
            BodyPlan body = world.creatureList[0].BodyPlan;
            // What it looks at lies 40 away beside it and a little behind (about 20 degrees): not
            // far enough behind for the head to be pushed further round.
            body.headAnimationController.TargetLookDirection = body.orientation.Right * 40 + body.orientation.Backward * 15;
            // Normalized before the update, so the check below compares direction only.
            Vector3 look = Vector3.Normalize(body.headAnimationController.TargetLookDirection);
            body.headAnimationController.UpdateAnimation(body.Neck.aPlayer, body.creatureWorldMatrix, body.orientation, Vector3.Zero, 0, false);
            // The update may leave the target at its unit direction but must not turn it further
            // round.
            Assert.True(Vector3.Distance(look, body.headAnimationController.TargetLookDirection) < 1e-4f);
        }

        [Fact]
        public void CreatureDataReadsTheShippedPartsAndThoseInTheModsFolder()
        {
            CreatureData shipped = game.world.cData;
            string data = File.ReadAllText(Path.Combine(game.Content.RootDirectory, CreatureData.DataFileName));
            // Multiline makes ^ match at each line start, so every line beginning [limb] counts as
            // one limb.
            Assert.Equal(Regex.Matches(data, @"^\[limb\]", RegexOptions.Multiline).Count, shipped.importedLimbs.Count);
            Assert.Equal(Regex.Matches(data, @"^\[feature\]", RegexOptions.Multiline).Count, shipped.importedFeatures.Count);
            Assert.Null(shipped.importedLimbs[0].asset);
            Assert.Equal("Leg", shipped.importedLimbs[1].name);
            // Variable values are kept as strings, so the flag reads "True".
            Assert.Equal("True", shipped.importedLimbs[1].Variables["isLeg"]);

            // The Mods folder as Game1 names it.
            string mods = Path.GetDirectoryName(game.Content.RootDirectory) + @"\Mods";
            // The test's own mod folder. It is deleted in the finally block even when an assertion
            // fails.
            string modFolder = Path.Combine(mods, "BodyTestsMod");
            string modFile = Path.Combine(modFolder, CreatureData.DataFileName);
            Directory.CreateDirectory(modFolder);
            try
            {
                // One limb section and one feature section, written in the shipped file's key =
                // value format.
                File.WriteAllText(modFile, "[limb]\nname = Test Fin\nasset = Body Parts\\Limbs\\TestFin\nisLeg = False\nwalkSpeed = 5\nwalkStamina = 1\nrunSpeed = 6\nrunStamina = 1\ndamage = 0\nenergyCost = 1\n\n"
                    + "[feature]\nname = Test Eye\nasset = Body Parts\\Features\\TestEye\ncategory = eyes\nenergyCost = 1\nprimaryStat = 1\nsecondaryStat = 0\n");
                // Reads the shipped parts and then those in the mods folder, so the fin comes last
                // among the limbs.
                CreatureData modded = new CreatureData(game.Content, mods, true);
                Assert.Equal(shipped.importedLimbs.Count + 1, modded.importedLimbs.Count);
                ImportedAsset fin = modded.importedLimbs.Last();
                Assert.Equal("Test Fin", fin.name);
                Assert.Equal("5", fin.Variables["walkSpeed"]);
                // The mutation map has one entry per limb, the modded one included.
                Assert.Equal(modded.importedLimbs.Count, modded.limbMutationMap.Count);
                // A modded feature joins the run of its category, which the feature genes index.
                int eyes = modded.featureCategories["eyes"];
                Assert.Equal(shipped.featureCategoryCounts[eyes] + 1, modded.featureCategoryCounts[eyes]);
                int eye = modded.importedFeatures.FindIndex(feature => feature.name == "Test Eye");
                // InRange is inclusive, so the eye must sit from the category's start index to
                // start plus count minus one.
                Assert.InRange(eye, modded.featureCategoryStartIndices[eyes], modded.featureCategoryStartIndices[eyes] + modded.featureCategoryCounts[eyes] - 1);
                // A creature can grow the modded limb.
                Creature finned = Build(Variant(game.blankCreature.Genome, 1f, false, modded.importedLimbs.Count - 1, 0, 0), modded);
                Assert.False(finned.BodyPlan.Limbs[0].IsLeg);
                Assert.True(finned.GetStat("mass").FloatValue > 0);

                // A section type the reader does not know.
                File.WriteAllText(modFile, "[wing]\nname = Test Wing\n");
                string error = null;
                try { new CreatureData(game.Content, mods, true); }
                catch (FormatException e) { error = e.Message; }
                // The check passes only if a FormatException was thrown and its message names the
                // section.
                Assert.True(error != null && error.Contains("wing"), error);
            }
            finally
            {
                Directory.Delete(modFolder, true);
            }
        }

        [Fact]
        public void CreatureRecycledFromTheQueueHasTheBodyOfAFreshOne()
        {
            game.LoadWorld(11);
            var world = game.world;
            Genome source = world.creatureList[0].Genome;
            Creature recycled = world.creatureList.GetCreatureFromQueue();
            // The first build gives the recycled creature a tail, a neck and limbs at 1.5 size.
            // The second build must leave none of it behind.
            recycled.InitialiseFromGenome(world.cData, 0, Variant(source, 1.5f, true, 1, 1, 1));
            recycled.InitialiseFromGenome(world.cData, 0, Variant(source, 1f, false, 0, 1, 0));
            Creature fresh = Build(Variant(source, 1f, false, 0, 1, 0));

            // The second genome has no tail or neck and limb type 0 in front, so all three masses
            // must be 0.
            Assert.Equal(0, recycled.BodyPlan.Tail.Mass + recycled.BodyPlan.Neck.Mass + recycled.BodyPlan.Limbs[0].Mass);
            foreach (string stat in SizeStats)
                Assert.Equal(fresh.GetStat(stat).FloatValue, recycled.GetStat(stat).FloatValue, 3);
            Assert.Equal(fresh.BodyPlan.allBones.Count, recycled.BodyPlan.allBones.Count);
            Assert.Equal(fresh.BodyPlan.Torso.OffsetHeight, recycled.BodyPlan.Torso.OffsetHeight, 4);
            Assert.Equal(fresh.BodyPlan.TotalDroop, recycled.BodyPlan.TotalDroop, 5);
            Assert.Equal(fresh.BodyPlan.Balance, recycled.BodyPlan.Balance, 5);
        }

        [Fact]
        public void StanceDroopAndBalanceFollowWhatRestsOnTheGround()
        {
            Genome source = game.blankCreature.Genome;
            BodyPlan legged = Build(Variant(source, 1f, true, 1, 1, 1)).BodyPlan;
            BodyPlan legless = Build(Variant(source, 1f, false, 0, 0, 0)).BodyPlan;
            // Limb types 0, 0, 1: only the rear slot has legs.
            BodyPlan rearLegs = Build(Variant(source, 1f, true, 0, 0, 1)).BodyPlan;

            // Legs of one kind all reach the ground and hold the torso off it; spread from front to
            // back they balance the body; a grounded limb does not droop, a free neck does.
            Assert.All(legged.Limbs, limb => Assert.True(limb.TouchesGround));
            Assert.All(legged.Torso.Bones, bone => Assert.False(bone.groundContact));
            // Exactly 0, with no tolerance.
            Assert.Equal(0, legged.Balance);
            Assert.Equal(0, legged.Limbs[0].Droop.Amount);
            // Strictly between 0 and a right angle.
            Assert.True(legged.Neck.Droop.Amount > 0 && legged.Neck.Droop.Amount < MathHelper.PiOver2);

            // Without legs the torso rests on the ground, lower, and nothing is left to droop.
            Assert.True(legless.Torso.Bones.Any(bone => bone.groundContact));
            Assert.True(legless.Torso.OffsetHeight < legged.Torso.OffsetHeight);
            Assert.Equal(0, legless.TotalDroop);

            // Standing on rear legs alone, the mass in front overhangs its support.
            Assert.True(rearLegs.Balance > 0);
        }
    }
}
