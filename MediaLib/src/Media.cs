/*
 * Base class for a transport that is opened, started, used with Send and closed, and that reports
 * received blocks and disconnection through two callbacks fixed at construction. Received data
 * reaches its callback synchronously on the thread that parsed it. Disconnection is reported on
 * the thread pool and completed by EndSendEvent.
 */
using System;

namespace MediaLib
{
    public abstract class Media
    {
        public abstract bool Open();
        public abstract bool Close();
        public abstract bool Start();
        public abstract bool Stop();
        public abstract bool Send(byte[] data);

        public virtual bool IsOpen { get; protected set; }
        
        protected RxCallback RxCallback;
        protected ConnectionCallback DisconnectCallback;

        protected Media(RxCallback rx, ConnectionCallback disconnect)
        {
            if (rx == null || disconnect == null)
            {
                throw new ArgumentNullException();
            }
            RxCallback = rx;
            DisconnectCallback = disconnect;
        }

        protected void SendDisconnectEvent()
        {
            if (DisconnectCallback != null)
            {
                // The delegate itself is passed as the async state, so EndSendEvent can tell which
                // callback to finish.
                DisconnectCallback.BeginInvoke(this, EndSendEvent, DisconnectCallback);
            }
        }
        protected void SendReceiveEvent(byte[] Data)
        {
            if (RxCallback != null)
            {
                RxCallback(this, Data);
            }
        }
        private void EndSendEvent(IAsyncResult ar)
        {
            if (ar.AsyncState == DisconnectCallback)
            {
                DisconnectCallback.EndInvoke(ar);
            }
            else if (ar.AsyncState == RxCallback)
            {
                RxCallback.EndInvoke(ar);
            }
        }
    }
}
