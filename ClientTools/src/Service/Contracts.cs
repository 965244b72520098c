using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.Storage;

namespace EltaTo.DRADEREX.ClientTools.Service
{
    public static class ServiceNames
    {
        public const string NS = "http://www.vendor.example/draderex/2012/services";
        public const string SIGN_IN = "MgrSignIn";
        public const string VIDEO_BROWSER = "VideoBrowser";
        public const string VIDEO_EDITOR = "VideoEditor";
        public const string STORAGE = "Storage";
    }

    /// <summary>The signed-in user, sent with every call; the server refuses a call whose user it doesn't know.</summary>
    [DataContract(Namespace = ServiceNames.NS)]
    public class Credentials
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
    }

    /// <summary>Categories, genres and participants: the names every program may carry.</summary>
    public enum CGPKind { Category, Genre, Participant }

    /// <summary>A page of category, genre or participant names (participants encoded "Last;Suffix;First;Middle").</summary>
    [DataContract(Namespace = ServiceNames.NS)]
    public class NamePage
    {
        [DataMember] public List<string> Names { get; set; }
        [DataMember] public int Total { get; set; }
    }

    /// <summary>What a list of series, mediums or programs is filtered and sorted by.</summary>
    [DataContract(Namespace = ServiceNames.NS)]
    public class VideoQuery
    {
        /// <summary>VSeries, VMedium or VProgram.</summary>
        [DataMember] public string ItemType { get; set; }
        [DataMember] public int Offset { get; set; }
        /// <summary>-1 = all from Offset on.</summary>
        [DataMember] public int Count { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public string Genre { get; set; }
        /// <summary>Participant names (encoded); each matches a participant of any kind unless ParticipantKinds names one.</summary>
        [DataMember] public List<string> ParticipantNames { get; set; }
        [DataMember] public List<ParticipantKind> ParticipantKinds { get; set; }
        [DataMember] public List<string> SearchTerms { get; set; }
        [DataMember] public Guid MediumGuid { get; set; }
        [DataMember] public Guid SeriesGuid { get; set; }
        /// <summary>Null = no parental ceiling.</summary>
        [DataMember] public AudienceRating? RatingCeiling { get; set; }
        [DataMember] public string SortByField { get; set; }
        [DataMember] public bool Ascending { get; set; }
        /// <summary>Include hidden and expired items too.</summary>
        [DataMember] public bool All { get; set; }
    }

    [DataContract(Namespace = ServiceNames.NS)]
    [KnownType(typeof(VSeries)), KnownType(typeof(VMedium)), KnownType(typeof(VProgram))]
    public class VideoPage
    {
        [DataMember] public List<MediaItem> Items { get; set; }
        [DataMember] public int Total { get; set; }
    }

    /// <summary>
    /// The fields an add or edit sets on a series, medium or program; a null field is left unchanged
    /// (an add starts from the type's defaults). New art travels as its bytes, named by ArtMD5.
    /// </summary>
    [DataContract(Namespace = ServiceNames.NS)]
    public class VideoChanges
    {
        [DataMember] public string ArtMD5 { get; set; }
        [DataMember] public byte[] Art { get; set; }
        [DataMember] public DateTime? Expires { get; set; }
        [DataMember] public bool? Visible { get; set; }
        [DataMember] public bool? AllowDelete { get; set; }
        [DataMember] public bool? AllowRefresh { get; set; }
        [DataMember] public long? VdbID { get; set; }
        [DataMember] public string TitleSort { get; set; }
        [DataMember] public string TitleDisplay { get; set; }
        [DataMember] public string TitleCutName { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string DescriptionSource { get; set; }
        [DataMember] public MediumKind? MediumKind { get; set; }
        [DataMember] public string RegionIDs { get; set; }
        [DataMember] public int? DiscNumber { get; set; }
        [DataMember] public string DiscSide { get; set; }
        [DataMember] public int? DiscCount { get; set; }
        [DataMember] public AspectRatio? DiscAspectRatio { get; set; }
        [DataMember] public AspectRatio? VideoAspectRatio { get; set; }
        [DataMember] public AudienceRating? AudienceRating { get; set; }
        [DataMember] public AudienceRating? AudienceRatingUser { get; set; }
        [DataMember] public ReleaseDate ReleaseDate { get; set; }
        [DataMember] public int? RunningTime { get; set; }
        [DataMember] public bool? ThreeD { get; set; }
        [DataMember] public double? Season { get; set; }
        [DataMember] public double? Episode { get; set; }
        [DataMember] public int? StarRating { get; set; }
        [DataMember] public DateTime? LastPlayedOn { get; set; }
        [DataMember] public string Studio { get; set; }
        [DataMember] public string Plot { get; set; }
        [DataMember] public string PlotSummary { get; set; }
        [DataMember] public string PlotSummarySource { get; set; }
        [DataMember] public string Review { get; set; }
        [DataMember] public bool? Bonus { get; set; }
        [DataMember] public ZoomMode? ZoomMode { get; set; }
        [DataMember] public int? ZoomLevel { get; set; }
        [DataMember] public VBookmarkSet Bookmarks { get; set; }
        [DataMember] public List<CategoryInSomething> Categories { get; set; }
        [DataMember] public List<GenreInSomething> Genres { get; set; }
        [DataMember] public List<ParticipantInSomething> Participants { get; set; }
        /// <summary>Guid.Empty = no series.</summary>
        [DataMember] public Guid? Series { get; set; }
    }

    /// <summary>Lists and single items of the video library.</summary>
    [ServiceContract(Namespace = ServiceNames.NS)]
    [ServiceKnownType(typeof(VSeries)), ServiceKnownType(typeof(VMedium)), ServiceKnownType(typeof(VProgram))]
    public interface IVideoBrowserContract
    {
        [OperationContract]
        NamePage ListNames(Credentials credentials, CGPKind kind, int offset, int count);

        [OperationContract]
        VideoPage ListVideos(Credentials credentials, VideoQuery query);

        /// <summary>A fault when no item of that type has the Guid.</summary>
        [OperationContract]
        MediaItem FetchVideo(Credentials credentials, string itemType, Guid guid);
    }

    /// <summary>Changes to the video library; each sends the matching SNEBS event.</summary>
    [ServiceContract(Namespace = ServiceNames.NS)]
    [ServiceKnownType(typeof(VSeries)), ServiceKnownType(typeof(VMedium)), ServiceKnownType(typeof(VProgram))]
    public interface IVideoEditorContract
    {
        /// <summary>Adds a series, or a program to the medium mediumGuid; returns the new item.</summary>
        [OperationContract]
        MediaItem AddVideo(Credentials credentials, string itemType, Guid mediumGuid, VideoChanges changes);

        /// <summary>Applies the non-null fields to every item; returns the last item saved.</summary>
        [OperationContract]
        MediaItem EditVideos(Credentials credentials, string itemType, List<Guid> guids, VideoChanges changes);

        /// <summary>Deleting a medium's last program deletes the medium.</summary>
        [OperationContract]
        void DeleteVideo(Credentials credentials, string itemType, Guid guid);

        /// <summary>Moves every movie (season 0) of the series into a series of its own.</summary>
        [OperationContract]
        void ExpandSeries(Credentials credentials, Guid seriesGuid, bool moviesOnly);

        /// <summary>Gives each program a series of its own.</summary>
        [OperationContract]
        void ExpandPrograms(Credentials credentials, List<Guid> programGuids);

        [OperationContract]
        void RenameName(Credentials credentials, CGPKind kind, string oldName, string newName);

        [OperationContract]
        void DeleteName(Credentials credentials, CGPKind kind, string name);

        /// <summary>Refreshes a medium's metadata from the Internet; guid names the medium, or one of its programs.</summary>
        [OperationContract]
        void RefreshMedium(Credentials credentials, Guid guid, bool viaProgram);
    }

    /// <summary>Storage locations and cover art.</summary>
    [ServiceContract(Namespace = ServiceNames.NS)]
    public interface IStorageContract
    {
        [OperationContract]
        StorageLocationReport GetStorageReport(Credentials credentials);

        /// <summary>Deletes the temporary "$$" files and folders in every storage location.</summary>
        [OperationContract]
        void CleanAllStorage(Credentials credentials);

        /// <summary>The art's bytes, scaled to height x width (0 x 0 = as stored); a fault when unknown.</summary>
        [OperationContract]
        byte[] GetCoverArt(Credentials credentials, string md5, MediaKind kind, int height, int width);
    }
}
