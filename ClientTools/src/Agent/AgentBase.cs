using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

using Alvotor.Logging;

using EltaTo.DRADEREX.ClientTools.Service;

namespace EltaTo.DRADEREX.ClientTools.Agent
{
    /// <summary>
    /// What every agent shares. A run calls the services of the server in ServerAddress off the calling
    /// thread, as the signed-in user, and raises its events on the thread that started it: through the
    /// SynchronizationContext current at Start, or on the worker thread when there is none. Cancel ends
    /// the run: its completion event comes at once, as cancelled, and no other event follows.
    /// Removing a null handler from an event (-= null) removes all its handlers.
    /// </summary>
    public abstract class AgentBase
    {
        private readonly object _locker = new object();
        private SynchronizationContext _context = null;
        private ICommunicationObject _factory = null;
        private bool _busy = false;
        private volatile bool _cancelled = false;
        private LogMessageSource _logSource = new LogMessageSource("DRADEREX/ClientTools", "Agent");

        protected AgentBase(DRADEREXServerAddress serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public DRADEREXServerAddress ServerAddress { get; private set; }

        protected bool IsCancelled
        {
            get { return _cancelled; }
        }

        /// <summary>
        /// Starts a run of work on the thread pool, or on this thread when wait is set. Its events go to
        /// context, or to the SynchronizationContext current here when context is null.
        /// </summary>
        protected void Run(Action work, SynchronizationContext context = null, bool wait = false)
        {
            lock (_locker)
            {
                _context = wait ? null : (context ?? SynchronizationContext.Current);
                _busy = true;
                _cancelled = false;
            }
            if (wait)
            {
                work();
            }
            else
            {
                ThreadPool.QueueUserWorkItem(delegate { work(); });
            }
        }

        /// <summary>Raises an event of the run on the starting thread, unless the run was cancelled first.</summary>
        protected void Raise(Action raise)
        {
            SendOrPostCallback callback = delegate { if (!_cancelled) { raise(); } };
            if (_context != null)
            {
                _context.Post(callback, null);
            }
            else
            {
                callback(null);
            }
        }

        /// <summary>Raises the run's completion event (as Raise does) and ends the run; a cancelled run raises nothing more.</summary>
        protected void Complete(Action raise)
        {
            lock (_locker)
            {
                if (!_busy) { return; }
                _busy = false;
            }
            Raise(raise);
        }

        /// <summary>Stops the running call and raises the completion event as cancelled.</summary>
        public virtual void Cancel()
        {
            ICommunicationObject factory;
            lock (_locker)
            {
                if (!_busy) { return; }
                _busy = false;
                _cancelled = true;
                factory = _factory;
            }
            if (factory != null)
            {
                factory.Abort();
            }
            SynchronizationContext context = _context;
            if (context != null)
            {
                context.Post(delegate { NotifyCancelled(); }, null);
            }
            else
            {
                NotifyCancelled();
            }
        }

        /// <summary>Raises the completion event with cancelled set.</summary>
        protected abstract void NotifyCancelled();

        /// <summary>One call to a service of the server, which Cancel aborts.</summary>
        protected R Call<C, R>(EndpointAddress endpoint, Func<C, R> call)
        {
            return Call(endpoint, call, factory => { lock (_locker) { _factory = factory; } });
        }

        /// <summary>One call to a service of the server; a fault or a lost connection is thrown. opened gets the channel factory first.</summary>
        internal static R Call<C, R>(EndpointAddress endpoint, Func<C, R> call, Action<ICommunicationObject> opened)
        {
            ChannelFactory<C> factory = new ChannelFactory<C>(DRADEREXServerAddress.Binding(), endpoint);
            KnownTypesBehavior.ApplyTo(factory.Endpoint);
            if (opened != null) { opened(factory); }
            try
            {
                R result = call(factory.CreateChannel());
                factory.Close();
                return result;
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        protected R Browser<R>(Func<IVideoBrowserContract, R> call)
        {
            return Call(ServerAddress.SvcEP_VideoBrowser(), call);
        }

        protected R Editor<R>(Func<IVideoEditorContract, R> call)
        {
            return Call(ServerAddress.SvcEP_VideoEditor(), call);
        }

        protected void Editor(Action<IVideoEditorContract> call)
        {
            Editor<object>(e => { call(e); return null; });
        }

        protected R Storage<R>(Func<IStorageContract, R> call)
        {
            return Call(ServerAddress.SvcEP_Storage(), call);
        }

        protected Credentials Credentials()
        {
            return ServerAddress.Credentials();
        }

        protected void Add<D>(ref D handlers, D value) where D : Delegate
        {
            lock (_locker) { handlers = (D)Delegate.Combine(handlers, value); }
        }

        protected void Remove<D>(ref D handlers, D value) where D : Delegate
        {
            lock (_locker) { handlers = (value == null) ? null : (D)Delegate.Remove(handlers, value); }
        }

        protected D Handlers<D>(ref D handlers) where D : Delegate
        {
            lock (_locker) { return handlers; }
        }

        protected void Log(string message, LogLevel level = LogLevel.Error)
        {
            Logger.GetInstance().Log(new LogMessage(_logSource, message, level));
        }
    }
}
