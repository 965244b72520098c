/*
 * Converts between the AudienceRating enum and text or integers, formats ratings for display and
 * decides whether a rating passes a filter. Parse(string) runs ordered substring tests on
 * upper-cased text, so longer codes are tried before the shorter codes they contain. Parse(int)
 * accepts defined values directly and otherwise sorts a number into bands bounded by successive
 * members. ToPrettyString gives each listed member a short display code, and canWeWatch compares
 * ratings by their underlying integers. Test prints parses, display strings and filter results for
 * sample inputs.
 */
namespace EltaTo.Media.Generic
{
    using System;

    using Alvotor.Utilities.Extensions;

    public static class AudienceRatingHelper
    {
        #region "AudienceRating"

        public static AudienceRating Parse(string audienceRating)
        {
            // All tests run on an upper-cased, trimmed copy, so "pg-13" and " PG13 " both match; a
            // null argument throws at ToUpper.
            var compare = audienceRating.ToUpper().Trim();

            // Each pair accepts the code with and without its hyphen; these checks come before the
            // NR, UR, R, PG and G tests because those letters occur inside the longer codes.
            if (compare.Contains("UNRATED") || compare.Contains("UN-RATED"))
                return AudienceRating.Unrated;

            if (compare.Contains("NOTRATED") || compare.Contains("NOT-RATED") || compare.Contains("NOT RATED"))
                return AudienceRating.NotRated;

            if (compare.Contains("NC-17") || compare.Contains("NC17"))
                return AudienceRating.NC17;

            if (compare.Contains("PG-13") || compare.Contains("PG13"))
                return AudienceRating.PG13;

            if (compare.Contains("TV-MA") || compare.Contains("TVMA"))
                return AudienceRating.TVMA;

            if (compare.Contains("TV-14") || compare.Contains("TV14"))
                return AudienceRating.TV14;

            // TV-Y7 must be tested before TV-Y, since "TV-Y7" contains "TV-Y" and would otherwise
            // return TVY.
            if (compare.Contains("TV-Y7") || compare.Contains("TVY7"))
                return AudienceRating.TVY7;

            if (compare.Contains("TV-Y") || compare.Contains("TVY"))
                return AudienceRating.TVY;

            // Bare NR and UR are substring tests, so any remaining text containing those letter
            // pairs ends here.
            if (compare.Contains("NR"))
                return AudienceRating.NotRated;

            if (compare.Contains("UR"))
                return AudienceRating.Unrated;

            // Removing "RATED" stops its own R from matching: "RATED PG" becomes "PG", skips the R
            // test and returns PG, while "RATED R" becomes "R" and returns R.
            var grade = compare.Replace("RATED", "").Trim();

            if (grade.Contains("R"))
                return AudienceRating.R;

            // PG and G are tested on the full text, which still works because "RATED" contains
            // neither; "RATED G" falls through the PG test and returns G.
            if (compare.Contains("PG"))
                return AudienceRating.PG;

            if (compare.Contains("G"))
                return AudienceRating.G;

            // Text matching none of the codes, such as the "x" used in Test, goes to the TryParse
            // extension with Unrated and true, applied to the text with "RATED" removed.
            return grade.TryParse(AudienceRating.Unrated, true);
        }

        public static AudienceRating Parse(int audienceRating)
        {
            // Defined integers are cast directly; Enum.IsDefined guards this because C# allows
            // casting any int to an enum.
            if (Enum.IsDefined(typeof (AudienceRating), audienceRating)) {
                return (AudienceRating) audienceRating;
            }

            // The chain treats members as ordered bands: a number above one member's value and no
            // greater than the next member's maps to that next member, in the order NotRated, X,
            // Unrated, NC17, TVMA, R, TV14, PG13, PG, G, TVY7, TVY. The bands only join without
            // gaps if the enum values rise in that order.
            if (audienceRating <= ToInteger(AudienceRating.NotRated)) {
                return AudienceRating.NotRated;
            }

            if (audienceRating > ToInteger(AudienceRating.NotRated) &&
                audienceRating <= ToInteger(AudienceRating.X)) {
                return AudienceRating.X;
            }

            if (audienceRating > ToInteger(AudienceRating.X) &&
                audienceRating <= ToInteger(AudienceRating.Unrated)) {
                return AudienceRating.Unrated;
            }

            if (audienceRating > ToInteger(AudienceRating.Unrated) &&
                audienceRating <= ToInteger(AudienceRating.NC17)) {
                return AudienceRating.NC17;
            }

            if (audienceRating > ToInteger(AudienceRating.NC17) &&
                audienceRating <= ToInteger(AudienceRating.TVMA)) {
                return AudienceRating.TVMA;
            }

            if (audienceRating > ToInteger(AudienceRating.TVMA) &&
                audienceRating <= ToInteger(AudienceRating.R)) {
                return AudienceRating.R;
            }

            if (audienceRating > ToInteger(AudienceRating.R) &&
                audienceRating <= ToInteger(AudienceRating.TV14)) {
                return AudienceRating.TV14;
            }

            if (audienceRating > ToInteger(AudienceRating.TV14) &&
                audienceRating <= ToInteger(AudienceRating.PG13)) {
                return AudienceRating.PG13;
            }

            if (audienceRating > ToInteger(AudienceRating.PG13) &&
                audienceRating <= ToInteger(AudienceRating.PG)) {
                return AudienceRating.PG;
            }

            if (audienceRating > ToInteger(AudienceRating.PG) &&
                audienceRating <= ToInteger(AudienceRating.G)) {
                return AudienceRating.G;
            }

            if (audienceRating > ToInteger(AudienceRating.G) &&
                audienceRating <= ToInteger(AudienceRating.TVY7)) {
                return AudienceRating.TVY7;
            }

            if (audienceRating > ToInteger(AudienceRating.TVY7) &&
                audienceRating <= ToInteger(AudienceRating.TVY)) {
                return AudienceRating.TVY;
            }

            // Numbers above TVY's value fall outside every band and become NotRated.
            return AudienceRating.NotRated;
        }

