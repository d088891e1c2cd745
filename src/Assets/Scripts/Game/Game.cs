/*
 * Boots services, then drives the life of one Board at a time: it starts a board from saved,
 * remembered or default data, ends it on UI events, and saves an in-progress board on pause or
 * quit. Start waits for the game config to be ready, then runs either the old-data migration or
 * the normal UI setup and saved-game load, and only after that listens for UI events.
 * _lastBoardGameData keeps a left, unfinished board so the next Play resumes it, while
 * _lastBoardGameDataScreenshot keeps the last ended board for screenshots.
 */
#region Using Directives

using System.Collections.Generic;
using Assets.Scripts.Framework.Bridge;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.GameSettings;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Data;
using UnityEngine;

#endregion

namespace Assets.Scripts.Game
{
    public class Game : MonoBehaviour
    {
        public GameObject uiPrefab;
        private static Game _instance;

        private Board _board;
        private GameData _lastBoardGameData;
        private GameData _lastBoardGameDataScreenshot;

        public static Game GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
            Application.targetFrameRate = 60;
            // Must precede every ServiceLocator call below.
            Config.Initialize();
            ServiceLocator.GetThemeService().AddListener(OnThemeChange);
            // Applies the current theme now instead of waiting for a change.
            OnThemeChange();
        }

        private void OnThemeChange()
        {
            Camera.main.backgroundColor = ServiceLocator.GetThemeService().GetBackgroundColor();
        }

        void OnApplicationQuit()
        {
            SaveInProgress();
            ServiceLocator.Destroy();
        }

        void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                // Only the pausing edge saves; resuming does nothing.
                SaveInProgress();
            }
        }

        void SaveInProgress()
        {
            if (_board != null && _board.InProgress())
            {
                // The move count is stored before the game data is read and saved.
                _board.SaveMoveCount();
                ServiceLocator.GetGameSettings().SaveGame(_board.GetGameData());
            }
        }

        void Start()
        {
            // Set before InitStart, because the migration reaches this object through GetInstance.
            _instance = this;

            if (!ServiceLocator.GetGameConfig().IsReady())
            {
                ServiceLocator.GetGameConfig().AddReadyListener(OnGameConfigReady);
                return;
            }

            InitStart();
        }

        void OnGameConfigReady()
        {
            // Removed first so the listener runs InitStart only once.
            ServiceLocator.GetGameConfig().RemoveReadyListener(OnGameConfigReady);
            InitStart();
        }

        void InitStart()
        {
            // CheckMigration returns true when it has just migrated; it has then built the UI and
            // may have started a game itself, so this branch is skipped to avoid a second UI.
            if (!OldDataMigration.CheckMigration())
            {
                bool hasSavedGame = ServiceLocator.GetGameSettings().HasSavedGame();
                InitUi(hasSavedGame);
                if (hasSavedGame)
                {
                    LoadSaved();
                }
            }

            UIBridge.AddListener(UIEvent.PlayClicked, OnPlayClicked);
            UIBridge.AddListener(UIEvent.UIEnableChanged, OnUiEnableChange);
            UIBridge.AddListener(UIEvent.EndGame, OnUserEndGame);
        }

        private void LoadSaved()
        {
            StartGame(null, ServiceLocator.GetGameSettings().GetSavedGameData());
            // Cleared once loaded so the same save is not restored again; the next pause or quit
            // writes a new one.
            ServiceLocator.GetGameSettings().ClearSave();
        }

        void OnUiEnableChange(Dictionary<string, object> parameters)
        {
            // A shown UI disables board controls and a hidden one enables them; with no board
            // nothing happens.
            if ((bool) parameters["isEnabled"] && IsCurrentlyInGameMode())
            {
                _board.DisableControls();
            }
            else if (IsCurrentlyInGameMode())
            {
                _board.EnableControls();
            }
        }

        public void InitUi(bool hasSave)
        {
            var ui = (GameObject)Instantiate(uiPrefab, Vector3.zero, Quaternion.identity);
            ui.GetComponentInChildren<UIManager>().Init(hasSave);
        }

        void Destroy()
        {
            UIBridge.RemoveListener(UIEvent.PlayClicked, OnPlayClicked);
        }

        void OnPlayClicked(Dictionary<string, object> parameters)
        {
            if (IsCurrentlyInGameMode())
            {
                // An open board is ended as game over, which keeps no resume data.
                EndGame(false, true);
            }
            // Resumes the board last left through EndGame when one is stored, else starts from the
            // default data.
            StartGame(parameters, GetLastBoardGameData() != null ? GetLastBoardGameData() : ServiceLocator.GetGameSettings().GetDefaultGameData());
        }

        /// <summary>
        /// Order: the score goes to the database, the resume copy is cleared, and a screenshot copy
        /// is always kept. Only when the game is not over is the board stored for resuming, and
        /// leaving with back also writes a persisted save. The board is then told the outcome,
        /// destroyed and set to null, which ends game mode.
        /// </summary>
        void EndGame(bool back = false, bool gameOver = false)
        {
            _board.UpdateScoreDB();
            ClearLastBoardGameData();

            if (_board != null)
            {
                SaveScreenshotData(_board.GetGameData());
            }

            if (_board != null && !gameOver)
            {
                _lastBoardGameData = _board.GetGameData();
                _board.SaveMoveCount();
            }

            if (back && !gameOver)
            {
                SaveInProgress();
            }

            _board.GameOver(back, gameOver);
            _board.Destroy();
            _board = null;
        }

        bool IsCurrentlyInGameMode()
        {
            return _board != null;
        }

        void OnUserEndGame(Dictionary<string, object> obj)
        {
            if (!IsCurrentlyInGameMode())
            {
                return;
            }
            // Missing keys count as false.
            bool back = obj.ContainsKey("back") ? (bool)obj["back"] : false;
            bool gameOver = obj.ContainsKey("gameOver") ? (bool)obj["gameOver"] : false;
            EndGame(back, gameOver);
        }

        public void SaveScreenshotData(GameData data)
        {
            _lastBoardGameDataScreenshot = data;
        }

        public GameData GetLastBoardGameDataForScreenshot()
        {
            return _lastBoardGameDataScreenshot;
        }

        public GameData GetLastBoardGameData()
        {
            return _lastBoardGameData;
        }

        public void ClearLastBoardGameData()
        {
            _lastBoardGameData = null;
        }

        public void StartGame(Dictionary<string, object> parameters, GameData gameData)
        {
            // Both remembered copies are dropped, since a new board replaces them.
            _lastBoardGameDataScreenshot = null;
            ClearLastBoardGameData();

            var boardObject = new GameObject("Board");
            boardObject.transform.parent = gameObject.transform;
            _board = boardObject.AddComponent<Board>();

            // Null CurrentPieces marks a fresh game, which gets a new replay session; saved data
            // carries its tray layouts.
            if (gameData.CurrentPieces == null)
            {
                StartCoroutine(TenTenReplay.NewSession());
            }

            _board.Init(gameData);
            
            if (gameData.CurrentPieces != null)
            {
                UIBridge.PublishEvent(UIEvent.LoadFromSave);
                // A loaded game also pushes its score to the database right away.
                _board.UpdateScoreDB();
            } else
            {
                UIBridge.PublishEvent(UIEvent.GameCleanStart);
            }

            // The camera size is taken from the board after Init has run.
            Camera.main.orthographicSize = _board.GetCameraSize();
            // Starting here always leaves challenge mode.
            ServiceLocator.GetChallenge().SetIsInChallenge(false);
            ServiceLocator.GetAdvertising().PrepareInterstitial();
        }
    }
}
