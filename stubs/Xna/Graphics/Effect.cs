// Part of the XNA 3.1 stand-in (stubs/Xna): Effect and its parameters, techniques and passes.
// There is no shader: every parameter, technique or pass asked for exists, and parameters keep the value set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        private EffectTechnique currentTechnique;

        internal Effect(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
        }

        public EffectParameterCollection Parameters { get; }
        public EffectTechniqueCollection Techniques { get; }

        // Until one is chosen, the first technique (one named "Default" if none was asked for yet).
        public EffectTechnique CurrentTechnique
        {
            get => currentTechnique ?? (currentTechnique = Techniques.Count > 0 ? Techniques[0] : Techniques["Default"]);
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (!Techniques.Contains(value)) throw new InvalidOperationException("The technique does not belong to this effect.");
                currentTechnique = value;
            }
        }

        public void Begin() => Begin(SaveStateMode.None);
        /// <summary>
        /// In this stub, Begin and End only check for disposal. In XNA, Begin with
        /// SaveStateMode.SaveState saves the device state and End restores it.
        /// </summary>
        public void Begin(SaveStateMode saveStateMode) => ThrowIfDisposed();
        public void End() => ThrowIfDisposed();
    }

    public sealed class EffectParameter
    {
        private object value;

        internal EffectParameter(string name) { Name = name; }

        public string Name { get; }

        public void SetValue(bool value) => this.value = value;
        public void SetValue(int value) => this.value = value;
        public void SetValue(float value) => this.value = value;
        public void SetValue(Vector2 value) => this.value = value;
        public void SetValue(Vector3 value) => this.value = value;
        public void SetValue(Vector4 value) => this.value = value;
        public void SetValue(Matrix value) => this.value = value;
        public void SetValue(Texture value) => this.value = value;
        public void SetValue(float[] value) => this.value = value;
        public void SetValue(Vector2[] value) => this.value = value;

        public float GetValueSingle() => (float)value;
        public float[] GetValueSingleArray(int count) => ((float[])value).Take(count).ToArray();
    }

    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly List<EffectParameter> list = new List<EffectParameter>();
        private readonly Dictionary<string, EffectParameter> byName = new Dictionary<string, EffectParameter>(StringComparer.Ordinal);

        internal EffectParameterCollection() { }

        public EffectParameter this[string name]
        {
            get
            {
                if (name == null) throw new ArgumentNullException(nameof(name));
                // An unknown name adds a new parameter in this stub. XNA's collection returns null
                // for a name the effect does not declare.
                if (!byName.TryGetValue(name, out var p)) { p = new EffectParameter(name); byName.Add(name, p); list.Add(p); }
                return p;
            }
        }

        public IEnumerator<EffectParameter> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection();
        }

        public string Name { get; }
        public EffectPassCollection Passes { get; }
    }

    public sealed class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        private readonly List<EffectTechnique> list = new List<EffectTechnique>();
        private readonly Dictionary<string, EffectTechnique> byName = new Dictionary<string, EffectTechnique>(StringComparer.Ordinal);

        internal EffectTechniqueCollection() { }

        public int Count => list.Count;
        public EffectTechnique this[int index] => list[index];

        public EffectTechnique this[string name]
        {
            get
            {
                if (name == null) throw new ArgumentNullException(nameof(name));
                // As with parameters, an unknown name creates a technique here, where XNA's
                // collection returns null.
                if (!byName.TryGetValue(name, out var t)) { t = new EffectTechnique(name); byName.Add(name, t); list.Add(t); }
                return t;
            }
        }

        internal bool Contains(EffectTechnique technique) => list.Contains(technique);

        public IEnumerator<EffectTechnique> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class EffectPass
    {
        internal EffectPass(string name) { Name = name; }

        public string Name { get; }
        /// <summary>
        /// Both do nothing in this stub. In XNA, Begin applies the pass's shaders and render states
        /// to the device.
        /// </summary>
        public void Begin() { }
        public void End() { }
    }

    // Every technique has at least one pass; asking for a further index adds passes up to it.
    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly List<EffectPass> list = new List<EffectPass>();

        internal EffectPassCollection() { EnsureCount(1); }

        internal void EnsureCount(int count)
        {
            while (list.Count < count) list.Add(new EffectPass("P" + list.Count));
        }

        public EffectPass this[int index]
        {
            get
            {
                if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
                EnsureCount(index + 1);
                return list[index];
            }
        }

        public IEnumerator<EffectPass> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
