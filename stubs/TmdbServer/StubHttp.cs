/*
 * Part of the stand-ins in stubs/ (TmdbServer, DvdServer and DRADEREXServer compile it in): the HTTP plumbing they
 * share. A listener on this machine answers each request with what the stand-in's lookup returns,
 * or 404 when it returns nothing; pictures are drawn on demand.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DRADEREX.Stubs
{
	internal static class StubHttp
	{
		/// <summary>Listens on host:port (a free port when port is 0) and answers every request with answer's reply (content type, body), or 404 for null.</summary>
		public static HttpListener Start(string host, ref int port, Func<HttpListenerRequest, Tuple<string, byte[]>> answer)
		{
			if (port == 0)
				port = FreePort(host);
			var listener = new HttpListener();
			listener.Prefixes.Add("http://" + host + ":" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					ThreadPool.QueueUserWorkItem(_ => Reply(context, answer));
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>A port on host that nothing listens on now, nor on the count - 1 ports after it.</summary>
		public static int FreePort(string host, int count = 1)
		{
			while (true)
			{
				var probes = new TcpListener[count];
				try
				{
					probes[0] = new TcpListener(IPAddress.Parse(host), 0);
					probes[0].Start();
					int port = ((IPEndPoint)probes[0].LocalEndpoint).Port;
					for (int i = 1; i < count; i++)
					{
						probes[i] = new TcpListener(IPAddress.Parse(host), port + i);
						probes[i].Start();
					}
					return port;
				}
				catch (SocketException) { }
				finally
				{
					foreach (TcpListener probe in probes)
						if (probe != null)
							probe.Stop();
				}
			}
		}

		static void Reply(HttpListenerContext context, Func<HttpListenerRequest, Tuple<string, byte[]>> answer)
		{
			using (HttpListenerResponse response = context.Response)
			{
				Tuple<string, byte[]> reply = answer(context.Request);
				if (reply == null)
				{
					response.StatusCode = 404;
					return;
				}
				response.ContentType = reply.Item1;
				response.ContentLength64 = reply.Item2.Length;
				response.OutputStream.Write(reply.Item2, 0, reply.Item2.Length);
			}
		}

		public static Tuple<string, byte[]> Xml(XElement root)
		{
			return Tuple.Create("text/xml; charset=utf-8", Encoding.UTF8.GetBytes(root.ToString()));
		}

		/// <summary>A small picture for the given path: a PNG when it ends in .png, else a JPEG.</summary>
		public static Tuple<string, byte[]> Picture(string path)
		{
			bool png = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
			using (var bitmap = new Bitmap(8, 8))
			using (var stream = new MemoryStream())
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
					graphics.Clear(Color.SteelBlue);
				bitmap.Save(stream, png ? ImageFormat.Png : ImageFormat.Jpeg);
				return Tuple.Create(png ? "image/png" : "image/jpeg", stream.ToArray());
			}
		}

		/// <summary>Runs a stand-in from the command line ([host] [port]) until the process is stopped.</summary>
		public static void Run(string[] args, int defaultPort, Func<string, int, string> start)
		{
			string host = args.Length > 0 ? args[0] : "127.0.0.1";
			int port = args.Length > 1 ? int.Parse(args[1]) : defaultPort;
			Console.WriteLine(start(host, port));
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>The file of that name beside the stand-in's assembly (where it was loaded from, not a shadow copy).</summary>
		public static string Beside(Type type, string name)
		{
			return Path.Combine(Path.GetDirectoryName(new Uri(type.Assembly.CodeBase).LocalPath), name);
		}
	}
}
