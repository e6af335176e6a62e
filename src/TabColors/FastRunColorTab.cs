/*
 * Holds the tab-coloring settings and applies them to the document tabs of the main window. The
 * constructor fills defaults chosen by the Revit theme, then overwrites them from the JSON
 * settings file when it can be read; WriteJson saves the current values back. RunColoringTab calls
 * ColorizeCurrentTabPanels when SelectedMenuTabs has entries and builds a TabStyler from the
 * settings. It then reorders each document pane so tabs with the same group key sit together and
 * colors the tabs group by group. Color1 to Color7 and AllColors are kept in step by SetToDefault,
 * ReadJson and RegenerateColors.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using LanvoRo.Others;
using LanvoRo.ThisApp;
using LanvoRo.LanvoRoMessageBox;
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using UIFramework;
using System.Windows.Media;
using System.Collections.Generic;
using LanvoRo.MenuColors;
using Newtonsoft.Json;
using System.IO;
using static LanvoRo.TabColors.TabStyler;
using Autodesk.Revit.ApplicationServices;

namespace LanvoRo.TabColors
{
    public class FastRunColorTab : ViewModelBase
    {
        /// <summary>
        /// Defaults are set before reading so that a missing or unparsable file leaves a full set
        /// of values. ReadJson throws before any assignment in those cases, and the exception is
        /// swallowed.
        /// </summary>
        public FastRunColorTab() 
        {
            SetToDefault();
            ReadJson();
        }
        public bool ColorTabByTitle { get; set; }
        /// <summary>
        /// WriteJson stores this as whether SelectedMenuTabs has entries. RunColoringTab checks
        /// SelectedMenuTabs directly.
        /// </summary>
        public bool ColorMenuTabPanels { get; set; }
        public bool ColorAllMenuTabs { get; set; }
        public List<string> SelectedMenuTabs { get; set; }
        public bool ColorActiveTabBool { get; set; }
        public bool GenerateProjectTabs { get; set; }
        public int TabHeight { get; set; }
        public int TabFontSize { get; set; }
        public SolidColorBrush TabTitleColor { get; set; }
        public SolidColorBrush BgColorActiveTab { get; set; }
        public SolidColorBrush FgColorActiveTab { get; set; }
        /// <summary>
        /// These are seven editable slots. AllColors is a separate list built from them, so edits
        /// here reach coloring and saving only after RegenerateColors rebuilds it.
        /// </summary>
        public SolidColorBrush Color1 { get; set; }
        public SolidColorBrush Color2 { get; set; }
        public SolidColorBrush Color3 { get; set; }
        public SolidColorBrush Color4 { get; set; }
        public SolidColorBrush Color5 { get; set; }
        public SolidColorBrush Color6 { get; set; }
        public SolidColorBrush Color7 { get; set; }
        public List<SolidColorBrush> AllColors { get; set; }

        /// <summary>
        /// Takes the seven slot colors from the dark palette with white title text, or from the
        /// pastel palette with black title text, depending on the Revit theme. Both palettes are
        /// read at indices 0 to 6. All other defaults are the same for either theme.
        /// </summary>
        private void SetToDefault()
        {
            ColorTabByTitle = true;
            ColorActiveTabBool = false;
            TabHeight = 20;
            TabFontSize = 12;
            if (RevitThemeHelper.IsDarkTheme())
            {
                Color1 = DarkThemePalette.AllColors[0];
                Color2 = DarkThemePalette.AllColors[1];
                Color3 = DarkThemePalette.AllColors[2];
                Color4 = DarkThemePalette.AllColors[3];
                Color5 = DarkThemePalette.AllColors[4];
                Color6 = DarkThemePalette.AllColors[5];
                Color7 = DarkThemePalette.AllColors[6];
                TabTitleColor = new SolidColorBrush(Colors.White);
            }
            else
            {
                Color1 = PastelRainbowPalette.AllColors[0];
                Color2 = PastelRainbowPalette.AllColors[1];
                Color3 = PastelRainbowPalette.AllColors[2];
                Color4 = PastelRainbowPalette.AllColors[3];
                Color5 = PastelRainbowPalette.AllColors[4];
                Color6 = PastelRainbowPalette.AllColors[5];
                Color7 = PastelRainbowPalette.AllColors[6];
                TabTitleColor = new SolidColorBrush(Colors.Black);
            }
            AllColors = new List<SolidColorBrush> { Color1, Color2, Color3, Color4, Color5, Color6, Color7 };
            FgColorActiveTab = new SolidColorBrush(Colors.Black);
            BgColorActiveTab = new SolidColorBrush(Colors.WhiteSmoke);
            ColorAllMenuTabs = true;
            SelectedMenuTabs = new List<string> { "LanvoRo" };
            GenerateProjectTabs = true;
        }

        /// <summary>
        /// Call this after editing Color1 to Color7 and before RunColoringTab or WriteJson, because
        /// both of those read AllColors rather than the slots.
        /// </summary>
        public void RegenerateColors() {
            AllColors = new List<SolidColorBrush> { Color1, Color2, Color3, Color4, Color5, Color6, Color7 };
        }

        public void RunColoringTab()
        {
            

            // Panels are handled whenever any menu tab is selected, whatever the title and
            // project-tab settings are.
            if (SelectedMenuTabs != null && SelectedMenuTabs.Any())
            {
                new ColorizeCurrentTabPanels().ColorizeTabPanels(true);
            }
            // With both title coloring and project-tab generation off, only the styler update with
            // false runs. The pane reordering and group coloring below are skipped.
            if (!ColorTabByTitle && !GenerateProjectTabs)
            {
                new TabStyler(TabHeight, TabFontSize ,TabTitleColor, BgColorActiveTab, FgColorActiveTab, ColorActiveTabBool, AllColors).UpdateProjectTabs(false);
                return;
            }

            TabStyler styler = new TabStyler(TabHeight, TabFontSize, TabTitleColor, BgColorActiveTab, FgColorActiveTab, ColorActiveTabBool, AllColors);
            styler.UpdateProjectTabs(GenerateProjectTabs);

            var mainWindow = MainWindow.getMainWnd();
            var panes = mainWindow.FindVisualChildren<LayoutDocumentPaneControl>();
            foreach (var pane in panes)
            { 
                if(pane.Model is LayoutDocumentPane layoutDocumentPane)
                {
                    // Holds the group keys in the order their first tab appears. For example, tabs
                    // keyed A, B, A, C give [A, B, C].
                    var orderedGroupKeys = new List<string>();

                    foreach (var doc in layoutDocumentPane.Children)
                    {
                        // The tooltip is used when present, falling back to the title and then to
                        // an empty string, so GetTabGroupKey never receives null.
                        string groupKey = styler.GetTabGroupKey(doc.ToolTip?.ToString() ?? doc.Title ?? string.Empty);
                        if (!orderedGroupKeys.Contains(groupKey))
                        {
                            orderedGroupKeys.Add(groupKey);
                        }
                    }

                    // OrderBy is a stable sort, so tabs keep their relative order within a group.
                    // Keys A, B, A, C become A, A, B, C.
                    var orderedDocuments = layoutDocumentPane.Children
                        .OrderBy(doc => {
                            string groupKey = styler.GetTabGroupKey(doc.ToolTip?.ToString() ?? doc.Title ?? string.Empty);
                            return orderedGroupKeys.IndexOf(groupKey);
                        })
                        .ToList();

                    // Each document is moved to its target index in turn. Positions before i
                    // already hold their final documents, so each Move shifts only later entries.
                    // An index of -1 means the document is no longer in the collection, and it is
                    // skipped.
                    for (int i = 0; i < orderedDocuments.Count; i++)
                    {
                        var document = orderedDocuments[i];
                        int currentIndex = layoutDocumentPane.Children.IndexOf(document);

                        if (currentIndex != i && currentIndex != -1)
                        {
                            layoutDocumentPane.Children.Move(currentIndex, i);
                        }
                    }
                }

                // The reordering above still runs when title coloring is off, for example when
                // only GenerateProjectTabs is on.
                if (!ColorTabByTitle) continue;
      
                var children = pane.FindVisualChildren<TabItem>().ToList();
                if (!children.Any()) continue;

                // Here tabs are grouped by tooltip alone, without the title fallback used for
                // ordering. Group indexes follow each group's first tab in the visual tree, so the
                // first group gets styler.GetGroupColor(0).
                var groups = children
                    .GroupBy(tab => styler.GetTabGroupKey(tab.ToolTip?.ToString() ?? string.Empty))
                    .Select((group, index) => new
                    {
                        Tabs = group.ToList(),
                        Index = index
                    });

                foreach (var group in groups)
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
        /// <summary>
        /// Returns gray when there are no colors and the list entry when the index is in range.
        /// Past the end, it returns a random named color in the same light or dark class as the
        /// first entry; with seven colors, index 7 takes that path. RunColoringTab calls the
        /// TabStyler's GetGroupColor, not this one.
        /// </summary>
        public SolidColorBrush GetGroupColor(int index)
        {
            if (AllColors == null || !AllColors.Any()) return new SolidColorBrush(Colors.Gray);
            if (index >= AllColors.Count)
            {
                return NamedColorsCl.GetRandomNamedColor(AllColors[0]);
            }            
            return AllColors[index];
        }
        /// <summary>
        /// The tab foreground is computed from the background's brightness. The first TextBlock
        /// inside the tab is then given TabTitleColor, so the title follows the setting while other
        /// tab text keeps the computed color.
        /// </summary>
        private void ApplyTabStyle(TabItem tab, SolidColorBrush background)
        {
            tab.Background = background;
            tab.Foreground = new SolidColorBrush(GetReadableTextColor(background));
            tab.Height = TabHeight;
            tab.FontSize = TabFontSize;
            tab.BorderBrush = new SolidColorBrush(Colors.Black);
            tab.BorderThickness = new Thickness(1);
            var textBlock = tab.FindVisualChildren<TextBlock>().FirstOrDefault();
            if (textBlock != null)
            {
                textBlock.Foreground = TabTitleColor;
            }
        }
        /// <summary>
        /// Weights the channels 0.299R + 0.587G + 0.114B and scales the result to 0 to 1. Pastel
        /// red (255,179,186) gives about 0.79, so black; dark blue (30,58,138) gives about 0.23, so
        /// white. Brushes that are not solid get black.
        /// </summary>
        public Color GetReadableTextColor(Brush backgroundBrush)
        {
            if (backgroundBrush is SolidColorBrush solidBrush)
            {
                Color backgroundColor = solidBrush.Color;
                double brightness = (0.299 * backgroundColor.R + 0.587 * backgroundColor.G + 0.114 * backgroundColor.B) / 255;
                return brightness > 0.5 ? Colors.Black : Colors.White;
            }
            return Colors.Black;
        }

        
        /// <summary>
        /// Saves the settings to the configured path, creating its folder if it is missing; a failed
        /// save is shown to the user.
        /// </summary>
        public void WriteJson()
        {
            try
            {
                // AllColors is saved exactly as it stands, so slot edits made without a later
                // RegenerateColors are not written.
                var colorTabsClass = new ColorTabsClass
                {
                    ColorTabByTitle = this.ColorTabByTitle,
                    ColorMenuTabPanels = this.SelectedMenuTabs != null && this.SelectedMenuTabs.Any(),
                    TabHeight = this.TabHeight,
                    TabFontSize = this.TabFontSize,
                    TabTitleColor = this.TabTitleColor,
                    ColorActiveTabBool = this.ColorActiveTabBool,
                    BgColorActiveTab = this.BgColorActiveTab,
                    FgColorActiveTab = this.FgColorActiveTab,
                    AllColors = this.AllColors,
                    ColorAllMenuTabs = this.ColorAllMenuTabs,
                    SelectedMenuTabs = this.SelectedMenuTabs,
                    GenerateProjectTabs = this.GenerateProjectTabs,
                };

                var json = JsonConvert.SerializeObject(colorTabsClass, Formatting.Indented);
                // The parent folder is created first because File.WriteAllText fails when it is
                // missing. CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(AppConfig.Instance.Paths.TabColoring));
                File.WriteAllText(AppConfig.Instance.Paths.TabColoring, json);
              
            }
            catch (Exception ex) 
            {
                MyMsgBox.Show("The settings could not be saved: " + ex.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Overwrites the settings from the file and swallows any exception. If the file has no
        /// SelectedMenuTabs, the list falls back to the single default entry.
        /// </summary>
        private void ReadJson()
        {
            try
            {
                var json = File.ReadAllText(AppConfig.Instance.Paths.TabColoring);
                var loaded = JsonConvert.DeserializeObject<ColorTabsClass>(json);
                ColorTabByTitle = loaded.ColorTabByTitle;
                ColorMenuTabPanels = loaded.ColorMenuTabPanels;
                TabHeight = loaded.TabHeight;
                TabFontSize = loaded.TabFontSize;
                TabTitleColor = loaded.TabTitleColor;
                ColorActiveTabBool = loaded.ColorActiveTabBool;
                BgColorActiveTab = loaded.BgColorActiveTab;
                FgColorActiveTab = loaded.FgColorActiveTab;
                ColorAllMenuTabs = loaded.ColorAllMenuTabs;
                SelectedMenuTabs = loaded.SelectedMenuTabs ?? new List<string> { "LanvoRo" };
                GenerateProjectTabs = loaded.GenerateProjectTabs;
                AllColors = loaded.AllColors;
                // The slots are filled by index, so the loaded list needs at least seven entries.
                // With fewer, the exception is caught: the slots keep their defaults, while the
                // fields above and AllColors keep the loaded values.
                Color1 = AllColors[0];
                Color2 = AllColors[1];
                Color3 = AllColors[2];
                Color4 = AllColors[3];
                Color5 = AllColors[4];
                Color6 = AllColors[5];
                Color7 = AllColors[6];
            }
            catch (Exception) 
            {
            }
        }
    }
}
