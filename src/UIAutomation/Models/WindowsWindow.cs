using FlaUI.Core.AutomationElements;
using FlaUI.Core.Conditions;
using UIAutomation.Enums;

namespace UIAutomation.Models;

/// <summary>
/// Represents a window inside the Windows application.
/// </summary>
public class WindowsWindow : WindowsElement, IWindow
{
  #region IWindow properties
  public FrameworkType FrameworkType { get; set; }
  #endregion

  #region Properties
  /// <summary>
  /// Gets or sets the FlaUI window.
  /// </summary>
  internal Window Window { get; set; }

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="WindowsWindow"/> class.
  /// </summary>
  /// <param name="window">The FlaUI window.</param>
  internal WindowsWindow(Window window) : base(window)
  {
    Window = window;

    // FrameworkType stays at its default value when the window does not report a framework.
    if (window.Properties.FrameworkId.IsSupported)
    {
      FrameworkType = window.FrameworkType.FromFlaUI();
    }
  }

  #endregion

  #region IWindow methods

  /// <summary>
  /// Gets an element by its XPath.
  /// </summary>
  /// <param name="xPath">The XPath.</param>
  /// <returns>The element.</returns>
  public IElement GetElementByXPath(string xPath)
  {
    // The XPath is evaluated from this window, not from the desktop.
    var element = Window.FindFirstByXPath(xPath);
    if (element == null)
    {
      return null;
    }
    return new WindowsElement(element);
  }

  /// <summary>
  /// Gets an element by its automation ID.
  /// </summary>
  /// <param name="automationId">The automation ID of the element to find.</param>
  public WindowsElement GetElementByAutomationId(string automationId)
  {
    var element = Window.FindFirstDescendant(cf => cf.ByAutomationId(automationId));
    if (element != null)
    {
      return new WindowsElement(element);
    }
    return null;
  }

  /// <summary>
  /// Ensures the window is the foreground window.
  /// </summary>
  public void EnsureForeground()
  {
    // Restores a minimized or maximized window to normal first; windows without the Window pattern
    // only get focus.
    if (Window.Patterns.Window.TryGetPattern(out var windowPattern))
    {
      windowPattern.SetWindowVisualState(FlaUI.Core.Definitions.WindowVisualState.Normal);
    }

    Window.Focus();
  }

  #endregion
}
