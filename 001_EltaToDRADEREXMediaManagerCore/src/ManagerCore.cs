/*
 * Acts as the single hub between the desktop tool and one media server. Construction loads
 * per-user configuration first, then sets up the shared data folder and cover art cache, and wires
 * the peer-discovery client's message and leave callbacks. Connect signs in over WCF and stores
 * the server address; every agent and cover art lookup reads that shared address, and Close or a
 * server leave clears it. Connect, disconnect and peer messages reach subscribers through
 * lock-guarded events that are invoked outside the lock. Start must be called for peer messages to
 * arrive.
 */
using System;
using System.IO;

using System.Collections.Generic;

using Alvotor.Utilities.Extensions;
using Alvotor.Logging;

using EltaTo.SNEBS;
using EltaTo.SNEBS.DNS;
using EltaTo.DRADEREX.ClientTools;

namespace EltaTo.DRADEREX.MediaManager.Core
{
    public class ManagerCore : IDisposable
    {
        #region Properties
        /// <summary>
        /// Created on the first GetInstance call and kept for the process lifetime.
        /// </summary>
        private static ManagerCore _singleton = null;
        /// <summary>
        /// Set only when a message arrives from the connected server itself; while set, simulated
        /// events are ignored.
        /// </summary>
        private bool _isReceivingSNEBS = false;
        /// <summary>
        /// Stays null unless a user data location was given, which makes SaveConfiguration return
        /// false.
        /// </summary>
        private FileInfo _configFile = null;
        /// <summary>
        /// Stays null unless a common data location was given.
        /// </summary>
        private CoverArtCache _coverArtCache = null;
        private DRADEREXServerAddress _serverAddress = null;
        /// <summary>
        /// Announces this tool under the manager service class and ID; its serial number and
        /// service ID also form the session ID sent on sign-in and sign-out.
        /// </summary>
        private EltaTo.SNEBS.SNEBSClient _snebsClient = new SNEBS.SNEBSClient(SNEBSConstants.SNEBS_SERVICE_CLASS_MEDIAMANAGER, SNEBSConstants.SNEBS_SERVICE_ID_AKEMIMANAGER, SNEBSConstants.SNEBS_SERVICE_PORT_NONEAVAILABLE);
        /// <summary>
        /// Starts as a default configuration, which is kept and written out when loading from file
        /// fails.
        /// </summary>
        private Configuration _config = new Configuration();
        private DirectoryInfo _commonDataLocation = null;
        private DirectoryInfo _userSpecificDataLocation = null;
        private LogMessageSource _logSource = new LogMessageSource("DRADEREX/Manager", "Core");
        /// <summary>
        /// Messages at levels below this are dropped by Log; the value is replaced by the loaded
        /// configuration's LogFilter.
        /// </summary>
        public LogLevel _logFilter = LogLevel.Warn;

        /// <summary>
        /// Only the first call's arguments are used; later calls return the existing instance and
        /// ignore their arguments.
        /// </summary>
        public static ManagerCore GetInstance(DirectoryInfo commonDataLocation = null, DirectoryInfo userSpecificDataLocation = null)
        {
            if (_singleton == null)
            {
                _singleton = new ManagerCore(commonDataLocation, userSpecificDataLocation);
            }
            return _singleton;
        }

        public EltaTo.SNEBS.SNEBSClient SnebsClient
        {
            get
            {
                return _snebsClient;
            }
        }

        public bool IsReceivingSNEBS
        {
            get { return _isReceivingSNEBS; }
            private set { _isReceivingSNEBS = value; }
        }

        public Configuration Config
        {
            get { return _config; }
            private set { _config = value; }
        }

        public CoverArtCache CoverArtCache
        {
            get
            {
                return _coverArtCache;
            }
        }

