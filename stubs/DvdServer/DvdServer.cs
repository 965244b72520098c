/*
 * Stand-in for the DVD metadata service (windowsmedia.com and services.windowsmedia.com), which
 * these machines can't reach: a small HTTP server on this machine for runs and tests. It answers the
 * requests MicrosoftDVDTool makes: /redir/GetMDRDVD.asp?...&DVDID=xxxxxxxx|xxxxxxxx with the disc of
 * that DVD ID from discs.xml beside it (as <METADATA><MDR-DVD>..</MDR-DVD></METADATA>), and
 * /dvdcover/{cover params} with a JPEG for a cover that a disc names. Anything else gets 404.
 * Point the library at it with MicrosoftDVDTool.MICROSOFT_SERVER_XML and MICROSOFT_SERVER_ART = server.Host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace DRADEREX.Stubs
{
	public class DvdServer : IDisposable
	{
		readonly HttpListener _listener;
		readonly List<XElement> _discs;

		/// <summary>host:port, the value for MicrosoftDVDTool.MICROSOFT_SERVER_XML and MICROSOFT_SERVER_ART.</summary>
		public string Host { get; private set; }

		public DvdServer(string host = "127.0.0.1", int port = 0, string dataFile = null)
		{
			_discs = XElement.Load(dataFile ?? StubHttp.Beside(typeof(DvdServer), "discs.xml")).Elements("MDR-DVD").ToList();
			_listener = StubHttp.Start(host, ref port, Answer);
			Host = host + ":" + port;
		}

		public void Dispose()
		{
			_listener.Close();
		}

		static void Main(string[] args)
		{
			StubHttp.Run(args, 8082, (host, port) => "DVD metadata stand-in: MicrosoftDVDTool.MICROSOFT_SERVER_XML = MICROSOFT_SERVER_ART = " + new DvdServer(host, port).Host);
		}

		Tuple<string, byte[]> Answer(HttpListenerRequest request)
		{
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			if (path.Equals("/redir/GetMDRDVD.asp", StringComparison.OrdinalIgnoreCase))
			{
				string id = (request.QueryString["DVDID"] ?? "").Replace("|", "");
				XElement disc = _discs.FirstOrDefault(d => string.Equals((string)d.Attribute("dvdId"), id, StringComparison.OrdinalIgnoreCase));
				if (disc == null)
					return null;
				disc = new XElement(disc);
				disc.SetAttributeValue("dvdId", null);
				return StubHttp.Xml(new XElement("METADATA", disc));
			}
			const string cover = "/dvdcover/";
			if (path.StartsWith(cover) && _discs.Any(d => (string)d.Element("largeCoverParams") == path.Substring(cover.Length) || (string)d.Element("smallCoverParams") == path.Substring(cover.Length)))
				return StubHttp.Picture(path);
			return null;
		}
	}
}
