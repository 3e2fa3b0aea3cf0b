/*
 * Arrow key presses add up into pending x and y offsets, and a thread-pool timer hands each batch
 * to the nudge delegate on a thread-pool thread, one batch at a time. The caller must call
 * DoNudgeComplete when a nudge finishes; that clears the busy flag and restarts the timer if more
 * presses arrived. The timer stops itself when nothing is pending or a nudge is still running.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using LorraRex;
using Timer = System.Threading.Timer;


namespace QUAVIREX.Shared.Controls
{
    public class ArrowNudgeHelper
    {
        public delegate void DoNudgeDelegate(float dx, float dy);

        /// <summary>
        /// Runs on a thread-pool thread, not on the thread that reported the key.
        /// </summary>
        private DoNudgeDelegate _doNudge;
        QUAVIREX_log _logger;
        private Timer _nudgeTimer;
        private object _timerLock;
        private bool _nudgeActive;
        /// <summary>
        /// Pending offsets in key steps; for example, Left twice and Up once before a tick give dx
        /// = -2 and dy = -1, delivered in a single call.
        /// </summary>
        private float _dx, _dy;
        private bool _timerActive;
        /// <summary>
        /// Used as both the first delay and the repeat period.
        /// </summary>
        private readonly int NUDGE_TIMER_MS = 200;

        public ArrowNudgeHelper(QUAVIREX_log logger, DoNudgeDelegate doNudge)
        {
            _logger = logger;
            _doNudge = doNudge;
            _nudgeTimer = null;
            _timerLock = new object();
        }

        public void NudgeKeyHit(Keys keyData)
        {
            if (keyData == Keys.Left)
            {
                _dx--;
            }
            else if (keyData == Keys.Right)
            {
                _dx++;
            }
            else if (keyData == Keys.Up)
            {
                _dy--;
            }
            else if (keyData == Keys.Down)
            {
                _dy++;
            }
            else
                return;
            // Starts the timer only when it is stopped, so repeated presses don't push back the
            // next tick.
            if (!_timerActive)
                EnableNudgeTimer(true);
        }

        protected void EnableNudgeTimer(Boolean enable)
        {
            try
            {
                lock (_timerLock)
                {
                    // Created lazily with no schedule; it does not fire until Change is called.
                    if (_nudgeTimer == null)
                        _nudgeTimer = new Timer(new TimerCallback(NudgeTimer_Tick));
                    if (enable)
                    {
                        _nudgeTimer.Change(NUDGE_TIMER_MS, NUDGE_TIMER_MS);
                        _timerActive = true;
                    }
                    else
                    {
                        _nudgeTimer.Change(-1, -1);
                        _timerActive = false;
                    }
                }
            }
            catch (Exception) { }
        }

        protected class NudgeInfo
        {
            public float Dx, Dy;
            public NudgeInfo(float dx, float dy)
            {
                Dx = dx;
                Dy = dy;
            }
        }

        private void NudgeHandler(Object stateInfo)
        {
            // Values are copied at tick time, so key presses made during the nudge go into the
            // next batch.
            NudgeInfo nudgeInfo = (NudgeInfo)stateInfo;
            _doNudge?.Invoke(nudgeInfo.Dx, nudgeInfo.Dy);
        }

        private void NudgeTimer_Tick(object state)
        {
            lock (this)
            {
                if (!_nudgeActive)
                {
                    if (_dx != 0 || _dy != 0)
                    {
                        NudgeInfo nudgeInfo = new NudgeInfo(_dx, _dy);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(NudgeHandler), nudgeInfo);
                        // Keeps later ticks from queueing another nudge until DoNudgeComplete
                        // clears this flag.
                        _nudgeActive = true;
                        _dx = 0;
                        _dy = 0;
                        return;
                    }
                }
                // Reached when nothing is pending or a nudge is still running; the next key press,
                // or DoNudgeComplete with offsets pending, starts the timer again.
                EnableNudgeTimer(false);
            }
        }

        /// <summary>
        /// Without this call the busy flag stays set and no further nudges are delivered.
        /// </summary>
        public void DoNudgeComplete()
        {
            _nudgeActive = false;
            if ((_dx != 0 || _dy != 0) && !_timerActive)
                EnableNudgeTimer(true);
        }
    }
}
