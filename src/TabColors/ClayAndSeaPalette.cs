/*
 * Defines a fixed five-brush palette as static properties. Each property parses its hex string
 * into a new SolidColorBrush on every read.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace LanvoRo.TabColors
{
    public static class ClayAndSeaPalette
    {
        public static SolidColorBrush ClayRed => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c7522a"));
        public static SolidColorBrush SandyBeige => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e5c185"));
        public static SolidColorBrush SoftSunlight => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fbf2c4"));
        public static SolidColorBrush SeaGreen => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#74a892"));
        public static SolidColorBrush DeepTeal => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#008585"));
        /// <summary>
        /// Each read builds a new list of new brushes in this order. A caller can therefore change
        /// the list or its brushes without affecting later reads.
        /// </summary>
        public static List<SolidColorBrush> AllColors => new List<SolidColorBrush>
        {
            ClayRed, SandyBeige, SoftSunlight, SeaGreen, DeepTeal
        };

    }
}
