// Stand-in for the CAD host's application services (the host ships them; no registry serves them):
// only the types and members the add-in calls. No WPF type here: tests build these on any OS.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The running host session: who is logged in, which version, which documents are open.</summary>
    public class Application
    {
        public string Username { get; set; } = string.Empty;
        public string LoginUserId { get; set; } = string.Empty;
        public string VersionNumber { get; set; } = string.Empty;
        public DocumentSet Documents { get; set; } = new DocumentSet();
    }

    /// <summary>The application as seen during start-up; the host raises its events.</summary>
    public class ControlledApplication
    {
        private readonly Application _application;

        public ControlledApplication(Application application)
        {
            _application = application;
        }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Stand-in only: the host calls this once start-up is complete; the sender is the Application.</summary>
        public void RaiseApplicationInitialized()
        {
            ApplicationInitialized?.Invoke(_application, new ApplicationInitializedEventArgs());
        }
    }
}
