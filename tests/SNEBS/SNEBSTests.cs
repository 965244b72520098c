/*
 * Exercises the SNEBS peer messaging layer in two ways. One is a round trip of a single message
 * through its byte and string forms. The other is a live exchange between two clients started in
 * the same process. The live test records each event-handler call as a line of text in a shared,
 * locked list, then polls that list with Net.WaitFor from the sockets tests, so each step waits
 * for the line it expects rather than for a fixed delay. Its steps depend on their order: both
 * joins, then a broadcast, directed messages and a ping, and last, stopping one client so the
 * other sees it leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvotor.Sockets;
using DRADEREX.Tests.Sockets;
using EltaTo.SNEBS;
using EltaTo.SNEBS.DNS;
using Xunit;

namespace DRADEREX.Tests.SNEBS
{
    public class SNEBSTests
    {
        // Job L8.5: a message survives AsBytes/FromBytes, destination and values holding ':' included.
        [Fact]
        public void MessageRoundTripKeepsDestinationAndColons()
        {
            var from = new SNEBSPeer("SW-1", "HW-1", "Media Server", "Akemi Server", 5150, "", "http://host:8080/about", "Den: TV", 0, DateTime.Now);
            // A nonzero sequence number is set so that the assertion below shows it is carried in
            // the message and is not simply a default zero.
            from.MsgSeqNo = 7;
            // AsBytes followed by FromBytes yields the message as a receiver would rebuild it; the
            // fourth constructor argument is the destination that is checked next.
            var back = SNEBSMessage.FromBytes(new SNEBSMessage("/draderex/x", from, "body", "SW-2").AsBytes());
            Assert.Equal("/draderex/x", back.URI);
            Assert.Equal("SW-2", back.Destination);
            Assert.Equal("http://host:8080/about", back.From.AboutPath);
            Assert.Equal("Den: TV", back.From.NiceName);
            Assert.Equal(7, back.From.MsgSeqNo);
            Assert.Equal(5150, back.From.SvcPort);
            Assert.Equal("body", back.BodyAsString);
            // A body that is not the size its header gives is refused.
            string cut = System.Text.Encoding.GetEncoding(1251).GetString(new SNEBSMessage("/draderex/x", from, "body", "").AsBytes());
            // The same message, with an empty destination, is turned into a string with code page
            // 1251 and its last character is cut, so the body is one byte shorter than its header
            // states; ThrowsAny accepts any exception type, so only the refusal itself is checked.
            Assert.ThrowsAny<Exception>(() => SNEBSMessage.FromString(cut.Substring(0, cut.Length - 1)));
        }

        // Jobs L8.1-L8.4 and L8.6 (on L4.6/L4.8): two clients see each other join, a broadcast and
        // directed messages arrive where they should, a ping is answered, and the leave is seen.
        [Fact]
        public void TwoClientsJoinMessagePingAndLeave()
        {
            // The test needs a local interface that holds this address, which the run-tests.sh
            // network namespace provides; anywhere else it fails at once with this message instead
            // of timing out on the joins.
            Assert.True(NicTool.GetAllUnicastIPAddressesIPv4(true, true, true).Any(ip => ip.ToString() == "10.99.0.1"),
                "SNEBS tests run only inside the network namespace of run-tests.sh");
            var log = new List<string>();
            // Event handlers and the polling test thread share this list, so both helpers lock the
            // list itself.
            Func<string, bool> seen = s => { lock (log) return log.Contains(s); };
            Action<string> add = s => { lock (log) log.Add(s); };
            var a = new SNEBSClient("Media Server", "Akemi Server", 5150) { SwSerialNo = "TestSw-A" };
            // B offers no service, using the constant for that case; A's port 5150 is read back
            // through B's FindPeers once the joins are seen.
            var b = new SNEBSClient("Media Manager", "Test Manager", SNEBSConstants.SNEBS_SERVICE_PORT_NONEAVAILABLE) { SwSerialNo = "TestSw-B" };
            a.OnJoin += p => add("A join " + p.SwSerialNo);
            b.OnJoin += p => add("B join " + p.SwSerialNo);
            b.OnUpdate += p => add("B update " + p.SwSerialNo);
            b.OnLeave += p => add("B leave " + p.SwSerialNo);
            b.OnMessage += m => add("B msg " + m.URI + " " + m.BodyAsString);
            try
            {
                a.Start();
                b.Start();
                // Both joins must be seen before any message is sent, and discovery gets the
                // longest wait of all the steps.
                Assert.True(Net.WaitFor(() => seen("A join TestSw-B") && seen("B join TestSw-A"), 15000), "joins");
                Assert.Equal(5150, b.FindPeers("Akemi Server").Single(p => p.SwSerialNo == "TestSw-A").SvcPort);

                Assert.True(a.SendEventMsg("/test/all", "hi"));
                Assert.True(Net.WaitFor(() => seen("B msg /test/all hi"), 3000), "broadcast");

                // A destination that no client holds is sent before the two directed messages, so
                // once those reach B the stray message's absence can be checked without a separate
                // wait.
                a.SendEventMsg("/test/other", "x", "TestSw-Nobody");
                a.SendEventMsg("/test/direct", "1", "TestSw-B");
                a.SendEventMsg("/test/direct", "2", "TestSw-B");
                Assert.True(Net.WaitFor(() => seen("B msg /test/direct 1") && seen("B msg /test/direct 2"), 3000), "directed");
                Assert.False(seen("B msg /test/other x"));

                // The pause lets late events from the earlier steps arrive before the log is
                // cleared, so the update awaited next can only come from the ping.
                System.Threading.Thread.Sleep(300);
                lock (log) log.Clear();
                b.SendPing("TestSw-A");
                Assert.True(Net.WaitFor(() => seen("B update TestSw-A"), 6000), "ping answered");

                // Stopping A, without disposing it yet, is what should make B report the leave;
                // after that B's FindPeer for A returns null.
                a.Stop();
                Assert.True(Net.WaitFor(() => seen("B leave TestSw-A"), 3000), "leave");
                Assert.Null(b.FindPeer("TestSw-A"));
            }
            finally
            {
                // Both clients are disposed even when an assertion throws, so a failed run does
                // not leave them running.
                a.Dispose();
                b.Dispose();
            }
        }
    }
}
