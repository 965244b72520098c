/*
 * Checks the media identification tools. It deduces title, TV flag, season, disc, part, year and
 * episodes from volume labels and file names, cleans raw disc titles and release dates, computes
 * the movie hash and reads Blu-ray metadata. Two helpers flatten each deduction's out parameters
 * into one pipe-joined string, so each case is a single assertion. The hash test writes a
 * temporary file and deletes it in a finally block. The Blu-ray test reaches private static
 * methods through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Alvotor.Utilities.MediaIDServices;
using Alvotor.Utilities.MediaIDServices.BD;
using Alvotor.Utilities.MediaIDServices.DeductionTools;
using Alvotor.Utilities.MediaIDServices.OpenSubtitleID;
using Xunit;

namespace DRADEREX.Tests.Utilities
{
    public class MediaIdTests
    {
        static string Label(string label)
        {
            string title; bool tv; int part, disc, season;
            DeductionTool_ForDiscs.Deduce_FromVolumeLabel(label, out title, out tv, out part, out disc, out season);
            // The string order is title, TV flag, season, disc, part, unlike the out-parameter
            // order, which puts part before disc and season.
            return title + "|" + tv + "|" + season + "|" + disc + "|" + part;
        }

        static string FromFile(string name)
        {
            string title; bool tv; int year, season, first, last;
            DeductionTool_ForFiles.Deduce_FromFileName(name, out title, out tv, out year, out season, out first, out last);
            // Episodes print as first-last: a single episode shows the same number twice, and no
            // episode shows 0-0.
            return title + "|" + tv + "|" + year + "|" + season + "|" + first + "-" + last;
        }

        // Job L5.22: title, TV flag, season, disc and part from volume labels.
        [Fact]
        public void DeducesFromVolumeLabels()
        {
            Assert.Equal("BREAKING BAD|True|2|3|0", Label("BREAKING_BAD_SEASON_2_DISC_3"));
            Assert.Equal("LOST|True|1|2|0", Label("LOST_S1_D2"));
            Assert.Equal("THE MATRIX|False|0|0|0", Label("THE_MATRIX_DVD_CS"));
            // The camel-case words are expected to split into "The Office", with the label taken
            // as TV but with no season or disc.
            Assert.Equal("The Office|True|0|0|0", Label("TheOffice_Complete"));
            // A blank label gives an empty title and zeros.
            Assert.Equal("|False|0|0|0", Label("  "));
            // A word with C or I before a digit is no disc number.
            Assert.Equal("MUSIC2|False|0|0|0", Label("MUSIC2"));
        }

        // Job L5.22: title, year, season and episodes from file names; titles keep single spaces.
        [Fact]
        public void DeducesFromFileNames()
        {
            // E02-03 gives episodes 2 to 3, and the 720p tag is not part of the title.
            Assert.Equal("Show Name|True|0|1|2-3", FromFile("Show Name S01E02-03 720p"));
            Assert.Equal("Show Name|True|0|4|5-5", FromFile("Show.Name.s4e5.mkv"));
            // The year is read from the parentheses, and the dots become single spaces.
            Assert.Equal("Movie Name|False|2012|0|0-0", FromFile("Movie.Name.(2012)[540p]"));
            Assert.Equal("Plain Title|False|0|0|0-0", FromFile("Plain_Title"));
        }

        // Job L5.22: raw disc titles lose brackets, parentheses and region marks; dates split into parts.
        [Fact]
        public void TextToolCleansRawTitles()
        {
            Assert.Equal("ALIEN", TextTool.RawTitle_Clean("ALIEN [WS] (Special Edition) R1"));
            // A region mark inside the title is also removed, leaving one space.
            Assert.Equal("A B", TextTool.RawTitle_Clean("A R2 B"));
            Assert.Equal("Widescreen", TextTool.RawTitle_GetAspectRatio("ALIEN [WS]"));
            Assert.Equal("Standard", TextTool.RawTitle_GetAspectRatio("ALIEN P&S"));
            // Articles, "of" and the bracket tag are all dropped.
            Assert.Equal("Lord Rings", TextTool.RawTitle_GetKeywords("The Lord of the Rings [FS]"));
            // Runs of spaces become single hyphens, and the leading space is dropped.
            Assert.Equal("2009-05-19", TextTool.FormatReleaseDate(" 2009  05 19"));
            Assert.Equal(2009, TextTool.ExtractReleaseYear("2009-05-19"));
            Assert.Equal(19, TextTool.ExtractReleaseDay("2009-05-19"));
            // A month name instead of digits gives null.
            Assert.Null(TextTool.ExtractReleaseMonth("2009-May"));
        }

        // Job L5.20: the hash is the file size plus the 64-bit little-endian words of the first and last 64 KiB.
        [Fact]
        public void MovieHashOfSmallAndLargeFiles()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 });
                // Size 8, plus the first word 1, plus the last word 1, gives 10 (0xa), because an
                // 8-byte file is both the head block and the tail block.
                Assert.Equal("000000000000000a", OpenSubtitleIDTool.ComputeMovieHash(new FileInfo(path)));
                var big = new byte[3 * 65536];
                // The 7 at offset 65536 lies outside both the first and the last 64 KiB, so it
                // must not count. The expected sum is the size 0x30000 plus 1 and 2.
                big[0] = 1; big[65536] = 7; big[big.Length - 8] = 2;
                File.WriteAllBytes(path, big);
                Assert.Equal((0x30000 + 1 + 2).ToString("x16"), OpenSubtitleIDTool.ComputeMovieHash(new FileInfo(path)));
            }
            finally { File.Delete(path); }
            // Null must throw rather than produce a hash.
            Assert.Throws<ArgumentNullException>(() => OpenSubtitleIDTool.ComputeMovieHash((FileInfo)null));
        }

        // Job L5.18: title and largest thumbnail from a Blu-ray bdmt_eng.xml.
        [Fact]
        public void BluRayMetadata()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<disclib xmlns='urn:BDA:bdmv;disclib' xmlns:di='urn:BDA:bdmv;discinfo'><di:discinfo>"
                + "<di:title><di:name>My Movie</di:name></di:title><di:description>"
                + "<di:thumbnail href='small.jpg' size='416x240'/><di:thumbnail href='big.jpg' size='640x360'/>"
                + "<di:thumbnail href='odd.jpg' size='800'/></di:description></di:discinfo></disclib>");
            // GetTitle and GetThumbnail are private static, and Invoke wraps their exceptions in
            // TargetInvocationException, hence the InnerException check below.
            Func<string, object> call = name => typeof(BDMetadataTool).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(XmlDocument) }, null).Invoke(null, new object[] { doc });
            Assert.Equal("My Movie", call("GetTitle"));
            // The 640x360 image wins over 416x240, and the size "800" with no second dimension is
            // not chosen.
            Assert.Equal("big.jpg", call("GetThumbnail"));
            // Without the disclib root, the title lookup fails with a message that names it.
            doc.LoadXml("<other/>");
            var e = Assert.Throws<TargetInvocationException>(() => call("GetTitle"));
            Assert.Contains("disclib", e.InnerException.Message);
        }
    }
}
