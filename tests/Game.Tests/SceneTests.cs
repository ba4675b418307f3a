/*
 * Tests for the scene graph and its rendering. One test runs the game through GameDriver with a
 * screen that builds a scene of block models and a sky. It steps frames with HDR off and then on,
 * checks what was drawn and that the HDR back buffer frees what it made, and restores the settings
 * and camera it changed. The other tests build SceneNode trees, an octree node and cameras without
 * a running game, and check transforms, boxes and view direction against worked numbers.
 */
using System;
using System.Linq;
using System.Reflection;
using Elder.Core;
using Elder.Core.Entities;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Elder.Core.Screen;
using Elder.Core.Spatial;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another; the game test goes through the
    /// shared GameManager.Instance.
    /// </summary>
    [Collection("Game")]
    public class SceneTests
    {
        /// <summary>
        /// A screen that runs a scene of the shipped block model and sky: a row of blocks under a
        /// parent node and a block on the first one, seen by a free camera.
        /// </summary>
        private sealed class SceneScreen : ScreenBase
        {
            /// <summary>
            /// Public so the test can reach the scene and the row after LoadContent has built them.
            /// </summary>
            public Scene Scene;
            public SceneNode Row;

            public SceneScreen(GameBase game) : base(game) { }

            public override void LoadContent()
            {
                base.LoadContent();
                // The content manager is set before any entity is added and before
                // Scene.LoadContent, which comes only once the whole tree exists.
                Scene = new Scene();
                Scene.ContentManager = ContentManager;
                Row = Scene.RootNode.CreateChild<SceneNode>("row");
                for (int i = 0; i < 3; i++)
                {
                    SceneNode block = Row.CreateChild<SceneNode>("block" + i);
                    // The blocks sit at x = 0, 3 and 6. With the model box of ±1 on X this spans
                    // -1 to 7, the X range of sceneBounds in the test.
                    block.LocalPosition = new Vector3(3f * i, 0f, 0f);
                    block.AddEntity(new ModelEntity { AssetName = "Content/Models/Block" });
                }
                SceneNode top = Row.Children[0].CreateChild<SceneNode>("top");
                // One unit above block0, so its box (±0.5 on Y) tops out at 1.5, the maximum Y the
                // test expects.
                top.LocalPosition = new Vector3(0f, 1f, 0f);
                top.AddEntity(new ModelEntity { AssetName = "Content/Models/Block" });
                Scene.LoadContent();
                Scene.Sky = ContentManager.Load<Sky>("Content/Skies/Default");
                // A free camera looks along -Z, so from (3, 2, 20) it faces the middle of the row.
                var camera = new CameraEntity { Position = new Vector3(3f, 2f, 20f) };
                GameManager.Instance.RenderContext.Camera = camera;
            }

            /// <summary>
            /// The test expects RootNode to be null after the screen is removed, which this unload
            /// and dispose sequence must produce.
            /// </summary>
            public override void UnloadContent()
            {
                Scene.UnloadContent();
                Scene.Dispose();
                base.UnloadContent();
            }

            public override void Update(GameTime gameTime)
            {
                Scene.Update(gameTime);
            }

            public override void Draw(GameTime gameTime)
            {
                Scene.Draw(gameTime);
            }
        }

        [Fact]
        public void ASceneOfShippedBlocksAndSkyLoadsUpdatesDrawsWithAndWithoutHdrAndUnloads()
        {
            using (var driver = new GameDriver())
            {
                // Taken before the try block so the finally block can restore them.
                var ctx = driver.Game.System.RenderContext;
                var settings = driver.Game.System.Settings;
                var screen = new SceneScreen(driver.Game);
                // The assertions below read screen.Row right after Add, before any frame, so they
                // rely on Add running LoadContent.
                driver.Screens.Add(screen);
                try
                {
                    // The model file: its box and the default Material on its part.
                    var block = (ModelEntity)screen.Row.Children[1].Entities[0];
                    Assert.Equal(new BoundingBox(new Vector3(-1f, -0.5f, -1f), new Vector3(1f, 0.5f, 1f)), block.BoundingBox);
                    Assert.IsType<Material>(block.Model.Meshes[0].MeshParts[0].Tag);
                    // One Model instance serves both entities, so the shared asset was loaded only
                    // once.
                    Assert.Same(block.Model, ((ModelEntity)screen.Row.Children[0].Children[0].Entities[0]).Model);

                    // The sky: the render context's sky and environment map, a blank cube.
                    Assert.Same(screen.Scene.Sky, ctx.Sky);
                    Assert.IsType<TextureCube>(ctx.EnvironmentMap);

                    driver.Step(5);
                    // What the frame drew: the three blocks and the one on top.
                    Assert.Equal(new BoundingBox(new Vector3(-1f, -0.5f, -1f), new Vector3(7f, 1.5f, 1f)), Scene.sceneBounds);
                    Assert.Contains(screen.Scene.Sky.Sun, screen.Row.Children[1].AffectingLights);

                    // HDR on: the back buffer runs its pass chain.
                    settings.Graphic_UseHighDynamicRange = true;
                    // The render context is reloaded so the new HDR setting takes effect, and the
                    // same bounds are expected again.
                    ctx.UnloadContent();
                    ctx.LoadContent();
                    driver.Step(5);
                    Assert.Equal(new BoundingBox(new Vector3(-1f, -0.5f, -1f), new Vector3(7f, 1.5f, 1f)), Scene.sceneBounds);

                    // Disposed, an HDR back buffer releases every target, buffer and the effect it made.
                    var hdr = new BBuffer(ctx.GraphicDevice);
                    // Every non-public instance field is read and arrays of render targets are
                    // flattened, keeping each GraphicsResource the buffer holds.
                    var made = typeof(BBuffer).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(hdr))
                        .SelectMany(v => v as RenderTarget2D[] ?? new[] { v }).OfType<GraphicsResource>().ToList();
                    hdr.Dispose();
                    // These checks make sure the list is not empty, so the Assert.All below tests
                    // something.
                    Assert.Contains(made, r => r is Effect);
                    Assert.Contains(made, r => r is VertexBuffer);
                    Assert.All(made, r => Assert.True(r.IsDisposed, r.GetType().Name));

                    // Looking away, nothing is drawn.
                    ctx.Camera.Rotate(180f, 0f, 0f);
                    driver.Step();
                    Assert.Equal(new BoundingBox(), Scene.sceneBounds);
                }
                finally
                {
                    settings.Graphic_UseHighDynamicRange = false;
                    driver.Screens.Remove(screen);
                    ctx.Camera = null;
                }
                // Removing the screen ran UnloadContent, whose Dispose cleared the root node.
                Assert.Null(screen.Scene.RootNode);
            }
        }

        /// <summary>
        /// A tolerance of 1e-4 absorbs the float error left by the rotations.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void WorldTransformsFollowTheParentChainAndAMovedChildKeepsItsPlacement()
        {
            var scene = new Scene();
            var parent = new SceneNode();
            var child = parent.CreateChild<SceneNode>("child");
            var grandchild = child.CreateChild<SceneNode>("grandchild");
            parent.LocalPosition = new Vector3(1f, 0f, 0f);
            parent.LocalScale = new Vector3(2f);
            // A 90 degree yaw turns -Z to -X. Child local (0,0,-2), doubled to (0,0,-4) and
            // turned, becomes (-4,0,0); adding the parent's (1,0,0) gives (-3,0,0).
            parent.Yaw(90f);
            child.LocalPosition = new Vector3(0f, 0f, -2f);
            grandchild.LocalPosition = new Vector3(0f, 1f, 0f);

            // Turned a quarter to the left and doubled: forward 2 becomes 4 to the left.
            Near(new Vector3(-3f, 0f, 0f), child.WorldPosition);
            Near(new Vector3(-3f, 2f, 0f), grandchild.WorldPosition);
            // Compared exactly: rotation does not touch scale, 2 from the parent times 1 from each
            // node below.
            Assert.Equal(new Vector3(2f), grandchild.WorldScale);
            Near(new Vector3(-3f, 2f, 0f), grandchild.World.Translation);

            // Moving the parent after the children were read moves them too.
            parent.Move(0f, 5f, 0f, Elder.Core.Geometry.Space.Parent);
            Near(new Vector3(-3f, 7f, 0f), grandchild.WorldPosition);

            // A subtree built apart gets the scene when attached, down to its leaves.
            scene.RootNode.AddChild(parent);
            Assert.Same(scene, grandchild.Owner);

            // Removed, the child stays where it was; added elsewhere, it is placed from there.
            child.RemoveFromParent();
            Assert.Null(child.Parent);
            Near(new Vector3(-3f, 5f, 0f), child.WorldPosition);
            Near(new Vector3(-3f, 7f, 0f), grandchild.WorldPosition);
            var other = scene.RootNode.CreateChild<SceneNode>("other");
            other.LocalPosition = new Vector3(10f, 0f, 0f);
            other.AddChild(child);
            Near(new Vector3(7f, 5f, 0f), child.WorldPosition);
            Near(new Vector3(7f, 7f, 0f), grandchild.WorldPosition);
            // FullName joins the names from the root down with dots.
            Assert.Equal("RootNode.other.child.grandchild", grandchild.FullName);
        }

        [Fact]
        public void WorldSettersAndTheLocalMatrixAgreeWithTheScaledParentChain()
        {
            var grandparent = new SceneNode();
            var parent = grandparent.CreateChild<SceneNode>("parent");
            var child = parent.CreateChild<SceneNode>("child");
            grandparent.LocalScale = new Vector3(2f);
            parent.LocalPosition = new Vector3(1f, 0f, 0f);
            // The parent sits at world (2,0,0) with world scale 6, so child world X 14 means local
            // X (14 - 2) / 6 = 2, and world scale 12 means local scale 2.
            parent.LocalScale = new Vector3(3f);

            // The local matrix follows a local change at once.
            Near(Vector3.Zero, child.Local.Translation);
            child.LocalPosition = new Vector3(0f, 4f, 0f);
            Near(new Vector3(0f, 4f, 0f), child.Local.Translation);

            // World values set under the scaled chain read back as set.
            child.WorldPosition = new Vector3(14f, 0f, 0f);
            Near(new Vector3(14f, 0f, 0f), child.WorldPosition);
            child.WorldScale = new Vector3(12f);
            Near(new Vector3(12f), child.WorldScale);

            // Without scale inheritance too.
            child.InheritScale = false;
            child.WorldPosition = new Vector3(5f, 0f, 0f);
            Near(new Vector3(5f, 0f, 0f), child.WorldPosition);
            child.WorldScale = new Vector3(5f);
            Near(new Vector3(5f), child.WorldScale);
            child.Move(new Vector3(1f, 0f, 0f), Elder.Core.Geometry.Space.World);
            Near(new Vector3(6f, 0f, 0f), child.WorldPosition);
        }

        [Fact]
        public void AnOctreeNodeIsEmptyUntilItHoldsAnItem()
        {
            // The node is created through Activator with nonPublic set to true, so a non-public
            // constructor is enough.
            var node = (OctreeNode<int>)Activator.CreateInstance(typeof(OctreeNode<int>), true);
            Assert.True(node.IsEmpty());
            Vector3 position = Vector3.Zero;
            int item = 1;
            node.Insert(ref position, ref item, 1f);
            Assert.False(node.IsEmpty());
        }

        [Fact]
        public void ANodesWorldBoxIsItsEntitiesBoxesMovedWithItAndDoesNotKeepOldBoxes()
        {
            var node = new SceneNode();
            var entity = new ModelEntity();
            entity.BoundingBox = new BoundingBox(new Vector3(-4f), new Vector3(4f));
            node.AddEntity(entity);
            Assert.Equal(new BoundingBox(new Vector3(-4f), new Vector3(4f)), node.WorldBoundingBox);

            entity.BoundingBox = new BoundingBox(new Vector3(-1f), new Vector3(1f));
            node.LocalPosition = new Vector3(10f, 0f, 0f);
            Assert.Equal(new BoundingBox(new Vector3(9f, -1f, -1f), new Vector3(11f, 1f, 1f)), node.WorldBoundingBox);

            // Scale applies before translation: ±1 doubled is ±2, then moved by 10 gives 8..12.
            node.LocalScale = new Vector3(2f);
            Assert.Equal(new BoundingBox(new Vector3(8f, -2f, -2f), new Vector3(12f, 2f, 2f)), node.WorldBoundingBox);

            node.RemoveEntity(entity);
            node.LocalPosition = Vector3.Zero;
            // After removal no old box remains; with no entities the world box is the default
            // empty box.
            Assert.Equal(new BoundingBox(), node.WorldBoundingBox);
        }

        [Fact]
        public void EachCameraTypeLooksWhereItsTypeSays()
        {
            var target = new SceneNode();
            target.LocalPosition = new Vector3(5f, 0f, 0f);
            // The quarter turn makes the target face -X, which the chase case uses.
            target.Yaw(90f);

            // Free: from its position along its own turn (yaw, pitch, roll in degrees).
            var camera = new CameraEntity { Position = new Vector3(0f, 0f, 10f) };
            // The view puts the world origin 10 units ahead along -Z, so an unturned free camera
            // looks down -Z.
            Near(new Vector3(0f, 0f, -10f), Vector3.Transform(Vector3.Zero, camera.View));
            camera.Rotate(90f, 0f, 0f);
            Near(new Vector3(-1f, 0f, 0f), camera.Direction);
            Near(new Vector3(0f, 0f, -1f), camera.Right);

            // Orbit: at the zoom distance from the target, looking at it; turning circles it.
            camera = new CameraEntity { Type = CameraType.Orbit, Zoom = 10f, TargetNode = target, TargetOffset = new Vector3(0f, 1f, 0f) };
            // The orbit starts on the +Z side of target plus offset (5,1,0) at the zoom distance
            // of 10. A 90 degree yaw carries it to (15,1,0), still 10 away.
            Near(new Vector3(5f, 1f, 10f), camera.Position);
            camera.Rotate(90f, 0f, 0f);
            Near(new Vector3(15f, 1f, 0f), camera.Position);
            Near(new Vector3(0f, 0f, -10f), Vector3.Transform(new Vector3(5f, 1f, 0f), camera.View));

            // Chase: behind the target, which faces -X after its quarter turn.
            camera = new CameraEntity { Type = CameraType.Chase, Zoom = 4f, TargetNode = target };
            // Behind a target facing -X is +X, so a zoom of 4 puts the camera at (9,0,0) with the
            // target 4 ahead.
            Near(new Vector3(9f, 0f, 0f), camera.Position);
            Near(new Vector3(0f, 0f, -4f), Vector3.Transform(new Vector3(5f, 0f, 0f), camera.View));

            // Obsessed: stays put and keeps looking at the target wherever it goes.
            camera = new CameraEntity { Type = CameraType.Obsessed, Position = new Vector3(5f, 0f, 8f), TargetNode = target };
            Near(new Vector3(0f, 0f, -1f), camera.Direction);
            target.LocalPosition = new Vector3(5f, 0f, -4f);
            // The target moves to (5,0,-4) and the camera stays put, so the target is now 12 units
            // ahead.
            Near(new Vector3(5f, 0f, 8f), camera.Position);
            Near(new Vector3(0f, 0f, -12f), Vector3.Transform(new Vector3(5f, 0f, -4f), camera.View));
        }
    }
}
