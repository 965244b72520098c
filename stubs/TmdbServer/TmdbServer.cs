/*
 * Stand-in for TheMovieDB's XML web service (api.themoviedb.org/2.1), which these machines can't
 * reach: a small HTTP server on this machine for runs and tests. It answers the requests TmdbTool
 * makes (Movie.search, Movie.getInfo, Movie.imdbLookup, Movie.getImages) from movies.xml beside it,
 * and the pictures those movies name. A search answers the movies whose name holds the text asked;
 * an id that is not in the data, or any other request, gets 404.
 * Point the library at it with TmdbTool.ServiceRoot = server.ServiceRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace DRADEREX.Stubs
{
	public class TmdbServer : IDisposable
	{
		readonly HttpListener _listener;
		readonly List<XElement> _movies;

		/// <summary>The value for TmdbTool.ServiceRoot.</summary>
		public string ServiceRoot { get; private set; }

		public TmdbServer(string host = "127.0.0.1", int port = 0, string dataFile = null)
		{
			_movies = XElement.Load(dataFile ?? StubHttp.Beside(typeof(TmdbServer), "movies.xml")).Elements("movie").ToList();
			_listener = StubHttp.Start(host, ref port, Answer);
			ServiceRoot = "http://" + host + ":" + port + "/2.1/";
		}

		public void Dispose()
		{
			_listener.Close();
		}

		static void Main(string[] args)
		{
			StubHttp.Run(args, 8081, (host, port) => "TheMovieDB stand-in: TmdbTool.ServiceRoot = " + new TmdbServer(host, port).ServiceRoot);
		}

		Tuple<string, byte[]> Answer(HttpListenerRequest request)
		{
			string[] parts = request.Url.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).ToArray();
			string path = string.Join("/", parts.Skip(1));
			if (_movies.SelectMany(m => m.Elements("images").Elements("image")).Any(i => (string)i.Attribute("url") == path))
				return StubHttp.Picture(path);

			// .../{method}/{language}/xml/{api key}/{value}
			int n = parts.Length;
			if (n < 5 || parts[n - 3] != "xml")
				return null;
			string method = parts[n - 5], value = parts[n - 1];
			Func<XElement, string, bool> has = (m, name) => string.Equals((string)m.Element(name), value, StringComparison.OrdinalIgnoreCase);
			IEnumerable<XElement> found;
			if (method == "Movie.search")
				found = _movies.Where(m => ((string)m.Element("name")).IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
			else if (method == "Movie.getInfo" || method == "Movie.getImages")
				found = _movies.Where(m => has(m, "id"));
			else if (method == "Movie.imdbLookup")
				found = _movies.Where(m => has(m, "imdb_id"));
			else
				return null;

			string site = "http://" + request.Url.Authority + "/";
			List<XElement> movies = found.Select(m => new XElement(m)).ToList();
			if (movies.Count == 0 && method != "Movie.search")
				return null;
			foreach (XAttribute url in movies.SelectMany(m => m.Elements("images").Elements("image")).Select(i => i.Attribute("url")))
				url.Value = site + url.Value;
			if (method == "Movie.getImages")
				movies = movies.Select(ImagesOnly).ToList();
			return StubHttp.Xml(new XElement("OpenSearchDescription", new XElement("movies", movies)));
		}

		/// <summary>Movie.getImages' form: each picture (one id) under a poster or backdrop element, one image per size.</summary>
		static XElement ImagesOnly(XElement movie)
		{
			return new XElement("movie", movie.Element("name"), movie.Element("id"),
				new XElement("images", movie.Elements("images").Elements("image")
					.GroupBy(i => (string)i.Attribute("id"))
					.Select(g => new XElement((string)g.First().Attribute("type"), new XAttribute("id", g.Key),
						g.Select(i => new XElement("image", i.Attribute("url"), i.Attribute("size")))))));
		}
	}
}
