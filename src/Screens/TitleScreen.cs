/*
 * Shows a logo that fades in and later runs a repeating glow, then hands over to a caption screen
 * and a second title screen. On entering, SetUpScreen resets the profile, starts the glow, plays a
 * sound and schedules Advance for four seconds later. Pressing any of the ten listed inputs calls
 * Advance sooner. Advance clears the scheduled entry by its key, exits, and adds the two following
 * screens.
 */
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework;
using System;

namespace Screens;

internal class TitleScreen : GuiScreen {
  private TimeSpan _duration;

  private object _logo;

  public TitleScreen(GameBase game) : base(game) {
    TransitionTimeEnter = TimeSpan.FromSeconds(0.5);
    TransitionTypeEnter = TransitionFlags.AlphaFade;
    TransitionTimeExit = TimeSpan.FromSeconds(0.5);
    TransitionTypeExit = TransitionFlags.AlphaFade;
    Image logo = new Image("logo", new string[] { "Position=25% 25%", "Size=50% 50%", "Texture=Content/Textures/Logo" });
    FadeAnimation glow = new FadeAnimation();
    glow.TimeIn = TimeSpan.FromSeconds(1.0);
    glow.TimeHold = TimeSpan.FromSeconds(1.0);
    glow.TimeOut = TimeSpan.FromSeconds(1.0);
    glow.LoopCount = -1;
    // The glow stays off until SetUpScreen switches it on after the screen is entered.
    glow.IsActive = false;
    logo.AddAnimation("glow", glow);
    AddWidget(logo);
    _logo = logo;
    OnEnter += delegate { SetUpScreen(); };
  }

  private void SetUpScreen() {
    Config.ResetProfile();
    ((WidgetBase)_logo).Animations[0].IsActive = true;
    GameManager system = Game.System;
    system.AudioManager.Play2D(StringDecryptor.DecryptString2(1020));
    system.Scheduler.Add(Advance, StringDecryptor.DecryptString2(1024), TimeSpan.FromSeconds(4.0));
    OnUpPressed += Advance;
    OnLeftPressed += Advance;
    OnDownPressed += Advance;
    OnRightPressed += Advance;
    OnEnterPressed += Advance;
    OnBPressed += Advance;
    OnEscapePressed += Advance;
    OnAPressed += Advance;
    OnBackPressed += Advance;
    OnSpacePressed += Advance;
  }

  private void Advance() {
    // Uses the same key as the scheduling call, so a key press that advances first stops the timed
    // call from firing afterwards.
    Game.System.Scheduler.Clear(StringDecryptor.DecryptString2(1024));
    Exit();
    Game.System.ScreenManager.Add(new CaptionScreen(Game));
    Game.System.ScreenManager.Add(new TitleScreen2(Game));
  }

  public override void Update(GameTime gameTime) {
    base.Update(gameTime);
  }
}
