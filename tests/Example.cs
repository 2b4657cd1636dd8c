namespace UIAutomation.Tests;

using System;
using System.IO;

/// <summary>
/// Points the stand-ins at the example desktop (UIA3_DESKTOP) and Java window (ACCESS_BRIDGE_TREE).
/// </summary>
public abstract class Example
{
  static Example()
  {
    var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example");
    Environment.SetEnvironmentVariable("UIA3_DESKTOP", Path.Combine(folder, "desktop.json"));
    Environment.SetEnvironmentVariable("ACCESS_BRIDGE_TREE", Path.Combine(folder, "java-window.txt"));
  }

  /// <summary>
  /// Gets the controller, as a caller uses it.
  /// </summary>
  protected Controller Controller { get; } = new();
}
