/*
 * Converts ParticipantKind values to and from text and integers. It accepts several spellings of
 * executive producer and falls back to Unknown where no match is found.
 */
using System;
using Alvotor.Utilities.Extensions;

namespace EltaTo.Media.Generic
{
  public static class ParticipantKindHelper
  {
    // ============================================
    // Parse
    public static ParticipantKind Parse(string participantKind)
    {
      // The input is upper-cased and trimmed first, so "  Exec. Producer" matches. A null input
      // throws here.
      switch (participantKind.ToUpper().Trim())
      {
        case "ACTOR": return ParticipantKind.Actor;
        case "DIRECTOR": return ParticipantKind.Director;
        case "PRODUCER": return ParticipantKind.Producer;
        case "EXECUTIVEPRODUCER": return ParticipantKind.ExecutiveProducer;
        case "EXECUTIVE PRODUCER": return ParticipantKind.ExecutiveProducer;
        case "EXECPRODUCER": return ParticipantKind.ExecutiveProducer;
        case "EXEC. PRODUCER": return ParticipantKind.ExecutiveProducer;
        case "EXEC PRODUCER": return ParticipantKind.ExecutiveProducer;
        case "CREATOR": return ParticipantKind.Creator;
        case "WRITER": return ParticipantKind.Writer;
        case "ARTIST": return ParticipantKind.Artist;
        // Any other text goes to the TryParse extension with Unknown as the default and true as
        // the last flag.
        default: return participantKind.TryParse<ParticipantKind>(ParticipantKind.Unknown, true);
      }
    }
    public static ParticipantKind Parse(int participantKind)
    {
      // Integers not declared in the enum map to Unknown instead of producing an undeclared enum
      // value.
      if (Enum.IsDefined(typeof(ParticipantKind), participantKind))
        return (ParticipantKind)participantKind;
      else
        return ParticipantKind.Unknown;
    }

    // ============================================
    // ToInt
    public static int ToInteger(ParticipantKind participantKind)
    {
      return (int)participantKind;
    }

    // ============================================
    // ToString
    public static new String ToString(ParticipantKind participantKind)
    {
      // Enum.GetName returns null for a value not declared in the enum.
      return Enum.GetName(typeof(ParticipantKind), participantKind);
    }
    public static String ToPrettyString(ParticipantKind participantKind)
    {
      switch (participantKind)
      {
        case ParticipantKind.Actor: return "Actor";
        case ParticipantKind.Director: return "Director";
        case ParticipantKind.Producer: return "Producer";
        // Only this case differs from the member's own name, and the default falls back to that
        // name.
        case ParticipantKind.ExecutiveProducer: return "Exec. Producer";
        case ParticipantKind.Creator: return "Creator";
        case ParticipantKind.Writer: return "Writer";
        case ParticipantKind.Artist: return "Artist";
        default: return Enum.GetName(typeof(ParticipantKind), participantKind);
      }
    }

    // ============================================
    // Tests
    public static void Test()
    {
      // Writes sample conversions to the console, one for text input and one for integer input.
      ParticipantKind test = ParticipantKind.Unknown;

      test = ParticipantKindHelper.Parse("actor");
      Console.WriteLine("{0}", ToInteger(test));
      Console.WriteLine("{0}", ToString(test));
      Console.WriteLine("");

      test = ParticipantKindHelper.Parse(3);
      Console.WriteLine("{0}", ToInteger(test));
      Console.WriteLine("{0}", ToString(test));
      Console.WriteLine("");
    }
  }
}
