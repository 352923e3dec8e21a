using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// The climate devices in the world. BuildDevice starts placing one: it follows the cursor over
    /// the ground until a click sets it down, and Escape drops it. Enumerating the list gives only
    /// the devices set down.
    /// </summary>
    public class ClimateDeviceList : IEnumerable<ClimateDevice>
    {
        List<ClimateDevice> devices = new List<ClimateDevice>();

        DeviceInputState inputState = DeviceInputState.None;
        ClimateDevice deviceBeingPlaced;
        ContentManager content;

        public void LoadContent(ContentManager Content)
        {
            content = Content;
        }

        /// <summary>
        /// Starts placing a new device pushing its climate towards climateTarget; one already
        /// being placed is dropped.
        /// </summary>
        public void BuildDevice(ClimateDeviceType type, float climateTarget)
        {
            deviceBeingPlaced = new ClimateDevice();
            deviceBeingPlaced.LoadContent(content);
            deviceBeingPlaced.Initialise(type, climateTarget);
            inputState = DeviceInputState.Placing;
        }

        public bool Remove(ClimateDevice device)
        {
            return devices.Remove(device);
        }

        public void Update(ClimateSystem climate, GraphicsDevice device, KeyboardListener keyboard, GameMouse gMouse, Ray cursorRay, QuadTerrain terrain, GameCamera cCamera, World world, float gameSpeedMultiplier)
        {
            if (inputState == DeviceInputState.Placing)
            {
                if (keyboard[Keys.Escape].BeingPressed)
                {
                        deviceBeingPlaced = null;
                    inputState = DeviceInputState.None;
                }
                else
                {
                    float? distance = terrain.GetIntersection(cursorRay);
                    if (distance != null)
                    {
                        deviceBeingPlaced._position = cursorRay.Position + Vector3.Normalize(cursorRay.Direction) * (float)distance;

                        // A fresh click on the world, not on the interface.
                        if (gMouse.leftButtonDown && !gMouse.leftButtonWasDown && UIManager.ActiveFocus == null)
                        {
                            devices.Add(deviceBeingPlaced);
                            deviceBeingPlaced = null;
                            inputState = DeviceInputState.None;
                        }
                    }
                }
            }

            foreach (ClimateDevice climateDevice in devices)
                climateDevice.Update(world, climate, gameSpeedMultiplier);
        }

        public void Draw(GameCamera cCamera, Vector3 sunlightVector, Vector3 fogColour)
        {
            foreach (ClimateDevice climateDevice in devices)
                climateDevice.Draw(cCamera, sunlightVector, fogColour);

            if (deviceBeingPlaced != null)
                deviceBeingPlaced.Draw(cCamera, sunlightVector, fogColour);
        }

        /// <summary>
        /// Empties the list for a new world and drops any device being placed.
        /// </summary>
        public void Clear()
        {
            devices.Clear();
            deviceBeingPlaced = null;
            inputState = DeviceInputState.None;
        }

        /// <summary>
        /// One "ClimateDevices" element holding each device's own element.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("ClimateDevices");
            foreach (ClimateDevice climateDevice in devices)
                climateDevice.Save(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the devices with the saved ones.
        /// </summary>
        public void Load(XmlNode node, GraphicsDevice device, QuadTerrain terrain)
        {
            Clear();
            foreach (XmlNode deviceNode in node.ChildNodes)
            {
                ClimateDevice climateDevice = new ClimateDevice();
                climateDevice.LoadContent(content);
                climateDevice.Load(deviceNode);
                devices.Add(climateDevice);
            }
        }

        public IEnumerator<ClimateDevice> GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
