/*
 * Stateless string helpers that turn raw titles and dates from the media services into the forms
 * the record classes store: a cleaned title, an aspect-ratio label, a keyword string, and a
 * dash-joined date whose numeric parts are extracted on demand. MicrosoftDVDDisc and
 * MicrosoftDVDTitle call RawTitle_Clean and RawTitle_GetAspectRatio from their RawTitle setters,
 * and the date methods through ReleaseDate. Most methods return null for null input. The two
 * sanitizers return an empty string instead, and the bracket and parenthesis removers need
 * non-null input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Alvotor.Utilities.Extensions;
using Alvotor.Utilities.MediaIDServices;
using Alvotor.Utilities.MediaIDServices.DVD.Microsoft;

namespace Alvotor.Utilities.MediaIDServices
{
    public static class TextTool
    {

        /// <summary>
        /// Keeps only characters outside square brackets, tracking depth so nesting works. '['
        /// raises the depth before the keep check and ']' lowers it after, so neither bracket is
        /// kept. 'a [b [c] d] e' becomes 'a  e', then whitespace runs collapse to 'a e'; the ends
        /// are not trimmed.
        /// </summary>
        public static string RemoveSquareBrackets(string value)
        {
            int level = 0;
            StringBuilder modifiedText = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '[')
                    level++;
                if(level <= 0)
                    modifiedText.Append(value[i]);
                if (value[i] == ']')
                    level--;
            }

            return System.Text.RegularExpressions.Regex.Replace(modifiedText.ToString(), "\\s+", " ");
            
        }



        /// <summary>
        /// Uses the same depth scheme for round brackets; RawTitle_Clean calls it after bracket
        /// removal.
        /// </summary>
        static string RemoveParentheses(string value)
        {
            int level = 0;
            StringBuilder modifiedText = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '(')
                    level++;
                if (level <= 0)
                    modifiedText.Append(value[i]);
                if (value[i] == ')')
                    level--;
            }

            return System.Text.RegularExpressions.Regex.Replace(modifiedText.ToString(), "\\s+", " ");
        }



        /// <summary>
        /// Splits on whitespace, drops each word listed in wordsToRemove (compared ignoring case),
        /// and rejoins with single spaces and no trailing one. With a null or empty list, the input
        /// comes back unchanged, whitespace included.
        /// </summary>
        public static string RemoveWords(string value, string[] wordsToRemove)
        {
            if (value == null)
                return null;
            if (wordsToRemove == null)
                return value;
            if (wordsToRemove.Length == 0)
                return value;

            StringBuilder modifiedText = new StringBuilder();
            string[] splitText = Regex.Split(value, "\\s+");
            for (int i = 0; i < splitText.Length; i++)
            {
                if (!string.IsNullOrEmpty(splitText[i]))
                {
                    bool match = wordsToRemove.ContainsString(splitText[i], StringComparison.OrdinalIgnoreCase );
                    if(!match)
                    {
                        modifiedText.Append(splitText[i]);
                        modifiedText.Append(' ');
                    }
                }
            }
            return System.Text.RegularExpressions.Regex.Replace(modifiedText.ToString(), "\\s+", " ").TrimEnd(' ');

        }



        /// <summary>
        /// Returns words in first-seen order with case-insensitive repeats removed, so 'the The
        /// cat' gives the, cat. Null, empty or whitespace-only text gives null, not an empty list.
        /// </summary>
        public static List<string> UniqueWords(string text)
        {
            if (text == null)
                return null;
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            string[] words = Regex.Split(text, "\\s+");
            if (words == null)
                return null;

            if (words.Count() <= 0)
                return null;

            List<string> uniqueWords = new List<string>();

            for(int i = 0; i < words.Length; i++)
            {
                if (!uniqueWords.ContainsString(words[i], StringComparison.OrdinalIgnoreCase))
                    uniqueWords.Add(words[i]);
            }

            return uniqueWords;
        }



        /// <summary>
        /// Removes bracketed and parenthesized parts, then region markers ' R0' to ' R8', matched
        /// case-insensitively via ToUpper. Brackets go first, so in 'Movie R1 [WS]' the marker is
        /// left as 'Movie R1 ' with a trailing space. The suffix pass misses that form, and the
        /// interior pass then cuts ' R1' to give 'Movie '.
        /// </summary>
        public static string RawTitle_Clean(string rawTitle)
        {
            if (rawTitle == null)
                return null;

            rawTitle = TextTool.RemoveSquareBrackets(rawTitle);
            rawTitle = TextTool.RemoveParentheses(rawTitle);

            // Strips a trailing marker by cutting the last three characters; each digit is tried
            // once, in ascending order.
            for (int i = 0; i <= 8; i++)
            {
                if (rawTitle.ToUpper().EndsWith(" R" + i))
                {
                    rawTitle = rawTitle.SafeSubstring(0, rawTitle.Length - 3);
                }
            }

            // Removes every interior ' Rn ' while keeping the space after it. The index is
            // searched again after each cut because the string has shifted.
            for (int i = 0; i <= 8; i++)
            {
                string region = " R" + i + " ";
                int index = rawTitle.ToUpper().IndexOf(region);

                while(index >= 0)
                {
                    rawTitle = rawTitle.SafeSubstring(0, index) + rawTitle.SafeSubstring(index + 3, rawTitle.Length);
                    index = rawTitle.ToUpper().IndexOf(region);
                }
            }

            return System.Text.RegularExpressions.Regex.Replace(rawTitle, "\\s+", " ");
        }



        /// <summary>
        /// Splits on spaces and square brackets and returns the label for the first recognized
        /// word, ignoring case. P&amp;S or FS give Standard, and WS or WIDESCREEN give Widescreen.
        /// No match gives an empty string, not null.
        /// </summary>
        public static string RawTitle_GetAspectRatio(string rawTitle)
        {
            if (rawTitle == null)
                return null;

            string[] words = Regex.Split(rawTitle, " |\\[|\\]");
            
            for(int i = 0; i < words.Length; i++)
            {
                if (words[i].Equals("P&S", StringComparison.OrdinalIgnoreCase))
                    return "Standard";

                if (words[i].Equals("FS", StringComparison.OrdinalIgnoreCase))
                    return "Standard";
                
                if (words[i].Equals("WS", StringComparison.OrdinalIgnoreCase))
                    return "Widescreen";

                if (words[i].Equals("WIDESCREEN", StringComparison.OrdinalIgnoreCase))
                    return "Widescreen";
            }

            return "";
        }



        /// <summary>
        /// For example, 'The Cat's Hat (2001) [WS]' loses the bracket part and then "'s". Every
        /// non-word character becomes a space, leaving 'The Cat Hat  2001  '. RemoveWords then
        /// drops the listed short words, ignoring case, and rejoins the rest as 'Cat Hat 2001'.
        /// </summary>
        public static string RawTitle_GetKeywords(string rawTitle)
        {
            if (rawTitle == null)
                return null;

            rawTitle = TextTool.RemoveSquareBrackets(rawTitle);
            rawTitle = rawTitle.Replace("'s", "");
            rawTitle = rawTitle.Replace("'S", "");
            rawTitle = System.Text.RegularExpressions.Regex.Replace(rawTitle, "[\\W]", " ");

            string[] wordsToRemove = { "A", "An", "And", "Of", "Or", "To",  "The" };
            rawTitle = TextTool.RemoveWords(rawTitle, wordsToRemove);

            return rawTitle;
        }



        /// <summary>
        /// Splits on whitespace and joins the first three non-empty pieces with '-', dropping any
        /// beyond the third; text with no spaces passes unchanged. '1 SEP-2008' becomes
        /// '1-SEP-2008', while '5-May,2009' stays as it is. Empty or whitespace-only input is
        /// returned exactly as given.
        /// </summary>
        public static string FormatReleaseDate(string value)
        {
            if (value == null)
                return null;

            StringBuilder result = new StringBuilder();

            //Possible input values:
                //1 SEP-2008
                //1-SEP-2008
                //03-JUN-1985
                //26-OCT-1988

                //05/19/2009
                //5-May,2009
                //May,2009
                //02,May2009
                //29-03-2009

            string[] split = Regex.Split(value, "\\s+");
            List<string> dateParts = new List<string>();
            foreach(string part in split)
            {
                if (!string.IsNullOrEmpty(part))
                    dateParts.Add(part);
            }

            if (dateParts.Count > 0)
                result.Append(dateParts[0]);

            if(dateParts.Count > 1)
            {
                result.Append('-');
                result.Append(dateParts[1]);

                if(dateParts.Count > 2)
                {
                    result.Append('-');
                    result.Append(dateParts[2]);
                }
            }
            else if (dateParts.Count == 0)
            {
                result.Append(value);
            }

            return result.ToString();
        }



        /// <summary>
        /// Parses the first '-'-separated field as an integer; any parse failure gives null instead
        /// of an exception.
        /// </summary>
        public static int? ExtractReleaseYear(string formattedReleaseDate)
        {
            if (formattedReleaseDate == null)
                return null;

            string[] split = Regex.Split(formattedReleaseDate, "-");
            if (split == null)
                return null;

            if (split.Length < 1)
                return null;

            try
            {
                return int.Parse(split[0]);
            }
            catch { }

            return null;
        }

        public static int? ExtractReleaseMonth(string formattedReleaseDate)
        {
            if (formattedReleaseDate == null)
                return null;

            string[] split = Regex.Split(formattedReleaseDate, "-");
            if (split == null)
                return null;

            if (split.Length < 2)
                return null;

            try
            {
                return int.Parse(split[1]);
            }
            catch { }

            return null;
        }

        public static int? ExtractReleaseDay(string formattedReleaseDate)
        {
            if (formattedReleaseDate == null)
                return null;

            string[] split = Regex.Split(formattedReleaseDate, "-");
            if (split == null)
                return null;

            if (split.Length < 3)
                return null;

            try
            {
                return int.Parse(split[2]);
            }
            catch { }

            return null;
        }


     //===========================================================================
     public static string StrU_SanatizeString_RemoveExtraWhiteSpace(string value)
     {
         if (value == null)
         {
             return "";
         }
         // Every run of whitespace, including tabs and newlines, becomes one space.
         return Regex.Replace(value, @"\s+", " ");
     }



     /// <summary>
     /// After collapsing whitespace, removes every Unicode symbol and punctuation character, so
     /// 'Hello,  world!' becomes 'Hello world'.
     /// </summary>
     public static string StrU_SanatizeString_A_a1(string value)
     {
         if (value == null)
         {
             return "";
         }
         value = StrU_SanatizeString_RemoveExtraWhiteSpace(value);
         return Regex.Replace(value, @"[\p{S}\p{P}]", "");
     }


    }
}
