// Part of the XNA 3.1 stand-in (stubs/Xna): ContentManager, which loads <RootDirectory>/<asset>.xnb.
//
// A project type is read by its ContentTypeReader<T> (found in the loaded assemblies) over the file's
// plain bytes (see ContentReader). XNA's own asset types (textures, effects, fonts, models, sound
// effects) cannot be read from a file here: they come back as blank placeholders, as the art is missing;
// a Model file is read in the stand-in's plain format (see ModelReader).
// An XmlDocument asset is the XML text itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly List<IDisposable> disposables = new List<IDisposable>();
        string rootDirectory = string.Empty;
        bool disposed;

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; }

        public string RootDirectory
        {
            get => rootDirectory;
            set => rootDirectory = value ?? throw new ArgumentNullException(nameof(value));
        }

        public virtual T Load<T>(string assetName)
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            if (string.IsNullOrEmpty(assetName)) throw new ArgumentNullException(nameof(assetName));
            string key = Normalize(assetName);
            if (loaded.TryGetValue(key, out object cached))
            {
                if (cached is T hit) return hit;
                throw new ContentLoadException("Asset '" + key + "' was already loaded as " + cached.GetType().Name + ", not " + typeof(T).Name + ".");
            }
            T asset = ReadAsset<T>(key, d => disposables.Add(d));
            loaded[key] = asset;
            return asset;
        }

        public virtual void Unload()
        {
            foreach (IDisposable d in disposables.Distinct().ToArray()) d.Dispose();
            disposables.Clear();
            loaded.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing) Unload();
            disposed = true;
        }

        // Missing file: ContentLoadException with a FileNotFoundException inside.
        protected virtual Stream OpenStream(string assetName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory, assetName + ".xnb");
            if (!File.Exists(path))
                throw new ContentLoadException("Asset file not found: " + path, new FileNotFoundException("Asset file not found.", path));
            try { return File.OpenRead(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ContentLoadException("Asset file cannot be opened: " + path, e);
            }
        }

        protected T ReadAsset<T>(string assetName, Action<IDisposable> recordDisposableObject)
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            string name = Normalize(assetName);
            Stream stream;
            try { stream = OpenStream(name); }
            catch (ContentLoadException e) when (e.InnerException is FileNotFoundException)
            {
                // When the file is missing, a blank placeholder is returned for any type that
                // SoundEffect or PlaceholderAssets can stand in for. XNA throws
                // ContentLoadException for every missing asset; here that happens only when no
                // placeholder can be made.
                object blank = CreatePlaceholder(typeof(T), name);
                if (blank == null) throw;
                if (blank is IDisposable bd) recordDisposableObject?.Invoke(bd);
                return (T)blank;
            }
            using (stream)
            using (var input = new ContentReader(this, stream, name, recordDisposableObject))
            {
                object result;
                // The reader is chosen by the requested type T and run over the file's bytes from
                // the start. XNA instead checks the XNB header and takes its type readers from the
                // list written in the file.
                ContentTypeReader reader = FindReader(typeof(T));
                try
                {
                    if (reader != null) result = reader.Read(input, null);
                    else if (typeof(T) == typeof(Model)) result = ModelReader.Read(input);
                    else if (typeof(T) == typeof(XmlDocument))
                    {
                        var doc = new XmlDocument();
                        doc.Load(stream);
                        result = doc;
                    }
                    else if ((result = CreatePlaceholder(typeof(T), name)) == null)
                        return input.ReadRawObject<T>();  // primitives and math types; otherwise throws
                }
                catch (Exception e) when (e is EndOfStreamException || e is IOException || e is XmlException)
                {
                    throw new ContentLoadException("Asset '" + name + "' cannot be read as " + typeof(T).Name + ".", e);
                }
                if (result is IDisposable d) recordDisposableObject?.Invoke(d);
                return (T)result;
            }
        }

        internal static string Normalize(string assetName) => assetName.Replace('\\', '/').Trim();

        object CreatePlaceholder(Type type, string name)
        {
            if (type == typeof(SoundEffect)) return new SoundEffect(name);
            var service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            return PlaceholderAssets.Create(type, service?.GraphicsDevice);
        }

        // ContentTypeReader<T> subclasses of the loaded assemblies that reference this one, by target type.
        static readonly object readerGate = new object();
        static readonly Dictionary<Type, ContentTypeReader> readers = new Dictionary<Type, ContentTypeReader>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        internal static ContentTypeReader FindReader(Type target)
        {
            lock (readerGate)
            {
                if (readers.TryGetValue(target, out ContentTypeReader r)) return r;
                string self = typeof(ContentManager).Assembly.GetName().Name;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!scanned.Add(asm) || asm.IsDynamic) continue;
                    if (!asm.GetReferencedAssemblies().Any(a => a.Name == self)) continue;
                    foreach (Type t in TypesOf(asm))
                    {
                        if (t == null || !t.IsClass || t.IsAbstract || t.ContainsGenericParameters) continue;
                        Type handled = ReaderTarget(t);
                        if (handled == null || readers.ContainsKey(handled)) continue;
                        if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
                        readers[handled] = (ContentTypeReader)Activator.CreateInstance(t, true);
                    }
                }
                return readers.TryGetValue(target, out r) ? r : null;
            }
        }

        static Type ReaderTarget(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ContentTypeReader<>))
                    return b.GetGenericArguments()[0];
            return null;
        }

        static IEnumerable<Type> TypesOf(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types; }
        }
    }
}
