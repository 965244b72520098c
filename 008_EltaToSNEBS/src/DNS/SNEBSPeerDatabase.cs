/*
 * Keeps a live table of peers keyed by software serial number plus service ID, and a history table
 * that only grows, and raises join, update and leave events as entries change. AddUpdate validates
 * a record, then inserts, replaces or just refreshes the live entry under a lock on the live
 * dictionary. It then mirrors the record into history under a separate lock, and only after both
 * locks are released fires OnJoin for a new key or OnUpdate for a known one. Delete and Clear
 * touch only the live table, so FindNiceName still answers for peers that have left. The Find
 * methods lock the live table and return new SNEBSPeer objects built from the stored ones.
 */
using System;
using System.Collections.Generic;

using Alvotor.Logging;


namespace EltaTo.SNEBS.DNS
{
	/// <summary>
	/// Structure defining a database of SNEBS peer records with their delegates.
	/// </summary>
	public class SNEBSPeerDatabase : ILookup
	{
		/// <summary>
		/// OnJoin event for the DNS Database
		/// </summary>
		public event JoinDelegate OnJoin
		{
			add
			{
				lock (_eventLocker)
				{
					// Handlers are combined under _eventLocker, so a concurrent subscribe and
					// notify always see a whole delegate list.
					_onJoin += value;
				}
			}
			remove
			{
				lock (_eventLocker)
				{
					// Removing null is treated as a request to drop every OnJoin handler at once,
					// not as a no-op.
					if (value == null)
					{
						_onJoin = null;
					}
					else
					{
						_onJoin -= value;
					}
				}
			}
		}
		protected JoinDelegate _onJoin;	// Don't need a lock as we use the lock in the event OnJoin
		protected virtual void NotifyOnJoin(SNEBSPeer record)
		{
			JoinDelegate temp;
			// The delegate is read under the lock and invoked outside it. A handler can therefore
			// subscribe or unsubscribe without blocking on _eventLocker, and a concurrent removal
			// cannot null the reference between the check and the call.
			lock (_eventLocker)
			{
				temp = _onJoin;
			}

			if (temp != null)
			{
				// Handlers receive a new SNEBSPeer built from the record, not the dictionary entry
				// itself.
				temp(new SNEBSPeer(record));
			}
		}


		/// <summary>
		/// OnUpdate event for the DNS Database
		/// </summary>
		public event UpdateDelegate OnUpdate
		{
			add
			{
				lock (_eventLocker)
				{
					_onUpdate += value;
				}
			}
			remove
			{
				lock (_eventLocker)
				{
					// As with OnJoin, removing null clears every update handler.
					if (value == null)
					{
						_onUpdate = null;
					}
					else
					{
						_onUpdate -= value;
					}
				}
			}
		}
		protected UpdateDelegate _onUpdate;	// Don't need a lock as we use the lock in the event OnUpdate
		protected virtual void NotifyOnUpdate(SNEBSPeer record)
		{
			UpdateDelegate temp;
			// Uses the same read-then-invoke pattern as NotifyOnJoin, so handlers run without
			// _eventLocker held.
			lock (_eventLocker)
			{
				temp = _onUpdate;
			}

			if (temp != null)
			{
				temp(new SNEBSPeer(record));
			}
		}


		/// <summary>
		/// OnLeave event for the DNS Database
		/// </summary>
		public event LeaveDelegate OnLeave
		{
			add
			{
				lock (_eventLocker)
				{
					_onLeave += value;
				}
			}
			remove
			{
				lock (_eventLocker)
				{
					// As with OnJoin, removing null clears every leave handler.
					if (value == null)
					{
						_onLeave = null;
					}
					else
					{
						_onLeave -= value;
					}
				}
			}
		}
		protected LeaveDelegate _onLeave;	// Don't need a lock as we use the lock in the event OnLeave
		protected virtual void NotifyOnLeave(SNEBSPeer record)
		{
			LeaveDelegate temp;
			lock (_eventLocker)
			{
				temp = _onLeave;
			}

			if (temp != null)
			{
				temp(new SNEBSPeer(record));
			}
		}


		#region Private Members

		/// <summary>
		/// Collection of unique SNEBS peer records in the database.
		/// </summary>
		private Dictionary<string, SNEBSPeer> _records = new Dictionary<string, SNEBSPeer>();

