// Stand-in for XNA 3.1 (SoundEffectInstance): written from the game's calls; silent, but keeps its play state and settings.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Silently tracks play state and settings; unlike XNA, a sound stays Playing until Stop, never
    /// ending by itself.
    /// </summary>
    public class SoundEffectInstance
    {
        internal SoundEffectInstance()
        {
            State = SoundState.Stopped;
            Volume = 1f;
        }

        public SoundState State { get; private set; }
        public bool IsLooped { get; set; }
        public float Volume { get; set; }
        public float Pitch { get; set; }
        public float Pan { get; set; }

        public void Play()
        {
            State = SoundState.Playing;
        }

        public void Pause()
        {
            if (State == SoundState.Playing) State = SoundState.Paused;
        }

        public void Resume()
        {
            if (State == SoundState.Paused) State = SoundState.Playing;
        }

        public void Stop()
        {
            State = SoundState.Stopped;
        }

        public void Stop(bool immediate)
        {
            State = SoundState.Stopped;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }
}
