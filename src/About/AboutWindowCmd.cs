/*
 * Revit command that opens the about window from the LicenseManager namespace as a modal dialog
 * owned by Revit's main window, then reports success.
 */
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.About
{
    [Transaction(TransactionMode.Manual)]
    public class AboutWindowCmd : BaseCommand
    {
        protected override bool CheckUpdate => false;

        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            var hwnd = uiapp.MainWindowHandle;
            var aboutWindow = new LicenseManager.AboutWindow();
            // Owning the dialog by Revit's window handle keeps it above Revit.
            new WindowInteropHelper(aboutWindow).Owner = hwnd;
            aboutWindow.ShowDialog();
            return Result.Succeeded;
        }
    }
}
