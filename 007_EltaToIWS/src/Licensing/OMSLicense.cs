using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.ServiceModel;

using Alvotor.Utilities.ConfigurationSerializer;
using EltaTo.IWS.Common.Database.Data.Base;



namespace EltaTo.IWS.Licensing
{
  #region DataContract - OMSLicense

  [RobustConfigurationContract(Name = "OMSLicense", Namespace = "http://schemas.vendor.example/2012")]
  [DataContract(Name = "OMSLicense", Namespace = "http://schemas.vendor.example/2012")]
  public class OMSLicense : BaseRecordCE
  {
    /// <summary>
    /// The serial number of the hardware for which this license is for.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string HwSerialNo
    {
      get { return _hwSerialNo; }
      set { if(value != null) _hwSerialNo = value; }
    }
    private string _hwSerialNo = "";

    /// <summary>
    /// The version number of the software for which this license is for.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string SwVersion
    {
      get { return _swVersion; }
      set { if(value != null) _swVersion = value; }
    }
    private string _swVersion = "";


    /// <summary>
    /// The unique identifier of the type of hardware for which this license is for.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string ModelId
    {
      get { return _modelId; }
      set { if(value != null) _modelId = value; }
    }
    private string _modelId = "";

    /// <summary>
    /// Informs whether this license is currently enabled. Disabled licenses will not allow access to the client GUI. 
    /// Disabled licenses are never sent to the Agent machines, which always validate their licensing status against this server.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public bool Enabled
    {
      get { return _enabled; }
      set { _enabled = value; }
    }
    private bool _enabled;


    /// <summary>
    /// A list of MAC Addresses which constitute the hardware fingerprint of the machine.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public Dictionary<string, bool> MACAddresses
    {
      get { return _macAddresses; }
      set { if(value != null) _macAddresses = value; }
    }
    private Dictionary<string, bool> _macAddresses = new Dictionary<string, bool>();

    /// <summary>
    /// Adds a new MAC address to the list.
    /// </summary>
    /// <param name="macAddress"></param>
    public void AddMACAddress(string macAddress)
    {
      string adr = CleanMACAddress(macAddress);
      if(string.IsNullOrEmpty(adr)) return;
      if(adr.Length != 12) return; // Invalid. (http://en.wikipedia.org/wiki/MAC_address#IEEE_802_MAC_addresses)

      lock(_macAddresses)
      {
        if(!_macAddresses.ContainsKey(adr)) _macAddresses.Add(adr, true);
      }
    }

    /// <summary>
    /// Removes a MAC address from the list.
    /// </summary>
    /// <param name="macAddress"></param>
    public void RemoveMACAddress(string macAddress)
    {
      string adr = CleanMACAddress(macAddress);
      if(string.IsNullOrEmpty(adr)) return;

      lock(_macAddresses)
      {
        if(_macAddresses.ContainsKey(adr)) _macAddresses.Remove(adr);
      }
    }

    
    /// <summary>
    /// List of MAC addresses from the Players who might be connected
    /// to this License's server.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public Dictionary<string, bool> PlayerMACs
    {
      get { return _playerMACs; }
      set { if(value != null) _playerMACs = value; }
    }
    private Dictionary<string, bool> _playerMACs = new Dictionary<string, bool>();

    public void AddPlayerMACAddress(string macAddress)
    {
      string adr = CleanMACAddress(macAddress);
      if(string.IsNullOrEmpty(adr)) return;
      if(adr.Length != 12) return; // Invalid. (http://en.wikipedia.org/wiki/MAC_address#IEEE_802_MAC_addresses)

      lock(_playerMACs)
      {
        if(!_playerMACs.ContainsKey(adr)) _playerMACs.Add(adr, true);
      }
    }

    public void RemovePlayerMACAddress(string macAddress)
    {
      string adr = CleanMACAddress(macAddress);
      if(string.IsNullOrEmpty(adr)) return;

      lock(_playerMACs)
      {
        if(_playerMACs.ContainsKey(adr)) _playerMACs.Remove(adr);
      }
    }


    /// <summary>
    /// List of addiotional name-value pair features availabe on this release
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public Dictionary<string, string> Features
    {
      get { return _features; }
      set { if(value != null) _features = value; }
    }
    private Dictionary<string, string> _features = new Dictionary<string, string>();

    public void AddFeature(string id, string value)
    {
      if(string.IsNullOrEmpty(id)) return;
      lock(_features)
      {
        if(_features.ContainsKey(id))
        {
          if(string.IsNullOrEmpty(value)) _features.Remove(id);
          else _features[id] = value;
        }
        else if(!string.IsNullOrEmpty(value)) _features.Add(id, value);
      }
    }

    public void RemoveFeature(string id)
    {
      if(string.IsNullOrEmpty(id)) return;
      lock(_features)
      {
        if(_features.ContainsKey(id)) _features.Remove(id);
      }
    }

