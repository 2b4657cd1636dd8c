using System;
using System.Collections.Generic;
using UIAutomation.Models;
using FlaUI.UIA3;
using FlaUI.Core;
using UIAutomation.Core.Java;
using FlaUI.Core.AutomationElements;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using FlaUI.Core.Input;
using FlaUI.Core.Definitions;


namespace UIAutomation
{
  /// <summary>
  /// Provides methods to locate windows and elements of running applications and to build their element trees.
  /// </summary>
  /// <remarks>The Controller class retrieves window and element information of running applications. It integrates
  /// with UI Automation and Java accessibility to support UI analysis and control.</remarks>
  public class Controller
  {
    /// <summary>
    /// Attempts to retrieve the top-level window with the specified name.
    /// </summary>
    /// <remarks>If more than one window with the specified name exists, the method returns the first one found
    /// on the desktop. Java windows are accessed through the Java automation.</remarks>
    /// <param name="appName">The name of the window to retrieve.</param>
    /// <returns>The first window that matches the specified name; otherwise, null.</returns>
    public IWindow GetWindow(string appName)
    {
      // Each call creates its own UIA3 automation and leaves it undisposed, as the returned Windows
      // window wraps one of its elements and searches through it later.
      var automation = new UIA3Automation();
      foreach (var window in automation.GetDesktop().FindAllChildren())
      {
        if (window.Name == appName)
        {
          // Top-level frames of Java AWT/Swing apps report this class name; for these, the UIA
          // tree is replaced by the Java accessibility tree.
          if (window.ClassName == "SunAwtFrame")
          {
            using var javaAutomation = new JavaAutomation();
            // Pumps pending Windows Forms messages before the Java lookup by native handle.
            Application.DoEvents(); // Force update of the window properties.
            return new JavaWindow(javaAutomation.FindJavaWindow(window.Properties.NativeWindowHandle));
          }
          return new WindowsWindow(window.AsWindow());
        }
      }
      // No top-level window has exactly this name; the comparison is ordinal and case-sensitive.
      return null;
    }

    /// <summary>
    /// Attempts to find an element identified by the specified XPath within the window with the given name.
    /// </summary>
    /// <remarks>If more than one window with the specified name exists, the method uses the first one found.</remarks>
    /// <param name="windowName">The name of the window that will be searched for the element.</param>
    /// <param name="elementXPath">The XPath expression used to locate the element within the window.</param>
    /// <returns>The found element if a matching element exists; otherwise, null.</returns>
    public IElement GetElement(string windowName, string elementXPath)
    {
      var window = GetWindow(windowName);
      // Null when no window has the name, and also when the XPath matches nothing.
      return window?.GetElementByXPath(elementXPath);
    }

    /// <summary>
    /// Retrieves the complete element tree starting from the desktop root element.
    /// The tree is constructed in XPath-like structure e.g. "Desktop/Window[1]/Custom/...", etc.
    /// </summary>
    public ElementNode GetFullElementTree(int? maxDepth = 4, int? childLimitPerNode = 200)
    {
      var automation = new UIA3Automation();
      var root = new WindowsElement(automation.GetDesktop());
      // The root path is "Desktop", so child paths start with "Desktop/..." instead of "/...".
      return BuildNode(root, "Desktop", maxDepth, childLimitPerNode);
    }

    /// <summary>
    ///   Retrieves the complete element tree associated with the specified window.
    /// </summary>
    /// <remarks>This method returns all child elements and their descendants within the specified window's
    /// UI tree, limited by the given depth and number of children per node.</remarks>
    /// <param name="windowName">The name of the window whose element tree is to be retrieved.</param>
    /// <returns>A tree structure representing the elements contained within the specified window. Returns null if the window
    /// does not exist.</returns>
    public ElementNode GetElementTree(string windowName, int? maxDepth = 10, int? childLimitPerNode = 200)
    {
      var automation = new UIA3Automation();
      foreach (var window in automation.GetDesktop().FindAllChildren())
      {
        if (window.Name == windowName)
        {
          // An empty parent path makes BuildNode give the window the path "/", so its children get
          // paths like "/Pane[2]".
          return BuildNode(new WindowsElement(window), "", maxDepth, childLimitPerNode);
        }
      }
      // Unlike GetWindow, this never switches to the Java tree, so Java windows are walked through
      // UIA only.
      return null;
    }

    /// <summary>
    /// Lists every window on the desktop with a short subtree snapshot.
    /// Also preserves XPath-like structure starting from "/".
    /// </summary>
    public List<ElementNode> ListWindowNodes(int? maxDepth = 2, int? childLimitPerNode = 10)
    {
      var result = new List<ElementNode>();
      var automation = new UIA3Automation();
      var rootChildren = automation.GetDesktop().FindAllChildren();

      foreach (var windowOrChild in rootChildren)
      {
        // Every desktop child gets the path "/", so these paths are unique only inside one
        // window's subtree.
        var node = BuildNode(new WindowsElement(windowOrChild), "/", maxDepth, childLimitPerNode);
        result.Add(node);
      }
      return result;
    }

