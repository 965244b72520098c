/*
 * Groups one VMedium with the programs and series that belong to it. It offers linear lookups by
 * Guid or VDBID, aggregate recomputation, a completeness check, XML export and ranking of bundles
 * against disc identifiers. The Programs and Series lists are created on first access and are
 * shared by the lookup, aggregate and export paths. The instance Write turns them into Guid-keyed
 * dictionaries for the static Write. The static Write walks the medium's own program Guids and
 * emits a program only when both the program and its series resolve.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using Alvotor.Utilities.Extensions;
using EltaTo.Media;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;

namespace EltaTo.Media.Video
{
    /// <summary>
    /// Members marked DataMember travel through the data contract serializer. Aggregate and the
    /// write-only Created are not marked, so they are not serialized and the aggregate must be
    /// rebuilt after loading.
    /// </summary>
    [DataContract(Name = "VMediumBundle", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class VMediumBundle
    {

        /// <summary>
        /// May be null. IsValid then reports false, and Write throws ArgumentNullException before
        /// creating any file.
        /// </summary>
        private VMedium _medium;

        [DataMember]
        public VMedium Medium
        {
            get
            {
                return _medium;
            }
            set
            {
                _medium = value;
            }
        }

        private List<VProgram> _programs;

        [DataMember]
        public List<VProgram> Programs
        {
            get
            {
                // Creating the list on demand means callers never see null, even after a null was
                // assigned or a deserialized payload left the field unset.
                if (_programs == null)
                {
                    _programs = new List<VProgram>();
                }
                return _programs;
            }
            set
            {
                _programs = value;
            }
        }

        /// <summary>
        /// Linear scan in list order, so with duplicate Guids the earliest program wins. Returns
        /// null when nothing matches.
        /// </summary>
        private VProgram GetProgram(Guid guid)
        {
            foreach (VProgram p in Programs)
            {
                if (p.Guid.Equals(guid))
                {
                    return p;
                }
            }
            return null;
        }

        public VProgram FindProgramByGuid(Guid guid)
        {
            return GetProgram(guid);
        }

        /// <summary>
        /// Same first-match scan as the Guid lookup, but compares VDBID. For example, two programs
        /// sharing VDBID 42 yield whichever appears first in Programs.
        /// </summary>
        public VProgram FindProgramByVdbId(long vdbid)
        {
            foreach (VProgram p in Programs)
            {
                if (p.VDBID.Equals(vdbid))
                {
                    return p;
                }
            }
            return null;
        }

        private List<VSeries> _series;

        [DataMember]
        public List<VSeries> Series
        {
            get
            {
                // Lazily created for the same reason as Programs, so IsValid and Write can read
                // Count and enumerate without a null check.
                if (_series == null)
                {
                    _series = new List<VSeries>();
                }
                return _series;
            }
            set
            {
                _series = value;
            }
        }

        /// <summary>
        /// Returns the first series with the given Guid in list order, or null if none matches.
        /// </summary>
        private VSeries GetSeries(Guid guid)
        {
            foreach (VSeries s in Series)
            {
                if (s.Guid.Equals(guid))
                {
                    return s;
                }
            }
            return null;
        }

        public VSeries FindSeriesByGuid(Guid guid)
        {
            return GetSeries(guid);
        }

        /// <summary>
        /// First-match scan on VDBID, returning null when absent.
        /// </summary>
        public VSeries FindSeriesByVdbId(long vdbid)
        {
            foreach (VSeries s in Series)
            {
                if (s.VDBID.Equals(vdbid))
                {
                    return s;
                }
            }
            return null;
        }

        public int NumberOfProgramsInTheSeries(Guid seriesGuid)
        {
            int count = 0;
            // Guid.Empty is treated as "no series" and yields 0 without scanning, so programs
            // whose Series is Guid.Empty are never counted. Otherwise, with three programs of
            // which two reference series S, the loop returns 2.
            if (seriesGuid.Equals(Guid.Empty))
            {
                return count;
            }
            foreach (VProgram p in Programs)
            {
                if (p.Series.Equals(seriesGuid))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Starts as an empty string rather than null, so reads return a string until a null is
        /// assigned or deserialized into it.
        /// </summary>
        private string _iwsLevel = "";

        [DataMember]
        public string IwsLevel
        {
            get { return _iwsLevel; }
            set { _iwsLevel = value; }
        }

        /// <summary>
        /// Not a DataMember, so it is empty after deserialization until GenerateAggregate runs.
        /// </summary>
        VProgramAggregateInformation _aggregate;

        public VProgramAggregateInformation Aggregate
        {
            get
            {
                if (_aggregate == null)
                {
                    _aggregate = new VProgramAggregateInformation();
                }
                return _aggregate;
            }
        }

        public void GenerateAggregate()
        {
            DateTime created;
            DateTime edited;
            DateTime expires;
            bool visible;
            // The out values are discarded here; only the state Aggregate leaves on the aggregate
            // object is kept.
            Aggregate.Aggregate(Programs, out created, out edited, out expires, out visible);
            // Without a medium only the bundle-level aggregate is refreshed.
            if (Medium != null)
            {
                Medium._Aggregate(Programs);
            }
        }

        public DateTime Created
        {
            set
            {
                // Stamps the same instant into both Created and Edited of every program, so a
                // bundle's programs look freshly created and unedited.
                if (Programs != null)
                {
                    foreach (VProgram p in Programs)
                    {
                        p.Created = value;
                        p.Edited = value;
                    }
                }
            }
        }

        /// <summary>
        /// A bundle counts as complete only with a medium, at least one program and at least one
        /// series. Counts are never negative, so "&lt;= 0" means empty.
        /// </summary>
        public bool IsValid()
        {
            if (Medium == null)
            {
                return false;
            }
            if (Programs.Count <= 0)
            {
                return false;
            }
            if (Series.Count <= 0)
            {
                return false;
            }
            return true;
        }

        public void Write(FileInfo file)
        {
            Dictionary<Guid, VProgram> programDic = new Dictionary<Guid, VProgram>();
            foreach (VProgram p in Programs)
            {
                // Dictionary.Add throws ArgumentException on a repeated Guid, so a duplicate
                // program or series aborts the export before any file is written.
                programDic.Add(p.Guid, p);
            }
            Dictionary<Guid, VSeries> seriesDic = new Dictionary<Guid, VSeries>();
            foreach(VSeries s in Series)
            {
                seriesDic.Add(s.Guid, s);
            }
            VMediumBundle.Write(Medium, programDic, seriesDic, file);
        }

        /// <summary>
        /// The output is one medium root element holding the medium's attributes, an optional
        /// discids block, and one program element per resolvable program. Each program element
        /// nests its series.
        /// </summary>
        public static void Write(VMedium medium, Dictionary<Guid, VProgram> programList, Dictionary<Guid, VSeries> seriesList, FileInfo file)
        {
            if (medium == null)
            {
                throw new System.ArgumentNullException("medium");
            }
            if (file == null)
            {
                throw new System.ArgumentNullException("file");
            }

            XmlDocument xdoc = new XmlDocument();
            // With whitespace preservation on, XmlDocument.Save writes nodes as built instead of
            // adding indentation.
            xdoc.PreserveWhitespace = true;

            XmlElement xmedia = xdoc.CreateElement("medium");
            xdoc.AppendChild(xmedia);

            xmedia.SetAttribute_AsGuid("guid", medium.Guid);
            xmedia.SetAttribute_AsDTS("edited", medium.Edited);

            xmedia.SetAttribute("artmd5", medium.ArtMD5);
            xmedia.SetAttribute_AsLong("vdbid", medium.VDBID);

            xmedia.SetAttribute("title", medium.Title);
            xmedia.SetAttribute("display", medium.TitleDisplay);

            xmedia.SetAttribute_AsMediumKind("kind", medium.Kind);

            xmedia.SetAttribute("regions", medium.RegionIDs);

            xmedia.SetAttribute_AsInt("discnumber", medium.DiscNumber);
            xmedia.SetAttribute("discside", medium.DiscSide);
            xmedia.SetAttribute_AsInt("disccount", medium.DiscCount);

            // The discids element is omitted entirely when there are no identifiers, rather than
            // written empty.
            if (medium.DiscIDs != null && medium.DiscIDs.Count > 0)
            {
                XmlElement xids = xdoc.CreateElement("discids");
                xmedia.AppendChild(xids);

                foreach (DiscIdentifier did in medium.DiscIDs)
                {
                    xids.SetElement_AsDiscIdentifier(did, "discid");
                }
            }

            // Output order follows medium.Programs, not the dictionaries. A Guid missing from
            // programList, or whose program's series is missing from seriesList, is skipped
            // silently. For example, if the medium lists A and B and B's series is absent, only A
            // is written.
            foreach (Guid guid in medium.Programs)
            {
                VProgram program = null;
                if (programList.ContainsKey(guid))
                {
                    program = programList[guid];
                }
                VSeries series = null;
                if (program != null && seriesList.ContainsKey(program.Series))
                {
                    series = seriesList[program.Series];
                }
                if (program != null && series != null)
                {
                    XmlElement xv = xdoc.CreateElement("program");
                    xmedia.AppendChild(xv);

                    xv.SetAttribute_AsGuid("guid", program.Guid);

                    xv.SetAttribute_AsDTS("created", program.Created);
                    xv.SetAttribute_AsDTS("edited", program.Edited);
                    // DateTime.MinValue marks a program that does not expire and is written as the
                    // literal "never" instead of a timestamp.
                    if (program.Expires == DateTime.MinValue)
                    {
                        xv.SetAttribute("expires", "never");
                    }
                    else
                    {
                        xv.SetAttribute_AsDTS("expires", program.Expires);
                    }
                    xv.SetAttribute_AsBool("visible", program.Visible);

                    xv.SetAttribute("artmd5", program.ArtMD5);
                    xv.SetAttribute_AsLong("vdbid", program.VDBID);

                    xv.SetAttribute("title", program.TitleSort);
                    xv.SetAttribute("display", program.TitleDisplay);
                    xv.SetAttribute("cutname", program.TitleCutName);

                    xv.SetAttribute_AsAspectRatio("discAR", program.DiscAspectRatio);
                    xv.SetAttribute_AsAspectRatio("videoAR", program.VideoAspectRatio);

                    xv.SetAttribute_AsAudienceRating("rating", program.AudienceRating);
                    xv.SetAttribute_AsAudienceRating("userrating", program.AudienceRatingUser);

                    xv.SetAttribute_AsReleaseDate("released", program.ReleaseDate);
                    xv.SetAttribute_AsInt("runtime", program.RunningTime);

                    xv.SetAttribute_AsDouble("season", program.Season);
                    xv.SetAttribute_AsDouble("episode", program.Episode);
                    xv.SetAttribute_AsInt("stars", program.StarRating);

                    xv.SetAttribute("studio", program.Studio);

                    xv.SetAttribute_AsBool("threeD", program.ThreeD);
                    xv.SetAttribute_AsBool("bonus", program.Bonus);

                    xv.SetAttribute_AsZoomMode("zoommode", program.ZoomMode);
                    xv.SetAttribute_AsInt("zoomlevel", program.ZoomLevel);

                    // Plot, summary and review elements are appended for every written program,
                    // whatever their text holds.
                    XmlElement plot = xdoc.CreateElement("plot");
                    xv.AppendChild(plot);
                    plot.SetText(program.Plot);

                    XmlElement psummary = xdoc.CreateElement("summary");
                    xv.AppendChild(psummary);
                    psummary.SetAttribute("source", program.PlotSummarySource);
                    psummary.SetText(program.PlotSummary);

                    XmlElement review = xdoc.CreateElement("review");
                    xv.AppendChild(review);
                    review.SetText(program.Review);

                    // The start bookmark, when present, is written before the list entries so it
                    // comes first inside the bookmarks element.
                    if (program.Bookmarks != null)
                    {
                        XmlElement bookmarks = xdoc.CreateElement("bookmarks");
                        xv.AppendChild(bookmarks);

                        if (program.Bookmarks.Start != null)
                        {
                            bookmarks.SetElement_AsVideoBookmark(program.Bookmarks.Start, "start");
                        }

                        foreach (EltaTo.Media.Video.Bookmarks.VBookmark b in program.Bookmarks.List)
                        {
                            bookmarks.SetElement_AsVideoBookmark(b, "bookmark");
                        }
                    }

                    // Categories, genres and participants each get a wrapper element only when the
                    // collection is non-null and non-empty.
                    if (program.Categories != null && program.Categories.Count > 0)
                    {
                        XmlElement xcats = xdoc.CreateElement("categories");
                        xv.AppendChild(xcats);
                        foreach (CategoryInSomething cis in program.Categories)
                        {
                            xcats.SetElement_AsCategoryInSomething(cis, "category");
                        }
                    }

                    if (program.Genres != null && program.Genres.Count > 0)
                    {
                        XmlElement xgens = xdoc.CreateElement("genres");
                        xv.AppendChild(xgens);
                        foreach (GenreInSomething gis in program.Genres)
                        {
                            xgens.SetElement_AsGenreInSomething(gis, "genre");
                        }
                    }

                    if (program.Participants != null && program.Participants.Count > 0)
                    {
                        XmlElement xparts = xdoc.CreateElement("participants");
                        xv.AppendChild(xparts);
                        foreach (ParticipantInSomething pis in program.Participants)
                        {
                            xparts.SetElement_AsParticipantInSomething(pis, "participant");
                        }
                    }

                    // The series is nested under each program, so a series shared by several
                    // programs is repeated in full under each one.
                    XmlElement xs = xdoc.CreateElement("series");
                    xv.AppendChild(xs);
                    xs.SetAttribute_AsDTS("edited", series.Edited);
                    xs.SetAttribute("artmd5", series.ArtMD5);
                    xs.SetAttribute_AsLong("vdbid", series.VDBID);
                    xs.SetAttribute("title", series.Title);
                    xs.SetAttribute("display", series.TitleDisplay);
                    XmlElement desc = xdoc.CreateElement("description");
                    xs.AppendChild(desc);
                    desc.SetAttribute("source", series.DescriptionSource);
                    desc.SetText(series.Description);
                }
            }

            // Nothing touches the file until this point, so any earlier exception leaves an
            // existing file unchanged. Otherwise the file is replaced with the new document.
            xdoc.Save(file.FullName);
        }

        // iterate over the bundles and sort them based on matching of ids
        // the highest matching gets the highest point which sorts them first
        public static void SortByMatchingIDs(VMediumBundle[] bundles, List<DiscIdentifier> ids)
        {
            if (bundles == null)
            {
                return;
            }
            // With no identifiers to score against, the array keeps its current order.
            if (ids == null || ids.Count <= 0)
            {
                return;
            }
            // The scores are compared in swapped order (bundle2 against bundle1) to give
            // descending order: scores 1 and 3 put the score-3 bundle first. Pairs involving a
            // null bundle or medium compare as equal. Array.Sort is not stable, so equal scores
            // may change relative order. MatchScore is recomputed on every comparison.
            Array.Sort<VMediumBundle>(bundles, delegate(VMediumBundle bundle1, VMediumBundle bundle2)
                {
                    if (bundle1 == null || bundle1.Medium == null || bundle2 == null || bundle2.Medium == null)
                    {
                        return 0;
                    }
                    Int32 matchesF = bundle2.Medium.MatchScore(ids);
                    Int32 matchesS = bundle1.Medium.MatchScore(ids);

                    return matchesF.CompareTo(matchesS);
                });
        }

        // iterate over the bundles and sort them based on matching of ids
        // the highest matching gets the highest point which sorts them first
        public static void SortByMatchingIDs(List<VMediumBundle> bundles, List<DiscIdentifier> ids)
        {
            if (bundles == null)
            {
                return;
            }
            // A null list or an empty identifier list leaves the list as it is.
            if (ids == null || ids.Count <= 0)
            {
                return;
            }
            // Uses the same descending comparison as the array overload. List.Sort is also
            // unstable, so ties may be reordered.
            bundles.Sort(delegate(VMediumBundle bundle1, VMediumBundle bundle2)
                {
                    if (bundle1 == null || bundle1.Medium == null || bundle2 == null || bundle2.Medium == null)
                    {
                        return 0;
                    }
                    Int32 matchesF = bundle2.Medium.MatchScore(ids);
                    Int32 matchesS = bundle1.Medium.MatchScore(ids);

                    return matchesF.CompareTo(matchesS);
                });
        }
    }
}
