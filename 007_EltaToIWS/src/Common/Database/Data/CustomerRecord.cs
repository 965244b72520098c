/*
 * Holds one customer's contact details, name parts, active and verified flags, notes, and a map
 * from lowercase service ids to expiration times, serialized by data contract on top of
 * UserRecord. Permission checks take the latest expiration found among a fixed set of wildcard and
 * specific service keys and compare it with _serviceDTS. _serviceDTS starts as the local time when
 * the field is initialized and can be carried through serialization by the private ServiceDTS
 * member. AddService, RemoveService and the checks all read or change the map while holding a lock
 * on the dictionary itself.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.Common.Database.Data
{
    /// <summary>Provides customer user data including the customer's services.</summary>
    [DataContract(Name = "CustomerRecord", Namespace = "http://www.vendor.example/draderex/2012")]
	public class CustomerRecord : UserRecord {
    	#region Members

        /// <summary>Indicates whether the customer is active.</summary>
        private bool _active;
        /// <summary>Indicates whether the customer is verified.</summary>
        private bool _verified;

        /// <summary>Contains the customer's email address.</summary>
        private string _email = "";

        /// <summary>Contains the customer's prefix.</summary>
        private string _namePrefix = "";
        /// <summary>Contains the customer's first name.</summary>
        private string _nameFirst = "";
        /// <summary>Contains the customer's last name.</summary>
        private string _nameLast = "";
        /// <summary>Contains the customer's suffix.</summary>
        private string _nameSuffix = "";
        
        /// <summary>Contains the customer's address1.</summary>
        private string _address1 = "";
        /// <summary>Contains the customer's address2.</summary>
        private string _address2 = "";
        /// <summary>Contains the customer's city.</summary>
        private string _city = "";
        /// <summary>Contains the customer's state.</summary>
        private string _state = "";
        /// <summary>Contains the customer's zip code.</summary>
        private string _zip = "";
        /// <summary>Contains the customer's country.</summary>
        private string _country = "";
        
        /// <summary>Contains the notes for this customer.</summary>
        private string _notes = "";
        /// <summary>Contains the collection of services available to this customer.</summary>
        private Dictionary<string, DateTime> _services = new Dictionary<string, DateTime>();

        /// <summary>Contains the current datetimestamp</summary>
        private DateTime _serviceDTS = DateTime.Now;

        /// <summary>"*"</summary>
        public static string SERVICE_ALL = "*";
        /// <summary>"identify/*"</summary>
        public static string SERVICE_IDENTIFY_ALL = "identify/*";
        /// <summary>"identify/video/*"</summary>
        public static string SERVICE_IDENTIFY_VIDEO_ALL = "identify/video/*";
        /// <summary>"identify/video/1"</summary>
        public static string SERVICE_IDENTIFY_VIDEO_1 = "identify/video/1";
        /// <summary>"identify/video/2"</summary>
        public static string SERVICE_IDENTIFY_VIDEO_2 = "identify/video/2";
        /// <summary>"identify/video/3"</summary>
        public static string SERVICE_IDENTIFY_VIDEO_3 = "identify/video/3";
        /// <summary>"request/identify"</summary>
        public static string SERVICE_REQUEST_IDENTIFY = "request/identify";

        #endregion

		#region Properties

        /// <summary>customer email address</summary>
        [DataMember]
        public string EMail
        {
        	get { return _email; }
        	// Null is ignored here and in the other string setters, so these properties never
        	// return null; a null assignment keeps the previous value, which starts as the empty
        	// string.
        	set { if (value != null) _email = value; } 
        }

        /// <summary>Indicates whether the customer is active.</summary>
        [DataMember]
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>Indicates whether the customer is verified.</summary>
        [DataMember]
        public bool Verified
        {
            get { return _verified; }
            set { _verified = value; }
        }

        /// <summary>customer name prefix</summary>
        [DataMember]
        public string NamePrefix
        {
        	get { return _namePrefix; }
        	set { if (value != null) _namePrefix = value; } 
        }
        /// <summary>customer first name</summary>
        [DataMember]
        public string NameFirst
        {
        	get { return _nameFirst; }
        	set { if (value != null) _nameFirst = value; } 
        }
        /// <summary>customer last name</summary>
        [DataMember]
        public string NameLast
        {
        	get { return _nameLast; }
        	set { if (value != null) _nameLast = value; } 
        }
        /// <summary>customer name suffix</summary>
        [DataMember]
        public string NameSuffix
        {
        	get { return _nameSuffix; }
        	set { if (value != null) _nameSuffix = value; } 
        }



        /// <summary>customer address line 1</summary>
        [DataMember]
        public string Address1
        {
        	get { return _address1; }
        	set { if (value != null) _address1 = value; } 
        }
        /// <summary>customer address line 2</summary>
        [DataMember]
        public string Address2
        {
        	get { return _address2; }
        	set { if (value != null) _address2 = value; } 
        }
        /// <summary>customer city</summary>
        [DataMember]
        public string City
        {
        	get { return _city; }
        	set { if (value != null) _city = value; } 
        }
        /// <summary>customer state</summary>
        [DataMember]
        public string State
        {
        	get { return _state; }
        	set { if (value != null) _state = value; } 
        }
        /// <summary>customer zip code</summary>
        [DataMember]
        public string Zip
        {
        	get { return _zip; }
        	set { if (value != null) _zip = value; } 
        }
        /// <summary>customer country</summary>
        [DataMember]
        public string Country
        {
        	get { return _country; }
        	set { if (value != null) _country = value; } 
        }



        /// <summary>Contains the notes for this customer.</summary>
        [DataMember]
        public string Notes
        {
        	get { return _notes; }
        	set { if (value != null) _notes = value; } 
        }

        /// <summary>Contains the collection of services available to this customer.</summary>
        [DataMember]
        public Dictionary<string, DateTime> Services
        {
        	get { return _services; }
        	// The getter hands out the live dictionary, so entries added through it skip the
        	// lowercasing and locking done by AddService. Assigning a new map replaces the old one
        	// entirely, and null is ignored.
        	set { if (value != null) _services = value; } 
        }

        /// <summary>Contains the datetimestamp that service expirations are compared against.</summary>
        [DataMember]
        private DateTime ServiceDTS
        {
            // This property is private but marked DataMember, so the data-contract serializer
            // still writes and reads it. The service checks compare against this stored time, not
            // the current clock.
            get { return _serviceDTS; }
            set { _serviceDTS = value; }
        }

        /// <summary>
        /// Stores the id in lower case and inserts or overwrites its expiration, so the last call
        /// wins. For example, "Identify/Video/2" is stored under "identify/video/2". A null or
        /// empty id is ignored.
        /// </summary>
        public void AddService(string serviceId, DateTime expires)
        {
            if (string.IsNullOrEmpty(serviceId))
                return;
            string key = serviceId.ToLower();

            // Locking the shared dictionary keeps the ContainsKey test and the write that follows
            // from interleaving with other updates and lookups.
            lock (_services)
            {
                if (_services.ContainsKey(key))
                    _services[key] = expires;
                else
                    _services.Add(key, expires);
            }
        }

        /// <summary>
        /// Lowercases the id the same way AddService does. A missing, null or empty id is a no-op.
        /// </summary>
        public void RemoveService(string serviceId)
        {
            if (string.IsNullOrEmpty(serviceId))
                return;
            string key = serviceId.ToLower();

            lock (_services)
            {
                if (_services.ContainsKey(key))
                    _services.Remove(key);
            }
        }

        public bool CanIdentifyVideo(int level)
        {
            DateTime expires = DateTime.MinValue;
            GetServiceExpiration(SERVICE_ALL, ref expires);
            GetServiceExpiration(SERVICE_IDENTIFY_ALL, ref expires);
            GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_ALL, ref expires);
            // Levels 2 and 3 also accept lower-level grants. Any other value, including 0,
            // negatives and values above 3, checks only level 1 besides the wildcards.
            switch (level)
            {
                case 2:
                    // try level 2
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_2, ref expires);
                    // then try level 1
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_1, ref expires);
                    break;
                case 3:
                    // try level 3
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_3, ref expires);
                    // then try level 2
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_2, ref expires);
                    // then try level 1
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_1, ref expires);
                    break;
                default:
                    // try level 1
                    GetServiceExpiration(SERVICE_IDENTIFY_VIDEO_1, ref expires);
                    break;
            }
            // The comparison is inclusive, so an expiration exactly equal to _serviceDTS still
            // grants access. With no matching entry, expires stays MinValue and the result is
            // false unless _serviceDTS is MinValue too.
            if (_serviceDTS <= expires)
                return true;
            return false;
        }

        /// <summary>
        /// Only the "request/identify" entry counts here; no wildcard such as "*" is consulted.
        /// </summary>
        public bool CanMakeIdentificationRequest()
        {
            DateTime expires = DateTime.MinValue;
            GetServiceExpiration(SERVICE_REQUEST_IDENTIFY, ref expires);
            if (_serviceDTS <= expires)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true only when the entry exists and expired strictly before _serviceDTS. An
        /// unknown, null or empty id returns false, so false does not mean the service is granted.
        /// </summary>
        public bool IsServiceExpired(string serviceId)
        {
            if (string.IsNullOrEmpty(serviceId))
                return false;
            string key = serviceId.ToLower();

            lock (_services)
            {
                if (_services.ContainsKey(key))
                    return (_services[key] < _serviceDTS) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Keeps a running maximum across calls by raising expires only when the entry is later.
        /// The key is not lowercased, so it matches only entries stored in lower case, as the
        /// constants and AddService provide.
        /// </summary>
        private void GetServiceExpiration(string key, ref DateTime expires)
        {
            if (string.IsNullOrEmpty(key))
                return;
            lock (_services)
            {
                if (_services.ContainsKey(key))
                    if (expires < _services[key])
                        expires = _services[key];
            }
        }

		#endregion

		#region New methods

        /// <summary>
        /// Joins prefix, first, last and suffix with single spaces, skipping empty parts other than
        /// the last name. For example, prefix "P", no first name, last "L" and suffix "S" give "P L
        /// S".
        /// </summary>
        public string NameDisplay
        {
            get 
            {
    	        StringBuilder s = new StringBuilder();

                if (!string.IsNullOrEmpty(NamePrefix))
                {
                    s.Append(NamePrefix);
                    s.Append(" ");
                }
                if (!string.IsNullOrEmpty(NameFirst))
                {
                    s.Append(NameFirst);
                    s.Append(" ");
                }
                s.Append(NameLast);
                if (!string.IsNullOrEmpty(NameSuffix))
                {
                    s.Append(" ");
                    s.Append(NameSuffix);
                }

                // Trim removes the trailing space left when only a prefix or first name is
                // present. It does not remove the double space inside when the last name is empty
                // but both a first name and a suffix are set.
                return s.ToString().Trim();
    	    }
    	}

		#endregion

		#region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public CustomerRecord() { }

        // Override so records can be displayed nicely in GUI
        public override String ToString()
        {
    	    // Id and Enabled come from UserRecord. For example, Id 5 with an empty display name,
    	    // active, enabled and not verified, and email "e", gives "5  NOT verified (e)". With
    	    // the name "N" and all flags true it gives "5 \"N\"  (e)".
    	    StringBuilder s = new StringBuilder();
            s.Append(this.Id);
            s.Append(" ");
            if (!string.IsNullOrEmpty(this.NameDisplay))
            {
                s.Append("\"");
                s.Append(this.NameDisplay);
                s.Append("\" ");
            }
            if (!Active)   s.Append(" NOT active");
            if (!Enabled)  s.Append(" NOT enabled");
            if (!Verified) s.Append(" NOT verified");
            s.Append(" (");
            s.Append(this.EMail);
            s.Append(")");
    	    return s.ToString();
    	}

		#endregion
	}
}