		/// <summary>
		/// Historical collection of unique SNEBS peer records that were in the database at one time or another.
		/// </summary>
		private Dictionary<string, SNEBSPeer> _historicalRecords = new Dictionary<string, SNEBSPeer>();

		/// <summary>
		/// Lock for thread-safe event handling.
		/// </summary>
		protected object _eventLocker = new object();

		/// <summary>
		/// Log Message Source definition.
		/// </summary>
		private LogMessageSource _logSource = new LogMessageSource("SNEBS", "DNS Database");

		/// <summary>
		/// Filter verbosity.
		/// </summary>
		public LogLevel _logFilter = LogLevel.Debug;


		/// <summary>
		/// Base time in ticks for a record to be too old to replace an existing one,
		/// despite valid new record.
		/// </summary>
		private static int DELAY_UPDATEDNSRECORD = 9000;


		/// <summary>
		/// The source of all log messages sent by this class.
		/// </summary>
		public LogMessageSource LogSource
		{
			get { return _logSource; }
			set { _logSource = value; }
		}


		/// <summary>
		/// The verbosity filter of log messages.
		/// </summary>
		public LogLevel LogFilter
		{
			get { return _logFilter; }
			set { _logFilter = value; }
		}


		protected void Log(string message, LogLevel level = LogLevel.Normal)
		{
			// Messages whose level sorts below the filter in LogLevel's numeric order are dropped,
			// so raising LogFilter silences every lower level.
			if (level < _logFilter)
			{
				return;
			}

			Logger.GetInstance().Log(new LogMessage(_logSource, message, level));
		}

		#endregion
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SNEBSPeerDatabase() : base()
		{

		}
		
		
		#region Insert, Update, Delete Methods

		/// <summary>
		/// Insert the Record.
		/// </summary>
		/// <param name="record">Record to insert.</param>
		/// <returns>true if new record or updated record; false if record failed to validate.</returns>
		public bool AddUpdate(SNEBSPeer record)
		{
			// Null records and records failing IsValid are rejected before any lock is taken, and
			// no event is raised for them.
			if (record == null)
			{
				return false;
			}

			if (record.IsValid() == false)
			{
				return false;
			}

			// Primary Database
			bool newRecord = true;
			// newRecord decides which event fires. updatedRecord decides the return value when the
			// key is already known.
			bool updatedRecord = false;
			lock (_records)
			{
				SNEBSPeer existingRecord = null;

				if (_records.TryGetValue(record.Key, out existingRecord))
				{
					// software components, service entities might change their port numbering as time goes by
					newRecord = false;
					if (SNEBSPeer.IsDifferent(record, existingRecord) == true)
					{
						string updateReason = "";

						// Record has changed if the older is not too old compared to the base delay.
						DateTime lastActivity = existingRecord.LastActivity;
						// Ticks are 100 ns each, so the 9000-tick DELAY_UPDATEDNSRECORD means the
						// stored entry must have been last active more than 0.9 ms ago for any
						// differing record to replace it. Inside that window, only changes beyond
						// the IP address get through.
						if (lastActivity.Ticks + DELAY_UPDATEDNSRECORD < (DateTime.Now).Ticks)
						{		// If Record change occurred after base delay. Allow update...
							// Removes the old entry, then adds a new SNEBSPeer built from the
							// incoming record. It reassigns record so that the history step and
							// the events below use that new object.
							_records.Remove(existingRecord.Key);
							record = new SNEBSPeer(record);
							_records.Add(record.Key, record);

							updatedRecord = true;
							updateReason = "(Record is old)";
						}
						else
						{	// If older record is different by more than the IPAddress we still update it.
							// Inside the window, a change that touches only the IP address is
							// ignored: the older entry is kept and updatedRecord stays false.
							if (SNEBSPeer.IsDifferent_OnlyIPAddress(record, existingRecord) == false)
							{	// Update of more than the IP Address...
								_records.Remove(existingRecord.Key);
								record = new SNEBSPeer(record);
								_records.Add(record.Key, record);

								updatedRecord = true;
								updateReason = "(Record has changes other than IP Address)";
							}
						}
						
						if (updatedRecord == true)
						{
							Log("Updated record : " + record + updateReason, LogLevel.Normal);
						}
						else
						{
							Log("Record NOT updated : " + record, LogLevel.Normal);
						}
					}
					else
					{	// Records same, save only to update time...
						// An identical record only stamps LastActivity on the stored entry, which
						// keeps it out of FindOldPeers. The method then returns false, but
						// OnUpdate still fires.
						existingRecord.LastActivity = DateTime.Now;

						Log("Refreshed record : " + record, LogLevel.Normal);
					}
				}
				else
				{
					// A new key stores the caller's own record object, so the table and the caller
					// share that instance.
					_records.Add(record.Key, record);

					Log("Added record : " + record, LogLevel.Normal);
				}
			}
			
			// History Database
			lock (_historicalRecords)
			{
				SNEBSPeer historicalRecord_ = null;

				// History receives the same record whether or not the live entry changed, and the
				// stored entry is replaced when SNEBSPeer.IsDifferent reports a change. Entries
				// here are never removed by Delete or Clear.
				if (_historicalRecords.TryGetValue(record.Key, out historicalRecord_))
				{
					// Record exist...
					if (SNEBSPeer.IsDifferent(record, historicalRecord_))
					{	// Record changed update.
						_historicalRecords.Remove(historicalRecord_.Key);
						record = new SNEBSPeer(record);
						_historicalRecords.Add(record.Key, record);
					}
				}
				else
				{
					// Record does not exist... Insert it.
					_historicalRecords.Add(record.Key, record);
				}
			}
			
			// Notifications of change...
			if (newRecord)
			{
				// Events fire after both locks are released. A known key always raises OnUpdate,
				// even when the change was rejected or was only a refresh.
				NotifyOnJoin(record);
			}
			else
			{
				NotifyOnUpdate(record);
			}
			
			// true if new record or updated record; false if record failed to validate.
			if (newRecord)
			{
				// Returns true for a new key. For a known key only a real replacement returns
				// true, so a refresh or a rejected change returns false.
				return true;
			}

			return updatedRecord;
		}


