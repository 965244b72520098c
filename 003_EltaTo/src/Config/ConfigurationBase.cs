/*
 * Base for serializable configuration classes. It holds two log filters that raise PropertyChanged
 * whenever they are set, and implements that event under a lock so subscribers can be added,
 * removed and notified from different threads.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

using Alvotor.Logging;
using Alvotor.Utilities.ConfigurationSerializer;

namespace EltaTo.Config
{
	[DataContract( Name = "ConfigurationBase", Namespace = "http://www.alvotor.com/draderex/2012" )]
	[RobustConfigurationContractAttribute( Name = "ConfigurationBase", Namespace = "http://www.alvotor.com/draderex/2012" )]
	public class ConfigurationBase : INotifyPropertyChanged
	{
		#region Private Members
		private PropertyChangedEventHandler	_onPropertyChanged;
		#endregion

		#region Public Properties
		/// <summary>
		/// Defaults to Warning. The setter notifies even when the value does not change.
		/// </summary>
		[RobustConfigurationMember( HelpText = "Valid: Info, Warning, Error or Critical" )]
		[DataMember()]
		public LogLevel LogFilter {
			get	{ return _logFilter; }
			set {
				_logFilter = value;
				NotifyOnPropertyChanged( "LogFilter" );}
		}
		private LogLevel _logFilter	= LogLevel.Warning;

		[RobustConfigurationMember( HelpText = "Valid: Info, Warning, Error or Critical" )]
		[DataMember()]
		public LogLevel SnebsLogFilter {
			get	{ return _snebsLogFilter; }
			set	{
				_snebsLogFilter = value;
				NotifyOnPropertyChanged( "SnebsLogFilter" );}
		}
		private LogLevel _snebsLogFilter	= LogLevel.Error;

		private object	_eventLocker = new object();
		/// <summary>
		/// Recreates the lock object when the field is null, as on an instance built without
		/// running its field initializers.
		/// </summary>
		protected object EventLocker {
			get {
				if( _eventLocker == null ) {
					_eventLocker = new object();
				}

				return _eventLocker;
			}
		}
		#endregion
		
		#region Public Methods
		public event PropertyChangedEventHandler PropertyChanged {
			add {
				lock( EventLocker ) { this._onPropertyChanged += value; }
			}
			remove {
				// Removing null clears every subscriber instead of being ignored.
				lock( EventLocker ) {
					// Just to play it safe...
					if( value == null ) {
						this._onPropertyChanged = null;
					}
					else {
						this._onPropertyChanged -= value;
					}
				}
			}
		}

		/// <summary>
		/// Copies the delegate under the lock and invokes it outside, so handlers run without the
		/// lock held and a subscription change during notification does not affect this call.
		/// </summary>
		protected virtual void NotifyOnPropertyChanged( string propertyName ) {
			PropertyChangedEventHandler Copy;
			lock( EventLocker ) { Copy = this._onPropertyChanged; }
			if( Copy != null ) {
				Copy( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
		#endregion
	}
}
