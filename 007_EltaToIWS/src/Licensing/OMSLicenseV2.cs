#region ================== Namespaces ==================

using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Alvotor.Utilities.ConfigurationSerializer;
using Alvotor.Utilities.Cryptography;
using Alvotor.Utilities.Logging;
using Alvotor.Utilities.Windows;
using Alvotor.Utilities.Extensions;
using EltaTo.IWS.Common.Database.Data.Base;

#endregion

namespace EltaTo.IWS.Licensing
{
	#region ================== OMSLicenseV2 ==================

	/// <summary>
	/// License object that determines if the server is licensed and the licensing features it uses.
	/// </summary>
	[DataContract(Name = "OMSLicenseV2", Namespace = "http://www.vendor.example/draderex/2012")]
	[RobustConfigurationContract(Name = "OMSLicenseV2", Namespace = "http://www.vendor.example/draderex/2012")]
	public class OMSLicenseV2 : BaseRecordCE
	{
		private string _swSerialNo = "";
		private string _hwSerialNo = "";
		private OMS_OEMID _oemId;
		private string _swVersion = "";
		public OMSModel _model;
		private bool _enabled;
		private Dictionary<string,bool> _playerMACs = new Dictionary<string, bool>();
		private Dictionary<string, string> _features = new Dictionary<string, string>();
		public static string FEATURE_KEY_COMPONENT_SERVER = "component/server";
		public static string FEATURE_KEY_COMPONENT_PLAYER = "component/player";
		public static string FEATURE_KEY_COMPONENT_PLAYFI_SERVER = "component/playfi/server";
		public static string FEATURE_KEY_COMPONENT_CD_RIPPER = "component/cdripper";
		public static string FEATURE_KEY_MODE_AUDIO = "mode/audio";
		public static string FEATURE_KEY_STORAGE_GBLIMIT = "storage/gblimit";
		private string _notes = "";
		private string _customerId = "";
		private string _generatedBy = "";
		private DateTime _issuedDate = DateTime.Now;
		private string _issuedTo = "";
		private DateTime _expiresDate = DateTime.MinValue;
		private int _expiresDays;
		private string _sha1sum = "";
		private LicenseCondition _condition = LicenseCondition.OK;

		/// <summary>
		/// Gets or sets the software serial number, the MAC address of the licensed machine.
		/// </summary>
		/// <value>
		/// The software serial number.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string SwSerialNo
		{
			get { return _swSerialNo; }
			set
			{
				if (value != null)
				{
					_swSerialNo = CleanMACAddress(value).ToUpper();
				}
			}
		}

