// Stand-in for the CAD host's start (the host itself is not available): does the host's part for an
// add-in and no more. Usage: HostExample <path of the .addin manifest> [full name of a command class]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: HostExample <manifest.addin> [command class full name]");
            return 2;
        }

        // The manifest names the assembly (relative to the manifest's folder) and the application class.
        string manifestPath = Path.GetFullPath(args[0]);
        XElement addIn = XDocument.Load(manifestPath).Root!.Elements("AddIn")
            .First(e => (string)e.Attribute("Type") == "Application");
        string assemblyPath = Path.Combine(Path.GetDirectoryName(manifestPath)!, addIn.Element("Assembly")!.Value.Trim());
        Assembly assembly = Assembly.LoadFrom(assemblyPath);
        var application = (IExternalApplication)Activator.CreateInstance(
            assembly.GetType(addIn.Element("FullClassName")!.Value.Trim(), true));

        var uiApplication = new UIApplication
        {
            Application = new Application
            {
                Username = Environment.UserName,
                LoginUserId = "local-" + Environment.UserName,
                VersionNumber = "2025",
                Documents = new DocumentSet()
            }
        };
        // The host's main window and ribbon, for the add-in code that looks for them.
        new UIFramework.MainWindow();
        var ribbon = new Autodesk.Windows.RibbonControl();
        Autodesk.Windows.ComponentManager.Ribbon = ribbon;
        var controlled = new UIControlledApplication(uiApplication);

        Console.WriteLine("OnStartup: " + application.OnStartup(controlled));
        controlled.ControlledApplication.RaiseApplicationInitialized();
        PrintRibbon(controlled, ribbon);

        if (args.Length > 1)
        {
            var command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(args[1], true));
            string message = string.Empty;
            Result result = command.Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet());
            Console.WriteLine(args[1] + ": " + result + (message.Length > 0 ? " (" + message + ")" : ""));
        }

        Console.WriteLine("OnShutdown: " + application.OnShutdown(controlled));
        return 0;
    }

    /// <summary>Prints the tabs, panels and buttons the add-in created, and shows them on the host ribbon.</summary>
    private static void PrintRibbon(UIControlledApplication controlled, Autodesk.Windows.RibbonControl ribbon)
    {
        foreach (string tabName in controlled.RibbonTabNames)
        {
            Console.WriteLine("Tab " + tabName);
            var tab = new Autodesk.Windows.RibbonTab { Title = tabName, Id = tabName };
            ribbon.Tabs.Add(tab);
            foreach (RibbonPanel panel in controlled.GetRibbonPanels(tabName))
            {
                Console.WriteLine("  Panel " + panel.Name);
                tab.Panels.Add(new Autodesk.Windows.RibbonPanel());
                foreach (RibbonItem item in panel.GetItems())
                {
                    PrintItem(item, "    ");
                    if (item is PulldownButton pulldown)
                        foreach (PushButton button in pulldown.GetItems()) PrintItem(button, "      ");
                }
            }
        }
    }

    private static void PrintItem(RibbonItem item, string indent)
    {
        string command = item is PushButton push ? " -> " + push.ClassName + " in " + push.AssemblyName : "";
        Console.WriteLine(indent + item.GetType().Name + " " + item.Name + " \"" + item.ItemText + "\"" + command);
    }
}