    protected bool Feature_GetBooleanValue(string key)
    {
      if(string.IsNullOrEmpty(key)) return false;
      lock(_features)
      {
        if(_features.ContainsKey(key))
        {
          string value = _features[key];
          try {return bool.Parse(value);}
          catch {}
        }
        return false;
      }
    }
    protected void Feature_SetBooleanValue(string key, bool value)
    {
      if(string.IsNullOrEmpty(key)) return;
      lock(_features)
      {
        if(_features.ContainsKey(key)) _features[key] = value.ToString();
        else _features.Add(key, value.ToString());
      }
    }

    public bool Feature_HasComponent_Server
    {
      get {return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_SERVER);}
      set {Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_SERVER, value);}
    }
    public bool Feature_HasComponent_Player
    {
      get {return Feature_GetBooleanValue(FEATURE_KEY_COMPONENT_PLAYER);}
      set {Feature_SetBooleanValue(FEATURE_KEY_COMPONENT_PLAYER, value);}
    }
    public bool Feature_HasMode_Audio
    {
      get {return Feature_GetBooleanValue(FEATURE_KEY_MODE_AUDIO);}
      set {Feature_SetBooleanValue(FEATURE_KEY_MODE_AUDIO, value);}
    }
    protected int Feature_GetIntegerValue(string key, int defaultValue = 0)
    {
      if(string.IsNullOrEmpty(key)) return defaultValue;
      lock(_features)
      {
        if(_features.ContainsKey(key))
        {
          string value = _features[key];
          try {return int.Parse(value);}
          catch {}
        }
        return defaultValue;
      }
    }
    protected void Feature_SetIntegerValue(string key, int value)
    {
      if(string.IsNullOrEmpty(key)) return;
      lock(_features)
      {
        if(_features.ContainsKey(key)) _features[key] = value.ToString();
        else _features.Add(key, value.ToString());
      }
    }

    public int Feature_StorageLimit_GB
    {
      get {return Feature_GetIntegerValue(FEATURE_KEY_STORAGE_GBLIMIT, 0);}
      set {Feature_SetIntegerValue(FEATURE_KEY_STORAGE_GBLIMIT, value);}
    }


    /// <summary>
    /// Notes/Comments about this license. E.g. For what purpose is this license. 
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string Notes
    {
      get { return _notes; }
      set { if(value != null) _notes = value; }
    }
    private string _notes = "";


    /// <summary>
    /// The ID of the customer table for which this license is for.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string CustomerId
    {
      get { return _customerId; }
      set { if(value != null) _customerId = value; }
    }
    private string _customerId = "";


    /// <summary>
    /// Name of the operator who generated this license.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string GeneratedBy
    {
      get { return _generatedBy; }
      set { if(value != null) _generatedBy = value; }
    }
    private string _generatedBy = "";
      
    /// <summary>
    /// Date on which this license was issued. Time part is not editable.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public DateTime IssuedDate
    {
      get { return _issuedDate; }
      set { _issuedDate = value; }
    }
    private DateTime _issuedDate = DateTime.Now; 


    /// <summary>
    /// Name of the software house or IG for whom this license was issued.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string IssuedTo
    {
      get { return _issuedTo; }
      set { if(value != null) _issuedTo = value; }
    }
    private string _issuedTo = "";


    /// <summary>
    /// Specifies a exact date on which this license expires.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public DateTime ExpiresDate
    {
      get { return _expiresDate; }
      set { _expiresDate = value; }
    }
    private DateTime _expiresDate = DateTime.MinValue;

    /// <summary>
    /// Specifies after how many days this license gets expired. This timespan starts counting
    /// from the creation date of the license.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public int ExpiresDays
    {
      get { return _expiresDays; }
      set { _expiresDays = value; }
    }
    private int _expiresDays = 0;


    /// <summary>
    /// The MD5 SUM of the license's content. When the license is synchorinized by the client
    /// this md5sum is supposed to be the same as on the client machine to make sure the license has not been tampered with.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public string Md5Sum
    {
      get {return _md5sum;}
      set {if(value != null) _md5sum = value;}
    }
    private string _md5sum = "";
    
    /// <summary>
    /// This property reflects the condition of this license if it has been determined.
    /// This way you can have the VMS server providing the status of this license 
    /// as explicit as "OK", "MD5 Sum, "Hardware Changed", "Expired", etc.
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public LicenseCondition Condition
    {
      get {return _condition;}
      set {_condition = value;}
    }
    private LicenseCondition _condition = LicenseCondition.OK;


    public OMSLicense()
    {
    }

    public override string ToString()
    {
      StringBuilder str = new StringBuilder();
      str.Append(HwSerialNo);
      str.Append(" ");
      str.Append(Condition);
      return str.ToString();
    }

    public static string GenerateMD5Sum(OMSLicense license)
    {
      if(license == null) throw new ArgumentNullException("license");
      
      StringBuilder str = new StringBuilder();

      // ID's may change, but other info must be consistent.
      str.Append(license.Created.ToString("yyyy/MM/dd hh:mm:ss"));
      str.Append(license.LastEditedOn.ToString("yyyy/MM/dd hh:mm:ss"));
      str.Append(license.LastEditedBy.ToUpper());

      str.Append(license.HwSerialNo.ToUpper());
      str.Append(license.ModelId.ToUpper());
      if(license.Enabled)
        str.Append("True");
      else
        str.Append("False");


      List<string> macKeys = license.MACAddresses.Keys.ToList();
      macKeys.Sort();
      foreach(string macAddr in macKeys)
        str.Append(macAddr.ToLower());

      List<string> featureKeys = license.Features.Keys.ToList();
      featureKeys.Sort();
      foreach(string key in featureKeys)
      {
        str.Append(key.ToLower());
        str.Append(license.Features[key].ToLower());
      }

      str.Append(license.ExpiresDate.ToString("yyyy/MM/dd hh:mm:ss"));
      str.Append(license.ExpiresDays.ToString());

      str.Append(license.Condition.ToString());

      string md5sum = Alvotor.Utilities.Cryptography.HashMD5.Sum(str.ToString());
      return md5sum;
    }

    /// <summary>
    /// Determines the condition of this license according to the server (by means of date and time, 
    /// for example) without referring to local hardware.
    /// </summary>
    /// <param name="license"></param>
    /// <returns></returns>
    public static LicenseCondition DetermineCondition_AtSever(OMSLicense license)
    {
      if(license == null) throw new ArgumentNullException("license");

      if(!license.Enabled) return LicenseCondition.Disabled;

      if(license.ExpiresDays > 0)
      {
        if(license.Created.AddDays(license.ExpiresDays) < DateTime.Now) return LicenseCondition.ExpiredByServer;
      }
      if(license.ExpiresDate > DateTime.MinValue && license.ExpiresDate < DateTime.Now) return LicenseCondition.ExpiredByServer;

      return LicenseCondition.OK;
    }

    /// <summary>
    /// Determines the condition of this license on this machine, that is at the IWS Agent, 
    /// using some of the the server-side checkings (date and time) and adding the checking 
    /// of the local hardware.
    /// </summary>
    /// <param name="license"></param>
    /// <returns></returns>
    public static LicenseCondition DetermineCondition_AtAgent(OMSLicense license)
    {
      if(license == null) throw new ArgumentNullException("license");
      if(license.Condition != LicenseCondition.OK) return license.Condition;

        LicenseCondition syncCond = DetermineCondition_AtSever(license);
        
      if(syncCond != LicenseCondition.OK) return syncCond;

      List<string> localMACs = new List<string>();
      List<PhysicalAddress> mc = ListLocalMacAddresses();
      foreach(PhysicalAddress phAdr in mc)
      {
        string localMac = CleanMACAddress(phAdr.ToString());
        if(!string.IsNullOrEmpty(localMac)) localMACs.Add(localMac);
      }

      bool foundMatch = false;
      foreach(string mac in localMACs)
      {
        if(license.MACAddresses.ContainsKey(mac)) foundMatch = true;
      }
      if(!foundMatch) return LicenseCondition.IncorrectHardware;

      return LicenseCondition.OK;
    }

    /// <summary>
    /// Removes any non-alphanumeric character from a MAC Address.
    /// </summary>
    /// <param name="macAddress"></param>
    /// <returns></returns>
    public static string CleanMACAddress(string macAddress)
    {
      if(string.IsNullOrEmpty(macAddress)) return "";

      return Regex.Replace(macAddress, "[^\\w]", "").ToLower();
    }

    public static List<PhysicalAddress> ListLocalMacAddresses()
    {
      List<PhysicalAddress> localMacs = new List<PhysicalAddress>();
      NetworkInterface[] ni = NetworkInterface.GetAllNetworkInterfaces();
      foreach(NetworkInterface adapter in ni)
      {
        if(adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
            adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
            !adapter.GetPhysicalAddress().ToString().Equals("02004c4f4f50", StringComparison.OrdinalIgnoreCase))
        {
          localMacs.Add(adapter.GetPhysicalAddress());
        }
      }
      return localMacs;
    }


    #region Feature Keys

    public static string FEATURE_KEY_COMPONENT_SERVER = "component/server";
    public static string FEATURE_KEY_COMPONENT_PLAYER = "component/player";
    public static string FEATURE_KEY_MODE_AUDIO = "mode/audio";

    public static string FEATURE_KEY_STORAGE_GBLIMIT = "storage/gblimit";

    #endregion

  }

  #endregion

}
