// Stand-in for the docking library the CAD host ships (no registry serves it): the document panes
// that hold the view tabs, and the visual-tree search the add-in uses to find them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutContent
    {
        public string Title { get; set; }
        public object ToolTip { get; set; }
        public bool IsActive { get; set; }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public class LayoutDocumentPane
    {
        public ObservableCollection<LayoutContent> Children { get; } = new ObservableCollection<LayoutContent>();
    }
}

namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>The control showing one document pane; Model is its LayoutDocumentPane.</summary>
    public class LayoutDocumentPaneControl : Control
    {
        public object Model { get; set; }
    }

    public static class Extensions
    {
        /// <summary>All descendants of type T in the visual tree, depth first; none for null.</summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child is T found) yield return found;
                foreach (var descendant in FindVisualChildren<T>(child)) yield return descendant;
            }
        }
    }
}
