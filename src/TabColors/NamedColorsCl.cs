/*
 * Splits the named colors of System.Windows.Media.Colors into light and dark lists once, when the
 * type is first used. It then hands out random colors matching the light or dark class of a
 * reference brush. IsLightColor uses the same weighted brightness and 0.5 threshold as
 * GetReadableTextColor in FastRunColorTab. FastRunColorTab.GetGroupColor calls GetRandomNamedColor
 * when a group index is past the end of its colors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;

namespace LanvoRo.TabColors
{
    public static class NamedColorsCl
    {
        private static readonly List<Color> LightColors = new List<Color>();
        private static readonly List<Color> DarkColors = new List<Color>();
        private static readonly Random Randomizer = new Random();

        /// <summary>
        /// Reflection over the public static Color properties of Colors fills both lists before any
        /// method runs. Fully transparent colors are dropped so that none is ever returned.
        /// </summary>
        static NamedColorsCl()
        {
            var properties = typeof(Colors).GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (var prop in properties)
            {
                if (prop.PropertyType == typeof(Color))
                {
                    var color = (Color)prop.GetValue(null);

                    
                    if (color.A == 0 || color.ToString() == "#00FFFFFF") continue;

                    
                    if (IsLightColor(color))
                    {
                        LightColors.Add(color);
                    }
                    else
                    {
                        DarkColors.Add(color);
                    }
                }
            }
        }

        public static bool IsLightColor(Color color)
        {
            double brightness = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            return brightness > 0.5;
        }

        /// <summary>
        /// Returns gray for a null reference or when the matching list is empty. Otherwise it picks
        /// a uniformly random entry from the list matching the reference's brightness, so a light
        /// reference always yields a light named color.
        /// </summary>
        public static SolidColorBrush GetRandomNamedColor(SolidColorBrush referenceColor)
        {
            if (referenceColor == null) return new SolidColorBrush(Colors.Gray);

            var colorList = IsLightColor(referenceColor.Color) ? LightColors : DarkColors;

            if (colorList.Count == 0) return new SolidColorBrush(Colors.Gray);

            var randomIndex = Randomizer.Next(colorList.Count);
            var randomColor = colorList[randomIndex];

            return new SolidColorBrush(randomColor);
        }
    }
}
