// Stand-in for the CAD host's UI API (the host ships it; no registry serves it): only the types and
// members the add-in calls, under the host's names. UIApplication, UIDocument and ExternalCommandData
// touch no WPF type, so tests can build them on any OS.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded,
        Failed,
        Cancelled
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied
    }

    /// <summary>
    /// Runs its handler on the host's UI thread at the next dispatcher turn, with the host's
    /// UIApplication (the one the host gave to UIControlledApplication).
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        private IExternalEventHandler _handler;
        private bool _pending;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            return new ExternalEvent(handler);
        }

        /// <summary>A raise while one is still waiting is not queued again.</summary>
        public ExternalEventRequest Raise()
        {
            if (_handler == null) return ExternalEventRequest.Denied;
            if (_pending) return ExternalEventRequest.Pending;
            _pending = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(Run));
            return ExternalEventRequest.Accepted;
        }

        private void Run()
        {
            _pending = false;
            _handler?.Execute(UIControlledApplication.Current);
        }

        public void Dispose()
        {
            _handler = null;
        }
    }

    public class UIDocument
    {
        public UIDocument()
        {
        }

        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; set; }
    }

    public class UIApplication
    {
        public Application Application { get; set; } = new Application();
        public UIDocument ActiveUIDocument { get; set; }
        public IntPtr MainWindowHandle { get; set; }

        /// <summary>Stand-in only: the commands posted so far, in order.</summary>
        public List<RevitCommandId> PostedCommands { get; } = new List<RevitCommandId>();

        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        public void PostCommand(RevitCommandId commandId)
        {
            PostedCommands.Add(commandId);
        }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public enum PostableCommand
    {
        Close
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            return new RevitCommandId(postableCommand.ToString());
        }
    }

    /// <summary>
    /// What an add-in gets at start-up: the ribbon tabs and panels it creates are recorded here.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly List<string> _tabs = new List<string>();
        private readonly Dictionary<string, List<RibbonPanel>> _panels = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>The host's UIApplication is also the one external events run with.</summary>
        public UIControlledApplication(UIApplication uiApplication)
        {
            Current = uiApplication;
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        internal static UIApplication Current { get; private set; }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>Stand-in only: the tabs created so far, in order, so the host can list them.</summary>
        public IReadOnlyList<string> RibbonTabNames => _tabs;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.Contains(tabName))
                throw new ArgumentException("A tab named " + tabName + " already exists.", nameof(tabName));
            _tabs.Add(tabName);
            _panels[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_panels.TryGetValue(tabName, out var panels))
                throw new ArgumentException("No tab named " + tabName + ".", nameof(tabName));
            if (panels.Exists(p => p.Name == panelName))
                throw new ArgumentException("A panel named " + panelName + " already exists.", nameof(panelName));
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return _panels.TryGetValue(tabName, out var panels) ? new List<RibbonPanel>(panels) : new List<RibbonPanel>();
        }
    }

    public enum ItemSelectionDialogResult
    {
        Canceled,
        Confirmed
    }

    /// <summary>Lets the user pick a colour (here through the Windows Forms colour dialog).</summary>
    public class ColorSelectionDialog
    {
        public Color SelectedColor { get; set; } = new Color(0, 0, 0);

        public ItemSelectionDialogResult Show()
        {
            using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = true })
            {
                dialog.Color = System.Drawing.Color.FromArgb(SelectedColor.Red, SelectedColor.Green, SelectedColor.Blue);
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return ItemSelectionDialogResult.Canceled;
                SelectedColor = new Color(dialog.Color.R, dialog.Color.G, dialog.Color.B);
                return ItemSelectionDialogResult.Confirmed;
            }
        }
    }

    public enum UITheme
    {
        Light,
        Dark
    }

    /// <summary>The add-in reads CurrentTheme by reflection (assembly RevitAPIUI).</summary>
    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}
