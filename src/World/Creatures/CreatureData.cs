using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Drawables;
using SpeciesALRE.Instancing;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Every creature asset, loaded once: the body-part lists a genome's mapped genes index (read
    /// from Content\BodyParts.txt and from the same file in the Mods folder), the feature category
    /// tables, the mutation maps over each list, and the shared torso, neck and tail models, the
    /// creature shader and the shadow.
    /// </summary>
    public class CreatureData
    {
        public const string DataFileName = "BodyParts.txt";

        /// <summary>
        /// Category names a feature's "category" variable may take; a category's number is its
        /// place here (Phenotype reads 1 as eyes, 2 ears, 3 weapon, ... 7 decor).
        /// </summary>
        static readonly string[] FeatureCategoryNames = { "none", "eyes", "ears", "weapon", "sonar", "fimbriae", "healing", "decor" };

        public List<ImportedAsset> importedLimbs = new List<ImportedAsset>();
        public List<ImportedAsset> importedLimbTips = new List<ImportedAsset>();
        public List<ImportedAsset> importedHeads = new List<ImportedAsset>();
        public List<ImportedAsset> importedFeatures = new List<ImportedAsset>();
        public List<ImportedAsset> importedFeatureTextures = new List<ImportedAsset>();
        public List<ImportedAsset> importedBodyCovers = new List<ImportedAsset>();
        public List<ImportedAsset> importedColourTextures = new List<ImportedAsset>();
        public List<ImportedAsset> importedMaterials = new List<ImportedAsset>();

        public Dictionary<string, int> featureCategories = new Dictionary<string, int>();
        /// <summary>
        /// Per category number: the index of its first entry in importedFeatures and how many it
        /// has (a category with none starts where the next would).
        /// </summary>
        public int[] featureCategoryStartIndices;
        public int[] featureCategoryCounts;
        /// <summary>
        /// The same for importedFeatureTextures.
        /// </summary>
        public int[] featureCategoryTextureStartIndices;
        public int[] featureCategoryTextureCounts;

        public MutationMap headMutationMap;
        public MutationMap featureMutationMap;
        public MutationMap featureTextureMutationMap;
        public MutationMap limbMutationMap;
        public MutationMap limbTipMutationMap;
        public MutationMap bodyCoverMutationMap;
        public MutationMap colourPatternMutationMap;

        public int numberOfHeads;

        /// <summary>
        /// The torso model, whose bind pose the torso copies; torsoBodyModel draws it.
        /// </summary>
        public Model torsoModel;
        public SkinnedBodyModel torsoBodyModel;
        public SkinnedBodyModel neckModel;
        public SkinnedBodyModel tailModel;
        public Effect creatureShader;
        public InstancedModel creatureShadow;

        /// <summary>
        /// Loads the stock body parts from the content folder and, when loadMods is set and the
        /// folder exists, every BodyParts.txt under modPath after them.
        /// </summary>
        public CreatureData(ContentManager content, string modPath, bool loadMods)
        {
            ReadBodyParts(content, Path.Combine(content.RootDirectory, DataFileName));
            if (loadMods && Directory.Exists(modPath))
            {
                foreach (string modFile in Directory.GetFiles(modPath, DataFileName, SearchOption.AllDirectories))
                    ReadBodyParts(content, modFile);
            }

            for (int i = 0; i < FeatureCategoryNames.Length; i++)
                featureCategories.Add(FeatureCategoryNames[i], i);

            // Features are grouped by category so that each category is one run of indices. The
            // sort is stable, so file order holds within a category.
            importedFeatures = importedFeatures.OrderBy(asset => featureCategories[asset.Variables["category"]]).ToList();
            importedFeatureTextures = importedFeatureTextures.OrderBy(asset => featureCategories[asset.Variables["category"]]).ToList();
            CountCategories(importedFeatures, out featureCategoryStartIndices, out featureCategoryCounts);
            CountCategories(importedFeatureTextures, out featureCategoryTextureStartIndices, out featureCategoryTextureCounts);

            headMutationMap = CreateChainMap(importedHeads);
            featureMutationMap = CreateChainMap(importedFeatures);
            featureTextureMutationMap = CreateChainMap(importedFeatureTextures);
            limbMutationMap = CreateChainMap(importedLimbs);
            limbTipMutationMap = CreateChainMap(importedLimbTips);
            bodyCoverMutationMap = CreateChainMap(importedBodyCovers);
            colourPatternMutationMap = CreateChainMap(importedColourTextures);

            numberOfHeads = importedHeads.Count;

            torsoModel = content.Load<Model>(@"Body Parts\Torso");
            torsoBodyModel = new SkinnedBodyModel(torsoModel);
            neckModel = new SkinnedBodyModel(content.Load<Model>(@"Body Parts\Neck"));
            tailModel = new SkinnedBodyModel(content.Load<Model>(@"Body Parts\Tail"));
            creatureShader = content.Load<Effect>(@"Body Parts\CreatureShader");
            creatureShadow = content.Load<InstancedModel>(@"Body Parts\CreatureShadow");
        }

        /// <summary>
        /// Adds each block of a body-part file to the list of its kind, loading its asset: models
        /// for limbs (skinned), limb tips, heads and features (static), textures for the rest. An
        /// entry without an asset (the "none" entries) keeps a null asset. An unknown kind throws.
        /// </summary>
        void ReadBodyParts(ContentManager content, string path)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> block in ImportedAsset.ReadBlocks(path))
            {
                Dictionary<string, string> variables = block.Value;
                string name = variables["name"];
                string assetName = null;
                if (variables.ContainsKey("asset"))
                    assetName = variables["asset"];
                variables.Remove("name");
                variables.Remove("asset");

                switch (block.Key)
                {
                    case "limb":
                        importedLimbs.Add(new ImportedAsset(name, AssetType.SkinnedBodyModel, assetName == null ? null : new SkinnedBodyModel(content.Load<Model>(assetName)), variables));
                        break;
                    case "limbtip":
                        importedLimbTips.Add(new ImportedAsset(name, AssetType.StaticBodyModel, LoadStaticModel(content, assetName), variables));
                        break;
                    case "head":
                        importedHeads.Add(new ImportedAsset(name, AssetType.StaticBodyModel, LoadStaticModel(content, assetName), variables));
                        break;
                    case "feature":
                        importedFeatures.Add(new ImportedAsset(name, AssetType.StaticBodyModel, LoadStaticModel(content, assetName), variables));
                        break;
                    case "featuretexture":
                        importedFeatureTextures.Add(new ImportedAsset(name, AssetType.Texture2D, LoadTexture(content, assetName), variables));
                        break;
                    case "bodycover":
                        importedBodyCovers.Add(new ImportedAsset(name, AssetType.Texture2D, LoadTexture(content, assetName), variables));
                        break;
                    case "colourpattern":
                        importedColourTextures.Add(new ImportedAsset(name, AssetType.Texture2D, LoadTexture(content, assetName), variables));
                        break;
                    case "material":
                        // Skin, flesh and hard tissue, in that order.
                        Texture2D[] textures = assetName.Split(',').Select(texture => content.Load<Texture2D>(texture.Trim())).ToArray();
                        importedMaterials.Add(new ImportedAsset(name, AssetType.Texture2D, textures, variables));
                        break;
                    default:
                        throw new FormatException(path + ": unknown body-part kind \"" + block.Key + "\" (entry \"" + name + "\").");
                }
            }
        }

        static StaticBodyModel LoadStaticModel(ContentManager content, string assetName)
        {
            return assetName == null ? null : new StaticBodyModel(content.Load<Model>(assetName));
        }

        static Texture2D LoadTexture(ContentManager content, string assetName)
        {
            return assetName == null ? null : content.Load<Texture2D>(assetName);
        }

        /// <summary>
        /// Start index and count of each category in a list already grouped by category.
        /// </summary>
        void CountCategories(List<ImportedAsset> assets, out int[] startIndices, out int[] counts)
        {
            startIndices = new int[FeatureCategoryNames.Length];
            counts = new int[FeatureCategoryNames.Length];
            int index = 0;
            for (int category = 0; category < FeatureCategoryNames.Length; category++)
            {
                startIndices[category] = index;
                while (index < assets.Count && featureCategories[assets[index].Variables["category"]] == category)
                {
                    counts[category]++;
                    index++;
                }
            }
        }

        /// <summary>
        /// A map over a list where each entry can mutate into its neighbours in the list, with equal
        /// weight, so the fewest mutations between two entries is their distance in the list.
        /// </summary>
        static MutationMap CreateChainMap(List<ImportedAsset> assets)
        {
            List<MutationLink> links = new List<MutationLink>();
            for (int i = 0; i + 1 < assets.Count; i++)
            {
                MutationLink link;
                link.start = i;
                link.end = i + 1;
                link.weight = 1f;
                links.Add(link);
            }
            return new MutationMap(assets.Count, links);
        }
    }
}
