using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUAVIREX.Common.UI;

public delegate void AccurateTimerTickDelegate();

/// <summary>
/// Accurate Timer.
/// System.Windows.Forms.Timer has resolution of ~15ms
/// This has a resolution of 0ms and will fire periodically. It is a nice substitution
/// for the Windows Forms "Timer" Tool in the Toolbox.
///
/// Check pinvoke.net for help on sounting other Windows API methods
/// </summary>
public class AccurateTimer
{
	#region Windows  API

	[DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
	private static extern int timeBeginPeriod(int msec);

	[DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
	private static extern int timeEndPeriod(int msec);

	private delegate void TimerEventDel(int id, int msg, IntPtr user, int dw1, int dw2);

	private const int TIME_PERIODIC = 1;
	private const int EVENT_TYPE = 1;

	[DllImport("winmm.dll", EntryPoint = "timeSetEvent")]
	private static extern int timeSetEvent(int delay, int resolution, TimerEventDel handler, IntPtr user,
		int eventType);

	[DllImport("winmm.dll", EntryPoint = "timeKillEvent")]
	private static extern int timeKillEvent(int id);

    #endregion

    private Action _mAction;
	private Control _mControl;
	private TimerEventDel _mHandler;
	private AccurateTimerTickDelegate _mDelegate;
	private int _mTimerId;

	/// <summary>
	/// Creates an Accurate timer with specified "tick". 
	/// </summary>
	/// <param name="control">Form or other control being executed on owning thread</param>
	/// <param name="action">method that will have same effect as Windows Form "tick"</param>
	public AccurateTimer(Control control, Action action)
    {
		// Default interval in milliseconds, used unless Interval is set before Start.
		_delay = 1000;
		_mAction = action;
		_mControl = control;
		_mDelegate = null;
        // Each constructor asks for 1 ms system timer resolution; Stop releases it with
        // timeEndPeriod(1).
        timeBeginPeriod(1);
		// The delegate is kept in a field so the garbage collector cannot reclaim it while native
		// code still holds the callback pointer.
		_mHandler = TimerCallback;
		_enabled = false;
	}

	/// <summary>
	/// Create an accurate timer with a delagate method that is NOT on the UI thread
	/// </summary>
	/// <param name="tick">Method that will run on its own thread. CANNOT interact with UI thread</param>
	public AccurateTimer(AccurateTimerTickDelegate tick)
	{
		_delay = 1000;
		_mAction = null;
		_mControl = null;
		_mDelegate = tick;
		timeBeginPeriod(1);
		_mHandler = TimerCallback;
		_enabled = false;
	}


	private int _delay;

	public int Interval { get => _delay;
        set => _delay = value;
    }

    private bool _enabled;
    public bool Enabled
	{
		get => _enabled;
        set
        {
            // Setting the same value again is ignored, so Start and Stop are never called twice in
            // a row through this property.
            if (value == _enabled) return;

            if (value) Start();
            else Stop();
        }
	}

	public void Start()
	{
		// A resolution argument of 0 requests the most precise timing the system allows, and
		// EVENT_TYPE (1) makes the event periodic. The delay is read only here, so a new Interval
		// takes effect on the next Start.
		_mTimerId = timeSetEvent(_delay, 0, _mHandler, IntPtr.Zero, EVENT_TYPE);
		_enabled = true;
		Console.WriteLine("Start Timer");

    }

	public void Stop()
	{
		_enabled = false;
		timeKillEvent(_mTimerId);
		timeEndPeriod(1);
		// Gives callbacks that are already in flight time to finish after the event is killed.
		Thread.Sleep(100);
		Console.WriteLine("Stop Timer");
	}

	/// <summary>
	/// Runs on a winmm timer thread, so nothing here may touch controls directly; UI work is
	/// marshalled through BeginInvoke and the other path goes to a pool thread.
	/// </summary>
	private async void TimerCallback(int id, int msg, IntPtr user, int dw1, int dw2)
	{
		try
		{
			// Ticks that are still queued when the timer is disabled are dropped here, because
			// _enabled and _mTimerId are checked again on every callback.
			if (_mTimerId == 0 || !_enabled) return;
			if (_mControl != null)
			{
				// BeginInvoke posts the tick and returns at once, so the timer thread never blocks
				// waiting for the UI thread.
				_mControl.BeginInvoke(_mAction);
			}
			else
			{
				await Task.Run(() => { _mDelegate?.Invoke(); });
			}

		}
		catch (PlatformNotSupportedException)
		{
            //task.run could kick out due to being abandoned. Do nothing
		}
		catch (Exception)
		{
			throw;
		}

    }

}
