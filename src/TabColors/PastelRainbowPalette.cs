/*
 * Defines seven light pastel brushes from fixed RGB values. Each property read returns a new
 * brush.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace LanvoRo.TabColors
{
    public static class PastelRainbowPalette
    {
        public static SolidColorBrush PastelRed => new SolidColorBrush(Color.FromRgb(255, 179, 186));
        public static SolidColorBrush PastelOrange => new SolidColorBrush(Color.FromRgb(255, 223, 186));
        public static SolidColorBrush PastelYellow => new SolidColorBrush(Color.FromRgb(255, 255, 186));
        public static SolidColorBrush PastelGreen => new SolidColorBrush(Color.FromRgb(186, 255, 201));
        public static SolidColorBrush PastelBlue => new SolidColorBrush(Color.FromRgb(186, 225, 255));
        public static SolidColorBrush PastelIndigo => new SolidColorBrush(Color.FromRgb(204, 204, 255));
        public static SolidColorBrush PastelViolet => new SolidColorBrush(Color.FromRgb(255, 186, 255));
    
        /// <summary>
        /// The list interleaves the hues rather than following declaration order. Since
        /// SetToDefault copies indices 0 to 6 into Color1 to Color7 for the light theme, Color2
        /// becomes PastelGreen and Color3 becomes PastelOrange.
        /// </summary>
        public static List<SolidColorBrush> AllColors =>
        new List<SolidColorBrush>
        {
            PastelRed, PastelGreen, PastelOrange, PastelBlue, PastelYellow, PastelIndigo, PastelViolet
        };
    }
}
