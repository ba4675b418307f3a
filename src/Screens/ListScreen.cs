/*
 * Shows a popup menu of four text items with a header and a hint, and reports the chosen item's
 * index to subscribers of SelectionChanged. The constructor builds the widgets from option
 * strings. It binds up and down to the list's Decrement and Increment, A and Enter to its Select,
 * and the cancel buttons to CloseWithSound. OnItemChosen, handed to the TextList, raises
 * SelectionChanged and closes the screen; cancelling closes it without raising the event. Every
 * caption text comes from DataProvider, and the static helpers cast their object arguments and
 * forward to GUI, audio, string or delegate calls.
 */
namespace Screens {
    using Elder.Core;
    using Elder.Core.Audio;
    using Elder.Core.Interface;
    using Elder.Core.Screen;
    using App.Launcher;
    using App.Security;
    using System;
    using System.Runtime.CompilerServices;

    internal class ListScreen : GuiScreen {
        /// <summary>
        /// Held as object like the other fields, so every use goes through a helper or a cast; set
        /// once in the constructor.
        /// </summary>
        private object header;
        /// <summary>
        /// Must be a ListBase at run time, because the constructor casts it to bind the navigation
        /// buttons and GetSelectedIndex casts it again.
        /// </summary>
        private object list;
        /// <summary>
        /// Backing store for SelectionChanged; it stays null while no handler is attached, which is
        /// how OnItemChosen knows to skip raising it.
        /// </summary>
        private object selectionChanged;

        public ListScreen(GameBase game)
            : base(game)
        {
            // 0.25 seconds becomes a TimeSpan of 250 milliseconds, used for both the enter and the
            // exit transition.
            SetEnterTransitionTime(this, ToTimeSpan(0.25));
            SetExitTransitionTime(this, ToTimeSpan(0.25));
            SetIsPopup(this, true);
            SetFadeBackBuffer(this, true);
            // The caption option is "Caption=" followed by the DataProvider text, so a text of
            // Title gives Caption=Title.
            this.header = new Text("header", new string[] { "Position=30% 25%", "Size=40% 10%", "Font=Content/Fonts/Default", (string) JoinTwoParts("Caption=", GetHeaderCaption()) });
            // The hint caption is three DataProvider texts concatenated in order with nothing
            // between them, so parts A, B and C give Caption=ABC.
            object hint = new Text("hint", new string[] { "Position=0 110%", "Size=40% 5%", "Font=Content/Fonts/Default", "Caption=" + (string) JoinParts(new string[] { (string) GetHintStart(), (string) GetHintMiddle(), (string) GetHintEnd() }) });
            // Labels are joined with a vertical bar, so labels R, S, T and L give Items=R|S|T|L;
            // OnItemChosen is passed to the list as its callback.
            this.list = new TextList("list", new string[] { "Position=30% 40%", "Size=40% 30%", "Font=Content/Fonts/Default", "Items=" + string.Join("|", new string[] { (string) GetResumeLabel(), (string) GetRestartLabel(), (string) GetSettingsLabel(), (string) GetLeaveLabel() }) }, this.OnItemChosen);
            // The hint is attached to the list widget rather than the screen, so only the header
            // and the list are added to the screen below.
            AddChildWidget(this.list, hint);
            AddScreenWidget(this, this.header);
            AddScreenWidget(this, this.list);
            // The list field is object, so it is cast to ListBase for each button binding.
            SubscribeUpPressed(this, new GuiScreen.ActionCallback(((ListBase) this.list).Decrement));
            SubscribeDownPressed(this, new GuiScreen.ActionCallback(((ListBase) this.list).Increment));
            SubscribeAPressed(this, new GuiScreen.ActionCallback(((ListBase) this.list).Select));
            SubscribeEnterPressed(this, new GuiScreen.ActionCallback(((ListBase) this.list).Select));
            // B, Escape and Back all close through CloseWithSound, which does not raise
            // SelectionChanged.
            SubscribeBPressed(this, new GuiScreen.ActionCallback(this.CloseWithSound));
            SubscribeEscapePressed(this, new GuiScreen.ActionCallback(this.CloseWithSound));
            SubscribeBackPressed(this, new GuiScreen.ActionCallback(this.CloseWithSound));
        }

        /// <summary>
        /// Starts the screen's exit, then plays the file given by
        /// StringDecryptor.DecryptString2(3740) through the game's audio manager; the value Play2D
        /// returns is not kept.
        /// </summary>
        private void CloseWithSound()
        {
            this.Exit();
            this.Game.System.AudioManager.Play2D(StringDecryptor.DecryptString2(3740));
        }

