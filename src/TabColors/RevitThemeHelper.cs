/*
 * Reports whether the Revit UI is in its dark theme by reflection. It finds the loaded RevitAPIUI
 * assembly, gets the UIThemeManager type and reads its static CurrentTheme property. Any missing
 * piece or exception yields false, so callers fall back to light-theme defaults.
 */
using System;
using System.Linq;
using System.Reflection;

namespace LanvoRo.TabColors
{
    public static class RevitThemeHelper
    {
        public static bool IsDarkTheme()
        {
            try
            {
                var revitUIAssembly = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(a => a.GetName().Name == "RevitAPIUI");

                if (revitUIAssembly != null)
                {
                    var themeManagerType = revitUIAssembly.GetType("Autodesk.Revit.UI.UIThemeManager");

                    if (themeManagerType != null)
                    {
                        var currentThemeProp = themeManagerType.GetProperty("CurrentTheme");

                        if (currentThemeProp != null)
                        {
                            var themeValue = currentThemeProp.GetValue(null);
                            // The theme value is compared by its string name, so the code needs no
                            // compile-time reference to the theme type.
                            if (themeValue != null && themeValue.ToString() == "Dark")
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch {}
            return false;
        }
    }
}
