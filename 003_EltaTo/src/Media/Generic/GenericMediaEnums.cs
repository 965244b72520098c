using System.Collections.Generic;

namespace EltaTo.Media.Generic
{
    /// <summary>
    /// List of all Participant/Artist types.
    /// </summary>
    public enum ParticipantKind
    {
        Unknown,
        Actor,
        Director,
        Producer,
        ExecutiveProducer,
        Creator,
        Writer,
        Artist
    }

    /// <summary>
    /// Lists the different Audience Rating schemes.
    /// </summary>
    public enum AudienceRating
    {
        /// <summary>
        /// Indicates that the movie is not rated.
        /// </summary>
        NotRated = 0,

        /// <summary>
        /// MPAA's X (Films rated X are (supposedly) for adults only).
        /// </summary>
        X = 100,

        /// <summary>
        /// Indicated the movie is Unrated.
        /// </summary>
        Unrated = 400,

        /// <summary>
        /// MPAA's NC-17 (NC-17 is for adults only).
        /// </summary>
        NC17 = 1000,

        /// <summary>
        /// TV Parental Guidelines.
        /// </summary>
        TVMA = 2000,

        /// <summary>
        /// MPAA's R rating.
        /// </summary>
        R = 3000,

        /// <summary>
        /// TV Parental Guidelines.
        /// </summary>
        TV14 = 4000,

        /// <summary>
        /// MPAA's PG-13 rating.
        /// </summary>
        PG13 = 5000,

        /// <summary>
        /// MPAA's PG rating.
        /// </summary>
        PG = 6000,

        /// <summary>
        /// MPAA's G rating.
        /// </summary>
        G = 7000,

        /// <summary>
        /// TV Parental Guidelines.
        /// </summary>
        TVY7 = 8000,
        /// <summary>
        /// TV Parental Guidelines.
        /// </summary>
        TVY = 9000,

        // Added after the members above, which keep their numbers. The value places each one on
        // the same scale (lower is for an older audience).

        /// <summary>
        /// P (pre-school, for all ages).
        /// </summary>
        P = 9500,

        /// <summary>
        /// NA (rating not available).
        /// </summary>
        NA = 200,

        /// <summary>
        /// XXX (adults only, explicit).
        /// </summary>
        XXX = 20,

        /// <summary>
        /// Adult (adults only).
        /// </summary>
        Adult = 50
    }


    /// <summary>
    /// Specifies the different kinds of Zoom Mode.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// No zooming.
        /// </summary>
        None,

        /// <summary>
        /// Picture is zoomed to fit screen.
        /// </summary>
        BestFit,

        /// <summary>
        /// Picture is zoomed.
        /// </summary>
        Zoom,

        /// <summary>
        /// Picture is stretched to fill screen.
        /// </summary>
        Stretch
    }

    /// <summary>
    /// List all possible Aspect Ratios.
    /// </summary>
    public enum AspectRatio
    {
        Unknown = 0,

        Standard = 1,   // 4:3

        Widescreen = 2,     // 16:9

        ThirtyFiveMM = 3,   // 1.85:1

        Cinemascope = 4,    // 2.35:1

        Anamorphic = 5
    }

    /// <summary>
    /// Classifies the different kinds of Medium.
    /// </summary>
    public enum MediumKind
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Media File
        /// </summary>
        File,
        /// <summary>
        /// Compact Disc
        /// </summary>
        CD,
        /// <summary>
        /// Video Compact Disc
        /// </summary>
        VCD,
        /// <summary>
        /// Digital Versatile Disc, aka DVD
        /// </summary>
        DVD,
        /// <summary>
        /// Blu-Ray Disc
        /// </summary>
        BD,
        /// <summary>
        /// Blu-Ray 4K Disc
        /// </summary>
        BD4K,
        /// <summary>
        /// HD DVD
        /// </summary>
        HDDVD,
        /// <summary>
        /// Universal Media Disc
        /// </summary>
        UMD,
        /// <summary>
        /// VHS tape
        /// </summary>
        VHS
    }

    /// <summary>
    /// Describes the different kinds of media action.
    /// </summary>
    public enum MediaAction
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// New
        /// </summary>
        Added = 1,

        /// <summary>
        /// Modified
        /// </summary>
        Edited = 2,

        /// <summary>
        /// Deleted
        /// </summary>
        Removed = 3
    }

    /// <summary>
    /// Identifies the various Magic Categories, aka 3D, DVD, etc.
    /// </summary>
    public enum MagicCategory
    {
        /// <summary>
        /// Unknown or Normal.
        /// </summary>
        None = 0,

        /// <summary>
        /// 3D
        /// </summary>
        ThreeD = 1,

        /// <summary>
        /// DVD
        /// </summary>
        DVD = 2,

        /// <summary>
        /// Blu-Ray
        /// </summary>
        Bluray = 3,

        /// <summary>
        /// Blu-Ray-4K
        /// </summary>
        Bluray4K = 4
    }
}
