/*
 * Runs one game session as a Unity component. Init builds a message bus, score and achievement
 * controllers, the grid and the piece tray from a GameData snapshot, then starts the game and
 * enables input. Each placement or tray removal leads to UpdateBoard, which calls the grid's
 * HitComplete, publishes the score to the UI, stores the move count and the saved game, and then
 * checks whether any tray piece still fits. When none fits, or when the UI asks to leave, GameOver
 * sends analytics, updates the high score, saves screenshot data and handles interstitial ads.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Game;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Data;
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using AudioDictionary = Assets.Scripts.Framework.Services.AudioService.Dictionary;
using Assets.Scripts.Framework.Bridge;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game
{
    public class Board : MonoBehaviour, Subscriber
    {
        private const float CUBESIZE = 1f;
        private const float SPACING = 0.06f;
        /// <summary>
        /// Database key for the move count, so it survives between sessions; StartGame reads it
        /// back so a resumed game keeps counting.
        /// </summary>
        private readonly string MOVE_COUNT = "GameMoveCount";

        private AchievementsController _achievementsController;
        private Controller _controller;
        private bool _gameInProgress;
        private long _gameStart;
        private Grid _grid;
        private MessageBus _messageBus;
        private PieceTray _pieceTray;
        private ScoreController _scoreController;
        /// <summary>
        /// Moves placed in the current game; incremented per placement, written to the database on
        /// every UpdateBoard, and zeroed only by ResetMoveCount on a normal game over.
        /// </summary>
        private int GameMoveCount;

        public void Init(GameData gameData)
        {
            // Components must exist before UpdateBoard, which uses the grid, score and tray.
            InitComponents(gameData);
            // Running UpdateBoard once at start also saves the loaded state and refills the tray
            // or ends the game if the restored tray is empty or stuck.
            UpdateBoard();
            UIBridge.AddListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
        }

        public static float GetCubeSize()
        {
            return CUBESIZE;
        }

        public static float GetSpacing()
        {
            return SPACING;
        }

        public MessageBus GetMessageBus()
        {
            return _messageBus;
        }

        public float GetCameraSize()
        {
            // Camera size is twice the grid's largest margin, e.g. a margin of 4 gives a size of
            // 8.
            return _grid.GetMaxMargin()*2;
        }

        public float GetDragShift()
        {
            // Drag offset is a third of the same margin, e.g. a margin of 4 gives about 1.33.
            return _grid.GetMaxMargin() / 3;
        }

        public bool IsPlacementAvailable(Piece piece)
        {
            return _grid.IsPlacementAvailable(piece);
        }

        public void OnPiecePlaced()
        {
            // Incremented before UpdateBoard so the value it saves includes this move.
            GameMoveCount++;
            UpdateBoard();
        }

        public void SaveMoveCount()
        {
            ServiceLocator.GetDB().SetInt(MOVE_COUNT, GameMoveCount);
        }

        public void ResetMoveCount()
        {
            GameMoveCount = 0;
            ServiceLocator.GetDB().SetInt(MOVE_COUNT, 0);
        }

        public void OnPieceRemovedFromTray()
        {
            UpdateBoard();
        }

        /// <summary>
        /// Order matters: HitComplete runs first so any score change it causes is in place before
        /// UpdateUI publishes the score and the game is saved, and CheckGameOver runs last so it
        /// sees the grid after completed lines are handled.
        /// </summary>
        public void UpdateBoard()
        {
            _grid.HitComplete();
            UpdateUI();
            SaveMoveCount();
            ServiceLocator.GetGameSettings().SaveGame(GetGameData(), true);
            CheckGameOver();
        }

        public void UpdateUI()
        {
            UIBridge.PublishEvent(GameEvent.ScoreUpdate, new Dictionary<string, object>
            {
                {"score", _scoreController.GetScore()}
            });
        }

        /// <summary>
        /// An empty tray is first refilled with a batch of three, so game over is declared only
        /// when the pieces on hand cannot be placed anywhere on the grid.
        /// </summary>
        private void CheckGameOver()
        {
            if (_pieceTray.GetPieceCount() == 0)
            {
                _pieceTray.NewBatch(3);
            }
            bool hasAvailableMove = _pieceTray.HasAvailableMove(_grid);
            if (!hasAvailableMove)
            {
                // The sound is chosen against the stored high score before GameOver's
                // UpdateScoreDB replaces it, so a new record can still be detected here.
                if (_scoreController.GetScore() > ServiceLocator.GetHighScore().GetHighScore())
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioDictionary.Effect.GAMEOVER_HISCORE);
                }
                else
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioDictionary.Effect.GAMEOVER);
                }

                // Called with default arguments, so GameOver takes the normal game-over path:
                // gameover analytics, move count reset and a delayed interstitial.
                GameOver();
            }
        }

        private void ClearDistances()
        {
            _grid.ClearDistances();
        }

        public void EnableControls()
        {
            // A Controller is added only when none exists, so repeated calls do not stack input
            // handlers.
            if (_controller == null)
            {
                _controller = gameObject.AddComponent<Controller>();
                _controller.Init(this);
            }
        }

        public void DisableControls()
        {
            if (_controller != null)
            {
                // The controller's own Destroy runs before the component is removed, and the
                // reference is then cleared so EnableControls can add a fresh one.
                _controller.Destroy();
                Destroy(_controller);
                _controller = null;
            }
        }

        private void InitComponents(GameData gameData)
        {
            _messageBus = new MessageBus();
            // Board subscribes before the controllers are built, so it also receives the
            // ScoreUpdate that ScoreController publishes from its constructor.
            GetMessageBus().Subscribe(Topic.BlocksPlace, this);
            GetMessageBus().Subscribe(Topic.DestroyLine, this);
            GetMessageBus().Subscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Subscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Subscribe(Topic.PieceTrayRemove, this);

            // The saved score is passed as the starting score; this is how a restored game resumes
            // its points.
            _scoreController = new ScoreController(_messageBus, gameData.StartingScore);
            _achievementsController = new AchievementsController(_messageBus);
            _grid = Grid.NewGrid(gameData.InitialBlocks, this);
            // The tray sits below the grid at one and a half times the margin, e.g. a margin of 4
            // puts it at y = -6.
            _pieceTray = PieceTray.NewPieceTray(gameData.Pieces, gameData.CurrentPieces, this,
                new Vector3(0, -_grid.GetMaxMargin()*3/2, 0));
            StartGame();
        }

        private void StartGame()
        {
            GameMoveCount = ServiceLocator.GetDB().GetInt(MOVE_COUNT);
            // Start time is kept so GameOver can report the session duration as the difference
            // from a later Util.GetTime.
            _gameStart = Util.GetTime();
            _gameInProgress = true;
            EnableControls();
            UIBridge.PublishEvent(GameEvent.GameStarted);
            ServiceLocator.GetAnalytics().TrackEvent("game", new Dictionary<string, string>()
            {
                {"type", "start"},
                {"score", string.Empty},
                {"duration", string.Empty},
                {"moveCount", string.Empty}
            });
            AppLovin.TrackEvent("start", new Dictionary<string, string>()
            {
                {"type", "start"},
                {"score", string.Empty},
                {"duration", string.Empty}
            });
            ServiceLocator.GetAdvertising().ShowBanner();
        }

        public void OnEvent(Event e)
        {
            // Every event on the five subscribed topics is forwarded to
            // TenTenReplay.OnMessageBusEvent.
            TenTenReplay.OnMessageBusEvent(e);
        }

        /// <summary>
        /// The flags pick the path: back without gameOver reports a return to menu, and neither
        /// flag reports a normal game over and resets the move count; both of these schedule an
        /// interstitial after ParseManager.INTERSTITIAL_DELAY. With gameOver set, no game analytics
        /// are sent, an interstitial is shown at once only when back is false and the game is still
        /// in progress, and the saved game is cleared.
        /// </summary>
        public void GameOver(bool back = false, bool gameOver = false)
        {
            ClearDistances();
            Dictionary<string, string> trackingData;
            if (back && !gameOver)
            {
                // Analytics
                ServiceLocator.GetAnalytics().TrackEvent("game", new Dictionary<string, string>()
                {
                    {"type", "backtoMenu"},
                    {"score", _scoreController.GetScore().ToString()},
                    {"duration", (Util.GetTime() - _gameStart).ToString()},
                    {"moveCount", string.Empty},
                });
                string eventName = "backtoMenu";
                trackingData = new Dictionary<string, string>()
                {
                    {"score", _scoreController.GetScore().ToString()},
                    {"duration", (Util.GetTime() - _gameStart).ToString()}
                };
                AppLovin.TrackEvent(eventName, trackingData);

            }
            if (!back && !gameOver)
            {
                ServiceLocator.GetAnalytics().TrackEvent("game", new Dictionary<string, string>()
                {
                    {"type", "gameover"},
                    {"score", _scoreController.GetScore().ToString()},
                    {"duration", (Util.GetTime() - _gameStart).ToString()},
                    {"moveCount", GameMoveCount.ToString()}
                });
                ResetMoveCount();
                string eventName = "gameover";
                trackingData = new Dictionary<string, string>()
                {
                    {"score", _scoreController.GetScore().ToString()},
                    {"duration", (Util.GetTime() - _gameStart).ToString()}
                };
                AppLovin.TrackEvent(eventName, trackingData);
            }

            // Payload for the GameLost UI event; "back" is true only on the back-to-menu path.
            var obj = new Dictionary<string, object>
            {
                {"score", _scoreController.GetScore()},
                {"isDaily", ServiceLocator.GetChallenge().IsInChallenge()},
                {"back", back && !gameOver}
            };
            // The high score is updated before the UI is told the game is lost.
            UpdateScoreDB();

            Game.GetInstance().SaveScreenshotData(GetGameData());
            UIBridge.PublishEvent(GameEvent.GameLost, obj);

            ServiceLocator.GetAdvertising().HideBanner();

            if ((back && !gameOver) || (!back && !gameOver))
            {
                LeanTween.delayedCall(ParseManager.INTERSTITIAL_DELAY, () =>
                {
                    ServiceLocator.GetAdvertising().ShowInterstitial();
                    ServiceLocator.GetAnalytics().TrackEvent("ad_install", new Dictionary<string, string>
                    {
                        {"type", "show"},
                        {"content", "interstitial"},
                    });
                    AppLovin.TrackEvent("ad_install", new Dictionary<string, string>()
                    {
                        {"type", "show"},
                        {"content", "interstitial"},
                    });
                });
            }

            // _gameInProgress is cleared only below, so a second call with the same flags shows no
            // second immediate interstitial.
            if (!back && gameOver && _gameInProgress)
            {
                ServiceLocator.GetAdvertising().ShowInterstitial();
                ServiceLocator.GetAnalytics().TrackEvent("ad_install", new Dictionary<string, string>
                {
                    {"type", "show"},
                    {"content", "interstitial"},
                });


                AppLovin.TrackEvent("ad_install", new Dictionary<string, string>()
                {
                    {"type", "show"},
                    {"content", "interstitial"},
                });
            }


            _gameInProgress = false;

            // Only the gameOver path discards the saved game; the other paths keep the save that
            // UpdateBoard last wrote.
            if (gameOver)
            {
                ServiceLocator.GetGameSettings().ClearSave();
            }

        }

        /// <summary>
        /// Back clicks from the UI record a high score even when GameOver is not called.
        /// </summary>
        private void UpdateScoreDBWhenBackClicked(Dictionary<string, object> obj)
        {
            UpdateScoreDB();
        }

        public void UpdateScoreDB()
        {
            var db = ServiceLocator.GetDB();
            var score = _scoreController.GetScore();
            long highScore = ServiceLocator.GetHighScore().GetHighScore();
            // A new high score is stored only outside a challenge and only when the score is
            // strictly greater; an equal score changes nothing.
            if (!ServiceLocator.GetChallenge().IsInChallenge() && score > highScore)
            {
                ServiceLocator.GetHighScore().NewScore(score);
            }
        }

        /// <summary>
        /// Mirrors Init: unsubscribes from the same five topics and removes the back listener
        /// before destroying the grid, tray and this object, then asks Unity to unload assets no
        /// longer referenced.
        /// </summary>
        public void Destroy()
        {
            GetMessageBus().Unsubscribe(Topic.BlocksPlace, this);
            GetMessageBus().Unsubscribe(Topic.DestroyLine, this);
            GetMessageBus().Unsubscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayRemove, this);
            UIBridge.RemoveListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
            if (_grid != null)
            {
                _grid.Destroy();
            }
            if (_pieceTray != null)
            {
                _pieceTray.Destroy();
            }
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        public bool InProgress()
        {
            return _gameInProgress;
        }

        public GameData GetGameData()
        {
            // Builds a fresh snapshot on each call; the current score goes into StartingScore,
            // which InitComponents reads back on restore.
            return new GameData
            {
                InitialBlocks = _grid.GetCurrentBlocks(),
                Pieces = _pieceTray.GetPieces(),
                CurrentPieces = _pieceTray.GetCurrentPieces(),
                StartingScore = _scoreController.GetScore()
            };
        }
    }
}
