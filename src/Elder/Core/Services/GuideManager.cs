/*
 * Queues on-screen notifications and shows them one at a time as a fading panel with an icon, up
 * to three text lines and a sound when each appears. ShowNotification only enqueues. Update,
 * called each frame, starts the entry at the head of the queue, advances its visible time and
 * dequeues it after 2.5 seconds. Draw renders that head entry while it is shown, recomputing the
 * panel rectangle and deriving its fade from the same timer. LoadContent must run before Draw,
 * because the panel size, fonts and icons come from the loaded assets; UnloadContent releases the
 * sprite batch and content manager.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Elder.Core.Exceptions;
using Elder.Core.Graphic;
using Elder.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace Elder.Core.Services
{
    /// <summary>
    /// Represents the class that is responsible for showing notifications.
    /// </summary>
    public partial class GuideManager : GameComponent
    {
        #region Private Struct
        /// <summary>
        /// Represents a single instance of a notification.
        /// </summary>
        private struct NotificationEntry
        {
            /// <summary>
            /// Unused text lines are stored as empty strings, and Draw skips any line that is null
            /// or empty.
            /// </summary>
            public string Caption;
            public string Line1;
            public string Line2;
            public NotificationType NotificationType;

            #region Constructor
            public NotificationEntry(string caption, string line1, string line2, NotificationType type)
            {
                Caption = caption;
                Line1 = line1;
                Line2 = line2;
                NotificationType = type;
            }
            #endregion
        }
        #endregion

        #region Private Members Variables
        /// <summary>
        /// _hasShownNotification is true while the head of the queue is on screen; _visibleTime
        /// counts seconds since it appeared and drives both the fade in Draw and the 2.5 second
        /// removal in Update.
        /// </summary>
        private bool _hasShownNotification;
        private float _visibleTime;

        private SpriteBatch _spriteBatch;
        private ResourceContentManager _resourceContentMgr;

        /// <summary>
        /// The head entry is the one being shown; it stays queued until Update dequeues it, so Draw
        /// can Peek it on every frame.
        /// </summary>
        private Queue<NotificationEntry> _notifications;

        private Texture2D _background;
        /// <summary>
        /// Indexed by the numeric value of NotificationType; the slots are filled by LoadContent.
        /// </summary>
        private Texture2D[] _textures;
        private SoundEffect _notificationSfx;

        private SpriteFont _captionFont,
                       _textFont;

        /// <summary>
        /// Rebuilt on every Draw by SetPositionAndRectangle; _textPos is rewritten by ProcessText
        /// before each text line is drawn.
        /// </summary>
        private Rectangle _container = Rectangle.Empty,
                          _icon = Rectangle.Empty;

        private Vector2 _textPos = Vector2.Zero;

        private NotificationPosition _notificationPos;
        #endregion

        #region Constructor
        public GuideManager(Game game)
            : base(game)
        {
            _notifications = new Queue<NotificationEntry>();
            // Ten slots, matching the ten icons LoadContent loads at indices 0 to 9.
            _textures = new Texture2D[10];
            _notificationPos = NotificationPosition.BottomRight;
        }
        #endregion

        #region Public Properties
        #region NotificationPosition
        public NotificationPosition NotificationPosition
        {
            get => _notificationPos;
            set => _notificationPos = value;
        }
        #endregion
        #endregion

        #region Public Methods
        #region Draw
        public void Draw()
        {
            float alpha = default;
            Color imageColor = default,
                  textColor = default;

            NotificationEntry notification = default;
            if (_hasShownNotification == false) return;

            // Fade in over the first 0.25 s (t = 0.1 gives 0.1 / 0.25 = 0.4), stay at 1 between 2
            // and 2.25 s, then fade out to 0 at 2.5 s, when Update removes the entry (t = 2.4
            // gives 1 - 0.15 / 0.25 = 0.4).
            alpha = 1f;
            if (_visibleTime < 2f)
                alpha = _visibleTime / 0.25f;
            else if (_visibleTime > 2.25f)
                alpha = 1f - (_visibleTime - 2f - 0.25f) / 0.25f;

            imageColor = new Color(Color.White, alpha);
            textColor = new Color(Color.White, alpha);

            // Recomputed every frame, so a change to NotificationPosition takes effect on the next
            // draw.
            SetPositionAndRectangle();
            notification = _notifications.Peek();

            // The sprite batch render state is flagged only between Begin and End and is cleared
            // again afterwards.
            GameManager.Instance.RenderContext.SetRenderState(RenderStates.SpriteBatch, true);
            _spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, GameManager.Instance.RenderContext.ScreenScale);
            {
                _spriteBatch.Draw(_background, _container, imageColor);

                // GameThumbnail draws the generic icon at index 0; every other type draws the
                // texture at its enum value, so that value must fall within 0 to 9.
                if (notification.NotificationType == NotificationType.GameThumbnail)
                    _spriteBatch.Draw(_textures[0], _icon, imageColor);
                else
                    _spriteBatch.Draw(_textures[(int)notification.NotificationType], _icon, imageColor);

                if (string.IsNullOrEmpty(notification.Caption) == false)
                {
                    // ProcessText must run right before each DrawString, since it overwrites
                    // _textPos for the given line.
                    ProcessText(1, notification.Caption);
                    _spriteBatch.DrawString(_captionFont, notification.Caption, _textPos, textColor);
                }

                if (string.IsNullOrEmpty(notification.Line1) == false)
                {
                    ProcessText(2, notification.Line1);
                    _spriteBatch.DrawString(_textFont, notification.Line1, _textPos, textColor);
                }

                if (string.IsNullOrEmpty(notification.Line2) == false)
                {
                    ProcessText(3, notification.Line2);
                    _spriteBatch.DrawString(_textFont, notification.Line2, _textPos, textColor);
                }
            }

            _spriteBatch.End();
            GameManager.Instance.RenderContext.SetRenderState(RenderStates.SpriteBatch, false);
        }
        #endregion

        #region ShowNotification
        /// <summary>
        /// Entries are only queued here; nothing appears until Update starts the entry once it
        /// reaches the head of the queue.
        /// </summary>
        public void ShowNotification(string caption, NotificationType type)
        {
            _notifications.Enqueue(new NotificationEntry(caption, String.Empty, String.Empty, type));
        }

        #region string, string, NotificationType
        #region string, string, string, NotificationType
        public void ShowNotification(string caption, string line1, NotificationType type)
        {
            _notifications.Enqueue(new NotificationEntry(caption, line1, String.Empty, type));
        }

        public void ShowNotification(string caption, string line1, string line2, NotificationType type)
        {
            _notifications.Enqueue(new NotificationEntry(caption, line1, line2, type));
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region Internal Methods
        #region LoadContent
        /// <summary>
        /// The content manager and sprite batch are created only when null, so calling this again
        /// after UnloadContent recreates them and reloads every asset.
        /// </summary>
        internal void LoadContent()
        {
            if (_resourceContentMgr == null)
                _resourceContentMgr = new ResourceContentManager(Game.Services, EmbeddedResources.ResourceManagerInstance);

            if (_spriteBatch == null)
                _spriteBatch = new SpriteBatch(GameManager.Instance.RenderContext.GraphicDevice);

            try
            {
                // Line text uses the SM font and the caption the MS font; ProcessText measures
                // each string with the matching font.
                _textFont = _resourceContentMgr.Load<SpriteFont>(EngineAssets.SMSpriteFont);
                _captionFont = _resourceContentMgr.Load<SpriteFont>(EngineAssets.MSSpriteFont);
                _background = _resourceContentMgr.Load<Texture2D>(EngineAssets.NotificationBackground);

                _textures[0] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconGeneric);
                _textures[1] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconBlankSlate);
                _textures[2] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconInfo);
                _textures[3] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconMTMC);
                _textures[4] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconSilent);
                _textures[5] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconNB);
                _textures[6] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconMsgS);
                _textures[7] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconVibrate);
                _textures[8] = _resourceContentMgr.Load<Texture2D>(EngineAssets.Controller);
                _textures[9] = _resourceContentMgr.Load<Texture2D>(EngineAssets.IconError);

                _notificationSfx = _resourceContentMgr.Load<SoundEffect>(EngineAssets.Notification);
            }
            catch (Exception e)
            {
                // Any failing load is rethrown as a ContentException with the original exception
                // inside, and fields loaded before the failing asset keep their new values.
                throw new ContentException(ErrorCodes.Content_FailedLoad(EngineResources.ERR_NOTIF_INIT), e);
            }
        }
        #endregion

        #region UnloadContent
        /// <summary>
        /// After this _spriteBatch is null, so LoadContent must run again before the next Draw.
        /// </summary>
        internal void UnloadContent()
        {
            if (_spriteBatch != null)
            {
                _spriteBatch.Dispose();
                _spriteBatch = null;
            }

            if (_resourceContentMgr != null)
            {
                _resourceContentMgr.Unload();
                _resourceContentMgr.Dispose();
                _resourceContentMgr = null;
            }
        }
        #endregion

        #region SetPositionAndRectangle
        /// <summary>
        /// Places the panel, sized to the background texture, at one of nine anchors inside a 10%
        /// margin of the base screen size, then puts the 64x64 icon 8 px inside its top-left
        /// corner. For a 1280x720 base and a 400x100 background, marginX is 128 and marginY 72, so
        /// BottomRight gives X = 1280 - 128 - 400 = 752 and Y = 720 - 72 - 100 = 548.
        /// </summary>
        void SetPositionAndRectangle()
        {
            int marginX = default,
                marginY = default,
                top = default,
                middle = default,
                bottom = default,
                left = default,
                center = default,
                right = default;

            NotificationPosition pos = default;

            int screenWidth = GameManager.Instance.RenderContext.ScreenWidthBase;
            int screenHeight = GameManager.Instance.RenderContext.ScreenHeightBase;

            marginX = (int)(screenWidth * 0.1f);
            marginY = (int)(screenHeight * 0.1f);

            // The position is reset first, so a NotificationPosition value that falls to the
            // default case leaves the panel at the screen origin.
            _container.X = _container.Y = 0;
            _container.Width = _background.Width;
            _container.Height = _background.Height;

            top = marginY;
            middle = screenHeight / 2 - _container.Height / 2;
            bottom = screenHeight - marginY - _container.Height;

            left = marginX;
            center = screenWidth / 2 - _container.Width / 2;
            right = screenWidth - marginX - _container.Width;

            // The anchor is read through GameManager.Instance.GuideManager, not from this
            // instance's own field.
            pos = GameManager.Instance.GuideManager.NotificationPosition;
            switch (pos)
            {
                case NotificationPosition.TopLeft:
                    _container.X = left;
                    _container.Y = top;
                    break;

                case NotificationPosition.TopCenter:
                    _container.X = center;
                    _container.Y = top;
                    break;

                case NotificationPosition.TopRight:
                    _container.X = right;
                    _container.Y = top;
                    break;

                case NotificationPosition.CenterLeft:
                    _container.X = left;
                    _container.Y = middle;
                    break;

                case NotificationPosition.Center:
                    _container.X = center;
                    _container.Y = middle;
                    break;

                case NotificationPosition.CenterRight:
                    _container.X = right;
                    _container.Y = middle;
                    break;

                case NotificationPosition.BottomLeft:
                    _container.X = left;
                    _container.Y = bottom;
                    break;

                case NotificationPosition.BottomCenter:
                    _container.X = center;
                    _container.Y = bottom;
                    break;

                case NotificationPosition.BottomRight:
                    _container.X = right;
                    _container.Y = bottom;
                    break;

                default:
                    break;
            }

            _icon.X = _container.X + 8;
            _icon.Y = _container.Y + 8;
            _icon.Width = _icon.Height = 64;
        }
        #endregion

        #region ProcessText
        void ProcessText(int mode, string text)
        {
            Vector2 measure = default;

            _textPos.X = _container.X + 194;
            _textPos.Y = _container.Y + 16;

            if (mode == 1)
            {
                measure = _captionFont.MeasureString(text);
            }
            else
            {
                measure = _textFont.MeasureString(text);
                _textPos.Y += _captionFont.LineSpacing * (mode - 1);
            }

            _textPos.X -= (int)(measure.X / 2f);
        }
        #endregion

        #region Update
        /// <summary>
        /// Switches between two states for each head entry. The first call with a non-empty queue
        /// resets the timer, marks the entry shown and plays the sound. Later calls add the elapsed
        /// seconds until 2.5 s have passed, then clear the flag and dequeue. The next entry
        /// therefore starts only on the following Update, and Draw shows nothing for that one
        /// frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (_notifications.Count <= 0)
                return;

            if (_hasShownNotification)
            {
                _visibleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (_visibleTime < 2.5f)
                    return;

                _hasShownNotification = false;
                _notifications.Dequeue();
            }
            else
            {
                _visibleTime = 0.0f;
                _hasShownNotification = true;

                // The sound is optional: if it was never loaded, the entry is still shown,
                // silently.
                if (_notificationSfx == null)
                    return;

                _notificationSfx.Play();
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only forwards to the base class; the sprite batch and content manager are released by
        /// UnloadContent, not here.
        /// </summary>
        protected override void Dispose(bool disposing) => base.Dispose(disposing);
        #endregion
        #endregion
    }
}