        /// <summary>
        /// Null whenever no sign-in has succeeded; every agent factory and cover art lookup passes
        /// this value on unchanged.
        /// </summary>
        public DRADEREXServerAddress ServerAddress
        {
            get { return _serverAddress; }
            set { _serverAddress = value; }
        }
        public DirectoryInfo CommonDataLocation
        {
            get
            {
                return _commonDataLocation;
            }
            // Reads Config.CoverArtCacheLocation, so configuration must be loaded first, as the
            // constructor ensures. With no configured path, the cache goes in a "CoverArtCache"
            // subfolder; a path of only whitespace also falls back to that subfolder.
            private set
            {
                _commonDataLocation = value;
                if (CommonDataLocation != null)
                {
                    if (!(CommonDataLocation.ReallyExists()))
                    {
                        CommonDataLocation.Create();
                    }
                    DirectoryInfo coverArtCacheLocation = CommonDataLocation.GetDirectoryInfo("CoverArtCache");
                    string cacheLocationFromConfig = Config.CoverArtCacheLocation;
                    if (!(string.IsNullOrWhiteSpace(cacheLocationFromConfig)))
                    {
                        coverArtCacheLocation = new DirectoryInfo(cacheLocationFromConfig);
                    }
                    if (!(coverArtCacheLocation.ReallyExists()))
                    {
                        coverArtCacheLocation.Create();
                    }
                    _coverArtCache = new CoverArtCache(coverArtCacheLocation);
                }
                else
                {
                    this.Log("Data Location not specified on creation!", LogLevel.Error);
                }
            }
        }
        public DirectoryInfo UserSpecificDataLocation
        {
            get
            {
                return _userSpecificDataLocation;
            }
            // Loading replaces Config; if it throws, the current Config is kept and written back
            // so the file exists next time. Either way the core and peer-client log filters then
            // come from Config.
            private set
            {
                _userSpecificDataLocation = value;
                if (UserSpecificDataLocation != null)
                {
                    if (!(UserSpecificDataLocation.ReallyExists()))
                    {
                        UserSpecificDataLocation.Create();
                    }
                    try
                    {
                        // Assigned before loading, so SaveConfiguration can still write here even
                        // when loading failed.
                        _configFile = UserSpecificDataLocation.GetFileInfo(@"\DRADEREXManagerConfig.xml");
                        Config = Configuration.LoadFromFile(_configFile);
                    }
                    catch (Exception e)
                    {
                        this.Log("Unable to load configuration (" + e.Message + ")", LogLevel.Warn);
                        try
                        {
                            Configuration.SaveToFile(UserSpecificDataLocation.GetFileInfo(@"\DRADEREXManagerConfig.xml"), Config);
                        }
                        catch (Exception e2)
                        {
                            this.Log("Unable to save configuration (" + e2.Message + ")", LogLevel.Error);
                        }
                    }
                    LogFilter = Config.LogFilter;
                    SnebsClient.LogFilter = Config.SnebsLogFilter;
                }
                else
                {
                    this.Log("User Data Location not specified on creation!", LogLevel.Error);
                }
            }
        }

        public LogMessageSource LogSource
        {
            set { _logSource = value; }
            get { return _logSource; }
        }
        public LogLevel LogFilter
        {
            set { _logFilter = value; }
            get { return _logFilter; }
        }
        /// <summary>
        /// Example: with the default Warn filter, a Warn message is logged and an Info message, the
        /// default level, is dropped.
        /// </summary>
        protected void Log(string message, LogLevel level = LogLevel.Info)
        {
            if (level < _logFilter) { return; }

            LogMessage myMessage = new LogMessage(_logSource, message, level);
            Logger.GetInstance().Log(myMessage);
        }

        protected object _eventLocker = new object();
        /// <summary>
        /// Rebuilds the lock object if it is null, so the event accessors always have something to
        /// lock on.
        /// </summary>
        protected object EventLocker
        {
            get
            {
                if (_eventLocker == null)
                {
                    _eventLocker = new object();
                }
                return _eventLocker;
            }
        }

        public delegate void ConnectedDelegate(DRADEREXServerAddress serverAddress);
        protected ConnectedDelegate _onConnected;
        public event ConnectedDelegate OnConnected
        {
            add { lock (EventLocker) { _onConnected += value; } }
            // Removing a null handler clears every subscriber rather than doing nothing; the other
            // two events follow the same rule.
            remove { lock (EventLocker) { if (value == null) { _onConnected = null; } else { _onConnected -= value; } } }
        }
        /// <summary>
        /// A null address raises nothing. The handler list is copied under the lock and invoked
        /// outside it, so a handler can subscribe or unsubscribe without waiting on the lock it is
        /// running under.
        /// </summary>
        protected virtual void NotifyOnConnected(DRADEREXServerAddress serverAddress)
        {
            if (serverAddress == null) { return; }
            ConnectedDelegate OnConnectedLocal = null;

            lock (EventLocker)
            {
                OnConnectedLocal = _onConnected;
            }

            if (OnConnectedLocal != null)
            {
                OnConnectedLocal(serverAddress);
            }
        }