        public static int ToInteger(AudienceRating audienceRating)
        {
            return (int) audienceRating;
        }

        public static string ToString(AudienceRating audienceRating)
        {
            return Enum.GetName(typeof (AudienceRating), audienceRating);
        }

        /// <summary>
        /// Members not listed here, and integers naming no member, display as "?".
        /// </summary>
        public static string ToPrettyString(AudienceRating audienceRating)
        {
            switch (audienceRating) {
                case AudienceRating.NotRated:
                    return "NR";
                case AudienceRating.X:
                    return "X";
                case AudienceRating.Unrated:
                    return "UR";
                case AudienceRating.NC17:
                    return "NC-17";
                case AudienceRating.TVMA:
                    return "TV-MA";
                case AudienceRating.R:
                    return "R";
                case AudienceRating.TV14:
                    return "TV-14";
                case AudienceRating.PG13:
                    return "PG-13";
                case AudienceRating.PG:
                    return "PG";
                case AudienceRating.G:
                    return "G";
                case AudienceRating.TVY7:
                    return "TV-Y7";
                case AudienceRating.TVY:
                    return "TV-Y";
                case AudienceRating.P:
                    return "P";
                case AudienceRating.NA:
                    return "NA";
                case AudienceRating.XXX:
                    return "XXX";
                case AudienceRating.Adult:
                    return "Adult";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// The second rating is shown in parentheses only when it differs, so PG with R gives "PG
        /// (R)" and PG with PG gives "PG".
        /// </summary>
        public static string ToPrettyString(AudienceRating audienceRating, AudienceRating audienceRatingUser)
        {
            string sRet = ToPrettyString(audienceRating);

            if (audienceRating != audienceRatingUser) {
                return sRet + " (" + ToPrettyString(audienceRatingUser) + ")";
            }

            return sRet;
        }

        /// <summary>
        /// A NotRated filter lets every rating through; otherwise NotRated titles pass only when
        /// includeNR is true, and other ratings pass when their underlying integer is at least the
        /// filter's, so the filter acts as a lower bound in enum order.
        /// </summary>
        public static bool canWeWatch(AudienceRating audienceRating, AudienceRating audienceRatingFilter, bool includeNR)
        {
            if (audienceRatingFilter == AudienceRating.NotRated) {
                return true;
            }

            if (audienceRating == AudienceRating.NotRated) {
                return includeNR;
            }

            if (audienceRating >= audienceRatingFilter) {
                return true;
            }

            return false;
        }

        public static void Test()
        {
            var audienceRating = AudienceRating.NotRated;

            audienceRating = Parse("PG");

            Console.WriteLine(ToInteger(audienceRating));
            Console.WriteLine(ToString(audienceRating));
            Console.WriteLine(ToPrettyString(audienceRating, AudienceRating.R));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, false));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, false));
            Console.WriteLine("");

            audienceRating = Parse(6050);

            Console.WriteLine(ToInteger(audienceRating));
            Console.WriteLine(ToString(audienceRating));
            Console.WriteLine(ToPrettyString(audienceRating, AudienceRating.R));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, false));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, false));
            Console.WriteLine("");

            audienceRating = Parse("NR");

            Console.WriteLine(ToInteger(audienceRating));
            Console.WriteLine(ToString(audienceRating));
            Console.WriteLine(ToPrettyString(audienceRating, AudienceRating.R));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.R, false));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.G, false));
            Console.WriteLine("");

            audienceRating = Parse("x");

            Console.WriteLine(ToInteger(audienceRating));
            Console.WriteLine(ToString(audienceRating));
            Console.WriteLine(ToPrettyString(audienceRating, AudienceRating.R));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.NotRated, true));
            Console.WriteLine(canWeWatch(audienceRating, AudienceRating.NotRated, false));
            Console.WriteLine("");
        }

        #endregion
    }
}
