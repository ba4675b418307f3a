/*
 * A screen with one text widget near the bottom of the view that stays shown beneath covering
 * screens; SetCaption replaces its text.
 */
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens;

internal class CaptionScreen : GuiScreen {
  private object _captionText;

  public CaptionScreen(GameBase game) : base(game) {
    // Stays shown under the menus that cover it.
    NeverCovered = true;
    Text caption = new Text("caption", new string[] { "Position=5% 90%", "Size=90% 5%", "Font=Content/Fonts/Default" });
    AddWidget(caption);
    // The field is typed as object, so SetCaption casts it back to Text.
    _captionText = caption;
  }

  internal void SetCaption(string caption) {
    ((Text)_captionText).Caption = caption;
  }
}
