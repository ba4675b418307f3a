/*
 * Shows a screen with a header, a text input and a three-item spin list, and reports the user's
 * decision through the TransitionRequested event, whose first subscriber is the handler passed to
 * the constructor. Left and right step the spin list. Enter or A call OnAccept, and Escape, B or
 * Back call OnCancel; both raise the event with the current input text and spin index, then exit.
 * When the screen's enter event fires, four button-ignore flags are set and a status message built
 * from five parts is shown, and the exit event clears the flags again. The static helpers cast
 * their object arguments and forward to GUI, configuration, string or delegate calls.
 */
namespace Screens {
    using Elder.Core;
    using Elder.Core.Interface;
    using Elder.Core.Screen;
    using App.Launcher;
    using App.Security;
    using System;
    using System.Runtime.CompilerServices;

    internal class TransitionScreen : GuiScreen {
        private object header;
        /// <summary>
        /// Must be a TextInput at run time, since GetInputValue casts it to read the typed text.
        /// </summary>
        private object input;
        /// <summary>
        /// Must be a SpinListBase, as both the constructor and GetSelectedIndex cast it to that
        /// type.
        /// </summary>
        private object spinList;
        /// <summary>
        /// Backing store for TransitionRequested; it is null when no handler is attached, and then
        /// accept and cancel only exit.
        /// </summary>
        private object transitionRequested;

        public TransitionScreen(GameBase game, TransitionHandler handler)
            : base(game)
        {
            // 0.5 seconds gives 500 milliseconds for each transition, and both transitions use an
            // alpha fade.
            SetEnterTransitionTime(this, ToTimeSpan(0.5));
            SetExitTransitionTime(this, ToTimeSpan(0.5));
            SetEnterTransitionType(this, TransitionFlags.AlphaFade);
            SetExitTransitionType(this, TransitionFlags.AlphaFade);
            // The handler is attached before any widget exists; a null handler leaves the event
            // empty, because combining two null delegates yields null.
            this.TransitionRequested += handler;
            this.header = new Text("header", new string[] { "Position=10% 20%", "Size=80% 10%", "Font=Content/Fonts/Default", "Caption=" + (string) GetHeaderCaption() });
            // The input starts with an empty value and is marked selected; its prompt text follows
            // "PreInput=" in the option list.
            this.input = new TextInput("input", new string[] { "Position=10% 40%", "Size=80% 10%", "Font=Content/Fonts/Default", "Value=", "Length=16", "IsSelected=true", "PreInput=" + (string) GetInputPrompt() });
            // The labels are the digits 1 to 3, but the event reports the spin list's Selected
            // index, not the label text.
            this.spinList = new TextSpinList("choice", new string[] { "Position=10% 60%", "Size=80% 10%", "Font=Content/Fonts/Default", "Items=1|2|3" });
            AddScreenWidget(this, this.header);
            AddScreenWidget(this, this.input);
            AddScreenWidget(this, this.spinList);
            SubscribeLeftPressed(this, new GuiScreen.ActionCallback(((SpinListBase) this.spinList).Decrement));
            SubscribeRightPressed(this, new GuiScreen.ActionCallback(((SpinListBase) this.spinList).Increment));
            // Accept and cancel each have several buttons: Enter and A accept, while Escape, B and
            // Back cancel.
            SubscribeEnterPressed(this, new GuiScreen.ActionCallback(this.OnAccept));
            SubscribeAPressed(this, new GuiScreen.ActionCallback(this.OnAccept));
            SubscribeEscapePressed(this, new GuiScreen.ActionCallback(this.OnCancel));
            SubscribeBPressed(this, new GuiScreen.ActionCallback(this.OnCancel));
            SubscribeBackPressed(this, new GuiScreen.ActionCallback(this.OnCancel));
            // DisableKeys and PostStatusMessage go on the enter event and EnableKeys on the exit
            // event, so the four ignore flags are set from entering until exiting.
            SubscribeEnter(this, new ScreenBase.ScreenEventHandler(this.DisableKeys));
            SubscribeEnter(this, new ScreenBase.ScreenEventHandler(this.PostStatusMessage));
            SubscribeExit(this, new ScreenBase.ScreenEventHandler(this.EnableKeys));
        }

