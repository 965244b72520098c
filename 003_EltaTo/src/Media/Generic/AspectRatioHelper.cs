/*
 * Converts between the AspectRatio enum and its text and integer forms. Parse(string) normalizes
 * the input, tests keyword prefixes first and ratio substrings second, and passes anything left to
 * the imported TryParse string extension with Unknown as its default argument. The short and long
 * string methods map each named value to fixed ratio text. Their two-argument overloads build on
 * them to show a video ratio beside a differing disc ratio. Test prints the integer, name and both
 * string forms for three sample inputs to the console.
 */
namespace EltaTo.Media.Generic
{
    using System;

    using Alvotor.Utilities.Extensions;

    public static class AspectRatioHelper
    {
        #region "AspectRatio"

        public static AspectRatio Parse(string aspectRatio)
        {
            // Upper-casing and trimming once lets every later test ignore case and surrounding
            // spaces, so " widescreen " matches WIDESCREEN; a null argument throws here because
            // ToUpper is an instance call.
            aspectRatio = aspectRatio.ToUpper().Trim();

            // Keyword tests use StartsWith, so trailing text is allowed: "CINEMASCOPE 2.35"
            // returns Cinemascope before the ratio checks are reached.
            if (aspectRatio.StartsWith("STANDARD"))
                return AspectRatio.Standard;

            if (aspectRatio.StartsWith("WIDESCREEN"))
                return AspectRatio.Widescreen;

            if (aspectRatio.StartsWith("THIRTYFIVEMM"))
                return AspectRatio.ThirtyFiveMM;

            if (aspectRatio.StartsWith("THIRTYFIVE"))
                return AspectRatio.ThirtyFiveMM;

            if (aspectRatio.StartsWith("35MM"))
                return AspectRatio.ThirtyFiveMM;

            if (aspectRatio.StartsWith("CINEMASCOPE"))
                return AspectRatio.Cinemascope;

            if (aspectRatio.StartsWith("ANAMORPHIC"))
                return AspectRatio.Anamorphic;

            // Ratio tests use Contains, so the ratio may sit anywhere in the text; "1.85:1" starts
            // with no keyword and reaches the third of these checks, returning ThirtyFiveMM.
            if (aspectRatio.Contains("1.33:1"))
                return AspectRatio.Standard;

            if (aspectRatio.Contains("1.78:1"))
                return AspectRatio.Widescreen;

            if (aspectRatio.Contains("1.85:1"))
                return AspectRatio.ThirtyFiveMM;

            if (aspectRatio.Contains("2.35:1"))
                return AspectRatio.Cinemascope;

            if (aspectRatio.Contains("2.40:1"))
                return AspectRatio.Anamorphic;

            // Text matching neither a keyword nor a ratio, such as the "2" used in Test, is passed
            // to the TryParse extension with Unknown and true.
            return aspectRatio.TryParse(AspectRatio.Unknown, true);
        }

        public static string ToShortString(AspectRatio aspectRatio)
        {
            // The default branch catches integers cast to AspectRatio that name no member,
            // returning the same "Unknown" text as the Unknown case.
            switch (aspectRatio) {
                case AspectRatio.Unknown:
                    return "Unknown";
                case AspectRatio.Standard:
                    return "1.33:1";
                case AspectRatio.Widescreen:
                    return "1.78:1";
                case AspectRatio.ThirtyFiveMM:
                    return "1.85:1";
                case AspectRatio.Cinemascope:
                    return "2.35:1";
                case AspectRatio.Anamorphic:
                    return "2.40:1";
                default:
                    return "Unknown";
            }
        }

        public static string ToLongString(AspectRatio aspectRatio)
        {
            switch (aspectRatio) {
                case AspectRatio.Unknown:
                    return "Unknown";
                case AspectRatio.Standard:
                    return "Standard (1.33:1)";
                case AspectRatio.Widescreen:
                    return "Widescreen (1.78:1)";
                case AspectRatio.ThirtyFiveMM:
                    return "35MM (1.85:1)";
                case AspectRatio.Cinemascope:
                    return "Cinemascope (2.35:1)";
                case AspectRatio.Anamorphic:
                    return "Anamorphic (2.40:1)";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// C# permits casting any int to an enum, so Enum.IsDefined is checked first; numbers with
        /// no named member become Unknown instead of an unnamed enum value.
        /// </summary>
        public static AspectRatio Parse(int aspectRatio)
        {
            if (Enum.IsDefined(typeof (AspectRatio), aspectRatio)) {
                return (AspectRatio) aspectRatio;
            }
            return AspectRatio.Unknown;
        }

        public static int ToInteger(AspectRatio aspectRatio)
        {
            return (int) aspectRatio;
        }

        /// <summary>
        /// Enum.GetName yields the member name, such as "Anamorphic", and null for a value with no
        /// named member.
        /// </summary>
        public static string ToString(AspectRatio aspectRatio)
        {
            return Enum.GetName(typeof (AspectRatio), aspectRatio);
        }

        /// <summary>
        /// Equal ratios print once; differing ones put the disc ratio in parentheses, so Widescreen
        /// video on a Standard disc gives "1.78:1 (1.33:1)".
        /// </summary>
        public static string ToShortString(AspectRatio aspectRatioVideo, AspectRatio aspectRatioDisc)
        {
            if (aspectRatioVideo == aspectRatioDisc) {
                return ToShortString(aspectRatioVideo);
            }
            return ToShortString(aspectRatioVideo) + " (" + ToShortString(aspectRatioDisc) + ")";
        }

        /// <summary>
        /// Same rule with long text: Cinemascope video on a Widescreen disc gives "Cinemascope
        /// (2.35:1) (Widescreen (1.78:1))".
        /// </summary>
        public static string ToLongString(AspectRatio aspectRatioVideo, AspectRatio aspectRatioDisc)
        {
            if (aspectRatioVideo == aspectRatioDisc) {
                return ToLongString(aspectRatioVideo);
            }
            return ToLongString(aspectRatioVideo) + " (" + ToLongString(aspectRatioDisc) + ")";
        }

        public static void Test()
        {
            var aspectRatio = AspectRatio.Unknown;

            Console.WriteLine(aspectRatio);

            aspectRatio = Parse("Anamorphic");

            Console.WriteLine(ToInteger(aspectRatio));
            Console.WriteLine(ToString(aspectRatio));
            Console.WriteLine(ToShortString(aspectRatio));
            Console.WriteLine(ToLongString(aspectRatio));
            Console.WriteLine("");

            aspectRatio = Parse("1.85:1");

            Console.WriteLine(ToInteger(aspectRatio));
            Console.WriteLine(ToString(aspectRatio));
            Console.WriteLine(ToShortString(aspectRatio));
            Console.WriteLine(ToLongString(aspectRatio));
            Console.WriteLine("");

            aspectRatio = Parse("2");

            Console.WriteLine(ToInteger(aspectRatio));
            Console.WriteLine(ToString(aspectRatio));
            Console.WriteLine(ToShortString(aspectRatio));
            Console.WriteLine(ToLongString(aspectRatio));
            Console.WriteLine("");
        }

        #endregion
    }
}
