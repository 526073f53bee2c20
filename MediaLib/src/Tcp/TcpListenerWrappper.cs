/*
 * Accepts TCP connections on a list of address and port pairs and passes each accepted socket to
 * one callback. Start binds one socket per IPv4 or IPv6 entry, skipping other families, and gives
 * each to a SocketListener. Its short-lived thread begins listening and issues the first
 * asynchronous accept, and each completed accept posts the next while the listener is started. A
 * failure during Start closes everything started so far, and Stop closes all listeners so that
 * Start can bind again.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace MediaLib.Tcp
{
    public class TcpListenerWrappper
    {
        /// <summary>
        /// Signature SocketListener uses to report each accepted socket back to the outer wrapper.
        /// </summary>
        private delegate void Callback(Socket s);

        private List<KeyValuePair<IPAddress, int>> ListenAddrs;
        protected SocketConnectCallback ConnectionCallback;

        /// <summary>
        /// Owns one bound socket and the accept loop running on it.
        /// </summary>
        private class SocketListener
        {
            private Socket Socket;
            private Thread th;
            private AsyncCallback callback;
            private Callback Connected;

            public bool Started { get; private set; }

            public SocketListener(Socket s, Callback c)
            {
                Socket = s;
                Connected = c;
                callback = new AsyncCallback(AcceptCallback);
            }
            /// <summary>
            /// A second call does nothing; Started is set once the thread has been started.
            /// </summary>
            public void Start()
            {
                if (Started)
                {
                    return;
                }

                th = new Thread(Run);
                th.Start();
                Started = true;
            }

            /// <summary>
            /// Clearing Started first stops AcceptCallback from posting another accept. The thread
            /// has usually returned already after its first accept, and any exception from aborting
            /// it is ignored.
            /// </summary>
            public void Stop()
            {
                if (!Started)
                {
                    return;
                }
                Started = false;
                try
                {
                    th.Abort();
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Closing the socket completes the pending accept, and because Started is already
            /// false, its callback does nothing more.
            /// </summary>
            public void Close()
            {
                Stop();
                Socket.Close();
            }

            /// <summary>
            /// Runs once: Listen with a backlog of 100 and the first BeginAccept, after which
            /// accepting continues on thread-pool callbacks. Errors are only printed.
            /// </summary>
            private void Run()
            {
                try
                {
                    Socket.Listen(100);
                    Socket.BeginAccept(callback, Socket);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            /// <summary>
            /// Acts only while started: it ends the accept, hands the new socket on, then posts the
            /// next accept on the same listening socket.
            /// </summary>
            private void AcceptCallback(IAsyncResult ar)
            {
                try
                {
                    if (Started)
                    {
                        Socket listener = (Socket)ar.AsyncState;
                        Socket socket = listener.EndAccept(ar);
                        // Connected is TcpConnected, which swallows exceptions from the user's
                        // callback, so a faulty handler does not stop accepting.
                        Connected(socket);
                        Socket.Listen(100);
                        Socket.BeginAccept(callback, Socket);
                    }
                }
                catch (Exception)
                {
                    // A failed accept, such as a client that reset during the handshake, is
                    // dropped, and the listener goes on accepting.
                    try
                    {
                        if (Started)
                        {
                            Socket.BeginAccept(callback, Socket);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// One entry per listener that has bound; Stop closes and clears them.
        /// </summary>
        private List<SocketListener> ListenSocket;

        /// <summary>
        /// Null arguments throw ArgumentNullException and an empty list throws ArithmeticException.
        /// The list is kept by reference, not copied.
        /// </summary>
        public TcpListenerWrappper(List<KeyValuePair<IPAddress, int>> ListenAddrs, SocketConnectCallback ConnectionCallback)
        {
            if (ListenAddrs == null || ConnectionCallback == null)
            {
                throw new ArgumentNullException();
            }
            if (ListenAddrs.Count == 0)
            {
                throw new ArithmeticException();
            }
            this.ListenAddrs = ListenAddrs;
            this.ConnectionCallback = ConnectionCallback;
            ListenSocket = new List<SocketListener>();
        }
        /// <summary>
        /// Returns true even when every entry was skipped for an unsupported family. On any failure
        /// the failed socket is closed, all listeners already started are stopped, and false is
        /// returned.
        /// </summary>
        public bool Start()
        {
            Callback cb = new Callback(TcpConnected);
            foreach (KeyValuePair<IPAddress, int> kvp in ListenAddrs)
            {
                Socket socket = null;
                try
                {
                    if (kvp.Key.AddressFamily == AddressFamily.InterNetwork || kvp.Key.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        socket = new Socket(kvp.Key.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    }
                    else
                    {
                        continue;// not supported AddressFamily
                    }
                    // Binding happens on the caller's thread, so an address that cannot be bound
                    // fails Start at once.
                    socket.Bind(new IPEndPoint(kvp.Key, kvp.Value));
                    SocketListener listener = new SocketListener(socket, cb);
                    ListenSocket.Add(listener);
                    listener.Start();
                }
                catch (Exception)
                {
                    // A socket that failed to bind is not in ListenSocket, so Stop does not close it.
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    Stop();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clearing the list lets a later Start bind fresh sockets.
        /// </summary>
        public void Stop()
        {
            foreach (SocketListener s in ListenSocket)
            {
                s.Close();
            }
            ListenSocket.Clear();
        }

        /// <summary>
        /// Exceptions from the user's callback are swallowed so accepting continues. The accepted
        /// socket is not closed here, even when the callback throws.
        /// </summary>
        private void TcpConnected(Socket s)
        {
            try
            {
                ConnectionCallback(s);
            }
            catch { }
        }

    }
}
