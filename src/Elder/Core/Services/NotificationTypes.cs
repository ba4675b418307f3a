/*
 * Lists where a notification is placed and what kind of notification it is.
 */
namespace Elder.Core.Services
{
    /// <summary>
    /// The positions form a 3 by 3 grid, where the value is row times 3 plus column, for example
    /// BottomRight = 2 × 3 + 2 = 8.
    /// </summary>
    public enum NotificationPosition : int
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        CenterLeft = 3,
        Center = 4,
        CenterRight = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
    }

    public enum NotificationType : int
    {
        /// <summary>
        /// Unknown is 0, so a default value is an untyped notification.
        /// </summary>
        Unknown = 0,
        Profile = 1,
        MediaLibrary = 2,
        Controller = 3,
        Achievement = 4,
        Error = 5,
        Warning = 6,
        Information = 7,
        ElderCore = 8,
        ElderLicense = 9,
        GameThumbnail = 10,
    }
}
