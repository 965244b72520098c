/*
 * Stores a person's name as one string of the fields Last;Suffix;First;Middle and derives each
 * part and a display form from it. Names arrive either whole through Name, already split through
 * SetName, or as free text through DecodeFromString, which guesses the parts from the count of
 * words and falls back to storing the text unsplit. The part getters split the stored string again
 * on each read, so a name with no ';' reads back as Last only. Equality ignores letter case.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using Alvotor.Utilities.Extensions;

namespace EltaTo.Media.Generic
{
  [DataContract(Namespace = "http://www.alvotor.com/draderex/2012", Name = "Participant")]
  public class Participant : IComparable
  {
    private string _name = "";

    [DataMember]
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        // A null value becomes an empty name. Trimming happens before the 150-character cut, so a
        // long name keeps its leading text.
        if (value == null)
          _name = "";
        else
          _name = value.Trim();

        if (_name.Length > 150)
          _name = _name.Substring(0, 150);
      }
    }

    /// <summary>
    /// Each part is trimmed before use, so none may be null. A packed name longer than 150
    /// characters is cut by Name, and any field past the cut is lost.
    /// </summary>
    public void SetName(string First, string Middle, string Last, string Suffix)
    {
      // The field order must stay in line with the indexes the getters read: 0 Last, 1 Suffix, 2
      // First, 3 Middle. A part that itself holds ';' reads back as more than one field.
      Name = Last.Trim() + ";" + Suffix.Trim() + ";" + First.Trim() + ";" + Middle.Trim();
    }

    /// <summary>
    /// empty if not defined
    /// </summary>
    public string First
    {
      get
      {
        string[] values = Regex.Split(_name, ";");
        if (values.Length >= 3)
          return values[2];
        else
          return "";
      }
    }
    /// <summary>
    /// empty if not defined
    /// </summary>
    public string Middle
    {
      get
      {
        string[] values = Regex.Split(_name, ";");
        if (values.Length >= 4)
          return values[3];
        else
          return "";
      }
    }
    /// <summary>
    /// empty if not defined
    /// </summary>
    public string Last
    {
      get
      {
        string[] values = Regex.Split(_name, ";");
        // Regex.Split always returns at least one element, so this branch always holds and an
        // unsplit name comes back whole here.
        if (values.Length >= 1)
          return values[0];
        else
          return "";
      }
    }
    /// <summary>
    /// empty if not defined
    /// </summary>
    public string Suffix
    {
      get
      {
        string[] values = Regex.Split(_name, ";");
        if (values.Length >= 2)
          return values[1];
        else
          return "";
      }
    }

    public string Display
    {
      get
      {
        // For "Doe;Jr;John;Q" the result is "John Q Doe, Jr". Without a first name the middle name
        // is dropped and the result starts with Last.
        var value = new StringBuilder();
        if (First != "")
        {
          value.Append(First);
          if (Middle != "")
            value.Append(" " + Middle);
          value.Append(" ");
        }
        value.Append(Last);
        if (Suffix != "")
          value.Append(", " + Suffix);

        return value.ToString();
      }
    }

    // ========================================================
    // Constructor
    public Participant(string name = "")
    {
      this.Name = name;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (!(obj is Participant))
        return false;

      Participant participant = (Participant)obj;
      // ToUpper makes the match case-insensitive over the whole stored string, and GetHashCode
      // hashes the same upper-cased form so equal objects hash alike.
      if (participant.Name.ToUpper() == this.Name.ToUpper())
        return true;
      else
        return false;
    }

    public override int GetHashCode()
    {
      return this.Name.ToUpper().GetHashCode();
    }

    // IComparable Entities
    public int CompareTo(object obj)
    {
      // A null or foreign object compares as equal instead of throwing.
      if (obj == null)
        return 0;

      // Optimize for slow cast exception
      if (!(obj is Participant))
        return 0;

      Participant participant = (Participant)obj; // will not throw exception
      // Unlike Equals, this comparison is case-sensitive, and with the stored layout it orders by
      // last name first.
      return this.Name.CompareTo(participant.Name);
    }

    public override string ToString()
    {
      return "Participant: " + this.Display;
    }

    public static string ToString(Participant[] participants)
    {
      if (participants == null)
        return "";

      StringBuilder value = new StringBuilder();
      int count = 0;
      foreach (var participant in participants)
      {
        count += 1;
        value.Append(participant.Display);

        // The separator goes between items only. An empty array gives "".
        if (count != participants.Count())
          value.Append(", ");
      }

      return value.ToString();
    }



    // ========================================================
    // Decoding From String
    private bool IsSuffix(string value)
    {
      // "Jr.," becomes "Jr" before the test. The non-short-circuit | evaluates every test, with
      // the same result as ||.
      string word = value.Trim().TrimEnd('.', ',');
      return word.Equals("jr", StringComparison.OrdinalIgnoreCase) |
             word.Equals("sr", StringComparison.OrdinalIgnoreCase) |
             word.Equals("ii", StringComparison.OrdinalIgnoreCase) |
             word.Equals("iii", StringComparison.OrdinalIgnoreCase) |
             word.Equals("iv", StringComparison.OrdinalIgnoreCase);
    }

    public void DecodeFromString(string fullName)
    {
      // We split
      char[] separator = new char[] { ' ' };
      // Runs of spaces give no empty pieces, so "  John   Doe " has two pieces. A null argument
      // throws here.
      string[] pieces = fullName.Split(separator, StringSplitOptions.RemoveEmptyEntries);
      switch (pieces.Length)
      {
        case 1: // One piece: "Last"
          this.SetName("", "", pieces[0], "");
          break;
        case 2: // Two pieces: "First" "Last"
          this.SetName(pieces[0], "", pieces[1], "");
          break;
        case 3: // Three pieces
          // "John Doe III" is read as first, last and suffix, and "John Quincy Doe" as first,
          // middle and last.
          if (this.IsSuffix(pieces[2]) == true) // "First" "Last" "Suffix"
            this.SetName(pieces[0], "", pieces[1], pieces[2]);
          else // "First" "Middle" "Last"
            this.SetName(pieces[0], pieces[1], pieces[2], "");
          break;
        case 4: // Four pieces
          if (this.IsSuffix(pieces[3]) == true) // "First" "Middle" "Last" "Suffix"
            this.SetName(pieces[0], pieces[1], pieces[2], pieces[3]);
          else // We can't decode it
            this.Name = fullName;
          break;
        default: // We can't decode it
          // An empty or all-space string has zero pieces and ends here, giving an empty Name.
          this.Name = fullName;
          break;
      }
    }
  }
}
