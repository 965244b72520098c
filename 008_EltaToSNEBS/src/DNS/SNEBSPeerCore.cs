/*
 * Describes one peer: a software serial number offering a service ID, plus hardware serial,
 * service class, port, IP address, about path, nice name and hop distance. Every setter normalizes
 * its input: null becomes an empty string, text is trimmed, the IP address is upper-cased and
 * negative numbers become zero. Both constructors go through the setters, so the fields are never
 * null. Identity is the Key that CreateKey builds from serial number and service ID, and Equals,
 * GetHashCode and the database dictionaries all depend on it. The static IsDifferent_ and IsSame_
 * helpers each compare one field of two records and throw on null.
 */
using System;
using System.Text;


namespace EltaTo.SNEBS.DNS
{
	/// <summary>
	/// Structure defining a Peer that is a SNEBS Network participant presence in the DNS Database.
	/// </summary>
	public class SNEBSPeerCore
	{
		#region Public Interfaces

		/// <summary>
		/// Serial Number of the SW Component.
		/// <para><u>GET</u> : SW Serial No of the SNEBS Peer.</para>
		/// <para><u>SET</u> : SW Serial No of the SNEBS Peer.</para>
		/// </summary>
		public string SwSerialNo
		{
			get { return _swSerialNo; }
			set
			{
				// Null is stored as empty, which makes IsValid fail and leaves Key starting with
				// the dot.
				if (value == null)
				{
					_swSerialNo = "";
				}
				else
				{
					_swSerialNo = value.Trim();
				}
			}
		}
		
		/// <summary>
		/// Check if the Serial Number passed is the same as this SNEBS Peer.
		/// </summary>
		/// <param name="swSerialNo">The SW Serial Number to compare.</param>
		/// <returns>true if same; false if not same.</returns>
		public bool IsSwSerialNoSameAs(string swSerialNo)
		{
			if (swSerialNo == null)
			{
				return false;
			}
			// The comparison ignores case and trims the argument, matching how the setter stored
			// the value. Null never matches, even when the stored serial is empty.
			return _swSerialNo.Equals(swSerialNo.Trim(), StringComparison.OrdinalIgnoreCase);
		}


		/// <summary>
		/// Hardware serial number of the Host Appliance where the SW Serial Number is host on.
		/// <para><u>GET</u> : HW Serial No of the SNEBS Peer.</para>
		/// <para><u>SET</u> : HW Serial No of the SNEBS Peer.</para>
		/// </summary>
		public string HwSerialNo
		{
			get { return _hwSerialNo; }
			set
			{
				if (value == null)
				{
					_hwSerialNo = "";
				}
				else
				{
					_hwSerialNo = value.Trim();
				}
			}
		}

		/// <summary>
		/// Check if the Serial Number passed is the same as this SNEBS Peer.
		/// </summary>
		/// <param name="hwSerialNo">The HW Serial Number to compare.</param>
		/// <returns>true if same; false if not same.</returns>
		public bool IsHwSerialNoSameAs(string hwSerialNo)
		{
			if (hwSerialNo == null)
			{
				return false;
			}
			// Uses the same rules as IsSwSerialNoSameAs: null gives false, and case and padding
			// are ignored.
			return _hwSerialNo.Equals(hwSerialNo.Trim(), StringComparison.OrdinalIgnoreCase);
		}


		/// <summary>
		/// Service Class of the Service Entity that the SW is providing.
		/// <para><u>GET</u> : Service Class of the SNEBS Peer.</para>
		/// <para><u>SET</u> : Service Class of the SNEBS Peer.</para>
		/// </summary>
		public string SvcClass
		{
			get { return _svcClass; }
			set
			{
				if (value == null)
				{
					_svcClass = "";
				}
				else
				{
					_svcClass = value.Trim();
				}
			}
		}

		/// <summary>
		/// Check if the Service Class passed is the same as this SNEBS Peer.
		/// </summary>
		/// <param name="svcClass">The Service Class to compare.</param>
		/// <returns>true if same; false if not same.</returns>
		public bool IsSvcClassSameAs(string svcClass)
		{
			if (svcClass == null)
			{
				return false;
			}
			// Follows the same trim and ignore-case rule, so "media server" matches "Media
			// Server".
			return _svcClass.Equals(svcClass.Trim(), StringComparison.OrdinalIgnoreCase);
		}


		/// <summary>
		/// Service ID of the Service Entity that the SW is providing.
		/// <para><u>GET</u> : Service ID of the SNEBS Peer.</para>
		/// <para><u>SET</u> : Service ID of the SNEBS Peer.</para>
		/// </summary>
		public string SvcID
		{
			get { return _svcID; }
			set
			{
				if (value == null)
				{
					_svcID = "";
				}
				else
				{
					_svcID = value.Trim();
				}
			}
		}

