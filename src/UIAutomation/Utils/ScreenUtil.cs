namespace UIAutomation.Utils;

using System.Drawing;

/// <summary>
/// Contains various helper functions for dealing with the screen.
/// </summary>
internal class ScreenUtil
{
  /// <summary>
  /// This simple function takes screenshot of ([x, y, width, height]).
  /// </summary>
  /// <param name="x">The x-coordinate of the upper-left corner of the screen area to capture.</param>
  /// <param name="y">The y-coordinate of the upper-left corner of the screen area to capture.</param>
  /// <param name="width">The width, in pixels, of the screen area to capture.</param>
  /// <param name="height">The height, in pixels, of the screen area to capture.</param>
  /// <returns>A bitmap containing the screen area.</returns>
  public static Bitmap Capture(int x, int y, int width, int height)
  {
    // The coordinates are virtual-screen pixels, so the area may be on any monitor.
    Bitmap screenBmp = new(width, height);
    using (Graphics gr = Graphics.FromImage(screenBmp))
    {
      // Copy images to bitmap with (0,0) as origin
      gr.CopyFromScreen(x, y, 0, 0, screenBmp.Size);
    }
    // The caller owns the bitmap and must dispose it.
    return screenBmp;
  }
}
