// Part of the XNA 3.1 stand-in (stubs/Xna): ResourceContentManager, a ContentManager over a ResourceManager's byte[] resources.
using System;
using System.IO;
using System.Resources;

namespace Microsoft.Xna.Framework.Content
{
    public class ResourceContentManager : ContentManager
    {
        readonly ResourceManager resource;

        public ResourceContentManager(IServiceProvider servicesProvider, ResourceManager resource)
            : base(servicesProvider)
        {
            this.resource = resource ?? throw new ArgumentNullException(nameof(resource));
        }

        // An absent resource (or resource set) counts as an absent file.
        protected override Stream OpenStream(string assetName)
        {
            object data;
            try { data = resource.GetObject(assetName); }
            catch (MissingManifestResourceException) { data = null; }
            if (data == null)
                throw new ContentLoadException("Resource not found: " + assetName, new FileNotFoundException("Resource not found.", assetName));
            if (!(data is byte[] bytes))
                throw new ContentLoadException("Resource '" + assetName + "' is not binary data.");
            return new MemoryStream(bytes, false);
        }
    }
}
