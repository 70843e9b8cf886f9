// Stand-in for the native uptime binding: the machine's real uptime, in milliseconds.
using System;

public static class MachBinding
{
	public static double Uptime()
	{
		return Environment.TickCount64;
	}
}
