/*
 * Loads three songs and plays them in a cycle; each Play call reapplies the volume and starts the
 * next song when nothing is playing. LoadContent must run first, since the modulo divides by the
 * playlist count.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE
{
    /// <summary>
    /// Background music: plays the tracks in turn at the profile's music volume.
    /// </summary>
    public class MusicPlayer
    {
        private List<Song> playlist = new List<Song>();
        private int currentTrack = -1;

        public void LoadContent(ContentManager content)
        {
            for (int i = 1; i <= 3; i++)
                playlist.Add(content.Load<Song>(@"Music\Track" + i));
        }

        public void Play(Game1 game, GameTime gameTime)
        {
            MediaPlayer.Volume = ProfileOptions.MusicVolume;
            if (MediaPlayer.State != MediaState.Playing)
            {
                // Starting from -1, the first call picks track 0; after the last track it wraps
                // back to 0.
                currentTrack = (currentTrack + 1) % playlist.Count;
                MediaPlayer.Play(playlist[currentTrack]);
            }
        }
    }
}
