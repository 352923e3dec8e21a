/*
 * Keeps the keyboard state of this frame and of the frame before, so each key can report whether
 * it is held, was just pressed or was just released. Update must be called once per frame with the
 * new state; each call moves the current state into the previous one. The indexer hands out one
 * ListenedKey per key, made on first request and cached, and each reads the listener's two states
 * live.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE
{
    /// <summary>
    /// Keeps this frame's and last frame's keyboard state, so a key can be asked whether it
    /// went down or came up in this frame.
    /// </summary>
    public class KeyboardListener
    {
        private KeyboardState keyboardState;
        private KeyboardState oldKeyboardState;
        private Dictionary<Keys, ListenedKey> keys = new Dictionary<Keys, ListenedKey>();

        public KeyboardState KeyboardState { get { return keyboardState; } }

        /// <summary>
        /// The same ListenedKey instance is returned for a key on every call, so callers may keep
        /// it.
        /// </summary>
        public ListenedKey this[Keys key]
        {
            get
            {
                ListenedKey listenedKey;
                if (!keys.TryGetValue(key, out listenedKey))
                {
                    listenedKey = new ListenedKey(this, key);
                    keys.Add(key, listenedKey);
                }
                return listenedKey;
            }
        }

        public void Update(KeyboardState state)
        {
            // Calling Update twice in one frame makes both states equal, so no key reads as being
            // pressed or released.
            oldKeyboardState = keyboardState;
            keyboardState = state;
        }

        public class ListenedKey
        {
            private KeyboardListener listener;
            private Keys key;

            internal ListenedKey(KeyboardListener listener, Keys key)
            {
                this.listener = listener;
                this.key = key;
            }

            public bool IsDown { get { return listener.keyboardState.IsKeyDown(key); } }
            /// <summary>
            /// A key down in both frames gives IsDown true but BeingPressed false.
            /// </summary>
            public bool BeingPressed { get { return IsDown && !listener.oldKeyboardState.IsKeyDown(key); } }
            public bool BeingReleased { get { return !IsDown && listener.oldKeyboardState.IsKeyDown(key); } }
        }
    }
}
