/*
 * Data-contract enum serialized as OMSOEMID, with three members holding implicit values 0 to 2.
 */
using System.Runtime.Serialization;

namespace EltaTo.IWS.Licensing
{
   [DataContract (Name = "OMSOEMID", Namespace = "http://www.alvotor.com/draderex/2012")]
   public enum OMS_OEMID
   {
      [EnumMember]
      PririTia,
      [EnumMember]
      Definitive,
      [EnumMember]
      Beltetra
   }
}
