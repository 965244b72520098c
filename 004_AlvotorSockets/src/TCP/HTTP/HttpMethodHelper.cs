/*
 * Maps method strings to the HttpMethod enum through a generic TryParse extension, passing Unknown
 * as the fallback value. It also maps enum values back to their names, upper-cased.
 */
using Alvotor.Utilities.Extensions;

using System;

namespace Alvotor.Sockets.TCP.HTTP
{
	/// <summary>
	/// HTTP method helper static class.
	/// </summary>
	public static class HttpMethodHelper
	{
		/// <summary>
		/// Parses from string to <code>HttpMethod</code>.
		/// </summary>
        /// <param name="method">HTTP method string (e.g. GET).</param>
		/// <returns>One of the <code>HttpMethod</code> enumerations.</returns>
		public static HttpMethod Parse(string method)
		{
            return method.TryParse<HttpMethod>(HttpMethod.Unknown, true);
		}

		/// <summary>
		/// Converts from <code>HttpMethod</code> to string.
		/// </summary>
        /// <param name="method">HttpMethod of interest.</param>
        /// <returns>HTTP method string (e.g. "GET") corresponding to the method.</returns>
		public static string ToString(HttpMethod method)
		{
			// The enum name is upper-cased, so a member spelled in mixed case still comes out in
			// the all-caps form used on the wire.
			return Enum.GetName(typeof(HttpMethod), method).ToUpper();
		}
	}
}
