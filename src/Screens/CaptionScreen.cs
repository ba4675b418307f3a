using Elder.Core.Interface;
using Elder.Core.Screen;
using System.Runtime.CompilerServices;

namespace Screens;

internal class CaptionScreen : GuiScreen {
  /// <summary>
  /// Cast to Text whenever it is used.
  /// </summary>
  private object _captionText;

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal void SetCaption(string caption) {
    ((Text)_captionText).Caption = caption;
  }
}
