namespace UIAutomation.Models;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FlaUI.Core.Capturing;
using FlaUI.Core.Overlay;
using UIAutomation.Core.Java;
using UIAutomation.Core.Java.Models;
using UIAutomation.Enums;

#pragma warning disable CA1416

/// <summary>
/// Represents an element inside the Java application.
/// </summary>
public class JavaElement : IElement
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
  /// Gets or sets the native Java element.
  /// </summary>
  internal NativeJavaElement Element { get; set; }

  #endregion

  #region Fields

  /// <summary>
  /// Gets the overlay manager.
  /// </summary>
  private WinFormsOverlayManager _overlayManager;

  /// <summary>
  /// Gets the disposed state.
  /// </summary>
  private bool _disposed = false;
  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="JavaElement"/> class.
  /// </summary>
  /// <param name="element">A Java element.</param>
  internal JavaElement(NativeJavaElement element)
  {
    // Each element gets its own overlay manager, which Dispose releases.
    _overlayManager = new WinFormsOverlayManager();
    Element = element;
    // Values are copied when created and not refreshed, so a Java control that moves later keeps
    // stale bounds.
    Name = element.Name;
    X = element.X;
    Y = element.Y;
    Width = element.Width;
    Height = element.Height;
  }

  #endregion

  #region IElement methods

  /// <summary>
  /// Gets the window containing the element.
  /// </summary>
  /// <returns>The window containing the element. If the element is not within the window, it returns <c>null</c>.</returns>
  public IWindow GetWindow()
  {
    var window = Element.GetTopLevelWindow();

    if (window == null)
    {
      return null;
    }

    return new JavaWindow(window);
  }

  /// <summary>
  /// Gets the XPath of the element.
  /// </summary>
  /// <returns>The XPath of the element.</returns>
  public string GetXPath()
  {
    return Element.GetXPath();
  }

  /// <summary>
  /// Simulates a click on the element.
  /// </summary>
  public void Click()
  {
    Element.Click();
  }

  /// <summary>
  /// Simulates a double click on the element.
  /// </summary>
  public void DoubleClick()
  {
    throw new System.NotImplementedException("Double click is not supported.");
  }

  /// <summary>
  /// Simulates a right click on the element.
  /// </summary>
  public void RightClick()
  {
    throw new System.NotImplementedException("Right click is not supported.");
  }

  /// <summary>
  /// Simulates a right double click on the element.
  /// </summary>
  public void RightDoubleClick()
  {
    throw new System.NotImplementedException("Right click is not supported.");
  }

  /// <summary>
  /// Capture the image of the element.
  /// </summary>
  public string GetImageAsBase64()
  {
    // Uses the native element's current bounds instead of the copied X/Y values.
    using var page = Capture.Rectangle(new Rectangle(this.Element.X, this.Element.Y, this.Element.Width, this.Element.Height));
    using (var stream = new MemoryStream())
    {
      page.Bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
      return Convert.ToBase64String(stream.ToArray());
    }
  }

  /// <summary>
  /// Gets the children of the element.
  /// </summary>
  /// <returns>The children of the element.</returns>
  public List<IElement> GetChildren()
  {
    var elements = Element.GetChildren();
    if (elements == null)
    {
      return [];
    }
    // Every call wraps new native children, and each wrapper must be disposed by the caller.
    return elements.Select(x => (IElement)new JavaElement(x)).ToList();
  }
  #endregion

  #region IDisposable methods

  /// <summary>
  /// Dispose element and window in C# land.
  /// </summary>
  public void Dispose()
  {
    // Guards against a second dispose, for instance when ElementNode.Dispose reaches the same
    // wrapper again.
    if (_disposed)
      return;

    try
    {
      _overlayManager.Dispose();
      var element = Element;
      if (element == null)
      {
        return;
      }
      element.Dispose();
    }
    finally
    {
      // Set in finally, so the element counts as disposed even when the native dispose throws.
      _disposed = true;
      GC.SuppressFinalize(this);
    }
  }

  #endregion
}
