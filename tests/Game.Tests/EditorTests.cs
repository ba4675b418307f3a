/*
 * Drives the game through GameDriver to check the level editor. The tests cover opening it with
 * Space from free play, its sky and model lists, saving under a new title, the error dialog for a
 * level without a start or finish trigger, a cancelled title prompt, and the saved file's name and
 * author. WriteLevel puts level files straight into Config.LevelDirectory, and ClearLevels empties
 * that folder before each test and again in finally. Save opens a LevelScreen on a given file and
 * picks its save entry, and the reflection helpers read private fields of the screens. Every test
 * sets Profile first and resets the profile to null at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Collision;
using App.Launcher;
using Elder.Core.Entities;
using Elder.Core.Graphic;
using Elder.Core.Interface;
using Elder.Core.SceneGraph;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using o;
using Screens;
using Screens2;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shared xUnit collection keeps these tests from running in parallel with the other game
    /// tests, which also change the static profile and the level folder.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        /// <summary>
        /// The last theory expects this name and id as the fallback author and owner.
        /// </summary>
        static readonly Session Profile = new Session { Name = "jo", Id = "id-jo" };

        /// <summary>
        /// Writes a level of one block per trigger into the level folder, as free play finds it.
        /// </summary>
        static string WriteLevel(string title, string category, string notes, bool start, bool finish)
        {
            var level = new SceneNode();
            // Each trigger rides as the Tag of a block entity in its own child node, so a false
            // flag leaves the level without that trigger.
            if (start) level.CreateChild<SceneNode>("start").AddEntity(new ModelEntity { AssetName = "Content/Models/Block", Tag = new StartTrigger(-Vector3.One, Vector3.One, Vector3.Forward, Matrix.Identity) });
            if (finish) level.CreateChild<SceneNode>("finish").AddEntity(new ModelEntity { AssetName = "Content/Models/Block", Tag = new FinishTrigger(-Vector3.One, Vector3.One, Vector3.Forward, Matrix.Identity) });
            // The file path is Config.LevelDirectory plus the title with .xml.
            var info = new ScoreTier(Path.Combine(Config.LevelDirectory, title + ".xml"), title, category, "", "", "Content/Skies/Default", 60d);
            info.Notes = notes;
            // info goes by ref, so the Name returned below is whatever LevelFileLoader.Save left
            // in it. Callers pass that name on as the file to open.
            LevelFileLoader.Save(level, ref info);
            return info.Name;
        }

        static void ClearLevels()
        {
            // Creating the folder first keeps Directory.GetFiles from throwing when it does not
            // exist yet. Only files directly in the folder are deleted.
            Directory.CreateDirectory(Config.LevelDirectory);
            foreach (string file in Directory.GetFiles(Config.LevelDirectory)) File.Delete(file);
        }

        /// <summary>
        /// Opens the editor on the level file and its menu's save entry.
        /// </summary>
        static void Save(GameDriver driver, string file)
        {
            // A copy of ScoreTier.Default whose Name points at the file, as LevelScreen takes it.
            ScoreTier info = ScoreTier.Default;
            info.Name = file;
            driver.Press(Keys.Enter);
            // The LevelScreen is pushed on the screen manager directly rather than reached through
            // the menus.
            driver.Screens.Add(new LevelScreen(driver.Game, info));
            // The new screen gets 60 driver steps before Escape opens its menu, and the following
            // Enter takes the entry named in the summary. Callers then check the prompt or dialog
            // that the save brings up.
            driver.Step(60);
            driver.Press(Keys.Escape);
            driver.Press(Keys.Enter);
        }

        /// <summary>
        /// Reads a private instance field by name from the runtime type of screen. If the name is
        /// unknown, GetField returns null and the call throws a NullReferenceException.
        /// </summary>
        static T Field<T>(object screen, string name) => (T)screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        static string[] Titles(PageSelectScreen list)
        {
            var pages = (TextSpinList)typeof(PageSelectScreen).GetField("pageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            // Every item of the private pageList must be a ScoreTier, or Cast throws an
            // InvalidCastException.
            return pages.ItemObjects.Cast<ScoreTier>().Select(level => level.Title).ToArray();
        }

        [Fact]
        public void SpaceInTheFreePlayPopupOpensTheEditorWhoseSaveUnderANewTitleIsListedInFreePlay()
        {
            GameDriver.UseProfile(Profile);
            ClearLevels();
            // The notes id-1 play no part in the assertions here.
            WriteLevel("Track", "ann", "id-1", true, true);
            try
            {
                using (var driver = new GameDriver())
                {
                    // Enter, Down, Enter and Enter reach the free-play popup on the level Track,
                    // where Space must open the editor.
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Space);
                    LevelScreen editor = driver.Top<LevelScreen>();
                    Assert.NotNull(editor);
                    Assert.True(Config.EditorActive);

                    // The sky list swaps the sky in; the model list puts its model on the preview.
                    Sky sky = Field<Scene>(editor, "mScene").Sky;
                    // The sky is compared by reference, so only a new Sky object passes, not one
                    // changed in place.
                    driver.Press(Keys.Enter);
                    Assert.NotSame(sky, Field<Scene>(editor, "mScene").Sky);
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    EntityHandle preview = Field<EntityHandle>(editor, "mPreviewEntity");
                    Assert.True(preview.IsModelEntityActive());
                    Assert.Equal("Content/Models/Block", ((ModelEntity)preview.Entities[0]).AssetName);
                    // B must clear the model from the preview again.
                    driver.Press(Keys.B);
                    Assert.False(preview.IsModelEntityActive());

                    driver.Press(Keys.Escape);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<TextPromptDialog>());
                    // The expected titles below show that the prompt must end with the title
                    // Track2, which is saved beside Track as a second file.
                    driver.Press(Keys.D2, 2);
                    driver.Press(Keys.Enter);
                    Assert.Null(driver.Top<TextPromptDialog>());
                    Assert.Equal(2, Directory.GetFiles(Config.LevelDirectory).Length);

                    driver.Press(Keys.Escape);
                    // Two runs of Down and Enter reach the menu entry that leaves the editor,
                    // which also clears Config.EditorActive.
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    Assert.Null(driver.Top<LevelScreen>());
                    Assert.False(Config.EditorActive);

                    driver.Press(Keys.Escape);
                    driver.Press(Keys.Enter);
                    // The titles are sorted with an ordinal comparison, so the assertion ignores
                    // the order in which the list shows them.
                    Assert.Equal(new[] { "Track", "Track2" }, Titles(driver.Top<PageSelectScreen>()).OrderBy(t => t, StringComparer.Ordinal));
                }
            }
            finally { ClearLevels(); GameDriver.UseProfile(null); }
        }

        [Theory]
        [InlineData(false, true, "GetErrorMessage")]
        [InlineData(true, false, "GetWarningMessage")]
        public void SavingALevelWithoutAStartOrAFinishShowsTheErrorDialogAndWritesNothing(bool start, bool finish, string message)
        {
            GameDriver.UseProfile(Profile);
            ClearLevels();
            try
            {
                using (var driver = new GameDriver())
                {
                    // The save is refused, so no title prompt opens; an ErrorDialog appears
                    // instead.
                    Save(driver, WriteLevel("Track", "ann", "id-1", start, finish));

                    ErrorDialog dialog = driver.Top<ErrorDialog>();
                    Assert.NotNull(dialog);
                    Assert.Null(driver.Top<TextPromptDialog>());
                    var background = (Image)typeof(ErrorDialog).GetField("background", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    // The caption is the first widget of the dialog's private background image.
                    Assert.Equal(message, ((Text)background.Widgets[0]).Caption);
                    driver.Press(Keys.Enter);
                    Assert.Null(driver.Top<ErrorDialog>());
                    // The only file is the one that WriteLevel wrote.
                    Assert.Single(Directory.GetFiles(Config.LevelDirectory));
                }
            }
            finally { ClearLevels(); GameDriver.UseProfile(null); }
        }

        [Fact]
        public void ACancelledTitleWritesNothing()
        {
            GameDriver.UseProfile(Profile);
            ClearLevels();
            try
            {
                using (var driver = new GameDriver())
                {
                    Save(driver, WriteLevel("Track", "ann", "id-1", true, true));
                    // Typing into the prompt and then pressing Escape must leave the editor open
                    // and write no second file.
                    driver.Press(Keys.D2, 2);
                    driver.Press(Keys.Escape);

                    Assert.Null(driver.Top<TextPromptDialog>());
                    Assert.NotNull(driver.Top<LevelScreen>());
                    Assert.Single(Directory.GetFiles(Config.LevelDirectory));
                }
            }
            finally { ClearLevels(); GameDriver.UseProfile(null); }
        }

        /// <summary>
        /// The file is title, author and id (spaces made underscores) joined by their separators;
        /// a level without an author, or with the placeholder one, takes the profile's name and id.
        /// </summary>
        [Theory]
        [InlineData("ann", "ann", "")]
        [InlineData("", "jo", "id-jo")]
        [InlineData("S7392", "jo", "id-jo")]
        public void TheSavedFileIsNamedByTitleAuthorAndIdAndTheAuthorFallsBackToTheProfile(string category, string author, string owner)
        {
            GameDriver.UseProfile(Profile);
            ClearLevels();
            try
            {
                using (var driver = new GameDriver())
                {
                    Save(driver, WriteLevel("Track", category, "level 7", true, true));
                    // Enter accepts the prompt with nothing typed, so the expected name still
                    // begins with Track.
                    driver.Press(Keys.Enter);

                    ScoreTier saved = ScoreTier.Default;
                    // The notes "level 7" appear in the name as "level_7". Notes read back from
                    // the file keep the space, as the last assertion checks.
                    saved.Name = Path.Combine(Config.LevelDirectory, "Track" + "S7372" + author + "S7376" + "level_7" + "S7388");
                    // LoadInfo fills saved from the file by ref. The Ok result shows that a file
                    // exists under exactly this name.
                    Assert.Equal(HiZenlafen.Serializer.SerializationResult.Ok, LevelFileLoader.LoadInfo(ref saved));
                    Assert.Equal(author, saved.Category);
                    Assert.Equal(owner, saved.Owner);
                    Assert.Equal("level 7", saved.Notes);
                }
            }
            finally { ClearLevels(); GameDriver.UseProfile(null); }
        }
    }
}
