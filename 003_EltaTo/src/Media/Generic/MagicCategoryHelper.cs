/*
 * Maps MagicCategory values to and from text and gives four special categories fixed ranks. Parse
 * and ToString special-case "3D" because the member is named ThreeD, leaving other text to the
 * TryParse extension with None and to Enum.GetName. IsMagic and Rank recognize the same four
 * categories, by name and by value respectively.
 */
namespace EltaTo.Media.Generic
{
    using System;

    using Alvotor.Utilities.Extensions;

    public static class MagicCategoryHelper
    {
        #region "MagicCategory"

        public static MagicCategory Parse(string magicCategory)
        {
            // Ordinal ignore-case comparison makes "3d" match too; a null argument throws here.
            if (magicCategory.Equals("3D", StringComparison.OrdinalIgnoreCase)) {
                return MagicCategory.ThreeD;
            }

            return magicCategory.TryParse(MagicCategory.None, true);
        }

        public static string ToString(MagicCategory magicCategory)
        {
            switch (magicCategory) {
                case MagicCategory.ThreeD:
                    return "3D";
            }

            return Enum.GetName(typeof (MagicCategory), magicCategory);
        }

        public static bool IsMagic(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) {
                return false;
            }
            if (name.Equals("3D", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            if (name.Equals("Bluray", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            if (name.Equals("Bluray4K", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            if (name.Equals("DVD", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ranks rise in the order ThreeD 9991, Bluray 9992, DVD 9993, Bluray4K 9994; any other
        /// value ranks 0.
        /// </summary>
        public static int Rank(MagicCategory magicCategory)
        {
            switch (magicCategory) {
                case MagicCategory.ThreeD:
                    return 9991;

                case MagicCategory.Bluray:
                    return 9992;

                case MagicCategory.Bluray4K:
                    return 9994;

                case MagicCategory.DVD:
                    return 9993;
            }

            return 0;
        }

        #endregion
    }
}
