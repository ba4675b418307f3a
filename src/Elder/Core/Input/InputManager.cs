using Elder.Core.Exceptions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Elder.Core.Input
{
    /// <summary>
    /// Input Manager that interfaces all types of input into one easy to use one.
    /// </summary>
    public partial class InputManager : GameComponent
    {
        #region Field Region

        private Dictionary<string, SignalBinding>[] bindings;
        private KeyboardState[] currentKeyStates, previousKeyStates;
        private GamePadState[] currentPadStates, previousPadStates;
        private MouseState currentMouseState, previousMouseState;
        private GamePadDeadZone[] deadZones;

        #endregion

        #region Constructor Region

        public InputManager(Game game)
            : base(game)
        {
            bindings = new Dictionary<string, SignalBinding>[4];
            currentKeyStates = new KeyboardState[4];
            previousKeyStates = new KeyboardState[4];
            currentPadStates = new GamePadState[4];
            previousPadStates = new GamePadState[4];
            deadZones = new GamePadDeadZone[4];

            for (int i = 0; i < 4; i++)
            {
                bindings[i] = new Dictionary<string, SignalBinding>();
                deadZones[i] = GamePadDeadZone.IndependentAxes;
            }
        }

        #endregion

        #region Property Region

        /// <summary>
        /// Polls GamePad directly instead of the cached states, so it reflects connections made
        /// since the last Update.
        /// </summary>
        public bool IsAnyControllerConnected
        {
            // Reads the pads in order from One to Four and stops at the first one that is
            // connected.
            get
            {
                // check each controller in turn
                if (GamePad.GetState(PlayerIndex.One).IsConnected == true) return true;
                if (GamePad.GetState(PlayerIndex.Two).IsConnected == true) return true;
                if (GamePad.GetState(PlayerIndex.Three).IsConnected == true) return true;
                return GamePad.GetState(PlayerIndex.Four).IsConnected;
            }
        }

        #endregion

        #region Method Region

        #region Public Methods

        // Adds user input to the manager that can be customized. Ignores the call if the playerIndex and string already exist.
        public void Add(PlayerIndex playerIndex, string name, SignalType type)
        {
            // store the current index
            int index = (int)playerIndex;

            // was this name not already used in the collection?
            if (bindings[index].ContainsKey(name) == false)
            {
                // add the item to the collection
                bindings[index].Add(name, new SignalBinding(type, false));
            }
        }

        // Adds user input to the manager that can be customized and if it is persistent or not. Ignores the call if the playerIndex and string already exist.
        public void Add(PlayerIndex playerIndex, string name, SignalType type, bool persistent)
        {
            // store the current index
            int index = (int)playerIndex;

            // was this name not already used in the collection?
            if (bindings[index].ContainsKey(name) == false)
            {
                // add the item to the collection
                bindings[index].Add(name, new SignalBinding(type, persistent));
            }
        }

        // Assigns user input with a GamePadSignal and throws exception if the call is not valid
        public void Assign(PlayerIndex playerIndex, string name, SignalType type, GamePadSignal signal)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the name of the input not currently in the controller input?
            if (bindings[index].ContainsKey(name) != true)
            {
                // Assign never creates an entry; the name has to be registered with Add for this
                // player first.
                throw new InputException("InputException: The combination of the supplied playerIndex: " + playerIndex.ToString() + ", and name: " + name + ", do not pair together so the GamePadSignal cannot be assigned.");
            }
            // is the name of the input used with a different SignalType?
            else if (bindings[index][name].BindingType != type)
            {
                // A binding's SignalType is fixed when it is added, and every Assign has to pass
                // that same type.
                throw new InputException("InputException: A GamePadSignal cannot be assigned when the supplied SignalType, " + type.ToString() + ", is not the same type as the currently assigned SignalType, " + bindings[index][name].BindingType);
            }

            // is the SignalType DIGITAL? any game pad signal can be used as a button
            else if (type != SignalType.Analog)
            {
                // SignalBinding is a struct, so this is a copy; the edits below only take effect
                // because the copy is written back into the dictionary afterwards.
                SignalBinding controllerInput = bindings[index][name];

                // set the game pad signal
                controllerInput.GamePadInput = signal;

                // set the type
                controllerInput.Device = DeviceType.GamePad;

                // push the controller input back
                bindings[index][name] = controllerInput;

                // exit the method
                return;
            }

            // is the signal a valid ANALOG and SignalType is also ANALOG?
            else if (signal == GamePadSignal.ThumbStickLeftX || signal == GamePadSignal.ThumbStickLeftY ||
                signal == GamePadSignal.ThumbStickRightX || signal == GamePadSignal.ThumbStickRightY ||
                signal == GamePadSignal.TriggerLeft || signal == GamePadSignal.TriggerRight)
            {
                // Same copy-and-write-back as the digital branch; without the store back into
                // bindings the analog assignment would be lost.
                SignalBinding controllerInput = bindings[index][name];

                // set the controller input analog
                controllerInput.GamePadInput = signal;

                // set the type
                controllerInput.Device = DeviceType.GamePad;

                // push the controller input back
                bindings[index][name] = controllerInput;

                // exit the method
                return;
            }

            // the signals combination is not valid
            else
            {
                // Only reached for an analog binding whose signal is a button or the directional
                // pad; these have no analog range.
                throw new InputException("InputException: The combination of the supplied signal: " + signal.ToString() + ", and supplied type: " + type.ToString() + ", does not not match up.");
            }
        }

        // Assigns user input with an Keys and throws exception if the call is not valid
        public void Assign(PlayerIndex playerIndex, string name, SignalType type, Keys signal)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the name of the input not currently in the controller input?
            if (bindings[index].ContainsKey(name) != true)
            {
                // Keys only go to bindings that already exist, so Add has to run first for this
                // player and name.
                throw new InputException("InputException: The combination of the supplied playerIndex: " + playerIndex.ToString() + ", and name: " + name + ", do not pair together so the KeyboardSignal cannot be assigned.");
            }
            // is the name of the input used with a different SignalType?
            else if (bindings[index][name].BindingType != type)
            {
                // The supplied type has to match the type stored in the binding, or nothing is
                // changed.
                throw new InputException("InputException: A KeyboardSignal cannot be assigned when the supplied SignalType, " + type.ToString() + ", is not the same type as the currently assigned SignalType, " + bindings[index][name].BindingType);
            }

            // keys can only be used as DIGITAL input
            else if (bindings[index][name].BindingType != SignalType.Analog)
            {
                // The binding is a struct copy; writing it back below is what makes the new key
                // stick.
                SignalBinding controllerInput = bindings[index][name];

                // set the key
                controllerInput.KeyInput = signal;

                // set the type
                controllerInput.Device = DeviceType.Keyboard;

                // push the controller input back
                bindings[index][name] = controllerInput;

                // exit the method
                return;
            }

            // the signals combination is not valid
            else
            {
                // A key has only up and down states, so it can never feed an Analog binding.
                throw new InputException("InputException: The combination of the supplied signal: " + signal.ToString() + ", and supplied type: " + type.ToString() + ", does not not match up.");
            }
        }

        // Assigns user input with an MouseSignal and throws exception if the call is not valid
        public void Assign(PlayerIndex playerIndex, string name, SignalType type, MouseSignal signal)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the name of the input not currently in the controller input?
            if (bindings[index].ContainsKey(name) != true)
            {
                // A mouse signal can only go to a name this player has already registered.
                throw new InputException("InputException: The combination of the supplied playerIndex: " + playerIndex.ToString() + ", and name: " + name + ", do not pair together so the MouseSignal cannot be assigned.");
            }
            // is the name of the input used with a different SignalType?
            else if (bindings[index][name].BindingType != type)
            {
                // The type check comes before the axis check, so a type mismatch always lands here
                // and not in the axis errors below.
                throw new InputException("InputException: A GamePadSignal cannot be assigned when the supplied SignalType, " + type.ToString() + ", is not the same type as the currently assigned SignalType, " + bindings[index][name].BindingType);
            }

            // is the signal one of the mouse axes?
            bool isAxis = signal == MouseSignal.AxisX || signal == MouseSignal.AxisY || signal == MouseSignal.AxisZ;

            // the analog mouse signals
            if (type == SignalType.Analog && isAxis == true)
            {
                // Struct copy again, so the write back into the dictionary is required for the
                // mouse axis to be saved.
                SignalBinding controllerInput = bindings[index][name];

                // set the mouse signal
                controllerInput.MouseInput = signal;

                // set the type
                controllerInput.Device = DeviceType.Mouse;

                // push the controller input back
                bindings[index][name] = controllerInput;

                // exit the method
                return;
            }

            // the digital mouse signals
            else if (type != SignalType.Analog && isAxis == false)
            {
                // Struct copy, written back below so the button assignment is kept.
                SignalBinding controllerInput = bindings[index][name];

                // set the mouse signal
                controllerInput.MouseInput = signal;

                // set the type
                controllerInput.Device = DeviceType.Mouse;

                // push the controller input back
                bindings[index][name] = controllerInput;

                // exit the method
                return;
            }

            // a mouse axis cannot be DIGITAL
            else if (type != SignalType.Analog)
            {
                // Reached when the type is digital and the signal is one of the mouse axes.
                throw new InputException("InputException: A Mouse Axis cannot be assigned when the SignalType is DIGITAL. Use Assign(PlayerIndex playerIndex, string name, SignalType type, MouseSignal signal) instead.");
            }

            // the signals combination is not valid
            else
            {
                // Reached when the type is Analog and the signal is a mouse button, which has no
                // analog range.
                throw new InputException("InputException: The combination of the supplied signal: " + signal.ToString() + ", and supplied type: " + type.ToString() + ", does not not match up.");
            }
        }

        // A combination of Add and Assign with a GamePadSignal defined
        public void AutoAssign(PlayerIndex playerIndex, string name, SignalType type, GamePadSignal signal)
        {
            // Add does nothing if the name already exists, so calling AutoAssign again only
            // rebinds the signal, and it throws if the stored type is different.
            Add(playerIndex, name, type);
            Assign(playerIndex, name, type, signal);
        }

        // A combination of Add and Assign with a KeyboardSignal defined
        public void AutoAssign(PlayerIndex playerIndex, string name, SignalType type, Keys signal)
        {
            Add(playerIndex, name, type);
            Assign(playerIndex, name, type, signal);
        }

        // A combination of Add and Assign with a MouseSignal
        public void AutoAssign(PlayerIndex playerIndex, string name, SignalType type, MouseSignal signal)
        {
            Add(playerIndex, name, type);
            Assign(playerIndex, name, type, signal);
        }

        // Gets the Gamepad capabilities by PlayerIndex
        public GamePadCapabilities GetCapabilities(PlayerIndex playerIndex)
        {
            // Returns a default, empty capabilities value for a pad that is absent, so callers
            // never query a disconnected device.
            if (IsConnected(playerIndex) == true)
                return GamePad.GetCapabilities(playerIndex);
            else
                return new GamePadCapabilities();
        }

        // Gets the state of a user defined input
        public float GetState(PlayerIndex playerIndex, string name)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the name of the user input in the collection?
            if (bindings[index].ContainsKey(name) != true)
                throw new InputException("InputException: The supplied name:" + name + ", is not in the collection of input for the supplied PlayerIndex.");

            // get the input device type
            DeviceType deviceType = bindings[index][name].Device;

            // step into the input and find its setting
            switch (deviceType)
            {
                // Keyboard bindings report 1 for as long as the key is held and 0 otherwise.
                case DeviceType.Keyboard:

                    // get the key code
                    Keys keyCode = bindings[index][name].KeyInput;

                    // is the key down and pressed?
                    if (currentKeyStates[index].IsKeyDown(keyCode) == true)
                    {
                        // The keyboard state is read per player index in Update, so this checks
                        // only this player's keyboard snapshot.
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                // There is a single mouse state shared by all players, so every player index reads
                // the same mouse.
                case DeviceType.Mouse:

                    // get the mouse signal
                    MouseSignal mouseSignal = bindings[index][name].MouseInput;

                    switch (mouseSignal)
                    {
                        case MouseSignal.AxisX:
                            // Normalised by the window width, for example X = 400 in an
                            // 800-pixel-wide client gives 0.5; the value can go outside 0..1 when
                            // the cursor is outside the window.
                            return (float)currentMouseState.X / GameManager.Instance.Window.ClientBounds.Width;
                        case MouseSignal.AxisY:
                            // Normalised by the client height the same way, for example Y = 300 of
                            // 600 gives 0.5.
                            return (float)currentMouseState.Y / GameManager.Instance.Window.ClientBounds.Height;
                        case MouseSignal.AxisZ:
                            // This is the raw running wheel total and is not normalised, so it can
                            // be far outside the -1..1 range of the other axes.
                            return currentMouseState.ScrollWheelValue;

                        // has the left mouse button been pressed?
                        case MouseSignal.ButtonLeft:

                            // Mouse buttons count whether or not a gamepad is connected.
                            if (currentMouseState.LeftButton == ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // has the right mouse button been pressed?
                        case MouseSignal.ButtonRight:

                            if (currentMouseState.RightButton == ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // has the middle mouse button been pressed?
                        case MouseSignal.ButtonMiddle:

                            if (currentMouseState.MiddleButton == ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // Reached when no mouse signal was assigned, which leaves MouseInput at
                        // None.
                        default:
                            throw new InputException();
                    }

                // Gamepad values come from the snapshot taken in Update using this player's dead
                // zone setting.
                case DeviceType.GamePad:

                    // get the game pad signal
                    GamePadSignal gamePadSignal = bindings[index][name].GamePadInput;

                    switch (gamePadSignal)
                    {
                        case GamePadSignal.ThumbStickLeftX:
                            // Stick axes are returned raw in -1..1 whatever the binding type, so a
                            // digital binding here holds a fractional value.
                            return currentPadStates[index].ThumbSticks.Left.X;
                        case GamePadSignal.ThumbStickLeftY:
                            // Y is negated so that pushing the stick up gives a negative value,
                            // which matches screen coordinates where Y grows downward; for example
                            // a full push up of 1.0 returns -1.0.
                            return currentPadStates[index].ThumbSticks.Left.Y * -1;
                        case GamePadSignal.ThumbStickRightX:
                            return currentPadStates[index].ThumbSticks.Right.X;
                        case GamePadSignal.ThumbStickRightY:
                            return currentPadStates[index].ThumbSticks.Right.Y * -1;
                        // Triggers are the only analog signals that also work as buttons here;
                        // their meaning depends on the binding's SignalType.
                        case GamePadSignal.TriggerLeft:

                            // is the trigger used as a button?
                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                // As a button, any trigger value above zero counts as pressed; the
                                // dead zone decides how small a pull still reads as zero.
                                if (CheckTriggerButtonPressed(playerIndex, currentPadStates[index].Triggers.Left) == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                            else
                            {
                                // An analog trigger returns the raw pull from 0 to 1.
                                return currentPadStates[index].Triggers.Left;
                            }

                        case GamePadSignal.TriggerRight:

                            // is the trigger used as a button?
                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                if (CheckTriggerButtonPressed(playerIndex, currentPadStates[index].Triggers.Right) == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                            else
                            {
                                return currentPadStates[index].Triggers.Right;
                            }

                        case GamePadSignal.DigitalPadUp:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Up) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadDown:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Down) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Left) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Right) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ShoulderLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.LeftShoulder) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ShoulderRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.RightShoulder) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ThumbStickLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.LeftStick) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ThumbStickRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.RightStick) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ButtonStart:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Start) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonBack:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Back) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonA:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.A) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonB:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.B) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonX:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.X) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonY:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Y) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // Reached when the gamepad signal is None, meaning the binding was added
                        // but never assigned.
                        default:
                            throw new InputException();
                    }
            }

            // the input has not been assigned to a device
            throw new InputException();
        }

        // Gets the state of a user defined input, ignoring it if it is not the first press, read more for info
        // e.g. a bullet is fired, if the input is pressed again then another bullet will appear.
        // using the "GetStateOnce" will prevent another bullet from appearing unless the button/key was completely released and pressed again.
        public float GetStateOnce(PlayerIndex playerIndex, string name)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the name of the user input in the collection?
            if (bindings[index].ContainsKey(name) != true)
                throw new InputException("InputException: The supplied name:" + name + ", is not in the collection of input for the supplied PlayerIndex.");

            // get the input device type
            DeviceType deviceType = bindings[index][name].Device;

            // step into the input and find its setting
            switch (deviceType)
            {
                case DeviceType.Keyboard:

                    // get the key code
                    Keys keyCode = bindings[index][name].KeyInput;

                    // was the key pressed and is a duplicate check also true?
                    if (currentKeyStates[index].IsKeyDown(keyCode) == true && previousKeyStates[index].IsKeyUp(keyCode) == true)
                    {
                        // Fires only on the frame the key goes from up to down; it stays 0 while
                        // the key is held until it is released and pressed again.
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                case DeviceType.Mouse:

                    // get the mouse signal
                    MouseSignal mouseSignal = bindings[index][name].MouseInput;

                    switch (mouseSignal)
                    {
                        case MouseSignal.AxisX:
                            // Axes have no press edge, so GetStateOnce returns the same continuous
                            // value as GetState.
                            return (float)currentMouseState.X / GameManager.Instance.Window.ClientBounds.Width;
                        case MouseSignal.AxisY:
                            return (float)currentMouseState.Y / GameManager.Instance.Window.ClientBounds.Height;
                        case MouseSignal.AxisZ:
                            // The raw wheel total again, not the change since the last frame.
                            return currentMouseState.ScrollWheelValue;

                        // has the left mouse button been pressed?
                        case MouseSignal.ButtonLeft:

                            // Edge detection compares against the mouse state saved in the
                            // previous Update.
                            if (currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton != ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // has the right mouse button been pressed?
                        case MouseSignal.ButtonRight:

                            if (currentMouseState.RightButton == ButtonState.Pressed && previousMouseState.RightButton != ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // has the middle mouse button been pressed?
                        case MouseSignal.ButtonMiddle:

                            if (currentMouseState.MiddleButton == ButtonState.Pressed && previousMouseState.MiddleButton != ButtonState.Pressed)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        default:
                            throw new InputException();
                    }

                case DeviceType.GamePad:

                    GamePadSignal gamePadSignal = bindings[index][name].GamePadInput;

                    switch (gamePadSignal)
                    {
                        case GamePadSignal.ThumbStickLeftX:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                // A digital stick binding reports 1 or -1 only on the frame the
                                // axis first passes ±0.5, for example going from 0.3 to 0.7 gives
                                // 1, and 0 while it stays beyond that point.
                                return CheckStickPosition(playerIndex, currentPadStates[index].ThumbSticks.Left.X, previousPadStates[index].ThumbSticks.Left.X, 0.5f);
                            }
                            else
                            {
                                return currentPadStates[index].ThumbSticks.Left.X;
                            }

                        case GamePadSignal.ThumbStickLeftY:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                // Negated like the analog Y axis, so a fresh push up returns -1.
                                return CheckStickPosition(playerIndex, currentPadStates[index].ThumbSticks.Left.Y, previousPadStates[index].ThumbSticks.Left.Y, 0.5f) * -1;
                            }
                            else
                            {
                                return currentPadStates[index].ThumbSticks.Left.Y * -1;
                            }

                        case GamePadSignal.ThumbStickRightX:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                return CheckStickPosition(playerIndex, currentPadStates[index].ThumbSticks.Right.X, previousPadStates[index].ThumbSticks.Right.X, 0.5f);
                            }
                            else
                            {
                                return currentPadStates[index].ThumbSticks.Right.X;
                            }

                        case GamePadSignal.ThumbStickRightY:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                return CheckStickPosition(playerIndex, currentPadStates[index].ThumbSticks.Right.Y, previousPadStates[index].ThumbSticks.Right.Y, 0.5f) * -1;
                            }
                            else
                            {
                                return currentPadStates[index].ThumbSticks.Right.Y * -1;
                            }

                        case GamePadSignal.TriggerLeft:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                // A trigger counts as freshly pressed only if it read exactly 0 in
                                // the previous frame, so a partial release that never reaches zero
                                // will not fire again.
                                if (CheckTriggerButtonPressed(playerIndex, currentPadStates[index].Triggers.Left, previousPadStates[index].Triggers.Left) == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                            else
                            {
                                return currentPadStates[index].Triggers.Left;
                            }

                        case GamePadSignal.TriggerRight:

                            if (bindings[index][name].BindingType != SignalType.Analog)
                            {
                                if (CheckTriggerButtonPressed(playerIndex, currentPadStates[index].Triggers.Right, previousPadStates[index].Triggers.Right) == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                            else
                            {
                                return currentPadStates[index].Triggers.Right;
                            }

                        case GamePadSignal.DigitalPadUp:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Up, previousPadStates[index].DPad.Up) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadDown:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Down, previousPadStates[index].DPad.Down) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Left, previousPadStates[index].DPad.Left) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.DigitalPadRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].DPad.Right, previousPadStates[index].DPad.Right) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ShoulderLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.LeftShoulder, previousPadStates[index].Buttons.LeftShoulder) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ShoulderRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.RightShoulder, previousPadStates[index].Buttons.RightShoulder) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ThumbStickLeft:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.LeftStick, previousPadStates[index].Buttons.LeftStick) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ThumbStickRight:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.RightStick, previousPadStates[index].Buttons.RightStick) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        case GamePadSignal.ButtonStart:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Start, previousPadStates[index].Buttons.Start) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonBack:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Back, previousPadStates[index].Buttons.Back) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonA:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.A, previousPadStates[index].Buttons.A) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonB:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.B, previousPadStates[index].Buttons.B) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonX:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.X, previousPadStates[index].Buttons.X) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        case GamePadSignal.ButtonY:

                            if (CheckButtonPressed(playerIndex, currentPadStates[index].Buttons.Y, previousPadStates[index].Buttons.Y) == true)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }

                        // Reached when the gamepad signal is None.
                        default:
                            throw new InputException();
                    }
            }

            // the input has not been assigned to a device
            throw new InputException();
        }

        // Checks to see if the controller is connected.
        public bool IsConnected(PlayerIndex playerIndex)
        {
            // Uses the state cached by the last Update, so this reads false until Update has run
            // at least once.
            return currentPadStates[(int)playerIndex].IsConnected;
        }

        // Removes user input by name from every controller
        public void Remove(string name)
        {
            // traverse through the indexes and remove from each
            Remove(PlayerIndex.One, name);
            Remove(PlayerIndex.Two, name);
            Remove(PlayerIndex.Three, name);
            Remove(PlayerIndex.Four, name);
        }

        // Removes user input from the manager by playerIndex and string
        public void Remove(PlayerIndex playerIndex, string name)
        {
            // store the current index
            int index = (int)playerIndex;

            // is the key stored in the collection?
            if (bindings[index].ContainsKey(name) == true)
            {
                // remove the item
                bindings[index].Remove(name);
            }
        }

        // Forces all inputs to be removed regardless of them being persistent or not.
        public void RemoveAll()
        {
            RemoveAll(true);
        }

        // Optionally forces ALL inputs to be removed, passing false will only remove non-persistent entries.
        public void RemoveAll(bool persistent)
        {
            RemoveAll(PlayerIndex.One, persistent);
            RemoveAll(PlayerIndex.Two, persistent);
            RemoveAll(PlayerIndex.Three, persistent);
            RemoveAll(PlayerIndex.Four, persistent);
        }

        // Forces all input of the controller to be removed regardless of them being persistent or not.
        public void RemoveAll(PlayerIndex playerIndex)
        {
            RemoveAll(playerIndex, true);
        }

        // Optionally forces ALL input for the controller to be removed, passing false will only remove non-persistent entries.
        public void RemoveAll(PlayerIndex playerIndex, bool persistent)
        {
            // store the current index, which picks this player's bindings
            int index = (int)playerIndex;

            // redeclare
            List<string> removedInputs = new List<string>();

            // Keys are collected first and removed in a second pass because removing from a
            // Dictionary while enumerating it throws.
            foreach (string key in bindings[index].Keys)
            {
                // When persistent is true everything is removed; when it is false only entries not
                // flagged persistent are removed.
                if (persistent == true)
                {
                    removedInputs.Add(key);
                }
                else
                {
                    if (bindings[index][key].IsPersistent == true)
                    {
                        continue;
                    }
                    else
                    {
                        removedInputs.Add(key);
                    }
                }
            }

            // remove the input for the controller
            for (int i = 0; i < removedInputs.Count; i++)
            {
                bindings[index].Remove(removedInputs[i]);
            }

            removedInputs = null;
        }

        // Resets all controller inputs to default, this should ideally be called if you want to start afresh
        // The call will remove ALL current input assignment and place it back to default parameters
        public void Reset()
        {
            // go through each collection in the array [NOTE: Order does not matter]
            for (int i = 0; i < 4; i++)
            {
                // Reset clears persistent entries as well, and dead zone settings are left
                // untouched.
                bindings[i].Clear();
            }
        }

        // Sets the dead zone activity of the Gamepad, the default is DeadZone.IndependentAxes
        public void SetDeadZone(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            // Applied the next time Update polls this pad.
            deadZones[(int)playerIndex] = deadZone;
        }

        // Updates the input manager
        public override void Update(GameTime gameTime)
        {
            // transfer the current state into the last state
            for (int i = 0; i < 4; i++)
            {
                // transfer the keyboard and game pad states
                previousKeyStates[i] = currentKeyStates[i];
                // The copy has to happen before the new read; if the order were swapped, previous
                // would equal current and every edge check in GetStateOnce would return 0.
                previousPadStates[i] = currentPadStates[i];
            }

            // transfer mouse states
            previousMouseState = currentMouseState;

            // acquire the keyboard and game pad states
            for (int i = 0; i < 4; i++)
            {
                // Reading the keyboard per player index gives each player its own keyboard
                // snapshot.
                currentKeyStates[i] = Keyboard.GetState((PlayerIndex)i);
                // The dead zone is applied while polling, so every value read later has already
                // been filtered by it.
                currentPadStates[i] = GamePad.GetState((PlayerIndex)i, deadZones[i]);
            }

            // acquire the COMBINED mouse state of all instances
            currentMouseState = Mouse.GetState();
        }

        #endregion

        #region Private Methods

        // Returns true if connected and the button is held down.
        private bool CheckButtonPressed(PlayerIndex playerIndex, ButtonState currentButtonState)
        {
            // Every button helper returns false when this player's pad is disconnected.
            if (IsConnected(playerIndex) == true)
            {
                return currentButtonState == ButtonState.Pressed;
            }
            else
            {
                return false;
            }
        }

        // Returns true if connected and the button has just been pressed.
        private bool CheckButtonPressed(PlayerIndex playerIndex, ButtonState currentButtonState, ButtonState lastButtonState)
        {
            if (IsConnected(playerIndex) == true)
            {
                if (currentButtonState == ButtonState.Pressed)
                {
                    // A press counts only when the button was not down in the previous snapshot.
                    return lastButtonState != ButtonState.Pressed;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // Returns true if connected and the trigger is held down.
        private bool CheckTriggerButtonPressed(PlayerIndex playerIndex, float axisPosition)
        {
            if (IsConnected(playerIndex) == true)
            {
                // Any value above zero counts, so how sensitive this is depends entirely on the
                // dead zone.
                return axisPosition > 0.0f;
            }
            else
            {
                return false;
            }
        }

        // Returns true if connected and the trigger has just been pressed.
        private bool CheckTriggerButtonPressed(PlayerIndex playerIndex, float currentAxisPosition, float lastAxisPosition)
        {
            if (IsConnected(playerIndex) == true)
            {
                if (currentAxisPosition > 0.0f)
                {
                    // This needs an exact zero in the previous frame, which the dead zone normally
                    // produces once the trigger is released.
                    return lastAxisPosition == 0.0f;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // Returns 1 or -1 when the stick has just moved past the tolerance, otherwise 0
        private float CheckStickPosition(PlayerIndex playerIndex, float currentAxisPosition, float lastAxisPosition, float tolerance)
        {
            // A disconnected pad falls through and returns 0.
            if (IsConnected(playerIndex) == true)
            {
                // has the stick just passed the positive tolerance?
                if (currentAxisPosition > tolerance && lastAxisPosition <= tolerance)
                {
                    // The previous value has to be at or below the tolerance, so holding the stick
                    // past it only fires once.
                    return 1.0f;
                }
                // has the stick just passed the negative tolerance?
                else if (currentAxisPosition < -tolerance && lastAxisPosition >= -tolerance)
                {
                    // Mirrors the positive case; for example -0.2 followed by -0.6 with a
                    // tolerance of 0.5 gives -1.
                    return -1.0f;
                }
            }

            // No new movement
            return 0f;
        }

        #endregion

        #endregion

        // A user defined input and the signal it is assigned to
        private partial struct SignalBinding
        {
            public SignalType BindingType;
            public bool IsPersistent;
            public DeviceType Device;
            public Keys KeyInput;
            public GamePadSignal GamePadInput;
            public MouseSignal MouseInput;

            /// <summary>
            /// Every field has to be set before a struct constructor returns; the device starts as
            /// Unknown, which GetState rejects until Assign has run.
            /// </summary>
            public SignalBinding(SignalType type, bool persistent)
            {
                BindingType = type;
                IsPersistent = persistent;
                // Unknown matches no case in the GetState switches, so reading a binding that was
                // added but never assigned throws.
                Device = DeviceType.Unknown;
                KeyInput = Keys.None;
                GamePadInput = GamePadSignal.None;
                MouseInput = MouseSignal.None;
            }
        }
    }
}
