/*
 * A plain record of one event, serialized to JSON by Buffer.
 */
using System.Collections.Generic;

namespace BrasaBex
{
	public class Event
	{
		public long t;
		public string u;
		public string a;
		public string e;
		public Dictionary<string, string> s;
		public Dictionary<string, string> d;
		public Dictionary<string, string> p;
	}
}
