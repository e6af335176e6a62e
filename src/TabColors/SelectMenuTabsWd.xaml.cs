using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;

namespace LanvoRo.TabColors;

/// <summary>
/// Lists the ribbon's tabs with check boxes; a tab is named by its Title, or by its Id when the
/// title is empty, as ColorizeCurrentTabPanels matches them.
/// </summary>
public partial class SelectMenuTabsWd
{
    public List<string> SelectedTabs { get; set; }

    public SelectMenuTabsWd(List<string> selected)
    {
        InitializeComponent();
        Icon = AppConfig.Instance.IconWindow;

        if (ComponentManager.Ribbon == null) return;
        foreach (var tab in ComponentManager.Ribbon.Tabs)
        {
            string tabName = !string.IsNullOrEmpty(tab.Title) ? tab.Title : tab.Id;
            // A TextBlock keeps underscores in the name visible (a plain string content would
            // turn them into access keys); the name itself is kept in Tag.
            TabsPanel.Children.Add(new CheckBox
            {
                Content = new TextBlock { Text = tabName },
                Tag = tabName,
                Margin = new Thickness(0, 2, 0, 2),
                IsChecked = selected != null && selected.Contains(tabName)
            });
        }
    }

    private void OkBtn_Click(object sender, RoutedEventArgs e)
    {
        SelectedTabs = TabsPanel.Children.OfType<CheckBox>()
            .Where(cb => cb.IsChecked == true)
            .Select(cb => (string)cb.Tag)
            .ToList();
        DialogResult = true;
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}
