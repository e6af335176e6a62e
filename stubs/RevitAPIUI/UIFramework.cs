// Stand-in for the CAD host's UI framework library (the host ships it; no registry serves it):
// the host main window and the ribbon theme colour the add-in sets.
using System.Windows;
using System.Windows.Media;

namespace UIFramework
{
    /// <summary>The host's main window; the last one created is the one getMainWnd returns.</summary>
    public class MainWindow : Window
    {
        private static MainWindow _mainWindow;

        public MainWindow()
        {
            _mainWindow = this;
        }

        /// <summary>Null until the host has created its main window.</summary>
        public static MainWindow getMainWnd() => _mainWindow;
    }

    public class ApplicationTheme
    {
        public static ApplicationTheme CurrentTheme { get; } = new ApplicationTheme();

        public RibbonTheme RibbonTheme { get; } = new RibbonTheme();
    }

    public class RibbonTheme
    {
        public RibbonStyle Ribbon { get; } = new RibbonStyle();
    }

    public class RibbonStyle
    {
        public RibbonTabStyle MainTab { get; } = new RibbonTabStyle();
    }

    public class RibbonTabStyle
    {
        /// <summary>Colour of the panel titles on every tab.</summary>
        public Brush PanelTitleForeground { get; set; }
    }
}
