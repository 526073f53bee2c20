/*
 * Carries length-prefixed packets over a TCP socket, either one accepted elsewhere or one it
 * connects itself in Open. Each packet is a four-byte length in BitConverter's machine byte order
 * followed by the payload. Start arms an asynchronous receive chain that reads the length and then
 * the payload, and starts a ping thread that sends an empty packet after each interval without
 * traffic. Send works only while started, and errors or a peer close while open end in Close and
 * the disconnect callback.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace MediaLib.Tcp
{
    public class SocketWrapper : Media
    {
        /// <summary>
        /// Used by Open; the constructor that takes an existing socket leaves them unset.
        /// </summary>
        public IPAddress Addr;
        public int Port;
        /// <summary>
        /// Null when there is no socket or it cannot report an endpoint, for example once it is
        /// closed.
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get
            {
                IPEndPoint ep = null;
                if(Socket != null)
                {
                    try
                    {
                        ep = Socket.LocalEndPoint as IPEndPoint;
                    }
                    catch(Exception)
                    {
                        ep = null;
                    }
                }
                return ep;
            }
        }
        public IPEndPoint RemoteEndPoint
        {
            get
            {
                IPEndPoint ep = null;
                if (Socket != null)
                {
                    try
                    {
                        ep = Socket.RemoteEndPoint as IPEndPoint;
                    }
                    catch (Exception)
                    {
                        ep = null;
                    }
                }
                return ep;
            }
        }
        
        /// <summary>
        /// Setting it wakes the ping thread, which then starts a new wait with the new interval.
        /// </summary>
        public int PingIntervalMilliSec
        {
            get
            {
                return pingIntervalMilliSec;
            }
            set
            {
                pingIntervalMilliSec = value;
                pingEvent.Set();
            }
        }

        private Socket Socket;
        /// <summary>
        /// Volatile because the ping thread and receive callbacks read it while Start and Stop
        /// change it on other threads.
        /// </summary>
        private volatile bool running;
        /// <summary>
        /// Collects the four-byte length prefix, possibly across several reads.
        /// </summary>
        private byte[] LengthField;
        private byte[] RxData;
        /// <summary>
        /// Bytes received so far into LengthField or RxData, whichever is being filled.
        /// </summary>
        private int RxLen;
        private int RxExpected;
        /// <summary>
        /// Caps the first payload allocation, so a large declared length is not allocated in full
        /// before its data arrives.
        /// </summary>
        private const int RxInitialBufferSize = 8192;
        private AsyncCallback asyncCallback;
        
        /// <summary>
        /// Serialises Send, so frames from the caller and the ping thread do not interleave on the
        /// stream.
        /// </summary>
        private object syncObj = new object();
        private int pingIntervalMilliSec = 10000;

        /// <summary>
        /// Signalled by each send, receive, interval change and Stop, to restart or end the ping
        /// wait.
        /// </summary>
        private AutoResetEvent pingEvent;
        private Thread pingThread;

        /// <summary>
        /// Wraps a socket that is already connected, such as one from TcpListenerWrappper, so it
        /// starts open and Open has nothing to do.
        /// </summary>
        public SocketWrapper(Socket s, RxCallback rx, ConnectionCallback disconnect)
            : base(rx, disconnect)
        {
            Socket = s;
            try
            {
                // Reading RemoteEndPoint makes a null or disposed socket fail construction; the
                // value itself is not used.
                IPEndPoint endPoint = Socket.RemoteEndPoint as IPEndPoint;
            }
            catch (Exception e)
            {
                throw e;
            }
            IsOpen = true;
            running = false;
            LengthField = new byte[4];
            asyncCallback = new AsyncCallback(ReadCallback);
            RxData = null;
            RxLen = 0;
            pingEvent = new AutoResetEvent(false);
            pingThread = null;
        }

        /// <summary>
        /// Creates an unconnected stream socket of the address's family; any family other than IPv4
        /// or IPv6 is rejected with ArgumentException.
        /// </summary>
        public SocketWrapper(IPAddress addr, int port, RxCallback rx, ConnectionCallback disconnect)
        : base(rx, disconnect)
        {
            if (addr.AddressFamily == AddressFamily.InterNetwork)
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            else if (addr.AddressFamily == AddressFamily.InterNetworkV6)
            {
                Socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            }
            else
            {
                throw new ArgumentException();
            }
            Addr = addr;
            Port = port;
            IsOpen = false;
            running = false;
            LengthField = new byte[4];
            asyncCallback = new AsyncCallback(ReadCallback);
            RxData = null;
            RxLen = 0;
            pingEvent = new AutoResetEvent(false);
            pingThread = null;
        }

        /// <summary>
        /// Connects synchronously, and a failed connect returns false and leaves the wrapper
        /// closed. Socket is assigned only in the constructors, so after Close a later Open fails.
        /// </summary>
        public override bool Open()
        {
            if (IsOpen)
            {
                return true;
            }
            try
            {
                Socket.Connect(Addr, Port);
            }
            catch (Exception)
            {
                return false;
            }
            IsOpen = true;
            return true;
        }

        /// <summary>
        /// Closing twice returns true. Stop runs first, so the receive callback completed by
        /// closing the socket sees running false and returns.
        /// </summary>
        public override bool Close()
        {
            if (!IsOpen)
            {
                return true;
            }
            Stop();
            Socket.Close();
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// The first receive asks for the four length bytes, and its callback keeps the chain
        /// going. Any exception here returns false.
        /// </summary>
        public override bool Start()
        {
            if (!IsOpen)
            {
                return false;
            }
            if (running)
            {
                return true;
            }
            try
            {
                RxLen = 0;
                Socket.BeginReceive(LengthField, 0, LengthField.Length, SocketFlags.None, asyncCallback, Socket);
                running = true;
                pingThread = new Thread(PingLoop);
                pingThread.Name = "ping to " + Socket.RemoteEndPoint.ToString();
                pingThread.Start();
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Leaves the socket open. The pending receive returns without posting another when it
        /// completes, and the ping thread wakes and exits.
        /// </summary>
        public override bool Stop()
        {
            if (!running)
            {
                return true;
            }
            running = false;
            pingEvent.Set();
            return true;
        }

        /// <summary>
        /// WaitOne returns true when traffic or Stop signals the event, so a ping goes out only
        /// after a full interval with no send or receive. The empty array becomes a bare zero
        /// length prefix, which the peer's ReadCallback consumes without delivering anything. A
        /// failed send ends the thread.
        /// </summary>
        private void PingLoop()
        {
            byte[] data = new byte[0];

            while (running)
            {
                if (!pingEvent.WaitOne(pingIntervalMilliSec))
                {
                    if(!Send(data))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each completion handles one read and posts the next, so one receive is outstanding at a
        /// time. RxData is null while the prefix is read and holds the partial packet afterwards.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {
            int readSize = 0;
            if (!running)
            {
                return;
            }
            try
            {
                readSize = Socket.EndReceive(ar);
                if (0 < readSize)
                {
                    // Incoming traffic postpones the next ping.
                    pingEvent.Set();
                    if (RxData == null)
                    {
                        // Packet length area; the four bytes may come in more than one read.
                        RxLen += readSize;
                        if (RxLen == LengthField.Length)
                        {
                            // Decoded in machine byte order, like Send. A length of zero, as sent
                            // by pings, or a negative length leaves RxData null, so the next read
                            // starts a new prefix.
                            RxLen = BitConverter.ToInt32(LengthField, 0);
                            if (0 < RxLen)
                            {
                                RxExpected = RxLen;
                                // Example: a 20000-byte packet starts with an 8192-byte buffer,
                                // which grows to 16384 and then to 20000.
                                RxData = new byte[Math.Min(RxExpected, RxInitialBufferSize)];
                            }
                            RxLen = 0;
                        }
                    }
                    else
                    {
                        // Packet data area
                        RxLen += readSize;
                        if (RxExpected == RxLen)
                        {
                            // The filled array is handed over and forgotten, so the callback owns
                            // it. Delivery runs on this thread before the next read is posted.
                            SendReceiveEvent(RxData);
                            RxData = null;
                            RxLen = 0;
                        }
                        else if (RxData.Length == RxLen)
                        {
                            // Grow the buffer as the data arrives.
                            Array.Resize(ref RxData, (int)Math.Min(RxExpected, (long)RxData.Length * 2));
                        }
                    }
                    if (running)
                    {
                        if (RxData == null)
                        {
                            // Asks only for the bytes still missing from the prefix or payload, so
                            // a read never runs into the next packet.
                            Socket.BeginReceive(LengthField, RxLen, LengthField.Length - RxLen, SocketFlags.None, asyncCallback, Socket);
                        }
                        else
                        {
                            Socket.BeginReceive(RxData, RxLen, RxData.Length - RxLen, SocketFlags.None, asyncCallback, Socket);
                        }
                    }
                }
                else if (IsOpen) // The peer closed the connection.
                {
                    Close();
                    SendDisconnectEvent();
                }
            }
            catch
            {
                if (IsOpen) // Errors will occur after closing
                {
                    Close();
                    SendDisconnectEvent();
                }
            }
        }

        /// <summary>
        /// Prefixes the payload with its length and loops because Socket.Send may accept only part
        /// of the frame. Returns false before Start, after Stop or once closed.
        /// </summary>
        public override bool Send(byte[] Data)
        {
            if (!running || !IsOpen)
            {
                return false;
            }
            byte[] send = new byte[Data.Length + 4];
            // Machine byte order, matching BitConverter.ToInt32 in ReadCallback.
            BitConverter.GetBytes(Data.Length).CopyTo(send, 0);
            Data.CopyTo(send, 4);
            try
            {
                int writeLen = 0;
                lock (syncObj)
                {
                    while (writeLen != send.Length)
                    {
                        writeLen += Socket.Send(send, writeLen, send.Length - writeLen, SocketFlags.None);
                    }
                }
            }
            catch (Exception)
            {
                if (IsOpen) // Errors will occur after closing
                {
                    Close();
                    SendDisconnectEvent();
                }
                return false;
            }
            // A successful send postpones the next ping.
            pingEvent.Set();
            return true;
        }
    }
}
