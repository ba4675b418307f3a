using System.Resources;

namespace Elder.Resources
{
    /// <summary>
    /// The engine's embedded content (compiled effects, fonts, textures and sounds).
    /// </summary>
    public static class EmbeddedResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManagerInstance
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("Elder.Resources.EmbeddedResources", typeof(EmbeddedResources).Assembly);
                return resourceManager;
            }
        }
    }
}
