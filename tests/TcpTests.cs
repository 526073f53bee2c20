/*
 * Exercises the MediaLib.Tcp classes over loopback. SocketWrapper carries length-prefixed packets
 * and reports disconnection; TcpListenerWrappper accepts connections on a list of address and port
 * pairs. LoopbackServer joins the two as a server would. Most tests connect a client SocketWrapper
 * or a raw TcpClient to it and take the accepted peer from its Peers queue. Packets from all of
 * the server's peers go into one shared Received queue, while the client's packets and disconnect
 * notice go into fields of the test class. Every wait has a timeout of a few seconds, so a missing
 * packet fails the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MediaLib;
using MediaLib.Tcp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A TcpListenerWrappper on a free loopback port that wraps each accepted socket in a
    /// started SocketWrapper, the way a server using MediaLib joins the two.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        public readonly int Port;
        public readonly BlockingCollection<SocketWrapper> Peers = new BlockingCollection<SocketWrapper>();
        public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();
        readonly TcpListenerWrappper listener;

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and released so the
            // listener can take it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public LoopbackServer(params IPAddress[] addresses)
        {
            Port = FreePort();
            if (addresses.Length == 0) addresses = new[] { IPAddress.Loopback };
            listener = new TcpListenerWrappper(
                addresses.Select(a => new KeyValuePair<IPAddress, int>(a, Port)).ToList(),
                s =>
                {
                    // Each accepted socket becomes a started SocketWrapper whose packets all feed
                    // the shared Received queue.
                    var peer = new SocketWrapper(s, (m, d) => Received.Add(d), m => { });
                    peer.Start();
                    Peers.Add(peer);
                });
            Assert.True(listener.Start());
        }

        /// <summary>
        /// The listener starts listening on its own thread after Start returns, so the first
        /// tries to connect may be refused.
        /// </summary>
        public static void Retry(Func<bool> connect)
        {
            // Up to 50 tries 20 ms apart, about 1 s in all.
            for (int i = 0; i < 50 && !connect(); i++)
            {
                Thread.Sleep(20);
            }
        }

        public static bool TryConnect(TcpClient c, IPAddress address, int port)
        {
            try
            {
                c.Connect(address, port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public SocketWrapper NextPeer()
        {
            SocketWrapper peer;
            // Waits up to 5 s for an accepted connection; each call takes a different peer.
            Assert.True(Peers.TryTake(out peer, 5000));
            return peer;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    public class SocketWrapperTests : IDisposable
    {
        readonly LoopbackServer server = new LoopbackServer();
        readonly BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
        readonly ManualResetEventSlim disconnected = new ManualResetEventSlim();
        SocketWrapper client;

        SocketWrapper Client(int port)
        {
            // A new wrapper is made on every call, so each retry in Connect uses a fresh object,
            // and client ends as the last one tried.
            client = new SocketWrapper(IPAddress.Loopback, port, (m, d) => received.Add(d), m => disconnected.Set());
            return client;
        }

        void Connect()
        {
            LoopbackServer.Retry(() => Client(server.Port).Open());
            Assert.True(client.IsOpen);
        }

        static byte[] Take(BlockingCollection<byte[]> from)
        {
            byte[] data;
            Assert.True(from.TryTake(out data, 5000));
            return data;
        }

        public void Dispose()
        {
            if (client != null) client.Close();
            server.Dispose();
        }

        [Fact]
        public void BothSidesSendAndReceiveLengthPrefixedPackets()
        {
            Connect();
            Assert.True(client.Start());
            SocketWrapper peer = server.NextPeer();

            // A 20000-byte packet sent after a short one must come out whole and in send order.
            byte[] large = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            Assert.True(client.Send(new byte[] { 1, 2, 3 }));
            Assert.True(client.Send(large));
            Assert.Equal(new byte[] { 1, 2, 3 }, Take(server.Received));
            Assert.Equal(large, Take(server.Received));

            Assert.True(peer.Send(new byte[] { 9 }));
            Assert.Equal(new byte[] { 9 }, Take(received));
            Assert.Equal(server.Port, client.RemoteEndPoint.Port);
            peer.Close();
        }

        [Fact]
        public void ALengthThatArrivesInTwoReadsStillGivesWholePackets()
        {
            using (var c = new TcpClient { NoDelay = true })
            {
                LoopbackServer.Retry(() => LoopbackServer.TryConnect(c, IPAddress.Loopback, server.Port));
                server.NextPeer();
                NetworkStream stream = c.GetStream();
                // The first write carries only half of the 4-byte little-endian length 6, and the
                // pause lets the server read it alone. The rest completes the length and brings
                // the six bytes, followed by a second packet of length 1 holding 0x7f.
                stream.Write(new byte[] { 6, 0 }, 0, 2);
                Thread.Sleep(300);
                byte[] rest = { 0, 0, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 1, 0, 0, 0, 0x7f };
                stream.Write(rest, 0, rest.Length);

                Assert.Equal(new byte[] { 0x21, 0x22, 0x23, 0x24, 0x25, 0x26 }, Take(server.Received));
                Assert.Equal(new byte[] { 0x7f }, Take(server.Received));
            }
        }

        [Fact]
        public void AClosedPeerIsFoundBySendsAndReported()
        {
            Connect();
            Assert.True(client.Start());
            server.NextPeer().Close();

            bool sent = true;
            // A send to a closed peer can still succeed at first, so a send is tried every 50 ms,
            // up to 10 times, until one fails.
            for (int i = 0; i < 10 && sent; i++)
            {
                Thread.Sleep(50);
                sent = client.Send(new byte[] { 1 });
            }
            Assert.False(sent);
            Assert.True(disconnected.Wait(5000));
            Assert.False(client.IsOpen);
        }

        [Fact]
        public void APeerThatClosesIsReportedWithoutSendsOrPings()
        {
            Connect();
            Assert.True(client.Start());
            server.NextPeer().Close();

            // No send runs here, so the disconnect callback must come from the client noticing the
            // close on its own within 2 s.
            Assert.True(disconnected.Wait(2000));
            Assert.False(client.IsOpen);
        }

        [Fact]
        public void AnIdleLinkSendsEmptyPacketsAsPings()
        {
            // A plain TcpListener acts as the peer, so the test sees the raw bytes the client
            // sends.
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                Assert.True(Client(((IPEndPoint)peer.LocalEndpoint).Port).Open());
                // With 50 ms between pings, several arrive well within the 5 s read timeout.
                client.PingIntervalMilliSec = 50;
                Assert.True(client.Start());
                using (TcpClient accepted = peer.AcceptTcpClient())
                {
                    accepted.ReceiveTimeout = 5000;
                    // An empty packet is only a zero length, so two pings arrive as eight zero
                    // bytes; the loop reads until all eight have come.
                    byte[] pings = new byte[8];
                    for (int got = 0; got < pings.Length; )
                    {
                        got += accepted.GetStream().Read(pings, got, pings.Length - got);
                    }
                    Assert.Equal(new byte[8], pings);
                }
            }
            finally
            {
                peer.Stop();
            }
        }

        [Fact]
        public void NothingListeningMeansNoOpenAndNoSend()
        {
            // Nothing listens on the freed port, so Open fails, and Start and Send on the unopened
            // wrapper return false.
            Assert.False(Client(LoopbackServer.FreePort()).Open());
            Assert.False(client.Start());
            Assert.False(client.Send(new byte[] { 1 }));
        }
    }

    public class TcpListenerWrappperTests
    {
        [Fact]
        public void AcceptsAndHandsEachSocketOn()
        {
            // A second loopback address, so the server listens on two addresses with one port.
            IPAddress second = IPAddress.Parse("127.0.0.2");
            using (var server = new LoopbackServer(IPAddress.Loopback, second))
            using (var c1 = new TcpClient())
            using (var c2 = new TcpClient())
            {
                LoopbackServer.Retry(() => LoopbackServer.TryConnect(c1, IPAddress.Loopback, server.Port));
                LoopbackServer.Retry(() => LoopbackServer.TryConnect(c2, second, server.Port));
                // The local address of each accepted socket shows which listener took it, and both
                // addresses must appear.
                var locals = new[] { server.NextPeer(), server.NextPeer() }.Select(p => p.LocalEndPoint.Address).ToList();
                Assert.Contains(IPAddress.Loopback, locals);
                Assert.Contains(second, locals);
            }
        }

        [Fact]
        public void AnEmptyOrMissingAddressListThrows()
        {
            SocketConnectCallback cb = s => { };
            // An empty address list throws ArithmeticException and a null list throws
            // ArgumentNullException.
            Assert.Throws<ArithmeticException>(() => new TcpListenerWrappper(new List<KeyValuePair<IPAddress, int>>(), cb));
            Assert.Throws<ArgumentNullException>(() => new TcpListenerWrappper(null, cb));
        }
    }
}