        protected override bool Disposing()
        {
            return base.Disposing();
        }

        /// <summary>
        /// Raises SelectionChanged with the index read from the list's Selected property, then
        /// exits; the exit happens even when no handler is attached.
        /// </summary>
        private void OnItemChosen(int selected)
        {
            if (this.selectionChanged != null)
            {
                InvokeSelectionChanged(this.selectionChanged, GetSelectedIndex(this.list));
            }
            this.Exit();
        }

        internal static TimeSpan ToTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        internal static void SetEnterTransitionTime(object screen, TimeSpan time)
        {
            ((ScreenBase) screen).TransitionTimeEnter = time;
        }

        internal static void SetExitTransitionTime(object screen, TimeSpan time)
        {
            ((ScreenBase) screen).TransitionTimeExit = time;
        }

        internal static void SetIsPopup(object screen, bool value)
        {
            ((ScreenBase) screen).IsPopup = value;
        }

        internal static void SetFadeBackBuffer(object screen, bool value)
        {
            ((GuiScreen) screen).FadeBackBuffer = value;
        }

        /// <summary>
        /// Delegate.Combine returns the other argument when one is null, so the first handler added
        /// simply becomes the stored value.
        /// </summary>
        internal static object CombineSelectionHandlers(object first, object second)
        {
            return Delegate.Combine((Delegate) first, (Delegate) second);
        }

        internal static object GetHeaderCaption()
        {
            return DataProvider.bbd();
        }

        internal static object JoinTwoParts(object a, object b)
        {
            return string.Concat((string) a, (string) b);
        }

        internal static void AddChildWidget(object parent, object widgetBase)
        {
            ((WidgetBase) parent).AddWidget((WidgetBase) widgetBase);
        }

        internal static object GetResumeLabel()
        {
            return DataProvider.bbu();
        }

        internal static object GetRestartLabel()
        {
            return DataProvider.bbq();
        }

        internal static object GetSettingsLabel()
        {
            return DataProvider.bbs();
        }

        internal static object GetLeaveLabel()
        {
            return DataProvider.azy();
        }

        /// <summary>
        /// The argument must be a string array; string.Concat joins its elements with no separator
        /// and treats null elements as empty.
        /// </summary>
        internal static object JoinParts(object parts)
        {
            return string.Concat((string[]) parts);
        }

        internal static void AddScreenWidget(object screen, object widgetBase)
        {
            ((GuiScreen) screen).AddWidget((WidgetBase) widgetBase);
        }

        internal static object GetHintStart()
        {
            return DataProvider.bcu();
        }

        internal static object GetHintMiddle()
        {
            return DataProvider.bco();
        }

        internal static object GetHintEnd()
        {
            return DataProvider.bcr();
        }

        internal static void SubscribeUpPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnUpPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeDownPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnDownPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeAPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnAPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeEnterPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnEnterPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeBPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnBPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeEscapePressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnEscapePressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeBackPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnBackPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static object RemoveSelectionHandler(object source, object value)
        {
            return Delegate.Remove((Delegate) source, (Delegate) value);
        }

        internal static void ExitScreen(object screen)
        {
            ((ScreenBase) screen).Exit();
        }

        internal static object GetGame(object screen)
        {
            return ((ScreenBase) screen).Game;
        }

        internal static object GetSystem(object game)
        {
            return ((GameBase) game).System;
        }

        internal static object GetAudioManager(object manager)
        {
            return ((GameManager) manager).AudioManager;
        }

        internal static object PlaySound2D(object audioManager, object file)
        {
            return ((AudioManager) audioManager).Play2D((string) file);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object is not a ListBase.
        /// </summary>
        internal static int GetSelectedIndex(object listBase)
        {
            return ((ListBase) listBase).Selected;
        }

        internal static void InvokeSelectionChanged(object handler, int selected)
        {
            ((SelectionChangedHandler) handler).Invoke(selected);
        }

        /// <summary>
        /// Custom accessors keep the combined delegate in an object field; Synchronized makes each
        /// accessor lock on the screen instance, so concurrent add and remove calls do not
        /// overwrite each other's result.
        /// </summary>
        public event SelectionChangedHandler SelectionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.selectionChanged = CombineSelectionHandlers(this.selectionChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                // Delegate.Remove yields null once the last handler is removed, returning the
                // screen to the state where OnItemChosen skips the event.
                this.selectionChanged = RemoveSelectionHandler(this.selectionChanged, value);
            }
        }

        /// <summary>
        /// Subscribers receive the index of the chosen list item.
        /// </summary>
        public delegate void SelectionChangedHandler(int selected);
    }
}
