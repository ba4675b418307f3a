using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Collections;
using Elder.Core.Geometry;
using Elder.Core.Graphic;
using Elder.Core.Helper;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Interface
{
    public partial class ImageSpinList : SpinListBase
    {
        // Images stored in this widget.
        private Texture2DCollection _items;

        public Texture2DCollection Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public ImageSpinList(string name, string[] arguments) : this(name, arguments, null, null) { }
        public ImageSpinList(string name, string[] arguments, ActionCallback actionCallback) : this(name, arguments, actionCallback, null) { }
        public ImageSpinList(string name, string[] arguments, ActionCallback actionCallback, ActionCallback selectCallback)
            : base(name, arguments, actionCallback, selectCallback)
        {
            _items = new Texture2DCollection();
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override Point ItemSize
        {
            get
            {
                Point ret = Point.Zero;
                // Reads the selected picture directly, so this requires a non-empty list and a
                // valid Selected index.
                ret.X = _items[Selected].Width;
                ret.Y = _items[Selected].Height;

                return ret;
            }
        }

        public override int TypeId
        {
            // String.GetHashCode is not stable across runtimes, so this id is only good within one
            // running process.
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }

        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
            {
                for (int x = 0; x < arguments.Length; x++)
                {
                    // Pipe seperated list of images to load.
                    String key;
                    String value;
                    if (StringUtils.GetKeyValue(arguments[x], out key, out value))
                    {
                        switch (key)
                        {
                            case "files":
                            {
                                // Split images based on pipes.
                                string[] images = value.Split( '|' );
                                for (int i = 0; i < images.Length; i++)
                                {
                                    // Empty segments, such as from a trailing or doubled pipe, are
                                    // skipped and add neither a picture nor a state.
                                    if (String.IsNullOrEmpty(images[i])) continue;

                                    // Attempt to load from content.
                                    try
                                    {
                                        _items.Add(contentManager.Load<Texture2D>(images[i]));
                                        // ItemStates gets one entry per picture added, in the same
                                        // order, so an item's flags share its index in _items.
                                        // Keep both adds together in each branch.
                                        ItemStates.Add( ItemFlags.None );
                                    }
                                    // Attempt to load from disk.
                                    catch
                                    {
                                        // Reached only when the content pipeline throws for this
                                        // name, so the same string is then read as a file path. If
                                        // that load throws as well, the exception leaves
                                        // LoadContent and the remaining names are skipped.
                                        _items.Add(Texture2D.FromFile(GameManager.Instance.RenderContext.GraphicDevice, images[i]));
                                        ItemStates.Add( ItemFlags.None );
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // The base load runs after the pictures and their states are added.
            base.LoadContent(contentManager);
        }

        public override void UnloadContent()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // Null slots are skipped, so running both UnloadContent and Disposing does not
                // dispose a picture twice.
                if (_items[i] == null) continue;

                _items[i].Dispose();
                _items[i] = null;
            }
            // The list is kept but emptied, so a later LoadContent can fill it again.
            _items.Clear();
            base.UnloadContent();
        }

        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            // Nothing to present while hidden.
            if (!IsVisible)
                return;

            // Pre-presentation work.
            PreDraw( batch, scale, offset, alpha );

            // Draw the indicator
            DrawIndicator(batch, scale, offset, alpha);

            // Calculate absolute rectangle for this spin list information.
            RectangleFP absolute = this.Absolute;

            // Calculate the client area for the spinner slide show
            RectangleFP clientArea = this.ClientArea;

            // Calculate base center of the bounds.
            Vector2 spinListCenter = new Vector2(clientArea.X + (clientArea.Width / 2.0f),
                                                 clientArea.Y + (clientArea.Height / 2.0f));
            // The centre of the client area is shifted by the widget's absolute position to give
            // screen space.
            spinListCenter.X += absolute.X;
            spinListCenter.Y += absolute.Y;

            // Position for the next item.
            Vector2 itemPosition = spinListCenter;

            // Shift by the current spin offset.
            if (Orientation == OrientationType.Horizontal)
                itemPosition.X -= spinPosition;
            else if (Orientation == OrientationType.Vertical)
                itemPosition.Y -= spinPosition;

            // Attempt to draw all of our contents.
            for (int i = 0; i < _items.Count; i++)
            {
                Color modColor;
                float scaleValue;
                // The active (selected) item.
                if (Selected == i)
                {
                    // A nonzero spinTicks marks a transition still running. At zero the selected
                    // item shows its final active colour and scale with no interpolation.
                    if (spinTicks != 0.0f)
                    {
                        // If disabled change the scale and color.
                        if (IsItemDisabled(i))
                        {
                            modColor = Elder.Core.Helper.MathUtils.Interpolate(InactiveDisabledColor, ActiveDisabledColor, spinTicks);
                            scaleValue = Elder.Core.Helper.MathUtils.Interpolate( InactiveScale, ActiveScale, spinTicks );
                        }
                        else
                        {
                            modColor = Elder.Core.Helper.MathUtils.Interpolate(InactiveColor, ActiveColor, spinTicks);
                            scaleValue = Elder.Core.Helper.MathUtils.Interpolate( InactiveScale, ActiveScale, spinTicks );
                        }
                    }
                    else
                    {
                        if (IsItemDisabled(i))
                            modColor = ActiveDisabledColor;
                        else
                            modColor = ActiveColor;

                        scaleValue = ActiveScale;
                    }
                }
                // The last selected item.  Only valid if there was a transition.
                else if (i == selectedLast && spinTicks != 0.0f)
                {
                    // If disabled change the scale and color.
                    if( IsItemDisabled( i ) )
                    {
                        modColor = Elder.Core.Helper.MathUtils.Interpolate( ActiveDisabledColor, InactiveDisabledColor, spinTicks );
                        // Colour and scale run from active to inactive here, the reverse of the
                        // selected item, so the old and new selections fade and shrink, brighten
                        // and grow over the same spinTicks.
                        scaleValue = Elder.Core.Helper.MathUtils.Interpolate( ActiveScale, InactiveScale, spinTicks );
                    }
                    else
                    {
                        modColor = Elder.Core.Helper.MathUtils.Interpolate( ActiveColor, InactiveColor, spinTicks );
                        scaleValue =  Elder.Core.Helper.MathUtils.Interpolate( ActiveScale, InactiveScale, spinTicks );
                    }
                }
                // Not the active item (includes all before or after the selected)
                else
                {
                    // Grap colors.
                    if( IsItemDisabled( i) )
                        modColor = InactiveDisabledColor;
                    else
                        modColor = InactiveColor;

                    scaleValue =  InactiveScale;
                }

                // Only visible items are drawn, but every item takes up its place.
                if (IsItemVisible(i))
                {
                    // Integer division drops a half pixel on odd sizes. A 33 by 20 picture gets an
                    // origin of (16, 10).
                    Vector2 rotationCenter = new Vector2(_items[i].Width / 2, _items[i].Height / 2);

                    // Position is scaled and then offset, and the origin is the picture centre, so
                    // rotation and scaling happen around each item's middle.
                    batch.Draw(_items[i], (itemPosition * scale) + offset, null, this.GetFaded(modColor, alpha), this.Rotation, rotationCenter, scaleValue * scale, this.Effects, this.Layer);
                }

                // Move to the next unscaled position so they don't overlap.
                switch (Orientation)
                {
                    case OrientationType.Horizontal:
                        // The step uses the unscaled width plus Spacer, so enlarging the selected
                        // item does not push its neighbours along.
                        itemPosition.X += _items[i].Width + Spacer;
                        break;
                    case OrientationType.Vertical:
                        itemPosition.Y += _items[i].Height + Spacer;
                        break;
                }
            }

            base.Draw(batch, scale, offset, alpha);
        }

        protected override bool Disposing()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] == null) continue;

                _items[i].Dispose();
                _items[i] = null;
            }
            // After this, _items is null, so Count, ItemSize and Draw can no longer be used.
            _items = null;

            return base.Disposing();
        }
    }
}
