namespace UIAutomation.Models;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Represents a node in a tree structure, encapsulating an automation element and its hierarchical relationships
/// with child elements.
/// </summary>
/// <remarks>ElementNode is used to model the hierarchy of UI elements obtained via UIAutomation and
/// JavaAccessBridge. Each instance contains a reference to its corresponding element and a list of child nodes,
/// enabling the construction and traversal of element hierarchies. This class is suitable for
/// applications that need to programmatically inspect or manipulate UI element structures.</remarks>
public class ElementNode : IDisposable
{
  /// <summary>
  /// Gets automation element from UIAutomation or JavaAccessBridge.
  /// </summary>
  public IElement Element { get; }

  /// <summary>
  /// Gets list of children.
  /// </summary>
  public List<ElementNode> Children { get; }

  /// <summary>
  /// Gets the XPath.
  /// </summary>
  public string XPath { get; private set; }

  #region Methods

  /// <summary>
  /// Initializes a new instance of the <see cref="ElementNode"/> class.
  /// </summary>
  /// <param name="element">An automation element.</param>
  public ElementNode(IElement element)
  {
    Element = element;
    Children = [];
  }

  /// <summary>
  /// Sets an XPath.
  /// </summary>
  /// <param name="xpath">An automation element XPath</param>
  internal void SetXPath(string xpath)
  {
    XPath = xpath;
  }

  public void Dispose()
  {
    // Disposes the whole tree depth-first, children before this node's own element.
    foreach (var child in Children) child.Dispose();
    Element.Dispose();
  }

  #endregion

  #region Json

  /// <summary>
  /// Saves JSON to file.
  /// </summary>
  public void SaveJsonToFile(string path)
  {
    using StreamWriter sw = new(path, false, System.Text.Encoding.UTF8);

    // CloseOutput lets the writer close the stream writer; the outer using then disposes it a
    // second time.
    var w = new Newtonsoft.Json.JsonTextWriter(sw)
    {
      Formatting = Newtonsoft.Json.Formatting.None,
      CloseOutput = true
    };

    using (w)
    {
      WriteJson(w);
    }
  }

  /// <summary>
  /// Converts the ElementNode and its entire child tree to JSON string.
  /// </summary>
  /// <param name="indented">Whether to format the output JSON (with line breaks/indentation).</param>
  /// <returns>A string containing the JSON representation of the element tree.</returns>
  public string ToJsonString(bool indented = false)
  {
    using var sw = new StringWriter();

    // Indented output is only for reading; SaveJsonToFile always writes compact output.
    var formatting = indented
        ? Newtonsoft.Json.Formatting.Indented
        : Newtonsoft.Json.Formatting.None;

    using var w = new Newtonsoft.Json.JsonTextWriter(sw)
    {
      Formatting = formatting
    };

    // Use the same private method
    WriteJson(w);

    // Return the final JSON string
    return sw.ToString();
  }

  /// <summary>
  /// Recursively writes JSON of this node to the given JsonTextWriter.
  /// </summary>
  private void WriteJson(Newtonsoft.Json.JsonTextWriter w)
  {
    w.WriteStartObject();

    w.WritePropertyName("name");
    w.WriteValue(Element.Name);

    w.WritePropertyName("className");
    w.WriteValue(Element.ClassName);

    w.WritePropertyName("controlType");
    // ControlType is written as its enum name, not as a number.
    w.WriteValue(Element.ControlType.ToString());

    w.WritePropertyName("x");
    w.WriteValue(Element.X);

    w.WritePropertyName("y");
    w.WriteValue(Element.Y);

    w.WritePropertyName("width");
    w.WriteValue(Element.Width);

    w.WritePropertyName("height");
    w.WriteValue(Element.Height);

    w.WritePropertyName("xpath");
    // The path can differ from GetXPath: it is built from sibling counts during the traversal.
    w.WriteValue(XPath);

    // Recursively serialize child nodes
    w.WritePropertyName("children");
    w.WriteStartArray();
    for (int i = 0; i < Children.Count; i++)
    {
      Children[i].WriteJson(w);
    }
    w.WriteEndArray();

    w.WriteEndObject();
  }

  #endregion
}
