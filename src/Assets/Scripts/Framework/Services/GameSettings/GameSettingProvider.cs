/*
 * Builds the default GameData from a JSON resource of weighted piece shapes and saves or restores
 * a game as JSON through the DB service. Awake must run before GetDefaultGameData, because it
 * fills _pieceDatas. The saved game lives under SAVEGAME_KEY, and a separate useSavedGame flag
 * decides whether HasSavedGame reports it.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.GameSettings
{
    internal class GameSettingProvider : Framework.Services.GameSettings.GameSetting, Provider
    {
        private const string SAVEGAME_KEY = "savegame_Savegame";
        private const string USING_SAVEDGAME = "useSavedGame";

        private PieceData[] _pieceDatas;


        public GameSettingProvider()
        {
        }

        public void Awake()
        {
            var pieceData = Resources.Load<TextAsset>("Services/GameSettings/Pieces");

            // Expects a root object with a PieceDatas array of {Piece, Weight}. Resources.Load
            // returns null for a missing asset, so reading .text would then throw.
            var message = Json.Deserialize<PDataWrapper>(pieceData.text);

            PData[] pDatas = message.PieceDatas;

            _pieceDatas = new PieceData[pDatas.Length];

            for (int i = 0; i < pDatas.Length; i++)
            {
                _pieceDatas[i] = new PieceData
                {
                    Weight = pDatas[i].Weight,
                    Piece = ParsePiece(pDatas[i].Piece)
                };
            }
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public GameData GetDefaultGameData()
        {
            var gameData = new GameData();
            gameData.Pieces = _pieceDatas;
            gameData.InitialBlocks = new InitialBlock[0];
            

            return gameData;
        }

        public void SaveGame(GameData gameData, bool flush = true)
        {
            var serializedData = Json.Serialize(gameData);

            // The flag is set alongside the data, so HasSavedGame reports the save through the
            // flag path.
            ServiceLocator.GetDB().SetBool(USING_SAVEDGAME, true);
            ServiceLocator.GetDB().SetString(SAVEGAME_KEY, serializedData, flush);
        }

        public bool HasSavedGame()
        {
            // Once the flag exists it decides the answer, even if save data is still stored.
            // Without the flag, the result falls back to whether the key is present.
            if (ServiceLocator.GetDB().HasKey(USING_SAVEDGAME))   return ServiceLocator.GetDB().GetBool(USING_SAVEDGAME);

            return ServiceLocator.GetDB().HasKey(SAVEGAME_KEY);
        }

        public GameData GetSavedGameData()
        {
            // A null fallback lets a missing save return fresh default data instead of
            // deserializing nothing.
            var serializedData = ServiceLocator.GetDB().GetString(SAVEGAME_KEY, null);

            return serializedData == null ? 
                GetDefaultGameData() : 
                Json.Deserialize<GameData>(serializedData);
        }

        public void ClearSave()
        {
            ServiceLocator.GetDB().SetBool(USING_SAVEDGAME, false);
            // Clearing both the flag and the data makes HasSavedGame return false on either of its
            // paths.
            ServiceLocator.GetDB().Remove(SAVEGAME_KEY);
        }

        /// <summary>
        /// Reads comma-separated integers row by row, five per row, into a 5x5 grid. For example,
        /// index 7 goes to row 1, column 2. With fewer than 25 values the unfilled rows stay null.
        /// </summary>
        private static Type[][] ParsePiece(string piece)
        {
            var stringArray = piece.Split(',');
            var pieceArray = new Type[5][];

            for (int i = 0; i < stringArray.Length; i++)
            {
                if (i % 5 == 0)   pieceArray[i/5] = new Type[5];

                pieceArray[i / 5][i % 5] = (Type) int.Parse(stringArray[i]);
            }
            return pieceArray;
        }


        /// <summary>
        /// Matches the shape of the JSON root so Json.Deserialize can fill it.
        /// </summary>
        private class PDataWrapper
        {
            public PData[] PieceDatas;
        }

        private class PData
        {
            public string Piece;
            public int Weight;
        }
    }
}
