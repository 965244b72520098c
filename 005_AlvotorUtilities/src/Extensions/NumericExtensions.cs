/*
 * Division helpers for each built-in numeric type. When the divisor is zero they return a
 * caller-chosen fallback, which is zero unless given, instead of throwing or yielding infinity or
 * NaN.
 */
namespace Alvotor.Utilities.Extensions
{
    public static class NumericExtensions
    {
        public static int SafeDivide(this int source, int divisor, int defaultValue = 0)
        {
            if (divisor == 0)
                return defaultValue;

            // Integer division truncates toward zero, so 7.SafeDivide(2) is 3 and -7.SafeDivide(2)
            // is -3.
            return (source / divisor);
        }


        public static uint SafeDivide(this uint source, uint divisor, uint defaultValue = 0u)
        {
            if (divisor == 0u)
                return defaultValue;

            return (source / divisor);
        }


        public static long SafeDivide(this long source, long divisor, long defaultValue = 0)
        {
            if (divisor == 0L)
                return defaultValue;

            return (source / divisor);
        }


        public static ulong SafeDivide(this ulong source, ulong divisor, ulong defaultValue = 0UL)
        {
            if (divisor == 0UL)
                return defaultValue;

            return (source / divisor);
        }


        public static float SafeDivide(this float source, float divisor, float defaultValue = 0.0f)
        {
            // Negative zero compares equal to 0.0f, so it also takes the fallback; a NaN divisor
            // does not, and the result is NaN.
            if (divisor == 0.0f)
                return defaultValue;

            return (source / divisor);
        }


        public static double SafeDivide(this double source, double divisor, double defaultValue = 0.0d)
        {
            if (divisor == 0.0d)
                return defaultValue;

            return (source / divisor);
        }


        public static decimal SafeDivide(this decimal source, decimal divisor, decimal defaultValue = 0m)
        {
            // new decimal(0.0) equals any zero decimal, including zeros that carry a scale such as
            // 0.00m.
            if (divisor == new decimal(0.0))
                return defaultValue;

            return (source / divisor);
        }
    }
}
