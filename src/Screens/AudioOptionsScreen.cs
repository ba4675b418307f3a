/*
 * Runs an audio options screen built around one vertical spin list whose rows hold sound volume,
 * music volume, media-library usage, media source, repeat and shuffle. The constructor builds the
 * list from a row-specification string and routes controller and keyboard input to list
 * navigation. Volume changes are written to the settings and the audio manager as soon as a row
 * changes, while the other rows are only stored when the list's confirm callback, ApplySettings,
 * runs. LoadContent seeds the simple rows and arms a flag so that RefreshMediaOptions seeds the
 * usage and source rows on the next enter. Picking a filtered usage opens a selection dialog that
 * is handed a callback which refills the source row from the media manager.
 */
using System;
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Audio;
using Elder.Core.Helper;
using Elder.Core.Interface;
using Elder.Core.Properties;
using Elder.Core.Screen;
using Elder.Core.Thread;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
    internal partial class AudioOptionsScreen : GuiScreen
    {
        /// <summary>
        /// OnOptionChanged's option indices follow the row order in the specification built by the
        /// constructor: 0 is sound volume, 1 is music volume and 2 is usage.
        /// </summary>
        private OptionsSpinList m_listOptions;
        /// <summary>
        /// LoadContent sets this and RefreshMediaOptions clears it. The media rows are therefore
        /// seeded from the stored settings only on the first enter after content loads, and later
        /// enters keep the rows as the user left them.
        /// </summary>
        private bool m_usingMediaLibraryToggle;

        public AudioOptionsScreen(GameBase game) : base(game)
        {
            // These are the value choices shared by the repeat and shuffle rows. Like every value
            // list, the entries are separated by ';'.
            string onOff = GetOnKey() + ";" + GetOffKey();
            // Volumes run in steps of ten. The chosen text is parsed back to an int when it is
            // read, so the stored volume falls in 0..100.
            string volumes = "0;10;20;30;40;50;60;70;80;90;100";
            this.TransitionTimeEnter = this.TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            this.TransitionTypeEnter = this.TransitionTypeExit = TransitionFlags.AlphaFade;
            // Each row is built as "label:values", with values joined by ';' and rows joined by
            // '|'. The media source row starts with only the off entry until a library type
            // refills it. ApplySettings casts the usage row's index straight to MediaLibraryType,
            // so the order off, unfiltered, artist, album, genre, playlist must line up with that
            // enum's numbering.
            this.m_listOptions = new OptionsSpinList("options", new string[] { "Position=10% 20%", "Size=80% 60%", "Orientation=Vertical", "font=Content/Fonts/Default", "Shader=Content/Shaders/List",
                StringDecryptor.DecryptString2(12092) + "=" + GetVolumeSoundKey() + ":" + volumes + "|" + GetVolumeMusicKey() + ":" + volumes + "|"
                + GetSettingKey() + ":" + string.Join(";", new string[] { GetOffKey(), GetUnfilteredKey(), GetArtistKey(), GetAlbumKey(), GetGenreKey(), GetPlaylistKey() }) + "|"
                + GetMediaSourceKey() + ":" + GetOffKey() + "|" + GetRepeatKey() + ":" + onOff + "|" + GetShuffleKey() + ":" + onOff }, this.ApplySettings, null, this.OnOptionChanged);
            this.AddWidget(this.m_listOptions);
            // Up and down move between rows, and left and right change the value within the
            // current row.
            this.OnUpPressed += this.m_listOptions.Decrement;
            this.OnDownPressed += this.m_listOptions.Increment;
            this.OnLeftPressed += this.m_listOptions.DecrementOption;
            this.OnRightPressed += this.m_listOptions.IncrementOption;
            this.OnAPressed += this.m_listOptions.Select;
            this.OnEnterPressed += this.m_listOptions.Select;
            // Leaving by B, Escape or Back skips ApplySettings. Volumes already changed in
            // OnOptionChanged stay in the settings and the audio manager, because nothing restores
            // them here.
            this.OnBPressed += this.Exit;
            this.OnEscapePressed += this.Exit;
            this.OnBackPressed += this.Exit;
            this.OnShow += this.ShowHelp;
            this.OnEnter += this.RefreshMediaOptions;
        }

        /// <summary>
        /// option is the row index and value is the new value's index within that row. Only the
        /// usage row (option 2) uses value.
        /// </summary>
        private void OnOptionChanged(int option, int value)
        {
            Settings settings = this.Game.System.Settings;
            switch (option)
            {
                case 0:
                    // The displayed value is a number; any trailing '%' is stripped before
                    // parsing. The setting is written immediately, so the change is heard before
                    // the screen is confirmed.
                    settings.Audio_VolumeSound = StringUtils.ToInt32(this.m_listOptions.GetValue(GetVolumeSoundKey()).TrimEnd('%'));
                    // The sound volume goes to two audio-manager channels, and the music volume
                    // (case 1) goes to a third.
                    this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2940), settings.Audio_VolumeSound);
                    this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2944), settings.Audio_VolumeSound);
                    break;
                case 1:
                    settings.Audio_VolumeMusic = StringUtils.ToInt32(this.m_listOptions.GetValue(GetVolumeMusicKey()).TrimEnd('%'));
                    this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2948), settings.Audio_VolumeMusic);
                    break;
                case 2:
                    // Off (0) and unfiltered (1) need no further choice, so the source row
                    // collapses to that single entry. Artist through playlist (2..5) open a
                    // selection dialog. For example, value 3 passes FillAlbums, which leads to
                    // FillMediaSource(Album).
                    switch (value)
                    {
                        case 0:
                            this.m_listOptions.SetOptions(GetMediaSourceKey(), GetOffKey());
                            break;
                        case 1:
                            this.m_listOptions.SetOptions(GetMediaSourceKey(), GetUnfilteredKey());
                            break;
                        case 2:
                            this.Game.System.ScreenManager.Add(new SelectionDialog(this.Game, GetSelectionDialogText(), new ExecuteCallback(this.FillArtists)));
                            break;
                        case 3:
                            this.Game.System.ScreenManager.Add(new SelectionDialog(this.Game, GetSelectionDialogText(), new ExecuteCallback(this.FillAlbums)));
                            break;
                        case 4:
                            this.Game.System.ScreenManager.Add(new SelectionDialog(this.Game, GetSelectionDialogText(), new ExecuteCallback(this.FillGenres)));
                            break;
                        case 5:
                            this.Game.System.ScreenManager.Add(new SelectionDialog(this.Game, GetSelectionDialogText(), new ExecuteCallback(this.FillPlaylists)));
                            break;
                    }
                    break;
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            Settings settings = this.Game.System.Settings;
            // Stored volumes become their decimal text, for example 70 becomes "70", so they match
            // an entry of the volume row.
            this.m_listOptions.SetInitial(GetVolumeSoundKey(), settings.Audio_VolumeSound.ToString());
            this.m_listOptions.SetInitial(GetVolumeMusicKey(), settings.Audio_VolumeMusic.ToString());
            this.m_listOptions.SetInitial(GetRepeatKey(), settings.Audio_UseMediaLibraryRepeat ? GetOnKey() : GetOffKey());
            this.m_listOptions.SetInitial(GetShuffleKey(), settings.Audio_UseMediaLibraryShuffle ? GetOnKey() : GetOffKey());
            // The media rows are set from the stored usage and source when the screen enters.
            this.m_usingMediaLibraryToggle = true;
            // Binds the texture from the path Config supplies to a parameter of the list's shader.
            this.m_listOptions.Shader.Parameters[StringDecryptor.DecryptString2(2960)].SetValue(this.ContentManager.Load<Texture2D>(GetTexturePath()));
        }

        private void RefreshMediaOptions(ScreenBase screen)
        {
            if (!this.m_usingMediaLibraryToggle)
                return;
            Settings settings = this.Game.System.Settings;
            // Each stored usage maps to its row label, and any value outside the five listed falls
            // back to the off label.
            switch (settings.Audio_MediaLibraryUsage)
            {
                case MediaLibraryType.Unfiltered:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetUnfilteredKey(), true);
                    break;
                case MediaLibraryType.Artist:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetArtistKey(), true);
                    break;
                case MediaLibraryType.Album:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetAlbumKey(), true);
                    break;
                case MediaLibraryType.Genre:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetGenreKey(), true);
                    break;
                case MediaLibraryType.Playlist:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetPlaylistKey(), true);
                    break;
                default:
                    this.m_listOptions.SetInitial(GetSettingKey(), GetOffKey(), true);
                    break;
            }
            // The stored source is the row index written by ApplySettings, so it reselects a
            // position in whatever the source row currently holds.
            this.m_listOptions.SetInitial(GetMediaSourceKey(), settings.Audio_MediaLibrarySource);
            this.m_usingMediaLibraryToggle = false;
        }

        /// <summary>
        /// These four wrappers give each selection dialog a parameterless callback bound to one
        /// library type.
        /// </summary>
        private void FillArtists()
        {
            this.FillMediaSource(MediaLibraryType.Artist);
        }

        private void FillAlbums()
        {
            this.FillMediaSource(MediaLibraryType.Album);
        }

        private void FillGenres()
        {
            this.FillMediaSource(MediaLibraryType.Genre);
        }

        private void FillPlaylists()
        {
            this.FillMediaSource(MediaLibraryType.Playlist);
        }

        /// <summary>
        /// Fills the source row with the library's entries of the given type (PopulateList ends
        /// with a separator); for the stored usage it starts on the stored source.
        /// </summary>
        private void FillMediaSource(MediaLibraryType type)
        {
            string sources;
            this.Game.System.MediaManager.PopulateList(type, ";", out sources);
            // For example, "A;B;" becomes "A;B". TrimEnd drops every trailing ';', not just the
            // last one.
            this.m_listOptions.SetOptions(GetMediaSourceKey(), sources.TrimEnd(';'));
            // The stored source index is only reapplied for the stored type, because an index into
            // another type's list would select an unrelated entry.
            if (type == this.Game.System.Settings.Audio_MediaLibraryUsage)
                this.m_listOptions.SetInitial(GetMediaSourceKey(), this.Game.System.Settings.Audio_MediaLibrarySource);
        }

        /// <summary>
        /// The help message joins seven pieces, alternating the text getters with fixed separator
        /// strings, and hands the result to Config.ShowMessage.
        /// </summary>
        private void ShowHelp(ScreenBase screen)
        {
            string[] lines = new string[7];
            lines[0] = GetTitleText();
            lines[1] = StringDecryptor.DecryptString2(2964);
            lines[2] = GetSubtitleText();
            lines[3] = StringDecryptor.DecryptString2(2968);
            lines[4] = GetDescriptionText();
            lines[5] = StringDecryptor.DecryptString2(2972);
            lines[6] = GetFooterText();
            ShowHelpText(string.Concat(lines));
        }

        /// <summary>
        /// Reads every row back into the settings and then pushes volumes, repeat and shuffle to
        /// the audio and media managers. Volumes are parsed after a trailing '%' is trimmed. Usage
        /// and source are stored as row indices, and repeat and shuffle are true only when the
        /// row's text equals the on label.
        /// </summary>
        private void ApplySettings(int button)
        {
            Settings settings = this.Game.System.Settings;
            settings.Audio_VolumeMusic = StringUtils.ToInt32(this.m_listOptions.GetValue(GetVolumeMusicKey()).TrimEnd('%'));
            settings.Audio_VolumeSound = StringUtils.ToInt32(this.m_listOptions.GetValue(GetVolumeSoundKey()).TrimEnd('%'));
            settings.Audio_MediaLibraryUsage = (MediaLibraryType)this.m_listOptions.GetValueIndex(GetSettingKey());
            settings.Audio_MediaLibrarySource = this.m_listOptions.GetValueIndex(GetMediaSourceKey());
            settings.Audio_UseMediaLibraryRepeat = this.m_listOptions.GetValue(GetRepeatKey()) == GetOnKey();
            settings.Audio_UseMediaLibraryShuffle = this.m_listOptions.GetValue(GetShuffleKey()) == GetOnKey();
            this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2940), settings.Audio_VolumeSound);
            this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2944), settings.Audio_VolumeSound);
            this.Game.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2948), settings.Audio_VolumeMusic);
            // The media manager receives the music volume separately from the audio-manager
            // channel above.
            this.Game.System.MediaManager.Volume = settings.Audio_VolumeMusic;
            this.Game.System.MediaManager.UseRepeat = settings.Audio_UseMediaLibraryRepeat;
            this.Game.System.MediaManager.UseShuffle = settings.Audio_UseMediaLibraryShuffle;
            // SoundExit is cleared right before Exit, so this path leaves with an empty exit
            // sound, while the B, Escape and Back path leaves it as set.
            this.SoundExit = string.Empty;
            this.Exit();
        }

        /// <summary>
        /// The text getters below are used both as row labels in the constructor and as lookup keys
        /// in GetValue and SetInitial. Each one must return the same text on every call, or a
        /// lookup would miss its row.
        /// </summary>
        private static string GetTitleText()
        {
            return DataProvider.bcu();
        }

        private static string GetSubtitleText()
        {
            return DataProvider.bcs();
        }

        private static string GetDescriptionText()
        {
            return DataProvider.bco();
        }

        private static string GetFooterText()
        {
            return DataProvider.bda();
        }

        private static void ShowHelpText(string text)
        {
            Config.ShowMessage(text);
        }

        private static string GetVolumeSoundKey()
        {
            return DataProvider.bcd();
        }

        private static string GetVolumeMusicKey()
        {
            return DataProvider.bav();
        }

        private static string GetSettingKey()
        {
            return DataProvider.bas();
        }

        /// <summary>
        /// The off label appears in the usage row, as the initial media source and in the repeat
        /// and shuffle rows, and it is also the fallback when the usage is unknown.
        /// </summary>
        private static string GetOffKey()
        {
            return DataProvider.bbb();
        }

        private static string GetUnfilteredKey()
        {
            return DataProvider.bcg();
        }

        private static string GetArtistKey()
        {
            return DataProvider.azh();
        }

        private static string GetAlbumKey()
        {
            return DataProvider.azf();
        }

        private static string GetGenreKey()
        {
            return DataProvider.bae();
        }

        private static string GetPlaylistKey()
        {
            return DataProvider.bbf();
        }

        private static string GetMediaSourceKey()
        {
            return DataProvider.azz();
        }

        private static string GetRepeatKey()
        {
            return DataProvider.bbp();
        }

        /// <summary>
        /// ApplySettings compares row text to this label to decide the repeat and shuffle flags.
        /// </summary>
        private static string GetOnKey()
        {
            return DataProvider.bbc();
        }

        private static string GetShuffleKey()
        {
            return DataProvider.bca();
        }

        /// <summary>
        /// Every selection dialog opened from the usage row shows this same text.
        /// </summary>
        private static string GetSelectionDialogText()
        {
            return DataProvider.bbg();
        }

        /// <summary>
        /// This path is loaded as the list shader's texture in LoadContent.
        /// </summary>
        private static string GetTexturePath()
        {
            return Config.GetTexturePath();
        }
    }
}
