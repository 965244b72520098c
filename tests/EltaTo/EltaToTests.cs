/*
 * Tests the media library through xUnit facts: data contract round trips, ranking of categories
 * and participants, aggregates over programs, bookmark sets, enum and release date parsing,
 * storage reports, companion-file layout, configuration files, and two networked services. The
 * static helpers build programs and bookmarks with fresh GUIDs, give a test its own temporary
 * directory, and push a value through a DataContractSerializer so a test can compare what comes
 * back. The TCP and SNEBS facts open real sockets. The SNEBS fact first asserts that a prepared
 * network namespace is present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Alvotor.Logging;
using Alvotor.Sockets;
using DRADEREX.Tests.Sockets;
using EltaTo.Ayane;
using EltaTo.Config;
using EltaTo.IWS.LicenseAgent;
using EltaTo.Media.Comparers;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.SNEBS;
using EltaTo.SNEBS.DNS;
using EltaTo.Storage;
using Xunit;

namespace DRADEREX.Tests.EltaTo
{
    /// <summary>
    /// Each fact builds its own objects through the helpers below; the facts need no setup or
    /// teardown.
    /// </summary>
    public class EltaToTests
    {
        /// <summary>
        /// Serializes and deserializes a value with the same contract, so fields left out of the
        /// data contract come back as defaults and make the comparing assertions fail.
        /// </summary>
        static T RoundTrip<T>(T item)
        {
            var dcs = new DataContractSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                dcs.WriteObject(ms, item);
                // WriteObject leaves the stream at its end; without rewinding, ReadObject would
                // find nothing to read.
                ms.Position = 0;
                return (T)dcs.ReadObject(ms);
            }
        }

        /// <summary>
        /// Sets both sort and display titles to the given title and adds the categories in order,
        /// so the first one gets the first rank; every call gets a new GUID.
        /// </summary>
        static VProgram Program(string title, int runtime, ReleaseDate released, int stars, params string[] categories)
        {
            var p = new VProgram { Guid = Guid.NewGuid(), TitleSort = title, TitleDisplay = title, RunningTime = runtime, ReleaseDate = released, StarRating = stars };
            foreach (var c in categories) p.CategoryAdd(c);
            return p;
        }

        static VBookmark Bookmark(int title, long position)
        {
            // The description "b" plus the title number gives each bookmark readable text; the set
            // under test orders by Title and then Position.
            return new VBookmark { Type = VBookmarkType.DvdGeneric, Title = title, Position = position, Description = "b" + title };
        }

        static DirectoryInfo TempDir()
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens, so each call gets a
            // fresh directory name that no other test or run shares.
            var d = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "eltato-" + Guid.NewGuid().ToString("N")));
            d.Create();
            return d;
        }

        // Job L3.1: a program crosses the WCF data contract intact, and a deep clone owns its own lists.
        [Fact]
        public void L3_1_ProgramDataContractRoundTripAndDeepClone()
        {
            // The original gets one category, one director and a plot, so each of these can be
            // checked after the round trip and then compared against the clone.
            var p = Program("Alien", 117, new ReleaseDate(1979, 5, 25), 4, "Horror");
            p.ParticipantAdd("Ridley Scott", ParticipantKind.Director);
            p.Plot = "A crew answers a distress call.";
            var back = RoundTrip(p);
            Assert.Equal("A crew answers a distress call.", back.Plot);
            Assert.Equal(p.Guid, back.Guid);
            Assert.Equal("Alien", back.TitleSort);
            // ReleaseDate formats a full date as year-month-day with zero-padded parts, so 1979,
            // 5, 25 becomes "1979-05-25".
            Assert.Equal("1979-05-25", back.ReleaseDate.ToString());
            Assert.Equal("Horror", back.Categories.Single().Name);
            Assert.Equal("Ridley Scott", back.Participants.Single().Part.Name);
            // The two-argument VSeries constructor takes the sort title and then the display
            // title; the round trip must keep the display title.
            var series = RoundTrip(new VSeries("Alien", "Alien Saga"));
            Assert.Equal("Alien Saga", series.TitleDisplay);

            // Changes to the clone's categories and bookmarks below must leave the original's
            // single category, null start and empty list untouched, which proves the clone holds
            // its own collections.
            var clone = p.DeepClone();
            clone.CategoryAdd("Sci-Fi");
            Assert.Single(p.Categories);
            clone.Bookmarks.Start = Bookmark(1, 0);
            clone.Bookmarks.Add(Bookmark(1, 10));
            Assert.Null(p.Bookmarks.Start);
            Assert.Empty(p.Bookmarks.List);
        }

        // Job L3.2: ranked categories keep magic categories at their fixed rank; participants rank within their role.
        [Fact]
        public void L3_2_RankedCategoriesKeepMagicCategoriesLast()
        {
            // DVD, 3D and Drama go in first. Comedy is then asked for at rank 1, and "drama"
            // repeats an existing name in another case, so the expected list shows it is not added
            // a second time.
            var p = new VProgram();
            foreach (var c in new[] { "DVD", "3D", "Drama" }) p.CategoryAdd(c);
            p.CategoryAdd("Comedy", 1);
            p.CategoryAdd("drama");
            // Comedy takes rank 1 and pushes Drama to 2, while 3D and DVD stay behind every
            // ordinary category, and the ranks are renumbered 1 to 4 with no gaps.
            Assert.Equal(new[] { "Comedy", "Drama", "3D", "DVD" }, p.Categories.Select(c => c.Name));
            Assert.Equal(new[] { 1, 2, 3, 4 }, p.Categories.Select(c => c.Rank));
            // Removal matches "COMEDY" regardless of case. The replacement keeps Drama's position,
            // so Thriller stays ahead of 3D and DVD.
            p.CategoryRemove("COMEDY");
            p.CategoryReplace("Drama", "Thriller");
            Assert.Equal(new[] { "Thriller", "3D", "DVD" }, p.Categories.Select(c => c.Name));

            // Ranks count within each role: C is asked for at actor rank 1 and pushes A to 2,
            // while the director D keeps his own rank 1.
            p.ParticipantAdd("A", ParticipantKind.Actor);
            p.ParticipantAdd("D", ParticipantKind.Director);
            p.ParticipantAdd("C", ParticipantKind.Actor, 1);
            Assert.Equal(new[] { "C1", "A2", "D1" }, p.Participants.Select(x => x.Part.Name + x.Rank));
            // Contains looks up by name and kind, and "a" finds the actor "A", so the look-up
            // ignores case.
            Assert.True(p.Participants.Contains("a", ParticipantKind.Actor));
        }

        // Job L3.3: a series' and a medium's aggregate over three programs (issue 4: stars were never counted).
        [Fact]
        public void L3_3_SeriesAndMediumAggregateThreePrograms()
        {
            // Running times 100, 200 and 300 add up to 600. Stars 4, 2 and 0 give a peak of 4, and
            // because the zero is not counted the count is 2 and the average is (4 + 2) / 2 = 3.0.
            // Crime is the only category all three programs share.
            var programs = new List<VProgram>
            {
                Program("One", 100, new ReleaseDate(2001, 5), 4, "Drama", "Crime"),
                Program("Two", 200, new ReleaseDate(1999), 2, "Crime"),
                Program("Three", 300, new ReleaseDate(2003, 1, 2), 0, "Crime", "Drama"),
            };
            var series = new VSeries("Saga");
            series._Aggregate(programs);
            var a = series.Aggregate;
            Assert.Equal(3, a.ProgramCount);
            Assert.Equal(600, a.RunningTime);
            // Of 2001-05, 1999 and 2003-01-02 the earliest is the year-only 1999, and it keeps its
            // partial form when formatted.
            Assert.Equal("1999", a.ReleaseDate.ToString());
            Assert.Equal(4, a.StarRatingPeak);
            Assert.Equal(2, a.StarRatingCount);
            Assert.Equal(3.0, a.StarRatingAverage, 3);
            Assert.Equal(new[] { "Crime" }, a.CategoriesCommon);
            // Lowering the first program from 4 to 1 star and aggregating again must give a peak
            // of 2, so the peak is recomputed from the list and not kept from the previous run.
            programs[0].StarRating = 1;
            series._Aggregate(programs);
            Assert.Equal(2, series.Aggregate.StarRatingPeak);
            // An undated program leaves the earliest release date alone, in either order (issue 11).
            var dated = Program("Dated", 1, new ReleaseDate(2001, 3), 0);
            // A release date of 0, 0, 0 counts as undated, so in both orders the earliest date
            // stays the dated program's 2001-03.
            var undated = Program("Undated", 1, new ReleaseDate(0, 0, 0), 0);
            foreach (var order in new[] { new List<VProgram> { dated, undated }, new List<VProgram> { undated, dated } })
            {
                series._Aggregate(order);
                Assert.Equal("2001-03", series.Aggregate.ReleaseDate.ToString());
            }

            // The programs' edit times aggregate to the latest.
            programs[0].Edited = new DateTime(2012, 1, 1);
            programs[1].Edited = new DateTime(2012, 6, 1);
            // Aggregate returns the created, edited, expiry and visibility results through out
            // parameters; only the latest edit time, June over January, is checked here.
            DateTime created, edited, expires;
            bool visible;
            new VProgramAggregateInformation().Aggregate(programs, out created, out edited, out expires, out visible);
            Assert.Equal(new DateTime(2012, 6, 1), edited);

            // GenerateAggregate writes the aggregate onto the bundle's medium and exposes it on
            // the bundle too, so both report the three programs.
            var medium = new VMedium("Box");
            var bundle = new VMediumBundle { Medium = medium, Programs = programs };
            bundle.GenerateAggregate();
            Assert.Equal(600, medium.Aggregate.RunningTime);
            Assert.Equal(3, bundle.Aggregate.ProgramCount);
        }

        // Job L3.4: a bookmark set takes valid bookmarks only once it has a start, keeps them sorted, and clears with the start.
        [Fact]
        public void L3_4_BookmarkSetOrdersAndValidates()
        {
            // A bookmark added before the set has a start is dropped, so the list stays empty.
            var set = new VBookmarkSet();
            set.Add(Bookmark(1, 10));
            Assert.Empty(set.List);
            set.Start = Bookmark(1, 0);
            var late = Bookmark(2, 5);
            // Bookmark 2/5 goes in before 1/50, and one with title 0 is refused. The expected list
            // is ordered by title first, so 1/50 comes before 2/5 even though 5 is the smaller
            // position.
            set.Add(late);
            set.Add(Bookmark(1, 50));
            set.Add(new VBookmark { Type = VBookmarkType.DvdGeneric, Title = 0 });
            Assert.Equal(new[] { "1/50", "2/5" }, set.List.Select(b => b.Title + "/" + b.Position));
            // Removal finds the bookmark by its ID, and a single entry is left.
            set.Remove(late.ID);
            Assert.Single(set.List);
            // The resume bookmark copies the bookmark and is given a medium GUID. It is invalid
            // until a player serial number is set, so both fields are needed.
            var resume = new VBookmarkResume(late) { MediumGuid = Guid.NewGuid() };
            Assert.False(resume.IsValid());
            resume.PlayerSwSerialNo = "SN-1";
            Assert.True(resume.IsValid());
            // Clearing the start also empties the list, which matches the rule that bookmarks
            // exist only under a start.
            set.Start = null;
            Assert.Empty(set.List);
        }

        // Job L3.5: the media enums parse what they format, and the parental filter.
        [Fact]
        public void L3_5_EnumHelpersParseWhatTheyFormatAndParentalFilter()
        {
            // Each rating in this list must survive a format and parse round trip. The four
            // ratings checked below are kept out of it and only their pretty strings are tested.
            var ratings = new[] { AudienceRating.NotRated, AudienceRating.X, AudienceRating.Unrated, AudienceRating.NC17, AudienceRating.TVMA,
                AudienceRating.R, AudienceRating.TV14, AudienceRating.PG13, AudienceRating.PG, AudienceRating.G, AudienceRating.TVY7, AudienceRating.TVY };
            foreach (var r in ratings) Assert.Equal(r, AudienceRatingHelper.Parse(AudienceRatingHelper.ToPrettyString(r)));
            Assert.Equal(AudienceRating.PG, AudienceRatingHelper.Parse(5500));
            // Parse accepts text with a leading "Rated " as well as the bare name.
            Assert.Equal(AudienceRating.PG, AudienceRatingHelper.Parse("Rated PG"));
            Assert.Equal(new[] { "P", "NA", "XXX", "Adult" },
                new[] { AudienceRating.P, AudienceRating.NA, AudienceRating.XXX, AudienceRating.Adult }.Select(AudienceRatingHelper.ToPrettyString));
            // The third argument decides NotRated titles: with false they are refused under a PG13
            // limit, with true they are allowed. A rating above the limit, R over PG13, is refused
            // even when it is true.
            Assert.True(AudienceRatingHelper.canWeWatch(AudienceRating.G, AudienceRating.PG13, false));
            Assert.False(AudienceRatingHelper.canWeWatch(AudienceRating.R, AudienceRating.PG13, true));
            Assert.False(AudienceRatingHelper.canWeWatch(AudienceRating.NotRated, AudienceRating.PG13, false));
            Assert.True(AudienceRatingHelper.canWeWatch(AudienceRating.NotRated, AudienceRating.PG13, true));
            foreach (var ar in new[] { AspectRatio.Standard, AspectRatio.Widescreen, AspectRatio.ThirtyFiveMM, AspectRatio.Cinemascope, AspectRatio.Anamorphic })
            {
                // Both the long and the short string of each aspect ratio must parse back to the
                // same value.
                Assert.Equal(ar, AspectRatioHelper.Parse(AspectRatioHelper.ToLongString(ar)));
                Assert.Equal(ar, AspectRatioHelper.Parse(AspectRatioHelper.ToShortString(ar)));
            }
            Assert.Equal(ParticipantKind.ExecutiveProducer, ParticipantKindHelper.Parse(ParticipantKindHelper.ToPrettyString(ParticipantKind.ExecutiveProducer)));
            // Participant kinds parse with surrounding spaces and in lower case.
            Assert.Equal(ParticipantKind.Writer, ParticipantKindHelper.Parse(" writer "));
        }

        // Job L3.6: partial release dates parse, format and order year, month, day.
        [Fact]
        public void L3_6_ReleaseDateParseFormatCompare()
        {
            // Slash, backslash and hyphen all act as separators, and the parsed date equals one
            // built from numbers.
            Assert.Equal(new ReleaseDate(2010, 4, 26), new ReleaseDate("2010/4/26"));
            Assert.Equal("2010-04-26", new ReleaseDate("2010\\4\\26").ToString());
            Assert.Equal("2009-12", new ReleaseDate("2009-12").ToString());
            // A month of 0 stops the date at the year, so the day 5 is dropped and the result is
            // "2010".
            Assert.Equal("2010", new ReleaseDate(2010, 0, 5).ToString());
            Assert.Equal("Invalid", new ReleaseDate("n/a").ToString());
            // Dates compare by year, then month, then day. The year-only 2011 is later than every
            // date in 2010, including 2010-12-31.
            Assert.True(new ReleaseDate(2010, 5, 30) < new ReleaseDate(2010, 10, 1));
            Assert.True(new ReleaseDate(2011) > new ReleaseDate(2010, 12, 31));
            // February 30 is not a real day, so the pretty form falls back to the month pattern
            // and gives "2010-02".
            Assert.Equal("2010-02", new ReleaseDate(2010, 2, 30).ToPrettyString("yyyy-MM-dd", "yyyy-MM", "yyyy"));
            var list = new List<ReleaseDate> { new ReleaseDate(2010, 1), new ReleaseDate(2010), new ReleaseDate(2009, 7, 4) };
            list.Sort();
            // After sorting, the year-only 2010 comes before 2010-01, so a missing month orders
            // ahead of any month within the same year.
            Assert.Equal(new[] { "2009-07-04", "2010", "2010-01" }, list.Select(d => d.ToString()));
        }

        // Job L3.7: sort titles move the leading article to the end and drop punctuation.
        [Fact]
        public void L3_7_TitlingToolSortKey()
        {
            // The colon is dropped and the leading "The" moves to the end after a comma; a title
            // with no article stays as it is.
            Assert.Equal("Matrix Reloaded, The", global::EltaTo.TitlingTool.StrU_ForSortingPurposes("The Matrix: Reloaded"));
            Assert.Equal("Alien", global::EltaTo.TitlingTool.StrU_ForSortingPurposes("Alien"));
            Assert.Equal("Lord Rings", global::EltaTo.TitlingTool.StrU_RemoveUselessWords("The Lord of the Rings"));
            // Only the bracketed text is removed and the spaces around it stay, which leaves the
            // double space and the trailing space in the expected string.
            Assert.Equal("Alien  Cut ", global::EltaTo.TitlingTool.StrU_SanatizeString_RemoveBracketContents("Alien [1979] Cut [WS]"));
        }

        // Job L3.8: bundles are ranked by how well their medium's disc IDs match the searched IDs.
        [Fact]
        public void L3_8_BundlesSortByMatchingDiscIds()
        {
            // Poor matches none of the searched IDs. Good matches both, a FusionIDv3 and a
            // MicrosoftID, where the searched values differ only in case.
            var poor = new VMedium("Poor");
            poor.DiscIDs.Add(new DiscIdentifier(DiscIDKind.FusionIDv3, "AAA"));
            var good = new VMedium("Good");
            good.DiscIDs.Add(new DiscIdentifier(DiscIDKind.FusionIDv3, "BBB"));
            good.DiscIDs.Add(new DiscIdentifier(DiscIDKind.MicrosoftID, "M1"));
            var ids = new List<DiscIdentifier> { new DiscIdentifier(DiscIDKind.FusionIDv3, "bbb"), new DiscIdentifier(DiscIDKind.MicrosoftID, "m1") };
            // Two matches in two kinds are expected to score 20000, and no match gives a negative
            // score, so sorting puts Good first.
            Assert.Equal(20000, good.MatchScore(ids));
            Assert.True(poor.MatchScore(ids) < 0);
            var bundles = new List<VMediumBundle> { new VMediumBundle { Medium = poor }, new VMediumBundle { Medium = good } };
            VMediumBundle.SortByMatchingIDs(bundles, ids);
            Assert.Equal("Good", bundles[0].Medium.Title);
        }

        // Job L3.9: a medium is written to XML with its programs, their bookmarks, categories and series.
        [Fact]
        public void L3_9_BundleWritesMediumProgramsAndSeriesToXml()
        {
            // The series gets a fixed GUID that the program points to, which lets the writer nest
            // the series inside the program element.
            var series = new VSeries("Saga", "The Saga") { Guid = Guid.NewGuid(), Description = "All of it" };
            var p = Program("One", 100, new ReleaseDate(2001, 5, 6), 3, "Drama");
            p.Series = series.Guid;
            p.Bookmarks.Start = Bookmark(1, 0);
            p.Bookmarks.Add(Bookmark(2, 77));
            // Orphan has no release date and belongs to no series. The medium lists both GUIDs and
            // the bundle holds both programs, yet the document is expected to hold a single
            // program element.
            var orphan = Program("Orphan", 1, null, 0);
            var medium = new VMedium("Box", "The Box");
            medium.DiscIDs.Add(new DiscIdentifier(DiscIDKind.FusionIDv2, "F2"));
            medium.Programs.Add(p.Guid);
            medium.Programs.Add(orphan.Guid);
            var bundle = new VMediumBundle { Medium = medium, Programs = { p, orphan }, Series = { series } };
            // The file goes into a fresh temporary directory, so no earlier run can leave a
            // medium.xml that Load would read.
            var file = new FileInfo(Path.Combine(TempDir().FullName, "medium.xml"));
            bundle.Write(file);

            var doc = new XmlDocument();
            doc.Load(file.FullName);
            var root = doc.DocumentElement;
            Assert.Equal("The Box", root.GetAttribute("display"));
            Assert.Equal("F2", root.SelectSingleNode("discids/discid/@id").Value);
            var xp = (XmlElement)root.SelectSingleNode("program");
            Assert.Single(root.SelectNodes("program"));
            Assert.Equal("One", xp.GetAttribute("title"));
            // The XML extension helpers read the written attributes and elements back into typed
            // values, so the check covers the writer and the readers together.
            Assert.Equal(new ReleaseDate(2001, 5, 6), xp.GetAttribute_AsReleaseDate("released"));
            Assert.Equal("Drama", ((XmlElement)xp.SelectSingleNode("categories/category")).GetElement_AsCategoryInSomething().Name);
            // Of the two bookmarks only the one at position 77 is expected under
            // "bookmarks/bookmark", so the start bookmark is not written as the first list entry.
            var b = ((XmlElement)xp.SelectSingleNode("bookmarks/bookmark")).GetElement_AsVideoBookmark();
            Assert.Equal(77, b.Position);
            Assert.Equal("The Saga", xp.SelectSingleNode("series/@display").Value);
            Assert.Equal("All of it", xp.SelectSingleNode("series/description").InnerText);
        }

        // Job L3.10: an envelope carries a medium with its programs, sorted by series, episode and title.
        [Fact]
        public void L3_10_MediumEnvelopeSortsAndFindsPrimary()
        {
            // Both programs share one series. Episode 1 has the later title "Z", so the expected
            // order shows that the episode number outranks the title.
            var s = Guid.NewGuid();
            var e2 = new VProgram { Guid = Guid.NewGuid(), Series = s, Episode = 2, TitleSort = "B" };
            var e1 = new VProgram { Guid = Guid.NewGuid(), Series = s, Episode = 1, TitleSort = "Z" };
            // The envelope is built with e2's GUID, so after the round trip PrimaryVProgram must
            // find "B" among the sorted programs.
            var env = new VMediumEnvelope(e2.Guid, new VMedium("Box"));
            env.Programs.Add(e2);
            env.Programs.Add(e1);
            env.Sort();
            Assert.Equal(new[] { "Z", "B" }, env.Programs.Select(p => p.TitleSort));
            var back = RoundTrip(env);
            Assert.Equal("B", back.PrimaryVProgram.TitleSort);
            Assert.Equal("Box", back.Medium.Title);
            // FindProgram looks up by GUID in the deserialized envelope, so GUIDs must survive the
            // data contract.
            Assert.NotNull(back.FindProgram(e1.Guid));
        }

        // Job L3.11: the storage report adds the free space of the video locations and describes it.
        [Fact]
        public void L3_11_StorageReportDescribesVideoFreeSpace()
        {
            // The local drive holds 1,000,000,000 bytes and the SMB share 500,000,000; the third
            // location has WriteVideo turned off, so its 7,000,000,000 bytes are left out of the
            // video total.
            var drive = new StorageLocationReportEntry(new StorageLocation { Root = "/media/a" }) { BytesAvailable = 1000000000 };
            var share = new StorageLocationReportEntry(new StorageLocation { Root = "//nas/b", Kind = LocationKind.SMB }) { BytesAvailable = 500000000 };
            var images = new StorageLocationReportEntry(new StorageLocation { Root = "/media/c", WriteVideo = false }) { BytesAvailable = 7000000000 };
            var report = new StorageLocationReport(new List<StorageLocationReportEntry> { drive, share, images });
            // 1,000,000,000 plus 500,000,000 gives 1,500,000,000 bytes over two devices.
            Assert.Equal(1500000000UL, report.TotalVideoStorageAvailable());
            // The expected text is formatted with the current culture, the same way the report
            // formats it, so the decimal separator matches on any machine.
            Assert.Equal(1.5.ToString("0.00") + "* GB on 2 devices", report.DescribeVideo());
            // The expected 1.40 matches 1,500,000,000 divided by 1024 cubed, about 1.397, rounded
            // to two places.
            Assert.StartsWith(1.4.ToString("0.00") + "* GB", report.DescribeVideo(true));
            Assert.Equal("None", new StorageLocationReport().DescribeVideo());
            // A location with no root is refused when the report entry is built.
            Assert.Throws<ArgumentException>(() => new StorageLocationReportEntry(new StorageLocation()));
        }

        // Job L3.12: a media file's companion metadata, temp and art files sit beside it in its storage location.
        [Fact]
        public void L3_12_MediaLocationLaysOutCompanionFiles()
        {
            var root = TempDir().FullName;
            // The extension is given in upper case; the location reports it in lower case and uses
            // it for the data file's name.
            var location = new MediaLocation(new StorageLocation { Root = root }, Path.Combine(root, "Movies", "Alien.MKV"));
            Assert.Equal(MediaKind.Video, location.Kind);
            Assert.Equal("mkv", location.Extension);
            var stem = Path.Combine(root, "Movies", "Alien");
            // Every companion file shares the media file's folder and stem and differs only in
            // extension: .mkv, .amv, .~amv and .art.
            Assert.Equal(stem + ".mkv", location.DataFile().FullName);
            Assert.Equal(stem + ".amv", location.MetadataFile().FullName);
            Assert.Equal(stem + ".~amv", location.MetadataTempFile().FullName);
            Assert.Equal(stem + ".art", location.ArtFile().FullName);
            Assert.Equal(stem + ".amv", RoundTrip(location).MetadataFile().FullName);
            // A media path outside the storage location's root is refused with an out-of-range
            // exception.
            Assert.Throws<ArgumentOutOfRangeException>(() => new MediaLocation(new StorageLocation { Root = root }, "/elsewhere/x.mkv"));
        }

        // Job L3.13: a configuration saved and loaded through ConfigurationTool, falling back to the previous copy.
        [Fact]
        public void L3_13_ConfigurationSavedAndLoadedRobustly()
        {
            // The "cfg" folder does not exist yet, so the first save must create it.
            var path = Path.Combine(TempDir().FullName, "cfg", "config.xml");
            ConfigurationTool<ConfigurationBase>.SaveToRobustFile(new FileInfo(path), new ConfigurationBase { LogFilter = LogLevel.Critical });
            Assert.Equal(LogLevel.Critical, ConfigurationTool<ConfigurationBase>.LoadFromRobustFile(new FileInfo(path)).LogFilter);
            // The second save overwrites the first, and the load returns both new filters.
            ConfigurationTool<ConfigurationBase>.SaveToRobustFile(new FileInfo(path), new ConfigurationBase { LogFilter = LogLevel.Info, SnebsLogFilter = LogLevel.Warning });
            var loaded = ConfigurationTool<ConfigurationBase>.LoadFromRobustFile(new FileInfo(path));
            Assert.Equal(LogLevel.Info, loaded.LogFilter);
            Assert.Equal(LogLevel.Warning, loaded.SnebsLogFilter);
            // With the main file deleted, loading must fall back to the copy kept by the second
            // save, which holds the first save's Critical filter.
            File.Delete(path);
            Assert.Equal(LogLevel.Critical, ConfigurationTool<ConfigurationBase>.LoadFromRobustFile(new FileInfo(path)).LogFilter);
        }

        // Job L3.14: well-known folders, ports and the copyright notice.
        [Fact]
        public void L3_14_WellKnownLocationsPortsAndCopyright()
        {
            var sep = Path.DirectorySeparatorChar;
            // The manager folder path ends in the separator, so code can append file names to it
            // directly.
            Assert.EndsWith(sep + "DRADEREX" + sep + "Media Manager" + sep, global::EltaTo.DataLocations.MANAGER);
            // The TCP port of the server is expected to sit exactly two above its WCF port.
            Assert.Equal(global::EltaTo.NetworkConstants.NETPORT_AKEMI_SERVER_WCF + 2, global::EltaTo.NetworkConstants.NETPORT_AKEMI_SERVER_TCP);
            Assert.Contains(global::EltaTo.NetworkConstants.DNSADDRESS_IWS_LICENSE_SERVER, global::EltaTo.NetworkConstants.IWS_LICENSE_SERVER_WELLKNOWNADDRESSES());
            // The notice HTML links the company and licensee URLs in anchors opening a new tab.
            var html = global::EltaTo.Copyright.Html();
            Assert.Contains("<a href=\"" + global::EltaTo.Copyright.COMPANY_URL + "\" target=\"_blank\">Alvotor, LLC.</a>", html);
            Assert.Contains("Licensed to <a href=\"" + global::EltaTo.Copyright.LICENSEE_URL, html);
        }

        // Job L3.15: player status from SNEBS is answered to a TCP client that names the player, and later changes are pushed.
        [Fact]
        public void L3_15_PlayerStatusServedAndPushedOverTcp()
        {
            // The peer's serial number "SN-P" is the key the manager stores status under and the
            // name the TCP client sends.
            var player = new SNEBSPeer("SN-P", "HW-P", SNEBSConstants.SNEBS_SERVICE_CLASS_VIDEORENDERER, SNEBSConstants.SNEBS_SERVICE_ID_AYANEVIDEORENDERER, 0, "", "", "Den", 0, DateTime.Now);
            using (var mgr = new PlayerStatusManager())
            {
                mgr.ProcessMessage(new SNEBSMessage(SNEBSURI.PLAYER_MODE_CHANGED, player, "Video"));
                // Position messages carry "position/duration", so "30/600" gives a duration of
                // 600, and Find matches "sn-p" regardless of case.
                mgr.ProcessMessage(new SNEBSMessage(SNEBSURI.PLAYER_ENGINE_POSITION_CHANGED, player, "30/600"));
                Assert.Equal(600, mgr.Find("sn-p").Duration);
                int port = Net.FreePort();
                // The manager is started only after the status is stored, so the first reply to
                // the client already holds the mode, position and duration.
                mgr.Start(port, "127.0.0.1");
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    var stream = client.GetStream();
                    // With a five-second read timeout a missing line makes ReadLine throw instead
                    // of hanging the test run.
                    stream.ReadTimeout = 5000;
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // The client names the player as four ASCII bytes with no line ending; replies
                    // come back as "serial/Key=Value" lines.
                    stream.Write(Encoding.ASCII.GetBytes("SN-P"), 0, 4);
                    var lines = new List<string>();
                    // Lines are collected until the duration line arrives, so the mode and
                    // position lines must be sent before it or the checks below fail.
                    for (string l; (l = reader.ReadLine()) != null && l != "SN-P/Duration=600"; ) lines.Add(l);
                    Assert.Contains("SN-P/Mode=Video", lines);
                    Assert.Contains("SN-P/Position=30", lines);
                    // A view change processed after the client is connected must be pushed on the
                    // same connection; other lines are skipped until it arrives, and null means
                    // the stream closed first.
                    mgr.ProcessMessage(new SNEBSMessage(SNEBSURI.PLAYER_VIEW_CHANGED, player, "Series"));
                    string line;
                    do line = reader.ReadLine(); while (line != null && line != "SN-P/View=Series");
                    Assert.NotNull(line);
                }
            }
        }

        // Job L3.16: the licence agent reboots and shuts down a peer over SNEBS.
        [Fact]
        public void L3_16_PeerRebootAndPowerOffOverSnebs()
        {
            // The address check stops the test early with a clear message when the network
            // namespace of the script is missing.
            Assert.True(NicTool.GetAllUnicastIPAddressesIPv4(true, true, true).Any(ip => ip.ToString() == "10.99.0.1"),
                "SNEBS tests run only inside the network namespace of run-tests.sh");
            var got = new List<string>();
            // The agent offers no service port. The target listens on 5150 and records every
            // message URI it receives.
            var agent = new SNEBSClient("License Agent", "Test Agent", SNEBSConstants.SNEBS_SERVICE_PORT_NONEAVAILABLE) { SwSerialNo = "TestSw-Agent" };
            var target = new SNEBSClient("Media Server", "Test Server", 5150) { SwSerialNo = "TestSw-Peer" };
            // The handler locks the list because messages arrive on another thread while the test
            // polls the same list.
            target.OnMessage += m => { lock (got) got.Add(m.URI); };
            try
            {
                agent.Start();
                target.Start();
                var peer = new Peer("TestSw-Peer", "", "HW", "Den", new[] { "00:11:22:33:44:55" });
                // WaitFor polls the condition for up to the given number of milliseconds; the
                // agent must see the target join before any command can reach it.
                Assert.True(Net.WaitFor(() => agent.FindPeer("TestSw-Peer") != null, 8000), "join");
                peer.Reboot(agent);
                Assert.True(Net.WaitFor(() => { lock (got) return got.Contains(SNEBSURI.SYSTEM_REBOOT_NOW); }, 3000), "reboot");
                peer.PowerOff(agent);
                Assert.True(Net.WaitFor(() => { lock (got) return got.Contains(SNEBSURI.SYSTEM_SHUTDOWN_NOW); }, 3000), "shutdown");
                // Rebooting through a null agent is refused with an ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => peer.Reboot(null));
            }
            finally
            {
                // Both clients are disposed in finally, so a failed assertion still releases their
                // sockets before the next test.
                agent.Dispose();
                target.Dispose();
            }
        }

        // Job L3.17: expirations sort with "never" last both ways; participant look-ups by kind.
        [Fact]
        public void L3_17_ExpirationComparersAndLinqExtensions()
        {
            // DateTime.MinValue stands for "never expires"; both comparers place it last.
            var never = DateTime.MinValue;
            var soon = new DateTime(2030, 1, 1);
            var later = new DateTime(2031, 1, 1);
            var list = new List<DateTime> { never, later, soon };
            list.Sort(new CompareExpirationAscending());
            Assert.Equal(new[] { soon, later, never }, list);
            list.Sort(new CompareExpirationDescending());
            Assert.Equal(new[] { later, soon, never }, list);
            var p = new VProgram();
            p.ParticipantAdd("Ann", ParticipantKind.Actor);
            p.ParticipantAdd("Bob", ParticipantKind.Director);
            // Count and Contains take a participant kind, so Ann counts as an actor and is not
            // found among directors.
            Assert.Equal(1, p.Participants.Count(ParticipantKind.Director));
            Assert.False(p.Participants.Contains("Ann", ParticipantKind.Director));
            // An empty category list reports zero and does not contain a name.
            Assert.True(p.Categories.Count == 0 && !p.Categories.Contains("x"));
        }
    }
}
