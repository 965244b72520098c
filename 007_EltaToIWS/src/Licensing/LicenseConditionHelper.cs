/*
 * Converts LicenseCondition values to and from strings and integers, and gives display labels.
 * Both Parse overloads fall back to LicenseCondition.Unparsable when the input matches no member:
 * the string form passes it as the default to the TryParse extension with case ignored, and the
 * integer form checks that the value is defined before casting.
 */
using System;
using Alvotor.Utilities.Extensions;

namespace EltaTo.IWS.Licensing
{
    public static class LicenseConditionHelper
    {

        public static LicenseCondition Parse(string condition)
        {
            return condition.TryParse<LicenseCondition>(defaultValue: LicenseCondition.Unparsable, ignoreCase: true);
        }

        /// <summary>
        /// Enum.IsDefined guards the cast, so an integer that matches no member returns Unparsable
        /// rather than an undefined enum value.
        /// </summary>
        public static LicenseCondition Parse(int condition)
        {
            if (Enum.IsDefined(enumType: typeof(LicenseCondition), value: condition)) { return (LicenseCondition)condition; }
            else { return LicenseCondition.Unparsable; }
        }

        public static int ToInteger(LicenseCondition condition)
        {
            return (int)condition;
        }

        public static string ToString(LicenseCondition condition)
        {
            // Enum.GetName returns null for a value that matches no member.
            return Enum.GetName(typeof(LicenseCondition), condition);
        }

        /// <summary>
        /// A value not covered by a case, such as one cast from an undefined integer, returns
        /// "Unknown".
        /// </summary>
        public static string ToPrettyString(LicenseCondition condition)
        {
            switch (condition)
            {
                case LicenseCondition.Unparsable: return "Unparsable";
                case LicenseCondition.OK: return "OK";
                case LicenseCondition.Disabled: return "Disabled";
                case LicenseCondition.ExpiredByServer: return "Expired (by Server)";
                case LicenseCondition.ExpiredByAgent: return "Expired (by Agent)";
                case LicenseCondition.IncorrectHardware: return "Incorrect Hardware";
                default: return "Unknown";
            }
        }
    }
}
