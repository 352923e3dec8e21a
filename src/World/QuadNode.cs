#region File Description
//-----------------------------------------------------------------------------
// QuadNode.cs
//
// Element of quad-tree based terrain system.
//
// Microsoft Windows 7 SDK
// Microsoft XNA Game Studio 4.0
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SpeciesALRE.World
{
    /// <summary>
    /// A node element in a quad-tree terrain system. Each node contains vertex and index
    /// data for and area on a larger terrain.
    /// </summary>
    public class QuadNode
    {
        #region Fields
        /// <summary>
        /// Builds one square patch of a height-mapped terrain quad tree. The constructor first
        /// works out which shared vertex buffer holds the patch's samples. It then walks the patch
        /// cell by cell and builds nine alternative triangle index lists: one plain list and eight
        /// that draw one or two sides with long triangles, each spanning two cells. During that
        /// walk it also records the lowest and highest sampled heights, which set the node's
        /// bounding box, and merges runs of row cells whose normals and edge directions match
        /// exactly. Every node shares one static scratch list, so constructors must not run at the
        /// same time.
        /// </summary>
        public QuadNode leftUpNode;
        /// <summary>
        /// The constructor leaves these child links and the neighbour links below null.
        /// </summary>
        public QuadNode rightUpNode;
        public QuadNode leftDownNode;
        public QuadNode rightDownNode;
        /// <summary>
        /// Set from the constructor's parentFullQuad argument and stored as given, null included.
        /// </summary>
        public QuadNode parent;
        public QuadNode adjacentNorthQuad;
        public QuadNode adjacentSouthQuad;
        public QuadNode adjacentEastQuad;
        public QuadNode adjacentWestQuad;
        /// <summary>
        /// Zeroed by the constructor.
        /// </summary>
        public int stitchedSides;

        /// <summary>
        /// Height-map sample coordinates of the node's first corner; the cell loops start here and
        /// the bounding box starts at these times the terrain scale.
        /// </summary>
        public int XPosition;
        public int YPosition;
        /// <summary>
        /// NodeDepth is stored at the end of the constructor. NodeLevel is 2 to that power, the
        /// number of nodes per side at this depth, and NodeScale is the number of height samples
        /// along one side. For example, a 1025-high map at depth 2 gives NodeLevel 4 and NodeScale
        /// 257.
        /// </summary>
        public int NodeDepth;
        public int NodeLevel;
        public int NodeScale;

        /// <summary>
        /// Nine triangle-list index arrays for the same patch, chosen by which sides are stitched:
        /// 0 none, 1 south, 2 east, 3 north, 4 west, 5 south and east, 6 east and north, 7 north
        /// and west, 8 west and south. Here north is the row at YPosition, south the last row, west
        /// the column at XPosition and east the last column.
        /// </summary>
        public int[][] indices;

        /// <summary>
        /// Set to 0 by the constructor.
        /// </summary>
        public short status;

        /// <summary>
        /// Spans the node horizontally in world units and vertically from the lowest to the highest
        /// sampled height; built at the end of the constructor.
        /// </summary>
        public BoundingBox boundBox;

        /// <summary>
        /// The constructor does not set these, so they keep their defaults of false and 0.
        /// </summary>
        public bool inView;
        public float distanceFromCamera;

        /// <summary>
        /// Which entry of the Vertices jagged array the indices point into. 0 is the whole-terrain
        /// buffer read at reduced resolution; 1 and up are square tiles numbered row by row.
        /// </summary>
        public int VBuffer;
        /// <summary>
        /// Sample coordinates of the chosen tile's first corner, subtracted from terrain
        /// coordinates to get tile-local ones; both are 0 when reading buffer 0.
        /// </summary>
        int VBXOffset;
        int VBYOffset;

        /// <summary>
        /// Sample spacing between adjacent grid vertices of this node, so a node has squareSize - 1
        /// cells per side whatever its depth, provided the division is exact.
        /// </summary>
        public int stepSize;
        /// <summary>
        /// After each variant this is raised to that variant's index count if smaller, so it ends
        /// at least as large as the largest list. The west stitching branch also adds 3 for each
        /// long triangle it draws.
        /// </summary>
        public int numberOfIndices;
        #endregion

        /// <summary>
        /// QuadNode constructor.
        /// </summary>
        public QuadNode(Texture2D heightMap, Vector3[,] normStore, int squareSize, int VertBuffSize, float terrainScale,
            int nodeDepth, int xPosition, int yPosition, QuadNode parentFullQuad, VertexPosition[][] Vertices)
        {
            stitchedSides = 0;

            XPosition = xPosition;
            YPosition = yPosition;
            parent = parentFullQuad;
            status = 0;

            // Number of vertex-buffer tiles covering the map: tiles per side is (Height - 1) /
            // (VertBuffSize - 1), and that value squared is the total. For example, Height 1025
            // and VertBuffSize 257 give 4 per side and 16 tiles.
            int numberOfVertBuffs = (int)Math.Pow((heightMap.Height - 1) / (VertBuffSize - 1), 2);
            // Recovers the tiles per side, 4 in that example, which turns positions into tile
            // numbers.
            int sqrtNOVB = (int)Math.Sqrt(numberOfVertBuffs);
            int indexCount = 0;
            NodeLevel = (int)Math.Pow(2, nodeDepth);
            NodeScale = ((heightMap.Height - 1) / NodeLevel) + 1;
            // One slot per stitching variant, filled by the loop below.
            indices = new int[9][];

            // For example, NodeScale 257 and squareSize 17 give a step of 16 samples.
            stepSize = ((NodeScale - 1) / (squareSize - 1));

            // Tile number from the node's position, row-major and 1-based because 0 is reserved
            // for the reduced buffer. For example, xPosition 256 and yPosition 0 on a 1025-wide
            // map with 4 tiles per side give floor(257/1025*4) = 1, plus 0*4, plus 1, so tile 2.
            // Without the +1 on each position, 256/1025*4 would floor to 0 and select the tile
            // before.
            VBuffer = (int)(Math.Floor((float)(xPosition + 1) / heightMap.Width * sqrtNOVB) + Math.Floor((float)(yPosition + 1) / heightMap.Height * sqrtNOVB) * sqrtNOVB) + 1;
            // Divisor applied to every computed vertex index; it is 1 when reading a
            // full-resolution tile.
            int reduceFactor = 1;
            // A node wider than one tile cannot be read from a single tile, so it uses buffer 0
            // and divides indices by the map-to-tile ratio, for example (1025 - 1) / (257 - 1) =
            // 4.
            if (NodeScale > VertBuffSize)
            {
                VBuffer = 0;
                reduceFactor = (heightMap.Width - 1) / (VertBuffSize - 1);
                VBXOffset = 0;
                VBYOffset = 0;
            }
            else
            {
                // Tile column and row, each times the samples a tile advances. For example, tile 2
                // with 4 tiles per side gives VBXOffset 256 and VBYOffset 0.
                VBXOffset = ((VBuffer - 1) % sqrtNOVB) * (VertBuffSize - 1);
                VBYOffset = ((VBuffer - 1) / sqrtNOVB) * (VertBuffSize - 1);
            }


            // Starting bounds for the height scan; a node whose sampled heights are all above
            // 10000, or all below 0, keeps that starting bound.
            float low = 10000;
            float high = 0;

            // Each of the nine variants walks the same cells; they differ only in which sides use
            // long triangles.
            for (indexCount = 0; indexCount < 9; indexCount++)
            {
                // The shared static list is cleared before each variant, so constructors running
                // at the same time would mix their indices.
                temporaryIndexArray.Clear();

                // Run-merging state is reset for each variant but carried across rows. The stored
                // normal starts as the zero vector and is later set from the normal at (i, j +
                // stepSize) of a drawn cell, so a cell is compared with a normal stored earlier.
                bool combineLongTris = false;
                int combinedLongTriEnd = 0;
                Vector3 combinedLongTriNormal = new Vector3();

                // Rows of cells step by stepSize, and the last row starts at yPosition + NodeScale
                // - 1 - stepSize so its far edge is the node's last sample. For example, step 16
                // and NodeScale 257 give relative rows 0, 16, ... 240.
                for (int j = yPosition; j < yPosition + (NodeScale - 1 - stepSize + 1); j += stepSize)
                {
                    // Columns step the same way. Each (i, j) names the cell whose corners are (i,
                    // j), (i + stepSize, j), (i, j + stepSize) and (i + stepSize, j + stepSize).
                    for (int i = xPosition; i < xPosition + (NodeScale - 1 - stepSize + 1); i += stepSize)
                    {
                        // Cells failing this test add no triangles and take no part in the height
                        // scan.
                        if (j < heightMap.Width - stepSize && i < heightMap.Height - stepSize)//Maxed things out here.
                        {//Make sure not trying to get higher than the terrain size, or we'll get an IndexOutOfBounds Exception. 
                            // This flag is set by the side blocks below and read at the end. A
                            // later block may overwrite the value an earlier one left, so the
                            // West, East, North, South, Center order matters. Only each cell's
                            // first corner (i, j) feeds the low and high scan.
                            bool addIndexList = false;

                            //For tracking the highest and lowest points of this node:
                            if (Vertices[VBuffer][((i - VBXOffset) + (j - VBYOffset) * VertBuffSize) / reduceFactor].Position.Y > high)
                            {
                                high = Vertices[VBuffer][((i - VBXOffset) + (j - VBYOffset) * VertBuffSize) / reduceFactor].Position.Y;
                            }
                            if (Vertices[VBuffer][((i - VBXOffset) + (j - VBYOffset) * VertBuffSize) / reduceFactor].Position.Y < low)
                            {
                                low = Vertices[VBuffer][((i - VBXOffset) + (j - VBYOffset) * VertBuffSize) / reduceFactor].Position.Y;
                            }

                            #region WESTSIDE

                            //Long Triangles
                            if (i <= xPosition)//West Side
                            {
                                // In the variants that stitch the west side, each pair of
                                // west-edge cells starting at a multiple of 2 * stepSize becomes a
                                // fan. The fan is one long triangle from (i, j) to (i, j + 2 *
                                // stepSize), skipping the edge midpoint, plus two filler
                                // triangles. The other cell of each pair adds nothing because the
                                // fan covers it.
                                if ((indexCount == 4) || (indexCount == 7) || (indexCount == 8))
                                {
                                    // This tests the absolute row, so pairs line up with a coarser
                                    // neighbour's grid only when yPosition is a multiple of 2 *
                                    // stepSize.
                                    if (j % (stepSize * 2) == 0)
                                    {
                                        addIndexList = false;

                                        // The long triangle: (i, j + 2s), (i + s, j + s), (i, j),
                                        // where s is stepSize.
                                        temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        numberOfIndices += 3;

                                        // The filler toward row j is dropped on the first pair in
                                        // variant 7, where the north fan covers that corner.
                                        if ((j != yPosition) || (indexCount == 8) || (indexCount == 4))
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }

                                        // The filler toward row j + 2s is dropped on the last pair
                                        // in variant 8, where the south fan covers that corner.
                                        if (j != yPosition + (NodeScale - 1) - stepSize * 2 || indexCount == 7 || indexCount == 4)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                        }
                                    }
                                }
                                else
                                {
                                    // When the west side is not stitched, every west cell between
                                    // the corners is an ordinary cell. Here the first-row corner
                                    // is taken in variants 0, 1 and 5 and the last-row corner in
                                    // 0, 3 and 6; the north and south blocks decide the rest.
                                    if (j > yPosition && j != yPosition + (NodeScale - 1 - stepSize))
                                        addIndexList = true;
                                    else
                                    {
                                        if (indexCount == 0)
                                            addIndexList = true;
                                        else
                                        {
                                            if (j <= yPosition && (indexCount == 1 || indexCount == 5 || indexCount == 8))
                                                addIndexList = true;
                                            if (j == yPosition + (NodeScale - 1 - stepSize) && (indexCount == 3 || indexCount == 6 || indexCount == 7))
                                                addIndexList = true;
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region EASTSIDE

                            //Long Triangles (East Side)
                            if (i == xPosition + (NodeScale - 1 - stepSize))
                            {
                                // East stitching mirrors the west. Variants 2, 5 and 6 pair
                                // last-column cells and draw a long triangle along column i + s,
                                // from (i + s, j) to (i + s, j + 2s), with its apex at (i, j + s).
                                if ((indexCount == 2) || (indexCount == 5) || (indexCount == 6))
                                {
                                    if (j % (stepSize * 2) == 0)
                                    {
                                        addIndexList = false;

                                        temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        // The filler at row j is dropped on the first pair in
                                        // variant 6, where the north fan takes that corner; the
                                        // one at row j + 2s is dropped on the last pair in variant
                                        // 5, where the south fan does.
                                        if (j != yPosition || indexCount == 2 || indexCount == 5)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }

                                        if (j != yPosition + (NodeScale - 1) - stepSize * 2 || indexCount == 2 || indexCount == 6)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize * 2) * VertBuffSize) / reduceFactor);
                                        }
                                    }
                                }
                                else
                                {
                                    // This branch runs for variants 0, 1, 3, 4, 7 and 8. It takes
                                    // the first-row east corner in 0, 1 and 8 and the last-row
                                    // corner in 0, 3 and 7.
                                    if (j > yPosition && j != yPosition + (NodeScale - 1 - stepSize))
                                        addIndexList = true;
                                    else
                                    {
                                        if (indexCount == 0)
                                            addIndexList = true;
                                        else
                                        {
                                            if (j <= yPosition && (indexCount == 1 || indexCount == 5 || indexCount == 8))
                                                addIndexList = true;
                                            if (j == yPosition + (NodeScale - 1 - stepSize) && (indexCount == 3 || indexCount == 6 || indexCount == 7))
                                                addIndexList = true;
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region NORTHSIDE

                            //Long Triangles (North Side)
                            if (j <= yPosition)
                            {
                                // North stitching in variants 3, 6 and 7 pairs first-row cells by
                                // column and draws a long triangle along row j, from (i, j) to (i
                                // + 2s, j), with its apex at (i + s, j + s).
                                if ((indexCount == 3) || (indexCount == 6) || (indexCount == 7))
                                {
                                    if (i % (stepSize * 2) == 0)
                                    {
                                        addIndexList = false;

                                        temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        // The filler toward column i is dropped on the first pair
                                        // in variant 7, where the west fan takes the corner; the
                                        // filler toward i + 2s is dropped on the last pair in
                                        // variant 6, where the east fan does.
                                        if (i != xPosition || indexCount == 3 || indexCount == 6)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }

                                        if (i != xPosition + (NodeScale - 1) - stepSize * 2 || indexCount == 3 || indexCount == 7)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        }
                                    }
                                }
                                else
                                {
                                    // This branch runs for variants 0, 1, 2, 4, 5 and 8. It takes
                                    // the west corner in 0, 2 and 5 and the east corner in 0, 4
                                    // and 8, and only ever sets the flag to true.
                                    if (i > xPosition && i != xPosition + (NodeScale - 1 - stepSize))
                                        addIndexList = true;
                                    else
                                    {
                                        if (indexCount == 0)
                                            addIndexList = true;
                                        if (i <= xPosition && (indexCount == 2 || indexCount == 5 || indexCount == 6))
                                            addIndexList = true;
                                        if (i == xPosition + (NodeScale - 1 - stepSize) && (indexCount == 4 || indexCount == 7 || indexCount == 8))
                                            addIndexList = true;
                                    }
                                }
                            }

                            #endregion
                            #region SOUTHSIDE

                            //Long Triangles (South Side)
                            if (j == yPosition + (NodeScale - 1 - stepSize))
                            {
                                // South stitching in variants 1, 5 and 8 draws a long triangle
                                // along row j + s, from (i, j + s) to (i + 2s, j + s), with its
                                // apex at (i + s, j).
                                if ((indexCount == 1) || (indexCount == 5) || (indexCount == 8))
                                {
                                    if (i % (stepSize * 2) == 0)
                                    {
                                        addIndexList = false;

                                        temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);

                                        // The filler toward column i is dropped on the first pair
                                        // in variant 8, where the west fan takes the corner; the
                                        // filler toward i + 2s is dropped on the last pair in
                                        // variant 5, where the east fan does.
                                        if (i != xPosition || indexCount == 1 || indexCount == 5)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        }

                                        if (i != xPosition + (NodeScale - 1) - stepSize * 2 || indexCount == 1 || indexCount == 8)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize * 2 + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }
                                    }
                                }
                                else
                                {
                                    // This branch runs for variants 0, 2, 3, 4, 6 and 7. It takes
                                    // the west corner in 0, 2 and 6 and the east corner in 0, 4
                                    // and 7.
                                    if (i > xPosition && i != xPosition + (NodeScale - 1 - stepSize))
                                        addIndexList = true;
                                    else
                                    {
                                        if (indexCount == 0)
                                            addIndexList = true;
                                        else
                                        {
                                            if (i <= xPosition && (indexCount == 2 || indexCount == 5 || indexCount == 6))
                                                addIndexList = true;
                                            if (i == xPosition + (NodeScale - 1 - stepSize) && (indexCount == 4 || indexCount == 7 || indexCount == 8))
                                                addIndexList = true;
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region CENTER

                            // Interior cells touch no side block and are always drawn as ordinary
                            // cells.
                            if (i > xPosition && j > yPosition && i < xPosition + (NodeScale - 1 - stepSize) && j < yPosition + (NodeScale - 1 - stepSize))
                            {
                                addIndexList = true;
                            }

                            #endregion

                            // An ordinary cell either opens or extends a merged run, or is drawn
                            // on its own, closing any open run first.
                            if (addIndexList)
                            {
                                int xOff = i - VBXOffset;
                                int yOff = j - VBYOffset;

                                // The corners are index1 (i, j), index2 (i + s, j), index3 (i, j +
                                // s) and index4 (i + s, j + s), each row-major in a
                                // VertBuffSize-wide buffer and divided by reduceFactor. For
                                // example, tile offset 256, i = 272, j = 16 gives index1 = 16 + 16
                                // * 257 = 4128.
                                int index1 = (xOff + yOff * VertBuffSize) / reduceFactor;
                                int index2 = (xOff + stepSize + yOff * VertBuffSize) / reduceFactor;
                                int index3 = (xOff + (yOff + stepSize) * VertBuffSize) / reduceFactor;
                                int index4 = (xOff + stepSize + (yOff + stepSize) * VertBuffSize) / reduceFactor;

                                // normStore is indexed by terrain sample coordinates, not by
                                // buffer index.
                                Vector3 norm1 = normStore[i, j];
                                Vector3 norm2 = normStore[i, j + stepSize];
                                Vector3 pos1 = Vertices[VBuffer][index1].Position;
                                Vector3 pos2 = Vertices[VBuffer][index3].Position;
                                // Unit directions of the cell's two edges along i, on rows j and j
                                // + s.
                                Vector3 firstDiff = Vertices[VBuffer][index2].Position - pos1;
                                firstDiff.Normalize();
                                Vector3 secondDiff = Vertices[VBuffer][index4].Position - pos2;
                                secondDiff.Normalize();
                                // Cross products of each normal with Z; the zero test skips
                                // normalizing when a normal points straight along Z.
                                Vector3 normDiff1 = Vector3.Cross(norm1, Vector3.UnitZ);
                                if (normDiff1 != Vector3.Zero)
                                    normDiff1.Normalize();
                                Vector3 normDiff2 = Vector3.Cross(norm2, Vector3.UnitZ);
                                if (normDiff2 != Vector3.Zero)
                                    normDiff2.Normalize();

                                // A cell joins a run only when both normals exactly equal the
                                // stored one and both edges point exactly along the cross-product
                                // directions; all of these are exact float comparisons. A cell in
                                // the last two columns that reaches this point never matches, so
                                // it ends any open run.
                                if (combinedLongTriNormal == norm1 && combinedLongTriNormal == norm2 && firstDiff == normDiff1 && secondDiff == normDiff2 && i < xPosition + (NodeScale - 1 - stepSize * 2))
                                {
                                    // The first matching cell opens the run: combinedLongTriEnd
                                    // takes its column as the run's starting column, and neither
                                    // it nor later matching cells add triangles yet.
                                    if (!combineLongTris)
                                    {
                                        combineLongTris = true;
                                        combinedLongTriEnd = i;
                                        combinedLongTriNormal = normStore[i, j + stepSize];
                                    }
                                }
                                else
                                {
                                    // A non-matching cell closes an open run with three pieces: a
                                    // two-triangle strip from the run's start column to column i -
                                    // s, the cell at i - s as two triangles, and this cell cut on
                                    // a diagonal. For example, with step 16, a run opened at 32,
                                    // cells 48 and 64 matching and cell 80 not, the pieces span 32
                                    // to 64, 64 to 80 and 80 to 96.
                                    if (combineLongTris)
                                    {
                                        combineLongTris = false;

                                        temporaryIndexArray.Add((combinedLongTriEnd - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        temporaryIndexArray.Add((combinedLongTriEnd - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - VBXOffset - stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((combinedLongTriEnd - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        //Find which diagonal is shorter, and cut on that.
                                        //First:
                                        //topright - bottomleft
                                        VertexPosition vc1 = Vertices[VBuffer][(xOff + yOff * VertBuffSize) / reduceFactor];//bottomleft
                                        VertexPosition vc2 = Vertices[VBuffer][(xOff + stepSize + yOff * VertBuffSize) / reduceFactor];//bottomright
                                        VertexPosition vc3 = Vertices[VBuffer][(xOff + (yOff + stepSize) * VertBuffSize) / reduceFactor];//topleft
                                        VertexPosition vc4 = Vertices[VBuffer][(xOff + stepSize + (yOff + stepSize) * VertBuffSize) / reduceFactor];//topright

                                        // Only height differences are compared, not full diagonal
                                        // lengths; the cut joins the pair of opposite corners that
                                        // are closer in height.
                                        float firstDist = Math.Abs(vc1.Position.Y - vc4.Position.Y);
                                        //Second:
                                        //topleft - bottomright
                                        float secondDist = Math.Abs(vc2.Position.Y - vc3.Position.Y);

                                        //First diagonal is shorter.
                                        if (firstDist < secondDist)
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }
                                        else
                                        {
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                            temporaryIndexArray.Add((i - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                            temporaryIndexArray.Add((i - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        }

                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + stepSize + (j - VBYOffset + stepSize) * VertBuffSize) / reduceFactor);
                                        temporaryIndexArray.Add((i - stepSize - VBXOffset + stepSize + (j - VBYOffset) * VertBuffSize) / reduceFactor);

                                        // Stores this cell's normal so the next cell can match
                                        // against it.
                                        combinedLongTriNormal = normStore[i, j + stepSize];
                                    }
                                    else
                                    {
                                        // With no run open, the cell stores its normal for the
                                        // next cell and is drawn on its own.
                                        combinedLongTriNormal = normStore[i, j + stepSize];

                                        VertexPosition vc1 = Vertices[VBuffer][index1];//bottomleft
                                        VertexPosition vc2 = Vertices[VBuffer][index2];//bottomright
                                        VertexPosition vc3 = Vertices[VBuffer][index3];//topleft
                                        VertexPosition vc4 = Vertices[VBuffer][index4];//topright


                                        // For example, heights of 10 at index1, 12 at index2, 11
                                        // at index3 and 30 at index4 give first = 20 and second =
                                        // 1. The cut then joins index2 and index3, giving
                                        // triangles (3, 2, 1) and (3, 4, 2).
                                        float firstDist = Math.Abs(vc1.Position.Y - vc4.Position.Y);
                                        float secondDist = Math.Abs(vc2.Position.Y - vc3.Position.Y);

                                        //First diagonal is shorter.
                                        if (firstDist < secondDist)
                                        {
                                            // Cut along index1 to index4.
                                            temporaryIndexArray.Add(index1);
                                            temporaryIndexArray.Add(index4);
                                            temporaryIndexArray.Add(index2);
                                            temporaryIndexArray.Add(index3);
                                            temporaryIndexArray.Add(index4);
                                            temporaryIndexArray.Add(index1);
                                        }
                                        else
                                        {
                                            temporaryIndexArray.Add(index3);
                                            temporaryIndexArray.Add(index2);
                                            temporaryIndexArray.Add(index1);
                                            temporaryIndexArray.Add(index3);
                                            temporaryIndexArray.Add(index4);
                                            temporaryIndexArray.Add(index2);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                indices[indexCount] = new int[temporaryIndexArray.Count];
                if (numberOfIndices < temporaryIndexArray.Count)
                    numberOfIndices = temporaryIndexArray.Count;
                // The variant is copied out into its own array because the shared list is cleared
                // for the next variant.
                indices[indexCount] = temporaryIndexArray.ToArray();
            }

            // Node positions map to X and Z scaled by terrainScale, and heights go to Y unscaled.
            // For example, xPosition 256, NodeScale 257 and scale 2 give an X span of 512 to 1026.
            boundBox = new BoundingBox(new Vector3(xPosition * terrainScale, low, yPosition * terrainScale),
                new Vector3((xPosition + NodeScale) * terrainScale, high, (yPosition + NodeScale) * terrainScale));
            NodeDepth = nodeDepth;
        }

        #region Helper Functions

        //Reuse the List<int> so that we don't clog up memory with garbage.
        static List<int> temporaryIndexArray = new List<int>();

        #endregion
    }
}
