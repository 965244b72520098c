/*
 * Tests the socket library's TCP and HTTP servers, its HTTP client body reader, UDP, wake-on-LAN,
 * NIC listing, address text tools, MIME mapping, multipart parsing and CRLF line reading. Each
 * test works over loopback or in-memory streams. Net supplies two helpers that the SNEBS tests
 * also use: a free loopback port and a polling wait. Servers are given a free port, started with
 * Listen and stopped in a finally block, so a failing assertion does not leave a listener open.
 * Ask acts as a raw HTTP client, so each response it checks must end with the server closing the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvotor.Sockets;
using Alvotor.Sockets.IP;
using Alvotor.Sockets.TCP;
using Alvotor.Sockets.TCP.HTTP.Client;
using Alvotor.Sockets.TCP.HTTP.Server;
using Alvotor.Sockets.UDP;
using Alvotor.Sockets.UDP.Tools;
using Alvotor.Sockets.Utilities;
using Xunit;

namespace DRADEREX.Tests.Sockets
{
    internal static class Net
    {
        public static int FreePort()
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped again so
            // that the caller can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static bool WaitFor(Func<bool> done, int ms)
        {
            // Polls every 50 ms until done returns true or ms milliseconds pass, then calls done
            // once more, so a condition met right at the deadline still counts and the result is
            // that last answer.
            for (var end = DateTime.Now.AddMilliseconds(ms); !done() && DateTime.Now < end; ) Thread.Sleep(50);
            return done();
        }
    }

    public class SocketsTests
    {
        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        static string Ask(int port, string request)
        {
            using (var c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, port);
                var s = c.GetStream();
                s.ReadTimeout = 5000;
                // request.Length also serves as the byte count because ASCII encodes every
                // character as one byte, and any non-ASCII character becomes '?' without changing
                // the length.
                s.Write(Ascii(request), 0, request.Length);
                // ReadToEnd returns only when the server closes the connection; the five-second
                // read timeout turns a connection left open into an IOException instead of a hang.
                return new StreamReader(s, Encoding.ASCII).ReadToEnd();
            }
        }

        // Job L4.1: the TCP server hands each accepted connection to its handler.
        [Fact]
        public void TcpServerHandsConnectionToHandler()
        {
            var server = new TcpServer { LocalEP = new IPEndPoint(IPAddress.Loopback, Net.FreePort()) };
            // The handler writes one byte and closes the connection, which is enough for the
            // client to see that the accepted socket reached it.
            server.OnConnectionAvailable += (s, c) => { c.GetStream().WriteByte(42); c.Close(); };
            server.Listen();
            try
            {
                using (var c = new TcpClient())
                {
                    c.Connect(IPAddress.Loopback, server.Port);
                    c.GetStream().ReadTimeout = 5000;
                    Assert.Equal(42, c.GetStream().ReadByte());
                }
            }
            finally { server.Stop(); }
        }

        // Job L4.2: GET with query arguments, a form POST, and 404 for what no handler answers.
        [Fact]
        public void HttpServerAnswersGetPostAndNotFound()
        {
            var server = new HttpServer { LocalEP = new IPEndPoint(IPAddress.Loopback, Net.FreePort()) };
            // One handler serves every path. /text echoes the request body in brackets. /stream
            // sets a body stream of unknown length, the base64 of "stream" produced as it is read.
            // /echo returns the method and the arguments a, b and c. Any other path leaves the
            // response untouched, and the test expects that to come back as 404.
            server.OnRequestAvailable += (HttpServer s, HttpServerRequest rq, HttpServerResponse rs, ref object user) =>
            {
                if (rq.Uri == "/text") rs.ReadBodyFromString("[" + rq.SaveBodyToString() + "]");
                if (rq.Uri == "/stream") rs.BodyStream = new CryptoStream(new MemoryStream(Ascii("stream")), new ToBase64Transform(), CryptoStreamMode.Read);
                if (rq.Uri != "/echo") return;
                rs.ContentType = "text/plain";
                // The expected replies show that a missing argument gives an empty string, and
                // that a form field from the body is read just like one from the query.
                rs.ReadBodyFromString(rq.Method + " " + rq.GetArgumentAsString("a") + "|" + rq.GetArgumentAsString("b") + "|" + rq.GetArgumentAsString("c"));
            };
            server.Listen();
            try
            {
                // The reply body "GET 1|two words|" is 16 bytes, which matches the Content-Length
                // asserted next; %20 in b is decoded to a space.
                string get = Ask(server.Port, "GET /echo?a=1&b=two%20words HTTP/1.1\r\nHost: x\r\n\r\n");
                Assert.StartsWith("HTTP/1.1 200", get);
                Assert.Contains("\r\nContent-Length: 16\r\n", get);
                Assert.Contains("\r\nContent-Type: text/plain\r\n", get);
                Assert.EndsWith("\r\n\r\nGET 1|two words|", get);

                // Content-Length 7 covers exactly "c=x%3Ay", and the form value decodes %3A to
                // ':'.
                string post = Ask(server.Port, "POST /echo?a=2 HTTP/1.1\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 7\r\n\r\nc=x%3Ay");
                Assert.EndsWith("\r\n\r\nPOST 2||x:y", post);
                // One chunk of 5 bytes ("c=abc"), then the zero-size chunk and an empty trailer,
                // end the body.
                string chunked = Ask(server.Port, "POST /echo?a=3 HTTP/1.1\r\nContent-Type: application/x-www-form-urlencoded\r\nTransfer-Encoding: chunked\r\n\r\n5\r\nc=abc\r\n0\r\n\r\n");
                Assert.EndsWith("\r\n\r\nPOST 3||abc", chunked);
                // A chunk size may carry an extension after a semicolon.
                Assert.EndsWith("\r\n\r\nPOST 4||abc", Ask(server.Port, "POST /echo?a=4 HTTP/1.1\r\nContent-Type: application/x-www-form-urlencoded\r\nTransfer-Encoding: chunked\r\n\r\n5;n=v\r\nc=abc\r\n0\r\n\r\n"));
                // A header with an empty value, and a form type with a charset.
                Assert.EndsWith("\r\n\r\nPOST 5||abc", Ask(server.Port, "POST /echo?a=5 HTTP/1.1\r\nX-Empty:\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 5\r\n\r\nc=abc"));
                // The form media type is matched regardless of case, even with a charset parameter
                // after it.
                Assert.EndsWith("\r\n\r\nPOST 6||abc", Ask(server.Port, "POST /echo?a=6 HTTP/1.1\r\nContent-Type: Application/x-www-form-urlencoded; charset=UTF-8\r\nContent-Length: 5\r\n\r\nc=abc"));
                // A handler may read the text body of a request that has none.
                Assert.EndsWith("\r\n\r\n[]", Ask(server.Port, "GET /text HTTP/1.1\r\n\r\n"));

                // A body of unknown length ends with the connection, even on keep-alive.
                Assert.EndsWith("\r\n\r\nc3RyZWFt", Ask(server.Port, "GET /stream HTTP/1.1\r\nConnection: keep-alive\r\n\r\n"));
                // A request made with HTTP/1.0 gets an HTTP/1.0 status line back.
                Assert.StartsWith("HTTP/1.0 404", Ask(server.Port, "GET /missing HTTP/1.0\r\n\r\n"));
            }
            finally { server.Stop(); }
        }

        // Job L4.4: a chunked response body is read whole, and its trailer lands in the headers.
        [Fact]
        public void ClientBodyStreamReadsChunkedBody()
        {
            var response = new HttpClientResponse();
            // Chunk sizes are hexadecimal: 5 and 6 give "hello" and " world", and the zero chunk
            // is followed by the trailer field.
            var wire = new MemoryStream(Ascii("5\r\nhello\r\n6\r\n world\r\n0\r\nX-Sum: 42\r\n\r\n"));
            // The body stream is given the response so that trailer fields after the zero chunk
            // can be added to its Headers; the lower-case key finds the field sent as X-Sum.
            Assert.Equal("hello world", new StreamReader(new HttpClientResponseBodyStream(response, wire)).ReadToEnd());
            Assert.Equal("42", response.Headers["x-sum"]);

            // A size with an extension, a trailer value kept as sent, and a fixed length that leaves the next reply's bytes alone.
            response = new HttpClientResponse();
            wire = new MemoryStream(Ascii("5;n=v\r\nhello\r\n0\r\nX-Sum: 4+2%\r\n\r\n"));
            Assert.Equal("hello", new StreamReader(new HttpClientResponseBodyStream(response, wire)).ReadToEnd());
            // "4+2%" would change under URL or form decoding, so getting it back unchanged shows
            // that trailer values are not decoded.
            Assert.Equal("4+2%", response.Headers["x-sum"]);
            wire = new MemoryStream(Ascii("helloHTTP/1.1 200"));
            // This constructor takes a fixed length instead of a response; reading stops after 5
            // bytes, and the next ReadByte shows the stream is left at the first byte of the
            // following reply.
            Assert.Equal("hello", new StreamReader(new HttpClientResponseBodyStream(wire, 5)).ReadToEnd());
            Assert.Equal('H', (char)wire.ReadByte());
        }

        // Job L4.5: a UDP server sends a datagram on loopback and receives it.
        [Fact]
        public void UdpServerSendsAndReceives()
        {
            int port = Net.FreePort();
            var server = new UdpServer { LocalEP = new IPEndPoint(IPAddress.Loopback, port) };
            UdpMessage got = null;
            // The handler runs apart from the test thread, so WaitFor polls until got is set.
            server.OnPacketReceived += m => got = m;
            server.Listen();
            try
            {
                // The server sends to its own bound port, so one socket both sends and receives,
                // and the sender address reported is that same port.
                server.Send(new UdpMessage(new IPEndPoint(IPAddress.Loopback, port), "ping"));
                Assert.True(Net.WaitFor(() => got != null, 5000));
                Assert.Equal("ping", got.Message);
                Assert.Equal(port, got.Address.Port);
            }
            finally { server.Stop(); }
        }

        // Job L4.7: the magic packet (6 x FF, then the MAC 16 times) reaches a local listener.
        [Fact]
        public void WakeOnLanPacketArrives()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                byte[] mac = { 0x00, 0x11, 0x22, 0xAA, 0xBB, 0xCC };
                // The packet goes straight to the listener's loopback port rather than being
                // broadcast, so the test needs no real network.
                WakeOnLAN.WakeUp(mac, "127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet = listener.Receive(ref from);
                // 102 is 6 bytes of FF plus 16 copies of the 6-byte MAC (96 bytes); the last copy
                // starts at byte 96, which the Skip(96) check reads.
                Assert.Equal(102, packet.Length);
                Assert.All(packet.Take(6), b => Assert.Equal(0xFF, b));
                Assert.Equal(mac, packet.Skip(96).ToArray());
            }
        }

        // Job L4.8: NIC addresses with and without loopback, and change detection.
        [Fact]
        public void NicToolListsAddressesAndSeesChange()
        {
            // With all three flags false, loopback is listed; setting the first two drops it.
            Assert.Contains(IPAddress.Loopback, NicTool.GetAllUnicastIPAddressesIPv4(false, false, false));
            Assert.DoesNotContain(IPAddress.Loopback, NicTool.GetAllUnicastIPAddressesIPv4(true, true, false));
            IDictionary<string, NetworkInterface> now, again;
            string why;
            // A null baseline reports no change and fills now with the current interfaces.
            // Comparing against that snapshot again also reports no change. Removing any one entry
            // makes the next comparison report a change.
            Assert.False(NicTool.HasNetworkChanged(null, out now, out why));
            Assert.False(NicTool.HasNetworkChanged(now, out again, out why));
            now.Remove(now.Keys.First());
            Assert.True(NicTool.HasNetworkChanged(now, out again, out why));
        }

        // Job L4.9: IP text validation and MAC text to bytes.
        [Fact]
        public void IpAndMacTextTools()
        {
            IPAddress a;
            // Leading zeros in an octet are accepted and dropped, so "010" is read as decimal 10
            // and not as octal.
            Assert.True(IPAddressTool.IsValid("010.0.0.7", out a));
            Assert.Equal("10.0.0.7", a.ToString());
            Assert.False(IPAddressTool.IsValid("10.0.0.256"));
            Assert.False(IPAddressTool.IsValid("10.0.7"));
            // A prefix that more typing could complete counts as possibly valid, but an empty
            // octet between two dots never can.
            Assert.True(IPAddressTool.CouldBecomeValid("192.168."));
            Assert.False(IPAddressTool.CouldBecomeValid("192..1"));
            // Hex digits are accepted in either case; only three groups cause a throw, since six
            // bytes are needed.
            Assert.Equal(new byte[] { 0x00, 0x11, 0x22, 0xAA, 0xBB, 0xCC }, MACAddressTool.BytesFromString("00:11:22:aa:BB:cc"));
            Assert.ThrowsAny<Exception>(() => MACAddressTool.BytesFromString("00:11:22"));
        }

        // Job L4.11: MIME type to extension and back.
        [Fact]
        public void MimeTypesMapBothWays()
        {
            // The lookup ignores case and takes the extension with its dot; getMIMEType uses only
            // the last extension of the file name. An unknown extension gives an empty string,
            // while an unknown type maps back to "unknown", and FileExt returns the extension
            // without a dot.
            Assert.Equal("image/jpeg", MIMETypes.MIMEType(".JPG"));
            Assert.Equal("video/mp4", MIMETypes.getMIMEType(new FileInfo("movie.part.mp4")));
            Assert.Equal("", MIMETypes.MIMEType("zzz"));
            Assert.Equal("mkv", MIMETypes.FileExt("Video/X-Matroska"));
            Assert.Equal("unknown", MIMETypes.FileExt("x/none"));
        }

        // Job L4.12: a form field and an uploaded file (the last part) are read from multipart/form-data.
        [Fact]
        public void MultiPartParserReadsFieldAndFile()
        {
            // Three parts share the boundary XyZ: a plain field, a field whose header is lower
            // case and whose value holds CRLFs, and a file part that ends at the closing --XyZ--.
            // The CRLF before each boundary belongs to the boundary and not to the value, as the
            // expected "Hello" and "line1\r\nline2" show.
            var body = "--XyZ\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\nHello\r\n"
                + "--XyZ\r\ncontent-disposition: form-data; name=\"note\"\r\n\r\nline a\r\nline b\r\n"
                + "--XyZ\r\nContent-Disposition: form-data; name=\"f\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nline1\r\nline2\r\n--XyZ--\r\n";
            var parser = new MultiPartParser();
            var fields = new Dictionary<string, string>();
            var file = new MemoryStream();
            string fileInfo = null;
            parser.OnFormField += (s, name, value) => fields[name] = value;
            // The handler chooses the stream a file is written to through the ref target; the test
            // supplies its own MemoryStream, and OnFormFile then reports the field name, file name
            // and content type.
            parser.OnFormFileAvailable += (object s, string n, string fn, string ct, ref Stream target, ref bool dispose) => target = file;
            parser.OnFormFile += (s, name, fn, ct, st) => fileInfo = name + "/" + fn + "/" + ct;
            // The parser takes the boundary from the content-type string and not from the body.
            parser.Parse(new MemoryStream(Ascii(body)), "multipart/form-data; boundary=XyZ");
            Assert.Equal("Hello", fields["title"]);
            Assert.Equal("line a\r\nline b", fields["note"]);
            Assert.Equal("f/a.txt/text/plain", fileInfo);
            Assert.Equal("line1\r\nline2", Encoding.ASCII.GetString(file.ToArray()));
        }

        // Job L4.13: CRLF lines, the last one ending at the end of the stream.
        [Fact]
        public void StreamReaderToolReadsLines()
        {
            var s = new MemoryStream(Ascii("GET / HTTP/1.1\r\ntail"));
            // Each call consumes up to and including the CRLF and returns the line without it; at
            // the end of the stream it returns the remaining text, and after that an empty string.
            Assert.Equal("GET / HTTP/1.1", StreamReaderTool.ReadLine(s));
            Assert.Equal("tail", StreamReaderTool.ReadLine(s));
            Assert.Equal("", StreamReaderTool.ReadLine(s));
            var dest = new MemoryStream();
            // The overload that writes into dest returns false when the line ended at the end of
            // the stream rather than at a CRLF, but it still copies the bytes it read.
            Assert.False(StreamReaderTool.ReadLine(new MemoryStream(Ascii("ab")), dest));
            Assert.Equal("ab", Encoding.ASCII.GetString(dest.ToArray()));
        }
    }
}
