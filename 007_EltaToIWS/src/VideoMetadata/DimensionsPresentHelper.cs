/*
 * Converts DimensionsPresent to and from strings and integers. Parsing falls back to Two when the
 * input matches nothing.
 */
using Alvotor.Utilities.Extensions;

namespace EltaTo.IWS.VideoMetadata
{
   public static class DimensionsPresentHelper
   {
      public static DimensionsPresent Parse (string dimensions)
      {
         // A null string throws here, because ToUpper is called on it.
         dimensions = dimensions.ToUpper ().Trim ();
         // Digits match anywhere in the text, so "2D/3D" gives TwoAndThree, "3d" gives Three, and
         // "12" gives Two.
         if ((dimensions.Contains ("2") == true) && (dimensions.Contains ("3") == true))
         {
            return DimensionsPresent.TwoAndThree;
         }
         else if (dimensions.Contains ("2") == true)
         {
            return DimensionsPresent.Two;
         }
         else if (dimensions.Contains ("3") == true)
         {
            return DimensionsPresent.Three;
         }
         else
         {
            // Text without either digit goes to the TryParse extension, with Two as its default.
            return dimensions.TryParse (DimensionsPresent.Two, true);
         }
      }

      public static string ToString (DimensionsPresent dimensions)
      {
         switch (dimensions)
         {
            case DimensionsPresent.Two: return "2D";
            case DimensionsPresent.Three: return "3D";
            case DimensionsPresent.TwoAndThree: return "2D/3D";
            // Reached only for integers cast to the enum outside 0 to 2.
            default: return "Unknown";
         }
      }

      public static DimensionsPresent Parse (int dimensions)
      {
         // Undefined integers map to Two: 1 gives Three, but 5 gives Two.
         return (System.Enum.IsDefined (typeof (DimensionsPresent), dimensions) == true) ?
                (DimensionsPresent)dimensions :
                DimensionsPresent.Two;
      }

      /// <summary>
      /// For 0 to 2 this undoes Parse(int).
      /// </summary>
      public static int ToInteger (DimensionsPresent dimensions)
      {
         return (int)dimensions;
      }
   }
}
