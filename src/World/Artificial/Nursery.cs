using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// The player's breeding pen: a square of concrete walls round its centre (where the height
    /// map levels the nursery location). Creatures carried inside join it and their young are born
    /// into it. Its nurse bots breed them towards TargetGenome: the kill bot culls the creature
    /// furthest from the target, the help bot feeds, heals and grows the nearest, and while
    /// AppliedRadiation is above the background rate the rad bot makes the rounds irradiating them.
    /// Every creature in the nursery mutates at AppliedRadiation, and the nursery keeps its ground
    /// at the temperature its average creature likes best.
    /// </summary>
    public class Nursery : Entity, ISelectable
    {
        /// <summary>
        /// Half the side of the square pen: three fence sections a side, small enough that a rover
        /// added at (5500, 5500) stays outside a nursery at the centre of a standard map (10240
        /// units wide).
        /// </summary>
        public const float HalfWidth = 300;

        /// <summary>
        /// The climate is nudged on every (ClimateInterval + 1)th update, as a climate device does.
        /// </summary>
        const int ClimateInterval = 60;

        CreatureData cData;
        List<Creature> creatures = new List<Creature>();
        List<NurseBot> nurseBots = new List<NurseBot>();
        NurseBot radBot;

        Genome targetGenome;
        List<float> builtTargetValues = new List<float>();
        AverageCreatureMaintainer averageGenes = new AverageCreatureMaintainer();
        Genome averageGenome;
        bool averageChanged = false;
        int climateTimer = 0;

        /// <summary>
        /// The display creatures are shown in their own colours, whatever the world's filter.
        /// </summary>
        HighlightFilter displayFilter = new HighlightFilter();

        public List<Creature> Creatures { get { return creatures; } }
        public IEnumerable<NurseBot> NurseBots { get { return nurseBots; } }

        /// <summary>
        /// Ranks creatures by their genetic distance to the target, nearest first (Low mode); its
        /// target is the one the nurse bots work towards.
        /// </summary>
        public CreaturePrioritiser_ByTarget Prioritiser { get; private set; }

        public Genome TargetGenome
        {
            get { return targetGenome; }
            set
            {
                targetGenome = value;
                Prioritiser.TargetGenome = value;
            }
        }

        /// <summary>
        /// The mutation rate of every creature in the nursery; starts at the background rate.
        /// </summary>
        public float AppliedRadiation { get; set; }

        public Creature AverageCreature { get; private set; }
        public bool AverageCreatureIsActive { get { return creatures.Count > 0; } }
        /// <summary>
        /// Built from TargetGenome; active once the target has a gene that is not 0 (a nursery
        /// that has never had a target has a genome of zeros).
        /// </summary>
        public Creature TargetCreature { get; private set; }
        public bool TargetCreatureIsActive { get; private set; }
        public CreatureSpriteRenderer TargetCreatureRenderer { get; private set; }

        /// <summary>
        /// A small sphere over the centre, so creatures inside the pen can still be picked.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get { return new BoundingSphere(_position + Vector3.Up * 45, 60); }
        }

        /// <summary>
        /// The selection circle goes round the whole pen.
        /// </summary>
        public float SelectionCircleSize
        {
            get { return HalfWidth * 1.42f; }
        }

        /// <summary>
        /// position is the centre on the ground. Builds the walls into world.fenceList (so the
        /// fence list must have its content and the terrain must exist), the three nurse bots and
        /// the display creatures.
        /// </summary>
        public Nursery(GraphicsDevice device, ContentManager content, Vector3 position, World world)
        {
            _position = position;
            cData = world.cData;

            displayFilter.CurrentHighlightFilter = HighlightFilterType.None;
            AppliedRadiation = WorldOptions.globalMutationRate;

            Prioritiser = new CreaturePrioritiser_ByTarget();
            Prioritiser.SetModifier(PriorityModifier.None);
            Prioritiser.HighLowTargetMode = TargetMode.Low;
            TargetGenome = new Genome(world.cData, world.sData);
            averageGenome = new Genome(world.cData, world.sData);

            AverageCreature = new Creature(world.cData, world.sData);
            AverageCreature.InitialiseBlankSlate(world.cData);
            TargetCreature = new Creature(world.cData, world.sData);
            TargetCreature.InitialiseBlankSlate(world.cData);
            TargetCreatureRenderer = new CreatureSpriteRenderer(device, content, Game1.screenHeight);

            // The walls run clockwise from the north-west corner. Each wall snaps at its end only,
            // so every corner post is drawn once, by the wall that starts there.
            Vector3[] corners = new Vector3[]
            {
                Corner(world.terrain, -HalfWidth, -HalfWidth),
                Corner(world.terrain, HalfWidth, -HalfWidth),
                Corner(world.terrain, HalfWidth, HalfWidth),
                Corner(world.terrain, -HalfWidth, HalfWidth)
            };
            for (int i = 0; i < corners.Length; i++)
                world.fenceList.AddFence(device, world.terrain, FenceType.Concrete, corners[i], corners[(i + 1) % corners.Length], false, true);

            NurseBotType[] types = new NurseBotType[] { NurseBotType.KillBot, NurseBotType.HelpBot, NurseBotType.RadBot };
            for (int i = 0; i < types.Length; i++)
            {
                NurseBot bot = new NurseBot(types[i]);
                bot.LoadContent(content);
                Vector3 start = _position + new Vector3((i - 1) * 60, 0, 0);
                bot._position = new Vector3(start.X, world.terrain.getHeight(start.X, start.Z), start.Z);
                nurseBots.Add(bot);
                if (types[i] == NurseBotType.RadBot)
                    radBot = bot;
            }
        }

        Vector3 Corner(QuadTerrain terrain, float x, float z)
        {
            return new Vector3(_position.X + x, terrain.getHeight(_position.X + x, _position.Z + z), _position.Z + z);
        }

        /// <summary>
        /// parent is the mother of a creature born in the nursery, or null for one carried in. The
        /// creature becomes the player's.
        /// </summary>
        public void AddCreature(Creature c, Creature parent)
        {
            if (creatures.Contains(c))
                return;
            creatures.Add(c);
            c.inNursery = true;
            c.Owner = Ownership.PlayerOwned;
            // Kept up to date one creature at a time, as a species keeps its average.
            averageGenes.AddGeneticValues(c.GeneticValues);
            averageGenes.CalculateGeneticAverage(creatures.Count);
            averageChanged = true;
        }

        public void RemoveCreature(Creature c)
        {
            if (!creatures.Remove(c))
                return;
            c.inNursery = false;
            averageGenes.SubtractGeneticValues(c.GeneticValues);
            if (creatures.Count > 0)
                averageGenes.CalculateGeneticAverage(creatures.Count);
            averageChanged = true;
        }

        /// <summary>
        /// Inside the walls, whatever the height.
        /// </summary>
        public bool WithinNursery(Vector3 position)
        {
            return System.Math.Abs(position.X - _position.X) < HalfWidth && System.Math.Abs(position.Z - _position.Z) < HalfWidth;
        }

        public void Update(World world, ClimateSystem climate, HighlightFilter highlightFilter)
        {
            foreach (Creature creature in creatures)
                creature.MutationRate = AppliedRadiation;

            RefreshTargetCreature();

            if (averageChanged)
            {
                averageChanged = false;
                if (creatures.Count > 0)
                {
                    List<float> average = averageGenome.GeneticValues;
                    for (int i = 0; i < average.Count; i++)
                        average[i] = averageGenes.globalAverage[i];
                    AverageCreature.InitialiseFromGenome(cData, 0f, averageGenome);
                    AverageCreature._position = new Vector3(-1, 0, -1);
                    AverageCreature._rotation = 0;
                    AverageCreature.Specimen.age.Initialise(2000);
                    AverageCreature.species = creatures[0].species;
                    AverageCreature.UpdateDrawables(null, null, SelectionMode.Creature, highlightFilter);
                }
            }

            climateTimer++;
            if (climateTimer > ClimateInterval)
            {
                climateTimer = 0;
                if (AverageCreatureIsActive)
                {
                    // Degrees back to the map's 0..1 temperature (World.TemperatureToDegrees).
                    float temperature = AverageCreature.Phenotype.Skin.OptimalTemperature / 100f + 0.21f;
                    climate.ChangeLocalTemperature(new Vector2(_position.X, _position.Z), 0.1f, temperature);
                }
            }

            foreach (NurseBot bot in nurseBots)
            {
                bot.AI.TargetPrioritiser.TargetGenome = Prioritiser.TargetGenome;
                bot.AI.enabled = TargetCreatureIsActive && (bot != radBot || AppliedRadiation > WorldOptions.globalMutationRate);

                if (bot.AI.Update(creatures))
                    bot.MoveToEntity(bot.AI.Target);
                else
                    bot.StopMoving();
                bot.Update(world.terrain);
            }
        }

        /// <summary>
        /// The target genome may be replaced or changed in place (the first creature caught copies
        /// itself into it), so its values are compared with those the target creature was built
        /// from.
        /// </summary>
        void RefreshTargetCreature()
        {
            List<float> values = targetGenome.GeneticValues;
            bool changed = values.Count != builtTargetValues.Count;
            for (int i = 0; !changed && i < values.Count; i++)
                changed = values[i] != builtTargetValues[i];
            if (!changed)
                return;

            builtTargetValues.Clear();
            builtTargetValues.AddRange(values);

            TargetCreatureIsActive = false;
            foreach (float gene in values)
                if ((int)gene != 0)
                    TargetCreatureIsActive = true;

            if (TargetCreatureIsActive)
            {
                TargetCreature.InitialiseFromGenome(cData, 0f, targetGenome);
                TargetCreature._position = new Vector3(-1, 0, -1);
                TargetCreature._rotation = 0;
                TargetCreature.Specimen.age.Initialise(2000);
                TargetCreature.UpdateDrawables(null, null, SelectionMode.Creature, displayFilter);
            }
        }

        public void Draw(GameCamera cCamera, Vector3 sunlightVector, Vector3 fogColour)
        {
            foreach (NurseBot bot in nurseBots)
                bot.Draw(cCamera, sunlightVector, fogColour);
        }

        /// <summary>
        /// One "Nursery" element: the radiation and the target genome. The creatures come back
        /// through their own inNursery flag, the walls and bots with the new world.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Nursery");
            writer.WriteAttribute("AppliedRadiation", AppliedRadiation);
            targetGenome.Save(writer);
            writer.WriteEndElement();
        }

        public void Load(XmlNode node, GraphicsDevice device, QuadTerrain terrain)
        {
            AppliedRadiation = node.Attributes["AppliedRadiation"].ValueToFloat();
            targetGenome.Load(node["Genome"]);
        }
    }
}