        private void ApplySession(bool confirmed, string name, int port, int gameMode)
        {
            // Only a true flag writes the session settings. When the flag is false, Config.Profile is
            // left exactly as it was.
            if (!confirmed)
            {
                return;
            }
            Config.Profile.Name = name;
            Config.Profile.Id = CreateId().ToString();
            Config.Profile.ard = port + 1;
            Config.Profile.are = 0;
        }

        /// <summary>
        /// Raises the event with confirmed false but still passes the current input text and spin
        /// index; the screen exits whether or not a handler ran.
        /// </summary>
        private void OnCancel()
        {
            if (this.transitionRequested != null)
            {
                InvokeTransition(this.transitionRequested, false, GetInputValue(this.input), GetSelectedIndex(this.spinList), 0);
            }
            this.Exit();
        }

        /// <summary>
        /// Differs from OnCancel only in passing confirmed as true.
        /// </summary>
        private void OnAccept()
        {
            if (this.transitionRequested != null)
            {
                InvokeTransition(this.transitionRequested, true, GetInputValue(this.input), GetSelectedIndex(this.spinList), 0);
            }
            this.Exit();
        }

        /// <summary>
        /// Concatenates five parts in index order, with DataProvider texts at positions 0, 2 and 4
        /// and StringDecryptor strings at 1 and 3, with no separators. It then passes the result to
        /// Config.ShowMessage. Positions 2 and 4 call the same DataProvider methods as the hint in
        /// ListScreen.
        /// </summary>
        private void PostStatusMessage(ScreenBase screenBase)
        {
            string[] text = new string[5];
            text[0] = (string) FetchFirstPart();
            text[1] = StringDecryptor.DecryptString2(3608);
            text[2] = (string) FetchThirdPart();
            text[3] = StringDecryptor.DecryptString2(3612);
            text[4] = (string) FetchFifthPart();
            ShowNotice(JoinParts(text));
        }

        /// <summary>
        /// Undoes DisableKeys by clearing the same four flags; the screenBase argument is not read.
        /// </summary>
        private void EnableKeys(ScreenBase screenBase)
        {
            this.IgnoreYKey = false;
            this.IgnoreXKey = false;
            this.IgnoreBKey = false;
            this.IgnoreAKey = false;
        }

        /// <summary>
        /// Sets the Y, X, B and A ignore flags to true; the screenBase argument is not read.
        /// </summary>
        private void DisableKeys(ScreenBase screenBase)
        {
            this.IgnoreYKey = true;
            this.IgnoreXKey = true;
            this.IgnoreBKey = true;
            this.IgnoreAKey = true;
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

        internal static void SetEnterTransitionType(object screen, TransitionFlags flags)
        {
            ((ScreenBase) screen).TransitionTypeEnter = flags;
        }

        internal static void SetExitTransitionType(object screen, TransitionFlags flags)
        {
            ((ScreenBase) screen).TransitionTypeExit = flags;
        }

        internal static void SetSoundExit(object screen, object sound)
        {
            ((GuiScreen) screen).SoundExit = (string) sound;
        }

        internal static object FetchFirstPart()
        {
            return DataProvider.bct();
        }

        internal static object FetchThirdPart()
        {
            return DataProvider.bco();
        }

        internal static object FetchFifthPart()
        {
            return DataProvider.bcr();
        }

        /// <summary>
        /// string.Concat over the array treats null elements as empty strings, so a null part
        /// shortens the message instead of throwing.
        /// </summary>
        internal static object JoinParts(object parts)
        {
            return string.Concat((string[]) parts);
        }

        /// <summary>
        /// Passes the object unchanged to Config.ShowMessage.
        /// </summary>
        internal static void ShowNotice(object value)
        {
            Config.ShowMessage(value);
        }

        internal static object GetHeaderCaption()
        {
            return DataProvider.azr();
        }

        internal static object JoinTwoParts(object a, object b)
        {
            return string.Concat((string) a, (string) b);
        }

        internal static void AddChildWidget(object parent, object widgetBase)
        {
            ((WidgetBase) parent).AddWidget((WidgetBase) widgetBase);
        }

        internal static object GetInputPrompt()
        {
            return DataProvider.baw();
        }

        internal static object JoinThreeParts(object a, object b, object c)
        {
            return string.Concat((string) a, (string) b, (string) c);
        }

        internal static void AddScreenWidget(object screen, object widgetBase)
        {
            ((GuiScreen) screen).AddWidget((WidgetBase) widgetBase);
        }

        internal static void SubscribeLeftPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnLeftPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeRightPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnRightPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeEnterPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnEnterPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeAPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnAPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeEscapePressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnEscapePressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeBPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnBPressed += (GuiScreen.ActionCallback) callback;
        }