        public delegate void DisconnectedDelegate();
        protected DisconnectedDelegate _onDisconnected;
        public event DisconnectedDelegate OnDisconnected
        {
            add { lock (EventLocker) { _onDisconnected += value; } }
            remove { lock (EventLocker) { if (value == null) { _onDisconnected = null; } else { _onDisconnected -= value; } } }
        }
        protected virtual void NotifyOnDisconnected()
        {
            DisconnectedDelegate OnDisconnectedLocal = null;

            lock (EventLocker)
            {
                OnDisconnectedLocal = _onDisconnected;
            }

            if (OnDisconnectedLocal != null)
            {
                OnDisconnectedLocal();
            }
        }

        /// <summary>
        /// bodyGuid is the message body parsed as a Guid, or Guid.Empty when the body is not one.
        /// </summary>
        public delegate void SNEBSEventDelegate(SNEBSMessage message, Guid bodyGuid);
        protected SNEBSEventDelegate _onSNEBSEvent;
        public event SNEBSEventDelegate OnSNEBSEvent
        {
            add { lock (EventLocker) { _onSNEBSEvent += value; } }
            remove { lock (EventLocker) { if (value == null) { _onSNEBSEvent = null; } else { _onSNEBSEvent -= value; } } }
        }
        protected virtual void NotifyOnSNEBSEvent(SNEBSMessage message)
        {
            if (message == null) { return; }
            Guid bodyGuid = Guid.Empty;
            // An empty or non-Guid body, such as the "" sent by the storage scan simulation,
            // throws here and leaves bodyGuid as Guid.Empty.
            try
            {
                bodyGuid = new Guid(message.BodyAsString);
            }
            catch { }

            SNEBSEventDelegate OnSNEBSEventLocal = null;

            lock (EventLocker)
            {
                OnSNEBSEventLocal = _onSNEBSEvent;
            }

            if (OnSNEBSEventLocal != null)
            {
                OnSNEBSEventLocal(message, bodyGuid);
            }
        }
        #endregion

