/*
 * Turns a WPF color string into a Color, falling back to a default Color when conversion yields
 * null.
 */
using System.Windows;
using System.Windows.Media;

namespace WeltaRa.UI
{
   public  static class ColorUtils
    {
        public static Color GetColorFromString(string colorString)
        {
            Color c;
            object obj = ColorConverter.ConvertFromString(colorString);

            if (obj != null)
            {
                c = (Color)obj;
            }
            else
            {
                // Default struct value, with all channels zero.
                c = new Color();
            }
            return c;
        }
    }
}
