/*
 * Presents a key entry field. On A or Enter, it checks the key locally and then through
 * LicenseValidator.SendLicenseRequest, saving the license to a file on success and invalidating it
 * otherwise, with a notification in each case. Whatever the outcome, it exits and adds
 * CaptionScreen and then TitleScreen2, while B, Escape and Back only exit. The A, B, X and Y
 * ignore flags are set while this screen is entered and cleared when it exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Elder.Core.Services;
using HiZenlafen.Gui;
using Elder.License;
using App.Launcher;
using App.Security;

namespace Screens
{
    class LicenseScreen : GuiScreen
    {
        object caption;
        TextInput keyInput;

        public LicenseScreen(GameBase game) : base(game)
        {
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.5);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            keyInput = new TextInput("key", new string[] { "Position=10% 40%", "Size=80% 10%", "Font=Content/Fonts/Default", "Value=", "Length=29", "IsSelected=true" });
            AddWidget(keyInput);
            OnAPressed += SubmitKey;
            OnEnterPressed += SubmitKey;
            OnBPressed += Exit;
            OnEscapePressed += Exit;
            OnBackPressed += Exit;
            OnEnter += DisableKeys;
            OnExit += EnableKeys;
        }

        void ContinueToTitle()
        {
            Exit();
            // The two screens are added in this order after this screen's Exit is requested.
            Game.System.ScreenManager.Add(new CaptionScreen(Game));
            Game.System.ScreenManager.Add(new TitleScreen2(Game));
        }

        void SubmitKey()
        {
            // IsNullOrEmpty short-circuits, so empty input never reaches Validate, and a locally
            // rejected key never triggers the remote request.
            if (string.IsNullOrEmpty(keyInput.Value) || !Config.License.Validate(keyInput.Value))
            {
                Config.License.Invalidate();
                GameManager.Instance.GuideManager.ShowNotification(StringDecryptor.DecryptString2(3356), NotificationType.Error);
            }
            else if (LicenseValidator.SendLicenseRequest(keyInput.Value, Config.License.LocalId))
            {
                // Reached only when both the local check and SendLicenseRequest succeed, with the
                // key sent alongside LocalId.
                Config.License.WriteToFile(StringDecryptor.DecryptString2(3344));
                GameManager.Instance.GuideManager.ShowNotification(StringDecryptor.DecryptString2(3348), NotificationType.ElderLicense);
            }
            else
            {
                // The local check passed but the request returned false, so the license is
                // invalidated just as for a bad key.
                Config.License.Invalidate();
                GameManager.Instance.GuideManager.ShowNotification(StringDecryptor.DecryptString2(3352), NotificationType.Error);
            }
            // Runs after every branch, so even a rejected key moves on to the title screens.
            ContinueToTitle();
        }

        void EnableKeys(ScreenBase screen)
        {
            IgnoreAKey = (IgnoreBKey = (IgnoreXKey = (IgnoreYKey = false)));
        }

        /// <summary>
        /// Hooked to OnEnter; EnableKeys undoes it on OnExit.
        /// </summary>
        void DisableKeys(ScreenBase screen)
        {
            IgnoreAKey = (IgnoreBKey = (IgnoreXKey = (IgnoreYKey = true)));
        }
    }
}
