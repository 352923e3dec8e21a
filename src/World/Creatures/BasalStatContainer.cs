using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Base of the phenetic parts (limbs, features, head, skin) that hold basal stats. Each stat is
    /// also registered in the shared stat dictionary under its name, with the limb or feature index
    /// appended when it is not 0 ("walkSpeedBase", "walkSpeedBase1", ...), the same keys Creature
    /// builds from DuplicateIndex, so the three limbs and five features do not collide.
    /// </summary>
    public class BasalStatContainer
    {
        protected BasalStat AddNewBasalStat(BasalStatDescription description, Dictionary<string, IStat> statCollection)
        {
            return AddNewBasalStat(description, statCollection, 0);
        }

        protected BasalStat AddNewBasalStat(BasalStatDescription description, Dictionary<string, IStat> statCollection, int index)
        {
            BasalStat newStat = new BasalStat(description, index);
            statCollection.Add(description.Name + (index == 0 ? "" : index.ToString()), newStat);
            return newStat;
        }
    }
}
