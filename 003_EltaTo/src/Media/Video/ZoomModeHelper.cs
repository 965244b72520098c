/*
 * Converts ZoomMode values to and from text and integers, using None as the fallback, and includes
 * a console test routine.
 */
using System;
using Alvotor.Utilities.Extensions;
using EltaTo.Media.Generic;

namespace EltaTo.Media.Video
{
  public static class ZoomModeHelper
  {
    // ============================================
    // Parse
    public static ZoomMode Parse(String zoomMode)
    {
      // The text is handled by the TryParse extension with None as the default and true as the
      // last flag.
      return zoomMode.TryParse(ZoomMode.None, true);
    }
    public static ZoomMode Parse(int zoomMode)
    {
      // Integers not declared in the enum become None.
      if (Enum.IsDefined(typeof(ZoomMode), zoomMode))
        return (ZoomMode)zoomMode;
      else
        return ZoomMode.None;
    }

    // ============================================
    // ToInt
    public static int ToInteger(ZoomMode mediumKind)
    {
      return (int)mediumKind;
    }

    // ============================================
    // ToString
    public static new String ToString(ZoomMode mediumKind)
    {
      // Enum.GetName returns null for an undeclared value.
      return Enum.GetName(typeof(ZoomMode), mediumKind);
    }

    // ============================================
    // Tests
    public static void Test()
    {
      // Prints the integer and name for one parse from text and one parse from an integer.
      ZoomMode test = ZoomMode.None;

      test = ZoomModeHelper.Parse("Zoom");
      Console.WriteLine("{0}", ToInteger(test));
      Console.WriteLine("{0}", ToString(test));
      Console.WriteLine("");

      test = ZoomModeHelper.Parse(2);
      Console.WriteLine("{0}", ToInteger(test));
      Console.WriteLine("{0}", ToString(test));
      Console.WriteLine("");
    }
  }
}
