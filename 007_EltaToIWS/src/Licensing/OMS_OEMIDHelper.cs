/*
 * Converts OMS_OEMID values to and from their names, parsing without regard to case and passing
 * PririTia as the default.
 */
using System;
using Alvotor.Utilities.Extensions;

namespace EltaTo.IWS.Licensing
{
    public static class OMS_OEMIDHelper
    {

        public static OMS_OEMID Parse(string oemId)
        {
            return oemId.TryParse<OMS_OEMID>(defaultValue: OMS_OEMID.PririTia, ignoreCase: true);
        }

        public static string ToString(OMS_OEMID oemId)
        {
            // Enum.GetName returns null when oemId matches no declared member.
            return Enum.GetName(typeof(OMS_OEMID), oemId);
        }
    }
}
