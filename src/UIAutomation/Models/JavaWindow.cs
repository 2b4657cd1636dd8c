using System.Collections.Generic;
using System.Linq;
using UIAutomation.Core.Java;
using UIAutomation.Core.Java.Models;
using UIAutomation.Enums;

namespace UIAutomation.Models;

/// <summary>
/// Represents a window inside the Java application.
/// </summary>
public class JavaWindow : JavaElement, IWindow
{
  #region IWindow properties
  public FrameworkType FrameworkType { get; set; }
  #endregion

  #region Properties

  /// <summary>
  /// Gets or sets the native Java window.
  /// </summary>
  internal NativeJavaElement Window { get; set; }

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="JavaWindow"/> class.
  /// </summary>
  /// <param name="window">A Java window.</param>
  internal JavaWindow(NativeJavaElement window) : base(window)
  {
    // The same native element backs both Element and Window.
    Window = window;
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
    using JavaAutomation javaAutomation = new JavaAutomation();
    var element = javaAutomation.FindJavaElement(Window, xPath);
    if (element == null)
    {
      return null;
    }
    return new JavaElement(element);
  }

  /// <summary>
  /// Gets the children of the element.
  /// </summary>
  /// <returns>The children of the element.</returns>
  public new List<IElement> GetChildren()
  {
    var elements = Window.GetChildren();
    if (elements == null)
    {
      return [];
    }
    return elements.Select(x => (IElement)new JavaElement(x)).ToList();
  }

  /// <summary>
  /// Ensures the window is the foreground window.
  /// </summary>
  public void EnsureForeground()
  {
    Window.EnsureForeground();
  }

  #endregion
}
