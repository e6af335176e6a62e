/*
 * Defines a five-brush palette as static properties. Each read parses a hex string into a new
 * SolidColorBrush, and AllColors returns a fresh list on every read.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace LanvoRo.TabColors
{
    public static class MoodySunsetPalette
    {
        public static SolidColorBrush DeepBlue => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#003f5c"));
        public static SolidColorBrush TwilightPurple => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#58508d"));
        public static SolidColorBrush SunsetRose => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bc5090"));
        public static SolidColorBrush CoralRed => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff6361"));
        public static SolidColorBrush GoldenGlow => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa600"));

        /// <summary>
        /// The order differs from the declarations: SunsetRose is at index 1 and TwilightPurple is
        /// last.
        /// </summary>
        public static List<SolidColorBrush> AllColors => new List<SolidColorBrush>
        {
            DeepBlue, SunsetRose, CoralRed, GoldenGlow, TwilightPurple
        };
    }
}
