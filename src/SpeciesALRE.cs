using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using System.Security.Cryptography;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.Instancing;
using SpeciesALRE.World.Artificial;
using Microsoft.Xna.Framework.Media;
using System.Runtime.InteropServices.ComTypes;

namespace SpeciesALRE
{
    /// <summary>
    /// Field order follows the Win32 ICONINFO layout so the struct can be passed to native icon
    /// calls.
    /// </summary>
    public struct IconInfo
    {
        public bool fIcon;         // true for icon | false for cursor
        public int xHotspot;       // for cursors, specifies x-coordinate of the hotspot.
        public int yHotspot;       // for cursors, specifies y-coordinate of the hotspot.
        public IntPtr hbmMask;     // Specifies the icon bitmask bitmap.
        public IntPtr hbmColor;    // Specifies the icon color bitmap.
    }

    /// <summary>
    /// InteractionTool
    /// An enumeration of available user interaction tools in the simulator
    /// </summary>
    public enum InteractionTool
    {
        None, Move, Feed, Kill, Splice, Irradiate, Revive
    }

    /// <summary>
    /// ProfileOptionsEnum
    /// An enumeration of each of the fields of the current user profile
    /// </summary>
    public enum ProfileOptionsEnum
    {
        /// <summary>
        /// Each value names one profile field. Code that stores these by index would break if the
        /// order changed.
        /// </summary>
        Resolution,
        IsFullScreen,
        VSync,
        TerrainLODLevel,
        CreatureDrawCap,
        CreatureLODDetailCap,
        CreatureTotalCap,
        InvertMouse,
        MouseSensitivity,
        RestartOnMassExtinction,
        ShaderFormat,
        MusicVolume,
        DrawGrass,
        RoverControlMode,
        MaxNumTrees
    }

    /// <summary>
    /// WorldCreaturesOption
    /// An enumeration of options of how to create the fauna that spawn in a new game
    /// </summary>
    public enum WorldCreaturesOption
    {
        Initialise_Blank_Slate, Initialise_Random, Initialise_From_Export
    }

    /// <summary>
    /// GameStateMode
    /// An enumeration of different gamemodes
    /// </summary>
    public enum GameStateMode
    {
        MainMenu, NewWorld, LoadWorld, LoadingGame, Options, Game, Paused
    }

    /// <summary>
    /// SelectionMode
    /// An enumeration of modes that can be selected by the creature list
    /// </summary>
    public enum SelectionMode
    {
        Creature, Species, Ecosystem
    }

    /// <summary>
    /// WaterType
    /// An enumeration of the types of water within the environment
    /// </summary>
    public enum WaterType
    {
        None, Freshwater, Saltwater
    }
}
