using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.LemonSqueezy
{
    [Transaction(TransactionMode.Manual)]
    public class LicManagerLsCmd : BaseCommand
    {
        /// <summary>
        /// Update checking is turned off for this command, as for About.
        /// </summary>
        protected override bool CheckUpdate => false;

        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            var hwnd = uiapp.MainWindowHandle;
            var licenseWindow = new LicenseManagerLs();
            // The host main window as owner keeps the dialog above it and centered there.
            new WindowInteropHelper(licenseWindow).Owner = hwnd;
            licenseWindow.ShowDialog();
            return Result.Succeeded;
        }
    }
}
