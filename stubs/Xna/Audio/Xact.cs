// Part of the XNA 3.1 stand-in (stubs/Xna): XACT audio (AudioEngine, WaveBank, SoundBank, Cue, AudioCategory).
// Silent: the project files are not read (the audio files are missing); each object keeps its state.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// XNA also defines AsAuthored, which lets a sound finish as authored; this stub defines only
    /// Immediate.
    /// </summary>
    public enum AudioStopOptions { Immediate = 1 }

    public class AudioEngine : IDisposable
    {
        internal readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>(StringComparer.Ordinal);

        public AudioEngine(string settingsFile)
        {
            if (string.IsNullOrEmpty(settingsFile)) throw new ArgumentNullException(nameof(settingsFile));
            SettingsFile = settingsFile;
        }

        internal string SettingsFile { get; }

        public bool IsDisposed { get; private set; }

        public event EventHandler Disposing;

        public AudioCategory GetCategory(string name)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(AudioEngine));
            if (name == null) throw new ArgumentNullException(nameof(name));
            lock (CategoryVolumes)
                if (!CategoryVolumes.ContainsKey(name)) CategoryVolumes[name] = 1f;
            return new AudioCategory(this, name);
        }

        public void Update()
        {
            // Only the disposal check is made. XNA's Update does the engine's periodic work, and
            // with no sound loaded there is nothing for it to do here.
            if (IsDisposed) throw new ObjectDisposedException(nameof(AudioEngine));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            IsDisposed = true;
            if (disposing) Disposing?.Invoke(this, EventArgs.Empty);
        }
    }

    // A handle on one category of one engine; the engine keeps the volume.
    public struct AudioCategory : IEquatable<AudioCategory>
    {
        readonly AudioEngine engine;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            Name = name;
        }

        public string Name { get; }

        // Stand-in only (XNA has no getter): the volume last set, 1 until then.
        public float Volume
        {
            get
            {
                if (engine == null) return 1f;
                lock (engine.CategoryVolumes) return engine.CategoryVolumes.TryGetValue(Name, out float v) ? v : 1f;
            }
        }

        public void SetVolume(float volume)
        {
            if (volume < 0f) throw new ArgumentOutOfRangeException(nameof(volume));
            if (engine == null) return;
            lock (engine.CategoryVolumes) engine.CategoryVolumes[Name] = volume;
        }

        public bool Equals(AudioCategory other) => engine == other.engine && Name == other.Name;
        public override bool Equals(object obj) => obj is AudioCategory other && Equals(other);
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
        public override string ToString() => Name;
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (audioEngine == null) throw new ArgumentNullException(nameof(audioEngine));
            if (string.IsNullOrEmpty(nonStreamingWaveBankFilename)) throw new ArgumentNullException(nameof(nonStreamingWaveBankFilename));
        }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }
    }

    public class SoundBank : IDisposable
    {
        readonly AudioEngine engine;
        readonly List<Cue> cues = new List<Cue>();

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            engine = audioEngine ?? throw new ArgumentNullException(nameof(audioEngine));
            if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException(nameof(filename));
        }

        public bool IsDisposed { get; private set; }

        // Every name gives a cue (the bank's cue list is not read).
        public Cue GetCue(string name)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(SoundBank));
            if (name == null) throw new ArgumentNullException(nameof(name));
            var cue = new Cue(name, this);
            lock (cues) cues.Add(cue);
            return cue;
        }

        internal void Forget(Cue cue)
        {
            lock (cues) cues.Remove(cue);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Cue[] all;
            lock (cues) { all = cues.ToArray(); cues.Clear(); }
            foreach (Cue c in all) c.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    // Silent cue: prepared when made, playing after Play until stopped (there is no sound to end).
    public sealed class Cue : IDisposable
    {
        enum CueState { Prepared, Playing, Paused, Stopped }

        readonly SoundBank bank;
        readonly Dictionary<string, float> variables = new Dictionary<string, float>(StringComparer.Ordinal);
        CueState state = CueState.Prepared;

        internal Cue(string name, SoundBank bank)
        {
            Name = name;
            this.bank = bank;
        }

        public string Name { get; }
        public bool IsStopped => state == CueState.Stopped;
        public bool IsDisposed { get; private set; }

        public event EventHandler Disposing;

        public void Play()
        {
            Check();
            if (state != CueState.Prepared) throw new InvalidOperationException("A cue can be played only once.");
            state = CueState.Playing;
        }

        public void Pause()
        {
            Check();
            if (state == CueState.Playing) state = CueState.Paused;
        }

        public void Resume()
        {
            Check();
            if (state == CueState.Paused) state = CueState.Playing;
        }

        public void Stop(AudioStopOptions options)
        {
            Check();
            // The options are ignored, and the cue always stops at once. In XNA, AsAuthored would
            // let the sound end as authored.
            state = CueState.Stopped;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            Check();
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (emitter == null) throw new ArgumentNullException(nameof(emitter));
            // Only the listener-to-emitter distance is worked out, and it goes into a variable
            // that nothing in this stub reads back. XNA's Apply3D also sets the cue's other 3D
            // variables.
            variables["Distance"] = Vector3.Distance(listener.Position, emitter.Position);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            Disposing?.Invoke(this, EventArgs.Empty);
            state = CueState.Stopped;
            IsDisposed = true;
            bank?.Forget(this);
        }

        void Check()
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(Cue));
        }
    }
}
