/*
 * Keeps a retransmission timeout that starts from a fixed variance, doubles on each timeout and
 * stays clamped between 2000 and 60000. reinit resets the timeout, and timeout doubles it. Both
 * lock the instance, while RTO reads the current value without a lock.
 */
using System;
namespace Progress.NameServer.Client
{

    public class RTTimer
    {
        internal RTTimer()
        {
            reinit();
        }

        internal void reinit()
        {
            lock (this)
            {
                rtt = 0;
                srtt = 0;
                // With srtt at 0 and rttvar at 7500, rtoCalc gives 0 + 4 * 7500 = 30000, which
                // lies inside the clamp range.
                rttvar = 7500;
                rtoCalc();
            }
        }

        internal void timeout()
        {
            lock (this)
            {
                // Starting from 30000, one timeout gives 60000. A second would give 120000, which
                // rtoMinMax pulls back to 60000.
                rto *= 2;
                rtoMinMax();
            }
        }

        internal int RTO
        {
            get
            {
                return rto;
            }
        }

        private void rtoCalc()
        {
            lock (this)
            {
                rto = srtt + 4 * rttvar;
                rtoMinMax();
            }
        }

        private void rtoMinMax()
        {
            if (rto < RTT_RTOMIN) rto = RTT_RTOMIN;
            else if (rto > RTT_RTOMAX) rto = RTT_RTOMAX;
        }

        private const int RTT_RTOMIN = 2000;
        private const int RTT_RTOMAX = 60000;

        private int rtt;
        private int srtt;
        private int rttvar;
        private int rto;
    }
}
