/*
 * Exercises the player's HUD tools against the fixture's shared game by writing mouse state and
 * running whole frames, never by calling the tool handlers directly. Each test first reloads a
 * paused world through NewWorld. Frame and Click build the press-and-release sequences the input
 * code expects. OnScreen and RayAt map world points to pixels and back, and Alone and Ground use
 * them to find a point that hits exactly one creature or bare terrain. Dispose resets the tool,
 * because the game outlives each test.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    // The player's tools, the climate buttons, fences and climate devices, used with the mouse as
    // the running game reads it: Game1.gMouse is set before each frame, HUD buttons are clicked
    // where UIManager lays them out, and the world is picked with the cursor ray in DrawGame.
    [Collection("Game")]
    public class ToolTests : System.IDisposable
    {
        /// <summary>
        /// The same TestGame is shared by every test here, so world, selection and tool state carry
        /// over unless reset.
        /// </summary>
        readonly TestGame game;
        public ToolTests(GameFixture fixture) { game = fixture.Game; }

        // Later clicks on creatures in other tests select them rather than use a tool.
        public void Dispose() { game.CurrentInteractionTool = InteractionTool.None; }

        // The HUD's 32-pixel icons: the tool sidebar at (4, 112) on the left; on the right-hand
        // panel (0.96, 0.16 of 1024 x 768) the climate sidebar at (4, 4) and construction at (4, 204).
        static Point Tool(InteractionTool tool) { return new Point(20, 128 + 32 * (int)tool); }
        /// <summary>
        /// Each point is an icon's centre, found as panel origin plus icon offset plus half of 32.
        /// For example, 0.96 × 1024 ≈ 983, and 983 + 4 + 16 = 1003; 0.16 × 768 ≈ 123, and 123 + 4 +
        /// 16 = 143. The tool sidebar gives 4 + 16 = 20 and 112 + 16 = 128, and each later button
        /// sits 32 pixels lower.
        /// </summary>
        static Point Climate(int button) { return new Point(1003, 143 + 32 * button); }
        /// <summary>
        /// Both buttons are on the construction sidebar: 123 + 204 + 16 = 343, and the device
        /// button is one icon below at 375.
        /// </summary>
        static readonly Point FenceButton = new Point(1003, 343), DeviceButton = new Point(1003, 375);
        static readonly Point RemoveButton = new Point(271, 747), CreateDeviceButton = new Point(788, 261);

        World.World NewWorld()
        {
            game.LoadWorld(5);
            // A speed of zero pauses the simulation, so creatures stay where their screen points
            // were measured. Kill raises it only for the frames it needs.
            game.world.gameSpeedMultiplier = 0;
            game.CurrentInteractionTool = InteractionTool.None;
            return game.world;
        }

        // Damage for the whole of its health, as several Kill tool clicks deal it; the creature
        // dies in its next update.
        void Kill(Creature creature)
        {
            // The health removed is queued as biomass, the same transfer a Kill tool click makes.
            creature.Biomass.QueueChange(BiomassDeltaType.Damage, creature.Health.Value);
            // A negative change equal to the current health brings health to zero once the queue
            // is applied.
            creature.Health.QueueChange(HealthDeltaType.Damage, -creature.Health.Value);
            game.world.gameSpeedMultiplier = 1;
            // The queued changes are applied on the first frame, and the death follows on the
            // next.
            game.Frames(2);
            game.world.gameSpeedMultiplier = 0;
            Assert.Equal(CreatureFSM.Dead, creature.FiniteStateMachine);
        }

        void Frame(Point at, bool down, bool held = false)
        {
            Game1.gMouse.mousePositionX = at.X;
            Game1.gMouse.mousePositionY = at.Y;
            Game1.gMouse.leftButtonDown = down;
            // A frame counts as a new press only when the button is down and was not down before.
            // Passing held = true makes it count as the button still being held.
            Game1.gMouse.leftButtonWasDown = held;
            game.Frames(1);
        }

        // The mouse moves there, then presses and lets go; a HUD button acts on the frame after.
        void Click(Point at)
        {
            Frame(at, false);
            // This is the press edge: down now and not held.
            Frame(at, true);
            Frame(at, false);
            // This extra frame is the one on which a HUD button acts.
            Frame(at, false);
        }

        Point OnScreen(Vector3 position)
        {
            // Identity is used as the world matrix because the positions are already in world
            // space. The projection is truncated to whole pixels, which is why the placement
            // checks allow 2 pixels either way.
            Vector3 p = game.GraphicsDevice.Viewport.Project(position, game.world.cCamera.ProjectionMatrix, game.world.cCamera.ViewMatrix, Matrix.Identity);
            return new Point((int)p.X, (int)p.Y);
        }

        Ray RayAt(Point at)
        {
            // This is the same ray the game uses to pick from the cursor, so a hit here is what a
            // click would pick.
            return TrianglePicker.CalculateCursorRay(game.GraphicsDevice.Viewport, game.world.cCamera.ProjectionMatrix, game.world.cCamera.ViewMatrix, new Vector2(at.X, at.Y));
        }

        // Clear of the HUD panels and the edge scrolling.
        static bool InView(Point p) { return p.X > 80 && p.X < 900 && p.Y > 80 && p.Y < 680; }

        // A creature on screen, away from the HUD, that is the only thing under the cursor there.
        Creature Alone(out Point at, params Creature[] not)
        {
            foreach (Creature c in game.world.creatureList)
            {
                // `at` is reassigned on every pass. It only matters when a creature is returned.
                at = OnScreen(c.BoundingSphere.Center);
                Ray ray = RayAt(at);
                // The ray is cast through the creature's own centre, and only creatures are
                // counted against it. A count of 1 therefore means no other creature's bounding
                // sphere lies along that ray.
                if (!not.Contains(c) && InView(at) && game.world.creatureList.Count(o => ray.Intersects(o.BoundingSphere) != null) == 1)
                    return c;
            }
            throw new Xunit.Sdk.XunitException("no creature alone on screen");
        }

        // Bare ground on screen beside the point: nothing there to pick.
        Point Ground(Point near)
        {
            World.World world = game.world;
            // The search steps outward by 100, 137, 174 … pixels. It has no upper bound and
            // returns only when it finds a point.
            for (int dx = 100; ; dx += 37)
            {
                // Points on the left half of the screen step right and the rest step left, which
                // keeps the search toward the middle.
                Point p = new Point(near.X + (near.X < 500 ? dx : -dx), near.Y);
                Ray ray = RayAt(p);
                IEnumerable<ISelectable> all = world.creatureList.Cast<ISelectable>().Concat(world.deviceList).Concat(world.fenceList.Fences.SelectMany(f => f.Posts)).Concat(new[] { world.Nursery });
                // The point must hit the terrain and must not hit any selectable: creatures,
                // devices, fence posts or the nursery.
                if (world.terrain.GetIntersection(ray) != null && !all.Any(o => ray.Intersects(o.BoundingSphere) != null))
                    return p;
            }
        }

        [Fact]
        public void MoveToolCarriesACreatureUnderTheCursorAndPutsItDownOnTheNextClick()
        {
            World.World world = NewWorld();
            Click(Tool(InteractionTool.Move));
            Assert.Equal(InteractionTool.Move, game.CurrentInteractionTool);
            Point at;
            Creature creature = Alone(out at);
            // With the Move tool active, this click picks up the creature instead of selecting it.
            Click(at);
            Assert.Same(creature, game.creatureBeingMoved);

            Point there = Ground(at);
            Frame(there, false);
            // Two frames with the button up let the carried creature follow the cursor.
            Frame(there, false);
            Assert.True(creature.beingLifted > 0);
            Point shown = OnScreen(creature._position);
            Assert.InRange(shown.X, there.X - 2, there.X + 2);
            Assert.InRange(shown.Y, there.Y - 2, there.Y + 2);

            Vector3 put = creature._position;
            Click(there);
            Assert.False(game.moveToolOn);
            Assert.Null(game.creatureBeingMoved);
            // It stays where it was put down when the cursor moves on.
            Frame(at, false);
            // The position is compared to 2 decimal places, on X and Z only.
            Assert.Equal(put.X, creature._position.X, 2);
            Assert.Equal(put.Z, creature._position.Z, 2);
        }

        [Fact]
        public void FeedQueuesEnergyAndKillDealsDamageLessenedByArmour()
        {
            NewWorld();
            Point at;
            Creature creature = Alone(out at);
            Click(Tool(InteractionTool.Feed));
            float energy = creature.Energy.Value;
            // Clicking a creature with Feed also selects it.
            Click(at);
            Assert.Same(creature, game.selectedCreature);
            // Feeding adds 100 energy, capped at MaximumEnergy.
            Assert.Equal(System.Math.Min(energy + 100, creature.MaximumEnergy), creature.Energy.Value, 2);

            Click(Tool(InteractionTool.Kill));
            float health = creature.Health.Value, biomass = creature.Biomass.Value;
            // Armour divides the 100 damage: an Armour of 1 gives 100 / 2 = 50.
            float damage = 100 / (creature.Phenotype.Skin.Armour + 1);
            // This holds only when Armour is above zero, so the test needs an armoured creature.
            Assert.True(damage < 100);
            Click(at);
            Assert.Equal(health - damage, creature.Health.Value, 2);
            // The health lost goes into the creature's biomass.
            Assert.Equal(biomass + damage, creature.Biomass.Value, 2);
        }

        [Fact]
        public void GeneSpliceGivesTheFirstCreaturesDnaToTheNextOneClickedForItsNextBirth()
        {
            NewWorld();
            Point atDonor, atTarget;
            Creature donor = Alone(out atDonor);
            Creature target = Alone(out atTarget, donor);
            List<float> genes = donor.GeneticValues.ToList();
            int mateGenes = target.lastMateGenome.GeneticValues.Count;

            Click(Tool(InteractionTool.Splice));
            Click(atDonor);
            Assert.True(game.spliceToolOn);
            // The first click only stores the donor's DNA, so the target's genome is unchanged at
            // this point.
            Assert.Equal(mateGenes, target.lastMateGenome.GeneticValues.Count);
            Click(atTarget);
            // The donor stays selected; the target's last mate genome now starts with its genes.
            Assert.Same(donor, game.selectedCreature);
            Assert.Equal(genes, target.lastMateGenome.GeneticValues.Take(genes.Count));
            // The donor's genes are added to the target's genome rather than replacing it, so its
            // length grows by exactly the donor's gene count.
            Assert.Equal(mateGenes + genes.Count, target.lastMateGenome.GeneticValues.Count);
            Assert.False(target.Specimen.isVirgin);

            // Another tool drops the stored DNA.
            Click(Tool(InteractionTool.None));
            Assert.False(game.spliceToolOn);
        }

        [Fact]
        public void RadiationGunRaisesTheMutationRateWhileTheButtonIsHeld()
        {
            NewWorld();
            Point at;
            Creature creature = Alone(out at);
            Click(Tool(InteractionTool.Irradiate));
            float rate = creature.Specimen.mutationRate;
            Frame(at, false);
            Frame(at, true);
            // The press frame itself adds nothing, because the gun acts only while the button was
            // already down.
            Assert.Equal(rate, creature.Specimen.mutationRate);
            for (int i = 0; i < 10; i++)
                Frame(at, true, true);
            // Ten held frames add 0.2 in total, which is 0.02 per frame.
            Assert.Equal(rate + 0.2f, creature.Specimen.mutationRate, 3);
            Frame(at, false);
            // Releasing the button leaves the raised rate as it is.
            Assert.Equal(rate + 0.2f, creature.Specimen.mutationRate, 3);
        }

        [Fact]
        public void ReviveBringsADeadCreatureAndItsExtinctSpeciesBackToLife()
        {
            World.World world = NewWorld();
            Point at;
            Creature creature = Alone(out at);
            // The creature alone in a new species, as an imported creature is.
            creature.species.RemoveCreature(creature);
            // A species holding only this creature means its death makes the species extinct.
            Species species = new Species(null, world.speciesList, new List<Creature>(), world.totalSimulationTime);
            species.AddCreature(creature);
            world.speciesList.Add(species);

            Kill(creature);
            Assert.True(species.isExtinct);
            Assert.Equal(new[] { species }, world.speciesList.Extinct);

            Click(Tool(InteractionTool.Revive));
            Click(OnScreen(creature.BoundingSphere.Center));
            Assert.NotEqual(CreatureFSM.Dead, creature.FiniteStateMachine);
            // Revive restores the creature to full health.
            Assert.Equal(creature.MaximumHealth, creature.Health.Value, 2);
            Assert.Equal(new[] { creature }, species.creatures);
            Assert.False(species.isExtinct);
            Assert.Contains(species, world.speciesList);
            Assert.DoesNotContain(species, world.speciesList.Extinct);

            // Dying again lists it among the extinct once.
            Kill(creature);
            Assert.Equal(new[] { species }, world.speciesList.Extinct);
        }

        [Fact]
        public void ClimateButtonsStepTemperatureFertilityAndWaterWithinTheirBounds()
        {
            World.World world = NewWorld();
            float temperature = world.climate.globalTemperature, fertility = world.climate.globalFertility;
            float water = world.waterPlane.ModifiableWaterHeightTarget;
            Click(Climate(0));
            // Button 3 lowers fertility and button 4 raises the water target, one step each.
            Click(Climate(3));
            Click(Climate(4));
            Assert.Equal(temperature + 0.05f, world.climate.globalTemperature, 4);
            Assert.Equal(fertility - 0.05f, world.climate.globalFertility, 4);
            Assert.Equal(water + 0.02f, world.waterPlane.ModifiableWaterHeightTarget, 4);

            // Temperature -1 to 0.5, fertility -0.5 to 0.5, water target 0.044 to 1.
            float[] start = { 0.48f, -0.98f, 0.48f, -0.48f, 0.99f, 0.05f };
            // The buttons come in pairs: 0–1 are temperature up and down, 2–3 fertility, 4–5
            // water. Each step from its start value overshoots a bound and is clamped. For
            // example, button 1 takes −0.98 − 0.05 = −1.03 and clamps it to −1, and button 5 takes
            // 0.05 − 0.02 = 0.03 and clamps it to 0.044.
            float[] end = { 0.5f, -1f, 0.5f, -0.5f, 1f, 0.044f };
            for (int button = 0; button < 6; button++)
            {
                // Quantities not under test are set to mid-range values, so only the stepped one
                // can reach a bound.
                world.climate.globalTemperature = button < 2 ? start[button] : 0;
                world.climate.globalFertility = button == 2 || button == 3 ? start[button] : 0;
                world.waterPlane.ModifiableWaterHeightTarget = button > 3 ? start[button] : 0.5f;
                Click(Climate(button));
                float value = button < 2 ? world.climate.globalTemperature : button < 4 ? world.climate.globalFertility : world.waterPlane.ModifiableWaterHeightTarget;
                Assert.Equal(end[button], value, 4);
            }
        }

        [Fact]
        public void AFenceIsBuiltWithTheMouseAndRemovedWithTheRemoveButtonButNurseryWallsStay()
        {
            World.World world = NewWorld();
            int fences = world.fenceList.Fences.Count;
            Point first = new Point(300, 400), second = new Point(500, 420);
            Click(FenceButton);
            Click(first);
            // The first click only marks the fence's start, so no fence exists yet.
            Assert.Equal(fences, world.fenceList.Fences.Count);
            Click(second);
            Fence fence = world.fenceList.Fences.Last();
            Assert.Equal(fences + 1, world.fenceList.Fences.Count);
            // A fence built with the mouse is barbed wire.
            Assert.Equal(FenceType.BarbedWire, fence.Type);
            Point start = OnScreen(fence.Posts[0]._position);
            Assert.InRange(start.X, first.X - 2, first.X + 2);
            Assert.InRange(start.Y, first.Y - 2, first.Y + 2);

            Click(OnScreen(fence.Posts[0].BoundingSphere.Center));
            // Clicking selects a post, and its Parent is the fence it belongs to.
            Assert.Same(fence, ((FencePost)game.selectedEntity).Parent);
            Click(RemoveButton);
            Assert.DoesNotContain(fence, world.fenceList.Fences);
            // Removing the fence also clears the selection.
            Assert.Null(game.selectedEntity);

            // A nursery wall can be selected, but the Remove button stays hidden.
            Fence wall = world.fenceList.Fences.First(f => f.Type == FenceType.Concrete && InView(OnScreen(f.Posts[1].BoundingSphere.Center)));
            // The second post is used to find a nursery wall whose post is in view.
            Click(OnScreen(wall.Posts[1].BoundingSphere.Center));
            Assert.Same(wall, ((FencePost)game.selectedEntity).Parent);
            Click(RemoveButton);
            // The Remove click falls where no button is shown, so the wall stays.
            Assert.Contains(wall, world.fenceList.Fences);
        }

        [Fact]
        public void AClimateDeviceOfTheChosenTypeAndTargetIsPlacedSelectedAndRemoved()
        {
            World.World world = NewWorld();
            Click(DeviceButton);
            Assert.Same(UIManager.CurrentInstance.UIViews["Devices"], UIManager.ActiveUIView);
            ((ComboBox)UIManager.CurrentInstance.ControlAccess["DeviceTypeMenu"]).SelectedItem = "Fertility";
            ((ValueSpinner)UIManager.CurrentInstance.ControlAccess["DeviceTargetValueSpinner"]).Value = 0.4f;
            // Create only arms placement; the device appears with the next click on the world.
            Click(CreateDeviceButton);
            Assert.Empty(world.deviceList);

            Point there = new Point(400, 450);
            Click(there);
            ClimateDevice device = world.deviceList.Single();
            Assert.Equal(ClimateDeviceType.Fertility, device.Type);
            // The device takes the type and target set in the menu and spinner before Create.
            Assert.Equal(0.4f, device.ClimateTarget);
            Point shown = OnScreen(device._position);
            Assert.InRange(shown.X, there.X - 2, there.X + 2);
            Assert.InRange(shown.Y, there.Y - 2, there.Y + 2);

            Click(Ground(there));
            // Clicking bare ground clears the selection, so the next click has to select the
            // device again.
            Assert.Null(game.selectedEntity);
            Click(OnScreen(device.BoundingSphere.Center));
            Assert.Same(device, game.selectedEntity);
            Click(RemoveButton);
            Assert.Empty(world.deviceList);
            Assert.Null(game.selectedEntity);
        }
    }
}
