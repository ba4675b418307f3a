using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Elder.Core;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Elder.Core.Screen;
using App.Collision;
using App.Security;
using HiZenlafen.Serializer;
using Screens;
using o;

namespace Screens2
{
    /// <summary>
    /// The gameplay screen: loads its level into its own scene and collects the level's triggers.
    /// B or Escape leaves it.
    /// </summary>
    internal class GameScreen : GuiScreen
    {
        public delegate void ResultCallback(int levelNumber, double score);

        private Scene mScene;
        private SceneNode mLevel;
        private ScoreTier mLevelInfo;
        private List<TriggerEntity> mTriggers = new List<TriggerEntity>();

        /// <summary>
        /// Plays the campaign level levelNumber (from 1).
        /// </summary>
        public GameScreen(GameBase game, int levelNumber, ResultCallback onFinished, bool first, bool second)
            : this(game, LevelFileLoader.GetCampaignLevel(levelNumber), onFinished, first, second)
        {
        }

        public GameScreen(GameBase game, string levelFile, ResultCallback onFinished, bool first, bool second)
            : base(game)
        {
            mLevelInfo = ScoreTier.Default;
            mLevelInfo.Name = levelFile;
            mScene = new Scene();
            mLevel = mScene.RootNode.CreateChild<SceneNode>("Level");
            OnBPressed += Exit;
            OnEscapePressed += Exit;
        }

        /// <summary>
        /// The level loads once the scene has its content, like the editor's; a level that does not
        /// load aborts the screen by throwing.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            mScene.ContentManager = ContentManager;
            mScene.LoadContent();
            if (LevelFileLoader.Load(mLevel, ref mLevelInfo, null, ContentManager) != SerializationResult.Ok)
            {
                throw new Exception(StringDecryptor.DecryptString2(7496));
            }
            for (int i = 0; i < mLevel.ChildCount; i++)
            {
                for (int j = 0; j < mLevel.Children[i].EntityCount; j++)
                {
                    TriggerEntity trigger = mLevel.Children[i].Entities[j].Tag as TriggerEntity;
                    if (trigger != null)
                    {
                        mTriggers.Add(trigger);
                    }
                }
            }
            mScene.Sky = ContentManager.Load<Sky>(mLevelInfo.Link);
        }

        public override void UnloadContent()
        {
            mScene.UnloadContent();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            mScene.Update(gameTime);
            base.Update(gameTime);
        }

        protected override bool Disposing()
        {
            mScene.Dispose();
            return base.Disposing();
        }
    }
}
