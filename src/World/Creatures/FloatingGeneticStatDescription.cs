/*
 * Adds a mutation rate and a minimum and maximum to a stat description, and passes the name,
 * texts, multiplier and value descriptions on to the base class.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.XPath;

namespace SpeciesALRE.World.Creatures
{
  /// <summary>
  /// Description for specific genetic stat.
  /// </summary>
  public class FloatingGeneticStatDescription : StatDescription
  {
    float mutationRate;
    float maximum;
    float minimum;


    public float MutationRate
    {
      get
      {
        return mutationRate;
      }
      set
      {
        mutationRate = value;
      }
    }

    public float Maximum
    {
      get
      {
        return maximum;
      }
      set
      {
        maximum = value;
      }
    }

    public float Minimum
    {
      get
      {
        return minimum;
      }
      set
      {
        minimum = value;
      }
    }
    #region Constructors
    /// <summary>
    /// The parameters run mutationRate, then minimum, then maximum, so swapping the last two
    /// arguments would invert the stored range.
    /// </summary>
    public FloatingGeneticStatDescription(string name, string printableName, string description, float mutationRate, float minimum, float maximum, float multiplier, List<FloatStringPair> valueDescriptions)
      : base(name, printableName, description, multiplier, valueDescriptions)
    {
        this.mutationRate = mutationRate;
        this.minimum = minimum;
        this.maximum = maximum;
    }
    #endregion
  }
}
