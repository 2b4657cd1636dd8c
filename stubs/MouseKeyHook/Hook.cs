// A replacement for the MouseKeyHook package (Gma.System.MouseKeyHook), which is not served here. Instead of
// global input hooks, which are Windows-only, it raises its events from a Windows Forms message filter, so it
// sees the mouse-down and key-down input of this process's own windows.
namespace Gma.System.MouseKeyHook
{
  using global::System;
  using global::System.Windows.Forms;

  /// <summary>
  /// Creates input event sources.
  /// </summary>
  public static class Hook
  {
    /// <summary>
    /// Starts raising input events until the returned source is disposed.
    /// </summary>
    public static IKeyboardMouseEvents GlobalEvents() => new MessageFilterEvents();
  }

  /// <summary>
  /// Raises mouse-down and key-down events.
  /// </summary>
  public interface IKeyboardMouseEvents : IDisposable
  {
    /// <summary>
    /// Occurs when a mouse button is pressed; a handler can mark the press handled.
    /// </summary>
    event EventHandler<MouseEventExtArgs> MouseDownExt;

    /// <summary>
    /// Occurs when a key is pressed.
    /// </summary>
    event KeyEventHandler KeyDown;
  }

  /// <summary>
  /// Mouse event data that a handler can mark handled, so that the input goes no further.
  /// </summary>
  public class MouseEventExtArgs(MouseButtons button, int x, int y) : MouseEventArgs(button, 1, x, y, 0)
  {
    /// <summary>
    /// Gets or sets whether the input goes no further.
    /// </summary>
    public bool Handled { get; set; }
  }

  /// <summary>
  /// Raises the events from the Windows Forms messages of this process.
  /// </summary>
  internal class MessageFilterEvents : IKeyboardMouseEvents, IMessageFilter
  {
    private const int WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104, WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207;

    public event EventHandler<MouseEventExtArgs> MouseDownExt;

    public event KeyEventHandler KeyDown;

    /// <summary>
    /// Initializes a new instance of the <see cref="MessageFilterEvents"/> class and starts filtering.
    /// </summary>
    public MessageFilterEvents()
    {
      Application.AddMessageFilter(this);
    }

    /// <summary>
    /// Raises the event of a mouse-down or key-down message.
    /// </summary>
    /// <returns>Whether a handler marked the input handled.</returns>
    public bool PreFilterMessage(ref Message m)
    {
      switch (m.Msg)
      {
        case WM_KEYDOWN:
        case WM_SYSKEYDOWN:
          var key = new KeyEventArgs((Keys)m.WParam.ToInt32() | Control.ModifierKeys);
          KeyDown?.Invoke(this, key);
          return key.Handled;
        case WM_LBUTTONDOWN:
        case WM_RBUTTONDOWN:
        case WM_MBUTTONDOWN:
          var button = m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : m.Msg == WM_RBUTTONDOWN ? MouseButtons.Right : MouseButtons.Middle;
          var mouse = new MouseEventExtArgs(button, Control.MousePosition.X, Control.MousePosition.Y);
          MouseDownExt?.Invoke(this, mouse);
          return mouse.Handled;
        default:
          return false;
      }
    }

    /// <summary>
    /// Stops filtering.
    /// </summary>
    public void Dispose()
    {
      Application.RemoveMessageFilter(this);
    }
  }
}
