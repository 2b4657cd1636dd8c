namespace UIAutomation.Models;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlaUI.Core.AutomationElements;
using UIAutomation.Enums;

#pragma warning disable CA1416

/// <summary>
/// Represents an element inside the Windows application.
/// </summary>
public class WindowsElement : IElement
{
  #region IElement properties

  public string AutomationId { get; set; }

  public string Name { get; set; }

  public int X { get; set; }

  public int Y { get; set; }

  public int Width { get; set; }

  public int Height { get; set; }

  public ControlType ControlType { get; set; }

  public string ClassName { get; set; }

  #endregion

  #region Properties
  /// <summary>
  /// Gets or sets the FlaUI element.
  /// </summary>
  internal AutomationElement Element { get; set; }

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="WindowsElement"/> class.
  /// </summary>
  /// <param name="element">A FlaUI element.</param>
  internal WindowsElement(AutomationElement element)
  {
    Element = element;

    // UIA properties are read only when supported, so unsupported ones stay null or default
    // instead of throwing.
    if (element.Properties.Name.IsSupported)
    {
      Name = element.Name;
    }

    // Bounds are read once per coordinate; an element that moves between reads can mix values.
    X = element.BoundingRectangle.X;
    Y = element.BoundingRectangle.Y;
    Width = element.BoundingRectangle.Width;
    Height = element.BoundingRectangle.Height;

    if (element.Properties.AutomationId.IsSupported)
    {
      AutomationId = element.AutomationId;
    }
    if (element.Properties.ControlType.IsSupported)
    {
      ControlType = element.ControlType.FromFlaUI();
    }
    if (element.Properties.ClassName.IsSupported)
    {
      ClassName = element.ClassName;
    }
  }

  #endregion

  #region IElement methods

  /// <summary>
  /// Gets the window containing the element.
  /// </summary>
  /// <returns>The window containing the element. If the element is not within the window, it returns <c>null</c>.</returns>
  public IWindow GetWindow()
  {
    var element = Element;

    try
    {
      // Climbs until the parent is the desktop root, so the result is the top-level ancestor.
      while (element.Parent != null && element.Parent.Parent != null)
      {
        element = element.Parent;
      }

      var window = element.AsWindow();
      if (window == null)
      {
        return null;
      }

      return new WindowsWindow(window);
    }
    catch (FlaUI.Core.Exceptions.PropertyNotSupportedException)
    {
      return null;
    }
  }

  /// <summary>
  /// Gets the XPath of the element.
  /// </summary>
  /// <returns>The XPath of the element.</returns>
  public string GetXPath()
  {
    var window = this.GetWindow();
    if (window == null)
    {
      return null;
    }

    // Paths are relative to the desktop, i.e. the parent of the window.
    return FlaUI.Core.Debug.GetXPathToElement(Element, ((WindowsWindow)window).Window.Parent);
  }

  /// <summary>
  /// Simulates a click on the element.
  /// </summary>
  public void Click()
  {
    // The false argument tells FlaUI not to move the mouse to the element first.
    Element.Click(false);
  }

  /// <summary>
  /// Simulates a double click on the element.
  /// </summary>
  public void DoubleClick()
  {
    Element.DoubleClick(false);
  }

  /// <summary>
  /// Simulates a right click on the element.
  /// </summary>
  public void RightClick()
  {
    Element.RightClick(false);
  }

  /// <summary>
  /// Simulates a right double click on the element.
  /// </summary>
  public void RightDoubleClick()
  {
    Element.RightDoubleClick(false);
  }

  /// <summary>
  /// Gets the image of the element as a base64 string.
  /// </summary>
  public string GetImageAsBase64()
  {
    using var image = Element.Capture();
    using (var stream = new MemoryStream())
    {
      image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
      return Convert.ToBase64String(stream.ToArray());
    }
  }

  /// <summary>
  /// Gets the children of the element.
  /// </summary>
  /// <returns>The children of the element.</returns>
  public List<IElement> GetChildren()
  {
    var elements = Element.FindAllChildren();
    if (elements == null || elements.Length == 0)
    {
      return [];
    }

    // Each child gets a new wrapper; nothing is cached between calls.
    return elements.Select(x => (IElement)new WindowsElement(x)).ToList();
  }

  #endregion

  #region IDisposable methods

  /// <summary>
  /// Dispose element and window in C# land.
  /// </summary>
  public void Dispose()
  {
    // Nothing is released here; the FlaUI element belongs to its automation.
    GC.SuppressFinalize(this);
  }

  #endregion
}
