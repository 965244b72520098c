/*
 * Describes one remote machine by software serial, IP address, hardware serial, display name and
 * MAC addresses. It can be serialized by both the data-contract and robust configuration
 * serializers. It can be powered on by Wake-on-LAN, or shut down and rebooted through a SNEBS
 * event message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using EltaTo.SNEBS;
using Alvotor.Utilities.ConfigurationSerializer;
using Alvotor.Sockets.UDP.Tools;

namespace EltaTo.IWS.LicenseAgent
{
	[RobustConfigurationContractAttribute( Name = "Peer", Namespace = "http://www.alvotor.com/draderex/2012" )]
	[DataContract( Name = "Peer", Namespace = "http://www.alvotor.com/draderex/2012" )]
	public class Peer {
		/// <summary>
		/// The serial and the MAC list are serialized through their private fields, since their
		/// public properties have no setter.
		/// </summary>
		[DataMember()]
		[RobustConfigurationMember( Name = "SwSerialNo" )]
		private string			_swSerialNo				= "";
		public string SwSerialNo {
			get { return _swSerialNo; }
		}

		[DataMember()]
		private string			_ipAddress				= "";
		[RobustConfigurationMember()]
		public string IpAddress {
			get { return _ipAddress; }
			set { _ipAddress = value; }
		}


		private string			_hwSerialNo				= "";
		[DataMember()]
		[RobustConfigurationMember()]
		public string HwSerialNo {
			get { return _hwSerialNo; }
			set { _hwSerialNo = value; }
		}

		private string			_niceName					= "";
		[DataMember()]
		[RobustConfigurationMember()]
		public string NiceName {
			get { return _niceName; }
			set { _niceName = value; }
		}

		[DataMember()]
		[RobustConfigurationMember( Name = "MacAddresses" )]
		private List<string>	_macAddresses			= new List<string>();
		public List<string> MacAddresses {
			get { return _macAddresses; }
		}

		private Peer() {
		}

		/// <summary>
		/// A null or empty serial throws. The MAC array is copied into the list, so later changes
		/// to the caller's array do not reach the peer, and null gives an empty list.
		/// </summary>
		public Peer( string swSerialNo, string ipAddress, string hwSerialNo, string niceName, string[] macAddresses ) {
			// Input
			if( string.IsNullOrEmpty( swSerialNo ) ) {
				throw new ArgumentNullException( "swSerialNo" );
			}

			_swSerialNo			= swSerialNo;
			_ipAddress			= ipAddress;
			_hwSerialNo			= hwSerialNo;
			_niceName			= niceName;
			_macAddresses.Clear();
			if( macAddresses != null ) {
				foreach( string mac in macAddresses ) {
					_macAddresses.Add( mac );
				}
			}
		}

		/// <summary>
		/// Throws when the list is null or empty. Otherwise each address is passed to
		/// WakeOnLAN.WakeUp in turn, and an exception from one stops the rest.
		/// </summary>
		public void PowerOn() {
			// These peers support Wake On Lan
			if( MacAddresses == null ) {
				throw new Exception( "No MAC address for peer" );
			}

			if( MacAddresses.Count == 0 ) {
				throw new Exception( "No MAC addresses for peer" );
			}

			foreach( string str in MacAddresses ) {
				WakeOnLAN.WakeUp( str );
			}
		}

		public void PowerOff( SNEBSClient snebsClient ) {
			// Input
			if( snebsClient == null ) {
				throw new ArgumentNullException( "snebsClient" );
			}

			// Sends the shutdown event with an empty body and the peer's serial as the last
			// argument; Reboot differs only in the URI.
			snebsClient.SendEventMsg( SNEBSURI.SYSTEM_SHUTDOWN_NOW, "", SwSerialNo );
		}

		public void Reboot( SNEBSClient snebsClient ) {
			// Input
			if( snebsClient == null ) {
				throw new ArgumentNullException( "snebsClient" );
			}

			snebsClient.SendEventMsg( SNEBSURI.SYSTEM_REBOOT_NOW, "", SwSerialNo );
		}
	}
}
