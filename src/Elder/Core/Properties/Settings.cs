using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Elder.Core.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Properties
{
    /// <summary>
    /// The game's settings, kept as an XML file in the storage folder.
    /// </summary>
    public class Settings
    {
        private static readonly string[] cultures = { "nl-NL", "en-US", "fr-FR", "de-DE", "it-IT", "es-ES", "ja-JP", "zh-TW", "zh-CN", "ko-KR", "pt-PT" };

        public int Audio_VolumeSound { get; set; } = 100;
        public int Audio_VolumeMusic { get; set; } = 100;
        public MediaLibraryType Audio_MediaLibraryUsage { get; set; } = MediaLibraryType.Off;
        public int Audio_MediaLibrarySource { get; set; }
        public bool Audio_UseMediaLibraryRepeat { get; set; }
        public bool Audio_UseMediaLibraryShuffle { get; set; }

        public int Graphic_Width { get; set; } = 1280;
        public int Graphic_Height { get; set; } = 720;
        public bool Graphic_UseFullscreen { get; set; }
        public bool Graphic_UseVSync { get; set; } = true;
        public MultiSampleType Graphic_MultiSampleType { get; set; } = MultiSampleType.None;
        public DetailType Graphic_DetailGlobal { get; set; } = DetailType.Medium;
        public DetailType Graphic_DetailShadow { get; set; } = DetailType.Medium;
        public DetailType Graphic_DetailEffect { get; set; } = DetailType.Medium;
        public bool Graphic_UseShadows { get; set; } = true;
        public bool Graphic_UseHighDynamicRange { get; set; }

        public Language General_Language { get; set; } = Language.English;

        /// <summary>
        /// The licence server that LicenseValidator asks; by default the stand-in on this machine.
        /// </summary>
        public string License_ServerUrl { get; set; } = "http://127.0.0.1:47810/";

        /// <summary>
        /// The culture of General_Language.
        /// </summary>
        public CultureInfo Culture
        {
            get { return CultureInfo.GetCultureInfo(cultures[(int)General_Language]); }
        }

        /// <summary>
        /// Reads the settings from the file, or gives the defaults when there is none.
        /// </summary>
        public static Settings Load(string path)
        {
            if (!File.Exists(path))
                return new Settings();
            using (FileStream stream = File.OpenRead(path))
                return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(Settings)).Serialize(stream, this);
        }
    }
}