		/// <summary>
		/// Delete a Record.
		/// <para>Record is generated with Software Component Serial Number and Service Entity ID.</para>
		/// <para>CreateKey(swSerialNo, svcID).</para>
		/// </summary>
		/// <param name="record">Record to delete.</param>
		public void Delete(SNEBSPeer record)
		{
			if (record == null)
			{
				return;
			}

			SNEBSPeer recordToRemove = null;
			lock (_records)
			{
				// Only the live table is touched; the history entry stays for FindNiceName.
				// OnLeave fires only if an entry existed, and it fires outside the lock.
				_records.TryGetValue(record.Key, out recordToRemove);
				_records.Remove(record.Key);
			}

			if (recordToRemove != null)
			{
				Log("Removed record : " + recordToRemove.Key, LogLevel.Normal);
				NotifyOnLeave(recordToRemove);
			}
		}


		/// <summary>
		/// Clear all the records in the database.
		/// </summary>
		public void Clear()
		{
			List<SNEBSPeer> removedRecords;
			lock (_records)
			{
				// The entries are copied and the dictionary is emptied under the lock. OnLeave is
				// raised for each copied entry after the lock is released.
				removedRecords = new List<SNEBSPeer>(_records.Values);

				_records.Clear();
			}

			foreach (SNEBSPeer record in removedRecords)
			{
				NotifyOnLeave(record);
			}

			Log("Removed all records", LogLevel.Normal);
		}

		#endregion


		#region Find Methods	(usually looking for Peers we want to connect to)

