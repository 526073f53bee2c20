/*
 * Drives the Form1 rate meter window and the RateMeasure class. The window tests type an address
 * into the form's text box, click its connect button and read the outcome from the rate label,
 * pumping window messages so the form's updates run on the test thread. A LoopbackServer provides
 * the peer that sends data. RateMeasure is checked on its own: it counts only between Start and
 * Stop and refuses a zero window.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Tests
{
    public class RateMeterWindowTests : IDisposable
    {
        readonly Form1 form = new Form1();
        readonly LoopbackServer server = new LoopbackServer();

        public RateMeterWindowTests()
        {
            form.Show();
        }

        Control Find(string name)
        {
            // Child controls are searched recursively and the first match is taken, so each name
            // must exist.
            return form.Controls.Find(name, true)[0];
        }

        string Rate
        {
            get { return Find("labelRate").Text; }
        }

        bool Connect(string address)
        {
            Find("textBoxAddress").Text = address;
            ((Button)Find("buttonConnect")).PerformClick();
            return Rate == "connected";
        }

        /// <summary>Runs the window's messages until the label reads text or 5 s pass.</summary>
        void WaitForRate(string text)
        {
            for (int i = 0; i < 500 && Rate != text; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.Equal(text, Rate);
        }

        public void Dispose()
        {
            form.Close();
            server.Dispose();
        }

        [Fact]
        public void ShowsTheBitRateOfWhatThePeerSends()
        {
            LoopbackServer.Retry(() => Connect("127.0.0.1:" + server.Port));
            Assert.Equal("connected", Rate);

            // One packet of 12500 bytes falls in one window of 1000 ms: 100000 bits a second.
            Assert.True(server.NextPeer().Send(new byte[12500]));
            WaitForRate("100000 bps");
            // Once the window has slid past the packet, the rate falls back to 0.
            WaitForRate("0 bps");

            ((Button)Find("buttonConnect")).PerformClick();
            Assert.Equal("disconnected", Rate);
            Assert.Equal("Connect", Find("buttonConnect").Text);
        }

        [Fact]
        public void ReportsWhatCannotConnect()
        {
            // Nothing listens on a port that was just freed, so the connection is refused and the
            // label names the target.
            int port = LoopbackServer.FreePort();
            Assert.False(Connect("127.0.0.1:" + port));
            Assert.Equal("cannot connect to 127.0.0.1:" + port, Rate);

            // Text without ':port' is reported as a bad address.
            Assert.False(Connect("nowhere"));
            Assert.Equal("bad address:port", Rate);
        }
    }

    public class RateMeasureTests
    {
        [Fact]
        public void CountsOnlyWhileRunning()
        {
            var m = new RateMeasure(500);
            var updated = new ManualResetEventSlim();
            m.RateUpdated += (s, e) => updated.Set();
            // The 1000 bytes before Start are not counted; the 125 bytes, 1000 bits, received in a
            // 500 ms window give 2000 bits a second.
            m.Recive(1000);
            m.Start();
            m.Recive(125);
            Assert.True(updated.Wait(3000));
            m.Stop();
            Assert.Equal(2000, m.Rate);
        }

        [Fact]
        public void SlideTimeMustBePositive()
        {
            Assert.Throws<ArgumentException>(() => new RateMeasure(0));
        }
    }
}
