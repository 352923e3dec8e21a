using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// The button the CladeDiagram puts on the leg under the mouse, labelled with that species'
    /// name, so its State is Hover while a leg is hovered. SemiActiveParent is that leg and
    /// SemiActiveFossil the fossil mark under the mouse on it, if any.
    /// </summary>
    public class CladeLegSpeciesIcon : Button
    {
        CladeLeg semiActiveParent;
        public CladeLeg SemiActiveParent { get { return semiActiveParent; } set { semiActiveParent = value; } }

        Fossil semiActiveFossil;
        public Fossil SemiActiveFossil { get { return semiActiveFossil; } set { semiActiveFossil = value; } }
    }
}
