/*
 * Shape of the tab-coloring settings that Json.NET reads from the settings file; it fills both the
 * public fields and the properties.
 */
using System.Collections.Generic;
using System.Windows.Media;


namespace LanvoRo.ThisApp
{
    public class ColorTabsClass
    {
        public bool ColorTabByTitle;
        public bool ColorActiveTabBool { get; set; }
        public SolidColorBrush BgColorActiveTab { get; set; }
        public SolidColorBrush FgColorActiveTab { get; set; }
        public List<SolidColorBrush> AllColors { get; set; }
        public bool ColorAllMenuTabs { get; set; }
        public List<string> SelectedMenuTabs { get; set; }
        public bool ColorMenuTabPanels;
        public bool GenerateProjectTabs { get; set; }
        /// <summary>
        /// Numbers missing from the JSON stay 0 and are copied into the handler unchanged.
        /// </summary>
        public int TabHeight;
        public int TabFontSize;
        public SolidColorBrush TabTitleColor;

        public ColorTabsClass()
        {

        }
    }
}
