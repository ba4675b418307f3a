using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework;
using System;
using System.Runtime.CompilerServices;

namespace Screens;

/// <summary>
/// Opening screen that plays the logo glow and a sound, then hands over to the caption and second
/// title screens.
/// </summary>
internal class TitleScreen : GuiScreen {
  private TimeSpan _duration;

  private object _logo;

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void SetUpScreen() {
    // A true result skips everything below, so no sound, timer or key handler is set up.
    if (StringDecryptor.TryDecryptPayload(184)) {
      return;
    }

    Config.ResetProfile();
    ((WidgetBase)_logo).Animations[0].IsActive = true;
    GameManager system = ((GameBase)Game).System;
    system.AudioManager.Play2D((string)StringDecryptor.DecryptString2(1020));
    // Moves on by itself after four seconds if no key is pressed.
    system.Scheduler.Add(Advance, (string)StringDecryptor.DecryptString2(1024), TimeSpan.FromSeconds(4.0));
    OnUpPressed += Advance;
    OnLeftPressed += Advance;
    OnDownPressed += Advance;
    OnRightPressed += Advance;
    OnEnterPressed += Advance;
    OnBPressed += Advance;
    OnEscapePressed += Advance;
    OnAPressed += Advance;
    // Enter is subscribed twice, so one press runs Advance twice.
    OnEnterPressed += Advance;
    OnSpacePressed += Advance;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void Advance() {
    ((GameBase)Game).System.Scheduler.Clear((string)StringDecryptor.DecryptString2(1028));
    Exit();
    ((GameBase)Game).System.ScreenManager.Add(new CaptionScreen((GameBase)Game));
    ((GameBase)Game).System.ScreenManager.Add(new TitleScreen2((GameBase)Game));
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public override void Update(GameTime gameTime) {
    base.Update(gameTime);
  }
}
