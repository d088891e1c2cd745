/*
 * Four event kinds as an enum; EVENT is the default value.
 */
namespace BrasaBex
{
	public enum EventType
	{
		EVENT,
		INSTALL,
		LOGIN,
		REVENUE
	}
}
