using System.Globalization;

namespace Zenvelia.Data
{
    public class Theming
    {
        /// <summary>
        /// Gives "#000000" on a light background and "#ffffff" on a dark one, by the perceived
        /// brightness of a "#rrggbb" colour.
        /// </summary>
        public string CalculateTextColor(string backgroundHex)
        {
            int rgb = int.Parse(backgroundHex.TrimStart('#'), NumberStyles.HexNumber);
            int red = (rgb >> 16) & 0xff;
            int green = (rgb >> 8) & 0xff;
            int blue = rgb & 0xff;
            double brightness = (red * 299 + green * 587 + blue * 114) / 1000.0;
            return brightness > 128 ? "#000000" : "#ffffff";
        }
    }
}
