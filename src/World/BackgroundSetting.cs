/*
 * Holds the fixed description of a world background: its mesh, water type, ground plane and wall
 * flags, whether the height map is inverted, a recommended fertility, a sky index and a fog
 * colour. All values come in through the single constructor, and every property except Name can be
 * changed afterwards, so Name stays as given at construction.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World {
    public class BackgroundSetting {

        /// <summary>
        /// The initial values below are always replaced, since the constructor assigns every field.
        /// </summary>
        private string name = "";
        private WaterType waterType = WaterType.Freshwater;
        private bool hasGroundPlane = true;
        private bool invertHeightMap = false;
        private bool hasInvisibleWalls = false;
        private Model backgroundMesh = null;
        private float recommendedFertility = 0;
        private int skyIndex = 0;
        private Color fogColour = Color.Black;

        /// <summary>
        /// Read-only, so the name can only be set through the constructor.
        /// </summary>
        public string Name {
            get { return name; }
        }


        public WaterType WaterType {
            get { return waterType; }
            set { waterType = value; }
        }

        public bool HasGroundPlane {
            get { return hasGroundPlane; }
            set { hasGroundPlane = value; }
        }

        public bool InvertHeightMap {
            get { return invertHeightMap; }
            set { invertHeightMap = value; }
        }

        public bool HasInvisibleWalls {
            get { return hasInvisibleWalls; }
            set { hasInvisibleWalls = value; }
        }

        public Model BackgroundMesh {
            get { return backgroundMesh; }
            set { backgroundMesh = value; }
        }

        public float RecommendedFertility {
            get { return recommendedFertility; }
            set { recommendedFertility = value; }
        }

        /// <summary>
        /// Stored as given, with no range check here.
        /// </summary>
        public int SkyIndex {
            get { return skyIndex; }
            set { skyIndex = value; }
        }

        public Color FogColour {
            get { return fogColour; }
            set { fogColour = value; }
        }

        /// <summary>
        /// Copies each argument straight into its field without validation, so a null mesh or name
        /// is kept as passed.
        /// </summary>
        public BackgroundSetting(string name, Model backgroundMesh, WaterType waterType, bool hasGroundPlane, bool invertHeightMap, bool hasInvisibleWalls, float recommendedFertility, int skyIndex, Color fogColour) {
            this.name = name;
            this.backgroundMesh = backgroundMesh;
            this.waterType = waterType;
            this.hasGroundPlane = hasGroundPlane;
            this.invertHeightMap = invertHeightMap;
            this.hasInvisibleWalls = hasInvisibleWalls;
            this.recommendedFertility = recommendedFertility;
            this.skyIndex = skyIndex;
            this.fogColour = fogColour;
        }
    }
}
