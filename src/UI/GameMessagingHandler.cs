/*
 * Shows a stack of text messages above the control's position, each fading in and out within
 * fifteen seconds of its birth on the TotalSeconds clock, which the caller must keep current.
 * AddMessage places each message one text height plus 5 pixels above the last. Draw renders a
 * shadowed, tinted copy of each message, drops expired ones, and slides the stack down 3 pixels
 * per call until it catches up with the oldest message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.UI
{
    // The GameMessageHandler class is responsible for managing the list of messages and the integrity of this list.
    public class GameMessagingHandler : Control
    {
        List<GameMessage> messages = new List<GameMessage>();
        SpriteBatch spriteBatch;
        SpriteFont genericFont, boldFont;

        float messageHeight = 0;
        float scrollHeight = 0;

        public float TotalSeconds { get; set; }

        public void AddMessage(string text)
        {
            AddMessage(text, false);
        }

        public void AddMessage(string text, bool bold)
        {
            AddMessage(text, bold, Vector3.One);
        }

        public void AddMessage(string text, bool bold, Vector3 fontColour)
        {
            // This offset only ever grows, and it is measured with the generic font even for bold
            // messages.
            messageHeight += genericFont.MeasureString(text).Y + 5;
            messages.Add(new GameMessage(text, fontColour, TotalSeconds, messageHeight, bold ? boldFont : genericFont));
        }

        public GameMessagingHandler(SpriteBatch spriteBatch, SpriteFont genericFont, SpriteFont boldFont)
        {
            this.spriteBatch = spriteBatch;
            this.genericFont = genericFont;
            this.boldFont = boldFont;
        }

        public override void Draw()
        {
            for (int i = 0; i < messages.Count; ++i)
            {
                GameMessage msg = messages[i];

                Vector2 position = Position - Vector2.UnitY * msg.MessageHeight;
                position.X = (int)position.X;
                position.Y = (int)(position.Y + scrollHeight);

                // Runs from 1 at birth to 0 after 15 seconds; sizeAlpha reaches 1 after one second
                // and alpha stays 1 until 12.5 seconds, so text fades in over 1 second and out
                // over the last 2.5.
                float targetAlpha = 1 - (TotalSeconds - msg.BirthTime) / 15f;

                float sizeAlpha = MathHelper.Clamp((1 - targetAlpha) * 15, 0, 1);
                float alpha = MathHelper.Clamp(targetAlpha * 6, 0, 1);

                // Text slides down from 10 pixels above while fading in, and sinks up to 30 pixels
                // while fading out.
                position.Y -= (1 - sizeAlpha) * 10;
                position.Y += (1 - alpha) * 30;

                spriteBatch.DrawString(msg.Font, msg.Text, position + Vector2.One, new Color(0, 0, 0, Math.Min(sizeAlpha, alpha)));
                spriteBatch.DrawString(msg.Font, msg.Text, position, new Color(new Vector4(msg.Colour, Math.Min(sizeAlpha, alpha))));

                if (targetAlpha <= 0)
                {
                    messages.Remove(msg);
                    // Removal shifts later messages down one index, so i steps back to visit the
                    // message that took this slot.
                    --i;
                }
            }

            // Once all messages are gone, the scroll jumps to the running offset so the next
            // message appears at the base position.
            if (messages.Count > 0)
            {
                if (messages[0].MessageHeight > scrollHeight)
                    scrollHeight += 3;
            }
            else
                scrollHeight = messageHeight;
        }
    }
}
