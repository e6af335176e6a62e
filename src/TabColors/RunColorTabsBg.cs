using System;
using System.Windows.Threading;
using Autodesk.Revit.UI;

namespace LanvoRo.TabColors;

/// <summary>
/// Keeps the tab colouring running in the background: a timer raises one external event about
/// once a second. While a document is open, each run re-reads the settings file if it changed,
/// updates the project bar (its buttons are rebuilt only when the groups changed), sorts the tabs
/// of each pane by group and, with colouring by title on, repaints them when the tab count, or
/// with active-tab colouring the selected tab, changed.
/// </summary>
public static class RunColorTabsBg
{
    private static BackgroundEventHandler? _handler;
    private static ExternalEvent? _externalEvent;
    private static DispatcherTimer? _timer;

    public static void RunColoringTabBg(UIControlledApplication app)
    {
        _handler = new BackgroundEventHandler();
        _externalEvent = ExternalEvent.Create(_handler);

        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += (_, _) => _externalEvent?.Raise();
        _timer.Start();
    }

    public static void StopColoringTabBg()
    {
        _timer?.Stop();
        _timer = null;
        _externalEvent?.Dispose();
        _externalEvent = null;
    }

    /// <summary>
    /// Only flags the request; the close itself is posted by the handler inside the host's API
    /// context.
    /// </summary>
    public static void CloseActiveProject()
    {
        _handler?.RequestCloseProject();
        _externalEvent?.Raise();
    }
}
