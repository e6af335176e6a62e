/*
 * Defines a ten-brush palette from the same hex strings used by MoodySunsetPalette and
 * ClayAndSeaPalette. Every property read parses the string again and returns a new
 * SolidColorBrush, and AllColors returns a fresh list on each read.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace LanvoRo.TabColors
{
    public static class CustomPalette
    {
        public static SolidColorBrush DeepBlue => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#003f5c"));
        public static SolidColorBrush TwilightPurple => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#58508d"));
        public static SolidColorBrush SunsetRose => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bc5090"));
        public static SolidColorBrush CoralRed => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff6361"));
        public static SolidColorBrush GoldenGlow => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa600"));
        public static SolidColorBrush ClayRed => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c7522a"));
        public static SolidColorBrush SandyBeige => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e5c185"));
        public static SolidColorBrush SoftSunlight => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fbf2c4"));
        public static SolidColorBrush SeaGreen => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#74a892"));
        public static SolidColorBrush DeepTeal => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#008585"));

        /// <summary>
        /// The list order differs from the declaration order: SunsetRose comes before
        /// TwilightPurple. Code that indexes this list gets SunsetRose at index 1 and
        /// TwilightPurple at index 4.
        /// </summary>
        public static List<SolidColorBrush> AllColors => new List<SolidColorBrush>
        {
            DeepBlue, SunsetRose, CoralRed, GoldenGlow, TwilightPurple, ClayRed, SandyBeige, SoftSunlight, SeaGreen, DeepTeal
        };
    }
}
