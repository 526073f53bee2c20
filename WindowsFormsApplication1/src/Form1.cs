/*
 * Toggles a TCP connection from the button: Connect parses the address:port text, opens a
 * SocketWrapper and starts a RateMeasure fed by each received block's length, and Disconnect
 * closes and drops both. The disconnect callback and rate updates are handed to the form thread
 * with BeginInvoke and are ignored once the object that raised them is no longer current.
 */
using System;
using System.Windows.Forms;

using Common;
using MediaLib;
using MediaLib.Tcp;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// TCPのデータ源に接続し、受信レートを表示するメインウィンドウです。
    /// </summary>
    public partial class Form1 : Form
    {
        private SocketWrapper socket;
        private RateMeasure rateMeasure;

        public Form1()
        {
            InitializeComponent();
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (socket == null)
            {
                Connect();
            }
            else
            {
                Disconnect();
            }
        }

        /// <summary>
        /// 「address:port」に接続し、受信レートの計測を始めます。
        /// </summary>
        private void Connect()
        {
            SerializableEndPoint ep;
            try
            {
                ep = SerializableEndPoint.Parse(textBoxAddress.Text);
            }
            catch (Exception)
            {
                labelRate.Text = "bad address:port";
                return;
            }

            // The socket and meter are stored only after Open succeeds, so a failed attempt leaves
            // the form disconnected and the button still connects.
            SocketWrapper s = new SocketWrapper(ep.Address, ep.Port, Received, Disconnected);
            if (!s.Open())
            {
                labelRate.Text = "cannot connect to " + ep;
                return;
            }
            rateMeasure = new RateMeasure(1000);
            rateMeasure.RateUpdated += RateUpdated;
            rateMeasure.Start();
            socket = s;
            socket.Start();
            buttonConnect.Text = "Disconnect";
            labelRate.Text = "connected";
        }

        /// <summary>
        /// 接続を閉じ、計測を止めます。
        /// </summary>
        private void Disconnect()
        {
            if (socket == null)
            {
                return;
            }
            socket.Close();
            socket = null;
            rateMeasure.Stop();
            rateMeasure = null;
            buttonConnect.Text = "Connect";
            labelRate.Text = "disconnected";
        }

        private void Received(Media sender, byte[] Data)
        {
            // Copied to a local because Disconnect can null the field between the check and the
            // call.
            RateMeasure m = rateMeasure;
            if (m != null)
            {
                m.Recive(Data.Length);
            }
        }

        private void Disconnected(Media sender)
        {
            BeginInvoke(new Action(() =>
            {
                // A callback from a socket already replaced or closed through the button does
                // nothing.
                if (sender == socket)
                {
                    Disconnect();
                }
            }));
        }

        /// <summary>
        /// 計測スレッドから呼ばれるため、表示はフォームのスレッドで行います。
        /// </summary>
        private void RateUpdated(object sender, EventArgs e)
        {
            RateMeasure m = (RateMeasure)sender;
            BeginInvoke(new Action(() =>
            {
                // Updates from a meter that has since been stopped or replaced are dropped so they
                // cannot overwrite the status text; {0:0} rounds the rate to a whole number.
                if (m == rateMeasure)
                {
                    labelRate.Text = string.Format("{0:0} bps", m.Rate);
                }
            }));
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Disconnect();
        }
    }
}
