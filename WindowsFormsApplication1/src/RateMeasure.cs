/*
 * Measures an incoming data rate: Recive adds byte counts, while a thread started by Start wakes
 * every slideTime milliseconds, takes the count and resets it to zero, stores it as bits per
 * second in Rate and raises RateUpdated. Stop signals the thread to exit.
 */
using System;
using System.Threading;

namespace WindowsFormsApplication1
{
    class RateMeasure
    {
        public event EventHandler RateUpdated;

        int slideTime;
        int lengthByte;
        public double Rate { get; protected set; }

        bool running;
        AutoResetEvent waitTiming;
        public RateMeasure(int slideTime)
        {
            if (slideTime <= 0)
            {
                throw new ArgumentException();
            }

            this.slideTime = slideTime;
            this.lengthByte = 0;
            this.running = false;
        }

        public void Start()
        {
            // A new unsignaled event is made on each Start, so a Set left over from an earlier
            // Stop cannot end the new loop at once.
            waitTiming = new AutoResetEvent(false);
            Thread checkThread = new Thread(CheckRate);
            running = true;
            checkThread.Start();
        }

        public void Stop()
        {
            if (waitTiming != null && running)
            {
                running = false;
                waitTiming.Set();
            }
        }

        public void Recive(int length)
        {
            if (running)
            {
                // Recive runs on the network thread, so the count is added and taken atomically.
                Interlocked.Add(ref lengthByte, length);
            }
        }

        protected void OnRateUpdated(EventArgs e)
        {
            EventHandler handler = RateUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void CheckRate()
        {
            // WaitOne returns true only when Stop signals, which ends the loop; a timeout means
            // one window has passed.
            while (!waitTiming.WaitOne(slideTime))
            {
                if (!running)
                {
                    return;
                }
                // Converts bytes to bits per second: 1000 bytes in a 500 ms window gives
                // 1000*8/500*1000 = 16000.
                Rate = ((double)Interlocked.Exchange(ref lengthByte, 0)) * 8 / slideTime * 1000;
                // Handlers run on this background thread.
                OnRateUpdated(new EventArgs());
            }
        }
    }
}
