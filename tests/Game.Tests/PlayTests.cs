/*
 * Plays levels in-process with keyboard input and the game's physics. Covered are campaign
 * progress with the saved best time and rank, gates counted in rank order, rank bands, the stop
 * after level five without a licence, and floor collision with the reset outside the play zone.
 * Also covered are the collision tree on very large meshes, speed and gravity pads, and the rows
 * of the pause list. WriteLevel and Pad write small levels as temporary XML files, and LoadFaces
 * writes model files. Private GameScreen fields are read by reflection to get the ball node, its
 * physics entity and the time. Tests that set a profile clear it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Collision;
using App.Launcher;
using Elder.Core.SceneGraph;
using Elder.Core.Storage;
using HiZenlafen.Physic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using o;
using Screens;
using Screens2;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// Holds a key down until the condition holds or the frames run out.
        /// </summary>
        private static void Hold(GameDriver driver, Keys key, Func<bool> until, int frames = 1200)
        {
            Keyboard.SetKeyDown(key, true);
            // At most 1200 steps by default, so a condition that never holds ends the hold instead
            // of hanging the test.
            for (int i = 0; i < frames && !until(); i++) driver.Step();
            Keyboard.SetKeyDown(key, false);
        }

        /// <summary>
        /// Steps in real time until no loading screen is left: it loads on a worker thread.
        /// </summary>
        private static void WaitForLoading(GameDriver driver)
        {
            // The worker thread needs real time, so each step is followed by a 5 ms sleep, for up
            // to 1000 rounds.
            for (int i = 0; i < 1000 && driver.Count<LoadingScreen>() > 0; i++)
            {
                driver.Step();
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Private fields are read by name; if one is renamed, GetField returns null and the call
        /// throws.
        /// </summary>
        private static object Field(GameScreen game, string name) =>
            typeof(GameScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);

        private static SceneNode Ball(GameScreen game) => (SceneNode)Field(game, "mBallNode");

        private static Vector3 Velocity(GameScreen game) => ((PhysicsEntity)Field(game, "mBall")).GetVelocity();

        private static double Time(GameScreen game) => (double)Field(game, "mTime");

        private static ScoreTier LevelInfo(string file)
        {
            ScoreTier info = ScoreTier.Default;
            info.Name = file;
            // The result is ignored, so a file that fails to load yields the default tier with
            // only Name set.
            LevelFileLoader.LoadInfo(ref info);
            return info;
        }

        /// <summary>
        /// A level file of a long floor (its play zone around it) and a start at the origin, with
        /// thin pads along -Z: each pad is (trigger type, z, third value, rank).
        /// </summary>
        private static string WriteLevel(params Tuple<string, float, string, int>[] pads)
        {
            string file = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N") + ".xml");
            // Notes gets a fresh GUID each time. The session keeps best times and ranks under a
            // level's Notes, so every written level starts with no record. Weight 20 matches the
            // weight used in the rank-band test.
            string text = "<Level Title=\"T\" Category=\"\" Owner=\"\" Summary=\"\" Weight=\"20\" Notes=\"" + Guid.NewGuid() + "\" Link=\"Content/Skies/Default\">"
                + "<Node Name=\"Floor\" Position=\"0 -2 -26\" Orientation=\"0 0 0 1\" Scale=\"4 4 100\" Model=\"Content/Models/Block\" Trigger=\"Box\" Values=\"-1.25 -0.75 -1.1333;1.25 5.5 1.1333\" />"
                + "<Node Name=\"Start\" Position=\"0 -0.05 0\" Orientation=\"0 0 0 1\" Scale=\"2 0.1 2\" Model=\"Content/Models/Block\" Trigger=\"Start\" Values=\"-1 0.5 -1;1 40 1;0 0 -1\" />";
            foreach (var pad in pads)
            {
                // A node is named after its type and rank. For example, Pad("TimeGate", -8f, rank:
                // 1) becomes node TimeGate1 at z -8, with Values "-1 0.5 -1;1 40 1;0 0 -1" and
                // Rank 1.
                text += "<Node Name=\"" + pad.Item1 + pad.Item4 + "\" Position=\"0 -0.05 " + pad.Item2 + "\" Orientation=\"0 0 0 1\" Scale=\"4 0.1 1\" Model=\"Content/Models/Block\" Trigger=\""
                    + pad.Item1 + "\" Values=\"-1 0.5 -1;1 40 1;" + pad.Item3 + "\" Rank=\"" + pad.Item4 + "\" />";
            }
            File.WriteAllText(file, text + "</Level>");
            return file;
        }

        private static Tuple<string, float, string, int> Pad(string type, float z, string value = "0 0 -1", int rank = 0)
        {
            // Without extra arguments, a pad gets the value "0 0 -1" and rank 0.
            return Tuple.Create(type, z, value, rank);
        }

        /// <summary>
        /// Loads a model file in the stand-in's format with a mesh per array of points: a face of
        /// its own three vertices at each point, p, p + size X and p + size Z (a point at size 0),
        /// and a default Material.
        /// </summary>
        private static Model LoadFaces(GameDriver driver, float size, params Vector3[][] meshes)
        {
            string dir = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var writer = new BinaryWriter(File.Create(Path.Combine(dir, "Faces.xnb"))))
            {
                writer.Write(1);
                writer.Write("Root");
                writer.Write(-1);
                // Writes 1 where i % 5 == 0, that is at i = 0, 5, 10 and 15: the diagonal of a 4×4
                // identity matrix in row order.
                for (int i = 0; i < 16; i++) writer.Write(i % 5 == 0 ? 1f : 0f);
                writer.Write(meshes.Length);
                foreach (Vector3[] points in meshes)
                {
                    writer.Write("Faces");
                    writer.Write(0);
                    // Every point yields three vertices, so a mesh of n points has 3n vertices.
                    // For example, 21,845 points give 65,535 vertices.
                    writer.Write(points.Length * 3);
                    foreach (Vector3 p in points)
                    {
                        foreach (Vector3 v in new[] { p, p + new Vector3(size, 0f, 0f), p + new Vector3(0f, 0f, size) })
                        {
                            writer.Write(v.X);
                            writer.Write(v.Y);
                            writer.Write(v.Z);
                        }
                    }
                    writer.Write(points.Length * 3);
                    // Indices run from 0 to 3n - 1. The unchecked cast turns values above 32,767
                    // into negative shorts with the same 16 bits, so 65,534 still reaches the file
                    // as that 16-bit pattern.
                    for (int i = 0; i < points.Length * 3; i++) writer.Write(unchecked((short)i));
                    writer.Write(1);
                    // One range written as 0, the vertex count 3n, 0, and the face count n.
                    foreach (int value in new[] { 0, points.Length * 3, 0, points.Length }) writer.Write(value);
                    writer.Write("Elder.Core.Graphic.Material, Game");
                    writer.Write(0);
                }
            }
            // A ContentManager rooted at the temporary folder loads Faces.xnb by its asset name.
            return new ContentManager(driver.Game.Services, dir).Load<Model>("Faces");
        }

        /// <summary>
        /// Plays a level file from the main menu as free play does: no callback.
        /// </summary>
        private static GameScreen Play(GameDriver driver, string file)
        {
            driver.Press(Keys.Enter);
            // The screen is built directly with no callback, after one Enter; 30 steps then let it
            // settle before the test takes control.
            GameScreen game = new GameScreen(driver.Game, file, null, false, false);
            driver.Screens.Add(game);
            driver.Step(30);
            return game;
        }

        [Fact]
        public void CampaignLevelOnePlayedByKeysUnlocksAndStartsLevelTwo()
        {
            Session profile = new Session { Name = "p", Id = Guid.NewGuid().ToString() };
            profile.SetUnlockedCount(1);
            GameDriver.UseProfile(profile);
            try
            {
                using (var driver = new GameDriver())
                {
                    // Four Enter presses are expected to start campaign level 1 through its
                    // loading screen.
                    for (int i = 0; i < 4; i++) driver.Press(Keys.Enter);
                    WaitForLoading(driver);
                    GameScreen first = driver.Top<GameScreen>();
                    Assert.NotNull(first);

                    Hold(driver, Keys.Up, () => driver.Top<SummaryScreen>() != null);
                    Assert.NotNull(driver.Top<SummaryScreen>());
                    double time = Time(first);
                    // The recorded time must lie between half a second and a minute.
                    Assert.InRange(time, 0.5, 60);

                    driver.Press(Keys.Enter);
                    WaitForLoading(driver);
                    Assert.Null(driver.Top<SummaryScreen>());
                    GameScreen second = driver.Top<GameScreen>();
                    Assert.NotNull(second);
                    Assert.NotSame(first, second);
                    // Enter on the summary loads level two in place of the first; only one
                    // GameScreen may remain.
                    Assert.Equal(1, driver.Count<GameScreen>());

                    ScoreTier level = LevelInfo(LevelFileLoader.GetCampaignLevel(1));
                    Session saved = SessionFactory.Load(new Database(GameDriver.DatabasePath));
                    Assert.Equal(2, saved.UnlockedCount);
                    // Read back from the database, the profile must have two levels unlocked, the
                    // same best time to six decimal places, and the rank that GetRank gives for
                    // that time.
                    Assert.Equal(time, saved.GetBestTime(level.Notes), 6);
                    Assert.Equal(GameScreen.GetRank(level, time), saved.GetRank(level.Notes));
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void GatesCountInRankOrderBeforeTheFinish()
        {
            using (var driver = new GameDriver())
            {
                // Gate 1 lies at z -8, before gate 0 at -16, and the finish is at -24, so driving
                // straight ahead passes the gates out of rank order.
                GameScreen game = Play(driver, WriteLevel(Pad("TimeGate", -8f, rank: 1), Pad("TimeGate", -16f, rank: 0), Pad("Finish", -24f)));
                // Forward through gate 1 (too early), gate 0 and the finish (gate 1 missing).
                Hold(driver, Keys.Up, () => Ball(game).LocalPosition.Z < -26f);
                Assert.Null(driver.Top<SummaryScreen>());
                // Back through gate 0 (already passed) to gate 1, then forward to the finish.
                Hold(driver, Keys.Down, () => Ball(game).LocalPosition.Z > -6f);
                Assert.Null(driver.Top<SummaryScreen>());
                Hold(driver, Keys.Up, () => driver.Top<SummaryScreen>() != null);
                Assert.NotNull(driver.Top<SummaryScreen>());
                // Reaching the finish with both gates passed in order ends the level with a
                // positive time.
                Assert.True(Time(game) > 0d);
            }
        }

        [Fact]
        public void RankBandsAndTheBestTime()
        {
            ScoreTier level = new ScoreTier("l", "t", "", "", "", "", 20d);
            // With weight 20, 22 is the last time ranked 3, 25 lies in the rank-2 band, 30 is the
            // last time ranked 1, and 30.01 drops to 0.
            Assert.Equal(3, GameScreen.GetRank(level, 22d));
            Assert.Equal(2, GameScreen.GetRank(level, 22.01d));
            Assert.Equal(2, GameScreen.GetRank(level, 25d));
            Assert.Equal(1, GameScreen.GetRank(level, 30d));
            Assert.Equal(0, GameScreen.GetRank(level, 30.01d));

            Session session = new Session();
            session.SetBestTime("id", 28d, 1);
            // A worse time of 31 with rank 0 leaves the stored 28 and rank 1 in place. The better
            // 21 then replaces both.
            session.SetBestTime("id", 31d, 0);
            Assert.Equal(28d, session.GetBestTime("id"));
            Assert.Equal(1, session.GetRank("id"));
            session.SetBestTime("id", 21d, 3);
            Assert.Equal(21d, session.GetBestTime("id"));
            Assert.Equal(3, session.GetRank("id"));
        }

        [Fact]
        public void WithoutALicencePlayStopsAfterLevelFive()
        {
            Session profile = new Session { Name = "p", Id = Guid.NewGuid().ToString() };
            profile.SetUnlockedCount(5);
            GameDriver.UseProfile(profile);
            try
            {
                using (var driver = new GameDriver())
                {
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    // Four Down presses move to the fifth level, then Enter twice starts it.
                    for (int i = 0; i < 4; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    WaitForLoading(driver);
                    GameScreen game = driver.Top<GameScreen>();

                    // The ball is put through the level's start, gates and finish in order.
                    SceneNode level = new Scene().RootNode.CreateChild<SceneNode>("level");
                    ScoreTier info = LevelInfo(LevelFileLoader.GetCampaignLevel(5));
                    LevelFileLoader.Load(level, ref info, null, null);
                    List<TriggerEntity> triggers = level.Children.SelectMany(n => n.Entities).Select(e => e.Tag).OfType<TriggerEntity>().ToList();
                    // The path takes the pickups in rank order and ends with the finish triggers.
                    // The level is loaded separately only to read their positions.
                    var path = triggers.OfType<Pickup>().OrderBy(p => p.GetRank()).Cast<TriggerEntity>().Concat(triggers.OfType<FinishTrigger>()).ToList();
                    Ball(game).LocalPosition += new Vector3(0f, 0f, -50f);
                    driver.Step();
                    foreach (TriggerEntity trigger in path)
                    {
                        Ball(game).LocalPosition = trigger.GetPosition();
                        // A step after each move lets the game register the trigger at that
                        // position.
                        driver.Step();
                    }
                    Assert.NotNull(driver.Top<SummaryScreen>());
                    driver.Press(Keys.Enter);
                    WaitForLoading(driver);

                    // Without a licence, finishing level five returns to the page select screen
                    // with no game screen left. The unlocked count stays 5, but the best time is
                    // still recorded.
                    Assert.Equal(0, driver.Count<GameScreen>());
                    Assert.NotNull(driver.Top<PageSelectScreen>());
                    Assert.Equal(5, SessionFactory.Load(new Database(GameDriver.DatabasePath)).UnlockedCount);
                    Assert.True(SessionFactory.Load(new Database(GameDriver.DatabasePath)).GetBestTime(info.Notes) > 0d);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void CollisionHoldsTheBallOnTheFloorAndOutsideTheZoneItGoesBackToTheStart()
        {
            using (var driver = new GameDriver())
            {
                GameScreen game = Play(driver, WriteLevel());
                driver.Step(120);
                // After 120 steps on an empty level, the ball must rest at BallRadius height with
                // no vertical speed.
                Assert.Equal(GameScreen.BallRadius, Ball(game).LocalPosition.Y, 3);
                Assert.Equal(0f, Velocity(game).Y, 3);

                Hold(driver, Keys.Left, () => Ball(game).LocalPosition.X < -4.6f);
                driver.Step(60);
                // Once the ball is driven left past x -4.6, out of the play zone, 60 steps later
                // it must be back at the origin in x and z.
                Assert.Equal(0f, Ball(game).LocalPosition.X, 3);
                Assert.Equal(0f, Ball(game).LocalPosition.Z, 3);
            }
        }

        [Fact]
        public void TheCollisionTreeStopsAtItsDepthAndFindsEveryFaceOfALargeMesh()
        {
            using (var driver = new GameDriver())
            {
                // A face shrunk to a point fits a child box at any depth.
                var mesh = new CollisionMesh();
                mesh.AddModel(LoadFaces(driver, 0f, new[] { Vector3.Zero, new Vector3(0.3f, 0.7f, 0.1f), Vector3.One }));
                // The build runs on a task with a ten-second limit, so a tree that keeps
                // subdividing fails the test instead of hanging it.
                Assert.True(System.Threading.Tasks.Task.Run(() => mesh.BuildNodes(8, 0f)).Wait(10000));

                // Four meshes of 21,845 faces: 16-bit indices up to 65,534, and a tree of more
                // than 65,536 nodes.
                Vector3[] grid = Enumerable.Range(0, 4 * 21845).Select(i => new Vector3(i % 44, i / 44 % 44, i / 1936)).ToArray();
                mesh = new CollisionMesh();
                mesh.AddModel(LoadFaces(driver, 0.01f, Enumerable.Range(0, 4).Select(k => grid.Skip(k * 21845).Take(21845).ToArray()).ToArray()));
                mesh.BuildNodes(8, 0f);
                // The last point of the first mesh and of the last mesh. A 0.005 sphere around
                // either touches only the corner of its own face, so the contact list must be
                // exactly that point.
                foreach (Vector3 point in new[] { grid[21844], grid[grid.Length - 1] })
                {
                    var faces = new List<Quad>();
                    var contacts = new List<Vector3>();
                    mesh.CollectContacts(new BoundingSphere(point, 0.005f), faces, contacts);
                    Assert.Equal(new[] { point }, contacts);
                }
            }
        }

        [Fact]
        public void SpeedPadsAddToTheVelocityAndGravityTriggersTurnGravity()
        {
            using (var driver = new GameDriver())
            {
                GameScreen game = Play(driver, WriteLevel(Pad("Speed", -6f, "0 0 -20"), Pad("Gravity", -20f, "0 -1.5 0", 1), Pad("Gravity", -40f, "0 1 0")));
                Mover mover = (Mover)Ball(game).GetController(0);
                Hold(driver, Keys.Up, () => Ball(game).LocalPosition.Z < -8f);
                // About 12.6 without the pad.
                Assert.True(Velocity(game).Z < -20f);
                // Before any gravity pad, gravity is the default 9.81 downward.
                Assert.Equal(new Vector3(0f, -9.81f, 0f), mover.Gravity);

                // A pad that pulls harder towards the floor keeps the ball on it.
                for (int i = 0; i < 600 && Ball(game).LocalPosition.Z > -30f; i++) driver.Step();
                // The first gravity pad's value of -1.5 gives -9.81 × 1.5 = -14.715, and the ball
                // still rests on the floor.
                Assert.Equal(-9.81f * 1.5f, mover.Gravity.Y, 3);
                Assert.Equal(GameScreen.BallRadius, Ball(game).LocalPosition.Y, 2);

                for (int i = 0; i < 600 && mover.Gravity.Y < 0f; i++) driver.Step();
                // The last pad's value of 1 turns gravity to +9.81, and over ten steps the ball
                // must rise.
                Assert.Equal(new Vector3(0f, 9.81f, 0f), mover.Gravity);
                float y = Ball(game).LocalPosition.Y;
                driver.Step(10);
                Assert.True(Ball(game).LocalPosition.Y > y);
            }
        }

        [Fact]
        public void PauseListRows()
        {
            using (var driver = new GameDriver())
            {
                GameScreen game = Play(driver, WriteLevel());
                Hold(driver, Keys.Up, () => Ball(game).LocalPosition.Z < -3f);

                driver.Press(Keys.Escape, 5);
                Assert.NotNull(driver.Top<ListScreen>());
                Vector3 paused = Ball(game).LocalPosition;
                driver.Step(30);
                // Thirty steps with the list open must leave the ball exactly where it was,
                // showing that play is paused.
                Assert.Equal(paused, Ball(game).LocalPosition);

                // Row 0 resumes.
                driver.Press(Keys.Enter, 30);
                Assert.Null(driver.Top<ListScreen>());
                // After resuming, the ball must have moved on along -Z past the point where it was
                // paused.
                Assert.True(Ball(game).LocalPosition.Z < paused.Z);

                // Row 1 restarts the level.
                driver.Press(Keys.Escape, 5);
                driver.Press(Keys.Down, 5);
                driver.Press(Keys.Enter, 1);
                // Restart puts the ball back at z 0 and resets the time to 0 within a single step.
                Assert.Equal(0f, Ball(game).LocalPosition.Z, 3);
                Assert.Equal(0d, Time(game));

                // Row 2 opens the settings menu; leaving it goes back to play.
                driver.Press(Keys.Escape, 5);
                for (int i = 0; i < 2; i++) driver.Press(Keys.Down, 5);
                driver.Press(Keys.Enter);
                Assert.NotNull(driver.Top<NavigationScreen>());
                driver.Press(Keys.Escape);
                Assert.Null(driver.Top<NavigationScreen>());
                // Leaving the settings menu must make the game screen the top of the stack again.
                Assert.Same(game, driver.Screens.Screens.Last());

                // Row 3 leaves the level; Escape in the list just closes it.
                driver.Press(Keys.Escape, 5);
                driver.Press(Keys.Escape);
                // Escape inside the pause list closes it without leaving the level.
                Assert.Null(driver.Top<ListScreen>());
                driver.Press(Keys.Escape, 5);
                for (int i = 0; i < 3; i++) driver.Press(Keys.Down, 5);
                driver.Press(Keys.Enter);
                // Row 3 ends the level, so no GameScreen is left on the stack.
                Assert.Equal(0, driver.Count<GameScreen>());
            }
        }
    }
}
