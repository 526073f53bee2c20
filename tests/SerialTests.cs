/*
 * Tests the Serial class end to end over a Unix pseudo-terminal. Serial opens the slave device as
 * its port, and the test writes and reads raw bytes on the master side through libc calls. Each
 * test starts Serial in one framing mode, checks the exact bytes put on the wire for a packet, and
 * feeds frames back. It raises SerialPort's DataReceived itself by reflection, once the bytes are
 * known to be buffered. The packets that Serial hands to its receive callback are collected in a
 * list and compared.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MediaLib;
using MediaLib.Serial;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A pty pair: Serial opens the slave path, the test reads and writes the master end.
    /// </summary>
    sealed class PtyPair : IDisposable
    {
        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern int ptsname_r(int fd, StringBuilder buf, IntPtr len);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc")] static extern int close(int fd);

        int master;
        public readonly string SlavePath;

        public PtyPair()
        {
            master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
            // The slave side can be opened only after grantpt and unlockpt succeed on the master.
            Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            var name = new StringBuilder(256);
            Assert.Equal(0, ptsname_r(master, name, (IntPtr)name.Capacity));
            SlavePath = name.ToString();
        }

        public void Write(byte[] data)
        {
            Assert.Equal(data.Length, (int)write(master, data, (IntPtr)data.Length));
        }

        /// <summary>Reads until count bytes came or nothing more comes within a second.</summary>
        public byte[] Read(int count)
        {
            var got = new List<byte>();
            var buf = new byte[4096];
            var fd = new PollFd { fd = master, events = 1 };
            // Before each read it waits up to a second for readable data, so a stream that stops
            // ends by timeout rather than blocking.
            while (got.Count < count && poll(ref fd, 1, 1000) > 0)
            {
                int n = (int)read(master, buf, (IntPtr)buf.Length);
                if (n <= 0) break;
                got.AddRange(buf.Take(n));
            }
            return got.ToArray();
        }

        /// <summary>Closes the device side once, as a device that goes away.</summary>
        public void Dispose()
        {
            // Setting the descriptor to -1 makes a second Dispose close nothing, as when a test
            // has already disposed the pair itself.
            if (master >= 0) close(master);
            master = -1;
        }
    }

    public class SerialTests : IDisposable
    {
        /// <summary>
        /// SerialPort keeps the method that raises DataReceived non-public, so it is looked up by
        /// reflection once for all tests.
        /// </summary>
        static readonly MethodInfo OnDataReceived = typeof(SerialPort).GetMethod(
            "OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null,
            new[] { typeof(SerialDataReceivedEventArgs) }, null);

        readonly PtyPair pty = new PtyPair();
        readonly List<byte[]> received = new List<byte[]>();
        Serial serial;

        Serial Start(SerialMode mode, int initBufSize = 1024)
        {
            // Received packets go into the list; the second callback does nothing.
            serial = new Serial(pty.SlavePath, (s, d) => received.Add(d), s => { }, mode, 115200, initBufSize);
            Assert.True(serial.Open(), "the pty did not open: is stubs/ptyshim.c preloaded?");
            Assert.True(serial.Start());
            return serial;
        }

        /// <summary>
        /// Writes bytes to the device side and raises DataReceived the way the host would once
        /// they have arrived.
        /// </summary>
        void Arrive(byte[] bytes)
        {
            pty.Write(bytes);
            // Waits up to about 1 s until the port has buffered every written byte, so the handler
            // sees the whole input in one event.
            for (int i = 0; i < 100 && serial.serialPort.BytesToRead < bytes.Length; i++)
            {
                Thread.Sleep(10);
            }
            // The event-args constructor is also non-public, hence CreateInstance with NonPublic
            // binding.
            var args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { SerialData.Chars }, null);
            OnDataReceived.Invoke(serial.serialPort, new object[] { args });
        }

        static byte[] Hex(string s)
        {
            return s.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
        }

        public void Dispose()
        {
            if (serial != null) serial.Close();
            pty.Dispose();
        }

        /// <summary>
        /// RFC1662 frames put 7e around the packet and send a 7e or 7d inside it as 7d followed by
        /// the byte xor 0x20, so 01 7e 7d 02 becomes 7e 01 7d 5e 7d 5d 02 7e. BISYNC starts with 16
        /// 16 02 and a length byte, puts 10 before any 02, 03, 10 or 16 in the length and the data,
        /// and ends with 03: the 16-byte packet has length 10, sent as 10 10. RFC1662Long adds a
        /// two-byte little-endian length, 03 00, after the opening 7e.
        /// </summary>
        [Theory]
        [InlineData(SerialMode.RFC1662, "01 7e 7d 02", "7e 01 7d 5e 7d 5d 02 7e")]
        [InlineData(SerialMode.BISYNC, "02 03 10 16 41 42 43 44 45 46 47 48 49 4a 4b 4c",
            "16 16 02 10 10 10 02 10 03 10 10 10 16 41 42 43 44 45 46 47 48 49 4a 4b 4c 03")]
        [InlineData(SerialMode.RFC1662Long, "7e 7d 41", "7e 03 00 7d 5e 7d 5d 41 7e")]
        public void SendsTheFrameAndReceivesTwoFramesBack(SerialMode mode, string packet, string frame)
        {
            Start(mode);

            Assert.True(serial.Send(Hex(packet)));
            // Asking for one byte more than the frame makes the read end on its timeout, so a
            // stray extra byte would fail the comparison.
            Assert.Equal(Hex(frame), pty.Read(Hex(frame).Length + 1));

            // Two frames back to back in one arrival must come out as two separate packets.
            Arrive(Hex(frame + " " + frame));
            Assert.Equal(new[] { Hex(packet), Hex(packet) }, received);
        }

        [Fact]
        public void Rfc1662PacketLongerThanTheBufferArrivesWhole()
        {
            Start(SerialMode.RFC1662, 4);
            // 20 bytes with a 7e at index 4 go out as 21 escaped bytes plus two flags, 23 in all,
            // far beyond the 4-byte starting buffer, and must still arrive as one packet.
            byte[] packet = Enumerable.Range(0, 20).Select(i => (byte)(i == 4 ? 0x7e : i + 1)).ToArray();
            Assert.True(serial.Send(packet));

            Arrive(pty.Read(packet.Length + 3));
            Assert.Equal(new[] { packet }, received);
        }

        /// <summary>
        /// The first frame claims a length it does not carry, 5 against 4 bytes for BISYNC and 2
        /// against 3 for RFC1662Long, so it is dropped and only the good frame after it delivers
        /// 0x41.
        /// </summary>
        [Theory]
        [InlineData(SerialMode.BISYNC, "16 16 02 05 41 42 43 44 03", "16 16 02 01 41 03")]
        [InlineData(SerialMode.RFC1662Long, "7e 02 00 41 42 43 7e", "7e 01 00 41 7e")]
        public void DropsAFrameWhoseLengthDoesNotMatch(SerialMode mode, string bad, string good)
        {
            Start(mode);
            Arrive(Hex(bad + " " + good));
            Assert.Equal(new[] { new byte[] { 0x41 } }, received);
        }

        [Fact]
        public void StopUnsubscribesAndCloseClosesThePort()
        {
            Start(SerialMode.RFC1662);
            // After Stop, bytes that arrive no longer reach the callback, though the port stays
            // open until Close.
            Assert.True(serial.Stop());
            Arrive(Hex("7e 41 7e"));
            Assert.Empty(received);

            Assert.True(serial.Close());
            Assert.False(serial.IsOpen);
            // Cleared so that Dispose does not close it a second time.
            serial = null;
        }

        [Fact]
        public void RefusesWhatTheFramingCannotCarry()
        {
            Start(SerialMode.BISYNC);
            // BISYNC's single length byte cannot express 256, so the send is refused; a null
            // packet is refused as well.
            Assert.False(serial.Send(new byte[256]));
            serial.Close();

            Start(SerialMode.RFC1662Long);
            Assert.False(serial.Send(null));
        }

        [Fact]
        public void SendsAfterTheDeviceWentAwayReturnFalse()
        {
            Start(SerialMode.RFC1662);
            // Closing the master end makes the next send fail and leaves Serial reporting itself
            // closed.
            pty.Dispose();
            Assert.False(serial.Send(new byte[] { 1 }));
            Assert.False(serial.IsOpen);
            Assert.False(serial.Send(new byte[] { 2 }));
        }
    }
}
