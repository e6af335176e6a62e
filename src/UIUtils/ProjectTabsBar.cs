using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanvoRo.TabColors;

namespace LanvoRo.UIUtils
{
    /// <summary>
    /// The bar under the ribbon with one button per project group; TabStyler fills it.
    /// </summary>
    public class ProjectTabsBar : WrapPanel
    {
        private List<ProjectGroupInfo>? _shownGroups;

        public void UpdateTabs(List<ProjectGroupInfo> groups, Action<ProjectGroupInfo> select, Action<ProjectGroupInfo> close)
        {
            // Groups equal to the ones the buttons were built from leave the bar as it is, so a
            // click or an open tooltip is not lost to a rebuild on every tick.
            if (_shownGroups != null && _shownGroups.Count == groups.Count && _shownGroups.Zip(groups, SameGroup).All(same => same)) return;
            _shownGroups = groups;

            Children.Clear();
            foreach (var group in groups)
            {
                // Same luma rule as the document tabs: black text on light colours, white on dark.
                var textBrush = new SolidColorBrush(group.Color == null || NamedColorsCl.IsLightColor(group.Color.Color)
                    ? Colors.Black
                    : Colors.White);

                var closeBtn = new Button
                {
                    Content = "×",
                    Foreground = textBrush,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(6, 0, 0, 0)
                };
                closeBtn.Click += (_, e) =>
                {
                    // Handled, so the click does not bubble to the group button and select it too.
                    e.Handled = true;
                    close(group);
                };

                var content = new StackPanel { Orientation = Orientation.Horizontal };
                content.Children.Add(new TextBlock { Text = group.DisplayName, VerticalAlignment = VerticalAlignment.Center });
                content.Children.Add(closeBtn);

                var tabBtn = new Button
                {
                    Content = content,
                    ToolTip = group.GroupKey,
                    Background = group.Color,
                    Foreground = textBrush,
                    BorderBrush = Brushes.Black,
                    Padding = new Thickness(6, 1, 2, 1),
                    Margin = new Thickness(1),
                    FontWeight = group.IsActiveProject ? FontWeights.Bold : FontWeights.Normal,
                    BorderThickness = new Thickness(group.IsActiveProject ? 2 : 1)
                };
                tabBtn.Click += (_, _) => select(group);

                Children.Add(tabBtn);
            }
        }

        private static bool SameGroup(ProjectGroupInfo shown, ProjectGroupInfo group) =>
            shown.GroupKey == group.GroupKey && shown.DisplayName == group.DisplayName
            && shown.Color?.Color == group.Color?.Color && shown.IsActiveProject == group.IsActiveProject
            && shown.Docs.SequenceEqual(group.Docs);
    }
}
