using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Helper;
using Elder.Core.Interface;
using Elder.Core.Input;

namespace Elder.Core.Screen
{
    /// <summary>
    /// Defines a busy screen class that implements the <see cref="Elder.Core.Screen.GuiScreen"/> class.
    /// </summary>
    public partial class BusyScreen : GuiScreen
    {
        private Thread.Thread workerThread;
        private bool isStarted;
        private int taskId;
        private bool isReady;
        private string[] arguments;
        private int current;

        /// <summary>
        /// Get a value defining a value committing the busy screen is ready for finishing.
        /// </summary>
        public bool IsReady
        {
            get { return isReady; }
        }

        /// <summary>
        /// Get a value defining the progress of execution.
        /// </summary>
        public int Progress
        {
            get { return current; }
        }

        /// <summary>
        /// Get a value defining the maximmum value for progress.
        /// </summary>
        public int Maximum
        {
            // Zero without an argument list, as Execute and Finished leave Progress then.
            get { return arguments != null ? arguments.Length : 0; }
        }

        /// <summary>
        /// Initializes an instance of the <see cref="Elder.Core.Screen.BusyScreen"/> class.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="scaling"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="arguments"></param>
        public BusyScreen(GameBase game, ScaleMode scaling, int width, int height, string[] arguments) : this(game, arguments, -1)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="Elder.Core.Screen.BusyScreen"/> class.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="callback"></param>
        public BusyScreen(GameBase game, Thread.ExecuteCallback callback) : this(game, callback, -1)
        {
        }

        /// <summary>
        /// Initializes an instance that evaluates the arguments on a worker thread.
        /// </summary>
        /// <param name="taskId">The identifier passed to <see cref="Finished"/>.</param>
        public BusyScreen(GameBase game, string[] arguments, int taskId) : base(game)
        {
            this.arguments = arguments;
            this.taskId = taskId;
            workerThread = new Thread.Thread(Execute);
        }

        /// <summary>
        /// Initializes an instance that runs the callback on a worker thread.
        /// </summary>
        /// <param name="taskId">The identifier passed to <see cref="Finished"/>.</param>
        public BusyScreen(GameBase game, Thread.ExecuteCallback callback, int taskId) : base(game)
        {
            this.taskId = taskId;
            workerThread = new Thread.Thread(callback);
        }

        /// <summary>
        /// Starts the worker on the first update, once the screen is on the stack, and calls
        /// <see cref="Finished"/> here on the game thread when it has ended, whether or not the
        /// screen has the focus.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherHasFocus, bool otherCovers)
        {
            if (!isStarted)
            {
                isStarted = true;
                workerThread.Start();
            }
            else if (workerThread.IsKilled && !isReady)
            {
                Finished(taskId);
            }

            base.Update(gameTime, otherHasFocus, otherCovers);
        }

        /// <summary>
        /// Evaluates a specific tag to perform a behavior that the user need.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        protected virtual void Evaluate(string name, string value) { }

        /// <summary>
        /// Execute a task to process at start screen initialized.
        /// </summary>
        protected virtual void Execute()
        {
            // Progress restarts at zero on each run; with a null list it stays zero until
            // Finished.
            current = 0;
            if (arguments != null)
            {
                string key, value;
                for (int index = 0; index < arguments.Length; index++)
                {
                    // Entries that do not parse as key=value are skipped and never reach Evaluate,
                    // but still count toward progress.
                    if (StringUtils.GetKeyValue(arguments[index], out key, out value))
                    {
                        Evaluate(key, value);
                    }
                    // Counted for every entry, so with five entries Progress steps from 0 to 5
                    // whether or not each parsed.
                    current++;
                }
            }
        }

        /// <summary>
        /// Raised when execution of <see cref="Elder.Core.Screen.BusyScreen"/> has been finished.
        /// </summary>
        /// <param name="taskId">A identifier of task that has been finished.</param>
        protected virtual void Finished(int taskId) 
        {
            Exit();
            // Forces the reported progress to the full total on completion, so Progress equals
            // Maximum even when Execute stopped early or never ran.
            if (arguments != null) current = arguments.Length;
            // Set after Exit and after the progress update, so a reader that sees IsReady true
            // also sees the final Progress value.
            isReady = true;
        }

        /// <summary>
        /// Called when the <see cref="Elder.Core.Screen.BusyScreen"/> is disposing.
        /// </summary>
        /// <returns><c>true</c> if resources is disposed successfully; otherwise, <c>false</c>.</returns>
        protected override bool Disposing()
        {
            // Stops the worker only if it is still running, so disposing the screen early does not
            // leave setup work running against a disposed screen.
            if(!workerThread.IsKilled) workerThread.Abort();
            return base.Disposing();
        }
    }
}
