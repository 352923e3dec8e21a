/*
 * Declares shared types: camera modes, the behaviour icons a creature can show, and a save/load
 * contract whose implementers write themselves with an XmlWriter and read themselves back from an
 * XmlNode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE
{
    public enum CameraType
    {
        FPS, Orbit, RTS, RoverChase
    }

    public enum BehaviorSprite
    {
        Goto, HerbivoreEat, CarnivoreEat, Attack, Mate, Ignore, Flee, Play, Dead, Wander, Sleep, Dying,
        Graze, Browse, Scavenge, Hunt, ApproachMate, Cold, Hot, SniffAir, Scan
    }

    public interface ISaveLoadable
    {
        void Save(System.Xml.XmlWriter writer);
        void Load(System.Xml.XmlNode node);
    }
}
