// Stand-in for the ribbon control library the CAD host ships (no registry serves it): the ribbon
// the host shows, its tabs and their panels, as far as the add-in reads and colours them.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>The host's ribbon; null outside the host (the host sets it).</summary>
        public static RibbonControl Ribbon { get; set; }
    }

    public class RibbonControl : Control
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        /// <summary>Null keeps the theme's title bar.</summary>
        public Brush CustomPanelTitleBarBackground { get; set; }
    }
}
