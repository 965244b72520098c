/*
 * Connects a ManagerCore to the WPF windows. Core and cover-art events, which may arrive on any
 * thread, are posted to the dispatcher captured at construction and raised again through this
 * model's own events. On connect, and on server messages about categories, genres or participants,
 * list agents are restarted; they rebuild three observable collections, each headed by a
 * placeholder entry. For an edited series, program or medium the full item is fetched before the
 * edited event is raised, while a removal is passed on by its Guid alone. A lock-guarded registry
 * of windows lets existing list windows be reused before new ones are made.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using EltaTo.DRADEREX.ClientTools;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.Fetch;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.List;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Editor;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.UI.Video;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.SNEBS;
using EltaTo.Storage;

namespace EltaTo.DRADEREX.MediaManager.Components
{
    /// <summary>
    /// Must be constructed on the thread whose dispatcher should run every notification and
    /// collection update, because that dispatcher is captured once and used for all marshalled
    /// callbacks.
    /// </summary>
    public class ManagerModel : IDisposable
    {
        private Dispatcher _uidispatcher = null;
        private ManagerCore _core = null;
        /// <summary>
        /// Sources for binding. Each is cleared when its list is fetched again and refilled by that
        /// agent's completion, with a placeholder as the first item. The collection objects also
        /// serve as the lock targets for their fetch and completion code.
        /// </summary>
        private ObservableCollection<string> _vgenres = new ObservableCollection<string>();
        private ObservableCollection<string> _vcategories = new ObservableCollection<string>();
        private ObservableCollection<Participant> _vparticipants = new ObservableCollection<Participant>();
        /// <summary>
        /// The latest list agent for each collection, kept so that a new fetch can cancel the one
        /// still running before it starts another.
        /// </summary>
        private ListVCategoryAgent _agentFetchVCategoryList = null;
        private ListVGenreAgent _agentFetchVGenreList = null;
        private ListVParticipantAgent _agentFetchVParticipantList = null;
        /// <summary>
        /// Windows registered through AddWindow. The list is also the lock target for every window
        /// lookup in the window management region.
        /// </summary>
        private List<Window> _myWindows = new List<Window>();
        private object _eventLocker = new object();

        /// <summary>
        /// Backing delegates for the custom events in the Notifications region. They are read and
        /// written only while EventLocker is held.
        /// </summary>
        protected ManagerCore.ConnectedDelegate _onConnected = null;
        protected ManagerCore.DisconnectedDelegate _onDisconnected = null;
        protected ManagerCore.SNEBSEventDelegate _onSNEBSEvent = null;
        protected CoverArtCache.CoverArtAvailableDelegate _onCoverArtAvailable = null;
        protected VSeriesEditedDelegate _onVSeriesEdited = null;
        protected VProgramEditedDelegate _onVProgramEdited = null;
        protected VMediumEditedDelegate _onVMediumEdited = null;
        protected VSeriesDeletedDelegate _onVSeriesDeleted = null;
        protected VProgramDeletedDelegate _onVProgramDeleted = null;
        protected VMediumDeletedDelegate _onVMediumDeleted = null;

        public Dispatcher UIDispatcher { get { return _uidispatcher; } }
        public ManagerCore Core { get { return _core; } private set { _core = value; } }
        public ObservableCollection<string> VGenres { get { return _vgenres; } }
        public ObservableCollection<string> VCategories { get { return _vcategories; } }
        public ObservableCollection<Participant> VParticipants { get { return _vparticipants; } }

        /// <summary>
        /// Handler instances kept in fields so that Dispose removes exactly the delegates the
        /// constructor added.
        /// </summary>
        ManagerCore.ConnectedDelegate _handleOnConnected = null;
        ManagerCore.DisconnectedDelegate _handleOnDisconnected = null;
        ManagerCore.SNEBSEventDelegate _handleSNEBSMessage = null;
        CoverArtCache.CoverArtAvailableDelegate _handleCoverArtAvailable = null;

        public ManagerModel(ManagerCore core)
        {
            // Captured before anything else, so later callbacks are posted to the thread that
            // created the model. WPF requires that thread for changes to the bound collections and
            // for the windows.
            _uidispatcher = Dispatcher.CurrentDispatcher;

            if (core == null) { throw new ArgumentNullException("core"); }
            this.Core = core;

            _handleCoverArtAvailable = new CoverArtCache.CoverArtAvailableDelegate(CoverArtCache_OnCoverArtAvailable);
            this.Core.CoverArtCache.OnCoverArtAvailable += _handleCoverArtAvailable;

            _handleOnConnected = new ManagerCore.ConnectedDelegate(Core_OnConnected);
            _handleOnDisconnected = new ManagerCore.DisconnectedDelegate(Core_OnDisconnected);
            _handleSNEBSMessage = new ManagerCore.SNEBSEventDelegate(Core_OnSNEBSEvent);

            // The subscriptions are made before Start, so events the core raises once it is
            // running already reach these handlers.
            this.Core.OnConnected += _handleOnConnected;
            this.Core.OnDisconnected += _handleOnDisconnected;
            this.Core.OnSNEBSEvent += _handleSNEBSMessage;

            this.Core.Start();
        }
        /// <summary>
        /// Only detaches the four handlers the constructor attached. Callbacks already posted to
        /// the dispatcher still run afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Core.OnConnected -= _handleOnConnected;
            this.Core.OnDisconnected -= _handleOnDisconnected;
            this.Core.OnSNEBSEvent -= _handleSNEBSMessage;
            this.Core.CoverArtCache.OnCoverArtAvailable -= _handleCoverArtAvailable;
        }

        #region Core event handlers

        /// <summary>
        /// Called on whatever thread the core uses. The work is posted so that the list refresh and
        /// the subscriber calls run on the UI thread. The fetches hand their results to completion
        /// callbacks, so OnConnected subscribers may see the lists still empty.
        /// </summary>
        void Core_OnConnected(DRADEREXServerAddress serverAddress)
        {
            if (UIDispatcher != null) { UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { FetchVideoCategoriesGenreParticipants(); NotifyOnConnected(serverAddress); })); }
        }

        void Core_OnDisconnected()
        {
            if (UIDispatcher != null) { UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { NotifyOnDisconnected(); })); }
        }

        /// <summary>
        /// The model's own routing runs before subscribers are told. By the time OnSNEBSEvent
        /// fires, any list refetch or item fetch the message calls for has already been started.
        /// </summary>
        void Core_OnSNEBSEvent(SNEBSMessage message, Guid bodyGuid)
        {
            if (UIDispatcher != null) { UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { HandleOnSNEBSEvent(message, bodyGuid); NotifyOnSNEBSEvent(message, bodyGuid); })); }
        }

        /// <summary>
        /// Routes a server message by its URI, compared without regard to case. An added, edited or
        /// removed category, genre or participant refetches the whole matching list. An edited
        /// series, program or medium is fetched by the message's body Guid and then reported. A
        /// removal is reported with the Guid alone. A null message, an empty URI or an unmatched
        /// URI does nothing.
        /// </summary>
        private void HandleOnSNEBSEvent(SNEBSMessage message, Guid bodyGuid)
        {
            if (message == null) { return; }
            if (string.IsNullOrEmpty(message.URI)) { return; }

            if (message.URI.Equals(SNEBSURI.CATEGORY_ADDED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.CATEGORY_EDITED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.CATEGORY_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                FetchVCategories();
            }
            else if (message.URI.Equals(SNEBSURI.GENRE_ADDED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.GENRE_EDITED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.GENRE_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                FetchVGenres();
            }
            else if (message.URI.Equals(SNEBSURI.PARTICIPANT_ADDED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.PARTICIPANT_EDITED, StringComparison.OrdinalIgnoreCase) || message.URI.Equals(SNEBSURI.PARTICIPANT_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                FetchVParticipants();
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_SERIES_EDITED, StringComparison.OrdinalIgnoreCase))
            {
                // Exceptions from creating or starting the agent are swallowed, so a fetch that
                // cannot start leaves the edit unreported.
                try
                {
                    FetchVideoAgent<VSeries> agent = this.Core.GetAgent_FetchVideo<VSeries>();
                    // The series is reported only when it arrived, the fetch was not cancelled and
                    // no error was set. The program and medium branches below apply the same three
                    // checks.
                    agent.OnComplete += (sender, series, cancelled, error) =>
                    {
                        if (series == null) { return; }
                        if (cancelled) { return; }
                        if (error != null) { return; }
                        NotifyOnVSeriesEdited(series);
                    };
                    agent.Start(bodyGuid, false);
                }
                catch { }
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_PROGRAM_EDITED, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    FetchVideoAgent<VProgram> agent = this.Core.GetAgent_FetchVideo<VProgram>();
                    agent.OnComplete += (sender, program, cancelled, error) =>
                    {
                        if (program == null) { return; }
                        if (cancelled) { return; }
                        if (error != null) { return; }
                        NotifyOnVProgramEdited(program);
                    };
                    agent.Start(bodyGuid, false);
                }
                catch { }
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_MEDIUM_EDITED, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    FetchVideoAgent<VMedium> agent = this.Core.GetAgent_FetchVideo<VMedium>();
                    agent.OnComplete += (sender, medium, cancelled, error) =>
                    {
                        if (medium == null) { return; }
                        if (cancelled) { return; }
                        if (error != null) { return; }
                        NotifyOnVMediumEdited(medium);
                    };
                    agent.Start(bodyGuid, false);
                }
                catch { }
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_SERIES_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                // No fetch is made for a removal; subscribers receive only the Guid carried by the
                // message.
                NotifyOnVSeriesDeleted(bodyGuid);
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_PROGRAM_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                NotifyOnVProgramDeleted(bodyGuid);
            }
            else if (message.URI.Equals(SNEBSURI.VIDEO_MEDIUM_REMOVED, StringComparison.OrdinalIgnoreCase))
            {
                NotifyOnVMediumDeleted(bodyGuid);
            }
        }

        /// <summary>
        /// Cover-art results are posted to the UI thread unchanged, including the original sender,
        /// and are raised again from there.
        /// </summary>
        void CoverArtCache_OnCoverArtAvailable(object sender, string md5, MediaKind kind, int height, int width, FileInfo location)
        {
            if (UIDispatcher != null) { UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { NotifyOnCoverArtAvailable(sender, md5, kind, height, width, location); })); }
        }

        #endregion

        #region Generic methods

        /// <summary>
        /// Restarts the category list. A running agent is cancelled, the bound collection is
        /// emptied at once, and a new agent is started whose completion refills it. Holding the
        /// collection's lock keeps this sequence from interleaving with a completion callback.
        /// </summary>
        private void FetchVCategories()
        {
            lock (_vcategories)
            {
                if (_agentFetchVCategoryList != null)
                {
                    _agentFetchVCategoryList.OnProgress -= null;
                    _agentFetchVCategoryList.OnComplete -= null;
                    _agentFetchVCategoryList.Cancel();
                }
                // Because of this clear, the UI shows an empty list until the completion arrives.
                _vcategories.Clear();
                // If the core cannot supply or start an agent, the exception is swallowed and the
                // collection stays empty until a later fetch.
                try
                {
                    _agentFetchVCategoryList = this.Core.GetAgent_CategoryList(0);
                    _agentFetchVCategoryList.OnComplete += new ListVideoCGPAgent<string>.CompleteDelegate(_agentFetchVCategoryList_OnComplete);
                    _agentFetchVCategoryList.Start(0, -1, null, ParticipantKind.Unknown, AudienceRating.NotRated, null, true);
                }
                catch { }
            }
        }
        /// <summary>
        /// Rebuilds the list from scratch, with the placeholder first and the results in their
        /// given order. For example, results Drama and Kids give [none], Drama, Kids. A null result
        /// leaves only [none], because the placeholder is added before the null check.
        /// </summary>
        private void _agentFetchVCategoryList_OnComplete(object sender, List<string> categories, int total, bool cancelled, Exception error)
        {
            lock (_vcategories)
            {
                _vcategories.Clear();
                _vcategories.Add("[none]");
                if (categories == null) { return; }
                foreach (string category in categories)
                {
                    _vcategories.Add(category);
                }
            }
        }

        /// <summary>
        /// Mirrors FetchVCategories for genres, but locks on the genre collection, so genre and
        /// category fetches do not block each other.
        /// </summary>
        private void FetchVGenres()
        {
            lock (_vgenres)
            {
                if (_agentFetchVGenreList != null)
                {
                    _agentFetchVGenreList.OnProgress -= null;
                    _agentFetchVGenreList.OnComplete -= null;
                    _agentFetchVGenreList.Cancel();
                }
                _vgenres.Clear();
                try
                {
                    _agentFetchVGenreList = this.Core.GetAgent_GenreList(0);
                    _agentFetchVGenreList.OnComplete += new ListVideoCGPAgent<string>.CompleteDelegate(_agentFetchVGenreList_OnComplete);
                    _agentFetchVGenreList.Start(0, -1, null, ParticipantKind.Unknown, AudienceRating.NotRated, null, true);
                }
                catch { }
            }
        }
        /// <summary>
        /// As with categories, the placeholder is added before the null check, so a null result
        /// still leaves one entry in the list.
        /// </summary>
        private void _agentFetchVGenreList_OnComplete(object sender, List<string> genres, int total, bool cancelled, Exception error)
        {
            lock (_vgenres)
            {
                _vgenres.Clear();
                _vgenres.Add("[none]");
                if (genres == null) { return; }
                foreach (string genre in genres)
                {
                    _vgenres.Add(genre);
                }
            }
        }

        /// <summary>
        /// Same cancel, clear and restart sequence as the other two lists, guarded by the
        /// participant collection's lock.
        /// </summary>
        private void FetchVParticipants()
        {
            lock (_vparticipants)
            {
                if (_agentFetchVParticipantList != null)
                {
                    _agentFetchVParticipantList.OnProgress -= null;
                    _agentFetchVParticipantList.OnComplete -= null;
                    _agentFetchVParticipantList.Cancel();
                }
                _vparticipants.Clear();
                try
                {
                    _agentFetchVParticipantList = this.Core.GetAgent_ParticipantList(0);
                    _agentFetchVParticipantList.OnComplete += new ListVideoCGPAgent<Participant>.CompleteDelegate(_agentFetchVParticipantList_OnComplete);
                    _agentFetchVParticipantList.Start(0, -1, null, ParticipantKind.Unknown, AudienceRating.NotRated, null, true);
                }
                catch { }
            }
        }
        private void _agentFetchVParticipantList_OnComplete(object sender, List<Participant> participants, int total, bool cancelled, Exception error)
        {
            lock (_vparticipants)
            {
                _vparticipants.Clear();
                // Participants also get a placeholder, built here as a Participant from a literal
                // string, so all three lists start with one entry that is not a result.
                _vparticipants.Add(new Participant("[none];;;"));
                if (participants == null) { return; }
                foreach (Participant p in participants)
                {
                    _vparticipants.Add(p);
                }
            }
        }

        /// <summary>
        /// Refetches all three lists. Each inner call cancels any fetch of the same list that is
        /// still running, so two calls in a row leave only the second set of agents referenced in
        /// the fields.
        /// </summary>
        public void FetchVideoCategoriesGenreParticipants()
        {
            FetchVCategories();
            FetchVGenres();
            FetchVParticipants();
        }

        /// <summary>
        /// Starts a rename on the server, using a new edit agent for each call. Only on success is
        /// the core asked to simulate a storage-scan-complete server message. A cancellation, an
        /// error, or an exception while creating or starting the agent gives the caller no
        /// feedback.
        /// </summary>
        public void RenameCategory(string oldName, string newName)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartEditCategory(oldName, newName);
            }
            catch { }
        }
        /// <summary>
        /// Follows the same flow as RenameCategory: the simulated message is sent only after a
        /// successful delete.
        /// </summary>
        public void DeleteCategory(string name)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartDeleteCategory(name);
            }
            catch { }
        }

        /// <summary>
        /// Shares RenameCategory's flow; only the agent call differs.
        /// </summary>
        public void RenameGenre(string oldName, string newName)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartEditGenre(oldName, newName);
            }
            catch { }
        }
        public void DeleteGenre(string name)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartDeleteGenre(name);
            }
            catch { }
        }

        /// <summary>
        /// Takes participant names rather than Participant objects, and otherwise follows the same
        /// flow as the other edit methods.
        /// </summary>
        public void RenameParticipant(string oldName, string newName)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartEditParticipant(oldName, newName);
            }
            catch { }
        }
        public void DeleteParticipant(string name)
        {
            try
            {
                EditVideoCGPAgent agent = this.Core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) =>
                {
                    if (cancelled) { return; }
                    if (error != null) { return; }
                    this.Core.SimulateSNEBSEvent_StorageScanComplete();
                };
                agent.StartDeleteParticipant(name);
            }
            catch { }
        }

        #endregion

        #region Window management

        /// <summary>
        /// Registers a window for lookup and for CloseWindows. Duplicates are not checked, so
        /// adding the same window twice stores it twice.
        /// </summary>
        public void AddWindow(Window window)
        {
            lock (_myWindows)
            {
                _myWindows.Add(window);
            }
        }
        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing for a window that was
        /// never added.
        /// </summary>
        public void RemoveWindow(Window window)
        {
            lock (_myWindows)
            {
                _myWindows.Remove(window);
            }
        }

        /// <summary>
        /// Walks the list backwards so the remaining indices stay valid if closing a window removes
        /// it through RemoveWindow. On the same thread the lock is reentrant, so such a removal
        /// does not block.
        /// </summary>
        public void CloseWindows()
        {
            lock (_myWindows)
            {
                for (int i = _myWindows.Count - 1; i >= 0; i--)
                {
                    Window window = _myWindows[i];
                    window.Close();
                }
            }
        }

        /// <summary>
        /// Returns the first registered window of the series list type. If none is registered, a
        /// new one bound to this model is constructed and returned.
        /// </summary>
        public FrmVSeriesList GetVSeriesListWindow()
        {
            lock (_myWindows)
            {
                foreach (Window window in _myWindows)
                {
                    FrmVSeriesList frm = window as FrmVSeriesList;
                    if (frm != null) { return frm; }
                }
                return new FrmVSeriesList(this);
            }
        }
        /// <summary>
        /// GetVSeriesListWindow takes the same lock again on the same thread, and Monitor
        /// reentrancy lets it pass. Setting Visibility shows the window whether it was hidden or
        /// newly created.
        /// </summary>
        public void ShowVSeriesListWindow()
        {
            lock (_myWindows)
            {
                FrmVSeriesList frm = GetVSeriesListWindow();
                frm.Visibility = Visibility.Visible;
            }
        }

        public FrmVMediumList GetVMediumListWindow()
        {
            lock (_myWindows)
            {
                foreach (Window window in _myWindows)
                {
                    FrmVMediumList frm = window as FrmVMediumList;
                    if (frm != null) { return frm; }
                }
                return new FrmVMediumList(this);
            }
        }
        public void ShowVMediumListWindow()
        {
            lock (_myWindows)
            {
                FrmVMediumList frm = GetVMediumListWindow();
                frm.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Program list windows are matched on both filters together. A window is reused only when
        /// its series Guid and its medium Guid both equal the arguments, so series A with medium B
        /// and series A with medium C get separate windows. The titles are used only when a new
        /// window is built.
        /// </summary>
        public FrmVProgramList GetVProgramListWindow(Guid seriesGuid, string seriesTitle, Guid mediumGuid, string mediumTitle)
        {
            lock (_myWindows)
            {
                foreach (Window window in _myWindows)
                {
                    FrmVProgramList frm = window as FrmVProgramList;
                    if (frm != null && frm.Model.FilterBySeries == seriesGuid && frm.Model.FilterByMedium == mediumGuid) { return frm; }
                }
                return new FrmVProgramList(this, seriesGuid, seriesTitle, mediumGuid, mediumTitle);
            }
        }
        public void ShowVProgramListWindow(Guid seriesGuid, string seriesTitle, Guid mediumGuid, string mediumTitle)
        {
            lock (_myWindows)
            {
                FrmVProgramList frm = GetVProgramListWindow(seriesGuid, seriesTitle, mediumGuid, mediumTitle);
                frm.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Created on demand if the field is null. Every event accessor and notifier below locks on
        /// this one object.
        /// </summary>
        protected object EventLocker { get { if (_eventLocker == null) { _eventLocker = new object(); } return _eventLocker; } }

        /// <summary>
        /// The custom accessors change the subscriber list under EventLocker. Removing null clears
        /// every subscriber instead of being ignored.
        /// </summary>
        public event ManagerCore.ConnectedDelegate OnConnected { add { lock (EventLocker) { _onConnected += value; } } remove { lock (EventLocker) { if (value == null) { _onConnected = null; } else { _onConnected -= value; } } } }
        /// <summary>
        /// The handler is copied under the lock and invoked outside it. Subscribers can therefore
        /// add or remove handlers during the call without deadlock, and without changing who
        /// receives this notification. A null server address is dropped.
        /// </summary>
        protected virtual void NotifyOnConnected(DRADEREXServerAddress serverAddress) { if (serverAddress == null) { return; } ManagerCore.ConnectedDelegate handler; lock (EventLocker) { handler = _onConnected; } if (handler != null) { handler(serverAddress); } }

        public event ManagerCore.DisconnectedDelegate OnDisconnected { add { lock (EventLocker) { _onDisconnected += value; } } remove { lock (EventLocker) { if (value == null) { _onDisconnected = null; } else { _onDisconnected -= value; } } } }
        /// <summary>
        /// The disconnect notification carries no payload, so there is nothing to guard against
        /// null.
        /// </summary>
        protected virtual void NotifyOnDisconnected() { ManagerCore.DisconnectedDelegate handler; lock (EventLocker) { handler = _onDisconnected; } if (handler != null) { handler(); } }


        public event ManagerCore.SNEBSEventDelegate OnSNEBSEvent { add { lock (EventLocker) { _onSNEBSEvent += value; } } remove { lock (EventLocker) { if (value == null) { _onSNEBSEvent = null; } else { _onSNEBSEvent -= value; } } } }
        /// <summary>
        /// A null message is not passed on, matching HandleOnSNEBSEvent, which also ignores one.
        /// </summary>
        protected virtual void NotifyOnSNEBSEvent(SNEBSMessage message, Guid bodyGuid) { if (message == null) { return; } ManagerCore.SNEBSEventDelegate handler; lock (EventLocker) { handler = _onSNEBSEvent; } if (handler != null) { handler(message, bodyGuid); } }

        public event CoverArtCache.CoverArtAvailableDelegate OnCoverArtAvailable { add { lock (EventLocker) { _onCoverArtAvailable += value; } } remove { lock (EventLocker) { if (value == null) { _onCoverArtAvailable = null; } else { _onCoverArtAvailable -= value; } } } }
        /// <summary>
        /// The cover-art arguments are passed through without checks, so null values reach
        /// subscribers as they came.
        /// </summary>
        protected virtual void NotifyOnCoverArtAvailable(object sender, string md5, MediaKind kind, int height, int width, FileInfo location) { CoverArtCache.CoverArtAvailableDelegate handler; lock (EventLocker) { handler = _onCoverArtAvailable; } if (handler != null) { handler(sender, md5, kind, height, width, location); } }

        /// <summary>
        /// Raised from the fetch completion in HandleOnSNEBSEvent with the item just fetched;
        /// NotifyOnVSeriesEdited also drops null.
        /// </summary>
        public delegate void VSeriesEditedDelegate(VSeries series);
        public event VSeriesEditedDelegate OnVSeriesEdited { add { lock (EventLocker) { _onVSeriesEdited += value; } } remove { lock (EventLocker) { if (value == null) { _onVSeriesEdited = null; } else { _onVSeriesEdited -= value; } } } }
        protected virtual void NotifyOnVSeriesEdited(VSeries series) { if (series == null) { return; } VSeriesEditedDelegate handler; lock (EventLocker) { handler = _onVSeriesEdited; } if (handler != null) { handler(series); } }

        public delegate void VProgramEditedDelegate(VProgram program);
        public event VProgramEditedDelegate OnVProgramEdited { add { lock (EventLocker) { _onVProgramEdited += value; } } remove { lock (EventLocker) { if (value == null) { _onVProgramEdited = null; } else { _onVProgramEdited -= value; } } } }
        protected virtual void NotifyOnVProgramEdited(VProgram program) { if (program == null) { return; } VProgramEditedDelegate handler; lock (EventLocker) { handler = _onVProgramEdited; } if (handler != null) { handler(program); } }

        public delegate void VMediumEditedDelegate(VMedium medium);
        public event VMediumEditedDelegate OnVMediumEdited { add { lock (EventLocker) { _onVMediumEdited += value; } } remove { lock (EventLocker) { if (value == null) { _onVMediumEdited = null; } else { _onVMediumEdited -= value; } } } }
        protected virtual void NotifyOnVMediumEdited(VMedium medium) { if (medium == null) { return; } VMediumEditedDelegate handler; lock (EventLocker) { handler = _onVMediumEdited; } if (handler != null) { handler(medium); } }

        public delegate void VSeriesDeletedDelegate(Guid guid);
        public event VSeriesDeletedDelegate OnVSeriesDeleted { add { lock (EventLocker) { _onVSeriesDeleted += value; } } remove { lock (EventLocker) { if (value == null) { _onVSeriesDeleted = null; } else { _onVSeriesDeleted -= value; } } } }
        /// <summary>
        /// Deletion notifications pass on the Guid from the server message without any check, since
        /// a Guid cannot be null.
        /// </summary>
        protected virtual void NotifyOnVSeriesDeleted(Guid guid) { VSeriesDeletedDelegate handler; lock (EventLocker) { handler = _onVSeriesDeleted; } if (handler != null) { handler(guid); } }

        public delegate void VProgramDeletedDelegate(Guid guid);
        public event VProgramDeletedDelegate OnVProgramDeleted { add { lock (EventLocker) { _onVProgramDeleted += value; } } remove { lock (EventLocker) { if (value == null) { _onVProgramDeleted = null; } else { _onVProgramDeleted -= value; } } } }
        protected virtual void NotifyOnVProgramDeleted(Guid guid) { VProgramDeletedDelegate handler; lock (EventLocker) { handler = _onVProgramDeleted; } if (handler != null) { handler(guid); } }

        public delegate void VMediumDeletedDelegate(Guid guid);
        public event VMediumDeletedDelegate OnVMediumDeleted { add { lock (EventLocker) { _onVMediumDeleted += value; } } remove { lock (EventLocker) { if (value == null) { _onVMediumDeleted = null; } else { _onVMediumDeleted -= value; } } } }
        protected virtual void NotifyOnVMediumDeleted(Guid guid) { VMediumDeletedDelegate handler; lock (EventLocker) { handler = _onVMediumDeleted; } if (handler != null) { handler(guid); } }

        #endregion
    }
}
