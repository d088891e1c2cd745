/*
 * Two run modes; SceneAdapter logs pause and quit only in DEBUG.
 */
namespace BrasaBex
{
	public enum Mode
	{
		DEBUG,
		PRODUCTION
	}
}
