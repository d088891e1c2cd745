/*
 * Gives the current UTC time in Unix milliseconds; Session keeps time by it.
 */
using System;

namespace BrasaBex.Lib
{
	public static class Util
	{
		public static long GetTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
