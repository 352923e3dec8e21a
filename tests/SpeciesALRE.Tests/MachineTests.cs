using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using Xunit;

namespace SpeciesALRE.Tests
{
    // The player's machines, as the running game updates them: rovers, fences, climate devices,
    // the nursery and its nurse bots.
    [Collection("Game")]
    public class MachineTests
    {
        readonly TestGame game;
        readonly KeyboardListener keyboard = new KeyboardListener();
        readonly GameMouse mouse = new GameMouse();
        public MachineTests(GameFixture fixture) { game = fixture.Game; }

        static Ray Above(float x, float z) { return new Ray(new Vector3(x, 5000, z), Vector3.Down); }

        // A fresh left click on the world (no control under the mouse), then the button let go.
        void Click(System.Action update)
        {
            UIManager.ActiveFocus = null;
            mouse.leftButtonDown = true;
            mouse.leftButtonWasDown = false;
            update();
            mouse.leftButtonDown = false;
            mouse.leftButtonWasDown = true;
        }

        // Lifted over any fence, as the Move tool carries a creature.
        static void Carry(Creature creature, Vector3 to)
        {
            creature._position = to;
            creature.beingLifted = 1;
        }

        static float Mass(Creature c) { return c.GetStat("mass").GetValue(0x05); }

        Vector2 Climate(float x, float z)
        {
            return game.world.vegeGrid.GetFertilityTemperatureAtLocation(new Vector2(x, z), game.world.terrain.AbsoluteTerrainWidth).ToVector2();
        }

        [Fact]
        public void RoverSetToKillTheLowestOfAStatisticKillsThatCreatureAndNoOther()
        {
            game.LoadWorld(1);
            var world = game.world;
            List<Creature> byMass = world.creatureList.OrderBy(Mass).ToList();
            // The lightest is carried into the nursery, whose creatures rovers leave alone.
            CarryIn(world.Nursery, byMass.Take(1).ToList());

            // The next lightest is carried near where the Rovers view adds a rover; the rover is set
            // down on the ground there rather than dropped from the sky.
            Carry(byMass[1], new Vector3(5500, 0, 5300));
            Rover rover = new Rover(Rover.DefaultChassis, Rover.DefaultWheel, Rover.DefaultSuspension, new Vector3(5500, 40, 5500));
            world.roverList.Add(rover);
            rover.AI.ArtificialSelectionMode = RoverTaskType.Kill;
            rover.AI.StatPrioritiser.TargetStatistic = "mass";
            rover.AI.StatPrioritiser.HighLowTargetMode = TargetMode.Low;
            rover.AI.Prioritiser = rover.AI.StatPrioritiser;

            for (int i = 0; i < 200 && byMass[1].FiniteStateMachine != CreatureFSM.Dead; i++)
                game.Frames(1);
            Assert.Equal(CreatureFSM.Dead, byMass[1].FiniteStateMachine);
            Assert.Equal(1, world.creatureList.Count(c => c.FiniteStateMachine == CreatureFSM.Dead));
        }

        [Fact]
        public void ARoverSetDownOnLevelLandAboveTheSeaComesToRestOnIt()
        {
            var world = game.LoadWorld(1);
            // Level land high above the sea, as the world builds its terrain from a height map.
            int width = world.heightMap.Texture.Width;
            Texture2D map = new Texture2D(game.GraphicsDevice, width, width, 1, TextureUsage.None, SurfaceFormat.Color);
            map.SetData(Enumerable.Repeat(Color.White, width * width).ToArray());
            world.terrain = new QuadTerrain(game.GraphicsDevice, map, game.Content.Load<Effect>(@"Terrain\terrainShader"), world.terrain.flatScale, world.terrain.heightScale);
            Rover rover = new Rover(Rover.DefaultChassis, Rover.DefaultWheel, Rover.DefaultSuspension, new Vector3(5500, world.terrain.getHeight(5500, 5500) + 30, 5500));
            world.roverList.Add(rover);

            // Not flung on its first frame; once down, its wheels rest on the ground.
            game.Frames(1);
            Assert.True(rover.Chassis.velocity.Length() < 1);
            game.Frames(60);
            for (int i = 0; i < 30; i++, game.Frames(1))
                Assert.All(rover.wheels, w => Assert.True(System.Math.Abs(w.velocity.Y) < 0.1f));
        }

