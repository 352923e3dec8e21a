// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Media): written from the game's calls; silent: a song "plays" for its duration in real time.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song
    {
        internal Song(TimeSpan duration) { Duration = duration; }
        public TimeSpan Duration { get; private set; }
    }

    public static class MediaPlayer
    {
        private static Song song;
        private static readonly Stopwatch playTime = new Stopwatch();

        public static float Volume { get; set; }

        public static MediaState State
        {
            get { return song != null && playTime.Elapsed < song.Duration ? MediaState.Playing : MediaState.Stopped; }
        }

        public static void Play(Song song)
        {
            MediaPlayer.song = song;
            playTime.Restart();
        }
    }
}
