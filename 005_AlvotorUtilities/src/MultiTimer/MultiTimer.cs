/*
 * Runs many timed tasks from one scheduler thread and hands each due task to the thread pool.
 * _tasks holds every registered task, and _tbd maps a due time in milliseconds of _stopwatch to
 * the task waiting for it; both are guarded by _locker. Start or Resume resets the stopwatch,
 * fills _tbd from _tasks and starts PerformTasks, which keeps moving due entries into a batch,
 * sorts it by priority and queues each task on the pool. ThreadPoolCallback then runs the
 * pre-perform hooks, the task and the post-perform hooks, and decides whether the task is
 * scheduled again. Tasks can only be added while the timer is running, so Start must come before
 * Add.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Text;

using Alvotor.Logging;

namespace Alvotor.Utilities.MultiTimer
{
	/// <summary>
	/// A simple Multi Timer using one thread for all tasks
	/// </summary>
	public class MultiTimer : IDisposable
	{
		/// <summary>
		/// Stopwatch used to track enlapsed time, used to fire off events
		/// </summary>
		private Stopwatch _stopwatch = new Stopwatch();

		/// <summary>
		/// Locker object to allow thread safe acess of the _tbd member.
		/// </summary>
		private object _locker = new object();

		/// <summary>
		/// Contains all TimerTasks, even thsoe currently in-process
		/// </summary>
		private List<TimerTask> _tasks = new List<TimerTask>();

		/// <summary>
		/// Contains the enlapsed time at which the TimerTask with the specified index are supposed to
		/// fire off an event. The unit of measure is 'enlapsed time', not a predefined 'UTC time.
		/// </summary>
		private SortedList<long, TimerTask> _tbd = new SortedList<long, TimerTask>();

		/// <summary>
		/// Optional name to give to the MultiTimer object
		/// </summary>
		protected string _name = "";

		/// <summary>
		/// Gets or sets the Optional name to give to the MultiTimer object. Use a unique name
		/// to help distinguish between tasks in log messages.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				// Null or empty becomes "" and other values are trimmed. The log source is rebuilt
				// on every assignment so later messages carry the new name.
				if (String.IsNullOrEmpty(value))
				{
					_name = "";
				}
				else
				{
					_name = value.Trim();
				}

				//Now rebuild the log source with a more fitting name
				_logSource = new LogMessageSource("MultiTimer", FullName);
			}
		}

		/// <summary>
		/// Builds a more descriptive full name for the Multi Timer
		/// </summary>
		private string FullName
		{
			get
			{
				// An empty name gives plain MultiTimer, while a name such as Cache gives
				// MultiTimer "Cache". This text names both the scheduler thread and the log
				// source.
				if (Name != "")
					return "MultiTimer \"" + Name + "\"";
				else
					return "MultiTimer";
			}
		}

		/// <summary>
		///	Resolution of the thread used to fire off events. Each thread takes a resolution number of msec
		///	to check the event table. The event table provides a predetermined list of time values that
		/// symbolizes when a task should execute. Since these time values are given directly to the EventWaitHandle object
		/// the resolution does not determine how accurate the event are fired. The lower the value of the resolution,
		/// the more often the thread wakes up to scan the table to see if an event needs to fire off.
		/// </summary>
		private int _resolutionInMSec = 100;

		/// <summary>
		/// Gets or Sets the timer callback resolution, in msec.
		/// 
		/// Note that the
		/// MultiTimer does NOT fire timer tasks unless notified by a 10 msec thread. So in otherwords, 
		/// tasks may not start within 10 msec of the task start time. The time resolution is 
		/// a by-product of the thread scheduling on the PC itself and is not guaranteed.
		/// 
		/// The MultiTimer provides a general timer management utility - not a real-time firing mechanism
		/// for absolutely timed events.
		/// 
		/// If you set the timer to less than the minimum 10 ms, then the timer will be set to 10 ms.
		/// </summary>
		public int ResolutionInMSec
		{
			get { return _resolutionInMSec; }
			set
			{
				_resolutionInMSec = value;
				// Values below 10 are raised to 10, so 5 becomes 10 while 250 stays 250; this is
				// how long PerformTasks sleeps between scans.
				if (_resolutionInMSec < 10)
					_resolutionInMSec = 10;

				//Restart if we're running
				if (Active == true)
				{
					// Restarting through Suspend and Resume keeps the task list but discards
					// pending due times. Every task is requeued at its subsequent delay, counted
					// from a fresh stopwatch.
					Suspend();
					Resume();
				}
			}
		}

		/// <summary>
		/// MultiTimer constructor
		/// </summary>
		/// <param name="resolutionInMSec">Callback timer resolution, in msec, min 10 msec</param>
		/// <param name="name">Name of the MultiTimer</param>
		public MultiTimer(int resolutionInMSec = 1000, string name = "")
		{
			// The constructor default of 1000 ms replaces the field's 100. The timer is not
			// running yet, so the setter restarts nothing, and the timer stays idle until Start or
			// Active = true.
			ResolutionInMSec = resolutionInMSec;
			Name = name;
			_logSource = new LogMessageSource("MultiTimer", FullName);
		}

		#region	Thread Management
		/// <summary>
		/// The thread used by the MultiTimer to schedule tasks
		/// </summary>
		private Thread _thread;

		/// <summary>
		/// Starts the thread
		/// </summary>
		/// <param name="name">Name of the thread</param>
		/// <returns>Started thread</returns>
		private Thread StartThread(string name)
		{
			//Create new thread
			Thread newThread = new Thread(PerformTasks);
			newThread.Name = name;
			// A background thread does not keep the process alive at exit. This thread ends when
			// Suspend interrupts it, which makes its Sleep or lock wait throw.
			newThread.IsBackground = true;
			// Active is true once Start returns, so a task added right after Start is accepted.
			// _thread names the new thread before it runs, so an older thread that ends late
			// knows it is no longer the current one.
			_thread = newThread;
			_running = true;
			newThread.Start();
			Log("Started...", LogLevel.Info);
			return newThread;
		}

		/// <summary>
		/// Completely removes all previous tasks, reschedules tasks and starts ticking
		/// </summary>
		public void Start()
		{
			//Suspend
			Suspend();

			//Reset stopwatch
			_stopwatch.Reset();
			// Due times in _tbd are offsets from this stopwatch, so it is reset and restarted
			// before any task is queued.
			_stopwatch.Start();

			//Reschedule all tasks as new, removing any old queued-up delayed tasks
			lock (_locker)
			foreach (var task in _tasks)
			{
				// Start uses each task's first delay, as for a fresh task, and ScheduleNew also
				// calls the task's Reset; Resume below uses the subsequent delay instead.
				ScheduleNew(task);
			}

			//Finally, create and start the thread
			_thread = StartThread(FullName);
		}

		/// <summary>
		/// Resumes the schedule without wiping out previous scheduled tasks.
		/// </summary>
		public void Resume()
		{
			Suspend();

			//Reset stopwatch
			_stopwatch.Reset();
			_stopwatch.Start();

			//Reschedule all tasks using their existing settings, ignoring any old queued-up delayed tasks
			lock (_locker)
			foreach (var task in _tasks)
			{
				// A task with a subsequent delay of 5000 is next due 5000 ms after Resume, however
				// much of its previous wait was left.
				ScheduleExisting(task);
			}

			//Finally, create and start the thread
			_thread = StartThread(FullName);
		}

		/// <summary>
		/// Checks if the MultiTimer is active and running
		/// </summary>
		public bool Active
		{
			get { return _running; }
			set
			{
				if (value == true)
					Start();
				else
					Stop();
			}
		}

		/// <summary>
		/// Suspends all tasks. This function can be called by any thread as a means to reset all tasks outside of
		/// context of the timer task thread.
		///
		/// This function is also called as part of Start.
		/// </summary>
		public void Suspend()
		{
			//Terminate existing thread
			if (_thread != null)
			{
				// Interrupt does not wait for the thread to finish; the old thread exits when it
				// next blocks. _thread is cleared so a new thread can be started.
				_thread.Interrupt();
				_thread = null;
			}
			_running = false;

			//Remove all TBD tasks so they may be rescheduled
			_stopwatch.Stop();
			lock (_locker)
			{
				// Emptying _tbd drops every pending due time, but _tasks is kept so Resume or
				// Start can requeue the tasks.
				_tbd.Clear();
			}
		}

		/// <summary>
		/// Stops all tasks and removes them from the MultiTimer. This function can be called by any thread as a means to 
		/// reset all tasks outside of the context of the timer task thread.
		/// </summary>
		public void Stop()
		{
			//Suspend tasks
			Suspend();

			//Remove all not-yet-run events as well as event associations to prevent events from being refired
			//just because the client didn't heed the Stop call.
			lock (_locker)
			{
				foreach (TimerTask task in _tasks)
				{
					task.OnCallback -= null;
				}
				// After Stop the task list is empty, so a later Start has nothing to reschedule
				// and tasks must be added again.
				_tasks.Clear();
			}
		}
		#endregion

		#region TimerTasks Management

		/// <summary>
		/// Schudles a new task in the _tbd list
		/// Helper function that places a new task in the TBD list.
		/// </summary>
		/// <param name="task">TimerTask to schedule</param>
		private void ScheduleNew(TimerTask task)
		{
			if (task == null)
				return;

			lock (_locker)
			{
				//Schedule task in the _tbd list to be performed after specified hold time (if any)
				task.Reset();
				// Due time is now plus the first delay. SortedList keys must be unique, so a taken
				// millisecond is bumped by 1 until a free one is found: two tasks both due at 500
				// end up at 500 and 501.
				long tbd = _stopwatch.ElapsedMilliseconds + task.FirstDelayInMSec;
				while (_tbd.ContainsKey(tbd))
				{
					++tbd;
				}
				// Only tasks still in _tasks are queued; a task removed in the meantime is logged
				// and never scheduled.
				if (_tasks.Contains(task))
				{
					_tbd.Add(tbd, task);
				}
				else
				{
					Log("Unable to schedule new task (" + task + ") because it's not in the task list!", LogLevel.Error);
				}
			}
		}

		/// <summary>
		/// Deschudles an existing task into the _tbd list
		/// Helper function that places a new task in the TBD list.
		/// </summary>
		/// <param name="task">TimerTask to reschedule</param>
		private void ScheduleExisting(TimerTask task)
		{
			if (task == null)
				return;

			lock (_locker)
			{
				//Schedule task in the _tbd list to be performed after specified hold time (if any)
				long tbd = _stopwatch.ElapsedMilliseconds + task.SubsequentDelayInMSec;
				// Works like ScheduleNew but uses the subsequent delay and does not reset the
				// task; it serves Resume and every repeat.
				while (_tbd.ContainsKey(tbd))
				{
					++tbd;
				}
				if (_tasks.Contains(task))
				{
					_tbd.Add(tbd, task);
				}
				else
				{
					// A task removed while it was running ends up here, and this is how Remove
					// stops a repeating task for good.
					Log("Unable to schedule existing task (" + task + ") because it's no longer in the task list.", LogLevel.Warning);
				}
			}
		}

		/// <summary>
		/// Adds a new TimerTasks to the MultitTimer and schedules it for execution.
		/// </summary>
		/// <param name="task">TimerTask to add</param>
		public TimerTask Add(TimerTask task)
		{
			// A null task returns null. A task is stored and scheduled only while the scheduler is
			// running; otherwise it is not kept and null is returned, so the return value tells
			// whether it was accepted.
			if (task == null)
				return null;

			//Make sure scheduler is running
			if (Active == true)
			{
				//Add task to the task list
				lock (_locker)
				{
					// The task must be in _tasks before ScheduleNew is called, because ScheduleNew
					// refuses tasks that are not in the list.
					_tasks.Add(task);
				}

				//Immediately insert task in the _tbd list to be performed after specified hold time (if any)
				ScheduleNew(task);
				Log("Added task " + task, LogLevel.Info);
				return task;
			}
			else
			{
				//cannot perform task
				Log("Cannot add task (" + task + ") because the timer is NOT running!", LogLevel.Warning);
				return null;
			}
		}

		/// <summary>
		/// Finds all tasks that have been associated with the specified name. Note that more than one
		/// task can be associated with a given name.
		/// </summary>
		/// <param name="taskName">Name of the tasks to find</param>
		/// <param name="stringComparison">Type of string comparison to use</param>
		/// <returns>All tasks that match the specified name</returns>
		public List<TimerTask> Find(string taskName, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
		{
			List<TimerTask> tasks = new List<TimerTask>();
			// A null or empty name gives an empty list. Matching ignores case by default, and
			// every match is returned, so several tasks sharing a name all come back.
			if (String.IsNullOrEmpty(taskName))
				return tasks;

			lock (_locker)
			{
				foreach (var task in _tasks)
				{
					if (task.Name.Equals(taskName, stringComparison))
						tasks.Add(task);
				}
			}
			return tasks;
		}

		/// <summary>
		/// Reschedules the specified task to run ASAP without fiddling with existing tasks. For example, this function can
		/// be used to add a task for immediate reexecution in the middle of its processing. This is a potentially risky 
		/// function since caling it more than once may produce multiple instances of the same task running in parrallel 
		/// unless such execution is explicitly handled.
		/// </summary>
		/// <param name="task">Task to reschedule</param>
		/// <returns>True if task has been rescheduled to run ASAP, false otherwise</returns>
		public bool PerformASAP(TimerTask task)
		{
			if (task == null)
				return false;

			//Locate task
			lock (_locker)
			{
				// Scans from the latest due time down. Only a task that is waiting in _tbd is
				// found; one that is currently executing has no entry, so the method returns
				// false.
				for (int ctr = _tbd.Keys.Count - 1; ctr >= 0; ctr--)
				{
					long timer = _tbd.Keys[ctr];
					TimerTask tmpTask = null;
					if (_tbd.TryGetValue(timer, out tmpTask) == true)
					{
						//Found it, determine if it's in local _tbd list
						if (task == tmpTask)
						{
							//Remove task from _tbd list
							_tbd.Remove(timer);

							//Immediately insert task in the _tbd list to be performed after specified hold time (if any)
							long tbd = _stopwatch.ElapsedMilliseconds;
							// The new key is the current elapsed time. PerformTasks only takes
							// keys strictly below the stopwatch reading, so the task goes out on
							// the first scan after at least one more millisecond has passed.
							while (_tbd.ContainsKey(tbd))
							{
								++tbd;
							}
							_tbd.Add(tbd, task);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removes the specified task from being executed.
		/// </summary>
		/// <param name="task">Task to remove</param>
		public void Remove(TimerTask task)
		{
			if (task == null)
				return;

			//Remove from queue if it's there
			lock (_locker)
			{
				// Dropping the task from _tasks also keeps a run in progress from being requeued,
				// since ScheduleExisting checks the list.
				if (_tasks.Remove(task))
					Log("Removed task (" + task + ")", LogLevel.Info);

				//Remove task from the _tbd list
				for (int ctr = _tbd.Keys.Count - 1; ctr >= 0; ctr--)
				{
					// Backward iteration keeps the remaining indices valid after each Remove, and
					// every entry for the task is removed, not just the first one.
					long timer = _tbd.Keys[ctr];
					TimerTask tmpTask = null;
					if (_tbd.TryGetValue(timer, out tmpTask) == true)
					{
						if (task == tmpTask)
						{
							_tbd.Remove(timer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes all repeating task (repeat once or repeat forever tasks) from being executed.
		/// </summary>
		public void RemoveAllRepeatingTasks()
		{
			lock (_locker)
			{
				int n;
				for (n = _tasks.Count - 1; n >= 0; n--)
				{
					TimerTask task = _tasks[n];
					// Only tasks whose Repeat is Repeat or RepeatFixedRate are removed; one-shot
					// tasks stay queued. Walking _tasks backward keeps index n valid after each
					// removal.
					if ((task.Repeat == RepeatBehavior.Repeat) || ((task.Repeat == RepeatBehavior.RepeatFixedRate)))
					{
						//Remove from queue if it's there
						if (_tasks.Remove(task))
							Log("Removed repeating task (" + task + ")", LogLevel.Info);

						//Remove task from the _tbd list
						for (int ctr = _tbd.Keys.Count - 1; ctr >= 0; ctr--)
						{
							long timer = _tbd.Keys[ctr];
							TimerTask tmpTask = null;
							if (_tbd.TryGetValue(timer, out tmpTask) == true)
							{
								if (task == tmpTask)
								{
									_tbd.Remove(timer);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Wipes out all tasks currently and pending execution
		/// </summary>
		public void Clear()
		{
			// Unlike Stop, Clear leaves the scheduler thread running, so Add keeps working
			// afterwards.
			lock (_locker)
			{
				_tasks.Clear();
				_tbd.Clear();
				Log("Cleared all tasks", LogLevel.Info);
			}
		}

		/// <summary>
		/// Returns total number of tasks currently in the MultiTimer object.
		/// </summary>
		public int Count()
		{
			// Read without taking _locker.
			return _tasks.Count();
		}
		#endregion

		#region	Timer Management
		/// <summary>
		/// Runs the clock
		/// </summary>
		private volatile bool _running = false;

		/// <summary>
		/// Thread that runs the tasks
		/// </summary>
		private void PerformTasks()
		{
			// Active is already true from StartThread, and turns false again when this thread
			// leaves the loop.
			_running = true;
			List<TimerTask> performance;

			//Loop forever - until thread is killed
			try
			{
				Log("Running...", LogLevel.Info);
				while (true)
				{
					// On an OS other than Windows, a critical message is logged on every pass of
					// the loop.
					if (Utilities.Machine.Platform.GetOS() != Utilities.Machine.Platform.OS.Windows)
					{
						Log("Linux SUX!!!", LogLevel.Critical);
					}
					//Move tasks ready to be performed from the _tbd and put them in the performance list
					performance = new List<TimerTask>();
					lock (_locker)
					{
						// With nothing queued, the thread waits for one resolution and checks
						// again; Wait lets go of _locker meanwhile, so Add, Remove and Find go on.
						if (_tbd.Keys.Count == 0)
						{
							Monitor.Wait(_locker, _resolutionInMSec);
							continue;
						}
						long watch = _stopwatch.ElapsedMilliseconds;
						int ctr = 0;
						// Keys are sorted ascending, so the scan stops at the first key that is
						// not yet due. Removing a due entry shifts the next key into index ctr, so
						// ctr stays put. With keys 100, 250 and 900 and the stopwatch at 300, the
						// first two are batched and 900 waits.
						while (ctr < _tbd.Keys.Count)
						{
							long tbd = _tbd.Keys[ctr];
							if (tbd < watch)
							{
								TimerTask task = null;
								if (_tbd.TryGetValue(tbd, out task) == true)
								{
									_tbd.Remove(tbd);
									performance.Add(task);
								}
								else
								{
									ctr++;
								}
							}
							else
							{
								ctr = _tbd.Keys.Count;
							}
						}
					}

					//Dispatch the tasks
					if (performance.Count <= 0)
					{
						Thread.Sleep(_resolutionInMSec);
						continue;
					}

					//Sort the task by priority so that High priority tasks can be dispatched first
					int highPriorityTaskCount = 0;
					foreach (var per in performance)
					{
						if (per.Priority == TaskPriority.High)
							++highPriorityTaskCount;
					}
					// Sorted ascending by the TaskPriority values. List.Sort is not stable, so
					// tasks of equal priority may be queued in any order.
					performance.Sort((t1, t2) => t1.Priority.CompareTo(t2.Priority));

					//Report dispatching
					StringBuilder message = new StringBuilder();
					message.Append("About to perform ");
					message.Append(performance.Count);
					if (performance.Count > 1)
						message.Append(" tasks");
					else
						message.Append(" task");
					if (highPriorityTaskCount <= 0)
						message.Append(".");
					else
					{
						message.Append(", ");
						message.Append(highPriorityTaskCount);
						message.Append(" high priority.");
					}
					Log(message.ToString(), LogLevel.Info);

					//Now actually schedule tasks
					foreach (var task in performance)
					{
						int availableWorkers, availableIOC;
						// This only logs when no pool worker is free; the task is queued either
						// way and starts when a worker becomes available.
						ThreadPool.GetAvailableThreads(out availableWorkers, out availableIOC);
						if (availableWorkers == 0)
						{
							if (task.Priority == TaskPriority.High)
								Log("High priority task (" + task + ") delayed in queue!", LogLevel.Error);
							if (task.Priority == TaskPriority.Normal)
								Log("Normal priority task (" + task + ") delayed in queue.", LogLevel.Warning);
						}

						ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolCallback), (object)task);
					}
					// After dispatching, the loop sleeps one resolution, so a task's real start
					// can lag its due time by up to that long, plus pool queueing.
					Thread.Sleep(_resolutionInMSec);
				}
			}
			catch (Exception)
			{
				// Any exception ends the loop, including the ThreadInterruptedException raised by
				// Suspend's Interrupt, and the thread then marks itself as not running, unless a
				// newer thread has taken its place.
				Log("Stopped", LogLevel.Info);
			}
			if (_thread == null || _thread == Thread.CurrentThread)
				_running = false;
		}

		/// <summary>
		/// Thread parameter callback function
		/// </summary>
		/// <param name="obj">Task to perform</param>
		private void ThreadPoolCallback(Object obj)
		{
			if (obj == null)
				return;

			TimerTask task = (TimerTask)obj;

			//Check if we're allowed to perform task
			bool perform = !task.Suspended;
			// perform starts as the inverse of task.Suspended. The event handlers, and then the
			// overridable PrePerformance, can each change it; with several handlers, each one sees
			// the value the previous one left.
			NotifyOnPrePerform(task, ref perform);
			PrePerformance(task, ref perform);

			//Schedule task here if it needs to be scheduled at a fix rate
			if (task.Repeat == RepeatBehavior.RepeatFixedRate)
				ScheduleExisting(task);

			//Perform task
			if (perform == true)
			{
				// A fixed-rate task was already requeued above, before it runs, even when perform
				// is false. Its next due time counts from dispatch rather than completion, so a
				// slow run can overlap the next one.
				Log("Performing task (" + task + ")", LogLevel.Info);
				task.Perform();
			}

			//Perform post perform
			PostPerformance(task, perform);
			// The post hooks always run and are told whether the task actually ran, so a vetoed
			// task still reaches them.
			NotifyOnPostPerform(task, perform);

			//Handle repeating tasks
			switch (task.Repeat)
			{
				// A one-shot task leaves _tasks after its single dispatch, whether or not it was
				// performed.
				case RepeatBehavior.Never:
					lock (_locker)
					{
						_tasks.Remove(task);
					}
					break;
				case RepeatBehavior.Repeat:
					// A Repeat task is requeued only after it finishes, so its subsequent delay
					// counts from completion: a 1000 ms delay after a 300 ms run gives about 1300
					// ms between starts. RepeatFixedRate is absent here because it was requeued
					// before running.
					ScheduleExisting(task);
					break;
			}
		}
		#endregion

		#region Callback Management
		/// <summary>
		/// Locker used to prevent thread conflit when redefining callbacks
		/// </summary>
		protected object _eventLocker = new object();

		#region PrePerform Callback
		/// <summary>
		/// Defines OnPrePerform callback
		/// </summary>
		public delegate void PrePerformDelegate(TimerTask task, ref bool perform);

		/// <summary>
		/// Defines OnPrePerform callback function
		/// </summary>
		protected PrePerformDelegate _onPrePerform;

		/// <summary>
		/// OnPrePerform callback event registration/unregistrqtion
		/// </summary>
		public event PrePerformDelegate OnPrePerform
		{
			add
			{
				lock (_eventLocker)
				{
					this._onPrePerform += value;
				}
			}
			remove
			{
				lock (_eventLocker)
				{
					// Removing null clears every handler at once, and Dispose relies on this.
					if (value == null)
						this._onPrePerform = null;
					else
						this._onPrePerform -= value;
				}
			}
		}

		/// <summary>
		/// Helper function that notifies the client when a task is about to be performed.
		/// </summary>
		/// <param name="task">About to be performed</param>
		/// <param name="perform">True if task is to be performed, false otherwise</param>
		protected virtual bool NotifyOnPrePerform(TimerTask task, ref bool perform)
		{
			PrePerformDelegate onPrePerform;
			lock (_eventLocker)
			{
				// The delegate is copied under the lock and invoked outside it, so handlers can
				// subscribe or unsubscribe without blocking on _eventLocker.
				onPrePerform = _onPrePerform;
			}
			if (onPrePerform != null)
				onPrePerform(task, ref perform);
			// The caller reads the ref argument, and this return value repeats it.
			return perform;
		}

		#endregion

		#region PostPerform Callback
		/// <summary>
		/// Defines OnPostPerform callback
		/// </summary>
		public delegate void PostPerformDelegate(TimerTask task, bool performed);

		/// <summary>
		/// Defines OnPostPerform callback function
		/// </summary>
		protected PostPerformDelegate _onPostPerform;

		/// <summary>
		/// OnPostPerform callback event registration/unregistration
		/// </summary>
		public event PostPerformDelegate OnPostPerform
		{
			add
			{
				lock (_eventLocker)
				{
					this._onPostPerform += value;
				}
			}
			remove
			{
				lock (_eventLocker)
				{
					if (value == null)
						this._onPostPerform = null;
					else
						this._onPostPerform -= value;
				}
			}
		}

		/// <summary>
		/// Helper function that notifies the client when a task was just performed.
		/// </summary>
		/// <param name="task">Task that was just performed</param>
		/// <param name="performed">Wether or not the task was performed</param>
		protected virtual void NotifyOnPostPerform(TimerTask task, bool performed)
		{
			//Copy delegate
			PostPerformDelegate onPostPerform;
			lock (_eventLocker)
			{
				// Copying under the lock means handlers removed during the call still receive this
				// one notification.
				onPostPerform = _onPostPerform;
			}

			//Call it
			if (onPostPerform != null)
				onPostPerform(task, performed);
		}
		#endregion

		/// <summary>
		/// Called before a task is performed, you may preprocess a task here and determine whether you want the task to be performed or not.
		/// Note that during execution you may also change the time the task
		/// should be performed or whether it should be repeated, etc. Tasks need not know anything about the owner to use this function.
		/// </summary>
		/// <param name="task">Task about to be performed</param>
		/// <param name="perform">Whether the task is to be performed or not</param>
		protected virtual void PrePerformance(TimerTask task, ref bool perform)
		{
		}

		/// <summary>
		/// Called after the task is performed (if it was indeed performed).
		/// You may use this call back to do post-processing where a task may reschedule another tasks or remove itself from the task
		/// lists.
		/// </summary>
		/// <param name="task">Task that was recently performed</param>
		/// <param name="performed">Whether or not the task was performed</param>
		protected virtual void PostPerformance(TimerTask task, bool performed)
		{
		}
		#endregion

		#region Cleanup
		/// <summary>
		/// Dispose of the object, any threads and resources it might use
		/// </summary>
		public void Dispose()
		{
			// Removing null clears all pre-perform and post-perform handlers before Stop empties
			// the task list; no tasks run again until Start is called and tasks are added anew.
			this.OnPrePerform -= null;
			this.OnPostPerform -= null;
			Stop();
		}
		#endregion

		#region Logging

		/// <summary>
		/// Log source for log messages
		/// </summary>
		private LogMessageSource _logSource = new LogMessageSource("MultiTimer", "MultiTimer");

		/// <summary>
		/// Gets or sets the log source
		/// </summary>
		public LogMessageSource LogSource
		{
			get { return _logSource; }
			// A source set here is replaced whenever Name is assigned.
			set { _logSource = value; }
		}

		/// <summary>
		/// Subset of log messages to report
		/// </summary>
		public LogLevel _logFilter = LogLevel.Warning;

		/// <summary>
		/// Gets or sets the message level filter
		/// </summary>
		public LogLevel LogFilter
		{
			get { return _logFilter; }
			set { _logFilter = value; }
		}

		/// <summary>
		/// Log a message if need be
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="level">Logging level of the message</param>
		protected void Log(string message, LogLevel level = LogLevel.Info)
		{
			// A message is dropped when its level compares below the filter, which defaults to
			// Warning.
			if (level < _logFilter)
				return;
			Logger logger = Logger.GetInstance(-1);
			logger.Log(new LogMessage(_logSource, message, level, -1));
		}
		#endregion
	}
}
