/*
 * Data-contract enum of OMS models, serialized under the OMSModel contract name, with EnumMember
 * on each member so WCF can carry it. Unknown is 0, the enum's default value.
 */
using System.Runtime.Serialization;

namespace EltaTo.IWS.Licensing
{
   [DataContract (Name = "OMSModel", Namespace = "http://www.alvotor.com/draderex/2012")]
   public enum OMSModel
   {
      [EnumMember]
      Unknown = 0,
      [EnumMember]
      OMS1,
      [EnumMember]
      OMS2,
      [EnumMember]
      OMS3,
      [EnumMember]
      OMS0,
      [EnumMember]
      OMS0_W,
      [EnumMember]
      OMS0_A,
      [EnumMember]
      OMS0_WA,
      [EnumMember]
      OMP,
      [EnumMember]
      OMP_W,
      [EnumMember]
      OMP_A,
      [EnumMember]
      OMP_WA,
      [EnumMember]
      SIGNATURE,
      [EnumMember]
      ELITE,
      [EnumMember]
      OWP_2,
      [EnumMember]
      WA_50,
      [EnumMember]
      OBS,
      /// <summary>
      /// PFS is pinned to 20, so 17 to 19 are unused and Solo through Duet_Plus take 21 to 26.
      /// </summary>
      [EnumMember]
      PFS = 20,
      [EnumMember]
      Solo,
      [EnumMember]
      Duet,
      [EnumMember]
      Quartet,
      [EnumMember]
      AMP,
      [EnumMember]
      PFS2,
      [EnumMember]
      Duet_Plus
   }
}
