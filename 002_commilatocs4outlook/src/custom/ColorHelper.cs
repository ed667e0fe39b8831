using System;
using System.Globalization;

namespace com.milato.cs4outlook.custom
{
    public static class ColorHelper
    {
        /// <summary>
        /// "#rrggbb" made lighter: a factor of 0.8 moves each channel 80 % of the way to white.
        /// </summary>
        public static string ChangeHexColorBrightness(string hexColor, float factor)
        {
            string hex = hexColor.TrimStart('#');
            var text = "#";
            for (int i = 0; i < 6; i += 2)
            {
                int channel = int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
                channel = (int)Math.Round(channel + (255 - channel) * factor);
                text += Math.Min(255, Math.Max(0, channel)).ToString("x2");
            }
            return text;
        }
    }
}