        [Fact]
        public void AFencePlacedWithTheMouseStandsBetweenPointsAcrossItButNotBesideIt()
        {
            game.LoadWorld(1);
            var world = game.world;
            FenceList fences = world.fenceList;
            int walls = fences.Fences.Count;

            // A fence along the Z axis: one click for each post.
            fences.BuildFence(game.GraphicsDevice, world.terrain, FenceType.BarbedWire);
            Click(() => fences.Update(keyboard, mouse, Above(4000, 3000), world.cCamera));
            fences.Update(keyboard, mouse, Above(4000, 3800), world.cCamera);
            Assert.Equal(walls, fences.Fences.Count);
            Click(() => fences.Update(keyboard, mouse, Above(4000, 3800), world.cCamera));
            Assert.Equal(walls + 1, fences.Fences.Count);

            Vector3 west = new Vector3(3800, 0, 3400), east = new Vector3(4200, 0, 3400);
            Assert.True(fences.FenceBetween(west, east));
            Assert.False(fences.FenceBetween(new Vector3(3800, 0, 3900), new Vector3(4200, 0, 3900)));
            Assert.False(fences.FenceBetween(west, new Vector3(3900, 0, 3900)));

            // A rover's route to a target across the fence goes round its end first.
            RoverTaskQueue route = new RoverTaskQueue();
            Waypoint goal = new Waypoint();
            goal._position = east;
            route.AddTask(new RoverTask(goal, RoverTaskType.Feed), fences, west);
            Assert.Equal(2, route.Count);
            Vector3 detour = route.Peek().Target._position;
            Assert.False(fences.FenceBetween(west, detour));
            Assert.False(fences.FenceBetween(detour, east));

            // The nursery's walls (two of them along Z) stand between it and the world outside.
            Vector3 centre = world.Nursery._position;
            Assert.True(fences.FenceBetween(centre, centre + new Vector3(-400, 0, 0)));
            Assert.True(fences.FenceBetween(centre, centre + new Vector3(0, 0, 400)));
            Assert.True(world.Nursery.WithinNursery(centre + new Vector3(250, 0, -250)));

            // Walled in, a target has no way round (the search for one used to recurse until the
            // stack overflowed): the route heads straight for it.
            RoverTaskQueue penned = new RoverTaskQueue();
            Waypoint inside = new Waypoint();
            inside._position = centre;
            penned.AddTask(new RoverTask(inside, RoverTaskType.Feed), fences, centre + new Vector3(-400, 0, 0));
            Assert.Same(inside, penned.Peek().Target);

            // A detour whose way on to the target crosses another fence is left aside whole, with
            // no waypoint round that other fence left behind: the route heads straight for it.
            fences.AddFence(game.GraphicsDevice, world.terrain, FenceType.BarbedWire, new Vector3(4050, 0, 3000), new Vector3(4400, 0, 3000), false, false);
            RoverTaskQueue blocked = new RoverTaskQueue();
            blocked.AddTask(new RoverTask(goal, RoverTaskType.Feed), fences, west);
            Assert.Same(goal, blocked.Peek().Target);
        }

        [Fact]
        public void AFertilityDeviceSetDownWithTheMouseAmongGrownTreesMovesTheGroundAroundItTowardsItsTarget()
        {
            var world = game.LoadWorld(1);
            game.Frames(300);
            // The full-grown tree with the most full-grown trees within a device's reach.
            var grown = world.vegeGrid.allTrees.Where(t => t.isActive && t.energy >= t.maxEnergy).Select(t => new Vector2(t._position.X, t._position.Z)).ToList();
            Vector2 spot = grown.OrderByDescending(p => grown.Count(q => (q - p).Length() < 600)).First(), beside = spot + new Vector2(300, 0);
            float before = Climate(spot.X, spot.Y).Y, besideBefore = Climate(beside.X, beside.Y).Y;

            // The device follows the cursor until a click sets it down.
            world.deviceList.BuildDevice(ClimateDeviceType.Fertility, 0.1f);
            world.deviceList.Update(world.climate, game.GraphicsDevice, keyboard, mouse, Above(spot.X + 900, spot.Y), world.terrain, world.cCamera, world, 1f);
            Assert.Empty(world.deviceList);
            Click(() => world.deviceList.Update(world.climate, game.GraphicsDevice, keyboard, mouse, Above(spot.X, spot.Y), world.terrain, world.cCamera, world, 1f));
            Assert.True(Vector3.Distance(new Vector3(spot.X, world.terrain.getHeight(spot.X, spot.Y), spot.Y), world.deviceList.Single()._position) < 0.1f);

            // A third of the way to its target under it within 15 seconds, and the ground beside it
            // follows.
            game.Frames(900);
            Assert.True(Climate(spot.X, spot.Y).Y < before - (before - 0.1f) / 3);
            Assert.True(Climate(beside.X, beside.Y).Y < besideBefore - 0.05f);
        }

