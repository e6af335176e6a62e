/*
 * Edits the tab-coloring settings held on a shared FastRunColorTab object, which is also set as
 * the window's DataContext. The constructor restores the scope radio buttons and the summary of
 * chosen tabs from those settings. Each color picker and the reset button write a brush both to
 * the settings object and to the matching swatch's Background, so the two stay in step. Scope is
 * either all menu tabs or a list chosen in a child SelectMenuTabsWd dialog. The apply button
 * regenerates colors, saves JSON, runs the coloring and closes the window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Color = System.Windows.Media.Color;

namespace LanvoRo.TabColors;

public partial class TabColorWd
{
    /// <summary>
    /// Shared settings object that every handler reads and writes; changes are made on it directly
    /// rather than on a copy.
    /// </summary>
    private readonly FastRunColorTab _fastRunColorTab;

    public TabColorWd(FastRunColorTab fastRunColorTab)
    {
        InitializeComponent();

        // Set the window icon to the default icon
        Icon = AppConfig.Instance.IconWindow;

        // Assigned before the radio buttons are set below, so their Checked handlers can write
        // ColorAllMenuTabs; they write back the same value that was just read.
        _fastRunColorTab = fastRunColorTab;
        DataContext = fastRunColorTab;

        TabColoring.Title = "Tab Coloring - V" + AppConfig.AssemVersion;

        // Restore tab coloring scope state
        if (_fastRunColorTab.ColorAllMenuTabs)
            AllMenuTabsRb.IsChecked = true;
        else
            CustomizeTabsRb.IsChecked = true;

        // Summary text must be filled here because it is only refreshed by explicit calls, never
        // by the radio handlers.
        UpdateSelectedTabsText();
    }

    /// <summary>
    /// Update the display text for selected tabs
    /// </summary>
    private void UpdateSelectedTabsText()
    {
        // All-tabs mode wins over the list, so a saved list is hidden but kept. Example:
        // ColorAllMenuTabs false with list ["A","B"] shows "A, B"; a null or empty list shows
        // "None".
        if (_fastRunColorTab.ColorAllMenuTabs)
        {
            SelectedTabsText.Text = "All Menu Tabs";
        }
        else if (_fastRunColorTab.SelectedMenuTabs != null && _fastRunColorTab.SelectedMenuTabs.Any())
        {
            SelectedTabsText.Text = string.Join(", ", _fastRunColorTab.SelectedMenuTabs);
        }
        else
        {
            SelectedTabsText.Text = "None";
        }
    }

    private void AllMenuTabsRb_Checked(object sender, RoutedEventArgs e)
    {
        // Guards against the handler running while _fastRunColorTab is still unassigned.
        if (_fastRunColorTab != null)
            _fastRunColorTab.ColorAllMenuTabs = true;
    }

    private void CustomizeTabsRb_Checked(object sender, RoutedEventArgs e)
    {
        if (_fastRunColorTab != null)
            _fastRunColorTab.ColorAllMenuTabs = false;
    }

    /// <summary>
    /// Passes the current list so the dialog can start from it; the list is replaced only when the
    /// dialog is confirmed.
    /// </summary>
    private void SelectTabsBtn_Click(object sender, RoutedEventArgs e)
    {
        // Open the SelectMenuTabsWd window
        var selectWd = new SelectMenuTabsWd(_fastRunColorTab.SelectedMenuTabs)
        {
            Owner = this
        };
        
        // ShowDialog returns true only on confirmation; cancel or close leaves scope and list
        // unchanged.
        if (selectWd.ShowDialog() == true)
        {
            _fastRunColorTab.SelectedMenuTabs = selectWd.SelectedTabs;
            // Update UI to show customize mode is active
            CustomizeTabsRb.IsChecked = true;
            // Checking CustomizeTabsRb first fires its handler, which sets ColorAllMenuTabs to
            // false, so the text now shows the list instead of "All Menu Tabs".
            UpdateSelectedTabsText();
        }
    }

    /// <summary>
    /// Applies the settings: colors are regenerated, then saved to JSON, then the coloring is run;
    /// the window closes only after all three return.
    /// </summary>
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        _fastRunColorTab.RegenerateColors();
        _fastRunColorTab.WriteJson();
        
        _fastRunColorTab.RunColoringTab();
        
        Close();
    }

    private void DefaultBtn_OnClick(object sender, RoutedEventArgs e)
    {
        // Only an explicit No returns early; any other result goes on to reset.
        var isTaskDialog = MessageBox.Show("Reset settings to default?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
        
        // If the user says no, keep the current settings
        if (isTaskDialog == MessageBoxResult.No) return;
        
        // Each chained assignment sets the settings property and passes the same value on to the
        // control, so both sides get identical defaults.
        ColorTabByTitleBool.IsChecked = _fastRunColorTab.ColorTabByTitle = true;
        ColorActiveTabCt.IsChecked = _fastRunColorTab.ColorActiveTabBool = false;
        GenerateProjectTabsCt.IsChecked = _fastRunColorTab.GenerateProjectTabs = true;
        TabHeightCtrl.Value = _fastRunColorTab.TabHeight = 20;
        TabFontCtrl.Value = _fastRunColorTab.TabFontSize = 12;

        // Palette follows the Revit theme; palette indices 0 to 6 map to Color1 to Color7, and the
        // title color contrasts with it, white on dark and black on light.
        bool isDarkMode = RevitThemeHelper.IsDarkTheme();
        
        if (isDarkMode)
        {
            Color1Ct.Background = _fastRunColorTab.Color1 = DarkThemePalette.AllColors[0];
            Color2Ct.Background = _fastRunColorTab.Color2 = DarkThemePalette.AllColors[1];
            Color3Ct.Background = _fastRunColorTab.Color3 = DarkThemePalette.AllColors[2];
            Color4Ct.Background = _fastRunColorTab.Color4 = DarkThemePalette.AllColors[3];
            Color5Ct.Background = _fastRunColorTab.Color5 = DarkThemePalette.AllColors[4];
            Color6Ct.Background = _fastRunColorTab.Color6 = DarkThemePalette.AllColors[5];
            Color7Ct.Background = _fastRunColorTab.Color7 = DarkThemePalette.AllColors[6];
            TabTitleColorCt.Background = _fastRunColorTab.TabTitleColor = new SolidColorBrush(Colors.White);
        }
        else
        {
            Color1Ct.Background = _fastRunColorTab.Color1 = PastelRainbowPalette.AllColors[0];
            Color2Ct.Background = _fastRunColorTab.Color2 = PastelRainbowPalette.AllColors[1];
            Color3Ct.Background = _fastRunColorTab.Color3 = PastelRainbowPalette.AllColors[2];
            Color4Ct.Background = _fastRunColorTab.Color4 = PastelRainbowPalette.AllColors[3];
            Color5Ct.Background = _fastRunColorTab.Color5 = PastelRainbowPalette.AllColors[4];
            Color6Ct.Background = _fastRunColorTab.Color6 = PastelRainbowPalette.AllColors[5];
            Color7Ct.Background = _fastRunColorTab.Color7 = PastelRainbowPalette.AllColors[6];
            TabTitleColorCt.Background = _fastRunColorTab.TabTitleColor = new SolidColorBrush(Colors.Black);
        }

        // Active-tab colors reset to the same white background and black title in both themes.
        BgColorActiveTabTb.Background = _fastRunColorTab.BgColorActiveTab = new SolidColorBrush(Colors.White);

        FgColorActiveTabTb.Background = _fastRunColorTab.FgColorActiveTab = new SolidColorBrush(Colors.Black);

        // Reset tab coloring scope to default (all tabs)
        _fastRunColorTab.ColorAllMenuTabs = true;
        // The list is reset even though all-tabs mode is active, so switching to Customize later
        // starts from this single entry.
        _fastRunColorTab.SelectedMenuTabs = ["LanvoRo"]; // Reset to LanvoRo tab only
        AllMenuTabsRb.IsChecked = true;
        UpdateSelectedTabsText();

        _fastRunColorTab.RegenerateColors();
    }

    /// <summary>
    /// Returns null when the Revit dialog is not confirmed. Revit's color channels are copied into
    /// a WPF Color; FromRgb makes it fully opaque.
    /// </summary>
    private SolidColorBrush GetColor()
    {
        var colorDialog = new ColorSelectionDialog();

        if (colorDialog.Show() == ItemSelectionDialogResult.Confirmed)
        {
            var pickedColor = colorDialog.SelectedColor;
            var converted = Color.FromRgb(pickedColor.Red, pickedColor.Green, pickedColor.Blue);

            return new SolidColorBrush(converted);
        }

        return null;
    }

    private void ColorPicker_Click(object sender, RoutedEventArgs e)
    {
        var selectedColor = GetColor();
        // A cancelled pick or a sender that is not a Button with a string Tag does nothing; the
        // Tag picks which setting and swatch change, and a Tag matching no case is ignored.
        if (selectedColor == null || sender is not Button { Tag: string name}) return;

        switch (name)
        {
            case "1": Color1Ct.Background = _fastRunColorTab.Color1 = selectedColor; break;
            case "2": Color2Ct.Background = _fastRunColorTab.Color2 = selectedColor; break;
            case "3": Color3Ct.Background = _fastRunColorTab.Color3 = selectedColor; break;
            case "4": Color4Ct.Background = _fastRunColorTab.Color4 = selectedColor; break;
            case "5": Color5Ct.Background = _fastRunColorTab.Color5 = selectedColor; break;
            case "6": Color6Ct.Background = _fastRunColorTab.Color6 = selectedColor; break;
            case "7": Color7Ct.Background = _fastRunColorTab.Color7 = selectedColor; break;
            case "Title": TabTitleColorCt.Background = _fastRunColorTab.TabTitleColor = selectedColor; break;
            case "ActiveBg": BgColorActiveTabTb.Background = _fastRunColorTab.BgColorActiveTab = selectedColor; break;
            case "ActiveTitle": FgColorActiveTabTb.Background = _fastRunColorTab.FgColorActiveTab = selectedColor; break;
        }
    }

    /// <summary>
    /// Turning off title coloring also unchecks active-tab coloring, and the restart notice is
    /// shown on every uncheck.
    /// </summary>
    private void ColorTabByTitleBool_OnUnchecked(object sender, RoutedEventArgs e)
    {
        // Disable ColorActiveTabBool when ColorTabByTitleBool is unchecked
        ColorActiveTabCt.IsChecked = false;
        
        MessageBox.Show("Disabling the 'Coloring Tabs' requires a Revit restart to take effect.", 
            "Information", MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
