/*
 * Which dimensions are present: Two (0), Three (1), or both (2).
 */
namespace EltaTo.IWS.VideoMetadata
{
   public enum DimensionsPresent
   {
      Two,
      Three,
      TwoAndThree
   }
}
