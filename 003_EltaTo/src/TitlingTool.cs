using System;
using System.Text;
using System.Text.RegularExpressions;

namespace EltaTo
{
    /// <summary>
    /// Offers support functions to fine-tune the titling of video media.
    /// </summary>
    public static class TitlingTool
    {
        #region Public Methods
        /// <summary>
        /// Removes the articles/filler words such as "A", "An", "AND", "OF", "OR", and "THE" 
        /// from the title.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_RemoveUselessWords(string value)
        {
            if (value == null) return "";
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            string[] tokens = System.Text.RegularExpressions.Regex.Split(value,
                @"[\s\p{P}]+");
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!string.IsNullOrEmpty(tokens[i]))
                    if (!tokens[i].Equals("A", System.StringComparison.OrdinalIgnoreCase)
                        && !tokens[i].Equals("AN", System.StringComparison.OrdinalIgnoreCase)
                        && !tokens[i].Equals("AND", System.StringComparison.OrdinalIgnoreCase)
                        && !tokens[i].Equals("OF", System.StringComparison.OrdinalIgnoreCase)
                        && !tokens[i].Equals("OR", System.StringComparison.OrdinalIgnoreCase)
                        && !tokens[i].Equals("THE", System.StringComparison.OrdinalIgnoreCase))
                    {
                        stb.Append(tokens[i]);
                        if (i < tokens.Length - 1) stb.Append(" ");
                    }
            }
            return stb.ToString();
        }

        /// <summary>
        /// Removes extra whitespace in between words.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_RemoveExtraWhiteSpace(string value)
        {
            if (value == null) return "";
            return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ");
        }

        /// <summary>
        /// Keeps Alpha-Characters + Numeric + Spaces.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_A_a1(string value)
        {
            if (value == null) return "";
            value = StrU_SanatizeString_RemoveExtraWhiteSpace(value);
            return System.Text.RegularExpressions.Regex.Replace(value, @"[\p{S}\p{P}]", "");
        }

        /// <summary>
        /// Kepps Alpha(Uppercased)-Characters + Numeric + Spaces.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_A_1(string value)
        {
            return StrU_SanatizeString_A_a1(value).ToUpper();
        }

        /// <summary>
        /// Keeps Alpha-Caracters + Numeric.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_Aa1(string value)
        {
            if (value == null) return "";
            return System.Text.RegularExpressions.Regex.Replace(value, @"[\p{S}\p{P}\s]", "");
        }

        /// <summary>
        /// Keeps Alpha(Uppercased)-Characters + Numeric.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_A1(string value)
        {
            return StrU_SanatizeString_Aa1(value).ToUpper();
        }

        /// <summary>
        /// Gets the Key for Sorting Purposes.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_ForSortingPurposes(string value)
        {
            if (value == null) return "";
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            string[] tokens = System.Text.RegularExpressions.Regex.Split(StrU_SanatizeString_A_a1(value),
                @"[\p{Z}]");
            int offset = 0;
            string articleKW = null;
            if (tokens[offset].Equals("A", System.StringComparison.OrdinalIgnoreCase)
                || tokens[offset].Equals("AN", System.StringComparison.OrdinalIgnoreCase)
                || tokens[offset].Equals("AND", System.StringComparison.OrdinalIgnoreCase)
                || tokens[offset].Equals("OF", System.StringComparison.OrdinalIgnoreCase)
                || tokens[offset].Equals("OR", System.StringComparison.OrdinalIgnoreCase)
                || tokens[offset].Equals("THE", System.StringComparison.OrdinalIgnoreCase)
                )
            {
                articleKW = tokens[offset];
                offset += 1;
            }
            for (int i = offset; i < tokens.Length; i++)
            {
                if (!string.IsNullOrEmpty(tokens[i]))
                { // we want to catch consecutive spaces..
                    stb.Append(tokens[i]);
                    if (i < tokens.Length - 1) stb.Append(" ");
                }
            }
            if (articleKW != null)
            { // Adding article at the end
                stb.Append(", ");
                stb.Append(articleKW);
            }
            return stb.ToString();
        }
        /// <summary>
        /// Removes the bracket contents.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_RemoveBracketContents(string value)
        {
            string value2 = System.Text.RegularExpressions.Regex.Replace(value, @"\[([^\]]*)\]", "");
            // Remove orphaned left
            int pos = value2.IndexOf("[");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            // Remove orphaned right
            pos = value2.IndexOf("]");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            return value2;
        }

        /// <summary>
        /// Removes the parenthesis contents.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_RemoveParenthesisContents(string value)
        {
            string value2 = System.Text.RegularExpressions.Regex.Replace(value, @"\(([^)]*)\)", "");
            // Remove orphaned left
            int pos = value2.IndexOf("(");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            // Remove orphaned right
            pos = value2.IndexOf(")");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            return value2;
        }

        /// <summary>
        /// Removes the curly braces contents.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string StrU_SanatizeString_RemoveCurlyBracesContents(string value)
        {
            string value2 = System.Text.RegularExpressions.Regex.Replace(value, @"{([^}]*)}", "");
            // Remove orphaned left
            int pos = value2.IndexOf("{");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            // Remove orphaned right
            pos = value2.IndexOf("}");
            if (pos >= 0)
                value2 = value2.Substring(0, pos);
            return value2;
        }
        #endregion

    }
}
