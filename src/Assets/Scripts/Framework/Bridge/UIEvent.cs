/*
 * UI-side events, kept in UIBridge's own table apart from GameEvent.
 */
namespace Assets.Scripts.Framework.Bridge
{
    public enum UIEvent
    {
        PlayClicked,
        BackClicked,
        EndGame,
        UIEnableChanged,
        LoadFromSave,
        GameCleanStart,
        TrashEnter,
        TrashExit,
        TrashDrop
    }
}
