/*
 * Colors Revit's view tabs and maintains a bar of project tabs placed directly beneath the ribbon.
 * TabStyler holds the sizes and brushes given to its constructor, and ApplyTabStyle and
 * HighlightActiveTab recolor single TabItems. UpdateProjectTabs collects the open AvalonDock
 * documents, groups them by a key taken from each tooltip, colors the groups in first-appearance
 * order and hands them to a ProjectTabsBar. The bar lives in a Grid named LanvoRo_RibbonWrapper
 * that takes the ribbon's place; that name is how later updates find the existing bar and how
 * UnwrapRibbonGlobal restores the layout.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using UIFramework;
using LanvoRo.UIUtils;

namespace LanvoRo.TabColors
{
    public class TabStyler
    {
        private readonly int _tabHeight;
        private readonly int _tabFontSize;
        private readonly SolidColorBrush _tabTitleColor;
        private readonly SolidColorBrush _bgActiveTabColor;
        private readonly SolidColorBrush _fgActiveTabColor;
        private readonly bool _colorActiveTabBool;
        private readonly List<SolidColorBrush> _allColors;

        public TabStyler(int tabHeight, int tabFontSize, SolidColorBrush tabTitleColor, SolidColorBrush bgActiveTabColor, SolidColorBrush fgActiveTabColor, bool colorActiveTabBool, List<SolidColorBrush> allColors)
        {
            _tabHeight = tabHeight;
            _tabFontSize = tabFontSize;
            _tabTitleColor = tabTitleColor;
            _bgActiveTabColor = bgActiveTabColor;
            _fgActiveTabColor = fgActiveTabColor;
            _colorActiveTabBool = colorActiveTabBool;
            _allColors = allColors;
        }

        public void ApplyTabStyle(TabItem tab, SolidColorBrush background)
        {
            tab.Background = background;
            tab.Foreground = new SolidColorBrush(GetReadableTextColor(background));
            tab.Height = _tabHeight;
            tab.FontSize = _tabFontSize;
            tab.BorderBrush = new SolidColorBrush(Colors.Black);
            tab.BorderThickness = new Thickness(1);
            // Only the first TextBlock in the tab's visual tree gets the title color, overriding
            // the luminance-based foreground set above for that text.
            var prefixTextBlock = tab.FindVisualChildren<TextBlock>().FirstOrDefault();
            if (prefixTextBlock != null)
            {
                prefixTextBlock.Foreground = _tabTitleColor;
            }
        }

        public void HighlightActiveTab(TabItem tab)
        {
            // Unselected tabs, or any tab when active coloring is off, are left unchanged; this
            // has to run after ApplyTabStyle, which would otherwise overwrite the background.
            if (tab.IsSelected && _colorActiveTabBool)
            {
                tab.Background = _bgActiveTabColor;
                var prefixTextBlock = tab.FindVisualChildren<TextBlock>().FirstOrDefault();
                if (prefixTextBlock != null)
                {
                    prefixTextBlock.Foreground = _fgActiveTabColor;
                }
            }
        }

        private static Color GetReadableTextColor(Brush backgroundBrush)
        {
            if (backgroundBrush is SolidColorBrush scb)
            {
                Color color = scb.Color;
                // Weighted brightness from 0 to 1: yellow (255,255,0) gives about 0.886 and takes
                // black text, pure blue (0,0,255) gives 0.114 and takes white. Non-solid brushes
                // always get black.
                double luminance = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
                return luminance > 0.5 ? Colors.Black : Colors.White;
            }
            return Colors.Black;
        }

        /// <summary>
        /// Sorts out the tabs so that they are grouped even when the project numbers choose not to follow.
        /// </summary>
        public string GetTabGroupKey(string tooltip)
        {
            if (string.IsNullOrEmpty(tooltip)) return string.Empty;

            // Shortest prefix ending in .rvt or .rfa, case-insensitive: "C:\Jobs\A100.rvt - Floor
            // Plan: L1" yields "C:\Jobs\A100.rvt", so every view of one file shares a key.
            var fileExtensionRegex = new Regex(@".*?\.(rvt|rfa)", RegexOptions.IgnoreCase);
            Match fileMatch = fileExtensionRegex.Match(tooltip);

            if (fileMatch.Success)
            {
                return fileMatch.Value;
            }

            // Without a file name, the text up to and including the first hyphen is the key: "A100
            // - Level 1" gives "A100 -". With no hyphen the whole tooltip is the key.
            int hyphenIndex = tooltip.IndexOf('-');
            if (hyphenIndex >= 0)
            {
                return tooltip.Substring(0, hyphenIndex + 1).Trim();
            }

            return tooltip;
        }

        public SolidColorBrush GetGroupColor(int index)
        {
            // A missing or empty palette yields gray; indexes past the palette fall back to
            // NamedColorsCl with the first palette color.
            if (_allColors == null || !_allColors.Any()) return new SolidColorBrush(Colors.Gray);
            
            if (index < _allColors.Count)
            {
                return _allColors[index];
            }

            return NamedColorsCl.GetRandomNamedColor(_allColors[0]);
        }

        private string GetFriendlyName(string key)
        {
            if (string.IsNullOrEmpty(key)) return "Untitled";
            // Splits on the last backslash, or on the last slash when there is no backslash:
            // C:\Jobs\A100.rvt becomes A100.rvt. A key ending in a separator is returned whole.
            int lastSep = key.LastIndexOf('\\');
            if (lastSep < 0) lastSep = key.LastIndexOf('/');
            if (lastSep >= 0 && lastSep < key.Length - 1)
            {
                return key.Substring(lastSep + 1);
            }
            return key;
        }

        private void WrapRibbon(RibbonControl ribbon, ProjectTabsBar projectTabsBar)
        {
            // A WPF element has one parent, so the ribbon is detached before joining the new grid,
            // and the grid takes the ribbon's slot (the same child index for a Panel).
            var ribbonParent = VisualTreeHelper.GetParent(ribbon);
            if (ribbonParent == null) return;

            var newGrid = new Grid { Name = "LanvoRo_RibbonWrapper" };
            // Two auto-height rows: ribbon on top, project bar beneath.
            newGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            newGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(ribbon, 0);
            Grid.SetRow(projectTabsBar, 1);

            newGrid.Children.Add(projectTabsBar);

            // Only these four parent types are handled, and only when the ribbon is their direct
            // child; otherwise nothing moves and the bar stays in a grid that is not in the
            // window.
            if (ribbonParent is Panel panel)
            {
                int index = panel.Children.IndexOf(ribbon);
                if (index >= 0)
                {
                    panel.Children.RemoveAt(index);
                    newGrid.Children.Add(ribbon);
                    panel.Children.Insert(index, newGrid);
                }
            }
            else if (ribbonParent is ContentPresenter cp)
            {
                if (cp.Content == ribbon)
                {
                    cp.Content = null; // Release the ribbon
                    newGrid.Children.Add(ribbon);
                    cp.Content = newGrid;
                }
            }
            else if (ribbonParent is Border b)
            {
                if (b.Child == ribbon)
                {
                    b.Child = null;
                    newGrid.Children.Add(ribbon);
                    b.Child = newGrid;
                }
            }
            else if (ribbonParent is UserControl uc)
            {
                if (uc.Content == ribbon)
                {
                    uc.Content = null;
                    newGrid.Children.Add(ribbon);
                    uc.Content = newGrid;
                }
            }
        }

        /// <summary>
        /// Static so OnShutdown can call it without a TabStyler. Acts only when the ribbon sits in
        /// the named wrapper; the ribbon is taken out of the grid first so it can go back into the
        /// grid's slot, and the bar is dropped with the grid.
        /// </summary>
        public static void UnwrapRibbonGlobal()
        {
            var ribbon = ComponentManager.Ribbon;
            if (ribbon == null) return;

            if (VisualTreeHelper.GetParent(ribbon) is Grid grid && grid.Name == "LanvoRo_RibbonWrapper")
            {
                var gridParent = VisualTreeHelper.GetParent(grid);
                if (gridParent == null) return;

                grid.Children.Remove(ribbon);

                if (gridParent is Panel panel)
                {
                    int index = panel.Children.IndexOf(grid);
                    if (index >= 0)
                    {
                        panel.Children.RemoveAt(index);
                        panel.Children.Insert(index, ribbon);
                    }
                }
                else if (gridParent is ContentPresenter cp)
                {
                    if (cp.Content == grid)
                    {
                        cp.Content = null;
                        cp.Content = ribbon;
                    }
                }
                else if (gridParent is Border b)
                {
                    if (b.Child == grid)
                    {
                        b.Child = null;
                        b.Child = ribbon;
                    }
                }
                else if (gridParent is UserControl uc)
                {
                    if (uc.Content == grid)
                    {
                        uc.Content = null;
                        uc.Content = ribbon;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the project tabs in the ribbon.
        /// </summary>
        public void UpdateProjectTabs(bool generateProjectTabs)
        {
            var ribbon = ComponentManager.Ribbon;
            if (ribbon == null) return;

            // Turning the bar off removes the wrapper entirely rather than just hiding it.
            if (!generateProjectTabs)
            {
                UnwrapRibbonGlobal();
                return;
            }

            Grid? wrapperGrid = VisualTreeHelper.GetParent(ribbon) as Grid;
            bool alreadyWrapped = wrapperGrid != null && wrapperGrid.Name == "LanvoRo_RibbonWrapper";
            ProjectTabsBar? projectTabsBar;

            // An existing wrapper is reused with its bar; otherwise a new bar is created and the
            // wrapper is re-read from the ribbon's new parent.
            if (alreadyWrapped && wrapperGrid != null)
            {
                projectTabsBar = wrapperGrid.Children.OfType<ProjectTabsBar>().FirstOrDefault();
            }
            else
            {
                projectTabsBar = new ProjectTabsBar();
                WrapRibbon(ribbon, projectTabsBar);
                wrapperGrid = VisualTreeHelper.GetParent(ribbon) as Grid;
            }
            
            if (projectTabsBar == null || wrapperGrid == null) return;

            var mainWnd = MainWindow.getMainWnd();
            // Documents are gathered from every document pane in the main window, and each pane's
            // children are cast to LayoutDocument.
            var documentPaneControls = mainWnd.FindVisualChildren<LayoutDocumentPaneControl>();
            var docs = documentPaneControls
                .Select(p => p.Model as LayoutDocumentPane)
                .Where(m => m != null)
                .SelectMany(m => m!.Children.Cast<LayoutDocument>())
                .ToList();

            // With no documents the bar is collapsed but the wrapper stays, so the next update can
            // show it again.
            if (!docs.Any())
            {
                projectTabsBar.Visibility = Visibility.Collapsed;
                return;
            }

            projectTabsBar.Visibility = Visibility.Visible;

            // Track the order of group keys as they first appear in docs
            var orderedGroupKeys = new List<string>();
            // Records keys in the order documents first appear: views of A.rvt, B.rvt, A.rvt give
            // [A.rvt, B.rvt], so A.rvt gets palette color 0 and B.rvt color 1 whenever the
            // document order is the same.
            foreach (var doc in docs)
            {
                // Tooltip first, Title as fallback; a document with neither gets the empty key,
                // displayed as Untitled.
                string tooltip = doc.ToolTip?.ToString() ?? doc.Title ?? string.Empty;
                string groupKey = GetTabGroupKey(tooltip);
                if (!orderedGroupKeys.Contains(groupKey))
                {
                    orderedGroupKeys.Add(groupKey);
                }
            }

            var groups = docs
                .GroupBy(doc => 
                {
                    // Same key expression as the loop above, so every group key is found in
                    // orderedGroupKeys.
                    string tooltip = doc.ToolTip?.ToString() ?? doc.Title ?? string.Empty;
                    return GetTabGroupKey(tooltip);
                })
                .Select(group => {
                    int index = orderedGroupKeys.IndexOf(group.Key);
                    return new ProjectGroupInfo
                    {
                        GroupKey = group.Key,
                        DisplayName = GetFriendlyName(group.Key),
                        Color = GetGroupColor(index),
                        IsActiveProject = group.Any(doc => doc.IsActive),
                        Docs = group.ToList()
                    };
                })
                .OrderBy(g => orderedGroupKeys.IndexOf(g.GroupKey))
                .ToList();

            // The first callback activates the group's first document; the second activates it and
            // then calls CloseActiveProject. An empty group does nothing in either.
            projectTabsBar.UpdateTabs(groups, 
                group => {
                    var doc = group.Docs.FirstOrDefault();
                    if (doc != null) doc.IsActive = true;
                },
                group => {
                    var doc = group.Docs.FirstOrDefault();
                    if (doc != null) {
                        doc.IsActive = true;
                        RunColorTabsBg.CloseActiveProject();
                    }
                }
            );
        }
    }
}
