/*
 * License states with fixed integers, from Unparsable (0) to IncorrectHardware (5).
 */
namespace EltaTo.IWS.Licensing
{
   public enum LicenseCondition
   {
      Unparsable = 0,
      OK = 1,
      Disabled = 2,
      ExpiredByServer = 3,
      ExpiredByAgent = 4,
      IncorrectHardware = 5
   }
}
