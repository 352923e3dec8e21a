/*
 * Holds one influence: a stat named by a string, an InfluenceType and a float modifier, set
 * through the constructor or the matching read-write properties.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.UI {
    public class Influence {
        private String stat;
        private InfluenceType type;
        private float modifier;

        public String Stat {
            get { return stat; }
            set { stat = value; }
        }

        public InfluenceType Type {
            get { return type; }
            set { type = value; }
        }

        public float Modifier {
            get { return modifier; }
            set { modifier = value; }
        }

        /// <summary>
        /// Stores the values as given, with no checks, so a null stat or any modifier is accepted.
        /// </summary>
        public Influence(String stat, InfluenceType type, float modifier) {
            this.stat = stat;
            this.type = type;
            this.modifier = modifier;
        }
    }
}
