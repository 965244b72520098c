/*
 * Covers the robust configuration serializer, the INI file class, the clone helpers and the
 * language manager, each using temporary files or folders that a finally block deletes.
 * ConfigProbe gathers one member of each kind the serializer must handle: private fields, a list,
 * bool, an int with a DefaultValue, DateTime, an enum, two dictionaries and an IPAddress with a
 * private setter, plus the log filters it inherits. Read deserializes an XML string straight into
 * a ConfigProbe. The first two tests show what a full round trip keeps and how damaged input is
 * handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using Alvotor.Logging;
using Alvotor.Utilities.Cloning;
using Alvotor.Utilities.ConfigurationSerializer;
using Alvotor.Utilities.INI;
using Alvotor.Utilities.Internationalization;
using EltaTo.Config;
using Xunit;

namespace DRADEREX.Tests.Utilities
{
    // Shaped like 001's Configuration on 003's ConfigurationBase, with the member kinds of 003's Peer
    // and RebootSchedule and 007's License and DBConfig.
    [RobustConfigurationContract(Name = "Probe", Namespace = "http://example.test/probe")]
    public class ConfigProbe : ConfigurationBase
    {
        /// <summary>
        /// Private fields are marked directly, so the serializer must handle fields as well as
        /// properties; Serial and Macs expose them read-only.
        /// </summary>
        [RobustConfigurationMember(Name = "Serial")] private string _serial = "";
        [RobustConfigurationMember(Name = "Macs")] private List<string> _macs = new List<string>();
        [RobustConfigurationMember] public bool Enabled { get; set; }
        /// <summary>
        /// The DefaultValue is text and applies only when the element is absent: the constructor's
        /// 3 is what a new object holds, and 7 is what a read with no Hour element produces.
        /// </summary>
        [RobustConfigurationMember(DefaultValue = "7")] public int Hour { get; set; }
        [RobustConfigurationMember] public DateTime Expires { get; set; }
        [RobustConfigurationMember] public DayOfWeek Day { get; set; }
        [RobustConfigurationMember] public Dictionary<string, bool> Players { get; set; }
        [RobustConfigurationMember] public Dictionary<string, string> Features { get; set; }
        /// <summary>
        /// With a private setter, only a constructor or the serializer can set Address; the
        /// parameterless constructor starts it at loopback, which stays when the stored text is not
        /// an address.
        /// </summary>
        [RobustConfigurationMember] public IPAddress Address { get; private set; }

        /// <summary>
        /// The values a damaged read keeps (Hour before its default is applied, Address at
        /// loopback) are the ones this constructor sets.
        /// </summary>
        private ConfigProbe() { Hour = 3; Address = IPAddress.Loopback; }
        public ConfigProbe(string serial, IPAddress address) : this() { _serial = serial; Address = address; }
        public string Serial { get { return _serial; } }
        public List<string> Macs { get { return _macs; } }
    }

    public class ConfigurationTests
    {
        static object Read(string xml)
        {
            // The serializer is built for ConfigProbe but returns object, so callers cast the
            // result.
            return new RobustConfigurationSerializer(typeof(ConfigProbe)).Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        // Job L5.7: 003's ConfigurationTool saves a marked object through the serializer and loads it back.
        [Fact]
        public void SerializerRoundTripsEveryMemberKind()
        {
            // Every member gets a value other than its default, so a member lost on save or load
            // fails its own assertion.
            var item = new ConfigProbe("SN-1", IPAddress.Parse("10.1.2.3")) { Enabled = true, Hour = 23, Expires = new DateTime(2031, 2, 3, 16, 5, 6, DateTimeKind.Utc), Day = DayOfWeek.Friday };
            // LogFilter comes from ConfigurationBase, so this checks that inherited members are
            // saved too.
            item.LogFilter = LogLevel.Error;
            item.Macs.Add("001122334455");
            item.Players = new Dictionary<string, bool> { { "aa", true }, { "bb", false } };
            // The "quote" value holds XML special characters, so the round trip shows they are
            // escaped and restored.
            item.Features = new Dictionary<string, string> { { "storage/gblimit", "500" }, { "quote", "a<b & 'c'" } };
            // The folder is new, so the save has to create it; the finally block deletes it along
            // with its contents.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "probe.xml"));
            try
            {
                ConfigurationTool<ConfigProbe>.SaveToRobustFile(file, item);
                var back = ConfigurationTool<ConfigProbe>.LoadFromRobustFile(new FileInfo(file.FullName));
                Assert.Equal("SN-1", back.Serial);
                Assert.Equal(new[] { "001122334455" }, back.Macs);
                Assert.True(back.Enabled);
                Assert.Equal(23, back.Hour);
                Assert.Equal(item.Expires, back.Expires);
                // Kind is checked separately because DateTime equality compares only ticks and
                // ignores Kind.
                Assert.Equal(DateTimeKind.Utc, back.Expires.Kind);
                Assert.Equal(DayOfWeek.Friday, back.Day);
                Assert.Equal(LogLevel.Error, back.LogFilter);
                Assert.Equal(item.Players, back.Players);
                Assert.Equal(item.Features, back.Features);
                Assert.Equal(IPAddress.Parse("10.1.2.3"), back.Address);
            }
            finally { file.Directory.Delete(true); }
        }

        // Job L5.7: a missing member takes its DefaultValue; an unreadable one keeps the constructor's
        // value; the root and namespace are not checked; broken XML is a RobustConfigurationException.
        [Fact]
        public void SerializerReadsRobustlyAndRejectsBrokenXml()
        {
            // The root element is not Probe, and every value except the log filter is unreadable.
            // Hour is absent and gets its DefaultValue 7; Enabled stays false; Day stays Sunday,
            // the enum's zero value; Address keeps the constructor's loopback.
            var back = (ConfigProbe)Read("<Other><Enabled>maybe</Enabled><Day>Funday</Day><Address>not-an-ip</Address><SnebsLogFilter>warning</SnebsLogFilter></Other>");
            Assert.Equal(7, back.Hour);
            Assert.False(back.Enabled);
            Assert.Equal(DayOfWeek.Sunday, back.Day);
            Assert.Equal(IPAddress.Loopback, back.Address);
            // The one readable element fills SnebsLogFilter, while LogFilter, absent from the XML,
            // is expected to be Warning.
            Assert.Equal(LogLevel.Warn, back.SnebsLogFilter);
            Assert.Equal(LogLevel.Warning, back.LogFilter);
            // An unclosed element makes the XML malformed, and that is refused with an exception
            // instead of being read leniently.
            Assert.Throws<RobustConfigurationException>(() => Read("<Probe><Hour>1</Probe>"));
        }

        // Job L5.16: values written to an INI file are read back from disk; missing keys throw.
        [Fact]
        public void IniFileWritesAndReadsBack()
        {
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "a.ini"));
            try
            {
                var ini = new INIFile(file);
                // The value holds '=' and is read back whole, so only the first '=' on a line
                // separates key from value.
                ini.WriteString("Main", "Name", "x=y");
                ini.WriteInt("Main", "Count", 42);
                ini.WriteBool("Flags", "On", true);
                // BoolAsInt changes how later booleans are written: On was written with the
                // default setting and Off after the switch, and both read back correctly.
                ini.BoolAsInt = false;
                ini.WriteBool("Flags", "Off", false);
                ini.WriteEmptyString("Flags", "Blank");
                ini.Save();

                var back = new INIFile(new FileInfo(file.FullName));
                // Sections are listed in the order they were first written.
                Assert.Equal(new[] { "Main", "Flags" }, back.ListSections());
                Assert.Equal("x=y", back.ReadString("Main", "Name"));
                Assert.Equal(42, back.ReadInt("Main", "Count"));
                Assert.True(back.ReadBool("Flags", "On"));
                Assert.False(back.ReadBool("Flags", "Off"));
                // A key written with WriteEmptyString throws on reading just like a missing key,
                // and HasKey throws for a missing section instead of returning false.
                Assert.Throws<Exception>(() => back.ReadString("Flags", "Blank"));
                Assert.Throws<Exception>(() => back.ReadString("Main", "Nope"));
                Assert.Throws<Exception>(() => back.HasKey("Nope", "Name"));
                back.DeleteKey("Main", "Name");
                Assert.False(back.HasKey("Main", "Name"));

                // A section or key given twice loads; the last value wins.
                File.WriteAllText(file.FullName, "[A]\r\nk=1\r\n[A]\r\nk=2\r\n");
                Assert.Equal("2", new INIFile(new FileInfo(file.FullName)).ReadString("A", "k"));
                // Spaces around the equals sign belong to neither key nor value.
                File.WriteAllText(file.FullName, "[A]\r\nk = 3\r\n");
                Assert.Equal("3", new INIFile(new FileInfo(file.FullName)).ReadString("A", "k"));
            }
            finally { file.Directory.Delete(true); }
        }

        /// <summary>
        /// The type is marked for both data-contract and binary serialization so that each clone
        /// form can copy it; Children makes a graph deeper than one object.
        /// </summary>
        [DataContract]
        [Serializable]
        public class Node
        {
            [DataMember] public string Name;
            [DataMember] public List<Node> Children = new List<Node>();
        }

        // Job L5.5: both clone forms copy the whole graph; a type that is not serializable is refused.
        [Fact]
        public void CloneToolCopiesDeeply()
        {
            var root = new Node { Name = "root" };
            root.Children.Add(new Node { Name = "kid" });
            foreach (var copy in new[] { CloneTool.SCloneDC(root), CloneTool.SCloneB(root) })
            {
                // NotSame is checked on the child, not the root, which shows the copy reaches
                // inside the graph.
                Assert.NotSame(root.Children[0], copy.Children[0]);
                Assert.Equal("kid", copy.Children[0].Name);
            }
            Assert.Null(CloneTool.SCloneDC<Node>(null));
            // The test class is not marked serializable, so SCloneB refuses it with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => CloneTool.SCloneB(this));
        }

        // Job L5.17: the manager lists the dictionaries in its folder, selects one, announces it and
        // translates through it; unknown keys and no selection give the key back.
        [Fact]
        public void LanguageManagerSelectsAndTranslates()
        {
            var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            dir.Create();
            try
            {
                var info = new LanguageInformation { Name = "Deutsch", LCID = 1031 };
                new LanguageDictionary(info, new Dictionary<string, string> { { "Open", "Öffnen" }, { "Save {0}", "{0} speichern" } })
                    .Write(new FileInfo(Path.Combine(dir.FullName, "de.xml")));

                // GetInstance takes the folder and TranslationLocation reports it back; Clear
                // removes any selection left on the instance, after which Lookup returns the key
                // unchanged.
                var manager = LanguageManager.GetInstance(dir);
                Assert.Equal(dir.FullName, manager.TranslationLocation.FullName);
                manager.Clear();
                Assert.Equal("Open", manager.Lookup("Open"));
                var found = manager.GetAvailableLanguages();
                Assert.Single(found);
                // ToString gives the language name followed by the LCID in parentheses.
                Assert.Equal("Deutsch (1031)", found[0].ToString());

                LanguageInformation selected = null;
                manager.OnSelected += i => selected = i;
                manager.Select(found[0]);
                // OnSelected has fired with the chosen language by the time Select returns, so
                // selected is already set here.
                Assert.Equal(1031, selected.LCID);
                Assert.Equal("Öffnen", manager.Lookup("Open"));
                Assert.Equal("{0} speichern", manager.Lookup("Save {0}"));
                Assert.Equal("Close", manager.Lookup("Close"));
                manager.PerformTranslation = false;
                // With PerformTranslation off, Lookup returns null rather than the key, so callers
                // have to handle null; the setting is switched back on afterwards.
                Assert.Null(manager.Lookup("Open"));
                manager.PerformTranslation = true;
            }
            finally { dir.Delete(true); }
        }
    }
}
