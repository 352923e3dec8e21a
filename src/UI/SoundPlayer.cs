using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// This audio player allows you to play static sound effects, play sound effects in 3D, and play looping sound effects.
    /// </summary>
    public class SoundPlayer
    {
        /// <summary>
        /// A dictionary consisting of a key pertaining to a file location and a sound effect loaded into the program.
        /// </summary>
        Dictionary<SFX, SoundEffect> soundEffects = new Dictionary<SFX, SoundEffect>();

        /// <summary>
        /// A dictionary of sound instances; these can be played in 3D, and allow separate properties of sound instances to be modified, which can be useful for ambient sounds and sounds that are triggered by external triggers.
        /// </summary>
        Dictionary<SFX, SoundEffectInstance> loopingInstances = new Dictionary<SFX, SoundEffectInstance>();

        /// <summary>
        /// This loads all static and looping sound effects that were specified.
        /// Non-looping sound effects are loaded at full volume, and looping sound effects also get a sound effect instance with the given starting volume.
        /// </summary>
        /// <param name="Content">Content manager; made available by AssetReader</param>
        public void LoadContent(ContentManager Content)
        {
            // Only the radiation gun is registered as looping, and it starts silent at volume 0,
            // so it is the only key the loop and volume methods can find before any PlayOnce3D or
            // PlayLoop call adds another.
            LoadSoundEffect(Content, SFX.RadiationGun, @"Sound\radiation3b", true, 0f);

            // These UI sounds load through the short overload, so they play at full volume and get
            // no stored instance at first.
            LoadSoundEffect(Content, SFX.UI_Beep, @"UI\Sounds\beep1e");
            LoadSoundEffect(Content, SFX.UI_Click1, @"UI\Sounds\click1e");
            LoadSoundEffect(Content, SFX.UI_Click2, @"UI\Sounds\click2e");
        }

        /// <summary>
        /// Helper method to considerably simplify sound effect loading.
        /// Sound effects are registered to dictionaries depending on whether or not they loop.
        /// </summary>
        /// <param name="Content">Content manager; made available by AssetReader</param>
        /// <param name="key">A pre-determined key to load the sound effect</param>
        /// <param name="file">File location of the sound effect's .xnb file</param>
        void LoadSoundEffect(ContentManager Content, SFX key, string file)
        {
            // Defaults to a non-looping sound at volume 1.
            LoadSoundEffect(Content, key, file, false, 1);
        }

        /// <summary>
        /// Helper method to considerably simplify sound effect loading.
        /// Sound effects are registered to dictionaries depending on whether or not they loop.
        /// </summary>
        /// <param name="Content">Content manager; made available by AssetReader</param>
        /// <param name="key">A pre-determined key to load the sound effect</param>
        /// <param name="file">File location of the sound effect's .xnb file</param>
        /// <param name="loops">If true, also registers a sound effect instance for this sound effect</param>
        /// <param name="startingVolume">Starting volume of the sound effect</param>
        void LoadSoundEffect(ContentManager Content, SFX key, string file, bool loops, float startingVolume)
        {
            // Dictionary.Add throws on a duplicate key, so each SFX can be loaded only once per
            // SoundPlayer.
            SoundEffect sound = Content.Load<SoundEffect>(file);
            soundEffects.Add(key, sound);
            if (loops == true)
            {
                // The instance is created now so that SetVolume, GetLoopState and the other loop
                // methods work on this key before PlayLoop is ever called.
                SoundEffectInstance tempInstance = sound.CreateInstance();
                tempInstance.Volume = startingVolume;
                loopingInstances.Add(key, tempInstance);
            }
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        public void PlayOnce(SFX soundEffect)
        {
            // Throws KeyNotFoundException if the key was never loaded.
            soundEffects[soundEffect].Play();
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="volume">Volume of the sound</param>
        public void PlayOnce(SFX soundEffect, float volume)
        {
            // Pitch and pan are both passed as 0, which in XNA means no pitch change and centred.
            soundEffects[soundEffect].Play(volume, 0, 0);
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="volume">Volume of the sound</param>
        /// <param name="pitch">Playback pitch of the sound</param>
        /// <param name="pan">Panning of the sound</param>
        public void PlayOnce(SFX soundEffect, float volume, float pitch, float pan)
        {
            soundEffects[soundEffect].Play(volume, pitch, pan);
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="listener">A sound listener, consisting of an AudioListener (from XNA) that follows the player's camera</param>
        /// <param name="emitter">A sound emitter, consisting of an AudioEmitter (from XNA) that follows the entity's location in-game</param>
        public void PlayOnce3D(SFX soundEffect, AudioListener listener, AudioEmitter emitter)
        {
            PlayOnce3D(soundEffect, listener, emitter, 1f, 0f, 0f);
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="listener">A sound listener, consisting of an AudioListener (from XNA) that follows the player's camera</param>
        /// <param name="emitter">A sound emitter, consisting of an AudioEmitter (from XNA) that follows the entity's location in-game</param>
        /// <param name="volume">Volume of the sound</param>
        public void PlayOnce3D(SFX soundEffect, AudioListener listener, AudioEmitter emitter, float volume)
        {
            PlayOnce3D(soundEffect, listener, emitter, volume, 0f, 0f);
        }

        /// <summary>
        /// Plays a sound once using the properties of the sound instance, namely volume, panning, and pitch.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="listener">A sound listener, consisting of an AudioListener (from XNA) that follows the player's camera</param>
        /// <param name="emitter">A sound emitter, consisting of an AudioEmitter (from XNA) that follows the entity's location in-game</param>
        /// <param name="volume">Volume of the sound</param>
        /// <param name="pitch">Playback pitch of the sound</param>
        /// <param name="pan">Panning of the sound</param>
        public void PlayOnce3D(SFX soundEffect, AudioListener listener, AudioEmitter emitter, float volume, float pitch, float pan)
        {
            // A fresh instance replaces whatever was stored under this key; a playing loop stored
            // there is stopped first.
            if (loopingInstances.ContainsKey(soundEffect) && loopingInstances[soundEffect].IsLooped) StopLoop(soundEffect);
            loopingInstances[soundEffect] = soundEffects[soundEffect].CreateInstance();
            loopingInstances[soundEffect].Volume = volume;
            loopingInstances[soundEffect].Pitch = pitch;
            loopingInstances[soundEffect].Pan = pan;
            // Apply3D has to run before Play so the first audible frame is already positioned. Pan
            // is set just above, but the 3D calculation decides the final panning.
            loopingInstances[soundEffect].Apply3D(listener, emitter);
            loopingInstances[soundEffect].Play();
        }

        /// <summary>
        /// Plays and loops a sound for as long as StopLoop has not been called; volume, panning, and pitch must be modified in-situ ( <seealso cref="SetVolume(SFX, float)"/> ), externally through the use of the loopingInstances dictionary, or by subsequent calls to PlayLoop() on the same SFX.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        public void PlayLoop(SFX soundEffect)
        {
            PlayLoop(soundEffect, 1f);
        }

        /// <summary>
        /// Plays and loops a sound for as long as StopLoop has not been called; pitch and panning must be modified in-situ externally through the use of the loopingInstances dictionary, or by subsequent calls to PlayLoop() on the same SFX.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to play</param>
        /// <param name="volume">Volume of the sound</param>
        public void PlayLoop(SFX soundEffect, float volume)
        {
            // A new instance is created on each call, so an earlier loop is stopped first.
            if (loopingInstances.ContainsKey(soundEffect) && loopingInstances[soundEffect].IsLooped) StopLoop(soundEffect);
            loopingInstances[soundEffect] = soundEffects[soundEffect].CreateInstance();
            // IsLooped must be set before the first Play; XNA throws if it is changed on an
            // instance that has already played.
            loopingInstances[soundEffect].IsLooped = true;
            loopingInstances[soundEffect].Volume = volume;
            loopingInstances[soundEffect].Play();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that was never looped or played in 3D.
        /// </summary>
        public SoundState GetLoopState(SFX soundEffect)
        {
            return loopingInstances[soundEffect].State;
        }

        public void PauseLoop(SFX soundEffect)
        {
            loopingInstances[soundEffect].Pause();
        }

        public void ResumeLoop(SFX soundEffect)
        {
            loopingInstances[soundEffect].Resume();
        }

        /// <summary>
        /// Stops a looping sound from playing.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to stop</param>
        public void StopLoop(SFX soundEffect)
        {
            loopingInstances[soundEffect].Stop();
        }

        /// <summary>
        /// Stops a looping sound from playing.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key specifying what sound to stop</param>
        /// <param name="immediate">If true, the sound stops immediately; otherwise it stops as authored</param>
        public void StopLoop(SFX soundEffect, bool immediate)
        {
            // Passing false lets the sound finish its authored release; passing true cuts it off
            // at once.
            loopingInstances[soundEffect].Stop(immediate);
        }

        /// <summary>
        /// Sets the volume of a sound instance.
        /// </summary>
        /// <param name="soundEffect">A pre-defined key referring to a looping sound</param>
        /// <param name="volume">The desired volume</param>
        public void SetVolume(SFX soundEffect, float volume)
        {
            // This changes only the stored instance. It has no effect on sounds already started
            // through PlayOnce.
            loopingInstances[soundEffect].Volume = volume;
        }
    }
}
