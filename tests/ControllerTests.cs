/*
 * Checks the Controller's window lookups and tree building against the example desktop that the
 * Example base class selects through UIA3_DESKTOP. Each test gets a window or tree by window name,
 * then asserts on names, control types and the XPath strings the tree gives each node. The paths
 * show the indexing rule: a segment gets a 1-based [n] only when siblings share its control type.
 * An unknown name or path gives null instead of throwing.
 */
namespace UIAutomation.Tests;

using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UIAutomation.Enums;
using UIAutomation.Models;
using Xunit;

/// <summary>
/// The Controller's jobs on Windows windows of the example desktop.
/// </summary>
public class ControllerTests : Example
{
  [Fact]
  public void GetWindowFindsAWindowByItsNameOnly()
  {
    var window = Assert.IsType<WindowsWindow>(Controller.GetWindow("Demo"));
    Assert.Equal(ControlType.Window, window.ControlType);
    Assert.Equal(FrameworkType.WinForms, window.FrameworkType);
    // Name matching is case-sensitive, so "demo" finds nothing.
    Assert.Null(Controller.GetWindow("demo"));
  }

  [Fact]
  public void GetElementTreeIndexesOnlyRepeatedControlTypes()
  {
    var tree = Controller.GetElementTree("Demo");

    Assert.Equal("/", tree.XPath);
    // TitleBar occurs once under the window and stays unindexed; its two Pane siblings become
    // Pane[1] and Pane[2].
    Assert.Equal(["/TitleBar", "/Pane[1]", "/Pane[2]"], tree.Children.Select(c => c.XPath));
    Assert.Equal(["/Pane[2]/Text", "/Pane[2]/Edit", "/Pane[2]/Pane"], tree.Children[2].Children.Select(c => c.XPath));
    // Children[1] is the second Button of the inner pane, hence Button[2].
    Assert.Equal("/Pane[2]/Pane/Button[2]", tree.Children[2].Children[2].Children[1].XPath);
    Assert.Null(Controller.GetElementTree("Nowhere"));
  }

  [Fact]
  public void GetElementTreeKeepsToTheDepthAndChildLimits()
  {
    // Judging by the test's name, 1 is the depth and 2 the child limit: only the first two
    // children appear, and none of them have children.
    var tree = Controller.GetElementTree("Demo", 1, 2);

    Assert.Equal(["/TitleBar", "/Pane[1]"], tree.Children.Select(c => c.XPath));
    Assert.All(tree.Children, c => Assert.Empty(c.Children));
  }

  [Fact]
  public void GetElementTakesAPathOfTheTreeBackToItsElement()
  {
    // This is the same path checked above, "/Pane[2]/Pane/Button[2]".
    var path = Controller.GetElementTree("Demo").Children[2].Children[2].Children[1].XPath;

    var element = Controller.GetElement("Demo", path);

    Assert.Equal("Cancel", element.Name);
    Assert.Equal(path, element.GetXPath());
    Assert.Equal("Demo", element.GetWindow().Name);
    // The window has only two panes, so Pane[3] matches nothing.
    Assert.Null(Controller.GetElement("Demo", "/Pane[3]"));
  }

  [Fact]
  public void GetElementByAutomationIdSearchesTheWholeWindow()
  {
    var window = (WindowsWindow)Controller.GetWindow("Demo");

    Assert.Equal("OK", window.GetElementByAutomationId("okButton").Name);
    Assert.Null(window.GetElementByAutomationId("missing"));
  }

  [Fact]
  public void ListWindowNodesAndGetFullElementTreeCoverEveryWindow()
  {
    var nodes = Controller.ListWindowNodes();
    var full = Controller.GetFullElementTree();

    // The third window is the Java window, which comes from the ACCESS_BRIDGE_TREE file.
    Assert.Equal(["Demo", "Notes", "Java Demo"], nodes.Select(n => n.Element.Name));
    Assert.All(nodes, n => Assert.Equal("/", n.XPath));
    Assert.Equal(["/MenuBar", "/Document"], nodes[1].Children.Select(c => c.XPath));
    // The full tree roots its paths at "Desktop" with indexed Window segments, while each node of
    // ListWindowNodes starts at "/".
    Assert.Equal("Desktop", full.XPath);
    Assert.Equal(["Desktop/Window[1]", "Desktop/Window[2]", "Desktop/Window[3]"], full.Children.Select(c => c.XPath));
    Assert.Equal("Desktop/Window[1]/Pane[2]/Pane/Button[1]", full.Children[0].Children[2].Children[2].Children[0].XPath);
  }

  [Fact]
  public void ToJsonStringAndSaveJsonToFileWriteTheWholeTree()
  {
    using var tree = Controller.GetElementTree("Demo", 2);
    var path = Path.GetTempFileName();

    var json = JObject.Parse(tree.ToJsonString(true));
    tree.SaveJsonToFile(path);

    // The saved file holds the same text as ToJsonString called without an argument.
    Assert.Equal(tree.ToJsonString(), File.ReadAllText(path));
    Assert.Equal("Demo", (string)json["name"]);
    Assert.Equal("WindowsForms10.Window", (string)json["className"]);
    Assert.Equal("Window", (string)json["controlType"]);
    Assert.Equal([100, 100, 400, 300], new[] { "x", "y", "width", "height" }.Select(k => (int)json[k]));
    // children[0] is the TitleBar, so Pane[1] sits at index 1.
    Assert.Equal("/Pane[1]", (string)json["children"][1]["xpath"]);
    Assert.Equal("Button", (string)json["children"][1]["children"][0]["controlType"]);
    File.Delete(path);
  }
}
