// Stand-in for XNA 3.1 (GraphicsDeviceManager): written from the game's calls; makes the stand-in device and sizes the form's client area to the back buffer.
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        readonly Game game;
        GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            SynchronizeWithVerticalRetrace = true;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        // Kept only: nothing is presented, so there is no retrace to wait for.
        public bool SynchronizeWithVerticalRetrace { get; set; }

        // The device is made on first need, so that Initialize can already use it.
        public GraphicsDevice GraphicsDevice
        {
            get
            {
                if (device == null) ApplyChanges();
                return device;
            }
        }

        // Full screen is a borderless window at the screen's origin; the display mode is not changed.
        public void ApplyChanges()
        {
            if (device == null) device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
            else device.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            Form form = game.Form;
            form.FormBorderStyle = IsFullScreen ? FormBorderStyle.None : FormBorderStyle.FixedSingle;
            if (IsFullScreen) form.Location = System.Drawing.Point.Empty;
            form.ClientSize = new System.Drawing.Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }
}
