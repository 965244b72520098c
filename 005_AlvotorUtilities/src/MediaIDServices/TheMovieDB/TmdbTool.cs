/*
 * Builds requests to the movie database's XML web service and downloads artwork. Each public fetch
 * method fills in a default key and language, then puts the key, the lookup value and the language
 * into a list. It passes that list with a path template to FetchInformation, which formats the
 * template, applies PrepRequest's shared headers and timeouts, and parses the reply into an
 * XmlDocument. The artwork methods use the same request setup to return raw bytes, a decoded
 * image, or bytes re-encoded as JPEG when the source is not already JPEG. Network and parse
 * failures are not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;

namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
	/// <summary>
	/// Class used to fetch information from TMDB
	/// </summary>
	public static class TmdbTool
	{
		#region Private Methods

		/// <summary>
		/// Escape given string to be a valid file name
		/// </summary>
		/// <param name="s">String to escape</param>
		/// <returns>Escaped string</returns>
		private static string Escape(string s)
		{
			// Each character that is not allowed in a file name on the current platform becomes a
			// hyphen; on Windows, "Alien: Resurrection" becomes "Alien- Resurrection". The whole
			// invalid set goes into one bracket class, escaped so none of its characters act as
			// regex syntax.
			return Regex.Replace(s, "[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]", "-");
		}

		/// <summary>
		/// Prepares a web request
		/// http://api.themoviedb.org/2.1/
		/// </summary>
		/// <param name="request">Request to prep</param>
		/// <param name="connectTimeout">Connection timeout (in msec)</param>
		/// <param name="readTimeout">Connection read timeout (in msec)</param>
		/// <returns>Prepped request</returns>
		private static HttpWebRequest PrepRequest(HttpWebRequest request, int connectTimeout, int readTimeout)
		{
			if (request == null)
				return null;
			request.Accept = @"*/*";
			request.Connection = @"Keep Alive";
			request.UserAgent = @"Windows-Media-Player/10.00.00.3646";
			request.AllowAutoRedirect = true;
			// Zero or negative values pick the defaults of 60000 ms to connect and 60000 * 5 =
			// 300000 ms for reads and writes; any positive value is used as given.
			if (connectTimeout <= 0)
				request.Timeout = 60000;
			else
				request.Timeout = connectTimeout;
			if (readTimeout <= 0)
				request.ReadWriteTimeout = 60000 * 5;
			else
				request.ReadWriteTimeout = readTimeout;
			return request;
		}

		/// <summary>
		/// Api key to use
		/// </summary>
		static string TMDB_API_KEY = "YOUR_TMDB_API_KEY";

		/// <summary>Service root that every request path is added to</summary>
		public static string ServiceRoot = "http://api.themoviedb.org/2.1/";

		/// <summary>
		/// Extracts the xml metadata from TMDB
		/// </summary>
		/// <param name="url">Service to check</param>
		/// <param name="urlParameters">Parameters for the service</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>Information fetched from TMDB</returns>
		private static XmlDocument FetchInformation(string url, List<string> urlParameters, int connectTimeout, int readTimeout)
		{
			// An empty template returns null without any request; a null parameter list throws
			// instead.
			if (string.IsNullOrEmpty(url))
				return null;
			if (urlParameters == null)
				throw new ArgumentNullException("urlParameters");

			//urlParameters[0] should ALWAYS contain the api key
			string urlService = ServiceRoot + string.Format(url, urlParameters.ToArray());
			// The template's placeholders index the parameter list. With
			// "Movie.getInfo/{2}/xml/{0}/{1}" and the list [key, "550", "en-US"], the path becomes
			// Movie.getInfo/en-US/xml/key/550 after the service root.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlService);
			request = PrepRequest(request, connectTimeout, readTimeout);
			// GetResponse throws a WebException on an HTTP error status or a timeout, so a failed
			// lookup surfaces as an exception, not as a null document.
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();

			XmlDocument xmlDocument = new XmlDocument();
			// Load throws an XmlException when the reply body is not well-formed XML.
			xmlDocument.Load(response.GetResponseStream());
			// Closing hands the connection back; left open, the third request to a host waits out
			// its timeout for one of the two connections allowed per host.
			response.Close();
			return xmlDocument;
		}

		#endregion

		#region Fetching Movie Info

		/// <summary>
		/// Fetches TMDB Movie XML document tied to that specific Microsoft ID
		/// </summary>
		/// <param name="microsoftId">Microsoft ID</param>
		/// <param name="apiKey">API Key</param>
		/// <param name="language">Language to use by TMDB</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>TMDB movie list information</returns>
		public static XmlDocument FetchMovieInformation_ByMSID(string microsoftId,
			string apiKey, string language, int connectTimeout, int readTimeout)
		{
			if (string.IsNullOrEmpty(microsoftId))
				throw new ArgumentNullException("microsoftId");
			// An empty key or language falls back to the class key and "en-US"; every fetch method
			// applies these same defaults.
			if (string.IsNullOrEmpty(apiKey))
				apiKey = TMDB_API_KEY;
			if (string.IsNullOrEmpty(language))
				language = "en-US";

			var urlParameters = new List<string>();
			urlParameters.Add(apiKey);
			// Escape turns characters that are invalid in file names, including '/', into hyphens,
			// so the id cannot add path segments to the request URL.
			urlParameters.Add(Escape(microsoftId));
			urlParameters.Add(language);

			return FetchInformation("Media.getInfo/{2}/xml/{0}/{1}", urlParameters, connectTimeout, readTimeout);
		}

		/// <summary>
		/// Fetches TMDB Movie XML document by performing a search by title
		/// </summary>
		/// <param name="title">Title to search</param>
		/// <param name="apiKey">API Key</param>
		/// <param name="language">Language to use by TMDB</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>TMDB movie list information</returns>
		public static XmlDocument FetchMovieInformation_Search(string title,
			string apiKey, string language, int connectTimeout, int readTimeout)
		{
			if (string.IsNullOrEmpty(title))
				throw new ArgumentNullException("title");
			if (string.IsNullOrEmpty(apiKey))
				apiKey = TMDB_API_KEY;
			if (string.IsNullOrEmpty(language))
				language = "en-US";

			var urlParameters = new List<string>();
			urlParameters.Add(apiKey);
			// The title gets the same hyphen substitution; no other URL encoding is done here.
			urlParameters.Add(Escape(title));
			urlParameters.Add(language);

			return FetchInformation("Movie.search/{2}/xml/{0}/{1}", urlParameters, connectTimeout, readTimeout);
		}

		/// <summary>
		/// Fetches TMDB Movie XML document by its TMDB Id
		/// </summary>
		/// <param name="id">TMDB ID</param>
		/// <param name="apiKey">API Key</param>
		/// <param name="language">Language to use by TMDB</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>TMDB movie information</returns>
		public static XmlDocument FetchMovieInformation_ByID(int id,
			string apiKey, string language, int connectTimeout, int readTimeout)
		{
			// A zero or negative id is rejected before any request by throwing
			// ArgumentNullException.
			if (id <= 0)
				throw new ArgumentNullException("id");
			if (string.IsNullOrEmpty(apiKey))
				apiKey = TMDB_API_KEY;
			if (string.IsNullOrEmpty(language))
				language = "en-US";

			var urlParameters = new List<string>();
			urlParameters.Add(apiKey);
			urlParameters.Add(id.ToString());
			urlParameters.Add(language);

			return FetchInformation("Movie.getInfo/{2}/xml/{0}/{1}", urlParameters, connectTimeout, readTimeout);
		}

		/// <summary>
		/// Fetches TMDB Movie XML document by its IMDB ID
		/// </summary>
		/// <param name="imdbId">IMDB ID</param>
		/// <param name="apiKey">API Key</param>
		/// <param name="language">Language to use by TMDB</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>TMDB movie information</returns>
		public static XmlDocument FetchMovieInformation_ByIMDBID(string imdbId,
			string apiKey, string language, int connectTimeout, int readTimeout)
		{
			if (string.IsNullOrEmpty(imdbId))
				throw new ArgumentNullException("imdbId");
			if (string.IsNullOrEmpty(apiKey))
				apiKey = TMDB_API_KEY;
			if (string.IsNullOrEmpty(language))
				language = "en-US";

			var urlParameters = new List<string>();
			urlParameters.Add(apiKey);
			// Unlike the title and the Microsoft id, this value is inserted without going through
			// Escape.
			urlParameters.Add(imdbId);
			urlParameters.Add(language);

			return FetchInformation("Movie.imdbLookup/{2}/xml/{0}/{1}", urlParameters, connectTimeout, readTimeout);
		}

		/// <summary>
		/// Fetches TMDB Movie XML document of the available graphical data for that specific ID
		/// </summary>
		/// <param name="id">TMDB Movie ID</param>
		/// <param name="apiKey">API Key</param>
		/// <param name="language">Language to use by TMDB</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>TMDB movie graphical data</returns>
		public static XmlDocument FetchMovieInformation_Images(int id, string apiKey, string language, int connectTimeout, int readTimeout)
		{
			if (id <= 0)
				throw new ArgumentNullException("id");
			if (string.IsNullOrEmpty(apiKey))
				apiKey = TMDB_API_KEY;
			if (string.IsNullOrEmpty(language))
				language = "en-US";

			var urlParameters = new List<string>();
			urlParameters.Add(apiKey);
			urlParameters.Add(id.ToString());
			urlParameters.Add(language);

			// Uses the same key, id and language order as FetchMovieInformation_ByID, but asks the
			// image listing service.
			return FetchInformation("Movie.getImages/{2}/xml/{0}/{1}", urlParameters, connectTimeout, readTimeout);
		}

		#endregion

		#region Fetching Graphical Data

		/// <summary>
		/// Downloads graphical data to a MeoryStream
		/// </summary>
		/// <param name="urlString">Url to the graphical data</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>Stream containing image</returns>
		public static MemoryStream FetchArt_AsStream(string urlString, int connectTimeout, int readTimeout)
		{
			// An empty URL returns null without making a request.
			if (string.IsNullOrEmpty(urlString))
				return null;

			//Get image
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlString);
			request = PrepRequest(request, connectTimeout, readTimeout);
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			Stream dlStream = response.GetResponseStream();

			// Read from stream and load into memory stream
			var memStream = new MemoryStream();
			// The body is copied in 32768-byte chunks until Read returns 0, so the whole download
			// is held in memory; a 100000-byte image takes four reads with data (3 × 32768 +
			// 1696).
			byte[] buffer = new byte[32768];
			int read;
			while ((read = dlStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				memStream.Write(buffer, 0, read);
			}
			response.Close();

			//Rewind
			memStream.Position = 0;
			// Without the rewind, callers would start reading at the end and see no data.
			return memStream;
		}

		/// <summary>
		/// Downloads graphical data to Image
		/// </summary>
		/// <param name="urlString">Url to the graphical data</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		/// <returns>Image of the graphical dtaa data</returns>
		public static Image FetchArt_AsImage(string urlString, int connectTimeout, int readTimeout)
		{
			// An empty URL returns null, as in FetchArt_AsStream.
			if (string.IsNullOrEmpty(urlString))
				return null;

			//Get image
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlString);
			request = PrepRequest(request, connectTimeout, readTimeout);
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			Stream dlStream = response.GetResponseStream();

			// Load into memory image. An image keeps reading the stream it was made from, so it is
			// made from a copy in memory, and the response is closed to hand the connection back.
			var memStream = new MemoryStream();
			dlStream.CopyTo(memStream);
			response.Close();
			memStream.Position = 0;
			Image image = Image.FromStream(memStream);
			return image;
		}

		/// <summary>
		/// Downloads and converts graphical data to JPeg format
		/// </summary>
		/// <param name="urlString">Url to the graphical data</param>
		/// <param name="connectTimeout">Connection timemout to use, in msec</param>
		/// <param name="readTimeout">Read timeout to use, in msec</param>
		public static MemoryStream FetchArt_AsJPeg(string urlString, int connectTimeout, int readTimeout)
		{
			//Get original
			MemoryStream memStream = FetchArt_AsStream(urlString, connectTimeout, readTimeout);
			Image image = Image.FromStream(memStream);
			// Decoding moves the stream position, so it is rewound here before the stream can be
			// returned unchanged. A JPEG source is then returned exactly as downloaded.
			memStream.Position = 0;

			//Check pixel format - we only support jpeg
			if (image.RawFormat.Equals(ImageFormat.Jpeg))
				return memStream;

			//Save a jpeg copy
			MemoryStream memJpegStream = new MemoryStream();
			// Other formats, such as PNG, are written to a new stream through ImageTool.WriteJpeg
			// with the value 80. That stream is rewound before it is returned.
			ImageTool.WriteJpeg(memJpegStream, image, 80);
			memJpegStream.Position = 0;

			return memJpegStream;
		}

		#endregion
	}
}
