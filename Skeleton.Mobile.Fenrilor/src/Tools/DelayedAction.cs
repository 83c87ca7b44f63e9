using System;
using Timer = System.Timers.Timer;

namespace Skeleton.Mobile.Fenrilor.Tools;

/// <summary>
/// Action will be start with delay.
/// </summary>
internal class DelayedAction : IDisposable
{
	/// <summary>
	/// The delay is in milliseconds, as the System.Timers interval expects.
	/// </summary>
	private const double IntervalValue = 800; //0.8 second
	private readonly Action action;
	private Timer timer;

	public DelayedAction(Action searchAndExpandGroups)
	{
		action = searchAndExpandGroups;

		timer = new System.Timers.Timer(IntervalValue);
		timer.Elapsed += Timer_Elapsed;
		// Fires once per Start rather than repeating.
		timer.AutoReset = false;
	}

	private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		// The timer fires on a thread-pool thread; the action changes bound lists, so it runs on the UI thread.
		Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
	}

	/// <summary>
	/// Calling Start again before the delay ends restarts the full delay, so a quick run of calls
	/// leads to one action after the last call.
	/// </summary>
	public void Start()
	{
		//reset current time
		if (timer.Enabled)
		{
			timer.Stop();
		}
			
		timer.Start();
	}

	public void Dispose()
	{
		if (timer != null)
		{
			timer.Elapsed -= Timer_Elapsed;
			timer.Dispose();
			timer = null;
		}
	}
}