		/// <summary>
		/// Check if the Service ID passed is the same as this SNEBS Peer.
		/// </summary>
		/// <param name="svcID">The Service ID to compare.</param>
		/// <returns>true if same; false if not same.</returns>
		public bool IsSvcIDSameAs(string svcID)
		{
			if (svcID == null)
			{
				return false;
			}
			// Follows the same trim and ignore-case rule; FindPeers relies on this to match
			// service IDs.
			return _svcID.Equals(svcID.Trim(), StringComparison.OrdinalIgnoreCase);
		}


		/// <summary>
		/// Port number the SW Service is listening on.
		/// <para><u>GET</u> : Service Port of the SNEBS Peer.</para>
		/// <para><u>SET</u> : Service Port of the SNEBS Peer.</para>
		/// </summary>
		public int SvcPort
		{
			get { return _svcPort; }
			set
			{
				// Negative ports are clamped to 0, the same value SNEBSConstants uses for no
				// available port. Values above 65535 are stored as given.
				if (value < 0)
				{
					_svcPort = SNEBSConstants.SNEBS_SERVICE_PORT_NONEAVAILABLE;
				}
				else
				{
					_svcPort = value;
				}
			}
		}


		/// <summary>
		/// IP Address of the Host Appliance the SW is running on.
		/// <para><u>GET</u> : IP Address of the SNEBS Peer.</para>
		/// <para><u>SET</u> : IP Address of the SNEBS Peer.</para>
		/// </summary>
		public string IPAddress
		{
			get { return _ipAddress; }
			set
			{
				if (value == null)
				{
					_ipAddress = "";
				}
				else
				{
					// Upper-casing makes stored addresses that differ only in letter case, such as
					// hex digits in IPv6 text, read the same. IsDifferent_IPAddress also ignores
					// case.
					_ipAddress = value.Trim().ToUpper();
				}
			}
		}


		/// <summary>
		/// Path to the "about" for the Service.
		/// <para><u>GET</u> : About Path of the SNEBS Peer.</para>
		/// <para><u>SET</u> : About Path of the SNEBS Peer.</para>
		/// </summary>
		public string AboutPath
		{
			get { return _aboutPath; }
			set
			{
				if (value == null)
				{
					_aboutPath = "";
				}
				else
				{
					_aboutPath = value.Trim();
				}
			}
		}


		/// <summary>
		/// Nice Name assigned to the Host Appliance the SW Service is running on.
		/// <para><u>GET</u> : Nice Name of the SNEBS Peer.</para>
		/// <para><u>SET</u> : Nice Name of the SNEBS Peer.</para>
		/// </summary>
		public string NiceName
		{
			get
			{
				// An unset nice name reads as the software serial number, so the getter returns an
				// empty string only when both are empty.
				if (_niceName == "")
				{
					return _swSerialNo;
				}

				return _niceName;
			}
			set
			{
				if (value == null)
				{
					_niceName = "";
				}
				else
				{
					_niceName = value.Trim();
				}
			}
		}


		/// <summary>
		/// Distance of the Host Appliance in term of # of hops.
		/// 0 (or 1) hop is the Host Appliance itself.
		/// <para><u>GET</u> : Distance of the SNEBS Peer.</para>
		/// <para><u>SET</u> : Distance of the SNEBS Peer.</para>
		/// </summary>
		public int Distance
		{
			get { return _distance; }
			set
			{
				// Negative hop counts are clamped to 0, which toDescription then leaves out.
				if (value < 0)
				{
					_distance = 0;
				}
				else
				{
					_distance = value;
				}
			}
		}


