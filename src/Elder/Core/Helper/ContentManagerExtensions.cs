using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Helper
{
    /// <summary>
    /// ContentManager helpers: a fresh load past the cache, and whether an asset file exists.
    /// </summary>
    public static class ContentManagerExtensions
    {
        /// <summary>
        /// Loads a new instance of the asset, not the cached one (which an owner may have disposed).
        /// </summary>
        public static T Reload<T>(this ContentManager contentManager, string assetName)
        {
            return new ContentManager(contentManager.ServiceProvider, contentManager.RootDirectory).Load<T>(assetName);
        }

        /// <summary>
        /// True when the asset's file, &lt;RootDirectory&gt;/&lt;asset&gt;.xnb, exists.
        /// </summary>
        public static bool FileExists(this ContentManager contentManager, string assetName)
        {
            return File.Exists(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, contentManager.RootDirectory), assetName + ".xnb"));
        }
    }
}
