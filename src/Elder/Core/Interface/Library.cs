namespace Elder.Core.Interface
{
    /// <summary>
    /// Argument keys shared by the widgets.
    /// </summary>
    public static class Library
    {
        public const string Font = "Font";
        public const string Color = "Color";
        public const string TextAlignment = "TextAlignment";
        public const string Items = "Items";
    }
}
