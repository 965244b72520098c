/*
 * Exercises the library's extension methods on strings, enums, binary readers, byte arrays,
 * colours, file system objects, XML elements, streams, time spans and collections. Each test
 * asserts exact outputs for ordinary input and for edge input. The tests share no state. They use
 * in-memory streams and XML documents, plus one uniquely named temporary directory that is deleted
 * in a finally block. Most assertions pin the fallback rule that bad, missing or out-of-range
 * input returns the supplied default, and a few assert the exceptions instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using Alvotor.Logging;
using Alvotor.Utilities;
using Alvotor.Utilities.Extensions;
using Xunit;

namespace DRADEREX.Tests.Utilities
{
    public class ExtensionsTests
    {
        // Job L5.10: Pop, SafeSubstring, hex, ToIntDef and word truncation.
        [Fact]
        public void StringExtensionsSplitAndConvert()
        {
            string rest;
            // Splits at the first separator only, so the remainder keeps the later "=".
            Assert.Equal("key", "key=value=x".Pop("=", out rest));
            Assert.Equal("value=x", rest);
            // With no separator the whole string comes back and the remainder is empty, not null.
            Assert.Equal("none", "none".Pop("=", out rest));
            Assert.Equal("", rest);
            // Start 3 with length 10 runs past the end of "hello", so the length is clipped to the
            // two remaining characters.
            Assert.Equal("lo", "hello".SafeSubstring(3, 10));
            // A start beyond the end of the string yields the given default instead of an
            // exception.
            Assert.Equal("dflt", "hello".SafeSubstring(9, 1, "dflt"));
            // An odd digit count is read as if padded with a leading zero, so "abc" becomes 0a bc.
            Assert.Equal(new byte[] { 0x0a, 0xbc }, "abc".GetBytesFromHex());
            // Surrounding spaces are trimmed before parsing, but a trailing non-digit, as on the
            // next line, gives the default.
            Assert.Equal(12, " 12 ".ToIntDef(-1));
            Assert.Equal(-1, "12a".ToIntDef(-1));
            // The 15-character text is cut back to the whole words "the quick", and the ellipsis
            // is appended.
            Assert.Equal("the quick...", "the quick brown".TruncateAtWord(12, true));
            Assert.True("   ".IsNullOrReallyEmpty());
            Assert.True("Hello".Contains("ELL", StringComparison.OrdinalIgnoreCase));
            // False because "z" is absent; every item must be found.
            Assert.False("abc".ContainsAll(new List<string> { "a", "z" }, StringComparison.Ordinal));
        }

        enum Shade { Light, Dark }

        // Job L5.11: a name parses (case by request); anything else, numbers included, gives the default.
        [Fact]
        public void EnumTryParseFallsBackToDefault()
        {
            // The input is trimmed before matching, and case is ignored only when asked, as the
            // next line shows.
            Assert.Equal(Shade.Dark, " dark ".TryParse(Shade.Light, ignoreCase: true));
            Assert.Equal(Shade.Light, "dark".TryParse(Shade.Light, ignoreCase: false));
            // Digits are refused even though they could cast to an enum value, so the default
            // comes back.
            Assert.Equal(Shade.Light, "7".TryParse(Shade.Light, true));
            // A null string gives the default without throwing.
            Assert.Equal(Shade.Dark, ((string)null).TryParse(Shade.Dark, true));
            Assert.Equal(LogLevel.Warn, EnumExtensions.TryParse("Warning", LogLevel.Critical, true));
        }

        // Job L5.4: byte reversal and big-endian reads; fixed-width text is cut at NUL but consumes the field.
        [Fact]
        public void BigEndianReads()
        {
            Assert.Equal((ushort)0x3412, ByteOrderTool.ReverseBytes((ushort)0x1234));
            Assert.Equal(0x0807060504030201UL, ByteOrderTool.ReverseBytes(0x0102030405060708UL));
            // Layout: 2 bytes for the ushort, 4 for the uint, 8 for the ulong, a 4-byte text field
            // "AB\0C", then a 0xff sentinel.
            var data = new byte[] { 0x12, 0x34, 0x01, 0x02, 0x03, 0x04, 0, 0, 0, 0, 0, 0, 0, 9, (byte)'A', (byte)'B', 0, (byte)'C', 0xff };
            using (var r = new BinaryReader(new MemoryStream(data)))
            {
                Assert.Equal((ushort)0x1234, r.ReadUInt16_BidEndian());
                Assert.Equal(0x01020304u, r.ReadUInt32_BidEndian());
                // Seven zero bytes and then 9, read most significant byte first, give 9.
                Assert.Equal(9UL, r.ReadUInt64_BidEndian());
                // The text stops at the NUL and drops "C", yet all four bytes are consumed, as the
                // sentinel read below proves.
                Assert.Equal("AB", r.ReadString(4));
                Assert.Equal(0xff, r.ReadByte());
            }
        }

        // Job L5.12: hex text of bytes and colours, and bit fields across byte boundaries.
        [Fact]
        public void ByteArrayBitsAndColourHex()
        {
            Assert.Equal("0aff", new byte[] { 0x0a, 0xff }.ToHexString());
            // Alpha comes first, so ARGB 255,255,128,0 prints as ff ff 80 00.
            Assert.Equal("ffff8000", Color.FromArgb(255, 255, 128, 0).ToHexString());
            // Six digits are read as RGB with alpha 255.
            Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), ColorExtensions.FromHexString("010203").ToArgb());
            // Four digits are not accepted and give Color.Empty.
            Assert.Equal(Color.Empty, ColorExtensions.FromHexString("0102"));

            var bits = new byte[2];
            // Bits 6 to 9 inclusive receive 0xB (binary 1011) with the lowest value bit at bit 6.
            // Bits 6, 7 and 9 end up set and bit 8 clear, so byte 0 is 0xC0 and byte 1 is 0x02.
            bits.SetBits(6, 9, 0xB);
            Assert.Equal(new byte[] { 0xC0, 0x02 }, bits);
            Assert.Equal(0xB, bits.GetBits(6, 9));
            // Toggling bit 1 of byte 1 clears overall bit 9, which was set above.
            Assert.True(bits.ToggleBit(1, 1).GetBit(9) == false);
            // 9 does not fit in the three bits 0 to 2, and the read-back below expects the field's
            // maximum, 7.
            bits.SetBits(0, 2, 9);
            Assert.Equal(7, bits.GetBits(0, 2));
            // Two bytes hold bits 0 to 15, so bit 16 is out of range.
            Assert.Throws<Exception>(() => bits.GetBit(16));
        }

        // Job L5.13: paths under a directory, existence from disk, extension handling.
        [Fact]
        public void FileSystemExtensions()
        {
            // A fresh GUID name gives a directory that does not exist yet.
            var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var sep = Path.DirectorySeparatorChar;
            Assert.False(dir.ReallyExists());
            // The surrounding spaces and the leading separators are stripped, so the path lands
            // under dir rather than at the root.
            var file = dir.GetFileInfo(" " + sep + sep + "sub" + sep + "movie.part.mkv ");
            Assert.Equal(dir.FullName + sep + "sub" + sep + "movie.part.mkv", file.FullName);
            // Only the last extension is removed.
            Assert.Equal("movie.part", file.NameWithoutExtension());
            Assert.Equal("mkv", file.ExtensionWithoutDot());
            Assert.Equal("movie.part.srt", file.ReplaceExtension("srt").Name);
            Assert.Equal(dir.FullName + sep + "art", dir.GetDirectoryInfo(sep + "art").FullName);
            Directory.CreateDirectory(file.DirectoryName);
            try
            {
                File.WriteAllText(file.FullName, "x");
                // ReallyExists is expected to give the current disk state, which FileInfo.Exists
                // can miss because it caches its answer.
                Assert.True(dir.ReallyExists());
                Assert.True(file.ReallyExists());
            }
            finally { dir.Delete(true); }
            // After the recursive delete, the same FileInfo must report false.
            Assert.False(file.ReallyExists());
        }

        // Job L5.14: typed attributes and child elements read back what was written; bad or missing
        // text gives the default.
        [Fact]
        public void XmlTypedValuesRoundTrip()
        {
            var doc = new XmlDocument();
            var e = doc.CreateElement("item");
            doc.AppendChild(e);
            // The 250 ms part checks that the stored date text keeps milliseconds, since the
            // equality checks below are exact.
            var when = new DateTime(2012, 5, 6, 15, 30, 0, 250);
            e.SetAttribute_AsInt("rank", 3);
            e.SetAttribute_AsBool("on", true);
            e.SetAttribute_AsDTS("edited", when);
            e.SetAttribute_AsLogLevel("log", LogLevel.Error);
            e.SetAttribute_AsTimeSpan("len", TimeSpan.FromMinutes(90));
            e.SetChildElement_AsDTS("created", when);
            e.SetChildElement_AsEnum("day", DayOfWeek.Monday);
            // The third argument is expected on the child element as its userhelp attribute, which
            // is checked further down.
            e.SetChildElement_AsString("note", "hi", "help");

            Assert.Equal(3, e.GetAttribute_AsInt("rank"));
            // A missing attribute read with no default given comes back as 0.
            Assert.Equal(0, e.GetAttribute_AsInt("missing"));
            Assert.True(e.GetAttribute_AsBool("on", false));
            Assert.Equal(when, e.GetAttribute_AsDTS("edited", DateTime.MinValue));
            Assert.Equal(when, e.GetChildElement_AsDTS("created", DateTime.MinValue));
            Assert.Equal(LogLevel.Error, e.GetAttribute_AsLogLevel("log"));
            // A missing log level falls back to Critical.
            Assert.Equal(LogLevel.Critical, e.GetAttribute_AsLogLevel("missing"));
            Assert.Equal(TimeSpan.FromMinutes(90), e.GetAttribute_AsTimeSpan("len", TimeSpan.Zero));
            Assert.Equal(DayOfWeek.Monday, e.GetChildElement_AsEnum("day", DayOfWeek.Sunday));
            Assert.Equal("hi", e.GetChildElement_AsString("note", ""));
            Assert.Equal("help", e.GetChildElement("note").GetAttribute("userhelp"));
            // Text with trailing letters is not partly parsed, so the default is returned.
            e.SetAttribute("rank", "12abc");
            Assert.Equal(-1, e.GetAttribute_AsInt("rank", -1));
            Assert.Equal(5L, e.GetChildElement_AsLong("none", 5L));
            // An empty attribute name throws instead of returning a default.
            Assert.Throws<ArgumentNullException>(() => e.GetAttribute_AsInt(""));
        }

        // Job L5.15: safe division, copying streams, time spans as text, lists and sets.
        [Fact]
        public void MiscExtensions()
        {
            // A zero divisor returns the supplied default instead of throwing.
            Assert.Equal(-1, 5.SafeDivide(0, -1));
            Assert.Equal(2.5d, 5d.SafeDivide(2d));
            var src = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));
            src.Position = 4;
            var dest = new MemoryStream();
            // The call is static with a Stream-typed source because the instance Stream.CopyTo
            // would win over the extension. Copying starts at the current position, 4.
            StreamExtensions.CopyTo((Stream)src, dest);
            Assert.Equal("456789", Encoding.ASCII.GetString(dest.ToArray()));
            // Hours are unpadded and are dropped when zero, as the next line shows; the line after
            // shows that 25 hours are not folded into days.
            Assert.Equal("1:02:03", new TimeSpan(1, 2, 3).ToEasyString());
            Assert.Equal("0:07", TimeSpan.FromSeconds(7).ToEasyString());
            Assert.Equal("25:00:00", TimeSpan.FromHours(25).ToEasyString());
            // 2 days, 1 hour and 5 minutes, limited to two units, drops the minutes, and 1 takes
            // the singular "hour".
            Assert.Equal("2 days, 1 hour", new TimeSpan(2, 1, 5, 0).ToPrettyString(2));
            // Items after the limit of 2 are replaced by "...".
            Assert.Equal("a, b, ...", new List<string> { "a", "b", "c" }.ToString_SeparatedBy(", ", 2));
            var list = new List<int> { 1, 2, 3, 4, 5 };
            // Shuffle followed by Sort must give back the original five values, which shows
            // nothing was lost or duplicated.
            list.Shuffle();
            list.Sort();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list);
            Assert.True(list.ContainsAll(new[] { 2, 5 }) && !list.ContainsAny(new[] { 9 }));
            Assert.True(new[] { "A" }.ContainsString("a", StringComparison.OrdinalIgnoreCase));
        }
    }
}
