/*
 * Holds one software license record, serialized both as a data contract and through the
 * configuration serializer, together with static helpers that issue serial numbers, fingerprint a
 * license and judge whether it is usable. Feature flags and limits live as strings in the Features
 * dictionary, and typed Feature_* properties read and write them through parse and format helpers.
 * GenerateMD5Sum builds one text from the record's fields in a fixed order and hashes it.
 * DetermineCondition_AtSever checks enabled state and expiry; DetermineCondition_AtAgent runs that
 * check and then requires a local network adapter address to match the license's MAC list, with
 * both sides passed through CleanMACAddress so their forms compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;

using Alvotor.Utilities.ConfigurationSerializer;
using Alvotor.Utilities.Cryptography;
using Alvotor.Utilities.Extensions;

using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.Licensing
{
    /// <summary>
    /// Members carrying both serializer attributes travel in each form; the Feature_* properties
    /// carry neither and persist only through Features.
    /// </summary>
    [DataContract(Name = "License", Namespace = "http://www.alvotor.com/draderex/2012")]
    [RobustConfigurationContract(Name = "License", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class License : BaseRecordCE
    {
        /// <summary>
        /// Null assignments are ignored, here and in the other string setters, so these fields
        /// never hold null; ToString and GenerateMD5Sum call string methods on them without checks.
        /// </summary>
        private string _hwSerialNo = "";

        [RobustConfigurationMember]
        [DataMember]
        public string HwSerialNo
        {
            get
            {
                return this._hwSerialNo;
            }
            set
            {
                if (value != null) { this._hwSerialNo = value; }
            }
        }

        private string _swSerialNo = "";
        [RobustConfigurationMember]
        [DataMember]
        public string SwSerialNo
        {
            get
            {
                return this._swSerialNo;
            }
            set
            {
                if (value != null) { this._swSerialNo = value; }
            }
        }

        private string _modelId = "";
        [RobustConfigurationMember]
        [DataMember]
        public string ModelId
        {
            get
            {
                return this._modelId;
            }
            set
            {
                if (value != null) { this._modelId = value; }
            }
        }

        /// <summary>
        /// Checked first by DetermineCondition_AtSever, so a disabled license reports Disabled even
        /// when it has also expired.
        /// </summary>
        private bool _enabled = false;
        [RobustConfigurationMember]
        [DataMember]
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
            }
        }

        /// <summary>
        /// Keys into Features used by the typed properties below; entries with any other key are
        /// kept and hashed but have no typed accessor.
        /// </summary>
        public static string FEATURE_KEY_COMPONENT_AKEMISERVER = "component/akemi/server";
        public static string FEATURE_KEY_COMPONENT_AYANE = "component/ayane";
        public static string FEATURE_KEY_COMPONENT_PLEXMC = "component/plexmc";

        public static string FEATURE_KEY_MODE_VIDEO = "mode/video";
        public static string FEATURE_KEY_MODE_AUDIO = "mode/audio";
        public static string FEATURE_KEY_MODE_IMAGE = "mode/image";

        public static string FEATURE_KEY_STORAGE_GBLIMIT = "storage/gblimit";

        /// <summary>
        /// Keys are cleaned addresses. AddMACAddress always stores true, and
        /// DetermineCondition_AtAgent checks only whether a key exists, never its value. Matching
        /// is case-sensitive, so a key must be in cleaned lower-case form to match.
        /// </summary>
        private Dictionary<string, bool> _macAddresses = new Dictionary<string, bool>();
        [RobustConfigurationMember]
        [DataMember]
        public Dictionary<string, bool> MACAddresses
        {
            get
            {
                return this._macAddresses;
            }
            set
            {
                if (value != null) { this._macAddresses = value; }
            }
        }
        public void AddMACAddress(string macAddress)
        {
            // Example: "00-1A-2B-3C-4D-5E" cleans to "001a2b3c4d5e", which has the required 12
            // characters; a cleaned result of any other length is ignored without error.
            string mac = CleanMACAddress(macAddress: macAddress);
            if (string.IsNullOrEmpty(value: mac)) { return; }
            if (mac.Length != 12) { return; }

            lock (this._macAddresses)
            {
                // An existing key is left as it is, so adding the same address twice stores one
                // entry.
                if (!this._macAddresses.ContainsKey(key: mac)) { this._macAddresses.Add(key: mac, value: true); }
            }
        }
        public void RemoveMACAddress(string macAddress)
        {
            // There is no length check here, so any address whose cleaned form equals a stored key
            // is removed.
            string mac = CleanMACAddress(macAddress: macAddress);
            if (string.IsNullOrEmpty(value: mac)) { return; }

            lock (this._macAddresses)
            {
                if (this._macAddresses.ContainsKey(key: mac)) { this._macAddresses.Remove(key: mac); }
            }
        }

        /// <summary>
        /// Values are text: booleans as "True" or "False" and integers in decimal, as written by
        /// the Feature_Set* helpers.
        /// </summary>
        private Dictionary<string, string> _features = new Dictionary<string, string>();
        [RobustConfigurationMember]
        [DataMember]
        public Dictionary<string, string> Features
        {
            get
            {
                return this._features;
            }
            set
            {
                if (value != null) { this._features = value; }
            }
        }
        /// <summary>
        /// A null or empty value deletes an existing entry and adds nothing for a new id, so this
        /// method never stores an empty value.
        /// </summary>
        public void AddFeature(string id, string value)
        {
            if (string.IsNullOrEmpty(value: id)) { return; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: id))
                {
                    if (string.IsNullOrEmpty(value: value)) { this._features.Remove(key: id); }
                    else { this._features[key: id] = value; }
                }
                else
                {
                    if (!string.IsNullOrEmpty(value: value)) { this._features.Add(key: id, value: value); }
                }
            }
        }
        public void RemoveFeature(string id)
        {
            if (string.IsNullOrEmpty(value: id)) { return; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: id)) { this._features.Remove(key: id); }
            }
        }
        /// <summary>
        /// Returns false when the key is missing or its text does not parse. Boolean.Parse ignores
        /// case, so "true" and "TRUE" read as true, while "1" or "yes" throws, is caught and gives
        /// false.
        /// </summary>
        protected bool Feature_GetBooleanValue(string key)
        {
            if (String.IsNullOrEmpty(value: key)) { return false; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: key))
                {
                    string value = this._features [ key: key ];
                    
                    try
                    {
                        return Boolean.Parse(value: value);
                    }
                    catch { ; }
                }

                return false;
            }
        }
        /// <summary>
        /// Writes "True" or "False". Setting false keeps the key in Features rather than removing
        /// it, which still changes the GenerateMD5Sum input.
        /// </summary>
        protected void Feature_SetBooleanValue(string key, bool value)
        {
            if (String.IsNullOrEmpty(value: key)) { return; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: key)) { this._features[key: key] = value.ToString(); }
                else { this._features.Add(key: key, value: value.ToString()); }
            }
        }

        /// <summary>
        /// Like the other Feature_* properties, this holds no state of its own; it is a typed view
        /// over one Features entry.
        /// </summary>
        public bool Feature_HasComponent_AkemiServer
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_COMPONENT_AKEMISERVER); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_COMPONENT_AKEMISERVER, value: value); }
        }

        public bool Feature_HasComponent_Ayane
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_COMPONENT_AYANE); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_COMPONENT_AYANE, value: value); }
        }

        public bool Feature_HasComponent_PlexMC
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_COMPONENT_PLEXMC); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_COMPONENT_PLEXMC, value: value); }
        }

        public bool Feature_HasMode_Video
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_MODE_VIDEO); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_MODE_VIDEO, value: value); }
        }

        public bool Feature_HasMode_Audio
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_MODE_AUDIO); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_MODE_AUDIO, value: value); }
        }

        public bool Feature_HasMode_Image
        {
            get { return this.Feature_GetBooleanValue(key: License.FEATURE_KEY_MODE_IMAGE); }
            set { this.Feature_SetBooleanValue(key: License.FEATURE_KEY_MODE_IMAGE, value: value); }
        }
        /// <summary>
        /// A parse failure or overflow is caught and yields defaultValue; e.g. "500" gives 500,
        /// while "abc" or "9999999999" gives defaultValue.
        /// </summary>
        protected int Feature_GetIntegerValue(string key, int defaultValue = 0)
        {
            if (String.IsNullOrEmpty(value: key)) { return defaultValue; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: key))
                {
                    string value = this._features [ key: key ];
                    
                    try
                    {
                        return Int32.Parse(s: value);
                    }
                    catch { ; }
                }

                return defaultValue;
            }
        }
        /// <summary>
        /// Overwrites or adds the decimal text of value, e.g. 250 is stored as "250".
        /// </summary>
        protected void Feature_SetIntegerValue(string key, int value)
        {
            if (String.IsNullOrEmpty(value: key)) { return; }
            lock (this._features)
            {
                if (this._features.ContainsKey(key: key)) { this._features[key: key] = value.ToString(); }
                else { this._features.Add(key: key, value: value.ToString()); }
            }
        }

        /// <summary>
        /// Reads 0 when the entry is missing or cannot be parsed.
        /// </summary>
        public int Feature_StorageLimit_GB
        {
            get { return this.Feature_GetIntegerValue(key: License.FEATURE_KEY_STORAGE_GBLIMIT, defaultValue: 0); }
            set { this.Feature_SetIntegerValue(key: License.FEATURE_KEY_STORAGE_GBLIMIT, value: value); }
        }

        private string _notes = "";

        [RobustConfigurationMember]
        [DataMember]
        public string Notes
        {
            get
            {
                return this._notes;
            }
            set
            {
                if (value != null) { this._notes = value; }
            }
        }

        private string _customerId = "";

        [RobustConfigurationMember]
        [DataMember]
        public string CustomerId
        {
            get
            {
                return this._customerId;
            }
            set
            {
                if (value != null) { this._customerId = value; }
            }
        }

        private string _generatedBy = "";

        [RobustConfigurationMember]
        [DataMember]
        public string GeneratedBy
        {
            get
            {
                return this._generatedBy;
            }
            set
            {
                if (value != null) { this._generatedBy = value; }
            }
        }

        /// <summary>
        /// Defaults to construction time. It is not part of the GenerateMD5Sum input, and neither
        /// are Notes, CustomerId, GeneratedBy and IssuedTo, so edits to these leave the sum
        /// unchanged.
        /// </summary>
        private DateTime _issuedDate = DateTime.Now;

        [RobustConfigurationMember]
        [DataMember]
        public DateTime IssuedDate
        {
            get
            {
                return this._issuedDate;
            }
            set
            {
                this._issuedDate = value;
            }
        }

        private string _issuedTo = "";

        [RobustConfigurationMember]
        [DataMember]
        public string IssuedTo
        {
            get
            {
                return this._issuedTo;
            }
            set
            {
                if (value != null) { this._issuedTo = value; }
            }
        }

        /// <summary>
        /// DateTime.MinValue means there is no fixed expiry date, because
        /// DetermineCondition_AtSever compares only dates later than it.
        /// </summary>
        private DateTime _expiresDate = DateTime.MinValue;

        [RobustConfigurationMember]
        [DataMember]
        public DateTime ExpiresDate
        {
            get
            {
                return this._expiresDate;
            }
            set
            {
                this._expiresDate = value;
            }
        }

        /// <summary>
        /// Number of days after Created that the license stays valid; zero or a negative value
        /// turns this check off.
        /// </summary>
        private int _expiresDays;

        [RobustConfigurationMember]
        [DataMember]
        public int ExpiresDays
        {
            get
            {
                return this._expiresDays;
            }
            set
            {
                this._expiresDays = value;
            }
        }

        /// <summary>
        /// Left out of its own hash input, so storing the GenerateMD5Sum result here does not
        /// change a later recomputation.
        /// </summary>
        private string _md5sum = "";

        [RobustConfigurationMember]
        [DataMember]
        public string Md5Sum
        {
            get
            {
                return this._md5sum;
            }
            set
            {
                if (value != null) { this._md5sum = value; }
            }
        }

        /// <summary>
        /// Defaults to OK; DetermineCondition_AtAgent returns any other stored value as it is,
        /// before running its own checks.
        /// </summary>
        private LicenseCondition _condition = LicenseCondition.OK;

        [RobustConfigurationMember]
        [DataMember]
        public LicenseCondition Condition
        {
            get
            {
                return this._condition;
            }
            set
            {
                this._condition = value;
            }
        }

        public License()
        {

        }

        /// <summary>
        /// Gives the software serial, then the hardware serial in brackets only when the two differ
        /// ignoring case, then the condition name, e.g. "S1 (H1) OK", or "S1 OK" when both serials
        /// are "S1".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.SwSerialNo);
            if (!this.SwSerialNo.Equals(value: this.HwSerialNo, comparisonType: StringComparison.OrdinalIgnoreCase))
            {
                sb.Append(" (");
                sb.Append(this.HwSerialNo);
                sb.Append(")");
            }
            sb.Append(" ");
            sb.Append(this.Condition);
            return sb.ToString();
        }

        /// <summary>
        /// Builds one string from the fields in a fixed order with no separators and returns
        /// HashMD5.Sum of it, so a change to any listed field, MAC key or feature entry changes the
        /// input text.
        /// </summary>
        public static string GenerateMD5Sum(License license)
        {
            if (license == null) { throw new ArgumentNullException(paramName: "license"); }

            StringBuilder sb = new StringBuilder();
            // Created, LastEditedOn and LastEditedBy are not declared in this class; they come
            // from the BaseRecordCE base record.
            sb.Append(license.Created.ToString(format: "yyyy/MM/dd hh:mm:ss"));
            sb.Append(license.LastEditedOn.ToString(format: "yyyy/MM/dd hh:mm:ss"));
            sb.Append(license.LastEditedBy.ToUpper());
            sb.Append(license.SwSerialNo.ToUpper());
            sb.Append(license.HwSerialNo.ToUpper());
            sb.Append(license.ModelId.ToUpper());
            if (license.Enabled) { sb.Append("True"); }
            else { sb.Append("False"); }
            // Keys are sorted before they are appended, so the text does not depend on dictionary
            // order. MAC keys and feature names and values are lower-cased, so feature values
            // "True" and "true" hash alike.
            List<string> macAddresses = license.MACAddresses.Keys.ToList<string>();
            macAddresses.Sort();
            foreach (string macAddress in macAddresses)
            {
                sb.Append(macAddress.ToLower());
            }
            List<string> features = license.Features.Keys.ToList<string>();
            features.Sort();
            foreach (string feature in features)
            {
                sb.Append(feature.ToLower());
                sb.Append(license.Features[key: feature].ToLower());
            }
            sb.Append(license.ExpiresDate.ToString(format: "yyyy/MM/dd hh:mm:ss"));
            sb.Append(license.ExpiresDays.ToString());
            sb.Append(license.Condition.ToString());
            return HashMD5.Sum(text: sb.ToString());
        }

        /// <summary>
        /// Checks run in order: disabled, then the day limit counted from Created, then the fixed
        /// date, and the first failing check decides. Example: ExpiresDays 30 on a license created
        /// 31 days ago gives ExpiredByServer even when ExpiresDate is unset.
        /// </summary>
        public static LicenseCondition DetermineCondition_AtSever(License license)
        {
            if (license == null) { throw new ArgumentNullException(paramName: "license"); }
            
            if (!license.Enabled) { return LicenseCondition.Disabled; }

            if (license.ExpiresDays > 0)
            {
                if (license.Created.AddDays(value: license.ExpiresDays) < DateTime.Now) { return LicenseCondition.ExpiredByServer; }
            }

            if ((license.ExpiresDate > DateTime.MinValue) && (license.ExpiresDate < DateTime.Now)) { return LicenseCondition.ExpiredByServer; }

            return LicenseCondition.OK;
        }

        /// <summary>
        /// Combines the stored condition, the server-side checks and a hardware check. The stored
        /// Condition is tested first, so a license stored as IncorrectHardware stays so even on
        /// matching hardware.
        /// </summary>
        public static LicenseCondition DetermineCondition_AtAgent(License license)
        {
            if (license == null) { throw new ArgumentNullException(paramName: "license"); }

            if (license.Condition != LicenseCondition.OK) { return license.Condition; }
            LicenseCondition license_condition = License.DetermineCondition_AtSever(license: license);
            if (license_condition != LicenseCondition.OK) { return license_condition; }

            // Local addresses are cleaned the same way as stored keys. PhysicalAddress.ToString
            // gives upper-case hex without separators, which cleaning lower-cases, e.g.
            // "001A2B3C4D5E" becomes "001a2b3c4d5e". Addresses that clean to an empty string are
            // skipped.
            List<string> macAddresses = new List<string>();
            List<PhysicalAddress> list = License.ListLocalMacAddresses();
            string mac;
            foreach (PhysicalAddress pa in list)
            {
                mac = CleanMACAddress(macAddress: pa.ToString());
                if (!string.IsNullOrEmpty(value: mac)) { macAddresses.Add(item: mac); }
            }

            // One matching adapter is enough for the hardware check to pass.
            bool found = false;
            foreach (string m in macAddresses)
            {
                if (license.MACAddresses.ContainsKey(key: m)) { found = true; }
            }

            // With no usable local adapters, or an empty MAC list in the license, nothing matches
            // and the result is IncorrectHardware.
            if (!found) { return LicenseCondition.IncorrectHardware; }

            return LicenseCondition.OK;
        }

        /// <summary>
        /// Returns four groups of four characters joined by dashes. The first group takes up to
        /// four leading characters of the trimmed prefix and fills the rest at random, e.g. prefix
        /// "AB" gives "AB" followed by two random characters, then three random groups. Prefix
        /// characters are copied as given, without checking them against the 29-character set, and
        /// anything past the fourth is ignored.
        /// </summary>
        public static string GenerateSerialNumber(string prefix)
        {
            StringBuilder sb = new StringBuilder();
            
            if (string.IsNullOrEmpty(value: prefix)) { prefix = ""; }
            else { prefix = prefix.Trim(); }

            System.Security.Cryptography.RandomNumberGenerator r = System.Security.Cryptography.RandomNumberGenerator.Create();
            if (prefix.Length > 0) { sb.Append(prefix.Substring(startIndex: 0, length: 1)); }
            else { sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29))); }
            if (prefix.Length > 1) { sb.Append(prefix.Substring(startIndex: 1, length: 1)); }
            else { sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29))); }
            if (prefix.Length > 2) { sb.Append(prefix.Substring(startIndex: 2, length: 1)); }
            else { sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29))); }
            if (prefix.Length > 3) { sb.Append(prefix.Substring(startIndex: 3, length: 1)); }
            else { sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29))); }
            sb.Append("-");
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append("-");
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append("-");
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));
            sb.Append(License.GetSerialNumberCharacter(index: License.NextSerialIndex(generator: r, maxValue: 29)));

            return sb.ToString();
        }

        /// <summary>
        /// Uses rejection sampling for an unbiased index from 0 to maxValue - 1: limit is the
        /// largest multiple of maxValue that fits in a uint, and draws at or above it are retried.
        /// For maxValue 29, 4294967295 mod 29 is 15, so limit is 4294967280 and only the top 16
        /// values are redrawn; each index then has exactly 148102320 source values.
        /// </summary>
        private static int NextSerialIndex(System.Security.Cryptography.RandomNumberGenerator generator, int maxValue)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
            uint value;
            do
            {
                generator.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);
            return (int)(value % (uint)maxValue);
        }

        /// <summary>
        /// Maps 0 through 28 to the ten digits followed by 19 letters; B, D, I, L, O, S and Z do
        /// not appear. An index outside that range gives an empty string, which makes the serial
        /// one character shorter.
        /// </summary>
        private static string GetSerialNumberCharacter(int index)
        {
            switch (index)
            {
                case 0: return "0";
                case 1: return "1";
                case 2: return "2";
                case 3: return "3";
                case 4: return "4";
                case 5: return "5";
                case 6: return "6";
                case 7: return "7";
                case 8: return "8";
                case 9: return "9";
                case 10: return "A";
                case 11: return "C";
                case 12: return "E";
                case 13: return "F";
                case 14: return "G";
                case 15: return "H";
                case 16: return "J";
                case 17: return "K";
                case 18: return "M";
                case 19: return "N";
                case 20: return "P";
                case 21: return "Q";
                case 22: return "R";
                case 23: return "T";
                case 24: return "U";
                case 25: return "V";
                case 26: return "W";
                case 27: return "X";
                case 28: return "Y";
                default: return "";
            }
        }

        /// <summary>
        /// Strips every character outside the regex \w class (letters, digits, underscore) and
        /// lower-cases the rest, e.g. "00:1A:2B:3C:4D:5E" becomes "001a2b3c4d5e"; null or empty
        /// input gives an empty string.
        /// </summary>
        public static string CleanMACAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(value: macAddress)) { return ""; }
            return Regex.Replace(input: macAddress, pattern: @"[^\w]", replacement: "").ToLower();
        }

        /// <summary>
        /// Returns the physical address of every adapter except loopback and tunnel types and any
        /// adapter whose address equals the fixed value in the comparison below. Adapters are
        /// included whatever their operational state, and callers clean the results and drop empty
        /// ones.
        /// </summary>
        public static List<PhysicalAddress> ListLocalMacAddresses()
        {
            List<PhysicalAddress> addresses = new List<PhysicalAddress>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface niAdapter in nics)
            {
                if ((niAdapter.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
                    (niAdapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel) &&
                    (!niAdapter.GetPhysicalAddress().ToString().Equals(value: "02004c4f4f50", comparisonType: StringComparison.OrdinalIgnoreCase)))
                {
                    addresses.Add(item: niAdapter.GetPhysicalAddress());
                }
            }
            return addresses;
        }

        
    }
}
