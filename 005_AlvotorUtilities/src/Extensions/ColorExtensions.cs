/*
 * Converts a System.Drawing.Color to and from hex text using the byte-array hex helpers.
 * ToHexString emits alpha, red, green and blue in that order. FromHexString accepts four bytes as
 * ARGB or three as RGB.
 */
#region Imports and Namespaces

using System.Drawing;
using System.Linq;

#endregion

namespace Alvotor.Utilities.Extensions
{
    /// <summary>
    /// Library extensions
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// Convert System.Drawing.Color to hexadecimal string
        /// </summary>
        /// <param name="source">Source colour</param>
        /// <returns>Hexadecimal string</returns>
        public static string ToHexString(this Color source)
        {
            // Alpha comes first, so Color.Red (A 255, R 255, G 0, B 0) becomes ffff0000.
            byte[] colorBytes =  new byte[] { source.A,
                                              source.R,
                                              source.G,
                                              source.B };
            return colorBytes.ToHexString();
        }


        /// <summary>
        /// Convert hexadecimal string to System.Drawing.Color
        /// </summary>
        /// <param name="hexString">Hexadecimal string</param>
        /// <returns>System.Drawing.Color</returns>
        public static Color FromHexString(string hexString)
        {
            Color returnColor = Color.Empty;
            byte[] color = hexString.GetBytesFromHex();

            // Three bytes give an opaque colour, since FromArgb(r, g, b) fixes alpha at 255. Any
            // other byte count leaves Color.Empty.
            switch (color.Count())
            {
                case 4:
                    returnColor = Color.FromArgb(color[0], color[1], color[2], color[3]);
                    break;

                case 3:
                    returnColor = Color.FromArgb(color[0], color[1], color[2]);
                    break;
            }

            return returnColor;
        }
    }
}
