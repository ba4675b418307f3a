/*
 * Runs a level editor screen. A spin-list menu picks a sky or a model to preview, debug lines mark
 * the start, pickups and finish, and a dialog chain leads to saving. The constructor wires the
 * input events. The handlers move between the main menu and one submenu through
 * mSelectedSpinListItem. LoadContent must run before Draw and Update: it creates the debugger,
 * loads the models and calls LoadLevel, which fills the trigger fields and the pickup list. Saving
 * goes from the editor dialog through a title prompt into LevelFileLoader.Save, which writes the
 * Level node and mLevelInfo together.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Elder.Core;
using Elder.Core.Entities;
using Elder.Core.Screen;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Elder.Core.Interface;
using Elder.Core.Debugger;
using Elder.Core.Helper;
using HiZenlafen.Physic;
using HiZenlafen.Gui;
using App.Collision;
using App.Launcher;
using App.Security;
using Screens;
using o;

namespace Screens2
{
    /// <summary>
    /// A GUI screen that owns its scene, camera, menus and debugger and releases them in Disposing.
    /// </summary>
    internal class LevelScreen : GuiScreen
    {
        /// <summary>
        /// Level metadata such as title, category, notes, sky link, weight and file name. It is
        /// passed by ref to LevelFileLoader, so both Load and Save can write back into it.
        /// </summary>
        private ScoreTier mLevelInfo;
        private int mState;
        /// <summary>
        /// Holds -1 while the main menu has focus. Otherwise it holds the index into mMenuList of
        /// the open submenu, copied from mMainMenu.Selected.
        /// </summary>
        private int mSelectedSpinListItem;
        /// <summary>
        /// Holds the Level, Camera and Preview nodes under one root. Its ContentManager is only set
        /// in LoadContent, so content-dependent calls before then find it null.
        /// </summary>
        private Scene mScene;
        /// <summary>
        /// The node LevelFileLoader fills on load and writes on save. LoadLevel scans the entities
        /// of its children for trigger tags.
        /// </summary>
        private SceneNode mLevel;
        private CameraEntity mCamera;
        private WidgetBase mCameraSwitchText;
        private SpinListBase mMainMenu;
        /// <summary>
        /// Submenus in the same order as the main menu's items: index 0 holds skies and index 1
        /// holds models. Each item's description is the asset name that gets loaded when that item
        /// is selected.
        /// </summary>
        private SpinListBase[] mMenuList;
        private EntityHandle mPreviewEntity;
        /// <summary>
        /// Indexed by a model item's description. A description with no entry here makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ModelEntity> mModels;
        /// <summary>
        /// Kept sorted by rank after LoadLevel. Draw links the pickups in this list order between
        /// start and finish.
        /// </summary>
        private List<Pickup> mPickups;
        /// <summary>
        /// Null until LoadLevel or LoadTriggerData finds a start tag. While it is null, the save
        /// path shows an error dialog instead of the title prompt.
        /// </summary>
        private StartTrigger mStartTrigger;
        private FinishTrigger mFinishTrigger;
        /// <summary>
        /// Created in LoadContent and disposed in UnloadContent. Draw and Update use it unguarded.
        /// </summary>
        private Debugger mDebugger;
        private object mUserData;
        /// <summary>
        /// Number given to the next Pickup built in LoadTriggerData. LoadLevel sets it to the count
        /// of pickups it loaded.
        /// </summary>
        private int mPickupIndex;

        /// <summary>
        /// Builds the scene graph, camera, models and menus and wires the input, but loads no
        /// content. A and Enter share one handler, and so do Escape and Back.
        /// </summary>
        public LevelScreen(GameBase game, ScoreTier level) : base(game)
        {
            this.TransitionTimeEnter = this.TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            this.TransitionTypeEnter = this.TransitionTypeExit = TransitionFlags.AlphaFade;
            this.mLevelInfo = level;
            // Start with the main menu focused and no submenu open.
            this.mSelectedSpinListItem = -1;
            this.mScene = new Scene();
            this.mLevel = this.mScene.RootNode.CreateChild<SceneNode>("Level");
            // A free camera above the preview, looking down at it; the pad's sticks move and turn it.
            this.mCamera = new CameraEntity();
            this.mCamera.Position = new Vector3(0f, 20f, 40f);
            this.mCamera.Rotate(0f, -25f, 0f);
            this.mCamera.AddController(new SpectatorCameraController(PlayerIndex.One));
            this.mScene.RootNode.CreateChild<SceneNode>("Camera").AddEntity(this.mCamera);
            // Makes this camera the one the render context uses. GetPlayerFacing reads its
            // direction every update.
            this.Game.System.RenderContext.Camera = this.mCamera;
            this.mPreviewEntity = this.mScene.RootNode.CreateChild<EntityHandle>("Preview");
            // The shipped models, keyed by asset name, which the model list's descriptions hold.
            this.mModels = new Dictionary<string, ModelEntity>();
            this.mModels.Add("Content/Models/Block", new ModelEntity { AssetName = "Content/Models/Block" });
            this.mPickups = new List<Pickup>();
            // Item order here must match mMenuList, because the selected index of this list is
            // reused as the submenu index.
            this.mMainMenu = new TextSpinList("menu", new string[] { "Position=5% 20%", "Size=30% 20%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Items=Skies|Models" });
            this.mMenuList = new SpinListBase[]
            {
                new TextSpinList("skies", new string[] { "Position=5% 20%", "Size=30% 20%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Visible=false", "Items=Default", "Descriptions=Content/Skies/Default" }),
                new TextSpinList("models", new string[] { "Position=5% 20%", "Size=30% 20%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Visible=false", "Items=Block", "Descriptions=Content/Models/Block" })
            };
            this.AddWidget(this.mMainMenu);
            for (int i = 0; i < this.mMenuList.Length; i++)
            {
                this.AddWidget(this.mMenuList[i]);
            }
            this.OnEnter += this.OnScreenEnter;
            this.OnExit += this.OnScreenExit;
            this.OnUpPressed += this.OnMenuUp;
            this.OnDownPressed += this.OnMenuDown;
            this.OnAPressed += this.OnMenuKeyA;
            this.OnEnterPressed += this.OnMenuKeyA;
            this.OnBPressed += this.OnMenuKeyB;
            this.OnEscapePressed += this.OpenEditorDialog;
            this.OnBackPressed += this.OpenEditorDialog;
            this.OnLeftPressed += this.RotatePreviewLeft;
            this.OnRightPressed += this.RotatePreviewRight;
        }

        /// <summary>
        /// Maps the camera's horizontal heading to a quadrant 0..3. The Y component is zeroed so
        /// pitch does not change the result. Anything from -45 down to -135 falls through to 3.
        /// </summary>
        public int GetPlayerFacing()
        {
            Vector3 direction = this.mCamera.Direction;
            direction.Y = 0f;
            float angle = MathHelper.ToDegrees(MathUtils.AngleBetweenNormals(direction, Vector3.UnitZ));
            // For example, angles of 170 or -150 give 0, 60 gives 1, 10 gives 2 and -90 gives 3.
            if (angle >= 135f || angle < -135f)
            {
                return 0;
            }
            if (angle >= 45f)
            {
                return 1;
            }
            if (angle < 45f && angle > -45f)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Sets the global editor flag and stops any playing sounds. OnScreenExit clears the flag
        /// and turns the left thumbstick setting back off.
        /// </summary>
        private void OnScreenEnter(ScreenBase sender)
        {
            Config.EditorActive = true;
            this.Game.System.AudioManager.StopSounds();
            this.UseLeftThumb = true;
        }

        private void OnScreenExit(ScreenBase sender)
        {
            Config.EditorActive = false;
            this.UseLeftThumb = false;
        }

        /// <summary>
        /// With the main menu focused, only its cursor moves. Inside a submenu, the list steps and
        /// the new item is applied at once. The sky list stores the item's description as the level
        /// link and reloads the sky from it. Any other list puts the described model on the
        /// preview.
        /// </summary>
        private void OnMenuUp()
        {
            if (this.mSelectedSpinListItem == -1)
            {
                this.mMainMenu.Decrement();
                return;
            }
            SpinListBase menu = this.mMenuList[this.mSelectedSpinListItem];
            menu.Decrement();
            if (this.mSelectedSpinListItem == 0)
            {
                // The level link is what LoadLevel and the saver later use as the sky asset, so
                // browsing skies changes the saved level.
                this.mLevelInfo.Link = menu.ItemDescriptions[menu.Selected];
                this.mScene.Sky = this.ContentManager.Reload<Sky>(this.mLevelInfo.Link);
            }
            else
            {
                this.mPreviewEntity.SetTurnsWithCamera(this.mSelectedSpinListItem == 6 && menu.Selected >= 0 && menu.Selected <= 2);
                this.mPreviewEntity.AddModelEntity(this.mModels[menu.ItemDescriptions[menu.Selected]]);
            }
        }

        /// <summary>
        /// Mirrors OnMenuUp but steps the list forward. Both handlers must stay in step when either
        /// changes.
        /// </summary>
        private void OnMenuDown()
        {
            if (this.mSelectedSpinListItem == -1)
            {
                this.mMainMenu.Increment();
                return;
            }
            SpinListBase menu = this.mMenuList[this.mSelectedSpinListItem];
            menu.Increment();
            if (this.mSelectedSpinListItem == 0)
            {
                this.mLevelInfo.Link = menu.ItemDescriptions[menu.Selected];
                this.mScene.Sky = this.ContentManager.Reload<Sky>(this.mLevelInfo.Link);
            }
            else
            {
                this.mPreviewEntity.SetTurnsWithCamera(this.mSelectedSpinListItem == 6 && menu.Selected >= 0 && menu.Selected <= 2);
                this.mPreviewEntity.AddModelEntity(this.mModels[menu.ItemDescriptions[menu.Selected]]);
            }
        }

        /// <summary>
        /// From the main menu, opens the chosen submenu and applies its current item straight away,
        /// so the preview matches the highlighted entry. Inside the sky submenu it returns to the
        /// main menu. Inside other submenus it does nothing.
        /// </summary>
        private void OnMenuKeyA()
        {
            if (this.mSelectedSpinListItem == -1)
            {
                this.Game.System.AudioManager.Play2D(StringDecryptor.DecryptString2(7360));
                // The main menu's selection is taken as the submenu index. A third main menu item
                // would index past the end of mMenuList.
                this.mSelectedSpinListItem = this.mMainMenu.Selected;
                this.mMainMenu.IsVisible = false;
                SpinListBase menu = this.mMenuList[this.mSelectedSpinListItem];
                menu.IsVisible = true;
                if (this.mSelectedSpinListItem == 0)
                {
                    this.mLevelInfo.Link = menu.ItemDescriptions[menu.Selected];
                    this.mScene.Sky = this.ContentManager.Reload<Sky>(this.mLevelInfo.Link);
                }
                else
                {
                    this.mPreviewEntity.SetTurnsWithCamera(this.mSelectedSpinListItem == 6 && menu.Selected >= 0 && menu.Selected <= 2);
                    this.mPreviewEntity.AddModelEntity(this.mModels[menu.ItemDescriptions[menu.Selected]]);
                }
            }
            else if (this.mSelectedSpinListItem == 0)
            {
                this.Game.System.AudioManager.Play2D(StringDecryptor.DecryptString2(7364));
                this.mPreviewEntity.SetTurnsWithCamera(false);
                this.mMenuList[this.mSelectedSpinListItem].IsVisible = false;
                this.mMainMenu.IsVisible = true;
                this.mSelectedSpinListItem = -1;
            }
        }

        /// <summary>
        /// Backs out of any open submenu to the main menu and clears the preview by passing a null
        /// model. With the main menu focused it returns at once.
        /// </summary>
        private void OnMenuKeyB()
        {
            if (this.mSelectedSpinListItem == -1)
            {
                return;
            }
            this.Game.System.AudioManager.Play2D(StringDecryptor.DecryptString2(7368));
            this.mMenuList[this.mSelectedSpinListItem].IsVisible = false;
            this.mPreviewEntity.SetTurnsWithCamera(false);
            this.mMainMenu.IsVisible = true;
            this.mSelectedSpinListItem = -1;
            this.mPreviewEntity.AddModelEntity(null);
        }

        /// <summary>
        /// Opens the editor dialog. Its chosen option comes back later through
        /// OnEditorDialogResult.
        /// </summary>
        private void OpenEditorDialog()
        {
            // Results 0 and 1 turn this back off. Result 2 leaves it on before the screen exits.
            this.UseLeftThumb = true;
            this.Game.System.ScreenManager.Add(new EditorDialog(this.Game, new EditorDialog.ResultCallback(this.OnEditorDialogResult)));
        }

        /// <summary>
        /// Saves the level once the title prompt is accepted; a cancelled prompt changes nothing.
        /// The file name joins title, category and notes with fixed separators. Spaces in the notes
        /// become underscores. One substring is then replaced with another and a suffix is
        /// appended. The result is placed under Config.LevelDirectory.
        /// </summary>
        private void OnTitleEntered(string title, bool accepted)
        {
            if (!accepted)
            {
                return;
            }
            this.mLevelInfo.Title = title;
            string fileName = string.Concat(new string[]
            {
                this.mLevelInfo.Title,
                StringDecryptor.DecryptString2(7372),
                this.mLevelInfo.Category,
                StringDecryptor.DecryptString2(7376),
                this.mLevelInfo.Notes.Replace(' ', '_')
            });
            fileName = fileName.Replace(StringDecryptor.DecryptString2(7380), StringDecryptor.DecryptString2(7384)) + StringDecryptor.DecryptString2(7388);
            this.mLevelInfo.Name = StoragePathExtensions.GetFilePath(Config.LevelDirectory, fileName);
            // The full path is stored in mLevelInfo.Name before saving, so the saved record
            // carries its own file location.
            LevelFileLoader.Save(this.mLevel, ref this.mLevelInfo);
        }

        /// <summary>
        /// Switches the camera to orbit the preview at zoom 45. It reapplies the -25 degree pitch
        /// used in the constructor and stores the weight on the level.
        /// </summary>
        private void OnWeightResult(int result, double weight)
        {
            this.UseLeftThumb = false;
            this.mLevelInfo.Weight = (float)weight;
            this.mCamera.Type = CameraType.Orbit;
            this.mCamera.Zoom = 45f;
            this.mCamera.TargetOffset = Vector3.Zero;
            this.mCamera.Rotate(0f, -25f, 0f);
            this.mCamera.TargetNode = this.mPreviewEntity;
        }

        /// <summary>
        /// Result 0 starts the save path, 1 returns to editing, and 2 resets progress and leaves
        /// the screen. Any other value is ignored.
        /// </summary>
        private void OnEditorDialogResult(int result)
        {
            switch (result)
            {
                case 0:
                    // Empty notes get a new GUID string, which then forms the last part of the
                    // file name built in OnTitleEntered.
                    if (string.IsNullOrEmpty(this.mLevelInfo.Notes))
                    {
                        this.mLevelInfo.Notes = Guid.NewGuid().ToString();
                    }
                    // An empty category, or one equal to a fixed default string, is replaced by
                    // the profile's category and owner. A category that is already set keeps the
                    // existing owner.
                    if (string.IsNullOrEmpty(this.mLevelInfo.Category) || this.mLevelInfo.Category == StringDecryptor.DecryptString2(7392))
                    {
                        this.mLevelInfo.Category = Config.Profile.Category;
                        this.mLevelInfo.Owner = Config.Profile.Owner;
                    }
                    this.UseLeftThumb = false;
                    // The start is checked before the finish, so a level missing both reports only
                    // the start error. The title prompt opens only when both triggers exist.
                    if (this.mStartTrigger == null)
                    {
                        this.Game.System.ScreenManager.Add(new ErrorDialog(this.Game, DataProvider.GetErrorMessage()));
                    }
                    else if (this.mFinishTrigger == null)
                    {
                        this.Game.System.ScreenManager.Add(new ErrorDialog(this.Game, DataProvider.GetWarningMessage()));
                    }
                    else
                    {
                        this.Game.System.ScreenManager.Add(new TextPromptDialog(this.Game, this.mLevelInfo.Title, new TextPromptDialog.TextEntryCallback(this.OnTitleEntered)));
                    }
                    break;
                case 1:
                    this.UseLeftThumb = false;
                    break;
                case 2:
                    this.UseLeftThumb = true;
                    Config.ResetProgress();
                    this.Exit();
                    break;
            }
        }

        /// <summary>
        /// Turns an asset's XML companion file into a trigger stored as the entity's Tag. It
        /// returns silently when there is no content manager, no file, no matching node or no type
        /// key. The node's text is split on ';' into key/value pairs. Each trigger's matrix is the
        /// entity's local matrix times the given transform. Start and finish replace the current
        /// fields, pickups are appended and numbered, and zone and speed triggers are only tagged.
        /// </summary>
        private void LoadTriggerData(string assetName, EntityBase entity, Matrix transform)
        {
            if (this.mScene.ContentManager == null)
            {
                return;
            }
            if (!this.mScene.ContentManager.FileExists(assetName + StringDecryptor.DecryptString2(7396)))
            {
                return;
            }
            XmlDocument document = this.mScene.ContentManager.Load<XmlDocument>(assetName + StringDecryptor.DecryptString2(7400));
            XmlNode node = document.SelectSingleNode(StringDecryptor.DecryptString2(7404));
            if (node == null)
            {
                return;
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            string[] pairs = node.InnerText.Split(new char[] { ';' });
            for (int i = 0; i < pairs.Length; i++)
            {
                string key;
                string value;
                // Pairs that GetKeyValue rejects are skipped. A repeated key makes Dictionary.Add
                // throw ArgumentException.
                if (StringUtils.GetKeyValue(pairs[i], out key, out value))
                {
                    values.Add(key, value);
                }
            }
            if (!values.ContainsKey(StringDecryptor.DecryptString2(7408)))
            {
                return;
            }
            string type = values[StringDecryptor.DecryptString2(7412)];
            if (type == null)
            {
                return;
            }
            if (type == StringDecryptor.DecryptString2(7416))
            {
                // Each vector string is split on spaces by ToVector3. A key absent from the pairs
                // makes the indexer throw KeyNotFoundException.
                FinishTrigger finish = new FinishTrigger(
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7436)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7440)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7444)], ' '),
                    entity.Local * transform);
                entity.Tag = finish;
                this.mFinishTrigger = finish;
            }
            else if (type == StringDecryptor.DecryptString2(7420))
            {
                StartTrigger start = new StartTrigger(
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7448)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7452)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7456)], ' '),
                    entity.Local * transform);
                entity.Tag = start;
                this.mStartTrigger = start;
            }
            else if (type == StringDecryptor.DecryptString2(7424))
            {
                Pickup pickup = new Pickup(
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7460)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7464)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7468)], ' '),
                    entity.Local * transform,
                    this.mPickupIndex);
                entity.Tag = pickup;
                this.mPickups.Add(pickup);
                // Incremented after use, so pickups found in one pass get consecutive numbers
                // starting at the value LoadLevel left.
                this.mPickupIndex++;
            }
            else if (type == StringDecryptor.DecryptString2(7428))
            {
                // Zone triggers take two vectors rather than three and are kept in no field, so
                // Draw does not show them.
                entity.Tag = new ZoneTrigger(
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7472)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7476)], ' '),
                    entity.Local * transform);
            }
            else if (type == StringDecryptor.DecryptString2(7432))
            {
                entity.Tag = new SpeedTrigger(
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7480)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7484)], ' '),
                    StringUtils.ToVector3(values[StringDecryptor.DecryptString2(7488)], ' '),
                    entity.Local * transform);
            }
        }

        /// <summary>
        /// Adds a 10-unit debug line starting one unit above a point and running along the matrix's
        /// forward axis, white at the start and lime at the tip. The point is made relative to the
        /// matrix's translation and then transformed by the whole matrix. For a pure translation T
        /// and a point P, the line runs from P+(0,1,0) to P+(0,1,-10), since Vector3.Forward is
        /// (0,0,-1).
        /// </summary>
        public void DrawForwardMarker(Vector3 position, Matrix world)
        {
            Vector3 local = position - world.Translation;
            local.Y = local.Y + 1f;
            Vector3 start = Vector3.Transform(local, world);
            Vector3 end = Vector3.Transform(local + Vector3.Forward * 10f, world);
            this.mDebugger.AddLine(start, Microsoft.Xna.Framework.Graphics.Color.White, end, Microsoft.Xna.Framework.Graphics.Color.Lime);
        }

        /// <summary>
        /// Converts the degree angles to radians and passes them to the preview's Rotate in the
        /// order pitch, yaw, roll.
        /// </summary>
        public void RotatePreview(ref Vector3 position, float yaw, float pitch, float roll)
        {
            this.mPreviewEntity.Rotate(MathHelper.ToRadians(pitch), MathHelper.ToRadians(yaw), MathHelper.ToRadians(roll));
        }

        /// <summary>
        /// Left and right turn the preview a quarter turn about its yaw axis, by +90 or -90
        /// degrees.
        /// </summary>
        private void RotatePreviewLeft()
        {
            Vector3 position = this.mPreviewEntity.WorldPosition;
            this.RotatePreview(ref position, 90f, 0f, 0f);
        }

        private void RotatePreviewRight()
        {
            Vector3 position = this.mPreviewEntity.WorldPosition;
            this.RotatePreview(ref position, -90f, 0f, 0f);
        }

        /// <summary>
        /// When a file name is set, loads the level into the Level node, collects its triggers from
        /// the entity tags, sorts the pickups by rank and falls back to a default sky link if none
        /// was saved. When no name is set, it starts a new level on a different default sky. Either
        /// way the sky is loaded last from the link.
        /// </summary>
        public void LoadLevel()
        {
            if (!string.IsNullOrEmpty(this.mLevelInfo.Name))
            {
                // Any non-zero result from the loader is treated as failure and thrown as an
                // exception.
                if (LevelFileLoader.Load(this.mLevel, ref this.mLevelInfo, null, this.mScene.ContentManager) != 0)
                {
                    throw new Exception(StringDecryptor.DecryptString2(7496));
                }
                for (int i = 0; i < this.mLevel.ChildCount; i++)
                {
                    for (int j = 0; j < this.mLevel.Children[i].EntityCount; j++)
                    {
                        object tag = this.mLevel.Children[i].Entities[j].Tag;
                        if (tag == null)
                        {
                            continue;
                        }
                        // Every non-null tag is cast to TriggerEntity, so a tag of any other type
                        // throws InvalidCastException here.
                        switch (((TriggerEntity)tag).Type)
                        {
                            case TriggerType.Start:
                                this.mStartTrigger = (StartTrigger)tag;
                                break;
                            case TriggerType.Finish:
                                this.mFinishTrigger = (FinishTrigger)tag;
                                break;
                            case TriggerType.TimeGate:
                                this.mPickups.Add((Pickup)tag);
                                break;
                        }
                    }
                }
                // Continues numbering after the loaded pickups.
                this.mPickupIndex = this.mPickups.Count;
                // The rank order decides the path Draw links. List.Sort is not stable, so pickups
                // with equal ranks may swap places.
                this.mPickups.Sort((x, y) => x.GetRank().CompareTo(y.GetRank()));
                if (string.IsNullOrEmpty(this.mLevelInfo.Link))
                {
                    this.mLevelInfo.Link = StringDecryptor.DecryptString2(7500);
                }
            }
            else
            {
                this.mLevelInfo.Link = StringDecryptor.DecryptString2(7504);
            }
            this.mScene.Sky = this.ContentManager.Load<Sky>(this.mLevelInfo.Link);
        }

        /// <summary>
        /// Order matters here. The scene needs the content manager before its own LoadContent. The
        /// models load into the scene's render queue. LoadLevel runs last because it passes the
        /// scene's content manager to the loader.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            this.mScene.ContentManager = this.ContentManager;
            this.mScene.LoadContent();
            foreach (string key in this.mModels.Keys)
            {
                this.mModels[key].LoadContent(this.ContentManager, null, this.mScene.RenderQueue);
            }
            this.mDebugger = new Debugger(GameManager.Instance.RenderContext.GraphicDevice);
            this.LoadLevel();
        }

        /// <summary>
        /// The debugger is disposed after unloading. Draw and Update use it without a null check,
        /// so they must not run after this.
        /// </summary>
        public override void UnloadContent()
        {
            this.mScene.UnloadContent();
            base.UnloadContent();
            this.mDebugger.Dispose();
            this.mDebugger = null;
        }

        /// <summary>
        /// Adds debug lines showing the route: a forward marker at the start, at each pickup and at
        /// the finish, joined by red-to-green lines in list order. Without a start trigger, the
        /// first link begins at the world origin. The preview gets a marker 6 units above it while
        /// it shows a model. The scene draws before the debugger lines, and base.Draw runs last.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Vector3 previous = Vector3.Zero;
            if (this.mStartTrigger != null)
            {
                this.DrawForwardMarker(this.mStartTrigger.GetPosition(), this.mStartTrigger.GetMatrix());
                previous = this.mStartTrigger.GetPosition();
            }
            for (int i = 0; i < this.mPickups.Count; i++)
            {
                this.DrawForwardMarker(this.mPickups[i].GetPosition(), this.mPickups[i].GetMatrix());
                this.mDebugger.AddLine(previous, Microsoft.Xna.Framework.Graphics.Color.Red, this.mPickups[i].GetPosition(), Microsoft.Xna.Framework.Graphics.Color.Green);
                previous = this.mPickups[i].GetPosition();
            }
            if (this.mFinishTrigger != null)
            {
                this.DrawForwardMarker(this.mFinishTrigger.GetPosition(), this.mFinishTrigger.GetMatrix());
                this.mDebugger.AddLine(previous, Microsoft.Xna.Framework.Graphics.Color.Red, this.mFinishTrigger.GetPosition(), Microsoft.Xna.Framework.Graphics.Color.Green);
            }
            if (this.mPreviewEntity.IsModelEntityActive())
            {
                this.DrawForwardMarker(this.mPreviewEntity.WorldPosition + new Vector3(0f, 6f, 0f), this.mPreviewEntity.World);
            }
            this.mScene.Draw(gameTime);
            this.mDebugger.Draw(Matrix.Identity);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Turns the preview node to the quadrant the camera faces before the scene updates. It
        /// then gives the debugger the render context's current view and projection for this frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.mPreviewEntity.GetEntityNode().TurnToQuadrant(this.GetPlayerFacing());
            this.mScene.Update(gameTime);
            this.mDebugger.Update(GameManager.Instance.RenderContext.View, GameManager.Instance.RenderContext.Projection);
            base.Update(gameTime);
        }

        /// <summary>
        /// Releases each owned object that is still set and nulls its field. The debugger may
        /// already be gone after UnloadContent, hence its null check.
        /// </summary>
        protected override bool Disposing()
        {
            if (this.mDebugger != null)
            {
                this.mDebugger.Dispose();
                this.mDebugger = null;
            }
            if (this.mScene != null)
            {
                this.mScene.Dispose();
                this.mScene = null;
            }
            if (this.mCameraSwitchText != null)
            {
                this.mCameraSwitchText.Dispose();
                this.mCameraSwitchText = null;
            }
            if (this.mMainMenu != null)
            {
                this.mMainMenu.Dispose();
                this.mMainMenu = null;
            }
            for (int i = 0; i < this.mMenuList.Length; i++)
            {
                if (this.mMenuList[i] != null)
                {
                    this.mMenuList[i].Dispose();
                    this.mMenuList[i] = null;
                }
            }
            this.mMenuList = null;
            return base.Disposing();
        }
    }
}
