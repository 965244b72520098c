/*
 * Exception for configuration failures that adds no state of its own, so every constructor just
 * passes its arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Alvotor.Utilities.ConfigurationSerializer
{
    public class RobustConfigurationException : Exception 
	{
		public RobustConfigurationException()
			: base()
		{ }

		public RobustConfigurationException(string message)
			: base(message)
		{ }
		/// <summary>
		/// Deserialization constructor; the base constructor restores all stored fields, since this
		/// class declares none.
		/// </summary>
		public RobustConfigurationException(SerializationInfo info, StreamingContext context)
			: base (info, context)
		{ }

        public RobustConfigurationException(string message, Exception innerException)
			: base(message, innerException)
		{ }
    }
}
