/*
 * Exercises genomes, species and the energy stats on the shared game fixture's world. Genomes are
 * built from the world's creature and stat data, randomised or copied with a mutation rate, and
 * checked for stat bounds, for genetic distance (whole or masked by gene pressures) and for how
 * merged genes are inherited. Fixed random seeds at the start of most tests keep the runs
 * repeatable. The speciation test loads its own world, adds shifted copies of a creature and runs
 * frames until the periodic species check splits them off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    /// <summary>
    /// Shares the "Game" collection so that these tests and the control tests run one at a time
    /// against the same game instance.
    /// </summary>
    [Collection("Game")]
    public class GeneticsTests
    {
        readonly TestGame game;
        public GeneticsTests(GameFixture fixture) { game = fixture.Game; }

        /// <summary>
        /// Looked up through the game on each use, so a test that loads a new world gets that
        /// world's data.
        /// </summary>
        CreatureData CData { get { return game.world.cData; } }

        /// <summary>
        /// Every genome is tied to the current world's creature and stat data; a new one is filled
        /// in by SetToRandom, SetToBlank, CopyFrom or MergeFrom.
        /// </summary>
        Genome NewGenome() { return new Genome(game.world.cData, game.world.sData); }

        /// <summary>
        /// A genome as a random world's creatures get theirs.
        /// </summary>
        Genome RandomGenome()
        {
            Genome genome = NewGenome();
            genome.SetToRandom(CData);
            return genome;
        }

        /// <summary>
        /// The child starts as a copy of the parent, and the mutation rate decides how far its
        /// genes move; at rate 0 the copy is exact, as the difference test checks.
        /// </summary>
        Genome Child(Genome parent, float mutationRate)
        {
            Genome child = NewGenome();
            child.CopyFrom(parent, mutationRate, CData);
            return child;
        }

        /// <summary>
        /// Finds a gene's index by matching the stat's name and duplicate index; repeated stats
        /// such as "featureLocation" need the duplicate index to pick one copy.
        /// </summary>
        static int Slot(Genome genome, string name, int duplicateIndex = 0)
        {
            for (int i = 0; i < genome.GeneticValues.Count; i++)
                if (genome.StatCollection[i].Name == name && genome.StatCollection[i].DuplicateIndex == duplicateIndex)
                    return i;
            // A name with no matching stat throws rather than returning a bad index.
            throw new ArgumentException(name);
        }

        [Fact]
        public void MutatedGenomeStaysWithinEachStatsBoundsAndDiffersFromItsParent()
        {
            GameRandom.SetSeed(1);
            StatData sData = game.world.sData;
            Genome parent = RandomGenome();
            // 10 is the highest rate a creature breeds at (Creature caps it every frame).
            for (int generation = 0; generation < 60; generation++)
            {
                // Each generation breeds from the previous child, so mutations build up over 60
                // generations.
                Genome child = Child(parent, 10f);
                // At rate 10 every child must differ from its parent somewhere.
                Assert.False(child.GeneticValues.SequenceEqual(parent.GeneticValues));
                for (int i = 0; i < child.GeneticValues.Count; i++)
                {
                    IGeneticStat stat = child.StatCollection[i];
                    float value = child.GeneticValues[i];
                    // The raw gene value and the stat built from it must agree, so reading either
                    // gives the same number.
                    Assert.Equal(stat.FloatValue, value);
                    if (stat is FloatingGeneticStat)
                        Assert.InRange(value, sData.FloatingGeneticStatTypes[stat.Name].Minimum, sData.FloatingGeneticStatTypes[stat.Name].Maximum);
                    else if (stat is MappedGeneticStat)
                        Assert.InRange(value, 0, ((MappedGeneticStat)stat).AssetCount - 1);
                    else if (stat is DiscreetGeneticStat)
                        Assert.InRange(value, sData.DiscreetGeneticStatTypes[stat.Name].Minimum, sData.DiscreetGeneticStatTypes[stat.Name].Maximum);
                    else
                        Assert.True(value == 0 || value == 1, stat.Name + " " + value);
                }
                // The child becomes the next parent, and the bound checks hold at every step of
                // the chain.
                parent = child;
            }
        }

        [Fact]
        public void GeneticDifferenceIsZeroToItselfAndGrowsWithMutation()
        {
            GameRandom.SetSeed(2);
            Genome ancestor = RandomGenome();
            // A genome compared with its own values scores 0, and so does an exact copy made at
            // rate 0.
            Assert.Equal(0, ancestor.GetGeneticDifference(ancestor.GeneticValues));
            Assert.Equal(0, ancestor.GetGeneticDifference(Child(ancestor, 0).GeneticValues));

            // Totals are summed at generations 1, 10 and 50 over 20 lineages, which evens out
            // single random runs.
            int[] checkpoints = { 1, 10, 50 };
            float[] totals = new float[checkpoints.Length];
            for (int lineage = 0; lineage < 20; lineage++)
            {
                Genome descendant = ancestor;
                for (int generation = 1; generation <= 50; generation++)
                {
                    // Each lineage starts afresh from the same ancestor and drifts at rate 1.
                    descendant = Child(descendant, 1f);
                    int checkpoint = Array.IndexOf(checkpoints, generation);
                    if (checkpoint >= 0)
                        totals[checkpoint] += ancestor.GetGeneticDifference(descendant.GeneticValues);
                }
                // The species checks cache a difference for both creatures, so it must not
                // depend on which side asks.
                Assert.Equal(ancestor.GetGeneticDifference(descendant.GeneticValues), descendant.GetGeneticDifference(ancestor.GeneticValues));
            }
            // The summed difference is above 0 after one generation and grows at 10 and again at
            // 50; the message lists the totals if it fails.
            Assert.True(0 < totals[0] && totals[0] < totals[1] && totals[1] < totals[2], string.Join(", ", totals));

            // A gene one genome lacks (-1) scores 1, and the genes after it are compared a slot
            // apart: here the lacking genome holds the rest one slot earlier, so they all match.
            Genome having = Child(ancestor, 0), lacking = Child(ancestor, 0);
            // Both copies are exact; the edits below change only the genes at and after
            // "neckHeight".
            int neck = Slot(having, "neckHeight");
            having.GeneticValues[neck + 1] = -1;
            lacking.GeneticValues.RemoveAt(neck + 1);
            lacking.GeneticValues[neck] = -1;
            // The appended 0 keeps the lacking genome as long as the other after one value was
            // removed.
            lacking.GeneticValues.Add(0);
            Assert.Equal(1, having.GetGeneticDifference(lacking.GeneticValues));
            Assert.Equal(1, lacking.GetGeneticDifference(having.GeneticValues));
            // An all-true mask gives the same score of 1 as the unmasked comparison.
            Assert.Equal(1, having.GetGeneticDifference(lacking.GeneticValues, Enumerable.Repeat(true, 77).ToArray()));
        }

        /// <summary>
        /// Adds a creature to the world as an import does, a copy of parent with one gene shifted.
        /// </summary>
        Creature AddShiftedCopy(Creature parent, int slot, float shift)
        {
            World.World world = game.world;
            Genome genome = NewGenome();
            // Copied at rate 0, so the only change from the parent is the one shifted gene.
            genome.CopyFrom(parent.Genome, 0, CData);
            genome.GeneticValues[slot] += shift;
            // The creature comes from the list's queue and is built from the edited genome.
            Creature creature = world.creatureList.GetCreatureFromQueue().InitialiseFromGenome(CData, 0, genome);
            creature.AddToWorld(world, parent);
            // The copy sits at the parent's position and joins the parent's species, so only the
            // species check can split it off.
            creature._position = parent._position;
            world.creatureList.Add(creature, parent.species);
            return creature;
        }

        [Fact]
        public void SpeciesGeneticRangeDecidesSpeciation()
        {
            // Seed 11 with a blank slate gives a world whose creatures all start in one species.
            game.LoadWorld(11, WorldCreaturesOption.Initialise_Blank_Slate);
            World.World world = game.world;
            Species founders = Assert.Single(world.speciesList);
            int members = founders.creatures.Count;
            Creature first = world.creatureList[0];
            int neck = Slot(first.Genome, "neckHeight");
            // A float gene adds its squared difference, so a shift of the square root of the range
            // gives a difference equal to the range. At 0.8 of that step the difference is 0.64 of
            // the range; at 2 steps it is 4 times the range.
            float step = (float)Math.Sqrt(WorldOptions.speciesGeneticRange);

            // The game checks one species every two seconds (120 frames).
            Creature near = AddShiftedCopy(first, neck, step * 0.8f);
            // One check period passes; the near copy is inside the range and stays with the
            // founders.
            game.Frames(120);
            Assert.Single(world.speciesList);
            Assert.Same(founders, near.species);

            // The two far copies are equal to each other and far from the rest, so they split off
            // together as one species.
            Creature far1 = AddShiftedCopy(first, neck, step * 2);
            Creature far2 = AddShiftedCopy(first, neck, step * 2);
            // Ownership is set before the check runs so that the new species and the founders take
            // their ownership from their members.
            far1.Owner = far2.Owner = near.Owner = Ownership.PlayerOwned;
            game.Frames(120);
            Assert.Equal(2, world.speciesList.Count);
            Species split = world.speciesList[1];
            Assert.Same(founders, split.Parent);
            // A child species is named by changing one syllable of its parent's name, and is owned
            // as its members are.
            int[] mine = { split.Name.syllable1, split.Name.syllable2, split.Name.syllable3, split.Name.syllable4, split.Name.syllable5 };
            int[] theirs = { founders.Name.syllable1, founders.Name.syllable2, founders.Name.syllable3, founders.Name.syllable4, founders.Name.syllable5 };
            // Exactly one of the five syllables differs from the parent's name.
            Assert.Equal(1, mine.Where((s, i) => s != theirs[i]).Count());
            Assert.Equal(Ownership.PlayerOwned, split.Owner);
            // The founders keep the player-owned near copy among members that are not player
            // owned, so they are only partly player owned.
            Assert.Equal(Ownership.PartiallyPlayerOwned, founders.Owner);
            Assert.Equal(new[] { far1, far2 }, split.creatures.OrderBy(c => c.ID));
            // The founders hold their first members plus the near copy; the two far copies left
            // with the split.
            Assert.Equal(members + 1, founders.creatures.Count);
            Assert.Same(founders, near.species);
        }

        [Fact]
        public void UpdatableStatResolvesQueuedChangesWithinItsBoundsAndReportsTheShortfall()
        {
            // Energy starts at 0, so any energy loss here at once runs short.
            Specimen specimen = new Creature(CData, game.world.sData).InitialiseBlankSlate(CData).Specimen;
            float health = specimen.Health.Value, biomass = specimen.Biomass.Value, maxEnergy = specimen.Energy.Maximum;
            Assert.Equal(0, specimen.Energy.Value);

            // Energy that runs short is taken from health, and health that runs short from biomass.
            specimen.Energy.QueueChange(EnergyDeltaType.Grazing, 2);
            specimen.Energy.QueueChange(EnergyDeltaType.Droop, -7);
            specimen.ResolveLastFramesEnergyChanges();
            Assert.Equal(0, specimen.Energy.Value);
            Assert.Equal(-5, specimen.Energy.LastFrameDeltaTotal);
            // With energy at 0, the +2 and -7 leave 5 short, and that 5 comes out of health.
            Assert.Equal(health - 5, specimen.Health.Value, 3);
            // Health now holds its start minus 5, so a hit of its start plus 1 is 6 more than it
            // holds; those 6 come out of biomass.
            specimen.Health.QueueChange(HealthDeltaType.Damage, -(health + 1));
            specimen.ResolveLastFramesEnergyChanges();
            Assert.Equal(0, specimen.Health.Value);
            Assert.Equal(biomass - 6, specimen.Biomass.Value, 3);

            // A capped stat stops at its maximum and returns the overflow; resolved changes are cleared.
            specimen.Energy.QueueChange(EnergyDeltaType.Grazing, maxEnergy + 4);
            // Resolve adds the queued gain up to the maximum and returns what did not fit, here 4.
            Assert.Equal(4, specimen.Energy.Resolve(), 3);
            Assert.Equal(maxEnergy, specimen.Energy.Value);
            // A second resolve finds nothing queued: it returns 0 and the value stays at the
            // maximum.
            Assert.Equal(0, specimen.Energy.Resolve());
            Assert.Equal(maxEnergy, specimen.Energy.Value);

            // Biomass has no cap: its maximum is the peak it reached.
            specimen.Biomass.QueueChange(BiomassDeltaType.EatingMeatInefficiency, 20);
            specimen.ResolveLastFramesEnergyChanges();
            // Biomass stood at its start minus 6, so adding 20 brings it to its start plus 14,
            // which becomes the new maximum.
            Assert.Equal(biomass + 14, specimen.Biomass.Maximum, 3);
            Assert.Equal(biomass + 14, ((FloatingStat)specimen.StatCollection["maxBiomass"]).Value, 3);
        }

        [Fact]
        public void MappedGenesMutateOnlyAlongTheirMutationMapLinks()
        {
            // Over 200 children of one parent at rate 5, each mapped gene has many chances to
            // move.
            GameRandom.SetSeed(3);
            Genome parent = RandomGenome();
            HashSet<string> moved = new HashSet<string>();
            for (int k = 0; k < 200; k++)
            {
                Genome child = Child(parent, 5f);
                // Features snap to their category's first model; the mapped genes before them
                // take exactly one step along a link when they mutate.
                for (int i = 0; i < parent.Features[0].StartIndex; i++)
                {
                    // Only mapped genes are checked; other kinds of stat before the features are
                    // skipped.
                    MappedGeneticStat stat = parent.StatCollection[i] as MappedGeneticStat;
                    if (stat == null)
                        continue;
                    int from = (int)parent.GeneticValues[i], to = (int)child.GeneticValues[i];
                    Assert.InRange(to, 0, stat.AssetCount - 1);
                    // A gene may stay or move to a linked asset, but never by two or more links in
                    // one mutation.
                    Assert.InRange(stat.GetMutationMapDistance(from, to), 0, 1);
                    if (from != to)
                        moved.Add(stat.Name);
                }
            }
            // Exactly these five mapped genes were seen to move; ordering by name keeps the
            // comparison independent of set order.
            Assert.Equal(new[] { "headType", "limbTipType", "limbType", "skinColourPattern", "skinType" }, moved.OrderBy(n => n));
        }

        [Fact]
        public void MaskedGeneticDifferenceCountsOnlyTheGenesUnderPressure()
        {
            GameRandom.SetSeed(4);
            Genome a = RandomGenome(), b = RandomGenome();
            int count = a.GeneticValues.Count;
            // The UI's gene pressure array has one entry per gene, so masks of this length line up
            // with the genome.
            Assert.Equal(count, UIManager.CurrentInstance.ActiveGenePressures.Length);
            // An all-false mask counts no gene, so the difference is 0; an all-true mask matches
            // the unmasked difference.
            Assert.Equal(0, a.GetGeneticDifference(b.GeneticValues, new bool[count]));
            Assert.Equal(a.GetGeneticDifference(b.GeneticValues), a.GetGeneticDifference(b.GeneticValues, Enumerable.Repeat(true, count).ToArray()));

            // A float gene adds its squared difference, a mapped gene 3 per step on its map and a
            // facial feature's discreet gene 0.5.
            int neck = Slot(a, "neckHeight"), head = Slot(a, "headType"), location = Slot(a, "featureLocation", 1);
            // "headType" is set to 0 and 2, two steps apart on its map, giving 3 times 2, which is
            // 6.
            a.GeneticValues[head] = 0;
            b.GeneticValues[head] = 2;
            // The second "featureLocation" gene differs by one step, adding 0.5.
            b.GeneticValues[location] = a.GeneticValues[location] + 1;
            bool[] pressures = new bool[count];
            pressures[neck] = pressures[head] = pressures[location] = true;
            float neckDifference = a.GeneticValues[neck] - b.GeneticValues[neck];
            float masked = a.GetGeneticDifference(b.GeneticValues, pressures);
            // Only the three flagged genes count: the squared neck difference, then 6, then 0.5.
            Assert.Equal(neckDifference * neckDifference + 3 * 2 + 0.5f, masked, 3);

            // The genes left out make up the rest of the whole difference.
            float rest = a.GetGeneticDifference(b.GeneticValues, pressures.Select(p => !p).ToArray());
            // Each gene is in exactly one of the two masks, so the two masked sums add up to the
            // whole difference, compared to 2 decimal places.
            Assert.Equal(a.GetGeneticDifference(b.GeneticValues), masked + rest, 2);
        }

        [Fact]
        public void MergedGenomeTakesEachDiscreetGeneWholeFromOneParent()
        {
            GameRandom.SetSeed(5);
            Genome mother = RandomGenome(), mate = RandomGenome();
            Genome child = NewGenome();
            // Rate 0 means no mutation, so every child gene comes from the parents alone.
            child.MergeFrom(mother, mate, 0, CData);
            int fromMother = 0, fromMate = 0;
            for (int i = 0; i < child.GeneticValues.Count; i++)
            {
                float m = mother.GeneticValues[i], n = mate.GeneticValues[i], value = child.GeneticValues[i];
                if (!(child.StatCollection[i] is FloatingGeneticStat))
                {
                    // A non-float gene is copied whole from one parent, never blended, and its
                    // stat agrees with the value.
                    Assert.True(value == m || value == n, child.StatCollection[i].Name + " " + value);
                    Assert.Equal(value, child.StatCollection[i].FloatValue);
                    if (m != n)
                    {
                        fromMother += value == m ? 1 : 0;
                        fromMate += value == n ? 1 : 0;
                    }
                }
                else
                    Assert.InRange(value, Math.Min(m, n), Math.Max(m, n));
            }
            // Genes where the parents agree are left out; among the rest, each parent gave at
            // least one, so the choice is not fixed to one side.
            Assert.True(fromMother > 0 && fromMate > 0);
        }

        [Fact]
        public void BodyColoursFollowTheHueGenesAsAFractionOfTheColourWheel()
        {
            Genome genome = NewGenome();
            // A blank genome sets every gene, and only the six colour genes below are changed
            // before the creature is built.
            genome.SetToBlank(CData);
            string[] names = { "primaryColour_Hue", "primaryColour_Lum", "primaryColour_Sat", "secondaryColour_Hue", "secondaryColour_Lum", "secondaryColour_Sat" };
            // Hue is a fraction of the colour wheel. Hue 0 at half lightness and full saturation
            // is pure red (1, 0, 0), and hue 1/3 is pure green (0, 1, 0).
            float[] values = { 0f, 0.5f, 1f, 1f / 3, 0.5f, 1f };
            for (int i = 0; i < names.Length; i++)
                genome.GeneticValues[Slot(genome, names[i])] = values[i];
            // The colours are read from a creature built from the genome, so this covers the path
            // from genes to the body covering.
            BodyCovering covering = new Creature(CData, game.world.sData).InitialiseFromGenome(CData, 0, genome).BodyPlan.BodyCovering;
            // Colours are compared within a distance of 1e-4, and the message prints the actual
            // vector if the check fails.
            Assert.True(Vector3.Distance(new Vector3(1, 0, 0), covering.PrimaryColour.RGBVector) < 1e-4f, covering.PrimaryColour.RGBVector.ToString());
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0), covering.SecondaryColour.RGBVector) < 1e-4f, covering.SecondaryColour.RGBVector.ToString());
        }
    }
}
