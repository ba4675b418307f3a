using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Elder.Core;
using Elder.Core.Entities;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Elder.Core.Screen;
using App.Collision;
using App.Launcher;
using HiZenlafen.Physic;
using Screens;
using o;

namespace Screens2
{
    /// <summary>
    /// The gameplay screen: loads its level into its own scene and collects the level's triggers,
    /// then rolls the ball through them; Escape, B or Back opens the pause list.
    /// </summary>
    internal class GameScreen : GuiScreen
    {
        public delegate void ResultCallback(int levelNumber, double score);

        /// <summary>
        /// The radius of the ball.
        /// </summary>
        public const float BallRadius = 0.5f;

        private Scene mScene;
        private SceneNode mLevel;
        private ScoreTier mLevelInfo;
        private List<TriggerEntity> mTriggers = new List<TriggerEntity>();
        private int mLevelNumber;
        private ResultCallback mOnFinished;
        private CollisionMesh mCollision = new CollisionMesh();
        private SceneNode mBallNode;
        private PhysicsEntity mBall;
        private StartTrigger mStart;
        private List<Pickup> mGates = new List<Pickup>();
        private List<TriggerEntity> mInside = new List<TriggerEntity>();
        private int mNextGate;
        private bool mRunning, mFinished;
        private double mTime;

        /// <summary>
        /// Plays the campaign level levelNumber (from 1).
        /// </summary>
        public GameScreen(GameBase game, int levelNumber, ResultCallback onFinished, bool first, bool lockPages)
            : this(game, LevelFileLoader.GetCampaignLevel(levelNumber), onFinished, first, lockPages)
        {
            mLevelNumber = levelNumber;
        }

        public GameScreen(GameBase game, string levelFile, ResultCallback onFinished, bool first, bool lockPages)
            : base(game)
        {
            mLevelInfo = ScoreTier.Default;
            mLevelInfo.Name = levelFile;
            mOnFinished = onFinished;
            mScene = new Scene();
            mLevel = mScene.RootNode.CreateChild<SceneNode>("Level");
            OnBPressed += OpenPauseList;
            OnEscapePressed += OpenPauseList;
            OnBackPressed += OpenPauseList;
        }

        /// <summary>
        /// The level loads once the scene has its content, like the editor's. Its models make the
        /// collision mesh, the ball and the chase camera go on the start.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            mScene.ContentManager = ContentManager;
            mScene.LoadContent();
            LevelFileLoader.Load(mLevel, ref mLevelInfo, null, ContentManager);
            for (int i = 0; i < mLevel.ChildCount; i++)
            {
                for (int j = 0; j < mLevel.Children[i].EntityCount; j++)
                {
                    ModelEntity model = mLevel.Children[i].Entities[j] as ModelEntity;
                    if (model != null)
                    {
                        mCollision.AddModel(model.Model, model.Local * mLevel.Children[i].World);
                    }
                    TriggerEntity trigger = mLevel.Children[i].Entities[j].Tag as TriggerEntity;
                    if (trigger != null)
                    {
                        mTriggers.Add(trigger);
                    }
                    if (trigger is StartTrigger)
                    {
                        mStart = (StartTrigger)trigger;
                    }
                    if (trigger is Pickup)
                    {
                        mGates.Add((Pickup)trigger);
                    }
                }
            }
            mGates.Sort((a, b) => a.GetRank().CompareTo(b.GetRank()));
            mCollision.BuildNodes(8, 1f);
            mScene.Sky = ContentManager.Load<Sky>(mLevelInfo.Link);

            RigidBody body = new RigidBody();
            Mover mover = new Mover(body);
            mBall = new PhysicsEntity(body, mover);
            mBallNode = mScene.RootNode.CreateChild<SceneNode>("Ball");
            mBallNode.AddController(mover);
            CameraEntity camera = new CameraEntity();
            camera.Type = CameraType.Chase;
            camera.TargetNode = mBallNode;
            camera.TargetOffset = Vector3.Up;
            camera.Zoom = 12f;
            camera.Rotate(0f, -20f, 0f);
            mScene.RootNode.CreateChild<SceneNode>("Camera").AddEntity(camera);
            Game.System.RenderContext.Camera = camera;
            Restart();
        }

        public override void UnloadContent()
        {
            mScene.UnloadContent();
            base.UnloadContent();
        }

