using System;
using System.Diagnostics;
using System.Drawing;
using FlaUI.Core;
using FlaUI.Core.Input;
using UIAutomation.Core.Java;
using UIAutomation.Managers;
using UIAutomation.Models;
using System.Linq;
using System.Windows.Forms;

namespace UIAutomation
{
  /// <summary>
  /// Provides functionality for inspecting and interacting with UI elements of running applications using automation and
  /// accessibility frameworks.
  /// </summary>
  /// <remarks>Inspector enables real-time detection and highlighting of UI elements under the mouse cursor,
  /// supporting both UIA and Java automation APIs. It raises events when an element is hovered, detected, or when
  /// inspection is canceled. This class is suitable for building UI automation tools, accessibility testing utilities,
  /// or advanced interaction scenarios. Only one inspection session should be active at a time per instance.</remarks>
  public class Inspector
  {
    /// <summary>
    /// Occurs when a UI element is hovered or selected.
    /// </summary>
    /// <remarks>Subscribe to this event to receive notifications when an element is hovered or selected in
    /// the UI. The handler receives the hovered element as its argument.</remarks>
    public event Action<IElement> ElementHovered;


    /// <summary>
    /// Occurs when an element is detected.
    /// </summary>
    public event Action<IElement> ElementDetected;

    /// <summary>
    /// Occurs when the operation is canceled.
    /// </summary>
    public event Action Canceled;

    /// <summary>
    /// Gets or sets the element that is currently being hovered over.
    /// </summary>
    public IElement HoveredElement { get; set; }
    /// <summary>
    /// Gets or sets the element that has been detected.
    /// </summary>
    public IElement DetectedElement { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the object is currently processing data.
    /// </summary>
    public bool IsProcessing { get; set; }

    /// <summary>
    /// Gets the automation base.
    /// </summary>
    private readonly AutomationBase _uiaAutomation;

    /// <summary>
    /// Gets the Java automation.
    /// </summary>
    private readonly JavaAutomation _javaAutomation;

    /// <summary>
    /// Gets the global event hook.
    /// </summary>
    private Gma.System.MouseKeyHook.IKeyboardMouseEvents _hook;


    /// <summary>
    /// Gets the dispatcher timer.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer _dispatcherTimer;

    /// <summary>
    /// Inspector's start time.
    /// </summary>
    private DateTime startTime;

    /// <summary>
    /// Gets the overlay manager.
    /// </summary>
    private OverlayManager _overlayManager;

	
    /// <summary>
    /// Initializes a new instance of the Inspector class.
    /// </summary>
    public Inspector()
    {
      // One UIA3 automation lives as long as the Inspector and serves every hover lookup.
      _uiaAutomation = new FlaUI.UIA3.UIA3Automation();
      try
      {
        // When Java accessibility cannot start, the field stays null and Java windows are then
        // inspected through UIA only.
        _javaAutomation = new JavaAutomation();
      }
      catch (Exception)
      {

      }


      _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
      _dispatcherTimer.Tick += DispatcherTimerTick;
      // Polls the element under the cursor four times a second; each overlay is shown for 350 ms,
      // so it outlasts the next tick.
      _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(250);
      _overlayManager = new OverlayManager();
    }

    /// <summary>
    /// Starts the inspection process and initializes element detection and event handling.
    /// </summary>
    /// <remarks>Call this method to begin inspecting UI elements. The inspection process continues until
    /// an element is detected or the user cancels by pressing the Escape key. Subscribe to appropriate events to
    /// receive notifications when an element is detected or when inspection is canceled. This method must be called
    /// before performing any related element inspection operations.</remarks>
    public void Start()
    {
      DetectedElement = null;
      HoveredElement = null;
      IsProcessing = true;
      startTime = DateTime.Now;
      // A global hook sees mouse and keyboard input in all applications while a session runs.
      _hook = Gma.System.MouseKeyHook.Hook.GlobalEvents();
      _hook.MouseDownExt += (sender, e) =>
      {
        // Ctrl+left click selects the current hover; only the left Ctrl key counts, and a click
        // with nothing hovered is ignored.
        if (e.Button == MouseButtons.Left && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl))
        {
          if (HoveredElement != null)
          {
            // The overlay is hidden before the handlers run, so they do not see the highlight.
            _overlayManager.HideAll();
            ElementDetected?.Invoke(HoveredElement);
            DetectedElement = HoveredElement;
            Stop();
            // Marks the click as handled, so the selecting click does not reach the target
            // application.
            e.Handled = true;
          }
        }
      };

      _hook.KeyDown += (sender, e) =>
      {
        if (e.KeyCode == Keys.Escape)
        {
          Canceled?.Invoke();
          Stop();
        }
      };
      _dispatcherTimer.Start();
    }

    /// <summary>
    /// Stops all timers, hooks, and related session state. This method should be called even if 
    /// the event is triggered from an exception handler.
    /// </summary>
    public void Stop()
    {
      _dispatcherTimer.Stop();
      // Stop can run twice, from a key event and from the timer; _hook is then disposed twice.
      _hook.Dispose();
      IsProcessing = false;
    }

    /// <summary>
    /// Detects an element under the mouse cursor.
    /// </summary>
    /// <returns>The detected element under the mouse cursor.</returns>
    public IElement DetectElement()
    {
      Point cursorPosition = Mouse.Position;

      // The lookup is by screen point and returns the deepest UIA element at the cursor.
      var automationElement = _uiaAutomation.FromPoint(cursorPosition);

      // Elements without a supported Name are skipped, so the previous hover stays in place.
      if (automationElement == null || !automationElement.Properties.Name.IsSupported)
        return null;

      // Skips the overlay and this process's own windows, so the highlight never picks itself.
      if (automationElement.Properties.ProcessId == Process.GetCurrentProcess().Id)
        return null;

      if (_javaAutomation != null && automationElement.Properties.ClassName.IsSupported && automationElement.ClassName == "SunAwtFrame")
      {
        // Java frames are resolved to the exact accessible child at the cursor, not to the frame.
        return new JavaElement(_javaAutomation.FindJavaElementByPosition(automationElement.Properties.NativeWindowHandle, cursorPosition.X, cursorPosition.Y));
      }

      return new WindowsElement(automationElement);
    }

    /// <summary>
    /// Handles the Tick event of the _dispatcherTimer.
    /// </summary>
    /// <param name="sender">The sender parameter contains a reference to the control/object that raised the event.</param>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    private void DispatcherTimerTick(object sender, EventArgs e)
    {
      try
      {
        var element = DetectElement();

        if (element != null)
        {
          HoveredElement = element;

          var rectangle = new Rectangle(element.X, element.Y, element.Width, element.Height);
          var color = ColorTranslator.FromHtml("#FFC107");
          _overlayManager.Show(rectangle, color, 350);

          ElementHovered?.Invoke(element);
        }

        // Sessions end by themselves after 60 seconds, measured from Start and raised as a cancel.
        if ((DateTime.Now - startTime).TotalSeconds > 60)
        {
          Canceled?.Invoke();
          Stop();
        }
      }
      catch (System.IO.FileNotFoundException)
      {
      }
      catch (Exception)
      {
        // Any other failure ends the session as a cancel, so the hook is never left active.
        Canceled?.Invoke();
        Stop();
      }
    }
  }
}
