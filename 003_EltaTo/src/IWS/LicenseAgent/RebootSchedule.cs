/*
 * Holds the settings for an automatic daily or weekly restart of the license agent: an on/off
 * switch, daily versus a chosen day of the week, an hour and minute, a minute delta, and whether
 * to delay while busy. Each setting is a public property over a private field with a default
 * value. Each property is marked for both DataContract serialization and the configuration
 * serializer. The class only stores these values; it neither checks them nor acts on them.
 */
using System;
using System.Runtime.Serialization;
using Alvotor.Utilities.ConfigurationSerializer;

namespace EltaTo.IWS.LicenseAgent
{
  /// <summary>
  /// Contrat de données pour auto-redémarrage journalier/hebdomadaire du services DRADEREXLicAgt.exe 
  /// </summary>
  [DataContract(Name = "RebootSchedule", Namespace = "http://www.alvotor.example/draderex/2012")]
  [RobustConfigurationContract(Name = "RebootSchedule", Namespace = "http://www.alvotor.example/draderex/2012")]
  public class RebootSchedule
  {
    /// <summary>
    /// Recadencement activé?
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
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
    /// Field initializers set the defaults for an object built with new: enabled, daily, 03:00
    /// (Hour 3, Minute 0), delta 30, delay if busy. DataContractSerializer builds objects without
    /// running constructors or field initializers, so a member missing from serialized data comes
    /// back as false or 0 rather than these values.
    /// </summary>
    private bool _enabled        = true;

    /// <summary>
    /// Programmation quotidienne?
    /// </summary>
    [DataMember()]
    [RobustConfigurationMember()]
    public bool Daily
    {
        get
        {
            return this._daily;
        }
            set
            {
                this._daily = value;
            }
        }
    private bool _daily         = true;

    /// <summary>
    /// Jour de la semaine pour les redémarrages hebdomadaires
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public DayOfWeek DayOfWeek
    {
        get
        {
            return this._dayOfWeek;
        }
            set
            {
                this._dayOfWeek = value;
            }
        }
    /// <summary>
    /// There is no initializer, so the default is DayOfWeek.Sunday, the enum's zero value.
    /// </summary>
    private DayOfWeek _dayOfWeek;

    /// <summary>
    /// Heure de redémarrage
    /// </summary>
    [DataMember()]
    [RobustConfigurationMember()]
    public int Hour
    {
        get
        {
            return this._hour;
        }
            set
            {
                this._hour = value;
            }
        }
    /// <summary>
    /// Hour, Minute and MinuteDelta are stored exactly as set, with no range check, so values
    /// outside 0–23 or 0–59 are kept as given.
    /// </summary>
    private int _hour           = 3;

    /// <summary>
    /// Minute de redémarrage
    /// </summary>
    [DataMember()]
    [RobustConfigurationMember()]
    public int Minute
    {
        get
        {
            return this._minute;
        }
            set
            {
                this._minute = value;
            }
        }
    private int _minute;

    /// <summary>
    /// Delta de minute de redémarrage
    /// </summary>
    [DataMember()]
    [RobustConfigurationMember()]
    public int MinuteDelta
    {
        get
        {
            return this._minuteDelta;
        }
            set
            {
                this._minuteDelta = value;
            }
        }
    private int _minuteDelta    = 30;

    /// <summary>
    /// Repousser le redémarrage si occupé?
    /// </summary>
    [RobustConfigurationMember()]
    [DataMember()]
    public bool DelayIfBusy
    {
        get
        {
            return this._delayIfBusy;
        }
            set
            {
                this._delayIfBusy = value;
            }
        }
    private bool _delayIfBusy   = true;
  }
}
