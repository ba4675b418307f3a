namespace Elder.Resources
{
    /// <summary>
    /// The engine's resource strings; each is its own key.
    /// </summary>
    public static class EngineResources
    {
        public const string ERR_NOTIF_INIT = "ERR_NOTIF_INIT";
    }
}
