/*
 * Converts MediumKind values to and from text and integers, sending text to the TryParse extension
 * with Unknown as default and checking integers with Enum.IsDefined before casting. Test prints
 * the integer and name after parsing "cd" and 3.
 */
namespace EltaTo.Media.Generic
{
    using System;

    using Alvotor.Utilities.Extensions;

    public static class MediumKindHelper
    {
        #region "MediumKind"

        public static MediumKind Parse(string mediumKind)
        {
            return mediumKind.TryParse(MediumKind.Unknown, true);
        }

        /// <summary>
        /// Undefined numbers become Unknown, since C# would otherwise allow an unnamed enum value.
        /// </summary>
        public static MediumKind Parse(int mediumKind)
        {
            if (Enum.IsDefined(typeof (MediumKind), mediumKind)) {
                return (MediumKind) mediumKind;
            }
            return MediumKind.Unknown;
        }

        public static int ToInteger(MediumKind mediumKind)
        {
            return (int) mediumKind;
        }

        public static string ToString(MediumKind mediumKind)
        {
            return Enum.GetName(typeof (MediumKind), mediumKind);
        }

        public static void Test()
        {
            var mediumKind = MediumKind.Unknown;

            mediumKind = Parse("cd");

            Console.WriteLine(ToInteger(mediumKind));
            Console.WriteLine(ToString(mediumKind));
            Console.WriteLine("");

            mediumKind = Parse(3);

            Console.WriteLine(ToInteger(mediumKind));
            Console.WriteLine(ToString(mediumKind));
            Console.WriteLine("");
        }

        #endregion
    }
}
