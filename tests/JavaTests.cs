/*
 * Checks that the Java window read from the ACCESS_BRIDGE_TREE example builds XPaths from role
 * names, spaces included, and that these paths lead back to their elements.
 */
namespace UIAutomation.Tests;

using System.Linq;
using UIAutomation.Models;
using Xunit;

/// <summary>
/// The jobs on the example Java window, through the Java Access Bridge's stand-in.
/// </summary>
public class JavaTests : Example
{
  [Fact]
  public void BuildNodeNamesJavaElementsByRole()
  {
    var window = Assert.IsType<JavaWindow>(Controller.GetWindow("Java Demo"));

    var tree = Controller.BuildNode(window, "");

    Assert.Equal("Java Demo", window.Name);
    Assert.Equal(["/root pane"], tree.Children.Select(c => c.XPath));
    // The two push buttons share a role and get indexes; the single text element does not.
    Assert.Equal(["/root pane/push button[1]", "/root pane/push button[2]", "/root pane/text"],
      tree.Children[0].Children.Select(c => c.XPath));
  }

  [Fact]
  public void GetElementByXPathTakesARolePathBackToItsElement()
  {
    var window = Controller.GetWindow("Java Demo");

    var element = window.GetElementByXPath("/root pane/push button[2]");

    Assert.Equal("Cancel", element.Name);
    Assert.Equal("/root pane/push button[2]", element.GetXPath());
    Assert.Equal("Java Demo", element.GetWindow().Name);
    // Controller.GetElement takes the same role paths as the window's own lookup.
    Assert.Equal("Name", Controller.GetElement("Java Demo", "/root pane/text").Name);
    // The pane has only two push buttons, so index 3 gives null.
    Assert.Null(window.GetElementByXPath("/root pane/push button[3]"));
  }
}
