using Autodesk.Windows;
using LanvoRo.TabColors;
using System.Windows.Media;

namespace LanvoRo.MenuColors
{
	public class ColorizeCurrentTabPanels
	{
		/// <summary>
		/// Static, so the tab count seen on the last run is shared across every instance and the
		/// early return works between calls.
		/// </summary>
		private static int NumberOfTabs { get; set; }

		/// <summary>
		/// Colorize all panels in the current tab if current tab in selected Tabs
		/// <para>If force = true => allways update color</para>
		/// </summary>
		/// <param name="force"></param>
		public void ColorizeTabPanels(bool force = false)
		{

			// If the ribbon is not available, it means we are not in the Revit UI, so we return early.
			if (ComponentManager.Ribbon == null) return;
			var tabs = ComponentManager.Ribbon.Tabs;

			// If the number of tabs hasn't changed and force update is false, we can return early.
			if (!force && tabs.Count == NumberOfTabs) return;
			// The count is stored before colouring, so a later call with the same number of tabs
			// skips even if this run stops partway.
			NumberOfTabs = tabs.Count;  // Update the number of tabs to track for future checks

			FastRunColorTab fastRunColorTab = new FastRunColorTab();
			SolidColorBrush tabTextColor = fastRunColorTab.TabTitleColor;
			ChangeTabText(tabTextColor);

			foreach (var tab in tabs)
			{
				// Tabs with no title are matched by Id against the selected list.
				string tabTitle = !string.IsNullOrEmpty(tab.Title) ? tab.Title : tab.Id;
				bool IsTabSelected =
					fastRunColorTab.ColorAllMenuTabs ||
					(fastRunColorTab.SelectedMenuTabs != null &&
						fastRunColorTab.SelectedMenuTabs.Contains(tabTitle));

				if (!IsTabSelected)
				{
					// Remove background color of panels in the tab
					foreach (var panel in tab.Panels)
					{
						// Clearing the brush puts back the default title bar on tabs that have
						// been deselected since the last run.
						panel.CustomPanelTitleBarBackground = null;
					}
					continue;
				}

				// The index starts again at zero on every tab, so each tab's first panel gets the
				// colour for index 0.
				int colorIndex = 0;
				foreach (var panel in tab.Panels)
				{
					SolidColorBrush brush = fastRunColorTab.GetGroupColor(colorIndex);
					panel.CustomPanelTitleBarBackground = brush;
					colorIndex++;
				}
			}
		}

		private void ChangeTabText(SolidColorBrush textColor)
		{
			// The panel title colour is set once on the theme's main tab, so it applies to all
			// tabs, selected or not.
			var mainTab = UIFramework.ApplicationTheme.CurrentTheme.RibbonTheme.Ribbon.MainTab;

			mainTab.PanelTitleForeground = textColor;
		}
	}
}
