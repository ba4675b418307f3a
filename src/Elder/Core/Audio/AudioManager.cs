/*
 * Wraps an XACT audio engine, wave bank and sound bank in a game component that plays 2D sounds,
 * positioned 3D sounds and one music cue by name. Every cue it starts is tracked: 2D cues in one
 * list, 3D cues with their emitter source in another, and music in its own field. Each Update
 * disposes stopped cues, re-applies listener and emitter data to the 3D cues still playing, and
 * then updates the engine. Initialize must run first, since the Play methods return early while
 * the sound bank is null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using App.Security;

namespace Elder.Core.Audio {
    public partial class AudioManager : GameComponent {
        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;
        private Cue music;
        private List<Cue> sounds = new List<Cue>();
        /// <summary>
        /// Live 3D cues, each paired with the object whose position, orientation and velocity it
        /// follows every frame.
        /// </summary>
        private List<CueEntry> sounds3D = new List<CueEntry>();
        /// <summary>
        /// Entries taken out of sounds3D once their cue has stopped; Play3D pops one before it
        /// allocates a new entry.
        /// </summary>
        private Stack<CueEntry> soundPool = new Stack<CueEntry>();
        /// <summary>
        /// One emitter is shared by every 3D cue: Apply3D overwrites its four properties before
        /// each Cue.Apply3D call.
        /// </summary>
        private AudioEmitter emitter = new AudioEmitter();
        /// <summary>
        /// Set only from inside the assembly; while it is null, Update neither refreshes nor
        /// releases 3D cues.
        /// </summary>
        private AudioListener listener;

        public AudioManager(Game game) : base(game) {
        }

        public AudioListener Listener { 
            get => this.listener; 
            internal set => this.listener = value; 
        }

        /// <summary>
        /// Returns null when the sound bank is not loaded; otherwise the cue stays in sounds until
        /// Update finds it stopped and disposes it.
        /// </summary>
        public Cue Play2D(string name) {
            if(this.soundBank == null) return null;
            Cue cue = this.soundBank.GetCue(name);
            cue.Play();
            this.sounds.Add(cue);
            return cue;
        }

        public Cue Play3D(string name, IAudioEmitter emitter) {
            CueEntry item;

            if(this.soundBank == null) return null;

            // A pooled entry is reused; its old cue was disposed in Update, and both fields are
            // overwritten below.
            if(this.soundPool.Count > 0) {
                item = this.soundPool.Pop();
            }
            else {
                item = new CueEntry();
            }
            
            item.Cue = this.soundBank.GetCue(name);
            item.Emitter = emitter;
            
            // 3D settings are applied before Play, so the cue starts with the emitter's position
            // relative to the listener.
            this.Apply3D(item);
            item.Cue.Play();
            this.sounds3D.Add(item);
            
            return item.Cue;
        }

        private void Apply3D(CueEntry entry) {
            this.emitter.Position = entry.Emitter.SoundPosition;
            this.emitter.Forward = entry.Emitter.SoundForward;
            this.emitter.Up = entry.Emitter.SoundUp;
            this.emitter.Velocity = entry.Emitter.SoundVelocity;
            
            entry.Cue.Apply3D(this.listener, this.emitter);
        }

        public void PlayMusic(string name) {
            if(this.soundBank == null) return;

            // Only one music cue exists at a time: the previous one is disposed, not just stopped,
            // before the new cue is fetched.
            if(this.music != null) {
                this.music.Dispose();
                this.music = null;
            }
            
            this.music = this.soundBank.GetCue(name);
            this.music.Play();
        }

        public void PauseMusic() {
            if(this.music != null) this.music.Pause();
        }

        public void ResumeMusic() {
            if(this.music != null) this.music.Resume();
        }

        /// <summary>
        /// Stops with Immediate; the overload below passes other options, such as AsAuthored,
        /// through.
        /// </summary>
        public void StopAll() {
            this.StopMusic(AudioStopOptions.Immediate);
            this.StopSounds(AudioStopOptions.Immediate);
        }

        public void StopAll(AudioStopOptions options) {
            this.StopMusic(options);
            this.StopSounds(options);
        }

        public void StopMusic() => this.StopMusic(AudioStopOptions.Immediate);

        public void StopMusic(AudioStopOptions options) {
            if(this.music != null) this.music.Stop(options);
        }

        public void StopSounds() => this.StopSounds(AudioStopOptions.Immediate);

        /// <summary>
        /// Stopped cues stay in their lists; Update disposes and removes them on its next pass.
        /// </summary>
        public void StopSounds(AudioStopOptions options) {
            for(int i = 0; i < this.sounds.Count; i++) {
                this.sounds[i].Stop(options);
            }
            
            for(int i = 0; i < this.sounds3D.Count; i++) {
                this.sounds3D[i].Cue.Stop(options);
            }
        }

        /// <summary>
        /// Percent scale: 50 becomes 0.5f, because dividing by 100f avoids integer division.
        /// </summary>
        public bool SetVolume(string name, int value) => this.SetVolume(name, value / 100f);

        /// <summary>
        /// Any exception from the lookup or from SetVolume, including one caused by a null engine,
        /// yields false instead of propagating.
        /// </summary>
        public bool SetVolume(string name, float value) {
            try {
                this.audioEngine.GetCategory(name).SetVolume(value);
            }
            catch {
                return false;
            }
            
            return true;
        }

        public override void Initialize() {
            try {
                // Any failure here is swallowed, which can leave the engine or banks null, and the
                // game runs silent: Update checks the engine, the Play methods the sound bank.
                this.audioEngine = new AudioEngine(StringDecryptor.DecryptString2(11656));
                
                this.waveBank = new WaveBank(this.audioEngine, StringDecryptor.DecryptString2(11660));
                this.soundBank = new SoundBank(this.audioEngine, StringDecryptor.DecryptString2(11664));
            }
            catch(Exception) {}
            
            base.Initialize();
        }

        /// <summary>
        /// The banks are disposed before the engine they were created from, and base.Dispose runs
        /// even if one of these calls throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if(disposing) {
                    if(this.soundBank != null) {
                        this.soundBank.Dispose();
                    }
                    
                    if(this.waveBank != null) {
                        this.waveBank.Dispose();
                    }
                    
                    if(this.audioEngine != null) {
                        this.audioEngine.Dispose();
                    }
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }

        public override void Update(GameTime gameTime) {
            if(this.audioEngine == null) {
                base.Update(gameTime);
                return;
            }

            if(this.music != null) {
                if(this.music.IsStopped) {
                    this.music.Dispose();
                    this.music = null;
                }
            }
            
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // cue into slot i.
            int i = 0;
            
            while(i < this.sounds.Count) {
                if(this.sounds[i].IsStopped) {
                    this.sounds[i].Dispose();
                    this.sounds.RemoveAt(i);
                }
                else {
                    i += 1;
                }
            }
            
            i = 0;

            // With no listener, 3D cues are neither updated nor cleaned up, so stopped ones stay
            // in sounds3D until a listener is set.
            if(this.listener != null) {
                while(i < this.sounds3D.Count) {
                    CueEntry item = this.sounds3D[i];
                    
                    if(item.Cue.IsStopped) {
                        item.Cue.Dispose();
                        this.sounds3D.RemoveAt(i);
                        // The entry goes back to the pool for Play3D; its Cue field still refers
                        // to the disposed cue until the entry is reused.
                        this.soundPool.Push(item);
                    }
                    else {
                        this.Apply3D(item);
                        i += 1;
                    }
                }
            }
            
            // The engine is updated after all cues have been adjusted, so this frame's 3D settings
            // take effect.
            this.audioEngine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Pairs a cue with its emitter source; as a struct, it is copied as it moves into and out
        /// of the list and the pool.
        /// </summary>
        private struct CueEntry {
            public Cue Cue;
            public IAudioEmitter Emitter;

            public CueEntry(Cue cue, IAudioEmitter emitter) {
                this.Cue = cue;
                this.Emitter = emitter;
            }
        }
    }
}
