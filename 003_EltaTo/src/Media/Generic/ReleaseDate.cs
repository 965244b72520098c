/*
 * Holds a release date whose year, month and day are each optional, with 0 meaning that part is
 * not known. Strings are split on slash, backslash or dash and passed part by part through the
 * same range-checked setters that the constructors and the data-contract serializer use, so every
 * way in obeys the same limits. ToString writes the known parts as yyyy, yyyy-MM or yyyy-MM-dd,
 * and GetHashCode is built on that text. Equality and ordering compare year, then month, then day;
 * a missing part counts as 0 and so sorts before any known value.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace EltaTo.Media.Generic {
[DataContract(Name = "ReleaseDate", Namespace = "http://www.vendor.example/draderex/2012")]
public class ReleaseDate: IComparable<ReleaseDate> {
    /// <summary>
    /// Backing fields for the three parts; each starts at 0, which the rest of the class reads as
    /// "not given", and is changed only through its property setter.
    /// </summary>
    private int _year;
    private int _month;
    private int _day;

    /// <summary>
    /// Accepts 0 to 2999; any other value is ignored without error and the previous year is kept,
    /// so a bad assignment never throws.
    /// </summary>
    [DataMember] public int Year {
        get { return _year; }
        set {
            if ((_year != value) && (value >= 0) && (value < 3000)) {
                _year = value;
            }
        }
    }

    /// <summary>
    /// Sets the year from text; text that does not parse as an integer leaves the year unchanged,
    /// and parsed values still go through the Year range check.
    /// </summary>
    private void SetYear(string aYear) {
        int lValue = 0;

        if (Int32.TryParse(aYear.Trim(), out lValue)) {
            Year = lValue;
        }
    }

    /// <summary>
    /// Accepts 0 to 12 and ignores anything else. Whenever the month ends up 0, even after a
    /// rejected value such as 14, the day is cleared, so a day is never kept without a month.
    /// </summary>
    [DataMember] public int Month {
        get { return _month; }
        set {
            if ((_month != value) && (value >= 0) && (value <= 12)) {
                _month = value;
            }

            if (_month == 0) {
                Day = 0;
            }
        }
    }

    /// <summary>
    /// Same pattern as SetYear: unparsable text is skipped, and parsed values are filtered by the
    /// Month setter.
    /// </summary>
    private void SetMonth(string aMonth) {
        int lValue = 0;

        if (Int32.TryParse(aMonth.Trim(), out lValue)) {
            Month = lValue;
        }
    }

    /// <summary>
    /// Accepts 0 to 31 without checking it against the month, so 2010-02-31 is stored as given;
    /// ToPrettyString is where such a day falls back to month-only output.
    /// </summary>
    [DataMember] public int Day {
        get { return _day; }
        set {
            if ((_day != value) && (value >= 0) && (value <= 31)) {
                _day = value;
            }
        }
    }

    /// <summary>
    /// Same pattern as SetYear, filtered by the Day setter.
    /// </summary>
    private void SetDay(string aDay) {
        int lValue = 0;

        if (Int32.TryParse(aDay.Trim(), out lValue)) {
            Day = lValue;
        }
    }

    /// <summary>
    /// Day is assigned before Month on purpose: if the month is 0 the Month setter then clears the
    /// day. For example, (2010, 0, 5) stores Day 5, then Month 0 resets it, giving just the year
    /// 2010.
    /// </summary>
    public ReleaseDate(int aYear = 0, int aMonth = 0, int aDay = 0) {
        Day = aDay;
        Month = aMonth;
        Year = aYear;
    }

    /// <summary>
    /// Builds the date from text; a null string leaves every part at 0, which IsValid reports as
    /// not valid.
    /// </summary>
    public ReleaseDate(string aDate) {
        Parse(aDate);
    }

    /// <summary>
    /// Copies the three parts through the setters; a null source gives an all-zero date rather than
    /// an exception.
    /// </summary>
    public ReleaseDate(ReleaseDate aReleaseDate) {
        if (aReleaseDate != null) {
            Year = aReleaseDate.Year;
            Month = aReleaseDate.Month;
            Day = aReleaseDate.Day;
        }
    }

    /// <summary>
    /// Splits the trimmed text and assigns the year, month and day from the first three pieces in
    /// that order, so the month rule in the Month setter runs before the day is set, and the day is
    /// set only when a month is known. Extra pieces
    /// are ignored, and a piece that is not a number leaves its part at 0.
    /// </summary>
    private void Parse(string aDate) {
        if (aDate == null) {
            return;
        }

        // The character class matches a backslash, a slash or a dash, so "2010/4/26", "2010\4\26"
        // and "2010-4-26" all give the pieces "2010", "4" and "26".
        var lParts = Regex.Split(aDate.Trim(), @"[\\/-]");

        if (lParts.Length > 0) {
            SetYear(lParts[0]);
        }

        if (lParts.Length > 1) {
            SetMonth(lParts[1]);
        }

        if ((lParts.Length > 2) && (Month > 0)) {
            SetDay(lParts[2]);
        }
    }

    /// <summary>
    /// Writes the known parts, stopping at the first part that is 0. For example, (2010, 4, 26)
    /// gives "2010-04-26", (2009, 12, 0) gives "2009-12", and a year of 0 gives "Invalid".
    /// </summary>
    public override string ToString() {
        if (!IsValid()) {
            return "Invalid";
        }

        string lTemp = "";

        if (Year <= 0) {
            return lTemp;
        }

        // d4 pads the year to four digits, so year 800 becomes "0800"; d2 below pads the month and
        // day in the same way.
        lTemp += String.Format("{0:d4}", Year);

        if (Month <= 0) {
            return lTemp;
        }

        lTemp += String.Format("-{0:d2}", Month);

        if (Day <= 0) {
            return lTemp;
        }

        lTemp += String.Format("-{0:d2}", Day);

        return lTemp;
    }

    /// <summary>
    /// Tries the full date, then the year and month with day 1, then the year alone, moving down
    /// one level whenever the DateTime constructor throws on a part that is 0 or out of range. For
    /// example, (2010, 10, 0) gives "October 2010" with the default formats, (2010, 2, 30) falls
    /// back the same way, and year 0 gives "Unknown". Month names follow the current culture.
    /// </summary>
    public string ToPrettyString(string ymdFormat = "MMM, d yyyy", string ymFormat = "MMMM yyyy",
        string yFormat = "yyyy") {
        DateTime lDateTime;

        try {
            lDateTime = new DateTime(Year, Month, Day);
            return lDateTime.ToString(ymdFormat);
        } catch (Exception) {
            try {
                lDateTime = new DateTime(Year, Month, 1);
                return lDateTime.ToString(ymFormat);
            } catch (Exception) {
                try {
                    lDateTime = new DateTime(Year, 1, 1);
                    return lDateTime.ToString(yFormat);
                } catch (Exception) {
                    return "Unknown";
                }
            }
        }
    }

    /// <summary>
    /// Only the year decides validity, so a date with a year but no month or day is still valid.
    /// </summary>
    public bool IsValid() {
        return (Year > 0);
    }

    /// <summary>
    /// True only when all three parts are known.
    /// </summary>
    public bool IsComplete() {
        return ((Year > 0) && (Month > 0) && (Day > 0));
    }

    /// <summary>
    /// Value equality on all three fields; it gives the same result as the == operator for non-null
    /// arguments.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }

        if (!(obj is ReleaseDate)) return false;
        var lOther = (ReleaseDate) obj;

        if (lOther.Year != Year) {
            return false;
        }

        if (lOther.Month != Month) {
            return false;
        }

        if (lOther.Day != Day) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Objects that are equal have equal fields and so produce the same ToString text, which keeps
    /// this consistent with Equals; every date with year 0 hashes as "Invalid".
    /// </summary>
    public override int GetHashCode() {
        return ToString().GetHashCode();
    }

    /// <summary>
    /// Explicit implementation, so it is reached only through IComparable&lt;ReleaseDate&gt;, for
    /// example by a default-comparer sort. It orders by year, then month, then day, so "2010" sorts
    /// before "2010-01". A null argument compares as equal.
    /// </summary>
    int IComparable<ReleaseDate>.CompareTo(ReleaseDate other) {
        if (other == null) {
            return 0;
        }

        if (other.Year == Year) {
            if (other.Month == Month) {
                if (other.Day == Day) {
                    return 0;
                }

                if (Day > other.Day) {
                    return 1;
                }

                if (Day < other.Day) {
                    return -1;
                }
            } else {
                if (Month > other.Month) {
                    return 1;
                }

                if (Month < other.Month) {
                    return -1;
                }
            }
        } else {
            if (Year > other.Year) {
                return 1;
            }

            if (Year < other.Year) {
                return -1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Uses the same year, month, day order as CompareTo, but a null counts as lower than any date,
    /// so a non-null date is greater than null and null is never greater. The null tests here call
    /// the overloaded ==, which handles null itself.
    /// </summary>
    public static bool operator >(ReleaseDate rd1, ReleaseDate rd2) {
        if ((rd1 == null) && (rd2 == null)) {
            return false;
        }

        if ((rd1 == null) && (rd2 != null)) {
            return false;
        }

        if ((rd1 != null) && (rd2 == null)) {
            return true;
        }

        // Month is compared only when the years match, and day only when the months match too, so
        // (2010, 5, 30) is not greater than (2010, 10, 1).
        if (rd1.Year == rd2.Year) {
            if (rd1.Month == rd2.Month) {
                if (rd1.Day > rd2.Day) {
                    return true;
                }
            } else {
                if (rd1.Month > rd2.Month) {
                    return true;
                }
            }
        } else {
            if (rd1.Year > rd2.Year) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Mirror of the &gt; operator: null is less than any non-null date, and two nulls are neither
    /// less nor greater.
    /// </summary>
    public static bool operator <(ReleaseDate rd1, ReleaseDate rd2) {
        if ((rd1 == null) && (rd2 == null)) {
            return false;
        }

        if ((rd1 == null) && (rd2 != null)) {
            return true;
        }

        if ((rd1 != null) && (rd2 == null)) {
            return false;
        }

        if (rd1.Year == rd2.Year) {
            if (rd1.Month == rd2.Month) {
                if (rd1.Day < rd2.Day) {
                    return true;
                }
            } else {
                if (rd1.Month < rd2.Month) {
                    return true;
                }
            }
        } else {
            if (rd1.Year < rd2.Year) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The casts to object force reference null checks; without them each null test would call this
    /// operator again and recurse without end.
    /// </summary>
    public static bool operator ==(ReleaseDate rd1, ReleaseDate rd2) {
        if (((object) rd1 == null) && ((object) rd2 == null)) {
            return true;
        }

        if (((object) rd1 == null) && ((object) rd2 != null)) {
            return false;
        }

        if (((object) rd1 != null) && ((object) rd2 == null)) {
            return false;
        }

        if ((rd1.Year == rd2.Year) && (rd1.Month == rd2.Month) && (rd1.Day == rd2.Day)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Exact negation of ==, with the same casts to object for the null checks.
    /// </summary>
    public static bool operator !=(ReleaseDate rd1, ReleaseDate rd2) {
        if (((object) rd1 == null) && ((object) rd2 == null)) {
            return false;
        }

        if (((object) rd1 == null) && ((object) rd2 != null)) {
            return true;
        }

        if (((object) rd1 != null) && ((object) rd2 == null)) {
            return true;
        }

        if ((rd1.Year != rd2.Year) || (rd1.Month != rd2.Month) || (rd1.Day != rd2.Day)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Prints sample parses, hash codes, validity flags and comparison results to the console,
    /// showing that different separators give equal dates and how partial dates order.
    /// </summary>
    public static void Test() {
        // Prints "2010-04-26"; the month is padded by ToString.
        var lRD = new ReleaseDate("2010/4/26");
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.GetHashCode());
        Console.WriteLine("");

        lRD = new ReleaseDate("2010\\4\\16");
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.GetHashCode());
        Console.WriteLine("");

        lRD = new ReleaseDate("2010-10-1");
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.GetHashCode());
        Console.WriteLine("");

        // Prints "Invalid", False, False: an all-zero date has no year.
        lRD = new ReleaseDate(0, 0, 0);
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.IsValid());
        Console.WriteLine(lRD.IsComplete());

        lRD = new ReleaseDate(2010, 0, 0);
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.IsValid());
        Console.WriteLine(lRD.IsComplete());

        lRD = new ReleaseDate(2009, 12, 0);
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.IsValid());
        Console.WriteLine(lRD.IsComplete());

        lRD = new ReleaseDate(2008, 12, 16);
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.IsValid());
        Console.WriteLine(lRD.IsComplete());

        // The Month setter rejects 14, so the month stays 0 and the day is cleared; this prints
        // "2009", True, False.
        lRD = new ReleaseDate(2009, 14, 0);
        Console.WriteLine(lRD.ToString());
        Console.WriteLine(lRD.IsValid());
        Console.WriteLine(lRD.IsComplete());

        // Slash and dash forms parse to the same parts, so both Equals and == report "Equals".
        ReleaseDate lRD1 = new ReleaseDate("2010/10/10");
        Console.WriteLine(lRD1.ToString());
        ReleaseDate lRD2 = new ReleaseDate("2010-10-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10/15");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10-15");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        // "2010-05" against "2010-10": the months differ, so both checks print "NOT Equals".
        lRD1 = new ReleaseDate("2010/5");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-5");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2005");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2005");
        Console.WriteLine(lRD2.ToString());
        if (lRD1.Equals(lRD2)) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }

        if (lRD1 == lRD2) {
            Console.WriteLine("Equals");
        } else {
            Console.WriteLine("NOT Equals");
        }
        Console.WriteLine("");

        // Neither > nor < holds for identical parts, so the else branch prints "Equals".
        lRD1 = new ReleaseDate("2010/10/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10-5");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/10/5");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        // Same year, and month 10 is above month 5, so this prints "Greater Than" without looking
        // at the day.
        lRD1 = new ReleaseDate("2010/10");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-5");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2010/5");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010-10");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        // Only the years are known; 2010 is below 2015, so this prints "Less Than".
        lRD1 = new ReleaseDate("2010");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2015");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");

        lRD1 = new ReleaseDate("2015");
        Console.WriteLine(lRD1.ToString());
        lRD2 = new ReleaseDate("2010");
        Console.WriteLine(lRD2.ToString());
        if (lRD1 > lRD2) {
            Console.WriteLine("Greater Than");
        } else if (lRD1 < lRD2) {
            Console.WriteLine("Less Than");
        } else {
            Console.WriteLine("Equals");
        }
        Console.WriteLine("");
    }
}

}
