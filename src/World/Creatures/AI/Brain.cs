/*
 * Drives one creature's decisions through a behaviour tree built once in the constructor: while
 * the creature is alive its emotion controller runs repeatedly, and once it is not, the tree
 * clears emotions and runs the death, decay and deactivation steps. Each call to Act empties the
 * recorded path, lets the root routine append the routines it passes through to that list, and
 * then copies the names of the nodes marked for reporting into the report list. Save and Load
 * write and read each emotion's baseline and floating values under the controller's dictionary
 * keys, and Load rewinds the decision once the values are in.
 */
using System.Collections.Generic;
using SpeciesALRE.BehaviorTree;
using SpeciesALRE.World.Creatures;
using System.Xml;
using SpeciesALRE.World.Creatures.AI;

namespace SpeciesALRE.World.Creatures.AI
{
    public class Brain : ISaveLoadable
    {
        public EmotionController emotionController;

        public Dictionary<string, Emotion> emotions
        {
            get
            {
                return emotionController.emotions;
            }
        }

        /// <summary>
        /// Last routine on the path recorded by the latest Act, taken as the leaf reached; null
        /// before the first Act or when the root recorded nothing.
        /// </summary>
        public Routine CurrentLeafNode
        {
            get
            {
                if (currentTree.Count > 0) return currentTree[currentTree.Count - 1];
                else return null;
            }
        }
        public List<SpeciesALRE.BehaviorTree.Routine> CurrentTree
        {
            get
            {
                return currentTree;
            }
        }

        private SpeciesALRE.BehaviorTree.Routine rootRoutine;

        /// <summary>
        /// Path through the tree for the current tick, filled by the root routine through its ref
        /// parameter; Act empties it first so it never holds routines from an earlier tick.
        /// </summary>
        private List<SpeciesALRE.BehaviorTree.Routine> currentTree;
        private List<SpeciesALRE.BehaviorTree.Routine> persistantLeaves;

        private Creature currentCreature;

        public string Report
        {
            get
            {
                string report = "";
                // Each name is followed by the four-character separator, so the last one is cut
                // off: names Hungry and Eat give "Hungry >> Eat >> " and then "Hungry >> Eat",
                // while with no names the string stays empty.
                foreach(string s in currentBrainReport)report += s + " >> ";
                if (report.Length > 4) report = report.Substring(0, report.Length - 4);
                return report;
            }
        }

        private List<string> currentBrainReport;

        public List<string> CurrentBrainReport { get { return currentBrainReport; } }

        public Brain(Creature creature)
        {
            this.currentBrainReport = new List<string>();
            this.currentCreature = creature;

            this.emotionController = new EmotionController(creature);
            this.currentTree = new List<Routine>();

            // IsAlive reads the creature through the lambda on each run, so the death Sequence is
            // reached once the creature is no longer alive, ending in DoNothing.
            rootRoutine = new Selector(
                new TryWhile(
                    new IsAlive(() => creature),
                    new Repeat(emotionController)),
                    new Sequence(new ClearEmotions(emotionController), new Die(), new Decay(), new Deactivate(), new DoNothing()));
        }

        public void Act(World world)
        {
            currentTree.Clear();
            currentBrainReport.Clear();

            rootRoutine.Act(currentCreature, world, ref currentTree);
            foreach (SpeciesALRE.BehaviorTree.Routine r in currentTree)
            {
                // Only routines flagged for reporting appear, in the order the root recorded them.
                if (r.ReportThisNode)
                {
                    currentBrainReport.Add(r.Name);
                }
            }
        }

        internal void Start()
        {
            rootRoutine.Start();
        }

        internal void Reset()
        {
            emotionController.Reset();
            currentCreature.Context.Reset();
            rootRoutine.Reset();
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Brain");
            // Elements are named by the emotions' keys: an emotion's Name can change as it runs
            // (Discomfort becomes "Hot" or "Cold") and would not be found again on load.
            foreach (KeyValuePair<string, Emotion> entry in emotions)
            {
                writer.WriteStartElement(entry.Key);
                writer.WriteAttribute("base", entry.Value.baselineValue);
                writer.WriteAttribute("float", entry.Value.floatingValue);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void Load(XmlNode brainNode)
        {
            foreach (KeyValuePair<string, Emotion> entry in emotions)
            {
                Emotion emotion = entry.Value;
                // Every child whose name equals the key is applied, so with duplicates the last
                // one wins; an emotion with no matching element keeps the values it already had.
                foreach (XmlNode node in brainNode.ChildNodes)
                    if (node.LocalName == entry.Key)
                    {
                        // A matching element without a base or float attribute gives a null lookup
                        // and the read throws; parsing with the invariant culture makes the result
                        // independent of the machine's locale.
                        emotion.baselineValue = float.Parse(node.Attributes["base"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        emotion.floatingValue = float.Parse(node.Attributes["float"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
            }
            // Runs after all values are set, so the dominant emotion is chosen again from the
            // loaded values rather than from the ones in place before.
            ReevaluateSituation();
        }

        internal void ReevaluateSituation()
        {
            //rewinds the decision process to reevaluate which emotion current dominates
            emotionController.currentEmotion.FailBackwards();
        }
    }
}
