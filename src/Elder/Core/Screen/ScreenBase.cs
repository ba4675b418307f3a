/*
 * Drives one game screen through entering, active, hidden and exiting states, and derives drawing
 * values from a transition progress kept between 0 and 1. Each frame, Update(gameTime,
 * otherHasFocus, otherCovers) raises focus events, steps the transition through UpdateTransition,
 * picks the new state and can remove the screen from the screen manager. Exit either starts a
 * timed exit or removes the screen at once. The boolean properties share one ScreenFlags field,
 * one bit each. The screen either owns a ContentManager created by LoadContent, unloaded by
 * UnloadContent and disposed by Dispose, or uses the screen manager's shared one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Screen
{
    public abstract partial class ScreenBase : Controllers.Controllable, IDisposable
    {
        private GameBase game;
        private TimeSpan transitionTimeEnter, transitionTimeExit;
        private TransitionFlags transitionTypeEnter, transitionTypeExit;
        /// <summary>
        /// Progress of the current transition: 0 is fully out and 1 is fully in. UpdateTransition
        /// clamps it back into that range after every step.
        /// </summary>
        private float transition;
        private ScreenState state;
        /// <summary>
        /// Sign of the last step UpdateTransition applied: +1 while moving in, -1 while moving out.
        /// </summary>
        private int transitionDirection;
        /// <summary>
        /// Packs every boolean property into bits. Most setters clear their bit first and then set
        /// it only when the value is true.
        /// </summary>
        private ScreenFlags screenFlags;
        private Point screenSizeInPixels;
        private Point screenOrigin;
        private ScreenEventHandler onEnter, onExit, onFocusGained, onFocusLost, onShow, onHide;
        /// <summary>
        /// Created by LoadContent unless the screen uses the shared ContentManager.
        /// </summary>
        private ContentManager ownContentManager;

        /// <summary>
        /// Set from the result of Disposing the first time Dispose succeeds.
        /// </summary>
        [NonSerialized]
        private bool isDisposed;


        public abstract void Draw(GameTime gameTime);

        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// The width and height are the distances the slide transitions in TransitionOffset travel.
        /// </summary>
        public ScreenBase(GameBase game)
            : this(game, 1280, 720)
        { }

        /// <summary>
        /// A screen of width x height pixels; it starts entering, not yet shown.
        /// </summary>
        public ScreenBase(GameBase game, int width, int height)
        {
            this.game = game;
            screenSizeInPixels = new Point(width, height);
            screenOrigin = Point.Zero;
            // Starting as Entering with IsHidden set means the first Update that finishes entering
            // clears IsHidden, which raises OnShow.
            state = ScreenState.Entering;
            screenFlags = ScreenFlags.IsHidden;
        }

        /// <summary>
        /// Returns null for a non-shared screen until LoadContent has run.
        /// </summary>
        public ContentManager ContentManager
        {
            get
            {
                if (UseSharedContentManager)
                    return GameManager.Instance.ScreenManager.ContentManager;
                return ownContentManager;
            }
        }

        public bool ForceUpdate
        {
            get { return (screenFlags & ScreenFlags.ForceUpdate) != 0; }
            set
            {
                screenFlags &= ~ScreenFlags.ForceUpdate;
                if (value)
                    screenFlags |= ScreenFlags.ForceUpdate;
            }
        }

        public GameBase Game
        {
            get { return game; }
        }

        /// <summary>
        /// False whenever another screen has focus, and also in the Hidden and Exiting states.
        /// </summary>
        public bool IsActive
        {
            get { return !otherScreenHasFocus && (state == ScreenState.Entering || state == ScreenState.Active); }
        }

        public bool IsEntered
        {
            get { return (screenFlags & ScreenFlags.IsEntered) != 0; }
            private set
            {
                screenFlags &= ~ScreenFlags.IsEntered;
                if (value)
                    screenFlags |= ScreenFlags.IsEntered;
            }
        }

        public bool IsExiting
        {
            get { return (screenFlags & ScreenFlags.IsExiting) != 0; }
            private set
            {
                screenFlags &= ~ScreenFlags.IsExiting;
                if (value)
                    screenFlags |= ScreenFlags.IsExiting;
            }
        }

        public bool IsFocused
        {
            get { return (screenFlags & ScreenFlags.IsFocused) != 0; }
            private set
            {
                if (value)
                {
                    screenFlags |= ScreenFlags.IsFocused;
                    return;
                }
                screenFlags &= ~ScreenFlags.IsFocused;
            }
        }

        /// <summary>
        /// The bit changes before the event is raised, so handlers already see the new value. The
        /// raise method then sets IsHidden again, which finds nothing to change, so the recursion
        /// stops there. Setting the same value twice raises nothing.
        /// </summary>
        public bool IsHidden
        {
            get { return (screenFlags & ScreenFlags.IsHidden) != 0; }
            private set
            {
                if (value && !IsHidden)
                {
                    screenFlags |= ScreenFlags.IsHidden;
                    OnHideRaiseEvent();
                }
                else if (!value && IsHidden)
                {
                    screenFlags &= ~ScreenFlags.IsHidden;
                    OnShowRaiseEvent();
                }
            }
        }

        public bool IsPopup
        {
            get { return (screenFlags & ScreenFlags.IsPopup) != 0; }
            set
            {
                screenFlags &= ~ScreenFlags.IsPopup;
                if (value)
                    screenFlags |= ScreenFlags.IsPopup;
            }
        }

        /// <summary>
        /// Exiting screens stay visible so their exit transition can be drawn; NeverCovered keeps a
        /// screen visible in every state.
        /// </summary>
        public bool IsVisible
        {
            get { return IsActive || state == ScreenState.Exiting || NeverCovered; }
        }

        public bool NeverCovered
        {
            set
            {
                screenFlags &= ~ScreenFlags.NeverCovered;
                if (value)
                    screenFlags |= ScreenFlags.NeverCovered;
            }
            get { return (screenFlags & ScreenFlags.NeverCovered) != 0; }
        }

        /// <summary>
        /// Holds the otherHasFocus argument of the last Update call.
        /// </summary>
        private bool otherScreenHasFocus
        {
            get { return (screenFlags & ScreenFlags.OtherScreenHasFocus) != 0; }
            set
            {
                if (value)
                {
                    screenFlags |= ScreenFlags.OtherScreenHasFocus;
                    return;
                }
                screenFlags &= ~ScreenFlags.OtherScreenHasFocus;
            }
        }

        public ScreenState State
        {
            get { return state; }
            set { state = value; }
        }

        public float Transition
        {
            get { return transition; }
            set { transition = value; }
        }

        /// <summary>
        /// Fades only while a transition with AlphaFade runs in the current direction; otherwise
        /// the screen is fully opaque. For example, Transition 0.5 gives 127.5, which the cast
        /// truncates to 127.
        /// </summary>
        public byte TransitionAlpha
        {
            get
            {
                if (State == ScreenState.Entering && (transitionTypeEnter & TransitionFlags.AlphaFade) != 0)
                    return (byte)(Transition * 255f);
                if (State == ScreenState.Exiting && (transitionTypeExit & TransitionFlags.AlphaFade) != 0)
                    return (byte)(Transition * 255f);
                return 0xff;
            }
        }

        /// <summary>
        /// Only the first matching slide bit counts, checked in the order bottom, top, left, right.
        /// For example, with SlideBottom, height 720 and Transition 0.25, the offset is 720 - 180 =
        /// 540 pixels down; at 1 it is 0. When exiting, Transition falls, so the screen slides back
        /// out the same way.
        /// </summary>
        public Vector2 TransitionOffset
        {
            get
            {
                TransitionFlags flags;
                if (State == ScreenState.Entering)
                    flags = transitionTypeEnter;
                else if (State == ScreenState.Exiting)
                    flags = transitionTypeExit;
                else
                    return Vector2.Zero;

                if ((flags & TransitionFlags.SlideBottom) != 0)
                    return new Vector2(0f, screenSizeInPixels.Y - screenSizeInPixels.Y * Transition);
                if ((flags & TransitionFlags.SlideTop) != 0)
                    return new Vector2(0f, (-screenSizeInPixels.Y) + screenSizeInPixels.Y * Transition);
                if ((flags & TransitionFlags.SlideLeft) != 0)
                    return new Vector2((-screenSizeInPixels.X) + screenSizeInPixels.X * Transition, 0f);
                if ((flags & TransitionFlags.SlideRight) != 0)
                    return new Vector2(screenSizeInPixels.X - screenSizeInPixels.X * Transition, 0f);
                return Vector2.Zero;
            }
        }

        public TimeSpan TransitionTimeEnter
        {
            get { return transitionTimeEnter; }
            set { transitionTimeEnter = value; }
        }

        public TransitionFlags TransitionTypeEnter
        {
            get { return transitionTypeEnter; }
            set { transitionTypeEnter = value; }
        }

        public TimeSpan TransitionTimeExit
        {
            get { return transitionTimeExit; }
            set { transitionTimeExit = value; }
        }

        public TransitionFlags TransitionTypeExit
        {
            get { return transitionTypeExit; }
            set { transitionTypeExit = value; }
        }

        /// <summary>
        /// While entering, ZoomIn grows the scale from 0 to 1, and ZoomOut shrinks it from 2 to 1
        /// (Transition 0.25 gives 1.75). While exiting, Transition falls, so ZoomIn grows the scale
        /// from 1 to 2 and ZoomOut shrinks it from 1 to 0. If both bits are set, ZoomIn wins.
        /// </summary>
        public float TransitionZoom
        {
            get
            {
                if (State == ScreenState.Entering)
                {
                    if ((transitionTypeEnter & TransitionFlags.ZoomIn) != 0)
                        return Transition;
                    if ((transitionTypeEnter & TransitionFlags.ZoomOut) != 0)
                        return 1f + (1f - Transition);
                }
                else if (State == ScreenState.Exiting)
                {
                    if ((transitionTypeExit & TransitionFlags.ZoomIn) != 0)
                        return 1f + (1f - Transition);
                    if ((transitionTypeExit & TransitionFlags.ZoomOut) != 0)
                        return Transition;
                }
                return 1f;
            }
        }

        public bool UseSharedContentManager
        {
            get { return (screenFlags & ScreenFlags.UseSharedContentManager) != 0; }
            set {
                screenFlags &= ~ScreenFlags.UseSharedContentManager;
                if (value)
                    screenFlags |= ScreenFlags.UseSharedContentManager;
            }
        }

        /// <summary>
        /// Each add and remove accessor holds the instance lock, so subscriptions made from
        /// different threads do not lose each other's handlers.
        /// </summary>
        public event ScreenEventHandler OnEnter
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onEnter = (ScreenEventHandler)Delegate.Combine(onEnter, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onEnter = (ScreenEventHandler)Delegate.Remove(onEnter, value); }
        }

        /// <summary>
        /// Called by the first UpdateTransition call, whichever direction it steps; setting
        /// IsEntered afterwards keeps it from firing again.
        /// </summary>
        private void OnEnterRaiseEvent()
        {
            if (onEnter != null)
                onEnter(this);
            IsEntered = true;
        }

        public event ScreenEventHandler OnExit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onExit = (ScreenEventHandler)Delegate.Combine(onExit, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onExit = (ScreenEventHandler)Delegate.Remove(onExit, value); }
        }

        /// <summary>
        /// Raised just before the screen is removed from the screen manager, from either Update or
        /// Exit.
        /// </summary>
        private void OnExitRaiseEvent()
        {
            if (onExit != null)
                onExit(this);
        }

        public event ScreenEventHandler OnFocusLost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onFocusLost = (ScreenEventHandler)Delegate.Combine(onFocusLost, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onFocusLost = (ScreenEventHandler)Delegate.Remove(onFocusLost, value); }
        }

        /// <summary>
        /// Handlers run while IsFocused is still true; the flag is cleared afterwards.
        /// </summary>
        private void OnFocusLostRaiseEvent()
        {
            if (onFocusLost != null)
                onFocusLost(this);
            IsFocused = false;
        }

        public event ScreenEventHandler OnFocusGained
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onFocusGained = (ScreenEventHandler)Delegate.Combine(onFocusGained, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onFocusGained = (ScreenEventHandler)Delegate.Remove(onFocusGained, value); }
        }

        /// <summary>
        /// Handlers run while IsFocused is still false; the flag is set afterwards.
        /// </summary>
        private void OnFocusGainedRaiseEvent()
        {
            if (onFocusGained != null)
                onFocusGained(this);
            IsFocused = true;
        }

        public event ScreenEventHandler OnShow
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onShow = (ScreenEventHandler)Delegate.Combine(onShow, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onShow = (ScreenEventHandler)Delegate.Remove(onShow, value); }
        }

        private void OnShowRaiseEvent()
        {
            if (onShow != null)
                onShow(this);
            // When reached through the IsHidden setter the bit is already clear, so this
            // assignment changes nothing.
            IsHidden = false;
        }

        public event ScreenEventHandler OnHide
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onHide = (ScreenEventHandler)Delegate.Combine(onHide, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onHide = (ScreenEventHandler)Delegate.Remove(onHide, value); }
        }

        private void OnHideRaiseEvent()
        {
            if (onHide != null)
                onHide(this);
            IsHidden = true;
        }

        /// <summary>
        /// Overrides that load assets into ContentManager must call this first when the screen does
        /// not use the shared manager, since the getter returns null until then.
        /// </summary>
        public virtual void LoadContent()
        {
            if (UseSharedContentManager)
                return;
            ownContentManager = new ContentManager(Game.Services);
        }

        /// <summary>
        /// For a non-shared screen this requires LoadContent to have run, because ownContentManager
        /// is otherwise null.
        /// </summary>
        public virtual void UnloadContent()
        {
            if (UseSharedContentManager)
                return;
            ownContentManager.Unload();
        }

        /// <summary>
        /// Runs the per-frame state machine in a fixed order: cover override, focus events, then
        /// only one of three branches (exiting, covered, uncovered). Each branch returns after a
        /// single UpdateTransition call.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherHasFocus, bool otherCovers)
        {
            // A NeverCovered screen always takes the uncovered branch unless it is exiting.
            if (NeverCovered)
                otherCovers = false;
            otherScreenHasFocus = otherHasFocus;

            // Focus events fire only when the focus actually changes, not on every frame.
            if (!otherScreenHasFocus)
            {
                if (!IsFocused)
                    OnFocusGainedRaiseEvent();
            }
            else if (IsFocused)
            {
                OnFocusLostRaiseEvent();
            }

            // A requested exit takes priority over covering. With a 500 ms exit time and 16 ms
            // frames, Transition falls by 0.032 per frame, so a fully shown screen takes about 31
            // frames before OnExit fires and the screen is removed.
            if (IsExiting)
            {
                state = ScreenState.Exiting;
                if (UpdateTransition(gameTime, transitionTimeExit, -1))
                    return;
                OnExitRaiseEvent();
                GameManager.Instance.ScreenManager.Remove(this);
                IsExiting = false;
                return;
            }

            // A covered screen transitions out using the exit time. It reports the Exiting state
            // while moving so it stays visible, then becomes Hidden at 0. Once uncovered, it moves
            // back in through the Entering state.
            if (otherCovers)
            {
                if (UpdateTransition(gameTime, transitionTimeExit, -1))
                {
                    state = ScreenState.Exiting;
                    return;
                }
                IsHidden = true;
                state = ScreenState.Hidden;
                return;
            }

            // An uncovered screen moves towards 1. When already at 1, this call returns false
            // every frame, so the screen stays Active.
            if (UpdateTransition(gameTime, transitionTimeEnter, 1))
            {
                state = ScreenState.Entering;
                return;
            }
            IsHidden = false;
            state = ScreenState.Active;
        }

        /// <summary>
        /// Returns true while the transition is still strictly between 0 and 1, and false once it
        /// reaches or passes a bound. For example, 0.98 plus a step of 0.032 gives 1.012, which is
        /// clamped to 1 and returns false.
        /// </summary>
        protected virtual bool UpdateTransition(GameTime gameTime, TimeSpan duration, int direction)
        {
            if (!IsEntered)
                OnEnterRaiseEvent();

            float step;
            // A zero duration makes the step 1, so the transition finishes in a single call.
            if (duration == TimeSpan.Zero)
                step = 1f;
            else
                step = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / duration.TotalMilliseconds);
            transition += step * direction;
            transitionDirection = direction;

            if (transition <= 0f || transition >= 1f)
            {
                transition = MathHelper.Clamp(transition, 0f, 1f);
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a non-zero exit time this only sets IsExiting; OnExit and removal happen in a later
        /// Update. With a zero exit time the screen is removed at once, with no exit transition.
        /// </summary>
        public virtual void Exit()
        {
            if (TransitionTimeExit != TimeSpan.Zero)
            {
                IsExiting = true;
                return;
            }
            OnExitRaiseEvent();
            GameManager.Instance.ScreenManager.Remove(this);
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Disposing runs on each call until it returns true, so an override that returns false
        /// gets retried. SuppressFinalize is called either way.
        /// </summary>
        public void Dispose()
        {
            if (!isDisposed)
                isDisposed = Disposing();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should return true only once their cleanup is complete, because that result
        /// becomes IsDisposed. Nulling the field prevents a second Dispose of the same manager.
        /// </summary>
        protected virtual bool Disposing()
        {
            if (!UseSharedContentManager && ownContentManager != null)
            {
                ownContentManager.Dispose();
                ownContentManager = null;
            }
            return true;
        }

        /// <summary>
        /// The sender is the screen that raised the event.
        /// </summary>
        public delegate void ScreenEventHandler(ScreenBase sender);
    }
}
