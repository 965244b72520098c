/*
 * Holds one process-wide table mapping numeric HTTP status codes to reason phrases. The static
 * constructor fills it once with the standard 1xx to 5xx codes, and callers can extend it at run
 * time. GetMessage looks a code up and falls back to "Unknown"; SetMessage adds or replaces an entry. The
 * table is a plain static Dictionary shared by every caller.
 */
using System.Collections.Generic;

namespace Alvotor.Sockets.TCP.HTTP
{
	/// <summary>
	/// Static class that stores the HTTP response codes and messages.
	/// </summary>
	public static class HttpResponseCodes
	{
        /// <summary>
        /// Keyed by status code. The static constructor fills it before the first GetMessage or
        /// SetMessage call.
        /// </summary>
        private static Dictionary<int, string> _responses;

        /// <summary>
        /// Runs once per process. Codes not listed here, such as 306, report "Unknown" until
        /// SetMessage adds them.
        /// </summary>
        static HttpResponseCodes()
        {
            _responses = new Dictionary<int, string>();

            _responses.Add(100, "Continue");
            _responses.Add(101, "Switching Protocols");

            _responses.Add(200, "Ok");
            _responses.Add(201, "Created");
            _responses.Add(202, "Accepted");
            _responses.Add(203, "Non-Authoritative Information");
            _responses.Add(204, "No Content");
            _responses.Add(205, "Reset Content");
            _responses.Add(206, "Partial Content");

            _responses.Add(300, "Multiple Choices");
            _responses.Add(301, "Moved Permanently");
            _responses.Add(302, "Found (Redirection)");
            _responses.Add(303, "See Other");
            _responses.Add(304, "Not Modified");
            _responses.Add(305, "Use Proxy");
            _responses.Add(307, "Temporary Redirect");

            _responses.Add(400, "Bad Request");
            _responses.Add(401, "Unauthorized");
            _responses.Add(402, "Payment Required");
            _responses.Add(403, "Forbidden");
            _responses.Add(404, "Not Found");
            _responses.Add(405, "Method Not Allowed");
            _responses.Add(406, "Not Acceptable");
            _responses.Add(407, "Proxy Authentication Required");
            _responses.Add(408, "Request Timeout");
            _responses.Add(409, "Conflict");
            _responses.Add(410, "Gone");
            _responses.Add(411, "Length Required");
            _responses.Add(412, "Precondition Failed");
            _responses.Add(413, "Request Entity Too Large");
            _responses.Add(414, "Request-URI Too Long");
            _responses.Add(415, "Unsupported Media Type");
            _responses.Add(416, "Requested Range Not Satisfiable");
            _responses.Add(417, "Expectation Failed");

            _responses.Add(500, "Internal Server Error");
            _responses.Add(501, "Not Implemented");
            _responses.Add(502, "Bad Gateway");
            _responses.Add(503, "Service Unavailable");
            _responses.Add(504, "Gateway Timeout");
            _responses.Add(505, "HTTP Version Not Supported");
        }

		/// <summary>
		/// Gets the HTTP message for the response code.
		/// </summary>
        /// <param name="responseCode">HTTP response code of interest.</param>
        /// <returns>String message for the response code.</returns>
		public static string GetMessage(int responseCode)
		{
            string message = "Unknown";
            // On a miss, TryGetValue sets message to null, which is why the fallback is assigned
            // again inside the branch. For example, 299 returns "Unknown" and 404 returns "Not
            // Found".
            if (!_responses.TryGetValue(responseCode, out message))
            {
                message = "Unknown";
            }
            return message;
		}

        /// <summary>
        /// Sets the HTTP message for the response code.
        /// </summary>
        /// <param name="responseCode">HTTP response code of interest.</param>
        /// <param name="responseMsg">String message for the response code.</param>
        public static void SetMessage(int responseCode, string responseMsg)
        {
            // The indexer adds a new code or replaces an existing phrase, such as the one for 404.
            _responses[responseCode] = responseMsg;
        }
	}
}