        #region Constructor - Destructor...
        /// <summary>
        /// The user location is applied before the common location because the common setter reads
        /// the cover art path from the configuration loaded by the user setter. A null argument
        /// skips that setter entirely.
        /// </summary>
        private ManagerCore(DirectoryInfo commonDataLocation, DirectoryInfo userSpecificDataLocation)
        {
            if (userSpecificDataLocation != null)
            {
                UserSpecificDataLocation = userSpecificDataLocation;
            }
            if (commonDataLocation != null)
            {
                CommonDataLocation = commonDataLocation;
            }

            _snebsClient.NiceName = "Media Manager";
            _snebsClient.OnMessage += (_snebsClient_OnMessage);
            _snebsClient.OnLeave += (_snebsClient_OnLeave);
        }
        /// <summary>
        /// Only stops the peer client; it neither signs out nor clears ServerAddress.
        /// </summary>
        public void Dispose()
        {
            SnebsClient.Stop();
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Returns false without writing when no config file path exists; exceptions from writing
        /// reach the caller.
        /// </summary>
        public bool SaveConfiguration()
        {
            if (_configFile == null) { return false; }
            if (Config == null) { return false; }

            Config.SaveToFile(_configFile);
            return true;
        }
        #endregion

        #region SNEBS related...
        /// <summary>
        /// Every non-null message is forwarded to subscribers. Only one whose sender matches the
        /// media server class and ID and whose IP equals the connected server's also marks real
        /// events as arriving.
        /// </summary>
        private void _snebsClient_OnMessage(SNEBSMessage message)
        {
            if (message == null) { return; }

            if ((message.From.IsSvcClassSameAs(SNEBSConstants.SNEBS_SERVICE_CLASS_MEDIASERVER))
                && (message.From.IsSvcIDSameAs(SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER))
                && (ServerAddress != null)
                && (message.From.IPAddress.Equals(ServerAddress.IPAddress))
                )
            {
                IsReceivingSNEBS = true;
            }
            NotifyOnSNEBSEvent(message);
        }
        /// <summary>
        /// Ignored while not connected. When the departing peer is the connected server, the
        /// address is cleared before raising OnDisconnected, so handlers already see IsConnected()
        /// as false.
        /// </summary>
        private void _snebsClient_OnLeave(SNEBSPeer record)
        {
            if (!(IsConnected())) { return; }
            if (record == null) { return; }

            if ((record.IsSvcClassSameAs(SNEBSConstants.SNEBS_SERVICE_CLASS_MEDIASERVER))
                && (record.IsSvcIDSameAs(SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER))
                && (ServerAddress != null)
                && (record.IPAddress.Equals(ServerAddress.IPAddress))
                )
            {
                ServerAddress = null;
                IsReceivingSNEBS = false;
                NotifyOnDisconnected();
            }
        }
        #endregion

        #region DRADEREX related...
        /// <summary>
        /// Starts the peer client, without which neither peer messages nor leave notices arrive.
        /// </summary>
        public void Start()
        {
            _snebsClient.Start();
        }

        /// <summary>
        /// The old address is cleared first, so a failed sign-in leaves the core disconnected. On
        /// success the address keeps the user name and password that the agents later use. Sign-in
        /// errors are rethrown to the caller after cleanup.
        /// </summary>
        public void Connect(string ipAddress, int port, string userName, string password)
        {
            ServerAddress = null;
            AkemiServerMgmtSvc.MgrSignInContractClient signInContractClient = new AkemiServerMgmtSvc.MgrSignInContractClient(DRADEREXServerAddress.Binding(), DRADEREXServerAddress.SvcEP_SignIn(ipAddress, port));
            AkemiServerMgmtSvc.SessionID sessionID = new AkemiServerMgmtSvc.SessionID();
            sessionID.SwSerialNo = _snebsClient.SwSerialNo;
            sessionID.SvcID = _snebsClient.SvcID;

            try
            {
                signInContractClient.SignIn(sessionID, userName, password);
                ServerAddress = new DRADEREXServerAddress(ipAddress, port, userName, password);
                NotifyOnConnected(ServerAddress);
            }
            catch (Exception ex)
            {
                Close();
                throw ex;
            }
            finally
            {
                // A faulted WCF channel is aborted instead of closed, because closing a faulted
                // channel throws.
                if (signInContractClient.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    signInContractClient.Abort();
                }
                else
                {
                    signInContractClient.Close();
                }
            }
        }
        /// <summary>
        /// Checks only the stored address, not whether the server is still reachable.
        /// </summary>
        public bool IsConnected()
        {
            if (ServerAddress == null) { return false; }
            if (string.IsNullOrEmpty(ServerAddress.IPAddress)) { return false; }
            return true;
        }
        /// <summary>
        /// Returns without clearing anything if the address is null, has an empty IP or a port of
        /// zero or less. Otherwise it signs out, swallowing any error, and then clears the address
        /// either way. OnDisconnected fires only when sign-out succeeds.
        /// </summary>
        public void Close()
        {
            if (ServerAddress == null) { return; }
            if (string.IsNullOrEmpty(ServerAddress.IPAddress)) { return; }
            if (ServerAddress.Port <= 0) { return; }

            AkemiServerMgmtSvc.MgrSignInContractClient signInContractClient = new AkemiServerMgmtSvc.MgrSignInContractClient(DRADEREXServerAddress.Binding(), ServerAddress.SvcEP_SignIn());
            AkemiServerMgmtSvc.SessionID sessionID = new AkemiServerMgmtSvc.SessionID();
            sessionID.SwSerialNo = _snebsClient.SwSerialNo;
            sessionID.SvcID = _snebsClient.SvcID;

            try
            {
                signInContractClient.SignOut(sessionID);
                IsReceivingSNEBS = false;
                NotifyOnDisconnected();
            }
            catch
            {
            }
            finally
            {
                if (signInContractClient.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    signInContractClient.Abort();
                }
                else
                {
                    signInContractClient.Close();
                }
            }
            ServerAddress = null;
        }

        /// <summary>
        /// Looks up video cover art in the cache for the connected server, passing the MD5 and
        /// requested size through unchanged.
        /// </summary>
        public FileInfo GetVideoCoverArt(string md5, int height, int width)
        {
            return CoverArtCache.GetFileInfo(ServerAddress, md5, Storage.MediaKind.Video, height, width);
        }

        /// <summary>
        /// Each factory returns a new agent bound to the current ServerAddress. The agent does not
        /// follow later connects or disconnects, and pageSize 0 is passed through as given.
        /// </summary>
        public ClientTools.Agent.Video.Browser.List.ListVCategoryAgent GetAgent_CategoryList(int pageSize = 0)
        {
            return new ClientTools.Agent.Video.Browser.List.ListVCategoryAgent(ServerAddress, pageSize);
        }
        public ClientTools.Agent.Video.Browser.List.ListVGenreAgent GetAgent_GenreList(int pageSize = 0)
        {
            return new ClientTools.Agent.Video.Browser.List.ListVGenreAgent(ServerAddress, pageSize);
        }
        public ClientTools.Agent.Video.Browser.List.ListVParticipantAgent GetAgent_ParticipantList(int pageSize = 0)
        {
            return new ClientTools.Agent.Video.Browser.List.ListVParticipantAgent(ServerAddress, pageSize);
        }

        /// <summary>
        /// all and the item type U are passed straight to the list agent along with the server
        /// address and page size.
        /// </summary>
        public ClientTools.Agent.Video.Browser.List.ListVideoAgent<U> GetAgent_VideoList<U>(int pageSize = 0, bool all = false) where U : EltaTo.Media.Generic.MediaItem
        {
            return new ClientTools.Agent.Video.Browser.List.ListVideoAgent<U>(ServerAddress, pageSize, all);
        }

        public ClientTools.Agent.Video.Browser.Fetch.FetchVideoAgent<U> GetAgent_FetchVideo<U>() where U : EltaTo.Media.Generic.MediaItem
        {
            return new ClientTools.Agent.Video.Browser.Fetch.FetchVideoAgent<U>(ServerAddress);
        }

        public ClientTools.Agent.Video.Editor.EditVideoCGPAgent GetAgent_EditVideoCGP()
        {
            return new ClientTools.Agent.Video.Editor.EditVideoCGPAgent(ServerAddress);
        }

        public ClientTools.Agent.Video.Editor.EditVideoAgent<U> GetAgent_EditVideo<U>() where U : EltaTo.Media.Generic.MediaItem
        {
            return new ClientTools.Agent.Video.Editor.EditVideoAgent<U>(ServerAddress);
        }

        public ClientTools.Agent.Video.Import.IwsCredentialAgent GetAgent_IwsCredential()
        {
            return new ClientTools.Agent.Video.Import.IwsCredentialAgent(ServerAddress);
        }
        #endregion

        #region SNEBS event simulation - mostly for testing
        /// <summary>
        /// Does nothing while real server events are arriving. Otherwise it logs a warning and
        /// raises OnSNEBSEvent with a message built from the URI and body, so subscribers cannot
        /// tell it apart from a real one.
        /// </summary>
        public void SimulateSNEBSEvent(string uri, string body)
        {
            if (IsReceivingSNEBS) { return; }
            Log("Simulated SNEBS event generated (" + uri + " : " + body + ")", LogLevel.Warn);
            SNEBSMessage message = new SNEBSMessage(uri, null, body);
            NotifyOnSNEBSEvent(message);
        }
        /// <summary>
        /// Sends an empty body, so subscribers receive Guid.Empty.
        /// </summary>
        public void SimulateSNEBSEvent_StorageScanComplete()
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.STORAGE_SCAN_COMPLETE, "");
        }
        /// <summary>
        /// Sends the Guid's string form as the body, so subscribers receive that same Guid back
        /// after parsing; the edit and delete simulations below do the same with their own URIs.
        /// </summary>
        public void SimulateSNEBSEvent_AddMedium(Guid mediumGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_MEDIUM_ADDED, mediumGuid.ToString());
        }
        public void SimulateSNEBSEvent_EditMedium(Guid mediumGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_MEDIUM_EDITED, mediumGuid.ToString());
        }
        public void SimulateSNEBSEvent_DeleteMedium(Guid mediumGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_MEDIUM_REMOVED, mediumGuid.ToString());
        }
        public void SimulateSNEBSEvent_AddProgram(Guid programGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_PROGRAM_ADDED, programGuid.ToString());
        }
        public void SimulateSNEBSEvent_EditProgram(Guid programGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_PROGRAM_EDITED, programGuid.ToString());
        }
        public void SimulateSNEBSEvent_DeleteProgram(Guid programGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_PROGRAM_REMOVED, programGuid.ToString());
        }
        public void SimulateSNEBSEvent_AddSeries(Guid seriesGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_SERIES_ADDED, seriesGuid.ToString());
        }
        public void SimulateSNEBSEvent_EditSeries(Guid seriesGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_SERIES_EDITED, seriesGuid.ToString());
        }
        public void SimulateSNEBSEvent_DeleteSeries(Guid seriesGuid)
        {
            this.SimulateSNEBSEvent(EltaTo.SNEBS.SNEBSURI.VIDEO_SERIES_REMOVED, seriesGuid.ToString());
        }
        #endregion
    }
}
