using System;

namespace Alvotor.Utilities.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>Parses the text as a member of T; defaultValue when it names none.</summary>
        public static T TryParse<T>(this string value, T defaultValue, bool ignoreCase) where T : struct
        {
            T result;
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), ignoreCase, out result) && Enum.IsDefined(typeof(T), result))
                return result;
            return defaultValue;
        }
    }
}
