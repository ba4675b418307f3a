/*
 * Checks levels from the campaign menu down to the file format. The campaign list shows its levels
 * with those past the unlocked count disabled, and starts the first level through an options
 * screen and a loading screen. Free play lists only the level files in Config.LevelDirectory, by
 * title. A saved level loads back the same, and a missing or non-level file does not load. Private
 * screen fields are read by reflection. Tests that set a profile through GameDriver.UseProfile put
 * it back to null in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Collision;
using App.Launcher;
using Elder.Core.Entities;
using Elder.Core.Interface;
using Elder.Core.SceneGraph;
using HiZenlafen.Serializer;
using Microsoft.Xna.Framework.Input;
using o;
using Screens;
using Screens2;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        /// <summary>
        /// Reads the private pageList field by reflection; if it is renamed, GetField returns null
        /// and the call throws.
        /// </summary>
        static TextSpinList Pages(PageSelectScreen screen) =>
            (TextSpinList)typeof(PageSelectScreen).GetField("pageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        static T Field<T>(object screen, string name) =>
            (T)screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        static ScoreTier Info(string file)
        {
            ScoreTier info = ScoreTier.Default;
            info.Name = file;
            // LoadInfo takes the tier by ref, with Name set to the file to read, and fills in the
            // rest; any result other than Ok fails the test.
            Assert.Equal(SerializationResult.Ok, LevelFileLoader.LoadInfo(ref info));
            return info;
        }

        [Fact]
        public void TheCampaignListsItsLevelsLockedPastTheUnlockedCountAndPlaysTheFirst()
        {
            GameDriver.UseProfile(new Session { Name = "p", Id = Guid.NewGuid().ToString(), unlockedCount = 1 });
            try
            {
                using (var driver = new GameDriver())
                {
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    TextSpinList pages = Pages(driver.Top<PageSelectScreen>());

                    // The six entries must be the titles of campaign levels 1 to 6, in order, and
                    // each item object carries that level's tier. With unlockedCount 1, only the
                    // first entry is enabled and the other five are disabled.
                    Assert.Equal(Enumerable.Range(1, 6).Select(n => Info(LevelFileLoader.GetCampaignLevel(n)).Title), pages.Items);
                    Assert.Equal(Info(LevelFileLoader.GetCampaignLevel(2)).Notes, ((ScoreTier)pages.ItemObjects[1]).Notes);
                    Assert.Equal(new[] { ItemFlags.None }.Concat(Enumerable.Repeat(ItemFlags.Disabled, 5)), pages.ItemStates);

                    // Enter on the first level must open OptionsScreen2; the next Enter starts the
                    // loading screen.
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<OptionsScreen2>());
                    driver.Press(Keys.Enter);
                    // The loading screen builds the game screen on its worker thread.
                    for (int i = 0; i < 500 && driver.Top<GameScreen>() == null; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                        driver.Step();
                    }
                    // The polling loop above gives up after 500 rounds of 10 ms, about five
                    // seconds, and the assertion then fails.
                    GameScreen game = driver.Top<GameScreen>();
                    Assert.NotNull(game);
                    Assert.Equal(LevelFileLoader.GetCampaignLevel(1), Field<ScoreTier>(game, "mLevelInfo").Name);
                    // The loaded level must be campaign level 1, and its game screen is expected
                    // to hold four triggers.
                    Assert.Equal(4, Field<System.Collections.Generic.List<TriggerEntity>>(game, "mTriggers").Count);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void FreePlayListsTheLevelFilesOfTheLevelFolderByTitle()
        {
            string level = Path.Combine(Config.LevelDirectory, "mine.lvl");
            string other = Path.Combine(Config.LevelDirectory, "notes.txt");
            GameDriver.UseProfile(new Session { Name = "p", Id = Guid.NewGuid().ToString() });
            try
            {
                using (var driver = new GameDriver())
                {
                    // The free-play level is a copy of campaign level 2 with its title text
                    // replaced, so the list should read "My Level". notes.txt checks that files
                    // that are not levels stay out of the list.
                    File.WriteAllText(level, File.ReadAllText(LevelFileLoader.GetCampaignLevel(2)).Replace("Two Gates", "My Level"));
                    File.WriteAllText(other, "not a level");
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    TextSpinList pages = Pages(driver.Top<PageSelectScreen>());

                    Assert.Equal(new[] { "My Level" }, pages.Items);
                    Assert.Equal(ItemFlags.None, pages.ItemStates[0]);
                }
            }
            finally
            {
                GameDriver.UseProfile(null);
                File.Delete(level);
                File.Delete(other);
            }
        }

        [Fact]
        public void ASavedLevelLoadsBackTheSame()
        {
            string file = Path.GetTempFileName();
            try
            {
                SceneNode first = new SceneNode();
                ScoreTier info = ScoreTier.Default;
                info.Name = LevelFileLoader.GetCampaignLevel(6);
                // Campaign level 6 is loaded, saved to a temporary file and read back into a
                // second node.
                Assert.Equal(SerializationResult.Ok, LevelFileLoader.Load(first, ref info, null, null));
                info.Name = file;
                LevelFileLoader.Save(first, ref info);

                SceneNode second = new SceneNode();
                ScoreTier loaded = ScoreTier.Default;
                loaded.Name = file;
                Assert.Equal(SerializationResult.Ok, LevelFileLoader.Load(second, ref loaded, null, null));

                Assert.Equal(new object[] { info.Title, info.Category, info.Owner, info.Summary, info.Weight, info.Notes, info.Link },
                    new object[] { loaded.Title, loaded.Category, loaded.Owner, loaded.Summary, loaded.Weight, loaded.Notes, loaded.Link });
                // Eight child nodes are expected, and each one is compared in order with its
                // counterpart from the first load.
                Assert.Equal(8, second.ChildCount);
                for (int i = 0; i < first.ChildCount; i++)
                {
                    SceneNode a = first.Children[i], b = second.Children[i];
                    Assert.Equal(a.Name, b.Name);
                    Assert.Equal(a.World, b.World);
                    // Every node's first entity is a ModelEntity whose Tag holds its
                    // TriggerEntity. Ranks are compared only for Pickup triggers; for any other
                    // trigger both sides are null.
                    Assert.Equal(((ModelEntity)a.Entities[0]).AssetName, ((ModelEntity)b.Entities[0]).AssetName);
                    TriggerEntity ta = (TriggerEntity)a.Entities[0].Tag, tb = (TriggerEntity)b.Entities[0].Tag;
                    Assert.Equal(ta.GetType(), tb.GetType());
                    Assert.Equal(ta.GetValues(), tb.GetValues());
                    Assert.Equal(ta.GetMatrix(), tb.GetMatrix());
                    Assert.Equal((ta as Pickup)?.GetRank(), (tb as Pickup)?.GetRank());
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void AMissingFileOrOneThatIsNoLevelDoesNotLoad()
        {
            string file = Path.GetTempFileName();
            try
            {
                ScoreTier info = ScoreTier.Default;
                info.Name = file + ".missing";
                Assert.Equal(SerializationResult.NotFound, LevelFileLoader.Load(new SceneNode(), ref info, null, null));

                File.WriteAllText(file, "not a level");
                info.Name = file;
                // Plain text is rejected with InvalidSignature. So is well-formed XML whose root
                // is Settings rather than a level.
                Assert.Equal(SerializationResult.InvalidSignature, LevelFileLoader.Load(new SceneNode(), ref info, null, null));

                File.WriteAllText(file, "<Settings />");
                Assert.Equal(SerializationResult.InvalidSignature, LevelFileLoader.Load(new SceneNode(), ref info, null, null));
            }
            finally { File.Delete(file); }
        }
    }
}
