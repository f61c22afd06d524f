/*
 * Gives local wall-clock time in seconds (one tick is 100 ns, hence ×1e-7) and the seconds elapsed
 * since the class was initialized.
 */
using UnityEngine;
using System;

public static class SystemTime{

	private static double _timeAtLaunch = time;
	
	
	public static double time
	{
		get
		{
			long ticks = DateTime.Now.Ticks;
            double time = ticks * 0.0000001;
            return time;
		}
	}

	public static double timeSinceLaunch {
		get
		{
			return time - _timeAtLaunch;
		}
	}
}
