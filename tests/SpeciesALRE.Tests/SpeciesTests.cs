using System;
using System.IO;
using System.Linq;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    [Collection("Game")]
    public class SpeciesTests
    {
        readonly TestGame game;

        public SpeciesTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        /// <summary>
        /// A player-owned founder irradiated to the highest mutation rate gives birth the way
        /// Creature.GiveBirth does it, so the child drifts far from its species.
        /// </summary>
        static Creature BirthOfDrifter(World.World world, Creature mother)
        {
            mother.Owner = Ownership.PlayerOwned;
            mother.MutationRate = 10;
            Creature child = world.creatureList.GetCreatureFromQueue().InitialiseSingleParent(world.cData, mother);
            child.AddToWorld(world, mother);
            child._position = mother._position;
            child.UpdateLocalVegeNodes(world.vegeGrid, world.terrain.AbsoluteTerrainWidth, false);
            world.creatureList.Add(child, mother.species);
            return child;
        }

        [Fact]
        public void DriftedMembersSplitIntoChildSpeciesOfTheOldOne()
        {
            World.World world = game.LoadWorld(7, WorldCreaturesOption.Initialise_Blank_Slate, 6);
            Species founders = world.speciesList.Single();
            Creature[] blanks = founders.creatures.ToArray();
            Creature[] drifters = { BirthOfDrifter(world, blanks[0]), BirthOfDrifter(world, blanks[0]) };

            world.speciesList.CheckSingleSpeciesForSpeciation(world.totalSimulationTime);

            Assert.Equal(blanks, founders.creatures);
            Assert.True(world.speciesList.Count > 1);
            foreach (Creature drifter in drifters)
            {
                Species split = drifter.species;
                Assert.NotSame(founders, split);
                Assert.Same(founders, split.Parent);
                Assert.True(world.speciesList.Contains(split));
                // A child species is named by changing one syllable of its parent's name.
                Assert.NotEqual(founders.Name.ToString(), split.Name.ToString());
                int[] mine = { split.Name.syllable1, split.Name.syllable2, split.Name.syllable3, split.Name.syllable4, split.Name.syllable5 };
                int[] theirs = { founders.Name.syllable1, founders.Name.syllable2, founders.Name.syllable3, founders.Name.syllable4, founders.Name.syllable5 };
                Assert.Equal(1, mine.Where((s, i) => s != theirs[i]).Count());
                Assert.Equal(Ownership.PlayerOwned, split.Owner);
            }
            // One player-owned mother among wild founders.
            Assert.Equal(Ownership.PartiallyPlayerOwned, founders.Owner);
        }

        [Fact]
        public void SpeciesWhoseLastMemberDiesIsExtinctAndFossilisedOnce()
        {
            World.World world = game.LoadWorld(7, WorldCreaturesOption.Initialise_Blank_Slate, 3);
            Species founders = world.speciesList.Single();
            Creature drifter = BirthOfDrifter(world, founders.creatures[0]);
            world.speciesList.CheckSingleSpeciesForSpeciation(world.totalSimulationTime);
            Species lone = drifter.species;
            Assert.NotSame(founders, lone);

            WorldSetup.Kill(founders.creatures[1]);
            game.Frames(2);
            Assert.True(world.speciesList.Contains(founders));
            Assert.False(world.speciesList.Extinct.Contains(founders));

            WorldSetup.Kill(drifter);
            game.Frames(2);
            Assert.Equal(CreatureFSM.Dead, drifter.FiniteStateMachine);
            Assert.False(world.speciesList.Contains(lone));
            Assert.True(world.speciesList.Extinct.Contains(lone));
            Assert.True(lone.isExtinct);
            Assert.True(lone.timeExtinction > 0);

            world.FossiliseSpecies();
            world.FossiliseSpecies();
            Fossil fossil = world.fossilList.Single();
            Assert.Same(fossil, lone.fossils.Single());
            Assert.Same(lone, fossil.Species);
            Assert.Equal(drifter.GeneticValues, fossil.Genome.GeneticValues);
            Assert.Equal(0, founders.fossils.Count);
        }

        [Fact]
        public void SpeciesNamesAreBuiltFromTheShippedSyllables()
        {
            string[][] shipped = new string[4][];
            for (int i = 0; i < 4; i++)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Libraries", "syllableDictionary" + (i + 1) + ".txt");
                shipped[i] = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.True(shipped[i].Length > 10);
                Assert.True(shipped[i].All(s => s.Trim().Length > 0 && s.Trim() == s), "file " + (i + 1));
            }

            GameRandom.SetSeed(3);
            for (int n = 0; n < 50; n++)
            {
                SpeciesName name = SpeciesName.GetRandomName();
                Assert.Equal(shipped[0][name.syllable1] + shipped[1][name.syllable2] + " " +
                             shipped[2][name.syllable3] + SpeciesNameLibrary.specMid[name.syllable4] + shipped[3][name.syllable5],
                             name.ToString());
            }
        }
    }
}
