/*
 * Two DateTime comparers for sorting expiration dates, one ascending and one descending. Both
 * treat DateTime.MinValue as "no date" and place it after every real date.
 */
using System;
using System.Collections.Generic;

namespace EltaTo.Media.Comparers
{
  /// <summary>
  /// Comparateur de date(expiration) croissante
  /// utilisation: List&lt;DateTime&gt;.Sort(new CompareExpirationAscending());
  /// </summary>
  public class CompareExpirationAscending : IComparer<DateTime>
  {
    public int Compare(DateTime x, DateTime y)
    {
      // When both values are MinValue, neither check fires and CompareTo returns 0. Example:
      // MinValue, b, a with a < b sorts to a, b, MinValue.
      if ((x == DateTime.MinValue)
      &&  (y != DateTime.MinValue))
        return 1;

      if ((x != DateTime.MinValue)
      &&  (y == DateTime.MinValue))
        return -1;

      return x.CompareTo(y);
    }
  }

  /// <summary>
  /// Comparateur de date(expiration) décroissante
  /// utilisation: List&lt;DateTime&gt;.Sort(new CompareExpirationDescending());
  /// </summary>
  public class CompareExpirationDescending : IComparer<DateTime>
  {
    public int Compare(DateTime x, DateTime y)
    {
      if ((x == DateTime.MinValue)
      &&  (y != DateTime.MinValue))
        return 1;

      if ((x != DateTime.MinValue)
      &&  (y == DateTime.MinValue))
        return -1;

      // Swapping the operands reverses real dates, but the MinValue checks above are not swapped,
      // so MinValue still sorts last: MinValue, a, b gives b, a, MinValue.
      return y.CompareTo(x);
    }
  }
}
