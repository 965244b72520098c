/*
 * Stand-in for the DRADEREX media server (Akemi Server), a host these machines lack: a plain console
 * program that lets the manager's code run. It hosts the ClientTools WCF services (sign-in, video
 * browser, video editor, storage) on http://<address>:<port>/<ServiceNames.X>, checks users against its
 * settings file, keeps a small library (library.xml beside it) in memory and announces itself over
 * SNEBS as a media server so that the connect dialog offers it. Like the machine that hosts a media server,
 * it also announces a License Agent under the same serial number (Manage Components lists those), and
 * answers a plain status page (name, serial, address, library counts) on each one's service port + 1, on
 * every address of the machine (Manage Components opens it at the address SNEBS reports).
 *   mono DRADEREXServer.exe [address [port [settings.xml]]]   (defaults: 127.0.0.1, 5150, settings.xml beside the exe;
 *   the License Agent announces port 5110)
 * Tests start it in-process: new StandInServer(null, "127.0.0.1", 0) takes free ports (see Port, LicenseAgentPort); Users
 * and StorageFolders may be changed before Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml.Linq;

using EltaTo;
using EltaTo.DRADEREX.ClientTools;
using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.DRADEREX.MediaManager.AkemiServerMgmtSvc;
using EltaTo.SNEBS;

namespace DRADEREX.Stubs
{
	public class StandInServer : IDisposable
	{
		readonly List<ServiceHost> _hosts = new List<ServiceHost>();
		readonly List<HttpListener> _pages = new List<HttpListener>();
		SNEBSClient _snebs, _licenseAgent;
		MediaService _service;

		public string Address { get; private set; }
		/// <summary>The WCF port (a free one was picked when the constructor was given 0).</summary>
		public int Port { get; private set; }
		/// <summary>The License Agent's SNEBS service port (its status page answers on LicenseAgentPort + 1, the media server's on Port + 1).</summary>
		public int LicenseAgentPort { get; private set; }
		/// <summary>User name to password; sign-in and every call are checked against it.</summary>
		public Dictionary<string, string> Users { get; set; }
		/// <summary>The folders of the storage report and of Clean All Storage.</summary>
		public List<string> StorageFolders { get; set; }
		/// <summary>The library data file loaded by Start.</summary>
		public string LibraryFile { get; set; }
		/// <summary>The SNEBS serial number the stand-in announces itself with.</summary>
		public string SwSerialNo { get; private set; }

		/// <summary>settings.xml beside this assembly (where it was loaded from, not a shadow copy).</summary>
		public static string DefaultSettingsFile
		{
			get { return StubHttp.Beside(typeof(StandInServer), "settings.xml"); }
		}

		/// <summary>settingsFile null = DefaultSettingsFile; address null = 127.0.0.1; port -1 = NETPORT_AKEMI_SERVER_WCF, 0 = a free port.</summary>
		public StandInServer(string settingsFile = null, string address = null, int port = -1)
		{
			Address = address ?? "127.0.0.1";
			Port = port < 0 ? NetworkConstants.NETPORT_AKEMI_SERVER_WCF : port == 0 ? StubHttp.FreePort(Address, 4) : port;
			LicenseAgentPort = port == 0 ? Port + 2 : NetworkConstants.NETPORT_IWS_LICENSE_AGENT_WCF;
			settingsFile = Path.GetFullPath(settingsFile ?? DefaultSettingsFile);
			string folder = Path.GetDirectoryName(settingsFile);
			XElement settings = XElement.Load(settingsFile);
			Users = settings.Elements("user").ToDictionary(u => (string)u.Attribute("name"), u => (string)u.Attribute("password"));
			StorageFolders = settings.Elements("storage").Select(s => Path.Combine(folder, (string)s.Attribute("folder"))).ToList();
			LibraryFile = Path.Combine(folder, (string)settings.Element("library").Attribute("file"));
			SwSerialNo = "UAkemiStandIn-" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>Loads the library, opens the services and status pages and starts announcing over SNEBS.</summary>
		public void Start()
		{
			var service = _service = new MediaService(this);
			LibraryData.Load(LibraryFile, service);
			// One host a service: Mono hands every request on a port to the first endpoint of a host.
			Open(service, typeof(MgrSignInContract), ServiceNames.SIGN_IN);
			Open(service, typeof(IVideoBrowserContract), ServiceNames.VIDEO_BROWSER);
			Open(service, typeof(IVideoEditorContract), ServiceNames.VIDEO_EDITOR);
			Open(service, typeof(IStorageContract), ServiceNames.STORAGE);
			Log("listening on http://" + Address + ":" + Port + "/ with " + service.ItemCount + " library items from " + LibraryFile);

			_snebs = Announce(SNEBSConstants.SNEBS_SERVICE_CLASS_MEDIASERVER, SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER, Port);
			_licenseAgent = Announce(SNEBSConstants.SNEBS_SERVICE_CLASS_LICENSING, SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT, LicenseAgentPort);
		}

		/// <summary>Answers the service's status page on port + 1 of every address (SNEBS peers know it by its network
		/// address) and announces the service over SNEBS under SwSerialNo.</summary>
		SNEBSClient Announce(string svcClass, string svcID, int port)
		{
			int pagePort = port + 1;
			_pages.Add(StubHttp.Start("*", ref pagePort, request => Tuple.Create("text/plain; charset=utf-8", Encoding.UTF8.GetBytes(
				"Stand-in " + svcID + "\r\nSerial: " + SwSerialNo + "\r\nAddress: " + Address + ":" + port + "\r\nLibrary: " + _service.Counts() + "\r\n"))));
			var snebs = new SNEBSClient(svcClass, svcID, port);
			snebs.SwSerialNo = SwSerialNo;
			try
			{
				snebs.Start();
				Log("announcing over SNEBS as " + svcID + " " + SwSerialNo + ", status page on port " + pagePort);
			}
			catch (Exception e)
			{
				Log("SNEBS not started (" + e.Message + "); the services run without events");
			}
			return snebs;
		}

		void Open(MediaService service, Type contract, string name)
		{
			var host = new ServiceHost(service, new Uri("http://" + Address + ":" + Port + "/" + name));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(contract, DRADEREXServerAddress.Binding(), "");
			KnownTypesBehavior.ApplyTo(endpoint);
			host.Open();
			_hosts.Add(host);
		}

		public void Stop()
		{
			foreach (SNEBSClient snebs in new[] { _snebs, _licenseAgent })
				if (snebs != null)
					snebs.Dispose();
			_snebs = _licenseAgent = null;
			foreach (HttpListener page in _pages)
				page.Close();
			_pages.Clear();
			foreach (ServiceHost host in _hosts)
			{
				try { host.Close(); }
				catch (Exception) { host.Abort(); }
			}
			_hosts.Clear();
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>Sends a SNEBS event (body: a Guid or a name as text) when SNEBS runs.</summary>
		internal void SendEvent(string uri, string body)
		{
			Log("event " + uri + " " + body);
			if (_snebs != null && _snebs.Active)
				_snebs.SendEventMsg(uri, body);
		}

		internal void Log(string text)
		{
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " stand-in media server " + Port + ": " + text);
		}

		static void Main(string[] args)
		{
			string address = args.Length > 0 ? args[0] : null;
			int port = args.Length > 1 ? int.Parse(args[1]) : -1;
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			using (var server = new StandInServer(args.Length > 2 ? args[2] : null, address, port))
			{
				server.Start();
				Console.WriteLine("Stand-in media server running; Ctrl+C stops it.");
				stop.WaitOne();
			}
		}
	}
}
