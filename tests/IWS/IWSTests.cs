/*
 * Unit tests for the licensing, permission, sign-in, contract and video-metadata types, checked in
 * memory with no database. Two helpers build licences. LocalMac reads the machine's own adapter
 * address, and V2 builds a version-2 licence with a chosen age. The licence tests change one term
 * at a time and check the condition, the checksum or the feature set that follows. The tests share
 * no state, and each builds the objects it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;
using EltaTo.Config;
using EltaTo.IWS.Common;
using EltaTo.IWS.Common.Database.Data;
using EltaTo.IWS.Common.WCF.Contracts;
using EltaTo.IWS.Licensing;
using EltaTo.IWS.Upgrading;
using EltaTo.IWS.VideoMetadata;
using EltaTo.IWS.VideoMetadata.Database.Data;
using EltaTo.IWS.VideoMetadata.Database.Data.Base;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using Xunit;

namespace DRADEREX.Tests.IWS
{
    public class IWSTests
    {
        /// <summary>
        /// Test 1 expects this address to match none of the local adapters, so a licence bound to
        /// it fails the hardware check at the agent.
        /// </summary>
        const string ForeignMac = "02:00:DE:AD:BE:EF";

        /// <summary>
        /// Returns the first local adapter address whose cleaned form is 12 characters long, or
        /// null if no adapter qualifies, for example a machine with no network card.
        /// </summary>
        static string LocalMac()
        {
            return License.ListLocalMacAddresses().Select(pa => License.CleanMACAddress(pa.ToString())).FirstOrDefault(m => m.Length == 12);
        }

        /// <summary>
        /// Builds an enabled licence with a 30-day term that is bound to ForeignMac. Its age is set
        /// by createdDaysAgo: V2(31) is one day past its term and V2(29) is one day inside it.
        /// </summary>
        static OMSLicenseV2 V2(int createdDaysAgo = 0)
        {
            var l = new OMSLicenseV2 { Enabled = true, SwSerialNo = ForeignMac, HwSerialNo = "HW-1", Model = OMSModel.OMS2, OemId = OMS_OEMID.Definitive, ExpiresDays = 30 };
            // Set after the initializer so that the age is measured from the current time when the
            // test runs.
            l.Created = DateTime.Now.AddDays(-createdDaysAgo);
            // Fills the feature set from Model (OMS2 here), which the XML test later reads back as
            // a 500 GB storage limit.
            l.AssignFeaturesFromModel();
            l.AddPlayerMACAddress("00:11:22:33:44:55");
            return l;
        }

        // Job L7.1: licences made here are judged as the server and the agent judge them.
        [Fact]
        public void L7_1_LicenceConditionsAtServerAndAgent()
        {
            // A licence made 31 days ago with a 30-day term has expired in the server's view.
            Assert.Equal(LicenseCondition.ExpiredByServer, OMSLicenseV2.DetermineCondition_AtSever(V2(31)));
            var v2 = V2(29);
            Assert.Equal(LicenseCondition.OK, OMSLicenseV2.DetermineCondition_AtSever(v2));
            // The same licence passes at the server but fails at the agent, which also compares
            // SwSerialNo with the machine's own addresses.
            Assert.Equal(LicenseCondition.IncorrectHardware, OMSLicenseV2.DetermineCondition_AtAgent(v2));
            v2.SwSerialNo = LocalMac();
            Assert.Equal(LicenseCondition.OK, OMSLicenseV2.DetermineCondition_AtAgent(v2));
            // Once a condition of ExpiredByAgent is stored, the agent check keeps it even though
            // the hardware now matches.
            v2.Condition = LicenseCondition.ExpiredByAgent;
            Assert.Equal(LicenseCondition.ExpiredByAgent, OMSLicenseV2.DetermineCondition_AtAgent(v2));

            var v1 = new License { Enabled = false };
            Assert.Equal(LicenseCondition.Disabled, License.DetermineCondition_AtSever(v1));
            v1.Enabled = true;
            // An expiry one minute in the past is reported as ExpiredByServer even by the
            // agent-side check.
            v1.ExpiresDate = DateTime.Now.AddMinutes(-1);
            Assert.Equal(LicenseCondition.ExpiredByServer, License.DetermineCondition_AtAgent(v1));
            // The next expectation concerns hardware, so DateTime.MinValue must not count as an
            // expiry.
            v1.ExpiresDate = DateTime.MinValue;
            v1.AddMACAddress(ForeignMac);
            Assert.Equal(LicenseCondition.IncorrectHardware, License.DetermineCondition_AtAgent(v1));
            // One matching address in the list is enough: the foreign entry stays and the result
            // is still OK.
            v1.AddMACAddress(LocalMac());
            Assert.Equal(LicenseCondition.OK, License.DetermineCondition_AtAgent(v1));
        }

        // Job L7.2: the tamper sums survive a save and load of the licence and change when a term changes.
        [Fact]
        public void L7_2_TamperSumsSurviveSaveAndDetectChanges()
        {
            var v2 = V2(3);
            // The GUID makes the temporary file name unique, so parallel or repeated runs don't
            // read each other's files.
            var path = Path.Combine(Path.GetTempPath(), "iws-" + Guid.NewGuid().ToString("N") + ".xml");
            ConfigurationTool<OMSLicenseV2>.SaveToRobustFile(new FileInfo(path), v2);
            var loaded = ConfigurationTool<OMSLicenseV2>.LoadFromRobustFile(new FileInfo(path));
            // The hash must be computed only from values that survive XML serialization, or the
            // loaded copy would differ from the original.
            Assert.Equal(OMSLicenseV2.GenerateSHA1Sum(v2), OMSLicenseV2.GenerateSHA1Sum(loaded));
            loaded.Feature_StorageLimit_GB = 5000;
            Assert.NotEqual(OMSLicenseV2.GenerateSHA1Sum(v2), OMSLicenseV2.GenerateSHA1Sum(loaded));
            // Created and IssuedDate are copied so that the OEM is the only term that differs
            // between the two licences.
            var other = V2(3);
            other.Created = v2.Created;
            other.IssuedDate = v2.IssuedDate;
            other.OemId = OMS_OEMID.Beltetra;
            Assert.NotEqual(OMSLicenseV2.GenerateSHA1Sum(v2), OMSLicenseV2.GenerateSHA1Sum(other));

            var v1 = new License { Enabled = true, SwSerialNo = "SW", ModelId = "M1", LastEditedBy = "admin" };
            v1.AddFeature(License.FEATURE_KEY_MODE_VIDEO, "True");
            var sum = License.GenerateMD5Sum(v1);
            // An MD5 digest is 16 bytes, which is 32 characters in hexadecimal.
            Assert.Equal(32, sum.Length);
            v1.ExpiresDays = 1;
            Assert.NotEqual(sum, License.GenerateMD5Sum(v1));
        }

        // Job L7.3: features follow the model, and single features can be set and removed.
        [Fact]
        public void L7_3_FeaturesFollowTheModel()
        {
            // Parse accepts the lower-case model name.
            var l = new OMSLicenseV2 { Model = OMSModelHelper.Parse("oms-3") };
            l.AssignFeaturesFromModel();
            Assert.True(l.Feature_HasComponent_CDRipper && l.Feature_HasComponent_Server && !l.Feature_HasComponent_PlayFiServer);
            Assert.Equal(1000, l.Feature_StorageLimit_GB);
            // Assigning a second model replaces the features of the first: the CD ripper that
            // oms-3 set is gone afterwards.
            l.Model = OMSModelHelper.Parse("PFS-2");
            l.AssignFeaturesFromModel();
            Assert.True(l.Feature_HasComponent_PlayFiServer && !l.Feature_HasComponent_CDRipper);
            Assert.Equal(0, l.Feature_StorageLimit_GB);
            // A feature added with a null value doesn't count as enabled.
            l.AddFeature(OMSLicenseV2.FEATURE_KEY_MODE_AUDIO, null);
            Assert.False(l.Feature_HasMode_Audio);
            Assert.Equal(OMSModel.Duet_Plus, OMSModelHelper.Parse("Duet+"));
            Assert.Equal(4, OMSModelHelper.PlayerCount(OMSModel.Quartet));
            // Unknown clears every feature, including the audio key that was added by hand, so
            // AssignFeaturesFromModel resets the set rather than merging into it.
            l.Model = OMSModel.Unknown;
            l.AssignFeaturesFromModel();
            Assert.Empty(l.Features);

            // These setters store entries in the feature collection, so RemoveFeature by key
            // undoes them.
            var v1 = new License { Feature_HasComponent_Ayane = true, Feature_StorageLimit_GB = 250 };
            Assert.True(v1.Feature_HasComponent_Ayane && !v1.Feature_HasMode_Video);
            Assert.Equal(250, v1.Feature_StorageLimit_GB);
            v1.RemoveFeature(License.FEATURE_KEY_COMPONENT_AYANE);
            Assert.False(v1.Feature_HasComponent_Ayane);
        }

        // Job L7.4: MAC lists, serial numbers, the XML export and the condition and OEM names.
        [Fact]
        public void L7_4_LicenceHousekeeping()
        {
            // Colons, hyphens, dots and spaces are all removed, and the result is lower-case.
            Assert.Equal("001a2b3c4d5e", OMSLicenseV2.CleanMACAddress("00:1A-2b.3C 4d:5E"));
            var l = V2();
            // SwSerialNo keeps the address without separators but in upper case, unlike
            // CleanMACAddress.
            Assert.Equal("0200DEADBEEF", l.SwSerialNo);
            // Only five octets: the test expects this entry to be absent from PlayerMACs
            // afterwards.
            l.AddPlayerMACAddress("00:11:22:33:44");
            l.AddPlayerMACAddress("00-11-22-33-44-66");
            l.RemovePlayerMACAddress("00:11:22:33:44:55");
            // Of the three additions only the hyphenated 12-digit address remains, because the
            // short one isn't kept and the one that V2 added is removed.
            Assert.Equal(new[] { "001122334466" }, l.PlayerMACs.Keys);
            // After the given prefix come two characters and three hyphen-separated groups of
            // four, drawn from digits and a restricted set of letters.
            Assert.Matches("^AB[0-9ACEFGHJKMNPQRTUVWXY]{2}(-[0-9ACEFGHJKMNPQRTUVWXY]{4}){3}$", License.GenerateSerialNumber("AB"));

            var doc = new XmlDocument();
            doc.LoadXml(l.ToXmlString());
            // The export has a root named Exam2 that holds a single license element.
            var license = (XmlElement)doc.SelectSingleNode("/Exam2/license");
            Assert.Equal("Definitive", license.GetAttribute("oem_id"));
            // The exported server_hash is the same SHA-1 sum that the tamper check computes.
            Assert.Equal(OMSLicenseV2.GenerateSHA1Sum(l), license.GetAttribute("server_hash"));
            Assert.Equal("001122334466", doc.SelectSingleNode("//player_macs/mac").InnerText);
            // The model's storage limit is exported as a feature element whose key is
            // storage/gblimit.
            Assert.Equal("500", doc.SelectSingleNode("//feature[@key='storage/gblimit']/@value").Value);

            Assert.Equal(OMS_OEMID.Beltetra, OMS_OEMIDHelper.Parse(OMS_OEMIDHelper.ToString(OMS_OEMID.Beltetra)));
            // Parse doesn't depend on letter case.
            Assert.Equal(LicenseCondition.ExpiredByServer, LicenseConditionHelper.Parse("expiredbyserver"));
            // Any name it doesn't know gives Unparsable instead of an exception.
            Assert.Equal(LicenseCondition.Unparsable, LicenseConditionHelper.Parse("junk"));
            Assert.Equal("Incorrect Hardware", LicenseConditionHelper.ToPrettyString(LicenseConditionHelper.Parse(5)));
        }

        // Job L7.5: customer services expire, and staff permissions: specific grants, wildcards, and a deny above all.
        [Fact]
        public void L7_5_CustomerEntitlementAndEmployeePermissions()
        {
            var c = new CustomerRecord();
            // Each service has its own expiry time, and this one ends a day from now.
            c.AddService(CustomerRecord.SERVICE_IDENTIFY_VIDEO_3, DateTime.Now.AddDays(1));
            Assert.True(c.CanIdentifyVideo(3));
            // The grant for level 3 doesn't include level 1.
            Assert.False(c.CanIdentifyVideo(1));
            // Added under its literal key with an expiry a day ago, so the request check fails and
            // the service counts as expired.
            c.AddService("Request/Identify", DateTime.Now.AddDays(-1));
            Assert.False(c.CanMakeIdentificationRequest());
            Assert.True(c.IsServiceExpired(CustomerRecord.SERVICE_REQUEST_IDENTIFY));
            // The catch-all service covers level 1, which the level-3 grant didn't.
            c.AddService(CustomerRecord.SERVICE_IDENTIFY_ALL, DateTime.Now.AddDays(1));
            Assert.True(c.CanIdentifyVideo(1));

            var e = new EmployeeRecord();
            // The wildcard grants every key under Configuration.
            e.AddPermission("Configuration/*");
            e.AddPermission(EmployeeRecord.PERMISSION_KEY_LICENSE_GENERATE_KEY);
            Assert.True(e.CanManageConfiguration);
            Assert.True(e.CanGenerateLicenseKeys);
            // A grant for the single key-generation permission doesn't imply the broader
            // licence-management one.
            Assert.False(e.CanManageLicenses);
            Assert.False(e.CanViewData);
            // The setter grants deletion only, and editing stays denied.
            e.CanDeleteData = true;
            Assert.True(e.CanDeleteData && !e.CanEditData);
            // An explicit false on the any/any key overrides both the wildcard and the specific
            // grants.
            e.Permissions[EmployeeRecord.PERMISSION_KEY_ANY_ANY] = false;
            Assert.False(e.CanManageConfiguration || e.CanGenerateLicenseKeys || e.CanDeleteData);
        }

        // Job L7.8: initial tokens are handed out once; signed-in tokens expire after the lifetime or on sign-out.
        [Fact]
        public void L7_8_SignInTokens()
        {
            var auth = new UserAuthentication();
            var token = auth.NewInitialToken();
            // Initial tokens are 64 characters long.
            Assert.Equal(64, token.Length);
            // Removal ignores letter case. The second removal fails because an initial token can
            // be used only once.
            Assert.True(auth.RemoveInitialToken(token.ToLower()));
            Assert.False(auth.RemoveInitialToken(token));
            var user = new AuthorizedUser();
            auth.AddAuthorizedToken("abc", user);
            // Lookups of signed-in tokens also ignore case: the token was stored as "abc" and is
            // found as "ABC".
            Assert.Same(user, auth.GetSignedIn("ABC"));
            // Puts the sign-in one second beyond Lifetime, so the token has expired.
            user.SignedIn = DateTime.Now - auth.Lifetime - TimeSpan.FromSeconds(1);
            Assert.Null(auth.GetSignedIn("abc"));
            auth.AddAuthorizedToken("xyz", new AuthorizedUser());
            // Signing out in upper case removes the token that was stored in lower case.
            auth.SignOut("XYZ");
            Assert.Null(auth.GetSignedIn("xyz"));
        }

        // Job L7.9: the WCF contracts describe their operations, and the records they carry cross the wire.
        [Fact]
        public void L7_9_ContractsAndTheirRecords()
        {
            // The operation names come from the contract by WCF reflection and are sorted, so the
            // order in which they are declared doesn't matter.
            Assert.Equal(new[] { "ChangePassword", "GetAuthorizationToken", "SignIn", "SignOut" },
                ContractDescription.GetContract(typeof(ISignInContract)).Operations.Select(o => o.Name).OrderBy(n => n));
            Assert.Equal(3, ContractDescription.GetContract(typeof(IChangeLogContract)).Operations.Count);
            var e = new EmployeeRecord { Id = "E1", Name = "Eve", Enabled = true, LastEditedBy = "admin", Created = new DateTime(2012, 3, 4, 5, 6, 7) };
            e.AddPermission(EmployeeRecord.PERMISSION_KEY_DATA_ANY);
            var dcs = new DataContractSerializer(typeof(EmployeeRecord));
            var ms = new MemoryStream();
            dcs.WriteObject(ms, e);
            // WriteObject leaves the stream at its end, so it is rewound before reading.
            ms.Position = 0;
            var back = (EmployeeRecord)dcs.ReadObject(ms);
            Assert.Equal("E1", back.Id);
            // The permission granted before serialization survives it, since CanEditData follows
            // from the DATA_ANY key.
            Assert.True(back.Enabled && back.CanEditData);
            Assert.Equal(e.Created, back.Created);
            Assert.Equal("admin", back.LastEditedBy);
        }

        // Job L7.10: an import record becomes a medium with its disc IDs, which are matched against found IDs.
        [Fact]
        public void L7_10_MediumFromImportAndIdMatching()
        {
            var import = new ToImportRecord { Title = "Alien", VolumeLabel = "ALIEN_D1", FIDv3Identifier = "F3", MSIDIdentifier = "MS1", MSIDPrivateData = "pd" };
            var medium = new MediumEXRecord(import);
            // The medium's title joins the import title and the volume label in parentheses.
            Assert.Equal("Alien (ALIEN_D1)", medium.Title);
            // One ID is made for each identifier the import supplies, FusionIDv3 first and then
            // MicrosoftID.
            Assert.Equal(new[] { DiscIDKind.FusionIDv3, DiscIDKind.MicrosoftID }, medium.Ids.Select(i => i.Kind).ToArray());
            var found = new List<BaseIDRecord> { new BaseIDRecord { Kind = DiscIDKind.MicrosoftID, Identifier = "ms1" } };
            // Identifiers are compared without regard to case: "ms1" matches "MS1", giving a score
            // of 1.
            Assert.Equal(1, medium.MatchScore(found));
            Assert.True(medium.MatchAll(found));
            // A found ID of a kind that the medium doesn't hold leaves the score unchanged but
            // makes MatchAll false.
            found.Add(new BaseIDRecord { Kind = DiscIDKind.FusionIDv2, Identifier = "F2" });
            Assert.Equal(1, medium.MatchScore(found));
            Assert.False(medium.MatchAll(found));
            // The kind exists on the medium but the identifier differs, and this conflict scores
            // -1 rather than 0.
            Assert.Equal(-1, medium.MatchScore(new List<BaseIDRecord> { new BaseIDRecord { Kind = DiscIDKind.FusionIDv3, Identifier = "MS1" } }));
            // A medium with no IDs scores 0.
            Assert.Equal(0, new MediumEXRecord().MatchScore(found));

            // Copies the fields of a CutRecord into the extended record, which the cast below
            // shows is itself a CutRecord.
            var cut = new CutEXRecord(new CutRecord { Id = 7, ProgramId = 9, VerifyLevel = 3, TitleDisplay = "Alien", ReleaseDate = new ReleaseDate(1979) });
            Assert.Equal(7, cut.Id);
            Assert.Equal(3, cut.VerifyLevel);
            Assert.Equal(9, ((CutRecord)cut).ProgramId);
            Assert.Equal("1979", cut.ReleaseDate.ToString());
            // Participants are equal when both Id and Kind match, and a different Kind breaks
            // equality.
            Assert.Equal(new ParticipantEXRecord { Id = 1, Kind = ParticipantKind.Actor }, new ParticipantEXRecord { Id = 1, Kind = ParticipantKind.Actor });
            Assert.NotEqual(new ParticipantEXRecord { Id = 1, Kind = ParticipantKind.Actor }, new ParticipantEXRecord { Id = 1, Kind = ParticipantKind.Director });
            // StandardGenres returns the built-in genre list, each with its own verify level.
            Assert.Equal(1000, GenreRecord.StandardGenres().First(g => g.Name == "Action").VerifyLevel);
        }

        // Job L7.12: dimensions parse what they format; backup items key on their trimmed, upper-case id.
        [Fact]
        public void L7_12_DimensionsAndBackupItems()
        {
            // Each named value must survive a round trip through its string form.
            foreach (var d in new[] { DimensionsPresent.Two, DimensionsPresent.Three, DimensionsPresent.TwoAndThree })
                Assert.Equal(d, DimensionsPresentHelper.Parse(DimensionsPresentHelper.ToString(d)));
            // The integer overload of Parse is expected to yield Two for this input.
            Assert.Equal(DimensionsPresent.Two, DimensionsPresentHelper.Parse(9));
            // The key trims the Id and turns it to upper case, so differently spaced or cased Ids
            // give the same key.
            Assert.Equal("SERVER CONFIG", new BackupRestoreFile { Id = " server config ", Location = "cfg" }.Key);
        }
    }
}
