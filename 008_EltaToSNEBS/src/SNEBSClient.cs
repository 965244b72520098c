/*
 * Runs a peer-discovery client over UDP multicast. It announces this process's service record to a
 * fixed multicast group and port with join, update and leave commands, listens for the same
 * commands from other peers, and keeps those peers in a database that callers query through the
 * Find methods. Each received packet goes to OnPacketReceived, which checks its headers and drops
 * the client's own and repeated messages. It then updates the database and either answers a
 * protocol command or raises OnMessage for an application message. A MultiTimer drives the
 * periodic work (re-announcing, expiring and pinging stale peers, watching network interfaces,
 * retrying start-up) and delivers the peer and message events. Property setters resend the record
 * only while the server is active, and stopping sends a leave before the socket closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using Alvotor.Logging;
using Alvotor.Sockets;
using Alvotor.Sockets.UDP;
using Alvotor.Utilities.Machine;
using Alvotor.Utilities.MultiTimer;
using EltaTo.SNEBS.DNS;

namespace EltaTo.SNEBS
{
    public class SNEBSClient: ITransmission, ILookup, IDisposable
    {
        /// <summary>
        /// All values are milliseconds. The DELAY_ values are upper bounds for a random wait before
        /// an update is sent; the TASKDELAY_ values are the first and repeat delays of timer tasks.
        /// </summary>
        private const int DELAY_NONE = 0;
        private const int DELAY_ONJOIN = 3000;
        private const int DELAY_ONPING = 5000;
        private const int DELAY_ONUPDATE = 7000;
        private const int TASKDELAY_START_FIRST = 100;
        private const int TASKDELAY_START_SUBSQ = 1000;
        private const int TASKDELAY_UPDATE_FIRST = 16500;
        private const int TASKDELAY_UPDATE_SUBSQ = 16500;
        private const int TASKDELAY_UPDATE_RANDOM = 1000;
        private const int TASKDELAY_DNSDATABASE_CHECK_FIRST = 10000;
        private const int TASKDELAY_DNSDATABASE_CHECK_SUBSQ = 5000;
        private const int TASKDELAY_NICCHANGE_FIRST = 0;
        private const int TASKDELAY_NICCHANGE_SUBSQ = 60000;

        #region HotEvents
        /// <summary>
        /// One lock guards every event's delegate field, so adding and removing handlers from
        /// different threads cannot lose a subscription.
        /// </summary>
        protected object _eventLocker = new object();
        protected JoinDelegate _onJoin;
        public event JoinDelegate OnJoin
        {
            add
            {
                lock(_eventLocker) { _onJoin += value; }
            }
            remove
            {
                // Passing null to remove clears every handler at once instead of being ignored as
                // a plain delegate subtraction would be.
                lock(_eventLocker) { if(value == null) _onJoin = null; else _onJoin -= value; }
            }
        }
        /// <summary>
        /// Copies the delegate under the lock and calls it outside the lock. A handler that
        /// subscribes or unsubscribes therefore cannot deadlock against _eventLocker.
        /// </summary>
        protected virtual void NotifyOnJoin(MultiTimer timer, SNEBSPeer record)
        {
            JoinDelegate handler;
            lock(_eventLocker) { handler = _onJoin; }
            if(handler != null && timer != null && record != null)
            {
                Log("Notifying Peer Joined (" + record + ")");
                // The handler does not run inside the caller. It is queued as a one-shot,
                // zero-delay, high-priority timer task, so database and receive code keep going
                // while subscribers handle the peer. Nothing is queued when there is no handler,
                // timer or record.
                timer.Add(new TimerTask(0, 0, RepeatBehavior.Never, delegate(TimerTask task) { handler(record); }, "Notify Peer Joined", TaskPriority.High));
            }
        }

        protected UpdateDelegate _onUpdate;
        public event UpdateDelegate OnUpdate
        {
            add
            {
                lock(_eventLocker) { _onUpdate += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onUpdate = null; else _onUpdate -= value; }
            }
        }
        protected virtual void NotifyOnUpdate(MultiTimer timer, SNEBSPeer record)
        {
            UpdateDelegate handler;
            lock(_eventLocker) { handler = _onUpdate; }
            if(handler != null && timer != null && record != null)
            {
                Log("Notifying Peer Updated (" + record + ")");
                timer.Add(new TimerTask(0, 0, RepeatBehavior.Never, delegate(TimerTask task) { handler(record); }, "Notify Peer Updated", TaskPriority.High));
            }
        }

        protected LeaveDelegate _onLeave;
        public event LeaveDelegate OnLeave
        {
            add
            {
                lock(_eventLocker) { _onLeave += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onLeave = null; else _onLeave -= value; }
            }
        }
        protected virtual void NotifyOnLeave(MultiTimer timer, SNEBSPeer record)
        {
            LeaveDelegate handler;
            lock(_eventLocker) { handler = _onLeave; }
            if(handler != null && timer != null && record != null)
            {
                Log("Notifying Peer Left (" + record + ")");
                timer.Add(new TimerTask(0, 0, RepeatBehavior.Never, delegate(TimerTask task) { handler(record); }, "Notify Peer Left", TaskPriority.High));
            }
        }

        protected SNEBSMessageDelegate _onMessage;
        public event SNEBSMessageDelegate OnMessage
        {
            add
            {
                lock(_eventLocker) { _onMessage += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onMessage = null; else _onMessage -= value; }
            }
        }
        protected virtual void NotifyOnMessage(MultiTimer timer, SNEBSMessage message)
        {
            SNEBSMessageDelegate handler;
            lock(_eventLocker) { handler = _onMessage; }
            if(handler != null && timer != null && message != null)
            {
                Log("Notifying Message Received (" + message + ")");
                timer.Add(new TimerTask(0, 0, RepeatBehavior.Never, delegate(TimerTask task) { handler(message); }, "Notify Message Received", TaskPriority.High));
            }
        }

        /// <summary>
        /// Receives the result of GetListenableIPAddresses after the interface scan detects a
        /// change.
        /// </summary>
        public delegate void NetworkChangeDelegate(String[] ipAddresses);
        protected NetworkChangeDelegate _onNetworkChange;
        public event NetworkChangeDelegate OnNetworkChange
        {
            add
            {
                lock(_eventLocker) { _onNetworkChange += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onNetworkChange = null; else _onNetworkChange -= value; }
            }
        }
        /// <summary>
        /// Unlike the peer and message notifications, this handler and the state and nice-name
        /// handlers below run on the calling thread.
        /// </summary>
        protected virtual void NotifyOnNetworkChange()
        {
            NetworkChangeDelegate handler;
            lock(_eventLocker) { handler = _onNetworkChange; }
            if(handler != null) { handler(GetListenableIPAddresses()); }
        }

        public delegate void StateChangeDelegate(SNEBSClientState state);
        protected StateChangeDelegate _onStateChange;
        public event StateChangeDelegate OnStateChange
        {
            add
            {
                lock(_eventLocker) { _onStateChange += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onStateChange = null; else _onStateChange -= value; }
            }
        }
        protected virtual void NotifyOnStateChange(SNEBSClientState state)
        {
            StateChangeDelegate handler;
            lock(_eventLocker) { handler = _onStateChange; }
            if(handler != null) { handler(state); }
        }

        public delegate void NiceNameSynchronizedDelegate(String niceName);
        protected NiceNameSynchronizedDelegate _onNiceNameSynchronized;
        public event NiceNameSynchronizedDelegate OnNiceNameSynchronized
        {
            add
            {
                lock(_eventLocker) { _onNiceNameSynchronized += value; }
            }
            remove
            {
                lock(_eventLocker) { if(value == null) _onNiceNameSynchronized = null; else _onNiceNameSynchronized -= value; }
            }
        }
        protected virtual void NotifyOnNiceNameSynchronized(String niceName)
        {
            NiceNameSynchronizedDelegate handler;
            lock(_eventLocker) { handler = _onNiceNameSynchronized; }
            if(handler != null && niceName != null) { handler(niceName); }
        }
        #endregion

        private LogMessageSource _logSource = new LogMessageSource("SNEBS", "Client");
        public LogMessageSource LogSource { get { return _logSource; } set { _logSource = value; } }

        /// <summary>
        /// Log drops any message whose level is below this filter. With the default Warn, every
        /// Info-level progress message in this class is discarded.
        /// </summary>
        public LogLevel _logFilter = LogLevel.Warn;
        public LogLevel LogFilter { get { return _logFilter; } set { _logFilter = value; } }

        protected void Log(String message, LogLevel level = LogLevel.Info)
        { if(level < _logFilter) return; Logger.Log(new LogMessage(_logSource, message, level)); }

        #region Logging and Diagnostic - TIMER, SERVER, CONNECTION and LOGGING
        /// <summary>
        /// These forward to the timer, multicast server and peer database, so each component's log
        /// verbosity can be tuned separately from this client's.
        /// </summary>
        public LogLevel LogFilterTimer { get { return _timer.LogFilter; } set { _timer.LogFilter = value; } }
        public LogLevel LogFilterServer { get { return _server.LogFilter; } set { _server.LogFilter = value; } }
        public LogLevel LogFilterDatabase { get { return _database.LogFilter; } set { _database.LogFilter = value; } }
        #endregion

        #region Properties
        /// <summary>
        /// Holds this client's own identity and service description. Every outgoing message is
        /// built from it, and incoming messages are compared with it to skip the client's own
        /// packets.
        /// </summary>
        private SNEBSPeerCore _mydnsrecord = new SNEBSPeerCore();
        public SNEBSPeerCore DNSRecord { get { return _mydnsrecord; } }
        
        public String SwSerialNo
        {
            get { return _mydnsrecord.SwSerialNo; }
            // Empty values and values the record treats as the same serial are ignored.
            set
            {
                if(String.IsNullOrEmpty(value)) return;
                if(_mydnsrecord.IsSwSerialNoSameAs(value)) return;
                // While running, peers are sent a leave under the old serial and then a join under
                // the new one.
                if(_server.Active) SendLeave();
                _mydnsrecord.SwSerialNo = value;
                if(_server.Active) SendJoin();
            }
        }

        public String HwSerialNo
        {
            get { return _mydnsrecord.HwSerialNo; }
            set
            {
                if(value == null) return;
                if(_mydnsrecord.IsHwSerialNoSameAs(value)) return;
                _mydnsrecord.HwSerialNo = value;
                // A changed field is announced as an update after a random wait of up to 7 s, not
                // resent at once.
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }

        public String SvcClass
        {
            get { return _mydnsrecord.SvcClass; }
            set
            {
                if(String.IsNullOrEmpty(value)) return;
                if(_mydnsrecord.IsSvcClassSameAs(value)) return;
                _mydnsrecord.SvcClass = value;
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }

        public String SvcID
        {
            get { return _mydnsrecord.SvcID; }
            set {
                if(String.IsNullOrEmpty(value)) return;
                if(_mydnsrecord.IsSvcIDSameAs(value)) return;
                _mydnsrecord.SvcID = value;
                // Changing the service ID is announced with an immediate join, not a delayed
                // update.
                if(_server.Active) SendJoin();
            }
        }

        public int SvcPort
        {
            get { return _mydnsrecord.SvcPort; }
            set {
                if(_mydnsrecord.SvcPort == value) return;
                _mydnsrecord.SvcPort = value;
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }

        private IPAddress _ipaddress = IPAddress.Any;
        public IPAddress IPAddress
        {
            get { return _ipaddress; }
            set
            {
                _ipaddress = value;
                // The server binds to this address only in InternalStart, so a running client is
                // stopped and started again to apply it.
                if(_server.Active) { Stop(); Start(); }
            }
        }

        public String AboutPath
        {
            get { return _mydnsrecord.AboutPath; }
            set {
                if(value == null) return;
                // The comparison uses the trimmed value, so a value that differs only by
                // surrounding spaces is treated as unchanged.
                if(_mydnsrecord.AboutPath.Equals(value.Trim())) return;
                _mydnsrecord.AboutPath = value;
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }
        
        public String NiceName
        {
            get { return _mydnsrecord.NiceName; }
            set {
                if(value == null) return;
                if(_mydnsrecord.NiceName.Equals(value.Trim())) return;
                _mydnsrecord.NiceName = value;
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }

        /// <summary>
        /// When true, an update from another service carrying the same software serial may
        /// overwrite NiceName; see the SNEBSUPDATE branch of OnPacketReceived.
        /// </summary>
        private bool _synchronizeNiceName = false;
        public bool SynchronizeNiceName
        {
            get { return _synchronizeNiceName; }
            set { _synchronizeNiceName = value; }
        }

        public int Distance
        {
            get { return _mydnsrecord.Distance; }
            set {
                if(_mydnsrecord.Distance == value) return;
                _mydnsrecord.Distance = value;
                if(_server.Active) SendUpdate(DELAY_ONUPDATE);
            }
        }
        #endregion

        /// <summary>
        /// Set at construction and copied into every outgoing peer record.
        /// </summary>
        private DateTime _runningSince = DateTime.Now;
        public DateTime RunningSince { get { return _runningSince; } }

        #region StateControl
        private Object _stateLocker = new Object();
        private SNEBSClientState _state = SNEBSClientState.Stopped;
        public SNEBSClientState State
        {
            get { lock(_stateLocker) { return _state; } }
            // Stores under the lock but raises OnStateChange outside it. The value passed to
            // handlers is re-read, so a concurrent change can be reported instead of the one
            // assigned here.
            private set { lock(_stateLocker) { _state = value; } NotifyOnStateChange(this.State); }
        }
        #endregion

        /// <summary>
        /// Known peers. It is filled by incoming join, update and application messages and emptied
        /// by leave, expiry and InternalStop.
        /// </summary>
        private SNEBSPeerDatabase _database = new SNEBSPeerDatabase();
        private UdpServerMulticast _server = new UdpServerMulticast();
        private MultiTimer _timer = new MultiTimer(100);

        /// <summary>
        /// Last broadcast sequence number issued by NextMsgSeqNo.
        /// </summary>
        private int lastMsgSeqNo = 0;
        private static int PREVIOUSMESSAGECOUNT = 100;
        /// <summary>
        /// For each peer key, the most recent sequence numbers seen from that peer, newest first,
        /// kept to at most PREVIOUSMESSAGECOUNT entries.
        /// </summary>
        private Dictionary<String, List<int>> _previousMessages = new Dictionary<String, List<int>>();

        public SNEBSClient(String svcClass, String svcID, int svcPort)
        {
            // Peers find each other only through this fixed group and port, so every client that
            // must see this one uses the same pair.
            _server.Group = "230.26.35.3";
            _server.Port = 5350;
            _server.OnPacketReceived += new UdpServer.PacketReceivedDelegate(OnPacketReceived);
            _runningSince = DateTime.Now;
            String os = "X";
	        // The OS letter is the first character of the generated software serial; an
	        // unrecognised platform keeps "X".
	        switch (Platform.GetOS())
	        {
	            case Platform.OS.Windows: os = "W"; break;
	            case Platform.OS.Mac10x: os = "M"; break;
	            case Platform.OS.UnixLinux: os = "U"; break;
	            default: break;
	        }
            var r = new Random();
            // Builds a serial such as "WRnd_SwSN-1234" from the OS letter and a random number from
            // 0 to 9998. The server is not active yet, so these setters store values without
            // sending anything.
            SwSerialNo = os + "Rnd_SwSN-" + (r.Next(9999).ToString());
            // A blank class or ID is replaced by a random placeholder so the record can still pass
            // the validity check in InternalStart.
            if(String.IsNullOrEmpty(svcClass.Trim())) SvcClass = "Rnd_SvcClass-" + (r.Next(9999).ToString());
            else SvcClass = svcClass;
            if(String.IsNullOrEmpty(svcID.Trim())) SvcID = "Rnd_SvcID-" + (r.Next(9999).ToString());
            else SvcID = svcID;
            SvcPort = svcPort;
            // The timer runs from construction, not from Start, so AlwaysStart's retry task and
            // queued notifications can execute before the client is running.
            _timer.Start();
        }

        /// <summary>
        /// Stops networking first, while the timer still runs, and then halts the timer.
        /// </summary>
        public void Dispose()
        {
            Stop();
            _timer.Stop();
        }

        /// <summary>
        /// These lookups only read the peer database. They return results from earlier traffic
        /// whether or not the client is running now.
        /// </summary>
        public SNEBSPeer FindPeer(String swSerialNo)
        {
            return _database.FindPeer(swSerialNo);
        }

        public SNEBSPeer FindPeer(String swSerialNo, String svcID)
        {
            return _database.FindPeer(swSerialNo, svcID);
        }

        public List<SNEBSPeer> FindPeers(String svcID)
        {
            return _database.FindPeers(svcID);
        }

        public List<SNEBSPeer> ListAllPeers()
        {
            return _database.ListAllPeers();
        }

        public String FindNiceName(String swSerialNo, String svcID)
        {
            return _database.FindNiceName(swSerialNo, svcID);
        }

        #region ServerControl
        /// <summary>
        /// Throws if the record is invalid or the server cannot listen. State then stays unchanged,
        /// and the caller (Start or the AlwaysStart retry task) decides what to do.
        /// </summary>
        private void InternalStart()
        {
            Log("Starting...", LogLevel.Info);
            try
            {
                if(!_mydnsrecord.IsValid()) throw new Exception("SNEBS client DNS record invalid.");

                _server.IPAddress = _ipaddress;
                _server.Listen();
                // The join is sent at once, before the timer is cleared, so it does not depend on
                // any timer task.
                SendJoin();

                // Clearing first prevents a second copy of each periodic task when the client is
                // started again.
                _timer.Clear();
                _timer.Add(NewTask_SendUpdate());
                // The NIC task is kept in _taskCheckIP so a failed send can ask the timer to run
                // it early.
                _timer.Add(_taskCheckIP = NewTask_ScanLocalNICs());
                _timer.Add(NewTask_ScanDNSDatabase());
                

                // Database changes are passed on as OnJoin, OnUpdate and OnLeave, which are
                // delivered through this client's timer.
                _database.OnJoin += new JoinDelegate(delegate(SNEBSPeer record) { NotifyOnJoin(_timer, record); });
                _database.OnUpdate += new UpdateDelegate(delegate(SNEBSPeer record) { NotifyOnUpdate(_timer, record); });
                _database.OnLeave += new LeaveDelegate(delegate(SNEBSPeer record) { NotifyOnLeave(_timer, record); });

                State = SNEBSClientState.Running;	
                Log("Started.", LogLevel.Info);
            }
            catch(Exception e)
            {
                // The error is logged here and rethrown, so Start's caller or the retry loop in
                // AlwaysStart sees the failure.
                Log("Unable to start (" + e.Message + ")", LogLevel.Error);
                throw e;
            }
        }

        private void InternalStop()
        {
            Log("Stopping...", LogLevel.Info);
            // Dropping all peers means a restart rebuilds the peer list from fresh join and update
            // traffic.
            _database.Clear();
            _database.OnJoin -= null;
            _database.OnUpdate -= null;
            _database.OnLeave -= null;

            // Only repeating tasks are removed, so pending one-shot notifications and delayed
            // updates may still run after stopping.
            _timer.RemoveAllRepeatingTasks();
            // The leave must be sent before the server stops, because SendEventMsg sends nothing
            // once the server is inactive.
            SendLeave();
            _server.Stop();
            State = SNEBSClientState.Stopped;	
            Log("Stopped.", LogLevel.Info);
        }

        /// <summary>
        /// Starts only from Stopped. Returns true once InternalStart completes; any other state
        /// returns false without changing anything.
        /// </summary>
        public bool Start()
        {
            switch(State)
            {
            case SNEBSClientState.Stopped:  InternalStart();        return true;        
            case SNEBSClientState.Starting: /* already starting */  return false;                     
            case SNEBSClientState.Running:  /* already active */    return false;       
            case SNEBSClientState.Stopping: /* tell it to stop */   return false;
            default: return false;
            }
        }

        /// <summary>
        /// Public entry to the retrying start. With the default limit of 30, the retry task gives
        /// up when its failure count exceeds 30, that is after 31 failed attempts.
        /// </summary>
        public bool AlwaysStart(int retryLimit = 30)
        {
            return AlwaysStart(false, retryLimit);
        }

        /// <summary>
        /// Carried in the retry task's Data between runs to count failed start attempts against the
        /// limit.
        /// </summary>
        class RestartStatistics
        {
            public int Limit = 0;
            public int Count = 0; 
        }

        /// <summary>
        /// Sets Starting and returns at once. A repeating timer task then calls InternalStart 100
        /// ms later and every 1000 ms after that until one call succeeds, the limit is passed, or
        /// Stop moves the state to Stopping. A limit of 0 means no limit, which the NIC task relies
        /// on when it calls this after a network change.
        /// </summary>
        private bool AlwaysStart(bool restarting, int retryLimit = 0)
        {
            switch(State)
            {
            case SNEBSClientState.Stopped:
                Log("Starting (guaranteed)...", LogLevel.Info);
                State = SNEBSClientState.Starting;
                _timer.Add(new TimerTask(TASKDELAY_START_FIRST, TASKDELAY_START_SUBSQ, RepeatBehavior.UntilCancelled, delegate(TimerTask task)
                {
                    RestartStatistics stats = (RestartStatistics) task.Data;
                    // Stop() during start-up only sets Stopping. This check ends the retries and
                    // completes the move to Stopped.
                    if(State != SNEBSClientState.Starting)
                    {
                        task.Repeat = RepeatBehavior.Never;
                        if(State == SNEBSClientState.Stopping)
                        {
                            State = SNEBSClientState.Stopped;
                            Log("Starting cancelled.", LogLevel.Info);
                        }
                        else
                        {
                            Log("We should not be here! (Not Starting but not Stopping either!)", LogLevel.Critical);
                        }
                        return;
                    }
                    // Count starts at 0 and grows by one per failure. With Limit 3 the attempts
                    // run at Count 0, 1, 2 and 3, and the fifth run sees Count 4 > 3 and stops.
                    if(State == SNEBSClientState.Starting && stats.Limit > 0 && stats.Count > stats.Limit)
                    {
                        task.Repeat = RepeatBehavior.Never;
                        State = SNEBSClientState.Stopped;
                        Log("Starting failed after " + stats.Count + " attempts.", LogLevel.Error);
                        return;
                    }

                    try
                    {
                        InternalStart();
                        Log("Starting task completed... setting to \"never repeat\" to be naturally culled from Timer", LogLevel.Info);
                        // InternalStart has already set Running. Marking the task as never
                        // repeating lets the timer drop it.
                        task.Repeat = RepeatBehavior.Never;
                    }
                    catch(Exception)
                    {
                        String txt = ""; 
                        if(stats.Limit > 0) txt = " (attempt " + stats.Count + " / " + stats.Limit + ")";
                        Log("Failed to start" + txt + "... will retry in " + task.SubsequentDelayInMSec + " msec...", LogLevel.Warn);
                        stats.Count++;
                    }
                    task.Data = stats;
                }, "Starting", TaskPriority.Normal, new RestartStatistics { Limit = retryLimit}));
                return true;
            case SNEBSClientState.Starting: /* already starting */  return false;                     
            case SNEBSClientState.Running:  /* already active */    return false;       
            case SNEBSClientState.Stopping: /* tell it to stop */   return false;
            default: return false;
            }
        }

        /// <summary>
        /// Reports whether the multicast server is listening, which can differ briefly from State
        /// during start-up.
        /// </summary>
        public bool Active
        {
            get { return _server.Active; }
            set { if(value) Start(); else Stop(); }
        }

        public void Stop()
        {
            switch(State)
            {
            case SNEBSClientState.Stopped:  return;
            // A retrying start cannot be cut short directly. Setting Stopping makes the retry task
            // finish the move to Stopped on its next run.
            case SNEBSClientState.Starting: State = SNEBSClientState.Stopping; return;
            case SNEBSClientState.Running:      InternalStop();        break;         
            case SNEBSClientState.Stopping:     /* already stopping */ break;
            default: break;
            }           
        }
        #endregion

        /// <summary>
        /// Returns true only when this peer's sequence number is already in its recent list.
        /// Invalid peers and sequence numbers of 0 or less are never treated as duplicates.
        /// Directed messages carry no sequence number from NextMsgSeqNo, and wrap-around can
        /// produce 0, so both of these always pass through.
        /// </summary>
        private bool IsDuplicateMessage(SNEBSPeer source)
        {
            if(source == null) return false;
            if(!source.IsValid()) return false;
            if(source.MsgSeqNo <= 0) return false;

            if(!_previousMessages.ContainsKey(source.Key)) _previousMessages.Add(source.Key, new List<int>());
            var list = _previousMessages[source.Key];
            if(list.Contains(source.MsgSeqNo)) return true;
            // Newest numbers go in front, so trimming from index 100 drops the oldest. Once a peer
            // has 100 remembered numbers, the 101st insert removes the one seen longest ago.
            list.Insert(0, source.MsgSeqNo);
            while(list.Count > PREVIOUSMESSAGECOUNT) list.RemoveAt(PREVIOUSMESSAGECOUNT);
            return false;
        }

        /// <summary>
        /// Called when a peer leaves or expires, so a restarted peer that reuses low sequence
        /// numbers is not taken as repeating itself.
        /// </summary>
        private void RemovePreviousMessages(SNEBSPeer source)
        {
            if(source == null) return;
            if(!source.IsValid()) return;
            _previousMessages.Remove(source.Key);
        }

        /// <summary>
        /// Handles each datagram from the multicast server. It parses the message, replaces the
        /// sender IP with the address the packet came from, and requires the serial, class and ID
        /// headers. It then ignores the client's own packets and duplicates, and finally branches
        /// on the URI: protocol commands beginning with "SNEBS" are handled here, and all other
        /// messages may be raised as OnMessage.
        /// </summary>
        private void OnPacketReceived(UdpMessage udpMessage)
        {
            SNEBSMessage msg = null;
            try
            {
                msg = SNEBSMessage.FromBytes(udpMessage.Data);
            }
            catch(Exception e)
            {
                Log("Unable to read message (" + e.Message + ")", LogLevel.Error);
                return;
            }

            // The UDP source address replaces whatever IP the sender put in its header, so peers
            // are stored with the address that actually reached this host.
            msg.From.IPAddress = udpMessage.Address.Address.ToString();
            var source = msg.From; // for easier referencing ...

            if(String.IsNullOrEmpty(source.SwSerialNo))
            {
                Log("Message missing Software Serial Number (SwSerialNo) header.", LogLevel.Warn);
                return;
            }
            if(String.IsNullOrEmpty(source.SvcClass))
            {
                Log("Message missing Service Class (SvcClass) header.", LogLevel.Warn);
                return;
            }
            if(String.IsNullOrEmpty(source.SvcID))
            {
                Log("Message missing Service ID (SvcID) header.", LogLevel.Warn);
                return;
            }

            // Multicast sends also arrive back at the sender, so packets matching this client's
            // own record are dropped here.
            if(source.Equals(_mydnsrecord)) 
            {
                Log("Ignoring message from my self.", LogLevel.Info);
                return;
            }

            if(IsDuplicateMessage(source))
            {
                Log("Ignoring duplicate message (" + source.MsgSeqNo.ToString() + ") from " + source.ToString(), LogLevel.Info);
                return;
            }

            // Protocol commands need port, IP and distance as well; a negative port or distance is
            // treated as a missing header.
            if(msg.URI.ToUpper().StartsWith("SNEBS"))
            {
                if(source.SvcPort < 0)
                {
                    Log("Message missing Service Port (SvcPort) header.", LogLevel.Warn);
                    return;
                }
                if(String.IsNullOrEmpty(source.IPAddress))
                {
                    Log("Message missing IP Address (IPAddr) header.", LogLevel.Warn);
                    return;
                }
                if(source.Distance < 0)
                {
                    Log("Message missing Distance (Distance) header.", LogLevel.Warn);
                    return;
                }

                // a SNEBS message
                if(msg.URI.Equals("SNEBSJOIN", StringComparison.OrdinalIgnoreCase)) 
                {
                    // A new peer is recorded, and this client answers with its own update after a
                    // random wait of up to 3 s, which spreads out the replies of many clients to
                    // one join.
                    _database.AddUpdate(source);
                    SendUpdate(DELAY_ONJOIN);
                    return; 
                }
                if(msg.URI.Equals("SNEBSPING", StringComparison.OrdinalIgnoreCase)) 
                {
                    // A ping answers with an update only when its destination matches this
                    // client's software serial or its record's IP address.
                    var destination = msg.Destination.ToUpper();
                    if(_mydnsrecord.IsSwSerialNoSameAs(destination)
                    || destination == _mydnsrecord.IPAddress)
                        SendUpdate(DELAY_ONPING);                                               
                    return; 
                }
                if(msg.URI.Equals("SNEBSUPDATE", StringComparison.OrdinalIgnoreCase)) 
                {
                    _database.AddUpdate(source);
                    // Because the client's own packets were dropped earlier, a matching serial
                    // here comes from another service using the same serial. Setting NiceName also
                    // schedules an update while the server is active.
                    if( SynchronizeNiceName 
                     && msg.From.SwSerialNo.Equals(this.SwSerialNo, StringComparison.OrdinalIgnoreCase)
                     && !String.IsNullOrEmpty(msg.From.NiceName)
                     && !msg.From.NiceName.Equals(this.NiceName)
                    ) {
                        this.NiceName = msg.From.NiceName;
                        NotifyOnNiceNameSynchronized(_mydnsrecord.NiceName);
                    }                      
                    return; 
                }
                // Forgetting the peer's sequence history lets a later session from the same peer
                // start its numbering again.
                if(msg.URI.Equals("SNEBSLEAVE", StringComparison.OrdinalIgnoreCase)) 
                { 
                    _database.Delete(source);
                    RemovePreviousMessages(source);
                    return; 
                }
                
                // Any other URI with the protocol prefix is logged and dropped. It is not
                // forwarded as an application message.
                Log("Received unrecognized SNEBS command (" + msg.URI + ")", LogLevel.Warn);
                return; // doesn't even match one of the valid SNEBS ones ...
            }

            // not a snebs message at all, just record the sender details and see if we need to forward it ...
            _database.AddUpdate(source);
            // Application messages are raised unless they name a different destination. One
            // without a destination counts as addressed to everyone.
            bool forward = true;
            // The destination matches when it equals this client's software serial or its record
            // key, compared after trimming and upper-casing.
            if(!String.IsNullOrEmpty(msg.Destination))
            {
                if(_mydnsrecord.IsSwSerialNoSameAs(msg.Destination) || _mydnsrecord.Key.Equals(msg.Destination.Trim().ToUpper()))
                    forward = true;
                else
                    forward = false; // we received a message not for us, and it's not a SNEBS message, so we just ignore it (ie. don't forward)
            }

            // another safegaurd to prevent message forwarding loops ...
            var existing = _database.FindPeer(source.SwSerialNo, source.SvcID);
            // When the stored record for the same serial and service ID differs from the sender
            // only by IP address, the message is not raised.
            if(existing != null)
                if(SNEBSPeer.IsDifferent_OnlyIPAddress(existing, source))
                {
                    forward = false;
                    Log("Dropping message because IP Address is only difference.", LogLevel.Warn);
                }

            if(forward)
            {
                NotifyOnMessage(_timer, msg);
                return;	
            }

            // Reached only for application messages that were not raised, either because they were
            // addressed elsewhere or dropped by the IP check above.
            Log("Received a packet which is NOT a SNEBS packet.", LogLevel.Warn);	
        }
        #region PacketGeneration
        /// <summary>
        /// Builds an outgoing message from a fresh copy of the current record, using the configured
        /// bind address as its IP. Only broadcasts (no destination) get a sequence number, so
        /// directed messages are not part of the duplicate tracking.
        /// </summary>
        private SNEBSMessage NewMessageToSend(String uri, String destination)
        {
            var msg = new SNEBSMessage(new SNEBSPeer(_mydnsrecord.SwSerialNo, _mydnsrecord.HwSerialNo, _mydnsrecord.SvcClass, _mydnsrecord.SvcID, _mydnsrecord.SvcPort, _ipaddress.ToString(), _mydnsrecord.AboutPath, _mydnsrecord.NiceName, _mydnsrecord.Distance, _runningSince));
            if(!String.IsNullOrEmpty(destination)) { msg.Destination = destination; }
            else { msg.From.MsgSeqNo = NextMsgSeqNo(); }
            msg.URI = uri;
            return msg;
        }

        public bool SendEventMsg(String uri, byte[] body, String destination = "")
        {
            if(String.IsNullOrEmpty(uri)) return false;
            var msg = NewMessageToSend(uri, destination);
            msg.Body = body;
            return SendEventMsg(msg);
        }

        public bool SendEventMsg(String uri, String body, String destination = "")
        {
            if(String.IsNullOrEmpty(uri)) return false;
            var msg = NewMessageToSend(uri, destination);
            msg.BodyAsString = body;
            return SendEventMsg(msg);
        }        

        /// <summary>
        /// Returns true only when the server is active and the send reports more than zero bytes.
        /// Every message goes to the multicast group, including directed ones. A send exception
        /// triggers an early interface check, since a failed send can mean the network changed.
        /// </summary>
        public bool SendEventMsg(SNEBSMessage message)
        {
            if(message == null) return false;
            try 
            {
                if(_server.Active)
                    return (_server.Send(new UdpMessage(new IPEndPoint(_server.GroupIP, _server.Port), message.AsBytes())) > 0);
                else
                    Log("Unable to send message (server not running)", LogLevel.Warn);
            }
            catch(Exception e) 
                { Log("Failed to send message (" + e.Message + ")", LogLevel.Error); _timer.PerformASAP(_taskCheckIP); }
            return false;
        }

        /// <summary>
        /// Sends a protocol command with an empty body. The URI casing does not matter, because
        /// receivers compare ignoring case.
        /// </summary>
        private void SendBusCmd(String cmd, String destination = "")
        {
            if(String.IsNullOrEmpty(cmd)) return;
            if(String.IsNullOrEmpty(destination))
                Log("Sending " + cmd, LogLevel.Info);
            else
                Log("Sending " + cmd + " to " + destination, LogLevel.Info);
            SendEventMsg(cmd, "", destination);
        }
        private void SendJoin()
        { SendBusCmd("snebsJoin", ""); }
        public void SendPing(String destination)
        { SendBusCmd("snebsPing", destination); }
        private void SendUpdate()
        { SendBusCmd("snebsUpdate", ""); }
        /// <summary>
        /// Waits a random time in [0, delay) ms before sending. For DELAY_ONUPDATE of 7000 the
        /// update goes out between 0 and 6999 ms later, and a delay of 0 or less sends at once.
        /// </summary>
        private void SendUpdate(int delay)
        {
            if(delay <= 0) { SendUpdate(); return; }
            var rnd = new Random();
            _timer.Add(new TimerTask((int)(rnd.NextDouble() * delay), 0, RepeatBehavior.Never, delegate(TimerTask task)
            {
                SendUpdate();
            }, "Update", TaskPriority.Normal));
        }
        private void SendLeave()
        { SendBusCmd("snebsLeave", ""); }
        #endregion

        /// <summary>
        /// Re-announces the record so peers keep its timestamp fresh. It first fires 16.5 s after
        /// start and then every 16.5 s, each time adding up to 1 s of random wait, so updates go
        /// out about 16.5 to 17.5 s apart.
        /// </summary>
        private TimerTask NewTask_SendUpdate()
        {
            return new TimerTask(TASKDELAY_UPDATE_FIRST, TASKDELAY_UPDATE_SUBSQ, RepeatBehavior.UntilCancelled, delegate(TimerTask task)
            {
                SendUpdate(TASKDELAY_UPDATE_RANDOM);
            }, "Send Bus Update", TaskPriority.Normal);
        }

        private TimerTask _taskCheckIP = null;
        /// <summary>
        /// Builds the repeating interface check. It first runs at once and then every 60 s. Each
        /// run compares the current interfaces with those stored in task.Data by the previous run.
        /// </summary>
        private TimerTask NewTask_ScanLocalNICs()
        {
            switch(Platform.GetOS())
            {
                case Platform.OS.Mac10x:        Log("Network interface change detection does not work completely on a Mac.", LogLevel.Warn);    break;
                case Platform.OS.UnknownOS:     Log("Network interface change detection may be ineffective on unknown OS.", LogLevel.Error); break;
                default: break;
            }

            return new TimerTask(TASKDELAY_NICCHANGE_FIRST, TASKDELAY_NICCHANGE_SUBSQ, RepeatBehavior.UntilCancelled, delegate(TimerTask task)
            {
                var previousNICs = (IDictionary<String, NetworkInterface>) task.Data;
                IDictionary<String, NetworkInterface> currentNICs = null;
                String description = "";
                try
                {
                    // On a change, a running client is stopped and restarted with
                    // AlwaysStart(true), whose limit of 0 keeps retrying until the new network
                    // allows listening. OnNetworkChange is raised in any state.
                    if(NicTool.HasNetworkChanged(previousNICs, out currentNICs, out description))
                    { 
                        Log(description, LogLevel.Warn);
                        if(this.State == SNEBSClientState.Running) 
                        { 
                            this.Stop(); 
                            this.AlwaysStart(true); 
                        }
                        NotifyOnNetworkChange();
                    }
                }
                finally
                {
                    // The current interface set is saved even if the comparison throws, so the
                    // next run compares against the latest known state.
                    task.Data = currentNICs;
                }
            }, "Check NICs", TaskPriority.Normal);
        }

        /// <summary>
        /// Every 5 s after a first wait of 10 s, this task removes peers not refreshed within 97 s
        /// and pings those not refreshed within 61 s. Expired peers are removed before the ping
        /// pass, so they are never pinged.
        /// </summary>
        private TimerTask NewTask_ScanDNSDatabase()
        {
            const int PING_THRESHOLD = 61;
            // This gives a pinged peer 36 s to answer before it is removed, which covers several
            // of its 16.5 s periodic updates.
            const int EXPIRE_THRESHOLD = PING_THRESHOLD+36;
            return new TimerTask(TASKDELAY_DNSDATABASE_CHECK_FIRST, TASKDELAY_DNSDATABASE_CHECK_SUBSQ, RepeatBehavior.UntilCancelled, delegate(TimerTask task)
            {
                Log("Check DNS DB for outdated Peers.", LogLevel.Info);
                var records = _database.FindOldPeers(TimeSpan.FromSeconds(EXPIRE_THRESHOLD));
                foreach(var record in records)
                {
                    Log("Removing DNS record (" + record.Key + " because it's older than " + EXPIRE_THRESHOLD + " seconds.", LogLevel.Warn);
                    _database.Delete(record);
                    RemovePreviousMessages(record);
                }
                records = _database.FindOldPeers(TimeSpan.FromSeconds(PING_THRESHOLD));
                foreach(var record in records)
                {
                    Log("DNS record (" + record.Key + ") older than " + PING_THRESHOLD + " sec. Pinging...", LogLevel.Warn);
                    SendPing(record.SwSerialNo);
                }
            }, "Scan DNS", TaskPriority.Normal);
        }

        /// <summary>
        /// Produces 1, 2, … 10000, then 0, then starts again at 1. Because IsDuplicateMessage skips
        /// numbers of 0 or less, the message that gets 0 is never checked for duplicates.
        /// </summary>
        private int NextMsgSeqNo()
        {
            lastMsgSeqNo++;
            if(lastMsgSeqNo > 10000) lastMsgSeqNo = 0;
            return lastMsgSeqNo;
        }

        #region StaticHelpers
        public static String[] GetListenableIPAddresses()
        {
            IPAddress[] nics = NicTool.GetAllUnicastIPAddressesIPv4(true, true, false);
            String[] addresses = new String[nics.Length+1];
            addresses[0] = "0.0.0.0";
            for(int i = 0; i < nics.Length; i++) addresses[i+1] = nics[i].ToString();
            return addresses;
        }
        #endregion
    }
}
