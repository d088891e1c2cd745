/*
 * Game-side events that UIBridge delivers to listeners registered for them.
 */
namespace Assets.Scripts.Framework.Bridge
{
    public enum GameEvent
    {
        GameStarted,
        ScoreUpdate,
        GameLost,
        DisableUI
    }
}