		/// <summary>
		/// Find a SNEBSPeer in the database.
		/// <para>Note: This is meant to be found a single Peer per SW Serial No, do not use in case of multiple Peer with the same SW Serial No.</para>
		/// </summary>
		/// <param name="swSerialNo">Software Component Serial Number.</param>
		/// <returns>A copy of the first SNEBSPeer found or null.</returns>
		public SNEBSPeer FindPeer(string swSerialNo)
		{
			if (string.IsNullOrEmpty(swSerialNo))
			{
				return null;
			}

			lock (_records)
			{
				// This is a linear scan over a dictionary whose order is unspecified. With several
				// services under one serial number, which one is returned is not defined.
				foreach (string key in _records.Keys)
				{
					SNEBSPeer record = null;
					if (_records.TryGetValue(key, out record) == false)
					{
						continue;
					}

					if (record.IsSwSerialNoSameAs(swSerialNo) == true)
					{
						return new SNEBSPeer(record);
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Find a SNEBSPeer in the database.
		/// </summary>
		/// <param name="swSerialNo">Software Component Serial Number.</param>
		/// <param name="svcID">Service Entity ID.</param>
		/// <returns>A copy of the SNEBSPeer found or null.</returns>
		public SNEBSPeer FindPeer(string swSerialNo, string svcID)
		{
			string key = null;

			try
			{
				// CreateKey throws on a null argument, and that is turned into a null result. The
				// key is trimmed and upper-cased, so " s1 " and "S1" find the same entry.
				key = SNEBSPeerCore.CreateKey(swSerialNo, svcID);
			}
			catch (Exception)
			{
				return null;
			}

			lock (_records)
			{
				SNEBSPeer record = null;
				if (_records.TryGetValue(key, out record) == true)
				{
					return new SNEBSPeer(record);
				}
			}

			return null;
		}


		/// <summary>
		/// Find SNEBSPeer(s) in the database.
		/// </summary>
		/// <param name="svcID">Service ID.</param>
		/// <returns>Collection of all the SNEBSPeer found.</returns>
		public List<SNEBSPeer> FindPeers(string svcID)
		{
			// A null or empty svcID returns null, while a valid ID with no matches returns an
			// empty list, so callers must handle both.
			if (string.IsNullOrEmpty(svcID))
			{
				return null;
			}

			
			List<SNEBSPeer> foundRecords = new List<SNEBSPeer>();

			// Search...
			lock (_records)
			{
				foreach (string key in _records.Keys)
				{
					SNEBSPeer record = null;
					if (_records.TryGetValue(key, out record) == false)
					{
						continue;
					}

					// The match ignores letter case and surrounding spaces in svcID.
					if (record.IsSvcIDSameAs(svcID) == true)
					{
						foundRecords.Add(new SNEBSPeer(record));
					}
				}
			}

			return foundRecords;
		}


		/// <summary>
		/// Provide list of all SNEBSPeer(s) found in the database.
		/// </summary>
		/// <returns>List of all SNEBSPeer(s) (could be empty).</returns>
		public List<SNEBSPeer> ListAllPeers()
		{
			List<SNEBSPeer> foundRecords;
			lock (_records)
			{
				// Each entry is rebuilt as a new SNEBSPeer while the lock is held, so later table
				// changes do not alter which peers the returned list holds.
				foundRecords = new List<SNEBSPeer>();
				foreach (SNEBSPeer record in _records.Values)
				{
					foundRecords.Add(new SNEBSPeer(record));
				}
			}

			return foundRecords;
		}


		/// <summary>
		/// Find SNEBS Peers in the database.
		/// </summary>
		/// <param name="lastActivityOlderThan">Looking for records whose last activity is older than this.</param>
		/// <returns>Collection of all the SNEBSPeer found.</returns>
		public List<SNEBSPeer> FindOldPeers(TimeSpan lastActivityOlderThan)
		{
			List<SNEBSPeer> foundRecords = new List<SNEBSPeer>();
			
			// Search...
			lock (_records)
			{
				foreach (string key in _records.Keys)
				{
					SNEBSPeer record = null;
					if (_records.TryGetValue(key, out record) == true)
					{
						// A record qualifies when LastActivity plus the span is still before now.
						// With a 30 s span, an entry last active 40 s ago is returned and one
						// active 20 s ago is not; every AddUpdate refresh resets this clock.
						if (record.LastActivity.AddSeconds(lastActivityOlderThan.TotalSeconds) < DateTime.Now)
						{
							foundRecords.Add(new SNEBSPeer(record));
						}
					}
				}
			}

			return foundRecords;
		}

		#endregion


		#region Helper method
			
		/// <summary>
		/// Find the NiceName in the database given SwSerialNo and svcID.
		/// </summary>
		public string FindNiceName(string swSerialNo, string svcID)
		{
			string key = null;

			try
			{
				key = SNEBSPeerCore.CreateKey(swSerialNo, svcID);
			}
			catch (Exception)
			{
				// Null for either argument, or no history entry, gives an empty string rather than
				// null.
				return "";
			}

			lock (_historicalRecords)
			{
				SNEBSPeer record = null;
				if (_historicalRecords.TryGetValue(key, out record) == true)
				{
					// Reads the history table, so a peer removed by Delete or Clear still yields
					// its name.
					return record.NiceName;
				}
			}

			return "";
		}

		#endregion
	}
}
