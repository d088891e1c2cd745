/*
 * Saves, loads and clears one GameData save and supplies a default; SaveGame flushes by default.
 */
using Assets.Scripts.Game.Data;

namespace Assets.Scripts.Framework.Services.GameSettings
{
    public interface GameSetting
    {
        GameData GetDefaultGameData();
        void SaveGame(GameData gameData, bool flush = true);
        bool HasSavedGame();
        GameData GetSavedGameData();
        void ClearSave();
    }
}