		/// <summary>
		/// Unique Key for the SNEBSPeerCore Record is generated with SWSerialNo and SvcID.
		/// </summary>
		public string Key
		{
			// The key is computed on every read from the current fields. Changing SwSerialNo or
			// SvcID on a record already in a dictionary leaves it filed under its old key.
			get { return CreateKey(_swSerialNo, _svcID); }
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Serial Number of the SW Component.
		/// </summary>
		private string _swSerialNo = "";

		/// <summary>
		/// Hardware serial number of the Host Appliance where the SW Serial Number is host on.
		/// </summary>
		private string _hwSerialNo = "";

		/// <summary>
		/// Service Class of the Service Entity that the SW is providing.
		/// </summary>
		private string _svcClass = "";

		/// <summary>
		/// Service ID of the Service Entity that the SW is providing.
		/// </summary>
		private string _svcID = "";

		/// <summary>
		/// Port number the SW Service is listening on.
		/// </summary>
		private int _svcPort;

		/// <summary>
		/// IP Address of the Host Appliance the SW is running on.
		/// </summary>
		private string _ipAddress = "";

		/// <summary>
		/// Path to the "about" for the Service.
		/// </summary>
		private string _aboutPath = "";

		/// <summary>
		/// Nice Name name assigned to the Host Appliance the SW is running on.
		/// </summary>
		private string _niceName = "";

		/// <summary>
		/// Distance of the Host Appliance in term of # of hops.
		/// 0 (or 1) hop is the Host Appliance itself.
		/// </summary>
		private int _distance = 0;
		#endregion


		/// <summary>
		/// Default constructor.
		/// </summary>
		public SNEBSPeerCore()
		{

		}


		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		/// <param name="swSerialNo">SW Serial No</param>
		/// <param name="hwSerialNo">HW Serial No</param>
		/// <param name="svcClass">Service Class</param>
		/// <param name="svcID">Service ID</param>
		/// <param name="svcPort">Service Port</param>
		/// <param name="ipAddress">Host IP Address</param>
		/// <param name="aboutPath">Service About</param>
		/// <param name="niceName">Nice Name</param>
		/// <param name="distance">Distance</param>
		public SNEBSPeerCore(string swSerialNo, string hwSerialNo, string svcClass, string svcID, int svcPort,
			string ipAddress, string aboutPath, string niceName, int distance)
		{
			// Assigns through the properties, so this constructor applies the same null, trim,
			// case and clamp rules as the setters.
			SwSerialNo = swSerialNo;
			HwSerialNo = hwSerialNo;
			SvcClass = svcClass;
			SvcID = svcID;
			SvcPort = svcPort;
			IPAddress = ipAddress;
			AboutPath = aboutPath;
			NiceName = niceName;
			Distance = distance;
		}


		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="record">Record to copy.</param>
		public SNEBSPeerCore(SNEBSPeerCore record)
		{
			if (record == null)
			{
				// A null source throws ArgumentNullException.
				throw new ArgumentNullException("Record cannot be null.");
			}

			SwSerialNo = record.SwSerialNo;
			HwSerialNo = record.HwSerialNo;
			SvcClass = record.SvcClass;
			SvcID = record.SvcID;
			SvcPort = record.SvcPort;
			IPAddress = record.IPAddress;
			AboutPath = record.AboutPath;
			// NiceName is read through its getter, so copying a record that has no nice name gives
			// a copy whose nice name is stored as the serial number. For example, source S1 with
			// an empty name yields a copy storing S1, and later serial changes on the copy do not
			// change that name.
			NiceName = record.NiceName;
			Distance = record.Distance;
		}


		/// <summary>
		/// Validate if the record's data is valid.
		/// </summary>
		/// <returns>true if all validation pass; false if any failed.</returns>
		public bool IsValid()
		{
			// check for null local variables
			if (String.IsNullOrEmpty(SwSerialNo))
			{
				// Only SwSerialNo and SvcID are required, as together they make up Key; every
				// other field may be empty or zero.
				return false;
			}

			if (String.IsNullOrEmpty(SvcID))
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Overriden: Compare the Key of the records.
		/// </summary>
		/// <param name="obj">Object to compare against.</param>
		/// <returns>true if same; false if not same.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
		
			if (!(obj is SNEBSPeerCore))
			{
				return false;
			}
		
			// An invalid record equals nothing, not even itself, so Equals(this) is false when
			// SwSerialNo or SvcID is empty.
			if (IsValid() == false)
			{
				return false;
			}

			SNEBSPeerCore other = (SNEBSPeerCore)obj;

			if (other.IsValid() == false)
			{
				return false;
			}

			// Records are equal when serial number and service ID match, ignoring case and
			// padding, whatever their port, address or other fields.
			if (this.Key != other.Key)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Overriden: Generate HashCode.
		/// </summary>
		/// <returns>The hashcode.</returns>
		public override int GetHashCode()
		{
			// Hashing Key keeps GetHashCode in step with Equals for valid records. For invalid
			// ones it still returns a value without throwing, since the fields are never null.
			return this.Key.GetHashCode();
		}


		/// <summary>
		/// Overriden: Create a string with the information of the Record.
		/// </summary>
		public override string ToString()
		{
			return toDescription();
		}


		/// <summary>
		/// Create a string with the information of the SNEBS Peer.
		/// </summary>
		public string toDescription()
		{
			StringBuilder desc = new StringBuilder();

			desc.Append(this.SwSerialNo);
			desc.Append(".");
			desc.Append(this.SvcID);
			desc.Append(" @ ");
			desc.Append(this.IPAddress);
			desc.Append(":");
			desc.Append(this.SvcPort);
			// AboutPath is appended straight after the port with no separator.
			desc.Append(this.AboutPath);

			if (this.Distance > 0)
			{
				// Distance is shown only when positive, as a -N suffix.
				desc.Append("-" + this.Distance);
			}

			desc.Append(" (");
			desc.Append(this.HwSerialNo);
			// The nice name follows the hardware serial unless it is empty or equal to it. For
			// example, serial S1, service Log Server, port 514, about /about, distance 2, hardware
			// H9 and name Lab give S1.Log Server @ <IP>:514/about-2 (H9-Lab). With no name set,
			// the string ends (H9-S1) through the getter fallback.
			if (this.NiceName != "" && this.NiceName != this.HwSerialNo)
			{
				desc.Append("-" + this.NiceName);
			}
			desc.Append(")");

			return desc.ToString();
		}


		/// <summary>
		/// Create a string with the information of the SNEBS Peer.
		/// </summary>
		public string toDescriptionShort()
		{
			StringBuilder desc = new StringBuilder();

			// Builds the same prefix as toDescription up to the port, without the about path,
			// distance or names.
			desc.Append(this.SwSerialNo);
			desc.Append(".");
			desc.Append(this.SvcID);
			desc.Append(" @ ");
			desc.Append(this.IPAddress);
			desc.Append(":");
			desc.Append(this.SvcPort);

			return desc.ToString();
		}

		
		/// <summary>
		/// Check if recordA is different than recordB, on SwSerialNo.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_SwSerialNo(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			// Serial numbers compare ordinally, ignoring case. Both values were trimmed on
			// assignment, so padding never counts.
			return(!recordA.SwSerialNo.Equals(recordB.SwSerialNo, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on HwSerialNo.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_HwSerialNo(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			return(!recordA.HwSerialNo.Equals(recordB.HwSerialNo, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on SvcClass.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_SvcClass(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			return(!recordA.SvcClass.Equals(recordB.SvcClass, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on SvcID.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_SvcID(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			return(!recordA.SvcID.Equals(recordB.SvcID, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on SvcPort.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_SvcPort(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			// Ports compare numerically after clamping, so two records set with -1 and 0 both hold
			// 0 and count as the same.
			return(recordA.SvcPort != recordB.SvcPort);
		}


		/// <summary>
		/// Check if recordA is different than recordB, on IPAddress.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_IPAddress(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			// Addresses compare ignoring case, on top of the upper-casing the setter already
			// applied.
			return(!recordA.IPAddress.Equals(recordB.IPAddress, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on AboutPath.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_AboutPath(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			// Unlike the other string fields, AboutPath compares with case, so /About and /about
			// count as different.
			return(!recordA.AboutPath.Equals(recordB.AboutPath));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on NiceName.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_NiceName(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}
			
			// NiceName compares with case through its getter. A record with no name and one named
			// exactly its serial number therefore count as the same.
			return(!recordA.NiceName.Equals(recordB.NiceName));
		}


		/// <summary>
		/// Check if recordA is different than recordB, on Distance.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if different; false if same.</returns>
		public static bool IsDifferent_Distance(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}

			// Distances compare after clamping, so any negative input equals 0.
			return(recordA.Distance != recordB.Distance);
		}


		/// <summary>
		/// Check if recordA and recordB are the same, on SvcClass.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if same; false if different.</returns>
		public static bool IsSame_SvcClass(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}

			// This is the exact negation of IsDifferent_SvcClass and throws on null in the same
			// way.
			return(recordA.SvcClass.Equals(recordB.SvcClass, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Check if recordA and recordB are the same, on SvcID.
		/// </summary>
		/// <param name="recordA">The SNEBS Neighborhood Record to process.</param>
		/// <param name="recordB">The SNEBS Neighborhood Record to process against.</param>
		/// <returns>true if same; false if different.</returns>
		public static bool IsSame_SvcID(SNEBSPeerCore recordA, SNEBSPeerCore recordB)
		{
			if (recordA == null)
			{
				throw new ArgumentNullException("recordA");
			}

			if (recordB == null)
			{
				throw new ArgumentNullException("recordB");
			}

			// This is the exact negation of IsDifferent_SvcID, ignoring case and throwing on null.
			return (recordA.SvcID.Equals(recordB.SvcID, StringComparison.OrdinalIgnoreCase));
		}


		/// <summary>
		/// Define Unique Key for the SNEBSPeerCore Record.
		/// </summary>
		public static string CreateKey(string swSerialNo, string svcID)
		{
			if (swSerialNo == null)
			{
				throw new ArgumentNullException("swSerialNo");
			}

			if (svcID == null)
			{
				throw new ArgumentNullException("svcID");
			}

			// Example: " ab12 " and "Log Server" give AB12.LOG SERVER. Null arguments throw
			// ArgumentNullException, which the database's FindPeer and FindNiceName turn into null
			// or empty results.
			return swSerialNo.Trim().ToUpper() + "." + svcID.Trim().ToUpper();
		}
	}
}