		/// <summary>
		/// Gets or sets the hardware serial number.
		/// </summary>
		/// <value>
		/// The hardware serial number.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string HwSerialNo
		{
			get { return _hwSerialNo; }
			set
			{
				if (value != null)
				{
					_hwSerialNo = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the OEM ID.
		/// </summary>
		/// <value>
		/// The OEM ID.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public OMS_OEMID OemId
		{
			get { return _oemId; }
			set { _oemId = value; }
		}

		/// <summary>
		/// Gets or sets the the version of Omega that this license is for.
		/// </summary>
		/// <value>
		/// Version of Omega.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string SwVersion
		{
			get { return _swVersion; }
			set
			{
				if (value != null)
				{
					_swVersion = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		/// <value>
		/// The model.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public OMSModel Model
		{
			get { return _model; }
			set { _model = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="OMSLicenseV2"/> is enabled.
		/// </summary>
		/// <value>
		///   <c>true</c> if enabled; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Gets or sets the player MACs.
		/// </summary>
		/// <value>
		/// The player MACs.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public Dictionary<string, bool> PlayerMACs
		{
			get { return _playerMACs; }
			set
			{
				if (value != null)
				{
					_playerMACs = value;
				}
			}
		}

		/// <summary>
		/// Adds the MAC address of a player to the approved list of player MACs.
		/// </summary>
		/// <param name="macAddress">MAC Address to add.</param>
		public void AddPlayerMACAddress(string macAddress)
		{
			string cleanMac = CleanMACAddress(macAddress);
			if (string.IsNullOrEmpty(cleanMac)) return;
			if (cleanMac.Length != 12) return;

			lock (_playerMACs)
			{
				if (!_playerMACs.ContainsKey(cleanMac))
				{
					_playerMACs.Add(cleanMac, true);
				}
			}
		}

		/// <summary>
		/// Removes the MAC address of a player from the list of player MACs.
		/// </summary>
		/// <param name="macAddress">MAC Address to remove.</param>
		public void RemovePlayerMACAddress(string macAddress)
		{
			string cleanMac = CleanMACAddress(macAddress);
			if (string.IsNullOrEmpty(cleanMac)) return;

			lock (_playerMACs)
			{
				if (_playerMACs.ContainsKey(cleanMac))
				{
					_playerMACs.Remove(cleanMac);
				}
			}
		}

		/// <summary>
		/// Gets or sets the features.
		/// </summary>
		/// <value>
		/// The features.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public Dictionary<string, string> Features
		{
			get { return _features; }
			set
			{
				if (value != null)
				{
					_features = value;
				}
			}
		}

		/// <summary>
		/// Adds the feature. If the value is null then the feature is removed.
		/// </summary>
		/// <param name="id">Feature id.</param>
		/// <param name="value">Feature value, can be null or empty to remove the feature.</param>
		public void AddFeature(string id, string value)
		{
			if (string.IsNullOrEmpty(id)) return;

			lock (_features)
			{
				if (_features.ContainsKey(id))
				{
					if (string.IsNullOrEmpty(value)) 
					{ 
						_features.Remove(id);
					}
					else 
					{ 
						_features[id] = value; 
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(value)) 
					{ 
						_features.Add(id, value); 
					}
				}
			}
		}

		/// <summary>
		/// Removes a feature.
		/// </summary>
		/// <param name="id">Feature id.</param>
		public void RemoveFeature(string id)
		{
			if (string.IsNullOrEmpty(id)) return;

			lock (_features)
			{
				if (_features.ContainsKey(id))
				{
					_features.Remove(id);
				}
			}
		}

		/// <summary>
		/// Gets the boolean value of a feature id.
		/// </summary>
		/// <param name="key">Feature id to get boolean value for.</param>
		/// <returns><b>true</b> if the feature is defined and its value parses as true.</returns>
		protected bool Feature_GetBooleanValue(string key)
		{
			if (string.IsNullOrEmpty(key)) return false;

			lock (_features)
			{
				if (_features.ContainsKey(key))
				{
					string value = _features[key];
					try 
					{ 
						return bool.Parse(value); 
					}
					catch { }
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the boolean value of a feature id.
		/// </summary>
		/// <param name="key">Feature id to set boolean value for.</param>
		/// <param name="value">value to set.</param>
		protected void Feature_SetBooleanValue(string key, bool value)
		{
			if (string.IsNullOrEmpty(key)) return;

			lock (_features)
			{
				if (_features.ContainsKey(key))
				{
					_features[key] = value.ToString();
				}
				else
				{
					_features.Add(key, value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this license has Omega audio mode.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has mode audio]; otherwise, <c>false</c>.
		/// </value>
		public bool Feature_HasMode_Audio
		{
			get { return Feature_GetBooleanValue(FEATURE_KEY_MODE_AUDIO); }
			set { Feature_SetBooleanValue(FEATURE_KEY_MODE_AUDIO, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this license has Omega server component.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has component server]; otherwise, <c>false</c>.
		/// </value>
		public bool Feature_HasComponent_Server
		{
			get { return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_SERVER); }
			set { Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_SERVER, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this license has Omega player component.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has component player]; otherwise, <c>false</c>.
		/// </value>
		public bool Feature_HasComponent_Player
		{
			get { return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_PLAYER); }
			set { Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_PLAYER, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this license has Omega Play-Fi server component.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has component Play-Fi server]; otherwise, <c>false</c>.
		/// </value>
		public bool Feature_HasComponent_PlayFiServer
		{
			get { return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_PLAYFI_SERVER); }
			set { Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_PLAYFI_SERVER, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this license has Omega CD ripper component.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has component CD ripper]; otherwise, <c>false</c>.
		/// </value>
		public bool Feature_HasComponent_CDRipper
		{
			get { return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_CD_RIPPER); }
			set { Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_CD_RIPPER, value); }
		}

		/// <summary>
		/// Gets the integer value of a feature id.
		/// </summary>
		/// <param name="key">Feature id to get integer value for.</param>
		/// <returns>0 if not defined or an error while parsing value to an integer.</returns>
		protected int Feature_GetIntegerValue(string key, int defaultValue = 0)
		{
			if (string.IsNullOrEmpty(key)) return defaultValue;

			lock (_features)
			{
				if (_features.ContainsKey(key))
				{
					string value = _features[key];
					try 
					{ 
						return int.Parse(value); 
					}
					catch { }
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Sets the integer value of a feature id.
		/// </summary>
		/// <param name="key">Feature id to set integer value for.</param>
		/// <param name="value">value to set.</param>
		protected void Feature_SetIntegerValue(string key, int value)
		{
			if (string.IsNullOrEmpty(key)) return;

			lock (_features)
			{
				if (_features.ContainsKey(key))
				{
					_features[key] = value.ToString();
				}
				else
				{
					_features.Add(key, value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets the storage Gb limit for this license.
		/// </summary>
		/// <value>
		/// The storage Gb limit. If zero then no limit.
		/// </value>
		public int Feature_StorageLimit_GB
		{
			get { return Feature_GetIntegerValue(FEATURE_KEY_STORAGE_GBLIMIT); }
			set { Feature_SetIntegerValue(FEATURE_KEY_STORAGE_GBLIMIT, value); }
		}

		/// <summary>
		/// Assigns the features from model.
		/// </summary>
		public void AssignFeaturesFromModel()
		{
			if (Model == OMSModel.Unknown)
			{
				Features.Clear();
				return;
			}

			// Features
			this.Feature_HasMode_Audio = OMSModelHelper.HasMode_Audio(Model);
			this.Feature_HasComponent_Player = OMSModelHelper.HasComponent_Player(Model);
			this.Feature_HasComponent_Server = OMSModelHelper.HasComponent_Server(Model);
			this.Feature_HasComponent_PlayFiServer = OMSModelHelper.HasComponent_PlayFiServer(Model);
			this.Feature_HasComponent_CDRipper = OMSModelHelper.HasComponent_CDRipper(Model);
			this.Feature_StorageLimit_GB = OMSModelHelper.StorageLimitGB(Model);
		}

		/// <summary>
		/// Gets or sets the notes.
		/// </summary>
		/// <value>
		/// The notes.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string Notes
		{
			get { return _notes; }
			set
			{
				if (value != null)
				{
					_notes = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the customerid.
		/// </summary>
		/// <value>
		/// The customerid.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string CustomerId
		{
			get { return _customerId; }
			set
			{
				if (value != null)
				{
					_customerId = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the generated by.
		/// </summary>
		/// <value>
		/// The generated by.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string GeneratedBy
		{
			get { return _generatedBy; }
			set
			{
				if (value != null)
				{
					_generatedBy = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the issued date.
		/// </summary>
		/// <value>
		/// The issued date.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public DateTime IssuedDate
		{
			get { return _issuedDate; }
			set { _issuedDate = value; }
		}

		/// <summary>
		/// Gets or sets the issued to.
		/// </summary>
		/// <value>
		/// The issued to.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string IssuedTo
		{
			get { return _issuedTo; }
			set
			{
				if (value != null)
				{
					_issuedTo = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the expires date.
		/// </summary>
		/// <value>
		/// The expires date.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public DateTime ExpiresDate
		{
			get { return _expiresDate; }
			set { _expiresDate = value; }
		}

		/// <summary>
		/// Gets or sets the number of days the license is valid.
		/// </summary>
		/// <value>
		/// The number of days the license is valid.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public int ExpiresDays
		{
			get { return _expiresDays; }
			set { _expiresDays = value; }
		}

		/// <summary>
		/// Gets or sets the SHA1Sum.
		/// </summary>
		/// <value>
		/// The SHA1Sum.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public string SHA1Sum
		{
			get { return _sha1sum; }
			set
			{
				if (value != null)
				{
					_sha1sum = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the condition of the license at the time of exporting.
		/// </summary>
		/// <value>
		/// The condition.
		/// </value>
		[DataMember]
		[RobustConfigurationMember]
		public LicenseCondition Condition
		{
			get { return _condition; }
			set { _condition = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OMSLicenseV2" /> class.
		/// </summary>
		public OMSLicenseV2()
			: base()
		{
		}

		#region ================== Methods ==================

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(HwSerialNo);
			sb.Append(" ");
			sb.Append(Condition);
			return sb.ToString();
		}

		/// <summary>
		/// Converts to XML string.
		/// </summary>
		/// <returns></returns>
		public string ToXmlString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<Exam2>");

			sb.Append("<license ");
			sb.Append("created=\"" + Created.ToString("yyyy/MM/dd - hh:mm:ss tt") + "\" ");
			sb.Append("sw_serial_no=\"" + this.SwSerialNo + "\" ");
			sb.Append("hw_serial_no=\"" + this.HwSerialNo + "\" ");
			sb.Append("oem_id=\"" + OMS_OEMIDHelper.ToString(this.OemId) + "\" ");
			sb.Append("sw_version=\"" + this.SwVersion + "\" ");
			sb.Append("model=\"" + OMSModelHelper.ToString(this.Model) + "\" ");
			if (Enabled)
			{
				sb.Append("enabled=\"true\" ");
			}
			else
			{
				sb.Append("enabled=\"false\" ");
			}
			if (IssuedDate > DateTime.MinValue)
			{
				sb.Append("issued_date=\"" + IssuedDate.ToString("yyyy/MM/dd - hh:mm:ss tt") + "\" ");
			}
			if (ExpiresDate > DateTime.MinValue)
			{
				sb.Append("expires_date=\"" + ExpiresDate.ToString("yyyy/MM/dd - hh:mm:ss tt") + "\" ");
			}
			sb.Append("expires_days=\"" + ExpiresDays.ToString() + "\" ");
			sb.Append("condition=\"" + this.Condition + "\" ");
			sb.Append("server_hash=\"" + OMSLicenseV2.GenerateSHA1Sum(this) + "\" ");
			sb.Append(">");

			sb.Append("<player_macs>");
			foreach (string mac in PlayerMACs.Keys)
			{
				sb.Append("<mac>" + mac + "</mac>");
			}
			sb.Append("</player_macs>");

			sb.Append("<features>");
			foreach (string key in Features.Keys)
			{
				sb.Append("<feature key=\"" + key + "\" value=\"" + Features[key] + "\"/>");
			}
			sb.Append("</features>");

			sb.Append("</license>");

			sb.Append("</Exam2>");

			return sb.ToString();
		}

		/// <summary>
		/// Generates an SHA1 checksum.
		/// </summary>
		/// <remarks>
		/// Properties that will make up the checksum are:
		/// 
		/// Created Date
		/// Issued Date
		/// Software Serial No
		/// Hardware Serial No
		/// OEM ID
		/// Model
		/// Enabled
		/// Player MAC Count
		/// Features...
		/// Expires Date
		/// Expires Days
		/// Condition
		/// 
		/// The checksum is mixed with a string only known by the application (this file).
		/// 
		/// </remarks>
		/// <returns>SHA1 checksum.</returns>
		public static string GenerateSHA1Sum(OMSLicenseV2 license)
		{
			if (license == null) throw new ArgumentNullException("license");

			StringBuilder sb = new StringBuilder();

			sb.Append("OMS License v2|");
			sb.Append(license.Created.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("|");
			sb.Append(license.IssuedDate.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("|");
			sb.Append(license.SwSerialNo.ToUpper());
			sb.Append("|");
			sb.Append(license.HwSerialNo.ToUpper());
			sb.Append("|");
			sb.Append(OMS_OEMIDHelper.ToString(license.OemId));
			sb.Append("|");
			sb.Append(OMSModelHelper.ToString(license.Model));
			sb.Append("|");
			if (license.Enabled)
			{
				sb.Append("True");
			}
			else
			{
				sb.Append("False");
			}
			sb.Append("|");
			sb.Append(license.PlayerMACs.Count.ToString());

			List<string> keys = new List<string>(license.Features.Keys);
			keys.Sort();
			foreach (string key in keys)
			{
				sb.Append("|");
				sb.Append(key.ToLower());
				sb.Append("=");
				sb.Append(license.Features[key].ToLower());
			}

			if (license.ExpiresDate > DateTime.MinValue)
			{
				sb.Append("|");
				sb.Append(license.ExpiresDate.ToString("yyyy/MM/dd HH:mm:ss"));
			}
			sb.Append("|");
			sb.Append(license.ExpiresDays.ToString());
			sb.Append("|");
			sb.Append(license.Condition.ToString());

			sb.Append("|LICENSE_SALT_PLACEHOLDER");

			return HashSHA1.Sum(sb.ToString());
		}

		/// <summary>
		/// Determines the condition of the license at the time it was exported.
		/// </summary>
		/// <param name="license">The license to check.</param>
		/// <returns>The license condition</returns>
		public static LicenseCondition DetermineCondition_AtSever(OMSLicenseV2 license)
		{
			if (license == null) throw new ArgumentNullException("license");

			if (license.Enabled == false)
			{
				return LicenseCondition.Disabled;
			}
			if (license.ExpiresDays > 0)
			{
				if ((license.Created.AddDays(license.ExpiresDays) < DateTime.Now))
					return LicenseCondition.ExpiredByServer;
			}
			if ((license.ExpiresDate > DateTime.MinValue) && (license.ExpiresDate < DateTime.Now))
			{
				return LicenseCondition.ExpiredByServer;
			}

			return LicenseCondition.OK;
		}

		/// <summary>
		/// Determines the condition of the license at the time a player is launched.
		/// </summary>
		/// <param name="license">The license to check.</param>
		/// <returns>The license condition</returns>
		public static LicenseCondition DetermineCondition_AtAgent(OMSLicenseV2 license)
		{
			if (license == null) throw new ArgumentNullException("license");

			// If server deemed condition not okay then reasons are in license already.
			if (license.Condition != LicenseCondition.OK) return license.Condition;
			LicenseCondition cond = DetermineCondition_AtSever(license);
			if (cond != LicenseCondition.OK) return cond;

			List<string> macs = new List<string>();
			List<PhysicalAddress> pa_macs = ListLocalMacAddresses();
			foreach (PhysicalAddress pa in pa_macs)
			{
				string sa_mac = CleanMACAddress(pa.ToString());
				if (!string.IsNullOrEmpty(sa_mac))
				{
					macs.Add(sa_mac);
				}
			}
			bool validMacFound = false;
			foreach (string mac in macs)
			{
				if (license.SwSerialNo.Equals(mac, StringComparison.OrdinalIgnoreCase))
				{
					validMacFound = true;
				}
			}

			if (validMacFound == false)
			{
				return LicenseCondition.IncorrectHardware;
			}

			return LicenseCondition.OK;
		}

		/// <summary>
		/// Cleans the MAC address.
		/// </summary>
		/// <param name="macAddress">The MAC address.</param>
		/// <returns></returns>
		public static string CleanMACAddress(string macAddress)
		{
			if (string.IsNullOrEmpty(macAddress)) return "";
			return Regex.Replace(macAddress, @"[^\w]", "").ToLower();
		}

		/// <summary>
		/// Lists the local network device (NIC) MAC addresses.
		/// </summary>
		/// <returns></returns>
		public static List<PhysicalAddress> ListLocalMacAddresses()
		{
			List<PhysicalAddress> results = new List<PhysicalAddress>();
			NetworkInterface[] devices = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface device in devices)
			{
				if ((device.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
					(device.NetworkInterfaceType != NetworkInterfaceType.Tunnel) &&
					(device.GetPhysicalAddress().ToString().Equals("02004C4F4F50", StringComparison.OrdinalIgnoreCase) == false)
					)
				{
					results.Add(device.GetPhysicalAddress());
				}
			}
			return results;
		}

		#endregion
	}

	#endregion

	#region ================== OMSLicenseHelper ==================

	/// <summary>
	/// Provides extended methods for <see cref="OMSModel"/>.
	/// </summary>
	public static class OMSModelHelper
	{
		/// <summary>
		/// Parses the specified model.
		/// </summary>
		/// <param name="model">The model string to parse. 0,Unknown,OMS-1,... 15,OMP-WA</param>
		/// <returns>The system as an <see cref="OMSModel"/>.</returns>
		public static OMSModel Parse(string model)
		{
			if (model.Equals("OMS1", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS 1", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS-1", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("1", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS1;
			}
			if (model.Equals("OMS2", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS 2", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS-2", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("2", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS2;
			}
			if (model.Equals("OMS3", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS 3", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS-3", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("3", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS3;
			}

			if (model.Equals("ELITE", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.ELITE;
			}

			if (model.Equals("OMS0", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS 0", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS-0", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("0", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS0;
			}
			if (model.Equals("OMS0W", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0 W", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0-W", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS0_W;
			}
			if (model.Equals("OMS0A", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0 A", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0-A", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS0_A;
			}
			if (model.Equals("OMS0WA", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0 WA", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMS0-WA", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMS0_WA;
			}

			if (model.Equals("SIGNATURE", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.SIGNATURE;
			}
			if (model.Equals("OMP", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMP;
			}

			if (model.Equals("OMPW", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP W", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP-W", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMP_W;
			}
			if (model.Equals("OMPA", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP A", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP-A", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMP_A;
			}
			if (model.Equals("OMPWA", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP WA", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OMP-WA", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OMP_WA;
			}
			if (model.Equals("OWP2", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OWP 2", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("OWP-2", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OWP_2;
			}
			if (model.Equals("WA50", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("WA 50", StringComparison.OrdinalIgnoreCase) ||
				model.Equals("WA-50", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.WA_50;
			}
			if (model.Equals("OBS", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.OBS;
			}
			if (model.Equals("PFS", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.PFS;
			}
			if (model.Equals("Solo", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.Solo;
			}
			if (model.Equals("AMP", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.AMP;
			}
			if (model.Equals("Duet", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.Duet;
			}
			if (model.Equals("Duet+", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.Duet_Plus;
			}
			if (model.Equals("Quartet", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.Quartet;
			}
			if (model.Equals("PFS2", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.PFS2;
			}
			if (model.Equals("PFS-2", StringComparison.OrdinalIgnoreCase))
			{
				return OMSModel.PFS2;
			}

			return model.TryParse<OMSModel>(OMSModel.Unknown, true);
		}



		/// <summary>
		/// Parses the specified model.
		/// </summary>
		/// <param name="model">The model int. 0,Unknown,OMS1,OMS2,... 15,OMP_WA</param>
		/// <returns>The model as an <see cref="OMSModel"/>.</returns>
		public static OMSModel Parse(int model)
		{
			if (Enum.IsDefined(typeof(OMSModel), model))
			{
				return (OMSModel)model;
			}

			return OMSModel.Unknown;
		}

		/// <summary>
		/// Converts a model to an integer.
		/// </summary>
		/// <param name="model">The model to convert.</param>
		/// <returns>The model as an integer.</returns>
		public static int ToInteger(OMSModel model)
		{
			return (int)model;
		}

		/// <summary>
		/// Converts a model to a string.
		/// </summary>
		/// <param name="model">The model to convert.</param>
		/// <returns>The model as a string.</returns>
		public static string ToString(OMSModel model)
		{
			return Enum.GetName(typeof(OMSModel), model);
		}

		/// <summary>
		/// Gets the number of  playing destinations supported by a model.
		/// </summary>
		/// <param name="model">The model to get number of playing destinations for.</param>
		/// <returns>The number of playing destinations supported by a model.</returns>
		public static int PlayerCount(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.Unknown:
					return 0;
				case OMSModel.OMS1:
					return 3;
				case OMSModel.OMS2:
					return 3; 
				case OMSModel.OMS3:
					return 4; 
				case OMSModel.OMS0:
					return 1;
				case OMSModel.OMS0_W:
					return 1;
				case OMSModel.OMS0_A:
					return 1;
				case OMSModel.OMS0_WA:
					return 1;
				case OMSModel.OMP:
					return 1;
				case OMSModel.OMP_W:
					return 1;
				case OMSModel.OMP_A:
					return 1;
				case OMSModel.OMP_WA:
					return 1;
				case OMSModel.SIGNATURE:
					return 1;
				case OMSModel.ELITE:
					return 3;
				case OMSModel.OWP_2:
					return 1;
				case OMSModel.WA_50:
					return 1;
				case OMSModel.OBS:
					return 1;
				case OMSModel.PFS:
					return 7;
				case OMSModel.Solo:
					return 2;
				case OMSModel.AMP:
					return 1;
				case OMSModel.Duet:
					return 2;
				case OMSModel.Duet_Plus:
					return 3;
				case OMSModel.Quartet:
					return 4;
				case OMSModel.PFS2:
					return 4;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Checks the specified model to see if it has an Omega audio mode.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns></returns>
		public static bool HasMode_Audio(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.Unknown:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Checks the specified model to see if it has an Omega player.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns></returns>
		public static bool HasComponent_Player(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.Unknown:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Checks the specified model to see if it has an Omega server.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns></returns>
		public static bool HasComponent_Server(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.Unknown:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Checks the specified model to see if it has a Play-Fi server.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns></returns>
		public static bool HasComponent_PlayFiServer(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.PFS:
					return true;
				case OMSModel.PFS2:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Checks the specified model to see if it has an CD Ripper.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns></returns>
		public static bool HasComponent_CDRipper(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.OMS3:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Checks the storage limit (in Gb) for a model.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <returns>The storage limit in Gb.</returns>
		public static int StorageLimitGB(OMSModel model)
		{
			switch (model)
			{
				case OMSModel.Unknown:
					return 0;
				case OMSModel.OMS2:
					return 500;
				case OMSModel.OMS3:
					return 1000;
				default:
					return 0;
			}
		}
	}

	#endregion
}
