/*
 * Checks PostProcessorManager both inside a running game and on its own. A Recorder processor logs
 * the call order and the texture and target each Draw receives, and reflection reads the private
 * effect and targets fields to see what LoadContent, Begin/End and UnloadContent leave behind.
 * Every test keeps the same order of calls: fill Processors, LoadContent, run one frame, then
 * UnloadContent. The asserts pin down a ping-pong: each processor reads one of two targets and
 * writes the other, and the last one gets no target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elder.Core.Interface;
using Elder.Core.PostProcessor;
using Elder.Core.Screen;
using Elder.Core.SceneGraph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which these need because each starts a
    /// whole game through GameDriver.
    /// </summary>
    [Collection("Game")]
    public class PostProcessorTests
    {
        /// <summary>
        /// A processor that only notes what the chain hands it.
        /// </summary>
        class Recorder : ProcessorBase
        {
            /// <summary>
            /// Shared between recorders, so one list gives the order in which the manager called
            /// them.
            /// </summary>
            readonly List<Recorder> order;
            public Texture2D Input;
            public RenderTarget2D Output;
            /// <summary>
            /// Counts Draw calls so a test can tell that a single frame drew exactly once.
            /// </summary>
            public int Draws;

            public Recorder(List<Recorder> order) { this.order = order; }

            public override void LoadContent(int width, int height, ResourceContentManager contentManager) { }
            public override void ResetToDefault() { }

            public override void Draw(Texture2D texture, RenderTarget2D target)
            {
                order.Add(this);
                Input = texture;
                Output = target;
                Draws++;
            }
        }

        /// <summary>
        /// GetField with NonPublic and Instance finds private fields only on the exact type asked,
        /// not on its base classes, so callers pass the declaring type; a wrong name makes GetField
        /// return null and the call throw.
        /// </summary>
        static T Field<T>(System.Type type, object owner, string name) =>
            (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Works only while the processor's effect is loaded; after UnloadContent the field is
        /// null, as the first test checks.
        /// </summary>
        static EffectParameter Parameter(ProcessorBase processor, string name) =>
            Field<Effect>(typeof(ProcessorBase), processor, "effect").Parameters[name];

        static RenderTarget2D[] Targets(PostProcessorManager manager) =>
            Field<RenderTarget2D[]>(typeof(PostProcessorManager), manager, "targets");

        [Fact]
        public void EveryProcessorInAScreensChainLoadsRunsAFrameAndUnloads()
        {
            using (var driver = new GameDriver())
            {
                driver.Step(5);
                var ui = Field<Interface>(typeof(GuiScreen), driver.Top<Screens.TitleScreen>(), "ui");
                var last = new Recorder(new List<Recorder>());
                // Every processor type in one chain, with the Recorder last so it sees what the
                // full chain hands to the final step.
                var chain = new List<ProcessorBase>
                {
                    new EmptyProcessor(), new NegativeProcessor(), new BleachByPassProcessor(), new RippleProcessor(),
                    new EmbossProcessor(), new PosterizeProcessor(), new DesaturateProcessor(), new MonochromeProcessor(),
                    new RadialBlurProcessor(), new LinearBlurProcessor(), new PinchProcessor(), new HalfToneDotsProcessor(),
                    new SepiaProcessor(), new BloomProcessor(), new DepthOfFieldProcessor(new Scene()), last,
                };
                ui.PostProcessors.Processors.AddRange(chain);
                ui.PostProcessors.LoadContent();
                ui.UsePostProcessor = true;

                driver.Step();

                Assert.Equal(1, last.Draws);
                Assert.Null(last.Output);
                // The k-th processor, counted from 0, reads targets[k % 2]: with 16 processors the
                // last is index 15, so it reads targets[1].
                Assert.Same(Targets(ui.PostProcessors)[(chain.Count - 1) % 2].GetTexture(), last.Input);

                // Switched off first so the screen no longer asks for a chain whose effects and
                // targets are about to go.
                ui.UsePostProcessor = false;
                ui.PostProcessors.UnloadContent();
                // UnloadContent must clear the effect of every processor and both targets.
                Assert.All(chain, p => Assert.Null(Field<Effect>(typeof(ProcessorBase), p, "effect")));
                Assert.All(Targets(ui.PostProcessors), Assert.Null);
            }
        }

        [Fact]
        public void TheChainRunsInOrderPingPongingBetweenTwoTargetsAndAnEmptyOneCapturesNothing()
        {
            using (var driver = new GameDriver())
            {
                // With no processors LoadContent makes no targets, and a frame through Begin and
                // End still runs without them.
                var empty = new PostProcessorManager();
                empty.LoadContent();
                empty.Begin();
                empty.End();
                Assert.All(Targets(empty), Assert.Null);

                var order = new List<Recorder>();
                var manager = new PostProcessorManager();
                Recorder a = new Recorder(order), b = new Recorder(order), c = new Recorder(order);
                manager.Processors.AddRange(new[] { a, b, c });
                manager.LoadContent();
                // Read after LoadContent, since the targets are made there; the frame must then
                // use these same instances.
                RenderTarget2D[] targets = Targets(manager);

                manager.Begin();
                manager.End();

                // Trace for three processors: a reads targets[0] and writes targets[1], b reads
                // targets[1] and writes targets[0], and c reads targets[0] again and gets no
                // target.
                Assert.Equal(new[] { a, b, c }, order);
                Assert.Same(targets[0].GetTexture(), a.Input);
                Assert.Same(targets[1], a.Output);
                Assert.Same(targets[1].GetTexture(), b.Input);
                Assert.Same(targets[0], b.Output);
                Assert.Same(targets[0].GetTexture(), c.Input);
                Assert.Null(c.Output);
                manager.UnloadContent();
            }
        }

        [Fact]
        public void ResetRestoresTheDefaultsAndTheDepthOfFieldBlurWeightsAreNormalised()
        {
            using (var driver = new GameDriver())
            {
                var ripple = new RippleProcessor();
                var focus = new DepthOfFieldProcessor(new Scene());
                var manager = new PostProcessorManager();
                manager.Processors.AddRange(new ProcessorBase[] { ripple, focus });
                manager.LoadContent();

                // Reset must write the default back into the effect parameter, not only into the
                // property, so the parameter is read rather than ripple.Intensity.
                ripple.Intensity = 3f;
                ripple.ResetToDefault();
                Assert.Equal(0f, Parameter(ripple, "Intensity").GetValueSingle());

                // The depth of field blur's weights come out normalised (a zero spread would give NaN).
                manager.Begin();
                // The weights are only set during a frame, so Begin and End run before they are
                // read.
                manager.End();
                float[] weights = Parameter(focus, "S8904").GetValueSingleArray(15);
                Assert.Equal(15, weights.Length);
                Assert.Equal(1f, weights.Sum(), 4);
                // Index 7 is the middle of 15 entries, so the middle weight must outweigh the edge
                // one.
                Assert.True(weights[7] > weights[0]);
                manager.UnloadContent();
            }
        }
    }
}
