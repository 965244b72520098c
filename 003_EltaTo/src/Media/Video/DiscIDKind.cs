using System;

namespace EltaTo.Media.Video
{
    /// <summary>
    /// Enumerates the different DiscID types
    /// </summary>
    public enum DiscIDKind
    {
        /// <summary>
        /// Used as value in Enum by default if not set explicitly.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Microsoft's DVD DiscID.
        /// </summary>
        MicrosoftID = 1,

        /// <summary>
        /// Fusion-ID v1.
        /// </summary>
        FusionIDv1 = 2,

        /// <summary>
        /// Fusion-ID v2.
        /// </summary>
        FusionIDv2 = 3,

        /// <summary>
        /// Fusion-ID v3.
        /// </summary>
        FusionIDv3 = 4,

        /// <summary>
        /// Fusion-ID v3-ISO.
        /// </summary>
        FusionIDv3ISO = 5,

        /// <summary>
        /// UPC definition.
        /// </summary>
        UPC = 101,

        /// <summary>
        /// EAN definition.
        /// </summary>
        EAN = 102,

        /// <summary>
        /// CRC32, primarily used for identifying Music Media.
        /// </summary>
        CRC32 = 103,

        /// <summary>
        /// ASIN (Amazon Standard Identification Number) definition.
        /// </summary>
        ASIN = 104
    }
}
