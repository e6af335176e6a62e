/*
 * Runs on Revit's external event to restyle the project tabs in the main window. A run either
 * posts a pending close command and stops, or reloads settings when the tab-coloring JSON has a
 * newer write time. It then styles tabs through TabStyler, reorders each document pane so tabs
 * with the same group key sit together, and colors them by group. Settings start from theme-based
 * defaults and are replaced field by field by ReadJson, while static fields carry the last read
 * time, tab count and selection across runs so unchanged panes are skipped.
 */
using Autodesk.Revit.UI;
using LanvoRo.MenuColors;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.SendError;
using LanvoRo.ThisApp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Controls;

namespace LanvoRo.TabColors;

public class BackgroundEventHandler : IExternalEventHandler
{
    /// <summary>
    /// These hold the tab count and selected tab of the last pane processed. Every pane compares
    /// against them and then overwrites them, so with several panes each one is compared with the
    /// pane handled before it.
    /// </summary>
    private static int _preTabCount = 0;
    private static System.Windows.Controls.TabItem? _preActiveTab = null;
    private static bool _preGenerateProjectTabs = false;
    /// <summary>
    /// Set after the first menu coloring, so menu panels are colored at most once per process even
    /// if settings change later.
    /// </summary>
    private static bool _isMenuColored = false;
    /// <summary>
    /// Starts at MinValue so the first existing settings file is always newer and gets read.
    /// </summary>
    private static DateTime _lastReadTime = DateTime.MinValue;
    
    private bool ColorTabByTitle { get; set; }
    private bool ColorMenuTabPanels { get; set; }
    private int _tabHeight;
    private int _tabFontSize;
    private bool ColorActiveTabBool { get; set; }
    private bool GenerateProjectTabs { get; set; }
    private List<SolidColorBrush> _allColors { get; set; }
    private SolidColorBrush _tabTitleColor { get; set; }
    private SolidColorBrush _bgActiveTabColor { get; set; }
    private SolidColorBrush _fgActiveTabColor { get; set; }
    /// <summary>
    /// Set by RequestCloseProject and consumed by the next Execute.
    /// </summary>
    private bool _closeProjectRequested = false;

    public BackgroundEventHandler()
    {
       SetToDefault();
    }