        /// <summary>
        /// Runs while the screen has the focus, so play stands still under the pause list and the
        /// summary.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mScene.Update(gameTime);
            if (!mFinished)
            {
                Collide();
                CheckTriggers();
                if (mRunning && !mFinished)
                {
                    mTime += gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            mScene.Draw(gameTime);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Puts the ball back on the start, still, under the first gravity, with the clock and the
        /// gates reset.
        /// </summary>
        public void Restart()
        {
            Mover mover = (Mover)mBallNode.GetController(0);
            mover.Gravity = new Vector3(0f, -9.81f, 0f);
            ((RigidBody)mBall.GetBody()).Force = Vector3.Zero;
            mBall.SetVelocity(Vector3.Zero);
            mBallNode.LocalPosition = mStart.GetPosition();
            mInside.Clear();
            mNextGate = 0;
            mRunning = mFinished = false;
            mTime = 0d;
        }

        /// <summary>
        /// Each face the ball touches pushes it out along the line from the contact to its centre
        /// and takes away the velocity into the face.
        /// </summary>
        private void Collide()
        {
            List<Quad> faces = new List<Quad>();
            List<Vector3> contacts = new List<Vector3>();
            Vector3 center = mBallNode.LocalPosition;
            mCollision.CollectContacts(new BoundingSphere(center, BallRadius), faces, contacts);
            Vector3 velocity = mBall.GetVelocity();
            for (int i = 0; i < contacts.Count; i++)
            {
                Vector3 normal = center - contacts[i];
                if (normal.LengthSquared() < 1e-12f)
                {
                    continue;
                }
                normal = Vector3.Normalize(normal);
                float depth = BallRadius - Vector3.Dot(center - contacts[i], normal);
                if (depth > 0f)
                {
                    center += normal * depth;
                }
                float into = Vector3.Dot(velocity, normal);
                if (into < 0f)
                {
                    velocity -= normal * into;
                }
            }
            mBallNode.LocalPosition = center;
            mBall.SetVelocity(velocity);
        }

        /// <summary>
        /// A trigger acts when the ball enters it: the clock starts once the ball has left the
        /// start, gates count in rank order, the finish counts once every gate is passed, the
        /// physics triggers act on the ball; outside every zone of a level with zones the ball
        /// goes back to the start.
        /// </summary>
        private void CheckTriggers()
        {
            BoundingSphere sphere = new BoundingSphere(mBallNode.LocalPosition, BallRadius);
            bool hasZones = false, inZone = false;
            for (int i = 0; i < mTriggers.Count; i++)
            {
                TriggerEntity trigger = mTriggers[i];
                bool inside = trigger.Intersects(sphere);
                bool entered = inside && !mInside.Contains(trigger);
                if (entered)
                {
                    mInside.Add(trigger);
                }
                else if (!inside)
                {
                    mInside.Remove(trigger);
                }
                if (trigger is StartTrigger && !inside)
                {
                    mRunning = true;
                }
                else if (trigger is ZoneTrigger)
                {
                    hasZones = true;
                    inZone |= inside;
                }
                else if (entered && trigger is Pickup && mNextGate < mGates.Count && trigger == mGates[mNextGate])
                {
                    mNextGate++;
                }
                else if (entered && trigger is FinishTrigger && mRunning && mNextGate == mGates.Count)
                {
                    Finish();
                    return;
                }
                else if (entered && trigger is PhysicsTrigger)
                {
                    ((PhysicsTrigger)trigger).ApplyTrigger(mBall);
                }
            }
            if (hasZones && !inZone)
            {
                Restart();
            }
        }

        /// <summary>
        /// The rank of a time: 3 within the level's LowBonus, 2 within MidBonus, 1 within
        /// HighBonus, else 0.
        /// </summary>
        public static int GetRank(ScoreTier level, double time)
        {
            return time <= level.LowBonus ? 3 : time <= level.MidBonus ? 2 : time <= level.HighBonus ? 1 : 0;
        }

        /// <summary>
        /// Keeps the time and rank in the profile, saves it and shows the summary, whose leaving
        /// reports the result and closes this screen.
        /// </summary>
        private void Finish()
        {
            mFinished = true;
            int rank = GetRank(mLevelInfo, mTime);
            Config.Progress.SetBestTime(mLevelInfo.Notes, mTime, rank);
            Config.SaveProgress();
            SummaryScreen summary = new SummaryScreen(Game, mTime, rank);
            summary.OnExit += OnSummaryExit;
            Game.System.ScreenManager.Add(summary);
        }

        private void OnSummaryExit(ScreenBase sender)
        {
            Exit();
            if (mOnFinished != null)
            {
                mOnFinished(mLevelNumber, mTime);
            }
        }

        private void OpenPauseList()
        {
            ListScreen list = new ListScreen(Game);
            list.SelectionChanged += OnPauseSelection;
            Game.System.ScreenManager.Add(list);
        }

        /// <summary>
        /// Row 0 resumes, 1 restarts the level, 2 opens the settings menu, 3 leaves the level.
        /// </summary>
        private void OnPauseSelection(int selected)
        {
            switch (selected)
            {
                case 1:
                    Restart();
                    break;
                case 2:
                    Game.System.ScreenManager.Add(new NavigationScreen(Game));
                    break;
                case 3:
                    Exit();
                    break;
            }
        }

        protected override bool Disposing()
        {
            mScene.Dispose();
            return base.Disposing();
        }
    }
}
