// Stand-in for XNA 3.1 (Game): written from the game's calls; opens a real Windows Forms form and runs a fixed 60 Hz Update/Draw loop on it.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        // 1/60 s, to the nearest tick.
        static readonly TimeSpan step = TimeSpan.FromTicks(166667);
        readonly GameForm form;
        bool exiting, isMouseVisible, cursorHidden, contentLoaded;

        public Game()
        {
            form = new GameForm();
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
            form.MaximizeBox = false;
            // The handle is made now, before Run: the game takes the form from Window.Handle in Initialize.
            IntPtr handle = form.Handle;
            form.FormClosed += delegate { exiting = true; };
            Input.Mouse.Attach(form);
            Input.Keyboard.Attach(form);
            Window = new GameWindow(form);
            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
        }

        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }
        internal Form Form { get { return form; } }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public bool IsMouseVisible
        {
            get { return isMouseVisible; }
            set { isMouseVisible = value; if (form.Visible) ApplyMouseVisible(); }
        }

        // Cursor.Hide/Show count per thread, so the cursor is hidden or shown once per change.
        void ApplyMouseVisible()
        {
            if (isMouseVisible != cursorHidden) return;
            if (isMouseVisible) Cursor.Show(); else Cursor.Hide();
            cursorHidden = !isMouseVisible;
        }

        public void Run()
        {
            if (GraphicsDevice == null) throw new InvalidOperationException("Run needs a GraphicsDeviceManager.");
            form.Show();
            form.Activate();
            ApplyMouseVisible();
            Stopwatch clock = Stopwatch.StartNew();
            Initialize();
            TimeSpan next = clock.Elapsed, lastReal = next, gameTotal = TimeSpan.Zero;
            while (!exiting)
            {
                Application.DoEvents();
                if (exiting) break;
                TimeSpan now = clock.Elapsed;
                if (now < next)
                {
                    Thread.Sleep(1);
                    continue;
                }
                // One Update and one Draw per tick, each stepping game time by 1/60 s; a tick more
                // than a step late is not made up, so game time then falls behind real time.
                next += step;
                if (next <= now) next = now + step;
                gameTotal += step;
                GameTime gameTime = new GameTime(now, now - lastReal, gameTotal, step);
                lastReal = now;
                Update(gameTime);
                if (!exiting) Draw(gameTime);
            }
        }

        public void Exit()
        {
            exiting = true;
            form.Close();
        }

        protected virtual void Initialize()
        {
            LoadContent();
            contentLoaded = true;
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            if (contentLoaded) UnloadContent();
            contentLoaded = false;
            Content.Unload();
            form.Dispose();
        }

        // Every key goes to KeyDown/KeyUp: none is taken for dialog navigation (Tab, arrows).
        class GameForm : Form
        {
            protected override bool IsInputKey(Keys keyData)
            {
                return true;
            }
        }
    }
}