    /// <summary>
    /// These defaults apply until a settings file is read: the dark palette with white titles on a
    /// dark Revit theme, and the pastel palette with black titles otherwise.
    /// </summary>
    private void SetToDefault()
    {
        ColorTabByTitle = true;
        ColorMenuTabPanels = false;
        ColorActiveTabBool = false;
        GenerateProjectTabs = true;
        _tabHeight = 20;
        _tabFontSize = 12;
        // Dynamic Theme Detection
        bool isDark = RevitThemeHelper.IsDarkTheme();

        if (isDark)
        {
            _allColors = DarkThemePalette.AllColors;
            _tabTitleColor = new SolidColorBrush(System.Windows.Media.Colors.White);
        }
        else
        {
            _allColors = PastelRainbowPalette.AllColors;
            _tabTitleColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        _bgActiveTabColor = new SolidColorBrush(System.Windows.Media.Colors.WhiteSmoke);
        _fgActiveTabColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
    }

    public void RequestCloseProject()
    {
        _closeProjectRequested = true;
    }

    public void Execute(UIApplication app)
    {
        try
        {
            // --- 1. HANDLE CLOSE REQUEST (High Priority) ---
            if (_closeProjectRequested)
            {
                _closeProjectRequested = false; // Reset flag
                // ExternalCommand 57602 = Close Project
                var closeCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.Close);
                // The flag is already cleared, so if Revit cannot post the command now, the
                // request is dropped rather than retried.
                if (app.CanPostCommand(closeCommandId))
                {
                    app.PostCommand(closeCommandId);
                }
                return; // Stop everything else
            }

            // --- 2. SAFETY CHECK: Is a project actually open? ---
            if (app.Application.Documents.IsEmpty) return;

            // Read JSON; a changed read time means new settings, so every pane is repainted.
            var lastReadTime = _lastReadTime;
            ReadJson();
            var settingsReloaded = _lastReadTime != lastReadTime;

            if (ColorMenuTabPanels && !_isMenuColored)
            {
                new ColorizeCurrentTabPanels().ColorizeTabPanels(false);
                _isMenuColored = true;
            }

            // With title coloring and project tab generation both off, tabs are styled once with
            // generation disabled, and no sorting or coloring takes place.
            if (!ColorTabByTitle && !GenerateProjectTabs)
            {
                new TabStyler(_tabHeight, _tabFontSize, _tabTitleColor, _bgActiveTabColor, _fgActiveTabColor, ColorActiveTabBool, _allColors).UpdateProjectTabs(false);
                
                return;
            }
            
            // A new styler is built on each run so it reflects the current settings.
            var styler = new TabStyler(_tabHeight, _tabFontSize, _tabTitleColor, _bgActiveTabColor, _fgActiveTabColor, ColorActiveTabBool, _allColors);
            styler.UpdateProjectTabs(GenerateProjectTabs);

            var mWindow = UIFramework.MainWindow.getMainWnd();
            var dockDocumentPanes = mWindow.FindVisualChildren<LayoutDocumentPaneControl>();
            foreach (var dockPane in dockDocumentPanes)
            {
                // If the pane model is not a LayoutDocumentPane, sorting is skipped, but its tabs
                // can still be colored below.
                var documentPane = dockPane.Model as Xceed.Wpf.AvalonDock.Layout.LayoutDocumentPane;
                var orderedGroupKeys = new List<string>();

                // -- Sort Tabs --
                if (documentPane != null)
                {
                    // Group keys are collected in the order they first appear, from the tooltip or
                    // else the title.
                    foreach (var document in documentPane.Children)
                    {
                        var keyTooltip = styler.GetTabGroupKey(document.ToolTip?.ToString() ?? document.Title ?? string.Empty);
                        if (!orderedGroupKeys.Contains(keyTooltip))
                            orderedGroupKeys.Add(keyTooltip);
                    }

                    // OrderBy keeps equal keys in their existing order. For tabs keyed A, B, A the
                    // keys are [A, B] and the result is A1, A2, B1.
                    var sortedDocuments = documentPane.Children
                        .OrderBy(doc =>
                        {
                            var keyTooltip = styler.GetTabGroupKey(doc.ToolTip?.ToString() ?? doc.Title ?? string.Empty);
                            return orderedGroupKeys.IndexOf(keyTooltip);
                        })
                        .ToList();

                    // Moves each document into position i, one at a time; a document no longer
                    // found (index -1) is left where it is.
                    for (var i = 0; i < sortedDocuments.Count; i++)
                    {
                        var document = sortedDocuments[i];
                        var currentIndex = documentPane.Children.IndexOf(document);
                        if (currentIndex != i && currentIndex != -1)
                            documentPane.Children.Move(currentIndex, i);
                    }
                }


                // -- ColorTab bool --

                if (!ColorTabByTitle) continue;
                var tabItems = dockPane.FindVisualChildren<System.Windows.Controls.TabItem>().ToList();
                if (!tabItems.Any()) continue;

                var selectedTab = tabItems.FirstOrDefault(t => t.IsSelected);
                // Change detection compares the tab count, plus the selected tab when active-tab
                // coloring is on, and repaints after new settings are read; renaming a tab with the
                // same count does not trigger a repaint.
                var unchanged = tabItems.Count == _preTabCount && !settingsReloaded;
                // A change of selected tab only counts when active-tab coloring is on.
                if (unchanged && ColorActiveTabBool && selectedTab != _preActiveTab)
                    unchanged = false;

                // Stored before the skip so the next comparison sees this pane's values.
                _preTabCount = tabItems.Count;
                _preActiveTab = selectedTab;

                if (unchanged) continue;


                // ---------------- Sort and group ---------

                var groupedTabs = tabItems
                    .GroupBy(tab => styler.GetTabGroupKey(tab.ToolTip?.ToString() ?? string.Empty))
                    .Select(group =>
                    {
                        var index = orderedGroupKeys.IndexOf(group.Key);
                        // A key missing from the sort order falls back to index 0 and shares the
                        // first group's color.
                        return new { Tabs = group.ToList(), Index = index >= 0 ? index : 0 };
                    });


                foreach (var group in groupedTabs)
                {
                    var groupColor = styler.GetGroupColor(group.Index);
                    foreach (var tab in group.Tabs)
                    {
                        styler.ApplyTabStyle(tab, groupColor);
                        styler.HighlightActiveTab(tab);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failure is shown in a message box and ends only the current run.
            MyMsgBox.Show(ex.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
        }
    }

    // If group index exceed color found --> Random
    private System.Windows.Media.SolidColorBrush
        GetGroupColor(int index)
    {
        if (_allColors == null || !_allColors.Any())
        {
            return new SolidColorBrush(System.Windows.Media.Colors.Gray);
        }
        if (index >= _allColors.Count)
        {
            return NamedColorsCl.GetRandomNamedColor(_allColors[0]);
        }
        return _allColors[index];
    }

    public string GetName() => "Background Event Handler";

    /// <summary>
    /// Reloads only when the file exists and its write time is newer than the last read. A null
    /// result keeps the current settings but still records the time. Any exception is swallowed
    /// without advancing the time, so the same file is tried again on the next run.
    /// </summary>
    private void ReadJson()
    {
        try
        {
            var tempPath = AppConfig.Instance.Paths.TabColoring;
            if (!File.Exists(tempPath)) return;

            var fileLastWrite = File.GetLastWriteTime(tempPath);
            if (fileLastWrite <= _lastReadTime) return;

            var json = File.ReadAllText(tempPath);
            var settings = JsonConvert.DeserializeObject<ColorTabsClass>(json);
            if (settings != null)
            {
                ColorTabByTitle = settings.ColorTabByTitle;
                ColorMenuTabPanels = settings.ColorMenuTabPanels;
                _tabHeight = settings.TabHeight;
                _tabFontSize = settings.TabFontSize;
                _allColors = settings.AllColors;
                _tabTitleColor = settings.TabTitleColor;
                ColorActiveTabBool = settings.ColorActiveTabBool;
                _bgActiveTabColor = settings.BgColorActiveTab;
                _fgActiveTabColor = settings.FgColorActiveTab;

                GenerateProjectTabs = settings.GenerateProjectTabs;
            }

            _lastReadTime = fileLastWrite;
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
