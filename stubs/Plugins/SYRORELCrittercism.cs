// Stand-in for the crash-report service's client: it writes the handled exception to standard
// error instead of reporting it to the service.
using System;

public static class SYRORELCrittercism
{
	public static void LogHandledException(Exception e)
	{
		Console.Error.WriteLine("[Crittercism stand-in] " + e);
	}
}
