/*
 * Formats doubles with a fixed number of decimal places, splits typed text into whole and decimal
 * digit strings, rebuilds a value from those strings, and steps a value by a boxed amount.
 * Fabricate, Increment and Decrement share one range rule: bounds apply only when minValue <
 * maxValue, and otherwise any value passes. Out-of-range results become the nearest bound when
 * clamp is set and null when it is not.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using Alvotor.Utilities.Extensions;

namespace Alvotor.WPF.SpinTextBox
{
    public static class DoubleTextBoxUtilities
    {
        /// <summary>
        /// Builds a composite format string of zeros, e.g. 2 gives "{0:0.00}" and 0 or less gives
        /// "{0:0}", so the value rounds to that many places.
        /// </summary>
        public static string OutputFormat(int decimalPlaces)
        {
            StringBuilder format = new StringBuilder("{0:0");

            if (decimalPlaces > 0)
            {
                format.Append('.');

                for (int i = 0; i < decimalPlaces; i++)
                    format.Append('0');
            }

            format.Append('}');

            return format.ToString();
        }

        public static string Format(double value, int decimalPlaces)
        {
            // string.Format uses the current culture, so the decimal separator may differ from the
            // '.' that Parse and Fabricate expect.
            return string.Format(OutputFormat(decimalPlaces), value);
        }

        public static bool Parse(string source, out double value, out string wholeNumber,
            out string decimalNumber, int decimalPlaces)
        {
            if (decimalPlaces < 0)
                throw new System.ArgumentException("decimal places must be zero or positive");

            // These defaults are what callers get when the text has no point: decimalNumber is
            // decimalPlaces zeros, e.g. "00" for 2.
            value = 0.0;
            wholeNumber = "";
            decimalNumber = "";

            for (int i = 0; i < decimalPlaces; i++)
            {
                decimalNumber += "0";
            }

            bool isValueDouble = false;
            // The numeric result comes from a current-culture parse, independent of the digit
            // split below; on failure value is 0 and false is returned, but the split still runs.
            if (double.TryParse(source, out value))
                isValueDouble = true;

            // is there a decimal place?
            int dp = source.IndexOf('.');

            if (dp >= 0)
            {
                // Padding makes enough characters follow the point, e.g. "3.5" with 2 places
                // becomes "3.500" before the decimal digits are taken.
                for (int i = 0; i < decimalPlaces; i++)
                {
                    source += "0"; // fail safe for split
                }

                wholeNumber = source.SafeSubstring(0, dp, "");
                decimalNumber = source.SafeSubstring(dp + 1, decimalPlaces, "");
            }
            else
            {
                wholeNumber = source;
            }

            return isValueDouble;
        }

        public static double? Fabricate(string wholePart, string decimalPart, double minValue, double maxValue, bool clamp)
        {
            double value;

            // if the whole part is empty, fabricate it
            if (string.IsNullOrWhiteSpace(wholePart))
                wholePart = "0";

            // if the decimal is empty, fabricate it
            if (string.IsNullOrWhiteSpace(decimalPart))
                decimalPart = "0";

            // The parts are joined with '.' and parsed invariantly with thousands separators
            // allowed, so "1,200" and "5" give 1200.5.
            if (double.TryParse(wholePart + "." + decimalPart, NumberStyles.Float | NumberStyles.AllowThousands,
                CultureInfo.InvariantCulture, out value))
            {
                // we have a good value
                if (minValue < maxValue)
                {
                    if (value < minValue)
                    {
                        if (clamp)
                            return minValue;
                        else
                            return null;
                    }
                    else if (value > maxValue)
                    {
                        if (clamp)
                            return maxValue;
                        else
                            return null;
                    }
                    else
                        return value;
                }
                else
                    return value;
            }
            else
            {
                // the string is not well formed i.e. 1,20,3
                if (clamp)
                {
                    // For text that will not parse, clamping picks 0 when the range contains it,
                    // otherwise minValue.
                    if (minValue <= 0 && maxValue >= 0)
                        return 0;
                    else
                        return minValue;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Only an exact boxed int, long, float or double is accepted; any other type, such as
        /// decimal or short, gives null.
        /// </summary>
        public static double? ProcessIncrement(object increment)
        {
            if (increment is int)
                return (double)(int)increment;
            else if (increment is long)
                return (double)(long)increment;
            else if (increment is float)
                return (double)(float)increment;
            else if (increment is double)
                return (double)increment;
            else
                return null;
        }

        /// <summary>
        /// Returns null when the amount is not a supported numeric type, so the caller can keep its
        /// old value.
        /// </summary>
        public static double? Increment(double value, object amount, double minValue, double maxValue, bool clamp)
        {
            var incr = ProcessIncrement(amount);

            if (incr == null)
                return null;

            value += incr.Value;

            if (minValue < maxValue)
            {
                if (value < minValue)
                {
                    // Below the range, clamping assigns minValue and falls through to the final
                    // return, which gives the same result as returning it here.
                    if (clamp)
                        value = minValue;
                    else
                        return null;
                }
                else if (value > maxValue)
                {
                    if (clamp)
                        return maxValue;
                    else
                        return null;
                }
            }

            return value;
        }

        /// <summary>
        /// Mirrors Increment but subtracts; e.g. 1 minus 5 with range 0 to 10 gives 0 when clamped
        /// and null otherwise.
        /// </summary>
        public static double? Decrement(double value, object amount, double minValue, double maxValue, bool clamp)
        {
            var incr = ProcessIncrement(amount);

            if (incr == null)
                return null;

            value -= incr.Value;

            if (minValue < maxValue)
            {
                if (value < minValue)
                {
                    if (clamp)
                        return minValue;
                    else
                        return null;
                }
                else if (value > maxValue)
                {
                    if (clamp)
                        return maxValue;
                    else
                        return null;
                }
            }

            return value;
        }

    }


}
