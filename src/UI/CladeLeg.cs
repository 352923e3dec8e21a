using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// One species' line in the CladeDiagram: from the time the species arose to its extinction
    /// (or now), joined to its parent species' leg.
    /// </summary>
    public class CladeLeg
    {
        public CladeLeg parent;
        public CladeLegState state;
        public Species mySpecies;

        Color color = Color.White;
        /// <summary>
        /// The colour it is drawn in; the diagram sets it from the state on each update, after
        /// which the UIManager may turn a hovered ancestry yellow.
        /// </summary>
        public Color Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Layout, worked out by the diagram on each update: the child legs, the row, the start
        /// and end times and whether the species still lives.
        /// </summary>
        internal List<CladeLeg> children = new List<CladeLeg>();
        internal int row;
        internal float startTime;
        internal float endTime;
        internal bool living;
    }
}
