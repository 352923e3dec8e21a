using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// The player's rovers. The rover the chase camera follows is driven from the keyboard, as
    /// ProfileOptions.directRoverControl says ("Direct": W/S drive and reverse, A/D steer;
    /// "Indirect": W drives where the camera looks; "None": the AI keeps driving it); every other
    /// rover is driven by its AI.
    /// </summary>
    public class RoverList : List<Rover>
    {
        public void Update(World world, CreatureList creatureList, KeyboardListener keyboard, GameCamera cCamera, int selectedRoverIndex)
        {
            for (int i = 0; i < Count; i++)
            {
                Rover rover = this[i];

                if (i == selectedRoverIndex && cCamera.cameraType == CameraType.RoverChase && ProfileOptions.directRoverControl != "None")
                {
                    bool drive = keyboard[Keys.W].IsDown || keyboard[Keys.Up].IsDown;
                    bool reverse = keyboard[Keys.S].IsDown || keyboard[Keys.Down].IsDown;
                    bool turnRight = keyboard[Keys.D].IsDown || keyboard[Keys.Right].IsDown;
                    bool turnLeft = keyboard[Keys.A].IsDown || keyboard[Keys.Left].IsDown;

                    if (ProfileOptions.directRoverControl == "Direct")
                        rover.AcceptInput(drive, reverse, turnRight, turnLeft);
                    else
                        rover.AcceptIndirectInput(drive, reverse, turnRight, turnLeft, cCamera.cameraDirection);
                }
                else
                {
                    rover.AI.Update(world, creatureList);
                }

                rover.Update(world, this);
            }
        }
    }
}
