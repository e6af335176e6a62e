/*
 * Plain data holder for one group of document tabs: its key, display name, color, an
 * active-project flag and its AvalonDock documents.
 */
using System.Windows.Media;
using System.Collections.Generic;
using Xceed.Wpf.AvalonDock.Layout;

namespace LanvoRo.TabColors
{
    public class ProjectGroupInfo
    {
        public string GroupKey { get; set; }
        public string DisplayName { get; set; }
        public SolidColorBrush Color { get; set; }
        public bool IsActiveProject { get; set; }
        public List<LayoutDocument> Docs { get; set; }
    }
}
