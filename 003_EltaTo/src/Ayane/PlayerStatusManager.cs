/*
 * Keeps the latest status of each player that reports over SNEBS and serves it to TCP clients as
 * text lines of the form serial/property=value. ProcessMessage accepts only renderer or engine
 * senders and creates or updates a PlayerStatus under _lockerPlayers. Each PropertyChanged from a
 * player becomes a StatusEventEntry queued by AddEvent. The thread started by Start runs Execute,
 * which drains the queue and broadcasts each entry to every client in _clients. Stop clears the
 * queue and wakes that thread so it can exit.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;

using Alvotor.Sockets.TCP;

using EltaTo.SNEBS;

namespace EltaTo.Ayane {
	public class PlayerStatusManager : IDisposable {
		#region Inner Class: TcpServerWriteOnly
		/// <summary>
		/// Server whose request handler answers each serial number it receives with a snapshot of
		/// that player's properties, and answers anything else with an error line.
		/// </summary>
		private class TcpServerWriteOnly : TcpServer {
			private PlayerStatusManager		_mgr;

			public TcpServerWriteOnly( PlayerStatusManager Mgr ) {
				_mgr = Mgr;
			}

			/// <summary>
			/// Each Receive of up to 10240 bytes is taken whole as one serial number, trimmed of
			/// surrounding whitespace. Any exception ends the loop, and the finally block closes
			/// the client in every case.
			/// </summary>
			protected override void ProcessRequest( TcpClient tcpClient ) {
				base.ProcessRequest( tcpClient );

				if( tcpClient == null ) {
					return;
				}

				try {
					while( tcpClient.Connected ) {
						// Try to receive SWSerialNo
						Byte[] buffIn = new Byte[10240];
						int intBytesIn = tcpClient.Client.Receive( buffIn, System.Net.Sockets.SocketFlags.None );
						// Zero bytes means the peer closed its side, so the loop ends and the
						// connection is closed.
						if( intBytesIn <= 0 ) {
							break;
						}

						// Get Client's response stream
						NetworkStream stream = tcpClient.GetStream();

						// Check Writeable
						if( stream == null ) {
							throw new ArgumentNullException( "NetworkStream" );
						}
						if( !stream.CanWrite ) {
							throw new ArgumentException( "Cannot write to NetworkStream" );
						}

						// Find trims and uppercases the serial again and returns a deep copy, so
						// the properties below are read without holding the players lock.
						string swSerialNo = Encoding.ASCII.GetString( buffIn, 0, intBytesIn ).Trim();
						PlayerStatus playerStatus = null;

						// Check
						if( _mgr != null ) {
							playerStatus = _mgr.Find( swSerialNo );
						}
						if( playerStatus != null ) {
							// Send the player status
							List<string> properties = playerStatus.ListProperties();

							// Sends one line per property; for example, serial ABC with key Volume
							// and value 10 goes out as ABC/Volume=10 plus CRLF. A failed write
							// skips only that line.
							foreach( string property in properties ) {
								// Get the player status
								StatusEventEntry entry = new StatusEventEntry(
									playerStatus.SwSerialNo,
									playerStatus.Property_ToKey( property ),
									playerStatus.Property_ToValue( property )
								);

								try {
									// Send to the client
									Byte[] buffOut = Encoding.ASCII.GetBytes( entry.ToString() + "\r\n" );
									stream.Write( buffOut, 0, buffOut.Length );
								}
								catch {
								}
							}
					    }
					    else {
							// Tell the client that we're not a bidirectional client
							Byte[] buffOut = Encoding.ASCII.GetBytes( "Error: Do NOT send data to the server.\r\n" ) ;
							stream.Write( buffOut, 0, buffOut.Length );
						}

						stream.Flush();
					}
				}
				catch {
				}
				finally {
					tcpClient.Close();
				}
			}
		}
		#endregion

		#region Inner Class: StatusEventEntry
		/// <summary>
		/// Immutable record of one property change. ToString gives the wire form and uses Server as
		/// the sender when the serial is null or empty, so ("", "Mode", "On") becomes
		/// Server/Mode=On.
		/// </summary>
		public class StatusEventEntry {
			private string			_swSerialNo				= "";
			public string SwSerialNo {
				get { return _swSerialNo; }
				private set { _swSerialNo = value; }
			}

			private string			_property					= "";
			public string Property {
				get { return _property; }
				private set { _property	= value; }
			}

			private string			_value						= "";
			public string Value {
				get { return _value; }
				private set { _value = value; }
			}

			public StatusEventEntry( string swSerialNo, string property, string value ) {
				SwSerialNo	= swSerialNo;
				Property		= property;
				Value				= value;
			}

			public override string ToString() {
				StringBuilder str = new StringBuilder();
				if( String.IsNullOrEmpty( SwSerialNo ) ) {
					str.Append( "Server" );
				}
				else {
					str.Append( SwSerialNo );
				}

				str.Append( "/" );
				str.Append( Property );
				str.Append( "=" );
				str.Append( Value );

				return str.ToString();
			}

		}
		#endregion

		#region Private Members
		/// <summary>
		/// Guards _players. Find and player_PropertyChanged clone under this lock, so a copy is
		/// never taken while ProcessMessage is updating the player.
		/// </summary>
		private object					_lockerPlayers			= new object();
		/// <summary>
		/// Players are keyed by their serial trimmed and uppercased, so " abc1 " and "ABC1" share
		/// one entry.
		/// </summary>
		private Dictionary<string, PlayerStatus>	_players			= new Dictionary<string, PlayerStatus>();

		private Thread					_thread;
		/// <summary>
		/// Set by Stop and read by the worker outside the queue lock, so it is volatile to make the
		/// change visible across threads.
		/// </summary>
		private volatile bool			_terminated;

		private TcpServerWriteOnly		_tcpServer;

		/// <summary>
		/// Pending events. _lockerEventQueue guards the queue and is also the monitor the worker
		/// waits on and producers pulse.
		/// </summary>
		private Queue<StatusEventEntry>	_eventQueue			= new Queue<StatusEventEntry>();
		private object					_lockerEventQueue	= new object();

		/// <summary>
		/// Connections that receive broadcasts. Both the connect handler and SendToClients lock on
		/// the list itself.
		/// </summary>
		private List<TcpClient>			_clients				= new List<TcpClient>();
		#endregion

		#region Public Methods
		/// <summary>
		/// The server keeps a reference back to this manager so it can call Find. Each new
		/// connection is added to the broadcast list through the event.
		/// </summary>
		public PlayerStatusManager() {
			_tcpServer	= new TcpServerWriteOnly( this );
			_tcpServer.OnConnectionAvailable	+= new TcpServer.ConnectionAvailableDelegate( TcpServer_OnConnectionAvailable );
		}

		/// <summary>
		/// Only stops the server and signals the worker; it does not wait for the thread to end.
		/// </summary>
		public void Dispose() {
			Stop();
		}

		/// <summary>
		/// Returns null for a null or empty serial or for an unknown player. Otherwise it returns a
		/// deep copy, so callers cannot change stored state through the result.
		/// </summary>
		public PlayerStatus Find( string swSerialNo ) {
			// Input
			if( String.IsNullOrEmpty( swSerialNo ) ) {
				return null;
			}

			string hash = swSerialNo.Trim().ToUpper();

			lock( _lockerPlayers ) {
				// Does it exist?
				if( _players.ContainsKey( hash ) ) {
					PlayerStatus player = _players[hash];
					return player.DeepClone();
				}
			}

			return null;
		}

		/// <summary>
		/// Pulsing only when the count becomes 1 is enough, because the worker waits only when it
		/// finds the queue empty. Items added after that are taken before it waits again.
		/// </summary>
		public void AddEvent( string swSerialNo, string property, string value ) {
			lock( _lockerEventQueue ) {
				_eventQueue.Enqueue( new StatusEventEntry( swSerialNo, property, value ) );

				if( _eventQueue.Count == 1 ) {
					// Notify
					Monitor.Pulse( _lockerEventQueue );
				}
			}
		}

		/// <summary>
		/// Drops messages that have no URI, no sender, or a sender without a serial. A sender
		/// qualifies if its class and ID match the renderer constants, or if its ID alone matches
		/// the engine constant whatever its class. The comparisons ignore case.
		/// </summary>
		public void ProcessMessage( SNEBSMessage message ) {
			// Input
			if( message == null ) {
				return;
			}
			if( message.URI == null ) {
				return;
			}
			if( message.From == null ) {
				return;
			}
			if( String.IsNullOrEmpty( message.From.SwSerialNo ) ) {
				return;
			}

			// Sender MUST be an Ayane renderer or engine
			if(
				(
					message.From.SvcClass.Equals( SNEBSConstants.SNEBS_SERVICE_CLASS_VIDEORENDERER, StringComparison.OrdinalIgnoreCase ) &&
					message.From.SvcID.Equals( SNEBSConstants.SNEBS_SERVICE_ID_AYANEVIDEORENDERER, StringComparison.OrdinalIgnoreCase )
				)
				||
				(
					message.From.SvcID.Equals( SNEBSConstants.SNEBS_SERVICE_ID_AYANEVIDEOENGINE, StringComparison.OrdinalIgnoreCase )
				)
			) {
				PlayerStatus playerStatus = null;

				lock( _lockerPlayers ) {
					string hash = message.From.SwSerialNo.Trim().ToUpper();

					// Does it exist?
					if( _players.ContainsKey( hash ) ) {
						playerStatus = _players[hash];
					}
					else {
						// Create PlayerStatus entry
						playerStatus = new PlayerStatus( message.From.SwSerialNo, message.From.HwSerialNo);
						playerStatus.PropertyChanged += new PropertyChangedEventHandler( player_PropertyChanged );

						// Add to Dictionary
						_players.Add( hash, playerStatus );
					}
					
					if( playerStatus == null ) {
						return;
					}

					// Save user specific data
					PlayerStatus.Process( playerStatus, message.URI, message.BodyAsString );
				}
			}
		}

		/// <summary>
		/// The player is deep-cloned under the lock, and the key and value are read from that copy,
		/// so the queued value is the one at clone time.
		/// </summary>
		private void player_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
			PlayerStatus obj = sender as PlayerStatus;
			if( obj == null ) {
				return;
			}

			PlayerStatus player = null;
			lock( _lockerPlayers ) {
				// Let's clone the latest before processing
				player = obj.DeepClone();
			}

			if( player == null ) {
				return;
			}

			// Insert into outgoing queue
			string property	= player.Property_ToKey( e.PropertyName );
			string value		= player.Property_ToValue( e.PropertyName );

			AddEvent( player.SwSerialNo, property, value );
		}

		/// <summary>
		/// Join waits for the old worker to exit before a new one starts. This matters because the
		/// new Execute clears _terminated, and an old worker still running would then keep looping.
		/// The default address listens on all IPv4 interfaces.
		/// </summary>
		public void Start( int port, string address = "0.0.0.0" ) {
			Stop();
			if( _thread != null ) {
				_thread.Join();
			}

			_tcpServer.Address	= address;
			_tcpServer.Port		= port;

			_tcpServer.Listen();

			_thread				= new Thread( this.Execute );
			_thread.IsBackground= true;
			_thread.Priority	= ThreadPriority.BelowNormal;
			_thread.Start();
		}

		/// <summary>
		/// Pending events are discarded, not sent. The pulse wakes a worker waiting in Execute so
		/// it sees _terminated and returns.
		/// </summary>
		public void Stop() {
			// Stop server
			_tcpServer.Active = false;

			// Wakeup thread
			_terminated			= true;
			lock( _lockerEventQueue ) {
				_eventQueue.Clear();
				Monitor.Pulse( _lockerEventQueue );
			}
		}

		/// <summary>
		/// Takes at most one entry per pass under the lock and sends it outside the lock, so socket
		/// writes do not block AddEvent. The wait is capped at 60 seconds, so the loop recovers
		/// even without a pulse.
		/// </summary>
		public void Execute() {
			_terminated			= false;

			while( !_terminated ) {
				try {
					StatusEventEntry entry = null;
					lock( _lockerEventQueue ) {
						if( _eventQueue.Count > 0 ) {
							entry = _eventQueue.Dequeue();
						}
					}

					// Process
					if( entry != null ) {
						SendToClients( entry );
					}
				}
				finally {
					if( !_terminated ) {
						lock( _lockerEventQueue ) {
							if( _eventQueue.Count <= 0 ) {
								Monitor.Wait( _lockerEventQueue, (60*1000) );
							}
						}
					}
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The connection stays in the list until it reports disconnected or a send to it fails.
		/// </summary>
		private void TcpServer_OnConnectionAvailable( TcpServer tcpServer, TcpClient tcpClient ) {
			lock( _clients ) {
				_clients.Add( tcpClient );
			}
		}

		private void SendToClients( StatusEventEntry msg ) {
			// Input
			if( msg == null ) {
				return;
			}

			lock( _clients ) {
				// Walks backwards so that removing the current client does not shift entries not
				// yet visited. A client is dropped if it is disconnected, if its Connected check
				// throws, or if a write to it fails.
				for( int i = _clients.Count - 1; i >= 0; i-- ) {
					TcpClient client = _clients[i];

					// Have we been disconnected?
					try {
						if( !client.Connected ) {
							_clients.Remove( client );
							continue;
						}
					}
					catch {
						_clients.Remove( client );
						continue;
					}

					// Send to the client
					try {
						// Get Client's response stream
						NetworkStream stream = client.GetStream();

						// Check Writeable
						if( stream == null ) {
							throw new ArgumentNullException( "NetworkStream" );
						}
						if( !stream.CanWrite ) {
							throw new ArgumentException( "Cannot write to NetworkStream" );
						}

						Byte[] buffOut = Encoding.ASCII.GetBytes( msg.ToString() + "\r\n" );
						stream.Write( buffOut, 0, buffOut.Length );
						stream.Flush();
					}
					catch {
						_clients.Remove( client );
					}
				}
			}
		}
		#endregion
	}
}
