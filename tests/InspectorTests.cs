namespace UIAutomation.Tests;

using System.Windows.Threading;
using Xunit;

/// <summary>
/// The Inspector's session on the example desktop.
/// </summary>
public class InspectorTests : Example
{
  [Fact]
  public void AFailedLookupEndsTheSessionAsACancel()
  {
    // Mouse.Position calls user32, which is not here, so the first lookup fails.
    var inspector = new Inspector();
    var frame = new DispatcherFrame();
    var canceled = 0;
    inspector.Canceled += () =>
    {
      canceled++;
      frame.Continue = false;
    };

    inspector.Start();
    Assert.True(inspector.IsProcessing);
    Dispatcher.PushFrame(frame);

    Assert.Equal(1, canceled);
    Assert.False(inspector.IsProcessing);
    Assert.Null(inspector.DetectedElement);
  }
}
