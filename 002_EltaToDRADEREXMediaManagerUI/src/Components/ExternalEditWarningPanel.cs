/*
 * A shield panel with one centered "Click to Reload" button: clicking it hides the panel, which
 * through the base class re-enables the covered panel, and then raises OnReloadRequested. Handlers
 * are added, removed and read under one lock object, so the raise always works on a consistent
 * delegate.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace EltaTo.DRADEREX.MediaManager.UI.Components
{
	public class ExternalEditWarningPanel : WindowShieldPanel
	{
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

		public event ReloadRequestedDelegate OnReloadRequested
		{
			add
			{
				lock (EventLocker)
				{
					_onReloadRequested += value;
				}
			}
			remove
			{
				lock (EventLocker)
				{
					// Removing a null handler does not get ignored; it clears every subscriber at
					// once.
					if (value == null)
					{
						_onReloadRequested = null;
					}
					else
					{
						_onReloadRequested -= value;
					}
				}
			}
		}

		protected virtual void NotifyOnReloadRequested()
		{
			ReloadRequestedDelegate onReloadRequested; 
			// The delegate is copied under the lock and invoked outside it, so handlers run
			// without holding the lock and a concurrent remove cannot null it between the check
			// and the call.
			lock (EventLocker)
			{
				onReloadRequested = _onReloadRequested;
			}
			if (onReloadRequested != null)
			{
				onReloadRequested();
			}
		}
		protected ReloadRequestedDelegate _onReloadRequested;

		public Button _btnOK = new Button();
		private object _eventLocker = new object();

		public ExternalEditWarningPanel(Panel targetPanel)
			: base(targetPanel)
		{
			this.BackgroundColor = Colors.WhiteSmoke;
			
			
			_btnOK.HorizontalAlignment = HorizontalAlignment.Center;
			_btnOK.VerticalAlignment = VerticalAlignment.Center;
			_btnOK.Content = "Click to Reload";
			_btnOK.Click += new RoutedEventHandler(_btnOK_Click);
			DockPanel.SetDock(_btnOK, Dock.Bottom);
			this.Children.Add(_btnOK);
		}

		private void _btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Hiding first re-enables TargetPanel through WindowShieldPanel.Visibility, so the
			// covered panel is usable again before reload handlers run.
			Visibility = Visibility.Hidden;
			NotifyOnReloadRequested();
		}


		public delegate void ReloadRequestedDelegate();
	}
}
