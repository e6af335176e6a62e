using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoConnect;

namespace LanvoRo
{
    /// <summary>
    /// Common entry of the ribbon commands: counts the run (usage, rating, update check) before
    /// the command's own work.
    /// </summary>
    public abstract class BaseCommand : IExternalCommand
    {
        protected UIApplication uiapp;

        protected virtual bool CheckUpdate => true;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            uiapp = commandData.Application;
            if (CheckUpdate)
            {
                new PluginActivityService(uiapp, GetType().Name);
            }

            return ExecuteCommand(commandData, ref message, elements);
        }

        protected abstract Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}
