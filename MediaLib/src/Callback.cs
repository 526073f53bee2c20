/*
 * Delegate signatures for accepted sockets, disconnection and received data.
 */
using System.Net.Sockets;

namespace MediaLib
{
    public delegate void SocketConnectCallback(Socket s);
    public delegate void ConnectionCallback(Media sender);
    public delegate void RxCallback(Media sender, byte[] Data);
}
