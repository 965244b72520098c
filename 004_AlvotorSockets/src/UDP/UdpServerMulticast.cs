/*
 * Receives UDP multicast by binding one socket to LocalEP, joining GroupIP on one or more IPv4
 * interfaces, and starting a background thread that runs ReadMessage on that socket. When LocalEP
 * is the any-address, the interfaces come from LocalAddresses or, if that is empty, from NicTool,
 * and are kept in _boundAddresses. Send then transmits through each of those interfaces with a
 * short-lived socket. With a specific local address, only that interface joins and Send uses the
 * listening socket. Listen calls Stop first, so it can be called again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alvotor.Utilities.Extensions;

namespace Alvotor.Sockets.UDP {

	public class UdpServerMulticast : UdpServer {

		private IPAddress[] _localAddresses;
		public IPAddress[] LocalAddresses {
			get { return _localAddresses; }
			set { _localAddresses = value; }
		}

		/// <summary>
		/// Read only when Listen creates the socket, which is why it is locked while Active.
		/// </summary>
		private bool _loopback = true;
		public bool Loopback {
			get { return _loopback; }
			set {
				if (Active) { throw new Exception("Cannot set loopback while active."); }
				_loopback = value;
			}
		}

		/// <summary>
		/// Defaults to 1, and negative values are clamped to 0. It is applied in Listen and again
		/// on each per-interface socket in Send.
		/// </summary>
		private int _timeToLive = 1;
		public int TimeToLive {
			get { return _timeToLive; }
			set {
				_timeToLive = value;
				if (_timeToLive < 0) { _timeToLive = 0; }
			}
		}

		private IPAddress _group;
		public IPAddress GroupIP {
			get { return _group; }
			set {
				if (Active) { throw new Exception("Cannot set group while active."); }
				_group = value;
			}
		}

		public string Group {
			get { return GroupIP.ToString(); }

			set {
				if (Active) { throw new Exception("Cannot set group while active."); }
				GroupIP = IPAddress.Parse(value);
			}
		}

		/// <summary>
		/// Holds the interfaces joined under the any-address. Null means a specific address was
		/// bound, and Send then goes through the listening socket.
		/// </summary>
		private IPAddress[] _boundAddresses;
		public UdpServerMulticast() {
			LogSource = new Alvotor.Logging.LogMessageSource("ElderaSockect", "UdpServerMulticast");
			// Defaults to true, which lets the per-interface sockets in Send bind the same Port as
			// the listener.
			ReuseAddress = true;
		}


		public override void Listen() {
			Stop();

			if (LocalEP == null) { throw new ArgumentNullException("LocalEP"); }
			if (LocalEP.Address == null) { throw new ArgumentNullException("LocalEP.Address"); }

			// Create our socket...
			try {
				_socket = new UdpClient();
				_socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, ReuseAddress);
				_socket.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, TimeToLive);
				_socket.MulticastLoopback = Loopback;

				_socket.Client.Bind(LocalEP);
			} catch (SocketException exception) {
				// The socket is torn down and the original exception is rethrown to the caller.
				Log("Unable to listen on " + LocalEP.ToString() + " or join " + Group.ToString(), Alvotor.Logging.LogLevel.Critical);
				Stop();
				throw exception;
			}

			if (LocalEP.Address.ToString() == IPAddress.Any.ToString()) {
				if (_localAddresses != null && _localAddresses.Length > 0) {
					_boundAddresses = _localAddresses;
				} else {
					_boundAddresses = NicTool.GetAllUnicastIPAddressesIPv4(true, true, true);
				}

				foreach (IPAddress addr in _boundAddresses) {
					JoinGroup(GroupIP, addr);
				}
			} else {
				_boundAddresses = null;
				JoinGroup(GroupIP, LocalEP.Address);
			}

			// Start reading...
			_reader = new Thread(ReadMessage);
			_reader.Name = "UDP Server (" + LocalEP.ToString() + " / " + Group.ToString() + ")";
			_reader.IsBackground = true;
			_reader.Start(_socket);
			Log("Listening on " + LocalEP.ToString() + " and joined " + Group.ToString(), Alvotor.Logging.LogLevel.Info);
		}


		/// <summary>
		/// A failed join closes the socket and raises MulticastJoinException with the socket error
		/// code. This ends Listen before the reader starts.
		/// </summary>
		private void JoinGroup(IPAddress group, IPAddress addr) {
			try {
				_socket.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group, addr));
				Log("Joined group \"" + group.ToString() + "\" on interface \"" + addr.ToString() + "\"", Alvotor.Logging.LogLevel.Info);
			} catch (SocketException exception) {
				Log("Unable to join group \"" + group.ToString() + "\" on interface \"" + addr.ToString() + "\"", Alvotor.Logging.LogLevel.Critical);
				_socket.Close();
				throw new MulticastJoinException(exception.ErrorCode, group, addr);
			}
		}


		public override void Stop() {
			// Only clears the reference to the reader. The null check lets this run when nothing
			// is open.
			_reader = null;

			if (_socket != null) { _socket.Close(); }
			_socket = null;
		}


		public override int Send(Alvotor.Sockets.UDP.UdpMessage udpMessage) {
			// Returns 0 when not listening, and this is checked before the arguments are
			// validated.
			if (_socket == null) { return 0; }

			if (udpMessage == null) { throw new ArgumentNullException("udpMessage"); }
			if (udpMessage.Data == null) { throw new ArgumentNullException("udpMessage.Data"); }

			// Missing parts fall back to the group: a null endpoint becomes GroupIP:Port, and port
			// 0 becomes Port. These defaults are written into the message's own IPEndPoint.
			IPEndPoint dest = udpMessage.Address;
			if (dest == null) { dest = new IPEndPoint(GroupIP, Port); }
			if (dest.Port == 0) { dest.Port = Port; }
			if (dest.Address == null) { dest.Address = GroupIP; }


			if (_boundAddresses == null) {
				return _socket.Send(udpMessage.Data, udpMessage.Data.Length, dest);
			} else {
				// Send on all interfaces.
				int numberSent = 0;
				foreach (IPAddress addr in _boundAddresses) {
					// Each interface gets a fresh socket bound to addr:Port, so the datagram
					// leaves from that interface.
					Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					try {
					sender.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

					sender.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, TimeToLive);
					sender.Bind(new IPEndPoint(addr, Port));

					sender.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(GroupIP, addr));


					numberSent += sender.SendTo(udpMessage.Data, dest);

					} finally {
						sender.Close();
					}
				}

				// Sums the bytes sent across the interfaces, then divides by their count. For
				// example, 3 interfaces sending 100 bytes each give 300 / 3 = 100.
				return numberSent.SafeDivide(_boundAddresses.Length, 0);
			}
		}

	}

}
