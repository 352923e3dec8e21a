/*
 * A named float that starts at zero and can be overwritten or shifted by an amount.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Being a struct, SetValue and AdjustValue change only the copy they are called on, not other
    /// copies.
    /// </summary>
    public struct Delta
    {
        string name;
        float value;
        public string Name { get { return name; } }
        public float Value { get { return value; } }
        public Delta(string name)
        {
            this.name = name;
            this.value = 0;
        }
        public void SetValue(float value)
        {
            this.value = value;
        }
        public void AdjustValue(float amount)
        {
            this.value += amount;
        }
    }
}
