/*
 * Defines seven dark brushes built from fixed RGB values. Each property read returns a new brush.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace LanvoRo.TabColors
{
    public static class DarkThemePalette
    {
        public static SolidColorBrush DarkBlue => new SolidColorBrush(Color.FromRgb(30, 58, 138));
        public static SolidColorBrush DarkGreen => new SolidColorBrush(Color.FromRgb(20, 83, 45));
        public static SolidColorBrush DarkRed => new SolidColorBrush(Color.FromRgb(127, 29, 29));
        public static SolidColorBrush DarkPurple => new SolidColorBrush(Color.FromRgb(88, 28, 135));
        public static SolidColorBrush DarkTeal => new SolidColorBrush(Color.FromRgb(19, 78, 94));
        public static SolidColorBrush DarkMagenta => new SolidColorBrush(Color.FromRgb(112, 26, 117));
        public static SolidColorBrush DarkOrange => new SolidColorBrush(Color.FromRgb(194, 65, 12));
        /// <summary>
        /// SetToDefault in FastRunColorTab reads indices 0 to 6 of this list when Revit is in its
        /// dark theme. The list must keep at least seven entries, and their order decides Color1 to
        /// Color7.
        /// </summary>
        public static List<SolidColorBrush> AllColors => new List<SolidColorBrush>
{
    DarkBlue, DarkGreen, DarkRed, DarkPurple, DarkTeal, DarkMagenta, DarkOrange
};
    }
}
