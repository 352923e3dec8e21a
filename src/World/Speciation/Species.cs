/*
 * Tracks one species in an evolution simulation. It holds the creatures in the species, running
 * totals and per-generation counts that AddCreature and RemoveCreature keep up to date, and an
 * average genome kept by a helper. CheckForSpeciation compares each creature with that average,
 * gathers a connected core of close creatures and moves the rest into a new species, then checks
 * that new species the same way. The species also places and colours itself in a graph built from
 * those averages, works out its ownership from its members, and writes itself to XML and reads
 * itself back, registering in its species list on load.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using System.Xml;

    namespace SpeciesALRE.World.Speciation
    {
        public class Species : ISaveLoadable
        {
            /// <summary>
            /// The list of creatures in this species
            /// </summary>
            public List<Creature> creatures = new List<Creature>();

            /// <summary>
            /// A list of all the creatures associated to this species that have died
            /// </summary>
            public List<Fossil> fossils = new List<Fossil>();

            /// <summary>
            /// Live views of the helper's lists, refreshed by CalculateGeneticAverage on every add
            /// and remove; CheckForSpeciation measures each creature against globalAverage.
            /// </summary>
            public List<float> globalAverage
            {
                get { return averageCreature.globalAverage; }
            }
            public List<float> globalTotal
            {
                get { return averageCreature.globalTotal; }
            }

            /// <summary>
            /// How unique this species is
            /// </summary>
            public float biodiversity = 0;

            public float meatEnergyConsumed = 0;
            public float treeEnergyConsumed = 0;
            public float grassEnergyConsumed = 0;

            /// <summary>
            /// The name of the species
            /// </summary>
            public SpeciesName Name;
            /// <summary>
            /// The colour ID to distinguish this species from another species
            /// </summary>
            public Vector3 IDcolour;
            /// <summary>
            /// The parent node of this species
            /// </summary>
            public Species Parent;

            /// <summary>
            /// Set only by Load from the State element; the parent is stored as an index into the
            /// live list or the extinct list, not as a reference.
            /// </summary>
            public int parentSpeciesIndex;
            public bool parentIsStillAlive;

            public float timeOrigin;
            public float timeExtinction;

            /// <summary>
            /// Has this record been saved to the species list it belongs to?
            /// It can happen that a create species has more than one creature early on.
            /// That parent species will continue to instantiate more parent species, but the first will not save... because it is recorded and thus already in the species list.
            /// </summary>
            public bool beenRecorded = false;

            /// <summary>
            /// Is the species still "alive".
            /// </summary>
            public bool currentlyActive = true;

            public float age;

            /// <summary>
            /// Chooses which side of the parent a new child species is placed on in the graph; see
            /// the constructor.
            /// </summary>
            public bool splitLeft = false;

            public Ownership Owner = Ownership.Wild;
            public Ownership OldOwner = Ownership.Wild;

            /// <summary>
            /// Default graph position for a species made with no creatures; otherwise the
            /// constructor averages its members' positions.
            /// </summary>
            public Vector2 WebLocation = new Vector2(1000, 450);
            public Vector2 WebForce = Vector2.Zero;

            private AverageCreatureMaintainer averageCreature;

            /// <summary>
            /// Horizontal centre of this species' one-pixel-high bar in the species graph; the bar
            /// is as wide as the creature count.
            /// </summary>
            public int _xposition;
            public float averageGeneration = 0;
            /// <summary>
            /// totalGeneration sums the generation of current members; averageGeneration divides it
            /// by the current count.
            /// </summary>
            public float totalGeneration = 0;
            public float averageSurvival = 0;
            /// <summary>
            /// totalSurvival sums the children birthed by members that left dead; averageSurvival
            /// divides it by totalDeadCreatures.
            /// </summary>
            public float totalSurvival = 0;

            /// <summary>
            /// Scratch colour that each graph draw reuses.
            /// </summary>
            private HLSRGB tempC = new HLSRGB();

            /// <summary>
            /// Adds the given creatures through AddCreature so that totals and the average build up
            /// as if each creature joined, then sets a random ID colour, averages the members' web
            /// locations, and derives the name and graph position from the parent.
            /// </summary>
            public Species(Species parent, SpeciesList speciesList, List<Creature> newCreatures, float originTime)
            {
                this.averageCreature = new AverageCreatureMaintainer();
                if (newCreatures == null)
                    this.creatures = new List<Creature>();
                else
                {
                    foreach (Creature creature in newCreatures)
                        this.AddCreature(creature);
                }

                // Captures the average generation of the founding members.
                this.startingGeneration = this.averageGeneration;

                this.IDcolour = new Vector3((float)GameRandom.NextDouble(), (float)GameRandom.NextDouble(), (float)GameRandom.NextDouble());
                this.timeOrigin = originTime;
                this.SpeciesList = speciesList;

                if (this.creatures.Count > 0)
                {
                    this.WebLocation = Vector2.Zero;
                    foreach (Creature creature in this.creatures)
                        this.WebLocation += creature.WebLocation;
                    this.WebLocation /= this.creatures.Count;
                }

                this.WebForce = Vector2.Zero;

                this.Parent = parent;
                if (parent == null)
                {
                    this.Name = SpeciesName.GetRandomName();
                    this._xposition = 400;
                }
                else
                {
                    this.Name = parent.Name.MutateName();
                    // Mutates again until the text of the name differs from the parent's, so a
                    // child never shows its parent's name.
                    while (this.Name.ToString() == parent.Name.ToString())
                        this.Name = parent.Name.MutateName();
                    // Trace with splitLeft true, a parent at 400 holding 20 creatures and a child
                    // holding 6: the child goes to 400 + 10 = 410 and the parent moves to 400 - 3
                    // = 397; with splitLeft false the signs flip.
                    if (parent.splitLeft)
                    {
                        this._xposition = parent._xposition + parent.creatures.Count / 2;
                        parent._xposition = parent._xposition - this.creatures.Count / 2;
                    }
                    else
                    {
                        this._xposition = parent._xposition - parent.creatures.Count / 2;
                        parent._xposition = parent._xposition + this.creatures.Count / 2;
                    }
                }
            }

            public void DrawSpeciesGraphSprite(SpriteBatch spriteBatch, Texture2D blankSprite)
            {
                if( globalAverage != null )
                {
                    // Reads indices 1 to 3 of the genetic average as hue, lightness and
                    // saturation, so that list must hold at least 4 entries. The 0..1 hue gene
                    // is scaled to degrees, as BodyCovering does.
                    this.tempC.SetHLS(globalAverage[1] * 360f, globalAverage[2], globalAverage[3]);
                    // The bar starts half its width left of _xposition and is one pixel wide per
                    // creature; for example, 10 creatures at 400 draw from x 395 to 404.
                    spriteBatch.Draw(blankSprite, new Rectangle(this._xposition - this.creatures.Count / 2, 0, this.creatures.Count, 1), new Color(this.tempC.RGBVector));
                }
                
            }

            public bool isExtinct = false;

            public void DisposeGUI()
            {
                // Only marks the species extinct; no GUI resources are released here.
                if (!this.isExtinct) this.isExtinct = true;
            }

            

            public void AddCreature(Creature c)
            {
                // Rejects a creature that is already in the list, since adding it again would
                // count it twice in the totals below.
                if (this.creatures.Contains(c))
                    throw new Exception("This species already contains this creature. A creature cannot belong to the same species twice.");

                c.species = this;
                this.creatures.Add(c);
                this.averageCreature.AddGeneticValues(c.GeneticValues);
                this.totalGeneration += c.generation;
                // Counts every add, and RemoveCreature never lowers it.
                this.totalCreatures++;
                // generations maps a generation number to how many current members belong to that
                // generation.
                if (!generations.ContainsKey(c.generation))
                    generations.Add(c.generation, 1);
                else
                    generations[c.generation]++;

                // Recomputes the average from the helper's values and the new member count.
                this.averageCreature.CalculateGeneticAverage(this.creatures.Count);
                this.averageGeneration = this.totalGeneration / this.creatures.Count;
                // Refreshes the survival average from the totals that RemoveCreature keeps.
                this.averageSurvival = this.totalSurvival / this.totalDeadCreatures;
            }

            public void RemoveCreature(Creature c)
            {
                if (this.creatures.Count > 0)
                {
                    this.creatures.Remove(c);
                    // The leaving creature's values are subtracted from the same totals it was
                    // added to when it joined.
                    this.averageCreature.SubtractGeneticValues(c.GeneticValues);
                    this.totalGeneration -= c.generation;
                    // Drops a generation entry when its last member leaves, so generations holds
                    // only the generations still present.
                    if (generations[c.generation] == 1)
                        generations.Remove(c.generation);
                    else
                        generations[c.generation]--;

                    // Counts dead creatures by how many children each birthed, grouped by the
                    // whole number of children; a living creature that leaves in a split is not
                    // counted.
                    if (c.FiniteStateMachine == CreatureFSM.Dead)
                    {
                        if (!survivalRates.ContainsKey((int)c.Specimen.childrenBirthed))
                            survivalRates.Add((int)c.Specimen.childrenBirthed, 1f);
                        else
                            survivalRates[(int)c.Specimen.childrenBirthed]++;
                        this.totalSurvival += c.Specimen.childrenBirthed;
                        this.totalDeadCreatures++;
                    }

                    this.averageCreature.CalculateGeneticAverage(this.creatures.Count);
                    // Skips the division once the last member has left, which leaves
                    // averageGeneration at its previous value.
                    if (this.creatures.Count > 0)
                        this.averageGeneration = this.totalGeneration / this.creatures.Count;
                }
            }

            /// <summary>
            /// Returns the species split off, the deepest first and the direct split last, or null
            /// when nothing split; rootParent, not this species, becomes the parent of each new
            /// species.
            /// </summary>
            public List<Species> CheckForSpeciation(float totalSimulationTime, Species rootParent)
            {
                if (this.creatures.Count > 0)
                {
                    List<Creature> newN = new List<Creature>();
                    List<Creature> notN = new List<Creature>();
                    for (int i = 0; i < this.creatures.Count; i++)
                    {
                        // Distance from the species average; biodiversity keeps the largest
                        // distance seen and never shrinks here.
                        float geneticDifference = this.creatures[i].Genome.GetGeneticDifference(this.globalAverage);
                        biodiversity = MathHelper.Max(geneticDifference, biodiversity);

                        // Creatures within WorldOptions.speciesGeneticRange of the average seed
                        // the core group newN; the rest start in notN.
                        if (geneticDifference < WorldOptions.speciesGeneticRange)
                        {
                            newN.Add(this.creatures[i]);
                        }
                        else
                        {
                            notN.Add(this.creatures[i]);
                        }
                    }

                    // If no creature is close to the average, the first creature becomes the seed;
                    // notN then holds all creatures in order, so its first entry is that same
                    // creature.
                    if (newN.Count == 0)
                    {
                        newN.Add(this.creatures[0]);
                        notN.RemoveAt(0);
                    }

                    if (newN.Count < this.creatures.Count)
                    {
                        // Grows the core by chaining: newN grows while the outer loop runs, so
                        // creatures added later also pull in their neighbours, and j-- rechecks
                        // the slot that RemoveAt has just refilled.
                        for (int i = 0; i < newN.Count; i++)
                        {
                            for (int j = 0; j < notN.Count; j++)
                            {
                                if (newN[i].Genome.GetGeneticDifference(notN[j]) < WorldOptions.speciesGeneticRange)
                                {
                                    newN.Add(notN[j]);
                                    notN.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }

                    if (notN.Count > 0)
                    {
                        // When the outsiders number at least the member count minus two, the core
                        // leaves instead; for example, with 10 members and 8 outsiders, the
                        // 2-member core moves out and the 8 stay.
                        if (notN.Count >= this.creatures.Count - 2)
                        {
                            notN = newN;
                        }
                        // This species' totals drop before the departing group is built into a new
                        // species.
                        foreach (Creature gN in notN)
                        {
                            //Remove them from this species
                            this.RemoveCreature(gN);
                        }
                        List<Species> newNewSpecies = new List<Species>();
                        //Create a new species
                        Species subNewSpecies = new Species(rootParent, this.SpeciesList, notN, totalSimulationTime);
                        //Check to see if this new species has to be created too
                        List<Species> subNewNewSpecies = subNewSpecies.CheckForSpeciation(totalSimulationTime, rootParent);
                        // The new group may itself hold distant subgroups, so it is checked the
                        // same way and its splits are added first.
                        if( subNewNewSpecies != null )
                            newNewSpecies.AddRange(subNewNewSpecies);

                        this.CheckOwnership();
                        subNewSpecies.CheckOwnership();

                        newNewSpecies.Add(subNewSpecies);
                        return newNewSpecies;
                    }
                    else
                    {
                        this.CheckOwnership();
                    }

                }
                else
                {
                    // An empty species is treated as an error rather than skipped.
                    throw new Exception("This species contains no creatures. A species must have defined creature's at all times.");
                }
                return null;
            }

            public void CheckOwnership()
            {
                // wildPurity stays true only when no member is Wild, and ownerPurity only when no
                // member is PlayerOwned; an empty species ends up PlayerOwned, and a mix of both
                // gives PartiallyPlayerOwned.
                bool wildPurity = true;
                bool ownerPurity = true;

                foreach (Creature creature in creatures)
                {
                    if (creature.Owner == Ownership.Wild)
                    {
                        wildPurity = false;
                    }
                    else if (creature.Owner == Ownership.PlayerOwned)
                    {
                        ownerPurity = false;
                    }
                }

                if (wildPurity)
                    this.Owner = Ownership.PlayerOwned;
                else if (ownerPurity)
                    this.Owner = Ownership.Wild;
                else
                {
                    this.Owner = Ownership.PartiallyPlayerOwned;
                    this.Owner = Ownership.PartiallyPlayerOwned;
                }
            }

            /// <summary>
            /// Writes a Species element with position, colour and time attributes, a Name child
            /// holding five comma-separated syllable numbers that Load splits back, and a State
            /// child with the live status and the parent index.
            /// </summary>
            public void Save(XmlWriter writer)
            {
                writer.WriteStartElement("Species");
                {
                    writer.WriteAttribute("_xposition", this._xposition);
                    writer.WriteAttribute("IDcolour", this.IDcolour);
                    writer.WriteAttribute("TimeOrigin", this.timeOrigin);
                    writer.WriteAttribute("TimeExtinction", this.timeExtinction);

                    writer.WriteStartElement("Name");
                    {
                        writer.WriteAttribute("DescriptiveString", this.Name.ToString());
                        writer.WriteString(this.Name.syllable1 + "," + this.Name.syllable2 + "," + this.Name.syllable3 + "," + this.Name.syllable4 + "," + this.Name.syllable5);
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("State");
                    {
                        // StillAlive records membership in the live list; in both branches Index
                        // is the position in that list.
                        if (this.SpeciesList.Contains(this))
                        {
                            writer.WriteAttribute("StillAlive", true);
                            writer.WriteAttribute("Index", this.SpeciesList.IndexOf(this));
                        }
                        else
                        {
                            writer.WriteAttribute("StillAlive", false);
                            writer.WriteAttribute("Index", this.SpeciesList.IndexOf(this));
                        }

                        // A live parent is indexed in the live list and any other parent in the
                        // Extinct list; ParentStillAlive tells Load which list the index refers
                        // to.
                        if (this.SpeciesList.Contains(this.Parent))
                        {
                            writer.WriteAttribute("ParentStillAlive", true);
                            writer.WriteAttribute("ParentIndex", this.SpeciesList.IndexOf(this.Parent));
                        }
                        else
                        {
                            writer.WriteAttribute("ParentStillAlive", false);
                            writer.WriteAttribute("ParentIndex", this.SpeciesList.Extinct.IndexOf(this.Parent));
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// SpeciesList must already be set, because loading registers this species in the live
            /// list or the Extinct list according to the saved StillAlive flag.
            /// </summary>
            public void Load(XmlNode node)
            {
                _xposition = node.Attributes["_xposition"].ValueToInt();
                IDcolour = node.Attributes["IDcolour"].ValueToVector3();
                timeOrigin = node.Attributes["TimeOrigin"].ValueToFloat();
                timeExtinction = node.Attributes["TimeExtinction"].ValueToFloat();

                foreach (XmlNode n in node.ChildNodes)
                {
                    switch (n.LocalName)
                    {
                        case "Name":
                            // Expects the five comma-separated integers that Save writes; fewer
                            // entries or non-numbers throw.
                            string[] sepString = n.InnerText.Split(",".ToCharArray());
                            this.Name.syllable1 = int.Parse(sepString[0]);
                            this.Name.syllable2 = int.Parse(sepString[1]);
                            this.Name.syllable3 = int.Parse(sepString[2]);
                            this.Name.syllable4 = int.Parse(sepString[3]);
                            this.Name.syllable5 = int.Parse(sepString[4]);
                            break;
                        case "Index":
                            if (!bool.Parse(n.Attributes["StillAlive"].Value))
                            {
                                this.SpeciesList.Extinct.Add(this);
                            }
                            else
                            {
                                this.SpeciesList.Add(this);
                            }
                            parentIsStillAlive = this.isExtinct;
                            parentSpeciesIndex = int.Parse(n.InnerText);
                            break;
                        case "State":
                            if (!bool.Parse(n.Attributes["StillAlive"].Value))
                            {
                                this.SpeciesList.Extinct.Add(this);
                            }
                            else
                            {
                                this.SpeciesList.Add(this);
                            }
                            // The parent is kept only as a flag and an index, to be looked up in
                            // the live list or the Extinct list according to the flag.
                            parentIsStillAlive = bool.Parse(n.Attributes["ParentStillAlive"].Value);
                            parentSpeciesIndex = int.Parse(n.Attributes["ParentIndex"].Value);
                            break;
                    }
                }

                // Marks the species as already in the species list, which the State branch has
                // just done.
                this.beenRecorded = true;
            }

            /// <summary>
            /// Average generation of the founding members, set once by the constructor.
            /// </summary>
            public float startingGeneration = 0;

            public SortedDictionary<int, int> generations = new SortedDictionary<int, int>();
            /// <summary>
            /// Keys are whole numbers of children birthed; each value counts the dead members with
            /// that many children.
            /// </summary>
            public SortedDictionary<int, float> survivalRates = new SortedDictionary<int, float>();

            public int totalCreatures = 0;
            public int totalDeadCreatures = 0;

            private SpeciesList _speciesList;

            /// <summary>
            /// Set only by the constructor; Save and Load use it to find indices and to register
            /// the species.
            /// </summary>
            public SpeciesList SpeciesList
            {
                get { return _speciesList; }
                private set { _speciesList = value; }
            }
        }
    }
