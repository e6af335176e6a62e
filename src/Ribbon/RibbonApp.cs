/*
 * Loads as a Revit external application. On startup it configures telemetry, hooks assembly
 * resolution so dependencies load from the add-in's own folder, builds a ribbon tab with a
 * tab-coloring panel and an About or license panel, and starts tab background coloring. Once Revit
 * raises ApplicationInitialized, the Revit user name and version go to telemetry. Shutdown
 * detaches both handlers, sends telemetry, removes the ribbon wrapper and stops coloring, in that
 * order.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using LanvoRo.LemonSqueezy;
using LanvoRo.Localization;
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;

namespace LanvoRo.Ribbon
{
    public class RibbonApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication app)
        {
            try
            {
                LanvoRoTelemetry.Configure(AppConfig.Instance.AppName, "others");
                LanvoRoTelemetry.InitializeCache();
            }
            catch { }
            // Hooked before the ribbon is built, so assemblies needed while creating buttons or
            // checking the license can already be found next to this one.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            RibbonHelpers.OnStartupHelper(app);
            RibbonHelpers.CreateRibbonPanel(app);            
            TabColors.RunColorTabsBg.RunColoringTabBg(app);
            // User name and version are read later, in the handler below, once Revit raises this
            // event.
            app.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
            return Result.Succeeded;
        }

        private Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
        {
            try
            {
                 var dllName = new AssemblyName(args.Name).Name + ".dll";
                string currentAssemblyLocation = Assembly.GetExecutingAssembly().Location; //C:\TestApp\App.dll
                string currentAssemblyDirectoryPath = Path.GetDirectoryName(currentAssemblyLocation); //C:\TestApp
                string dependingAssemblyPath = Path.Combine(currentAssemblyDirectoryPath, dllName);
                if (File.Exists(dependingAssemblyPath))
                    return Assembly.LoadFrom(dependingAssemblyPath);
            }
            catch (Exception)
            {

            }
            return null;
        }

        public Result OnShutdown(UIControlledApplication app)
        {
            // A new delegate for the same method and instance compares equal to the one added in
            // OnStartup, so this detaches it.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            try { app.ControlledApplication.ApplicationInitialized -= OnApplicationInitialized; } catch { }
            try { LanvoRoTelemetry.SendTelemetryOnShutdown(); } catch { }
            try
            {
                // Kept in its own try so StopColoringTabBg below still runs if restoring the
                // ribbon throws.
                TabColors.TabStyler.UnwrapRibbonGlobal();
            }
            catch (Exception)
            {

            }
            TabColors.RunColorTabsBg.StopColoringTabBg();
            return Result.Succeeded;
        }

        private void OnApplicationInitialized(object? sender, ApplicationInitializedEventArgs e)
        {
            if (!(sender is Autodesk.Revit.ApplicationServices.Application app)) return;
            try { LanvoRoTelemetry.SetRevitUserInfo(app.Username, app.VersionNumber); } catch { }
        }
    }

    public static class RibbonHelpers
    {
        /// <summary>
        /// Always adds the Color Tabs panel; the About panel is reused when one with the translated
        /// name already exists. Its button depends on the license check: a pass-manager button when
        /// the check succeeds, an About button otherwise.
        /// </summary>
        public static void CreateRibbonPanel(UIControlledApplication a)
        {
            var ribbonUtils = new RibbonUtils(); // Initialize RibbonUtils  
            var ribbonTabName = AppConfig.Instance.RibbonName;
            // Create the ribbon tab; it may already exist
            try { a.CreateRibbonTab(ribbonTabName); } catch { /* tab already exists */ }

            string ribbonPanelColors = "Color Tabs";
            var panelColors = a.CreateRibbonPanel(ribbonTabName, ribbonPanelColors);
            // Every button created here points at AppName.dll inside DllFolder.
            string dllPath = Path.Combine(AppConfig.Instance.DllFolder, AppConfig.Instance.AppName + ".dll");


            var colorTabButtonData = ribbonUtils.CreatePushButtonData("ColorTab", 
                "Color Tabs",
                dllPath,
                "LanvoRo.TabColors.ChangeTabsColorCommand",
                "TabColoring32.png",
                "Color view tabs by project title",
                AppConfig.Instance.HelperPath);

            panelColors.AddItem(colorTabButtonData);

            // Find or create the "About" panel in the ribbon tab
            string panelAboutName = TranslationManager.Translate("Panel_About", "About"); // This is used to create a panel for the About button
            var aboutPanel = System.Linq.Enumerable.FirstOrDefault(a.GetRibbonPanels(ribbonTabName), p => p.Name == panelAboutName);
            if (aboutPanel == null)
            {
                aboutPanel = a.CreateRibbonPanel(ribbonTabName, panelAboutName);
            }

            try
            {
                // Any exception from the license check or button creation is swallowed, which can
                // leave the About panel without a button.
                if (CheckLocalLicense.CheckLicenseAndLogin())
                {
                    // Add the license manager button
                    var licenseButtonName="LanvoRo Pass";
                    var licenseManagerButtonEditTooltip = "Manage your LANVORO access pass.";
                    // The command's full type name is the tab name plus
                    // ".LemonSqueezy.LicManagerLsCmd", so changing RibbonName changes which class
                    // the button invokes.
                    var licenseButtonData = ribbonUtils.CreatePushButtonData("LanvoroLicense", licenseButtonName, dllPath, ribbonTabName+".LemonSqueezy.LicManagerLsCmd", "LanvoRo_Logo_32.png", licenseManagerButtonEditTooltip, null);
                    aboutPanel.AddItem(licenseButtonData);
                }
                else
                {
                    // Your button data
                    PushButtonData aboutButtonData = ribbonUtils.CreatePushButtonData("InformationLanvoRo5", "LanvoRo", dllPath, "LanvoRo.About.AboutWindowCmd", "AboutMe32x32.png", TranslationManager.Translate("Panel_About", "About"), null);
                    aboutPanel.AddItem(aboutButtonData);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void OnStartupHelper(UIControlledApplication app)
        {
        }
        public static void OnShutdownHelper(UIControlledApplication app) 
        { 
        }
    }
}
