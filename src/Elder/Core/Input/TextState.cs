/*
 * Builds a text string from keyboard snapshots polled once per frame, through one shared instance.
 * Each Update takes a new snapshot and calls Read, which compares it with the previous snapshot.
 * Read drops the last character on a new Backspace press and appends a character for each newly
 * pressed key it maps. The new snapshot is then kept as the previous one. Held Shift, held Caps
 * Lock and held NumLock pick which character a key gives, and OnUpdate subscribers run once per
 * Update when the text changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;

namespace Elder.Core.Input
{
	/// <summary>
	/// The private constructor and the static instance mean all callers share one text, one limit
	/// and one subscriber list.
	/// </summary>
	public class TextState
	{
		/// <summary>
		/// Snapshot taken at the start of the current Update and read by every key check in Read.
		/// </summary>
		private KeyboardState currentKeyboardState;

		/// <summary>
		/// Snapshot from the previous Update. It starts as the default struct with no keys down, so
		/// keys already held on the first Update count as new presses.
		/// </summary>
		private KeyboardState previousKeyboardState;

		/// <summary>
		/// Maximum text length, where -1 from the constructor means no limit. Read only tests it
		/// for equality with the current length.
		/// </summary>
		private int maxLength;

		/// <summary>
		/// Text typed so far, starting empty. Callers may replace it through Value between updates.
		/// </summary>
		private string value;

		/// <summary>
		/// Multicast delegate holding the subscribers. It is null while nobody is subscribed, which
		/// Read checks before invoking it.
		/// </summary>
		private TextState.UpdateCallback onUpdate;

		private static readonly TextState instance;

		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Gets and sets the maximum length, not the length of the current text.
		/// </summary>
		public int Length
		{
			get
			{
				return this.maxLength;
			}
			set
			{
				this.maxLength = value;
			}
		}

		/// <summary>
		/// Returns the single instance created by the static constructor.
		/// </summary>
		public static TextState Instance
		{
			get
			{
				return TextState.instance;
			}
		}

		/// <summary>
		/// The accessors combine and remove handlers on the backing field. Removing the last
		/// handler sets the field back to null.
		/// </summary>
		public event TextState.UpdateCallback OnUpdate
		{
			add
			{
				this.onUpdate = (TextState.UpdateCallback)Delegate.Combine(this.onUpdate, value);
			}
			remove
			{
				this.onUpdate = (TextState.UpdateCallback)Delegate.Remove(this.onUpdate, value);
			}
		}

		/// <summary>
		/// Asks for a new press, so a key held over many frames adds only one character.
		/// </summary>
		private bool IsKeyPressRaised(Keys key)
		{
			return this.IsKeyPressRaised(key, true);
		}

		/// <summary>
		/// With newPress false this reports whether the key is held now. With newPress true it
		/// reports a new press: down now but up in the previous snapshot.
		/// </summary>
		private bool IsKeyPressRaised(Keys key, bool newPress)
		{
			if (!newPress)
			{
				return this.currentKeyboardState.IsKeyDown(key);
			}
			if (this.currentKeyboardState.IsKeyDown(key))
			{
				return this.previousKeyboardState.IsKeyUp(key);
			}
			return false;
		}

		private void Read()
		{
			string oldValue = this.value;
			// Modifiers use held state rather than new presses, because they stay down while
			// another key is pressed. Caps Lock and NumLock count only while their keys are
			// physically held.
			bool shift = this.IsKeyPressRaised(Keys.LeftShift, false) || this.IsKeyPressRaised(Keys.RightShift, false) || this.IsKeyPressRaised(Keys.CapsLock, false);
			bool numLock = this.IsKeyPressRaised(Keys.NumLock, false);
			// The list also holds modifiers and unmapped keys. They pass the new-press test but
			// match no case, so they add nothing.
			Keys[] pressedKeys = this.currentKeyboardState.GetPressedKeys();
			// Backspace runs before any key is appended. With "ab", pressing Backspace and A in
			// the same frame gives "a" and then "aa". The length guard keeps Remove from running
			// on an empty string.
			if (this.IsKeyPressRaised(Keys.Back) && this.value.Length >= 1)
			{
				this.value = this.value.Remove(this.value.Length - 1, 1);
			}
			for (int i = 0; i < pressedKeys.Length; i++)
			{
				// The limit is checked before each key, so several new keys in one frame stop at
				// maxLength: with maxLength 5 and value "abcd", pressing X and Y together gives
				// "abcdx". With the default of -1 the equality never holds, so there is no limit.
				if (this.value.Length == this.maxLength)
				{
					break;
				}
				// Skips keys that were already down in the previous snapshot.
				if (!this.IsKeyPressRaised(pressedKeys[i]))
				{
					continue;
				}
				switch (pressedKeys[i])
				{
					// Tab and Space append their characters regardless of Shift.
					case Keys.Tab:
					{
						this.value = string.Concat(this.value, '\t');
						break;
					}
					case Keys.Space:
					{
						this.value = string.Concat(this.value, ' ');
						break;
					}
					// The top-row digits give the shifted symbol while Shift or Caps Lock is held.
					case Keys.D0:
					{
						this.value = string.Concat(this.value, (shift ? ')' : '0'));
						break;
					}
					case Keys.D1:
					{
						this.value = string.Concat(this.value, (shift ? '!' : '1'));
						break;
					}
					case Keys.D2:
					{
						this.value = string.Concat(this.value, (shift ? '@' : '2'));
						break;
					}
					case Keys.D3:
					{
						this.value = string.Concat(this.value, (shift ? '#' : '3'));
						break;
					}
					case Keys.D4:
					{
						this.value = string.Concat(this.value, (shift ? '$' : '4'));
						break;
					}
					case Keys.D5:
					{
						this.value = string.Concat(this.value, (shift ? '%' : '5'));
						break;
					}
					case Keys.D6:
					{
						this.value = string.Concat(this.value, (shift ? '^' : '6'));
						break;
					}
					case Keys.D7:
					{
						this.value = string.Concat(this.value, (shift ? '&' : '7'));
						break;
					}
					case Keys.D8:
					{
						this.value = string.Concat(this.value, (shift ? '*' : '8'));
						break;
					}
					case Keys.D9:
					{
						this.value = string.Concat(this.value, (shift ? '(' : '9'));
						break;
					}
					// Letters are uppercase while Shift or Caps Lock is held and lowercase
					// otherwise.
					case Keys.A:
					{
						this.value = string.Concat(this.value, (shift ? 'A' : 'a'));
						break;
					}
					case Keys.B:
					{
						this.value = string.Concat(this.value, (shift ? 'B' : 'b'));
						break;
					}
					case Keys.C:
					{
						this.value = string.Concat(this.value, (shift ? 'C' : 'c'));
						break;
					}
					case Keys.D:
					{
						this.value = string.Concat(this.value, (shift ? 'D' : 'd'));
						break;
					}
					case Keys.E:
					{
						this.value = string.Concat(this.value, (shift ? 'E' : 'e'));
						break;
					}
					case Keys.F:
					{
						this.value = string.Concat(this.value, (shift ? 'F' : 'f'));
						break;
					}
					case Keys.G:
					{
						this.value = string.Concat(this.value, (shift ? 'G' : 'g'));
						break;
					}
					case Keys.H:
					{
						this.value = string.Concat(this.value, (shift ? 'H' : 'h'));
						break;
					}
					case Keys.I:
					{
						this.value = string.Concat(this.value, (shift ? 'I' : 'i'));
						break;
					}
					case Keys.J:
					{
						this.value = string.Concat(this.value, (shift ? 'J' : 'j'));
						break;
					}
					case Keys.K:
					{
						this.value = string.Concat(this.value, (shift ? 'K' : 'k'));
						break;
					}
					case Keys.L:
					{
						this.value = string.Concat(this.value, (shift ? 'L' : 'l'));
						break;
					}
					case Keys.M:
					{
						this.value = string.Concat(this.value, (shift ? 'M' : 'm'));
						break;
					}
					case Keys.N:
					{
						this.value = string.Concat(this.value, (shift ? 'N' : 'n'));
						break;
					}
					case Keys.O:
					{
						this.value = string.Concat(this.value, (shift ? 'O' : 'o'));
						break;
					}
					case Keys.P:
					{
						this.value = string.Concat(this.value, (shift ? 'P' : 'p'));
						break;
					}
					case Keys.Q:
					{
						this.value = string.Concat(this.value, (shift ? 'Q' : 'q'));
						break;
					}
					case Keys.R:
					{
						this.value = string.Concat(this.value, (shift ? 'R' : 'r'));
						break;
					}
					case Keys.S:
					{
						this.value = string.Concat(this.value, (shift ? 'S' : 's'));
						break;
					}
					case Keys.T:
					{
						this.value = string.Concat(this.value, (shift ? 'T' : 't'));
						break;
					}
					case Keys.U:
					{
						this.value = string.Concat(this.value, (shift ? 'U' : 'u'));
						break;
					}
					case Keys.V:
					{
						this.value = string.Concat(this.value, (shift ? 'V' : 'v'));
						break;
					}
					case Keys.W:
					{
						this.value = string.Concat(this.value, (shift ? 'W' : 'w'));
						break;
					}
					case Keys.X:
					{
						this.value = string.Concat(this.value, (shift ? 'X' : 'x'));
						break;
					}
					case Keys.Y:
					{
						this.value = string.Concat(this.value, (shift ? 'Y' : 'y'));
						break;
					}
					case Keys.Z:
					{
						this.value = string.Concat(this.value, (shift ? 'Z' : 'z'));
						break;
					}
					// Numpad digits are appended only while NumLock is held. Otherwise the key is
					// consumed and nothing is added.
					case Keys.NumPad0:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '0');
						}
						break;
					}
					case Keys.NumPad1:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '1');
						}
						break;
					}
					case Keys.NumPad2:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '2');
						}
						break;
					}
					case Keys.NumPad3:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '3');
						}
						break;
					}
					case Keys.NumPad4:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '4');
						}
						break;
					}
					case Keys.NumPad5:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '5');
						}
						break;
					}
					case Keys.NumPad6:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '6');
						}
						break;
					}
					case Keys.NumPad7:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '7');
						}
						break;
					}
					case Keys.NumPad8:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '8');
						}
						break;
					}
					case Keys.NumPad9:
					{
						if (numLock)
						{
							this.value = string.Concat(this.value, '9');
						}
						break;
					}
					// Numpad operators are appended whatever the state of NumLock or Shift.
					case Keys.Multiply:
					{
						this.value = string.Concat(this.value, '*');
						break;
					}
					case Keys.Add:
					{
						this.value = string.Concat(this.value, '+');
						break;
					}
					case Keys.Subtract:
					{
						this.value = string.Concat(this.value, '-');
						break;
					}
					case Keys.Divide:
					{
						this.value = string.Concat(this.value, '/');
						break;
					}
					// Punctuation keys choose between a shifted and an unshifted character in the
					// same way as the digits.
					case Keys.OemSemicolon:
					{
						this.value = string.Concat(this.value, (shift ? ':' : ';'));
						break;
					}
					case Keys.OemPlus:
					{
						this.value = string.Concat(this.value, (shift ? '+' : '='));
						break;
					}
					case Keys.OemComma:
					{
						this.value = string.Concat(this.value, (shift ? '<' : ','));
						break;
					}
					case Keys.OemMinus:
					{
						this.value = string.Concat(this.value, (shift ? '_' : '-'));
						break;
					}
					case Keys.OemPeriod:
					{
						this.value = string.Concat(this.value, (shift ? '>' : '.'));
						break;
					}
					case Keys.OemQuestion:
					{
						this.value = string.Concat(this.value, (shift ? '?' : '/'));
						break;
					}
					case Keys.OemTilde:
					{
						this.value = string.Concat(this.value, (shift ? '~' : '`'));
						break;
					}
					case Keys.OemOpenBrackets:
					{
						this.value = string.Concat(this.value, (shift ? '{' : '['));
						break;
					}
					// OemPipe and OemBackslash both map to the same pair of characters.
					case Keys.OemPipe:
					{
						this.value = string.Concat(this.value, (shift ? '|' : '\\'));
						break;
					}
					case Keys.OemCloseBrackets:
					{
						this.value = string.Concat(this.value, (shift ? '}' : ']'));
						break;
					}
					case Keys.OemQuotes:
					{
						this.value = string.Concat(this.value, (shift ? '"' : '\''));
						break;
					}
					case Keys.OemBackslash:
					{
						this.value = string.Concat(this.value, (shift ? '|' : '\\'));
						break;
					}
				}
			}
			// The strings are compared by value, so an edit that ends where it began raises no
			// event. For example, "ab" with Backspace and B pressed together becomes "a" and then
			// "ab" again, so no handler runs.
			if (oldValue != this.value && this.onUpdate != null)
			{
				this.onUpdate();
			}
		}

		/// <summary>
		/// The order matters. If the snapshot were saved as previous before Read ran, every key
		/// would look already held and nothing new would be typed.
		/// </summary>
		public void Update()
		{
			this.currentKeyboardState = Keyboard.GetState();
			this.Read();
			this.previousKeyboardState = this.currentKeyboardState;
		}

		/// <summary>
		/// Does the same as Update but reads the keyboard state for the given player.
		/// </summary>
		public void Update(PlayerIndex playerIndex)
		{
			this.currentKeyboardState = Keyboard.GetState(playerIndex);
			this.Read();
			this.previousKeyboardState = this.currentKeyboardState;
		}

		/// <summary>
		/// Creates the shared instance before the first access to Instance.
		/// </summary>
		static TextState()
		{
			TextState.instance = new TextState();
		}

		/// <summary>
		/// Starts with no length limit and an empty text.
		/// </summary>
		private TextState()
		{
			this.maxLength = -1;
			this.value = string.Empty;
		}

		/// <summary>
		/// Handlers receive no arguments and read Value from the instance to get the new text.
		/// </summary>
		public delegate void UpdateCallback();
	}
}
