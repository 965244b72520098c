/*
 * Raises packet notifications on a WPF Dispatcher instead of the reader thread, so handlers run on
 * that dispatcher's thread.
 */
using System.Windows.Threading;

namespace Alvotor.Sockets.UDP {
	public class UdpServerMulticastDispatched : UdpServerMulticast {

		private Dispatcher _dispatcher;

		protected override void NotifyOnPacketReceived(UdpMessage message) {
			PacketReceivedDelegate onReceive = null;
			// The handler is read under the lock and queued asynchronously. With no dispatcher or
			// no handler, nothing is raised.
			lock (_eventLocker) { onReceive = _onPacketReceived; }

			if (_dispatcher != null && onReceive != null) {
				_dispatcher.BeginInvoke(new PacketReceivedDelegate(onReceive), System.Windows.Threading.DispatcherPriority.Normal, new object[] { message });
			}
		}

		public UdpServerMulticastDispatched(Dispatcher dispatcher) : base() {
			_dispatcher = dispatcher;
			LogSource = new Alvotor.Logging.LogMessageSource("ElderaSockect", "UdpServerMulticastDispatched");
			ReuseAddress = true;
		}
	}

}
