/*
 * Keeps an observable list of video items of one kind (series, program or medium) in step with the
 * manager model and its core. FetchItems clears the list and starts a list agent with the current
 * filter and sort settings. The agent's progress callbacks append batches to Items, and its
 * completion callback raises OnFetchComplete and then reapplies the selection captured at the
 * start through OnNeedSelection. Edits and deletes run through edit agents and, on success, ask
 * the core to simulate the matching SNEBS event. Handlers chosen in the constructor by the type
 * argument replace, remove or refetch items and raise the item events. Every change this class
 * makes to Items happens under a lock on Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.List;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Editor;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.Media.Video;
using EltaTo.Media.Generic;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.SNEBS;

namespace EltaTo.DRADEREX.MediaManager.Components
{
	/// <summary>
	/// T decides which ManagerModel edit events are handled and which SNEBS add and remove messages
	/// count. The typeof checks recognise only VSeries, VProgram and VMedium, so any other T gets
	/// only the refetches triggered by storage messages.
	/// </summary>
	public class VideoListModel<T> : IDisposable where T : MediaItem
	{
		// ====================================================================================================
		#region Construction

		public VideoListModel(ManagerModel mgrmodel)
		{
			// A null model throws at once, since every later step reaches the core and its events
			// through MgrModel.
			if (mgrmodel == null)
				throw new ArgumentNullException("mgrmodel");

			MgrModel = mgrmodel;

			// The handler delegate is kept in a field so Dispose can detach exactly what was
			// attached here.
			_handleSNEBSMessage = Core_OnSNEBSEvent;
			MgrModel.OnSNEBSEvent += _handleSNEBSMessage;

			if (typeof(T) == typeof(VSeries))
			{
				_handleVSeriesEdited = MgrModel_OnVSeriesEdited;
				MgrModel.OnVSeriesEdited += _handleVSeriesEdited;
			}

			// A program list also listens to series and medium edits, because those handlers
			// refetch when the edited series or medium is the one named in FilterBySeries or
			// FilterByMedium.
			if (typeof(T) == typeof(VProgram))
			{
				_handleVSeriesEdited = MgrModel_OnVSeriesEdited;
				MgrModel.OnVSeriesEdited += _handleVSeriesEdited;
				_handleVProgramEdited = MgrModel_OnVProgramEdited;
				MgrModel.OnVProgramEdited += _handleVProgramEdited;
				_handleVMediumEdited = MgrModel_OnVMediumEdited;
				MgrModel.OnVMediumEdited += _handleVMediumEdited;
			}

			if (typeof(T) == typeof(VMedium))
			{
				_handleVMediumEdited = MgrModel_OnVMediumEdited;
				MgrModel.OnVMediumEdited += _handleVMediumEdited;
			}
		}

		/// <summary>
		/// Detaches the SNEBS handler unconditionally and each edit handler only if the constructor
		/// attached it; a null handler field means this T never subscribed to that event.
		/// </summary>
		public virtual void Dispose()
		{
			MgrModel.OnSNEBSEvent -= _handleSNEBSMessage;

			if (_handleVSeriesEdited != null)
				MgrModel.OnVSeriesEdited -= _handleVSeriesEdited;
			if (_handleVProgramEdited != null)
				MgrModel.OnVProgramEdited -= _handleVProgramEdited;
			if (_handleVMediumEdited != null)
				MgrModel.OnVMediumEdited -= _handleVMediumEdited;
		}
		#endregion

		// ====================================================================================================
		#region Properties

		public ManagerModel MgrModel { get; private set; }

		/// <summary>
		/// The collection instance is never replaced in this class, so the view can bind to it
		/// once, and the same object serves as the lock for all list changes.
		/// </summary>
		public ObservableCollection<T> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Passed as the second argument of GetAgent_VideoList when the next fetch starts.
		/// </summary>
		public bool All
		{
			get { return _all; }
			set { _all = value; }
		}

		/// <summary>
		/// Setting a filter or sort property does nothing by itself; the values reach the agent
		/// only when FetchItems next calls Start.
		/// </summary>
		public string FilterCategory
		{
			get { return _filterCategory; }
			set { _filterCategory = value; }
		}

		public string FilterGenre
		{
			get { return _filterGenre; }
			set { _filterGenre = value; }
		}

		public Participation[] FilterParticipation
		{
			get { return _filterParticipation; }
			set { _filterParticipation = value; }
		}

		public string[] FilterSearchTerms
		{
			get { return _filterSearchTerms; }
			set { _filterSearchTerms = value; }
		}

		/// <summary>
		/// Besides going to the agent, this Guid is compared with edited media so that a list
		/// filtered to that medium refetches.
		/// </summary>
		public Guid FilterByMedium
		{
			get { return _filterByMedium; }
			set { _filterByMedium = value; }
		}

		/// <summary>
		/// Besides going to the agent, this Guid is compared with edited series so that a list
		/// filtered to that series refetches.
		/// </summary>
		public Guid FilterBySeries
		{
			get { return _filterBySeries; }
			set { _filterBySeries = value; }
		}

		public string SortByField
		{
			get { return _sortByField; }
			set { _sortByField = value; }
		}

		public bool SortAscending
		{
			get { return _sortAscending; }
			set { _sortAscending = value; }
		}
		#endregion

		// ====================================================================================================
		#region Events

		//
		// Common Event plumbing...
		//
		protected object EventLocker
		{
			// Falls back to creating the lock object if the field is null; the field initializer
			// normally sets it, so every event accessor shares one lock.
			get
			{
				// A little double-safe logic check...  Use the _eventLocker field...
				if (_eventLocker == null)
					_eventLocker = new object();
				return _eventLocker;
			}
		}
		//
		// OnNeedSelection event...
		//
		public delegate void NeedSelectionDelegate(ref List<Guid> selectedItemGuids);
		/// <summary>
		/// Handlers fill the ref list with the Guids currently selected, and the model hands that
		/// list back through OnApplySelection after the list changes. Removing null clears every
		/// handler, as with each event here.
		/// </summary>
		public event NeedSelectionDelegate OnNeedSelection
		{
			add { lock (EventLocker) { _onNeedSelection += value; } }
			remove { lock (EventLocker) { if (value == null) _onNeedSelection = null; else _onNeedSelection -= value; } }
		}
		/// <summary>
		/// Copies the delegate under the lock and invokes it outside, so handlers run without the
		/// lock held and a concurrent remove can't null the field between the check and the call.
		/// Since all handlers share the ref argument, the caller ends up with whatever list the
		/// last handler assigned.
		/// </summary>
		protected virtual void NotifyOnNeedSelection(ref List<Guid> selectedItemGuids)
		{
			NeedSelectionDelegate onEvent;
			lock (EventLocker) { onEvent = _onNeedSelection; }
			if (onEvent != null)
				onEvent(ref selectedItemGuids);
		}
		//
		// OnApplySelection event...
		//
		public delegate void ApplySelectionDelegate(List<Guid> selectedItemGuids);
		/// <summary>
		/// Receives the Guid list captured before a fetch or edit so the view can reselect it; the
		/// list can be null when the agent's Context holds no List&lt;Guid&gt;.
		/// </summary>
		public event ApplySelectionDelegate OnApplySelection
		{
			add { lock (EventLocker) { _onApplySelection += value; } }
			remove { lock (EventLocker) { if (value == null) _onApplySelection = null; else _onApplySelection -= value; } }
		}
		protected virtual void NotifyOnApplySelection(List<Guid> selectedItemGuids)
		{
			ApplySelectionDelegate onEvent;
			lock (EventLocker) { onEvent = _onApplySelection; }
			if (onEvent != null)
				onEvent(selectedItemGuids);
		}
		//
		// OnFetchProgress event...
		//
		public delegate void FetchProgressDelegate(int percent, int count, int total);
		/// <summary>
		/// percent and total come from the agent; count is Items.Count after the batch has been
		/// added.
		/// </summary>
		public event FetchProgressDelegate OnFetchProgress
		{
			add { lock (EventLocker) { _onFetchProgress += value; } }
			remove { lock (EventLocker) { if (value == null) _onFetchProgress = null; else _onFetchProgress -= value; } }
		}
		protected virtual void NotifyOnFetchProgress(int percent, int count, int total)
		{
			FetchProgressDelegate onEvent;
			lock (EventLocker) { onEvent = _onFetchProgress; }
			if (onEvent != null)
				onEvent(percent, count, total);
		}
		//
		// OnFetchComplete event...
		//
		public delegate void FetchCompleteDelegate();
		/// <summary>
		/// Raised from agent_OnComplete before the stored selection is reapplied.
		/// </summary>
		public event FetchCompleteDelegate OnFetchComplete
		{
			add { lock (EventLocker) { _onFetchComplete += value; } }
			remove { lock (EventLocker) { if (value == null) _onFetchComplete = null; else _onFetchComplete -= value; } }
		}
		protected virtual void NotifyOnFetchComplete()
		{
			FetchCompleteDelegate onEvent;
			lock (EventLocker) { onEvent = _onFetchComplete; }
			if (onEvent != null)
				onEvent();
		}
		//
		// OnItemAdded event...
		//
		public delegate void ItemAddedDelegate();
		/// <summary>
		/// Raised straight after FetchItems has cleared Items and started the agent, so the list
		/// may still be filling when handlers run.
		/// </summary>
		public event ItemAddedDelegate OnItemAdded
		{
			add { lock (EventLocker) { _onItemAdded += value; } }
			remove { lock (EventLocker) { if (value == null) _onItemAdded = null; else _onItemAdded -= value; } }
		}
		protected virtual void NotifyOnItemAdded()
		{
			ItemAddedDelegate onEvent;
			lock (EventLocker) { onEvent = _onItemAdded; }
			if (onEvent != null)
				onEvent();
		}
		//
		// OnItemEdited event...
		//
		public delegate void ItemEditedDelegate(T item);
		/// <summary>
		/// Raised only when T matches the edited type, after the matching list entry has been
		/// replaced.
		/// </summary>
		public event ItemEditedDelegate OnItemEdited
		{
			add { lock (EventLocker) { _onItemEdited += value; } }
			remove { lock (EventLocker) { if (value == null) _onItemEdited = null; else _onItemEdited -= value; } }
		}
		protected virtual void NotifyOnItemEdited(T item)
		{
			ItemEditedDelegate onEvent;
			lock (EventLocker) { onEvent = _onItemEdited; }
			if (onEvent != null)
				onEvent(item);
		}
		//
		// OnItemDeleted event...
		//
		public delegate void ItemDeletedDelegate(T item);
		/// <summary>
		/// The item is default(T) when RemoveItem found no entry with the Guid.
		/// </summary>
		public event ItemDeletedDelegate OnItemDeleted
		{
			add { lock (EventLocker) { _onItemDeleted += value; } }
			remove { lock (EventLocker) { if (value == null) _onItemDeleted = null; else _onItemDeleted -= value; } }
		}
		protected virtual void NotifyOnItemDeleted(T item)
		{
			ItemDeletedDelegate onEvent;
			lock (EventLocker) { onEvent = _onItemDeleted; }
			if (onEvent != null)
				onEvent(item);
		}
		#endregion

		// ====================================================================================================
		#region Item CRUD

		public void FetchItems(List<Guid> selectedItemGuids = null)
		{
			// Cancelling first detaches and stops any recorded agent, so its handlers are off
			// before the list is cleared for the new fetch.
			CancelFetch();

			// Try to hold the selected items...
			if (selectedItemGuids == null)
				NotifyOnNeedSelection(ref selectedItemGuids);

			// CancelFetch has just cleared this flag, so this returns only if another call set it
			// after that point.
			if (_fetchInProgress)
				return;

			// The early returns below clear the flag again, directly or through CancelFetch; on
			// the normal path it stays set until agent_OnComplete or the next CancelFetch.
			_fetchInProgress = true;

			// Progress and completion callbacks also lock Items, so from another thread they wait
			// until the agent is recorded, the list cleared and Start called.
			lock (Items)
			{
				ListVideoAgent<T> fetcher = _agentFetchList as ListVideoAgent<T>;

				try
				{
					// A null agent means no fetch can start; the flag is reset so a later call can
					// try again, and Items keeps its old contents.
					fetcher = MgrModel.Core.GetAgent_VideoList<T>(100, _all);
					if (fetcher == null)
					{
						_fetchInProgress = false;
						return;
					}
				}
				catch
				{
					// Any exception while getting the agent is swallowed after CancelFetch resets
					// the state; Items has not been cleared yet, so the old contents stay visible.
					CancelFetch();
					return;
				}

				// Recorded so CancelFetch and agent_OnComplete can find this agent and release it.
				_agentFetchList = fetcher;

				// Hold the selected items so that we can reapply the selection when done...
				fetcher.Context = selectedItemGuids;

				// These handlers are detached again in CancelFetch.
				fetcher.OnProgress += agent_OnProgress;
				fetcher.OnComplete += agent_OnComplete;

				// Cleared before Start so progress batches append to an empty list.
				Items.Clear();
				// Filter and sort properties are read here, at start time; later changes need
				// another FetchItems.
				fetcher.Start(
					0, -1,
					FilterCategory, FilterGenre, FilterParticipation, FilterSearchTerms,
					FilterByMedium, Guid.Empty, FilterBySeries,
					AudienceRating.NotRated, null,
					SortByField, SortAscending, 0);
			}
		}

		/// <summary>
		/// Appends each batch and reports the running total; a null batch only reports progress.
		/// Example: batches of 25 and then 15 items with total 40 report counts 25 and then 40.
		/// </summary>
		void agent_OnProgress(object sender, int percent, List<T> items, int total)
		{
			int count = 0;

			lock (Items)
			{
				// Add items.  This will cause the View to hydrate itself...
				if (items != null)
					foreach (var item in items) Items.Add(item);

				// Established how many items to response... 
				count = Items.Count;
			}

			// Raised after the lock is released, so progress handlers don't run while Items is
			// locked.
			NotifyOnFetchProgress(percent, count, total);
		}

		/// <summary>
		/// Releases the recorded agent, clears the in-progress flag, raises OnFetchComplete and
		/// then reapplies the selection FetchItems stored in the agent's Context.
		/// </summary>
		void agent_OnComplete(object sender, List<T> items, int total, bool cancelled, Exception error, ListVideoAgent<T>.PostFetchSelection postFetchSelection)
		{
			lock (Items)
			{
				// Clean up the vAgent...
				var fetcher = _agentFetchList as ListVideoAgent<T>;
				if (fetcher != null)
				{
					fetcher.OnProgress -= null;
					fetcher.OnComplete -= null;
				}
				// With the field cleared, a later CancelFetch finds no agent to cancel.
				_agentFetchList = null;
			}

			_fetchInProgress = false;

			NotifyOnFetchComplete();

			// The selection is read from the sender, since _agentFetchList was just cleared; a
			// sender of another type ends the method without reapplying any selection.
			ListVideoAgent<T> agent = sender as ListVideoAgent<T>;
			if (agent == null)
				return;

			// This is the list FetchItems captured, or null if OnNeedSelection left it unset; null
			// is passed on as it is.
			List<Guid> selectedItemGuids = agent.Context as List<Guid>;

			NotifyOnApplySelection(selectedItemGuids);
		}

		/// <summary>
		/// Detaches this model's handlers from the recorded agent, then cancels the agent and
		/// resets the fetch state; with no agent recorded it only clears the flag.
		/// </summary>
		public void CancelFetch()
		{
			var fetcher = _agentFetchList as ListVideoAgent<T>;
			if (fetcher != null)
			{
				fetcher.OnProgress -= agent_OnProgress;
				fetcher.OnComplete -= agent_OnComplete;
			}

			if (_agentFetchList != null)
				_agentFetchList.Cancel();
			_agentFetchList = null;
			_fetchInProgress = false;
		}

		//
		// Item Delete...
		//
		public void DeleteItem(Guid guid)
		{
			// The list itself is not touched here; any exception from getting or starting the
			// agent is swallowed, and only a successful delete asks the core to simulate the
			// matching delete event.
			try
			{
				EditVideoAgent<T> agent = MgrModel.Core.GetAgent_EditVideo<T>();
				// The delete event is picked by T: any T other than VMedium or VProgram, VSeries
				// included, gets the series delete. Cancelled or failed deletes do nothing.
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					if (typeof(T) == typeof(VMedium)) MgrModel.Core.SimulateSNEBSEvent_DeleteMedium(guid);
					else if (typeof(T) == typeof(VProgram)) MgrModel.Core.SimulateSNEBSEvent_DeleteProgram(guid);
					else MgrModel.Core.SimulateSNEBSEvent_DeleteSeries(guid);
				};
				agent.StartDelete(guid);
			}
			catch
			{
			}
		}

		//
		// Edit Series...
		//
		public void EditSeries(Guid guid,
			string artmd5, Stream artStream, bool ownsArtStream,
			bool? allowDelete, bool? allowRefresh, long? vdbid,
			string title, string titleDisplay, string description, string descriptionSource)
		{
			// The selection is captured before the edit so it can be reapplied once the core
			// reports the change; with no selection handler attached it stays null and the edit is
			// never started.
			List<Guid> selectedItemGuids = null;
			NotifyOnNeedSelection(ref selectedItemGuids);
			if (selectedItemGuids == null)
				return; // Shouldn't happen

			try
			{
				EditVideoAgent<VSeries> agent = MgrModel.Core.GetAgent_EditVideo<VSeries>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					MgrModel.Core.SimulateSNEBSEvent_EditSeries(guid);

					// Reapply selection...
					NotifyOnApplySelection(selectedItemGuids);
				};

				// The agent edits a list of Guids, so the single series Guid is wrapped in one.
				List<Guid> guids = new List<Guid>();
				guids.Add(guid);
				agent.StartEdit(guids,
					artmd5, artStream, ownsArtStream,
					allowDelete, allowRefresh, vdbid,
					title, titleDisplay, description, descriptionSource);
			}
			catch
			{
			}
		}
		//
		// Edit Medium...
		//
		public void EditMedium(Guid guid,
			string artmd5, Stream artStream, bool ownsArtStream,
			bool? allowDelete, bool? allowRefresh, long? vdbid,
			string title, string titleDisplay,
			MediumKind? kind, string regionIDs, int? discNumber, string discSide, int? discCount)
		{
			// Same flow as EditSeries for one medium; the kind, region and disc values follow the
			// titles in the argument list.
			List<Guid> selectedItemGuids = null;
			NotifyOnNeedSelection(ref selectedItemGuids);
			if (selectedItemGuids == null)
				return;

			try
			{
				EditVideoAgent<VMedium> agent = MgrModel.Core.GetAgent_EditVideo<VMedium>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					MgrModel.Core.SimulateSNEBSEvent_EditMedium(guid);

					// Reapply selection...
					NotifyOnApplySelection(selectedItemGuids);
				};

				List<Guid> guids = new List<Guid>();
				guids.Add(guid);
				agent.StartEdit(guids,
					artmd5, artStream, ownsArtStream,
					allowDelete, allowRefresh, vdbid,
					title, titleDisplay,
					kind, regionIDs, discNumber, discSide, discCount);
			}
			catch
			{
			}
		}
		//
		// Edit Programs...
		//
		public void EditPrograms_CoverArt(List<Guid> guids, Stream artStream, bool ownsArtStream = true)
		{
			// Works on any number of programs at once and, unlike the single-item edits, neither
			// captures nor reapplies the selection.
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;
					// With no art stream, no program edit events are simulated even when the edit
					// succeeds.
					if (artStream == null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				// A null md5 is passed along with the stream; ownsArtStream defaults to true for
				// this method.
				agent.StartEdit(guids,
					null, artStream, ownsArtStream);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Each bulk program edit passes its one changed value in its own argument position, with
		/// null (or false for ownsArtStream) in the positions before it; the position alone decides
		/// which agent parameter receives the value.
		/// </summary>
		public void EditPrograms_Expires(List<Guid> guids, DateTime expires)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					expires);
			}
			catch
			{
			}
		}
		/// <summary>
		/// On success, one program edit event is simulated for each Guid in the list.
		/// </summary>
		public void EditPrograms_Visible(List<Guid> guids, bool visible)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, visible);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Differs from EditPrograms_DiscAspectRatio only in position: here the aspect ratio goes
		/// one argument later.
		/// </summary>
		public void EditPrograms_VideoAspectRatio(List<Guid> guids, AspectRatio aspectRatio)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, aspectRatio);
			}
			catch
			{
			}
		}
		public void EditPrograms_DiscAspectRatio(List<Guid> guids, AspectRatio aspectRatio)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					aspectRatio);
			}
			catch
			{
			}
		}
		/// <summary>
		/// EditPrograms_AudienceRatingUser uses the same argument list with the rating one position
		/// further on.
		/// </summary>
		public void EditPrograms_AudienceRating(List<Guid> guids, AudienceRating audienceRating)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					audienceRating);
			}
			catch
			{
			}
		}
		public void EditPrograms_AudienceRatingUser(List<Guid> guids, AudienceRating audienceRating)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, audienceRating);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The release date takes the position directly after the two audience ratings.
		/// </summary>
		public void EditPrograms_ReleaseDate(List<Guid> guids, ReleaseDate releaseDate)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					releaseDate);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The running time is passed as a plain int in the position after the release date.
		/// </summary>
		public void EditPrograms_RunningTime(List<Guid> guids, int runningTime)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					runningTime);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The season is a double and comes after two further null positions.
		/// </summary>
		public void EditPrograms_Season(List<Guid> guids, double season)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					season);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The episode takes the position directly after the season.
		/// </summary>
		public void EditPrograms_Episode(List<Guid> guids, double episode)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, episode);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The star rating follows the episode and one more null position.
		/// </summary>
		public void EditPrograms_StarRating(List<Guid> guids, int starRating)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, null,
					starRating);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The category list comes after a long run of null positions; passing the list replaces
		/// nothing in Items directly, only the simulated events do.
		/// </summary>
		public void EditPrograms_Categories(List<Guid> guids, List<CategoryInSomething> categories)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, null,
					null,
					null, null, null, null, null, null,
					null, null, null,
					null,
					categories);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The genre list takes the position after the categories.
		/// </summary>
		public void EditPrograms_Genres(List<Guid> guids, List<GenreInSomething> genres)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, null,
					null,
					null, null, null, null, null, null,
					null, null, null,
					null,
					null,
					genres);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The participant list takes the position after the genres.
		/// </summary>
		public void EditPrograms_Participants(List<Guid> guids, List<ParticipantInSomething> participants)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, null,
					null,
					null, null, null, null, null, null,
					null, null, null,
					null,
					null,
					null,
					participants);
			}
			catch
			{
			}
		}
		/// <summary>
		/// The series Guid takes the position after the participants and is passed as given,
		/// Guid.Empty included.
		/// </summary>
		public void EditPrograms_Series(List<Guid> guids, Guid seriesGuid)
		{
			try
			{
				EditVideoAgent<VProgram> agent = MgrModel.Core.GetAgent_EditVideo<VProgram>();
				agent.OnComplete += (cancelled, error, result) =>
				{
					if (cancelled) return;
					if (error != null) return;

					// Tell the MgrModel...
					foreach (var guid in guids)
						MgrModel.Core.SimulateSNEBSEvent_EditProgram(guid);
				};
				agent.StartEdit(guids,
					null, null, false,
					null, null, null, null,
					null,
					null, null, null,
					null, null,
					null, null,
					null,
					null, null,
					null, null,
					null,
					null, null, null, null, null, null,
					null, null, null,
					null,
					null,
					null,
					null,
					seriesGuid);
			}
			catch
			{
			}
		}
		#endregion

		// ====================================================================================================
		#region SNEBS message processing

		void MgrModel_OnVSeriesEdited(VSeries series)
		{
			// Find list item with same guid...
			lock (Items)
			{
				// Walks backwards through the list and replaces every entry whose Guid matches the
				// edited series in place, so its position is kept.
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					if (Items[i] == null)
						continue;

					T item = Items[i];
					Guid guid = item.Guid;

					// The cast through object is needed because the compiler won't convert VSeries
					// to the type parameter T directly.
					if (guid.Equals(series.Guid))
					{
						List<Guid> selectedItemGuids = null;
						NotifyOnNeedSelection(ref selectedItemGuids);
						// Returning here, still inside the lock, ends the whole handler, so
						// neither the refetch nor OnItemEdited happens when no selection is
						// available.
						if (selectedItemGuids == null)
							return;

						// Replace...  do not sort.
						Items[i] = (T)(object)series;

						// Reselect...
						NotifyOnApplySelection(selectedItemGuids);
					}
				}
			}

			//
			// If we're viewing VPrograms underneath the series being edited,
			// then we need to re-filter the items...
			//
			if (series.Guid.Equals(FilterBySeries))
				FetchItems();

			//
			// Someone may want to repaint the current series if it's being viewed...
			//
			if (typeof(T) == typeof(VSeries))
				NotifyOnItemEdited((T)(object)series);
		}

		/// <summary>
		/// Same replace-and-reselect loop as for series, but a program edit never triggers a
		/// refetch.
		/// </summary>
		void MgrModel_OnVProgramEdited(VProgram program)
		{
			// Find list item with same guid...
			lock (Items)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					if (Items[i] == null)
						continue;

					if (Items[i].Guid.Equals(program.Guid))
					{
						List<Guid> selectedItemGuids = null;
						NotifyOnNeedSelection(ref selectedItemGuids);
						// As in the series handler, a null selection ends the handler before
						// OnItemEdited.
						if (selectedItemGuids == null)
							return;

						// Replace...  do not sort.
						Items[i] = (T)(object)program;

						// Reselect...
						NotifyOnApplySelection(selectedItemGuids);
					}
				}
			}

			//
			// Someone may want to repaint the current Program if it's being viewed...
			//
			if (typeof(T) == typeof(VProgram))
				NotifyOnItemEdited((T)(object)program);
		}

		/// <summary>
		/// Mirrors the series handler, with FilterByMedium deciding whether the list is refetched.
		/// </summary>
		void MgrModel_OnVMediumEdited(VMedium medium)
		{
			// Find list item with same guid...
			lock (Items)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					if (Items[i] == null)
						continue;

					T item = Items[i];
					Guid guid = item.Guid;

					if (guid.Equals(medium.Guid))
					{
						List<Guid> selectedItemGuids = null;
						NotifyOnNeedSelection(ref selectedItemGuids);
						if (selectedItemGuids == null)
							return;

						// Replace...  do not sort.
						Items[i] = (T)(object)medium;

						// Reselect...
						NotifyOnApplySelection(selectedItemGuids);
					}
				}
			}

			//
			// If we're viewing VPrograms underneath the medium being edited,
			// then we need to re-filter the items...
			//
			if (medium.Guid.Equals(FilterByMedium))
				FetchItems();

			//
			// Someone may want to repaint the current medium if it's being viewed...
			//
			if (typeof(T) == typeof(VMedium))
				NotifyOnItemEdited((T)(object)medium);
		}

		/// <summary>
		/// Add and remove messages are handled only for the URIs matching T, compared ignoring
		/// case: an add refetches the whole list and raises OnItemAdded, while a remove drops
		/// entries by bodyGuid without refetching. Storage scan-complete and location-removed
		/// messages refetch the list for any T.
		/// </summary>
		private void Core_OnSNEBSEvent(SNEBSMessage message, Guid bodyGuid)
		{
			// A null message is ignored.
			if (message == null) return;

			// Series...
			if (typeof(T) == typeof(VSeries))
			{
				if (message.URI.Equals(SNEBSURI.VIDEO_SERIES_ADDED, StringComparison.OrdinalIgnoreCase))
				{
					// Adding...
					FetchItems();
					NotifyOnItemAdded();
				}
				else if (message.URI.Equals(SNEBSURI.VIDEO_SERIES_REMOVED, StringComparison.OrdinalIgnoreCase))
				{
					RemoveItem(bodyGuid);
				}
			}

			// Program...
			if (typeof(T) == typeof(VProgram))
			{
				if (message.URI.Equals(SNEBSURI.VIDEO_PROGRAM_ADDED, StringComparison.OrdinalIgnoreCase))
				{
					// Adding...
					FetchItems();
					NotifyOnItemAdded();
				}
				else if (message.URI.Equals(SNEBSURI.VIDEO_PROGRAM_REMOVED, StringComparison.OrdinalIgnoreCase))
				{
					RemoveItem(bodyGuid);
				}
			}

			// Medium...
			if (typeof(T) == typeof(VMedium))
			{
				if (message.URI.Equals(SNEBSURI.VIDEO_MEDIUM_ADDED, StringComparison.OrdinalIgnoreCase))
				{
					// Adding...
					FetchItems();
					NotifyOnItemAdded();
				}
				else if (message.URI.Equals(SNEBSURI.VIDEO_MEDIUM_REMOVED, StringComparison.OrdinalIgnoreCase))
				{
					RemoveItem(bodyGuid);
				}
			}

			//
			// Call FetchItems for everything...
			//
			if (message.URI.Equals(SNEBSURI.STORAGE_SCAN_COMPLETE, StringComparison.OrdinalIgnoreCase) ||
				message.URI.Equals(SNEBSURI.STORAGE_LOCATION_REMOVED, StringComparison.OrdinalIgnoreCase))
				FetchItems();
		}

		/// <summary>
		/// Every entry with the Guid is removed, and walking backwards keeps the remaining indexes
		/// valid after each RemoveAt; if several match, item ends up holding the one with the
		/// lowest index.
		/// </summary>
		void RemoveItem(Guid guid)
		{
			// An empty Guid is ignored, and no event is raised for it.
			if (guid.Equals(Guid.Empty))
				return;

			// OnItemDeleted fires even when nothing matched, and then it passes default(T).
			T item = default(T);

			// Find list item with same guid...
			lock (Items)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					if (Items[i] == null)
						continue;

					if (Items[i].Guid.Equals(guid))
					{
						item = Items[i];
						Items.RemoveAt(i);
					}
				}
			}

			// Notify...
			NotifyOnItemDeleted(item);
		}
		#endregion

		// ====================================================================================================
		#region fields & props
		//
		// DRADEREX Tool stuff...
		//
		ObservableCollection<T> _items = new ObservableCollection<T>();
		//
		// Filtering...
		//
		bool _all = false;
		/// <summary>
		/// Defaults passed to the agent until a filter property is set.
		/// </summary>
		string _filterCategory = "";
		string _filterGenre = "";
		Participation[] _filterParticipation = null;
		string[] _filterSearchTerms = null;
		Guid _filterByMedium = Guid.Empty;
		Guid _filterBySeries = Guid.Empty;
		//
		// Sorting...
		//
		string _sortByField = "";
		/// <summary>
		/// Sorting is ascending unless SortAscending is set to false.
		/// </summary>
		bool _sortAscending = true;

		//
		// Agents & State tracking..
		//
		protected ListVAgent _agentFetchList = null;
		/// <summary>
		/// volatile so each read sees the latest write, since the flag is set in FetchItems and
		/// cleared in agent callbacks and CancelFetch, which may run on other threads.
		/// </summary>
		volatile bool _fetchInProgress = false;
		//
		// Event support...
		//
		object _eventLocker = new Object();
		/// <summary>
		/// Backing fields for the custom event accessors; within this class they are read and
		/// written only under EventLocker.
		/// </summary>
		protected NeedSelectionDelegate _onNeedSelection = null;
		protected ApplySelectionDelegate _onApplySelection = null;
		protected FetchProgressDelegate _onFetchProgress = null;
		protected FetchCompleteDelegate _onFetchComplete = null;
		protected ItemAddedDelegate _onItemAdded = null;
		protected ItemEditedDelegate _onItemEdited = null;
		protected ItemDeletedDelegate _onItemDeleted = null;

		// -------------------------------------------------------------------------------
		//
		// SNEBS lifetimes...
		//
		ManagerModel.VSeriesEditedDelegate _handleVSeriesEdited = null;
		/// <summary>
		/// Null unless the constructor subscribed for this T; Dispose uses the null check to skip
		/// unsubscribing.
		/// </summary>
		ManagerModel.VProgramEditedDelegate _handleVProgramEdited = null;
		ManagerModel.VMediumEditedDelegate _handleVMediumEdited = null;
		/// <summary>
		/// Always set by the constructor, so Dispose detaches it without a null check.
		/// </summary>
		ManagerCore.SNEBSEventDelegate _handleSNEBSMessage = null;
		#endregion
	}
}
