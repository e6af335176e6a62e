/*
 * Revit command that opens the tab-color settings window modally over Revit's main window and
 * passes it a FastRunColorTab instance.
 */
using System;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.SendError;

namespace LanvoRo.TabColors;

[Transaction(TransactionMode.Manual)]
public class ChangeTabsColorCommand : BaseCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            var hwnd = uiapp.MainWindowHandle;
            var fastRun = new FastRunColorTab();
            var myWindow = new TabColorWd(fastRun);
            new WindowInteropHelper(myWindow).Owner = hwnd;
            myWindow.ShowDialog();
        }
        catch (Exception e)
        {
            // Any failure while creating or showing the window is reported through
            // ExceptionCollector under the ColorTabs label, and the command returns Failed.
            ExceptionCollector.ShowError(e,"ColorTabs");
            return Result.Failed;
        }

        return Result.Succeeded;
    }
}
