/*
 * Asset names kept as string constants whose values equal their own identifiers, so code refers to
 * each asset through a compiler-checked name instead of repeating the literal. They are plain
 * strings; nothing here loads or checks the assets themselves.
 */
namespace Elder.Resources
{
    /// <summary>
    /// Names of the engine's embedded assets.
    /// </summary>
    public static class EngineAssets
    {
        public const string SMSpriteFont = "SMSpriteFont";
        public const string MSSpriteFont = "MSSpriteFont";
        public const string NotificationBackground = "NotificationBackground";
        public const string IconGeneric = "IconGeneric";
        public const string IconBlankSlate = "IconBlankSlate";
        public const string IconInfo = "IconInfo";
        public const string IconMTMC = "IconMTMC";
        public const string IconSilent = "IconSilent";
        public const string IconNB = "IconNB";
        public const string IconMsgS = "IconMsgS";
        public const string IconVibrate = "IconVibrate";
        public const string Controller = "Controller";
        public const string IconError = "IconError";
        public const string Notification = "Notification";
    }
}