        // Carries creatures into the nursery as the Move tool puts them down there.
        static void CarryIn(Nursery nursery, IList<Creature> creatures)
        {
            for (int i = 0; i < creatures.Count; i++)
            {
                float angle = MathHelper.TwoPi * i / creatures.Count;
                Carry(creatures[i], nursery._position + new Vector3((float)System.Math.Cos(angle), 0, (float)System.Math.Sin(angle)) * 180);
                nursery.AddCreature(creatures[i], null);
            }
        }

        Genome CopyOf(Creature creature)
        {
            Genome genome = new Genome(game.world.cData, game.world.sData);
            genome.CopyFrom(creature.Genome, 0f, game.world.cData);
            return genome;
        }

        [Fact]
        public void NurseBotsCullTheCreatureFurthestFromTheTargetAndRaiseTheNearest()
        {
            game.LoadWorld(1);
            var world = game.world;
            Nursery nursery = world.Nursery;
            List<Creature> ten = world.creatureList.Take(10).ToList();

            // A target chosen while the nursery is still empty: the bots wait for creatures.
            nursery.TargetGenome = CopyOf(ten[3]);
            game.Frames(2);
            Assert.True(nursery.TargetCreatureIsActive);

            CarryIn(nursery, ten);
            nursery.AppliedRadiation = WorldOptions.globalMutationRate * 3;
            Creature furthest = ten.OrderBy(c => nursery.Prioritiser.GetOptimalityValue(c)).Last();
            for (int i = 0; i < 200 && (furthest.FiniteStateMachine != CreatureFSM.Dead || ten[3].Specimen.isChild); i++)
                game.Frames(1);
            Assert.Equal(CreatureFSM.Dead, furthest.FiniteStateMachine);
            Assert.Equal(1, ten.Count(c => c.FiniteStateMachine == CreatureFSM.Dead));
            Assert.Equal(9, nursery.Creatures.Count);
            Assert.False(ten[3].Specimen.isChild);
            Assert.All(nursery.Creatures, c => Assert.True(c.MutationRate >= nursery.AppliedRadiation));
        }

        [Fact]
        public void ANurseBotFollowsNoCreatureCarriedOutOfTheNursery()
        {
            var world = game.LoadWorld(1);
            Nursery nursery = world.Nursery;
            Creature only = world.creatureList.First();
            CarryIn(nursery, new List<Creature> { only });
            nursery.TargetGenome = CopyOf(only);
            NurseBot helper = nursery.NurseBots.First(bot => bot.AI.ArtificialSelectionMode == RoverTaskType.FeedHealAndGrow);
            game.Frames(60);

            // Carried out, as the Move tool does: the helper ends what it was doing and then stays.
            nursery.RemoveCreature(only);
            Carry(only, nursery._position + new Vector3(1500, 0, 0));
            for (int i = 0; i < 300 && Vector3.Distance(helper._position, only._position) > 130; i++)
                game.Frames(1);
            game.Frames(5);
            Vector3 stopped = helper._position;
            game.Frames(60);
            Assert.Equal(stopped, helper._position);
        }

        [Fact]
        public void TheNurseryRanksTheCreatureNearestItsTargetFirstOnTheGenesUnderPressure()
        {
            game.LoadWorld(1);
            var world = game.world;
            Nursery nursery = world.Nursery;
            List<Creature> three = world.creatureList.Take(3).ToList();
            CarryIn(nursery, three);
            Creature a = three[0], b = three[1];

            // The target is b's genome with one gene, which only a has, taken from a.
            int gene = Enumerable.Range(0, a.GeneticValues.Count).First(i => !Genome.indexIsDiscreet(i) && a.GeneticValues[i] != -1
                && b.GeneticValues[i] != -1 && three.All(c => c == a || c.GeneticValues[i] != a.GeneticValues[i]));
            Genome target = CopyOf(b);
            target.GeneticValues[gene] = a.GeneticValues[gene];
            nursery.TargetGenome = target;
            Assert.Same(b, nursery.Prioritiser.DeterminePriorityTarget(nursery.Creatures, nursery._position, null));

            // With that gene alone under pressure, as the editor sets it for the bots, a is nearest:
            // the help bot sets out for it.
            NurseBot helper = nursery.NurseBots.First(bot => bot.AI.ArtificialSelectionMode == RoverTaskType.FeedHealAndGrow);
            bool[] pressures = new bool[a.GeneticValues.Count];
            pressures[gene] = true;
            helper.AI.ActiveGenePressures = pressures;
            game.Frames(1);
            Assert.Same(a, helper.AI.Target);
        }
    }
}