        internal static void SubscribeBackPressed(object screen, object callback)
        {
            ((GuiScreen) screen).OnBackPressed += (GuiScreen.ActionCallback) callback;
        }

        /// <summary>
        /// Delegate.Combine returns the other argument when one is null, so the first handler added
        /// becomes the stored value.
        /// </summary>
        internal static object CombineHandlers(object first, object second)
        {
            return Delegate.Combine((Delegate) first, (Delegate) second);
        }

        internal static void SubscribeEnter(object screen, object value)
        {
            ((ScreenBase) screen).OnEnter += (ScreenBase.ScreenEventHandler) value;
        }

        internal static void SubscribeExit(object screen, object value)
        {
            ((ScreenBase) screen).OnExit += (ScreenBase.ScreenEventHandler) value;
        }

        /// <summary>
        /// Delegate.Remove returns null once the last handler is gone, which is what the null
        /// checks in OnAccept and OnCancel test.
        /// </summary>
        internal static object RemoveHandler(object source, object value)
        {
            return Delegate.Remove((Delegate) source, (Delegate) value);
        }

        internal static Guid CreateId()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Returns the input's Value as object; InvokeTransition casts it back to string.
        /// </summary>
        internal static object GetInputValue(object textInput)
        {
            return ((TextInput) textInput).Value;
        }

        /// <summary>
        /// Reads Selected from the spin list, which the constructor fills with three items from
        /// Items=1|2|3.
        /// </summary>
        internal static int GetSelectedIndex(object spin)
        {
            return ((SpinListBase) spin).Selected;
        }

        /// <summary>
        /// Casts and calls the handler; for a multicast delegate every subscriber receives the same
        /// four arguments.
        /// </summary>
        internal static void InvokeTransition(object handler, bool confirmed, object value, int selected, int mode)
        {
            ((TransitionHandler) handler).Invoke(confirmed, (string) value, selected, mode);
        }

        internal static void ExitScreen(object screen)
        {
            ((ScreenBase) screen).Exit();
        }

        internal static void SetIgnoreYKey(object screen, bool value)
        {
            ((GuiScreen) screen).IgnoreYKey = value;
        }

        internal static void SetIgnoreXKey(object screen, bool value)
        {
            ((GuiScreen) screen).IgnoreXKey = value;
        }

        internal static void SetIgnoreBKey(object screen, bool value)
        {
            ((GuiScreen) screen).IgnoreBKey = value;
        }

        internal static void SetIgnoreAKey(object screen, bool value)
        {
            ((GuiScreen) screen).IgnoreAKey = value;
        }

        /// <summary>
        /// Each accessor is Synchronized and locks on the screen instance, so concurrent add and
        /// remove calls do not lose updates to the stored delegate.
        /// </summary>
        public event TransitionHandler TransitionRequested
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.transitionRequested = CombineHandlers(this.transitionRequested, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.transitionRequested = RemoveHandler(this.transitionRequested, value);
            }
        }

        /// <summary>
        /// Raised with confirmed true on accept and false on cancel. name is the text input value,
        /// choice is the spin-list index, and gameMode is always 0 from this screen.
        /// </summary>
        public delegate void TransitionHandler(bool confirmed, string name, int choice, int gameMode);
    }
}