    /// <summary>
    /// A hidden or empty-bounds element is never a top-level window, even when it is of the Window
    /// control type.
    /// </summary>
    private bool IsTopLevelWindow(AutomationElement e)
    {
      var r = e.BoundingRectangle;
      if (r.IsEmpty) return false;
      if (e.Properties.IsOffscreen.TryGetValue(out var off) && off) return false;
      if (e.ControlType == ControlType.Window) return true;

      // Null class names become empty, so the ordinal, case-insensitive checks below cannot throw.
      var cls = e.ClassName ?? string.Empty;
      if (cls.Equals("Shell_TrayWnd", StringComparison.OrdinalIgnoreCase))
        return true;
      if (cls.Equals("Shell_SecondaryTrayWnd", StringComparison.OrdinalIgnoreCase))
        return true;
      if (cls.Equals("Progman", StringComparison.OrdinalIgnoreCase))
        return true;
      if (cls.Equals("WorkerW", StringComparison.OrdinalIgnoreCase))
        return true;
      if (cls.Equals("Chrome_WidgetWin_1", StringComparison.OrdinalIgnoreCase))
        return true;

      return false;
    }

    /// <summary>
    /// Maximum Depth: The parameter limits how deep the traversal goes through the UI element tree. Deeper levels might overwhelm the system or produce excessive data.
    /// Child Limit: The limit prevents a flood of nested elements from a single parent, ensuring a manageable amount of data in the traversal.
    /// Recursive Traversal: The method recursively traverses the accessibility tree, building nodes and handling the child limits. The output is nested properly while adhering to depth and child limit constraints.
    /// </summary>
    public static ElementNode BuildNode(IElement el, string parentXPath,
                                        int? maxDepth = 4, int? childLimitPerNode = 200)
    {
      var node = new ElementNode(el);

      // Compute current path
      string currentPath = string.IsNullOrEmpty(parentXPath)
          ? "/"                     // For root, set path to "/"
          : parentXPath;

      // Parent code builds the path for this node; BuildNode only fills in "/" for an empty one.
      node.SetXPath(currentPath);

      // Check the maximum depth
      if (maxDepth.HasValue && maxDepth.Value <= 0)
        return node;

      // Get children if they exist
      var children = el.GetChildren();
      // Null and empty are both leaves, so an element whose children fail to load still becomes a
      // node.
      if (children == null || children.Count == 0)
        return node;

      // Decrement depth for the children
      int? childrenDepth = maxDepth.HasValue ? maxDepth.Value - 1 : null;

      // Compute how many times each "type name" appears among the children
      var typeCount = new Dictionary<string, int>(StringComparer.Ordinal);

      // To know the total occurrences, we need a quick pass first:
      for (int i = 0; i < children.Count; i++)
      {
        var child = children[i];
        // First pass: counts for each type name, so a name that occurs only once gets no index
        // suffix.
        string typeName = GetTypeName(child);
        // Store how many are of that type
        typeCount[typeName] = typeCount.TryGetValue(typeName, out var c) ? c + 1 : 1;
      }

      // Now actually build child nodes, while also assigning [index] suffix as needed
      var typeIndex = new Dictionary<string, int>(StringComparer.Ordinal);

      // Depth and child limits: a null limit means no limit, and a depth of 0 returns a node
      // without children. Example: 3 Buttons and 1 Edit give Button[1], Button[2], Button[3] and
      // Edit.
      for (int i = 0, childrenProcessed = 0; i < children.Count; i++)
      {
        var child = children[i];
        string typeName = GetTypeName(child);

        // Determine if we need an index: e.g. "Window", or "Window[2]" for second occurrence
        int index;
        if (!typeIndex.TryGetValue(typeName, out index))
          index = 1;
        // Indices are 1-based and counted separately for each type name, following XPath
        // convention.
        typeIndex[typeName] = index;  // store current index

        // If the child type occurs more than once, we need [N]
        string typeNameWithIndex = (typeCount[typeName] > 1)
            ? $"{typeName}[{index}]"
            : typeName;

        // e.g "/Window[1]" or "/Window/Custom[2]" etc.
        // If parent is "/", then we just do "/Window[1]" (not "//Window[1]").
        // The simplest approach is to do: parentPath + "/" + nodeTag

        string childPath = (currentPath == "/" ? "" : currentPath) + "/" + typeNameWithIndex;

        // Build child node recursively
        var childNode = BuildNode(child, childPath, childrenDepth, childLimitPerNode);
        // The child limit is applied after this add, so a limit of 0 or 1 still yields one child.
        node.Children.Add(childNode);

        // Increment index for next same-type child
        // (But wait until after we build, so that the current child uses 'index' first.)
        typeIndex[typeName] = ++index;

        // Stop if child limit reached
        childrenProcessed++;
        // Counts are taken over all children, so after a cut-off the highest index may be missing,
        // e.g. only Button[1] out of 3.
        if (childLimitPerNode.HasValue && childrenProcessed >= childLimitPerNode.Value)
          break;
      }

      // This node is returned even when the child limit cut the list short; the output does not
      // mark the cut.
      return node;
    }

    /// <summary>
    /// Determines a short readable name for grouping or indexing of children with the same type. 
    /// For example "Window", "Button", "Custom", etc. 
    /// This is used mostly for creating "SomeType[2]" distinctions in the XPath.
    /// </summary>
    private static string GetTypeName(IElement el)
    {
      // The name must match the one used for indexing; both passes call this same method.
      switch (el)
      {
        case WindowsElement winEl:
          // The element's control type e.g. Window, Button, etc. as a short string:
          return winEl.ControlType.ToString();

        case JavaElement javaEl:
          // Use the accessible role of the Java element:
          // Prefers the English role name; an empty role falls through to "Element".
          var role = javaEl.Element.RoleInEnglish ?? javaEl.Element.Role;
          if (!string.IsNullOrEmpty(role)) return role;
          break;
      }

      // fallback
      return "Element";
    }
  }
}
