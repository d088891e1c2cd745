/*
 * Coordinates the main menu, the in-game score UI and the bottom slide-out menus. Awake stores the
 * singleton and the screen size, and Init later subscribes to theme, score, game-lost, UI-disable,
 * clean-start, load-from-save and high-score events, then picks the first screen.
 * SwitchScreenState sets CurrentScreenState, which TrashUI and the new-record sound check read.
 * Menu buttons go through OnMenuItemClicked. The bottom menu slides with LeanTween, guarded by
 * IsBottomMenuAnimating. Update maps the Android back key to closing whichever panel is on top.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Bridge;
using Assets.Scripts.Framework.Services;
using AudioService = Assets.Scripts.Framework.Services.AudioService;

using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Game.Component.Controllers;

public class UIManager : MonoBehaviour
{
    public enum ButtonType
    {
        NONE,
        PLAY,
        SETTINGS,
        RATE,
        FACEBOOK,
        FRIENDS,
        REMOVEADS,
        THEME,
        DAILYCHALLENGE,
        SHAREPICTURE,
        SHAREGIF
    }

    /// <summary>
    /// Written to the DB under "game.version" in Awake.
    /// </summary>
    private static readonly string VERSION = "2";
    private static string IOS_APP_ID = "YOUR_IOS_APP_ID";
    private static string GOOGLE_PLAY_APP_ID = "YOUR_GOOGLE_PLAY_APP_ID";

    public enum ScreenState{
        MAINMENU,
        GAME
    };
    private readonly string TOP_SCORE_KEY = "bestScore";
    
    private readonly float _menuTweenDuration = 0.2f;
    
    public GameObject UICanvas;
    
    /// <summary>
    /// Refers to the last awakened instance; many methods go through it even inside this class.
    /// </summary>
    public static UIManager Instance;
    
    /// <summary>
    /// Acts as a lock around the bottom-menu slide. It is set when a slide starts and cleared in
    /// the tween's completion callback, so a show or hide requested during the 0.2 s slide is
    /// dropped.
    /// </summary>
    public bool IsBottomMenuAnimating { get; set; }

    public GameObject BottomMenuContainer;
    
    public CreditsPanel creditsPanel;
    public GameObject FriendsContainer;
    public Button GameSettingsButton;
    /// <summary>
    /// Captured once in Awake from Screen. IsRetina is true only above 1024: a width of 1024 gives
    /// false, and 1080 gives true.
    /// </summary>
    public static int screenWidth;
    public static int screenHeight;

    /// <summary>
    /// Assigned only in SwitchScreenState.
    /// </summary>
    public ScreenState CurrentScreenState { get; set; }
    
    public bool IsRetina
    {
        get
        {
            if (screenWidth <= 1024)
            {
                return false;
            }
            return true;
        }
    }

    private float _friendsMenuTopPosition;
    public Text lblMaxScore;
    public Text lblScore;
    public GameObject GameScoreContainer;
    public GameObject MainMenuContainer;

    /// <summary>
    /// Holds the open bottom menu, or NONE after HideMenu. Choosing the same menu again closes it.
    /// </summary>
    private ButtonType _selectedMenu;
    private bool scoreSynced = false;
    private float _settingsMenuTopPosition;

    public GameObject SettingsContainer;
    public GameObject TopMenuContainer;
    public GameObject GameOverBottomPanel;
    public GameObject ThemeBrowserContainer;
    public GameObject ShareGifContainer;
    public GameObject TrashContainer;

    /// <summary>
    /// True means the new-record sound must not play. A clean start clears it, and a load from save
    /// recomputes it.
    /// </summary>
    public bool surpassedPreviousHighScore = true;

    private Assets.Scripts.Game.Component.Controllers.ScoreController _scoreController;
    private int _currentScore = 0;
    /// <summary>
    /// Last score received from ScoreUpdate. Both the new-record check and the load check compare
    /// it to the high score.
    /// </summary>
    private int targetScore;
    private LTDescr scoreTween;
    
    /// <summary>
    /// Debounces the Android back key for 0.3 s.
    /// </summary>
    private bool _androidBackClicked = false;

    void Awake()
    {
        ServiceLocator.GetDB().SetString("game.version", VERSION);
        Instance = this;
        screenWidth = UnityEngine.Screen.width;
        screenHeight = UnityEngine.Screen.height;
    }

    public void Init(bool startFromSave)
    {
        // Listeners are registered before the first screen is chosen, and the theme and high-score
        // handlers are called once so the labels are filled immediately.
        ServiceLocator.GetThemeService().AddListener(OnThemeChange);
        OnThemeChange();

        // Hide BottomMenuContainer out of screen
        BottomMenuContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(0, -BottomMenuContainer.GetComponent<RectTransform>().rect.height);
        
        GameSettingsButton.onClick.AddListener(onGameSettingsClick);

        MainMenuPanel.Instance.SetDailyChallengeInGameLabel(string.Empty);

        UIBridge.AddListener(GameEvent.ScoreUpdate, onScoreUpdate);
        UIBridge.AddListener(GameEvent.GameLost, onEndGame);

        UIBridge.AddListener(GameEvent.DisableUI, SetUIInteractable);

        UIBridge.AddListener(UIEvent.GameCleanStart, cleanStartScoreCheck);
        UIBridge.AddListener(UIEvent.LoadFromSave, loadGameScoreCheck);

        ServiceLocator.GetHighScore().AddListener(OnTopScoreChange);
        long highScore = ServiceLocator.GetHighScore().GetHighScore();
        OnTopScoreChange(highScore);

        if (startFromSave) {
            SwitchScreenState(ScreenState.GAME);
        } else {
            SwitchScreenState(ScreenState.MAINMENU);
        } 

        // Set to true at the end, so no record sound plays until GameCleanStart clears it or
        // LoadFromSave recomputes it.
        surpassedPreviousHighScore = true;
    }

    public void SetUIInteractable (System.Collections.Generic.Dictionary<string, object> parameters) {
        CanvasGroup UIGroup = UICanvas.GetComponent<CanvasGroup>();
        // Reads the "isActive" key, and a missing key throws. False turns off both interaction and
        // raycast blocking for the whole canvas.
        UIGroup.interactable = System.Convert.ToBoolean(parameters["isActive"]);
        UIGroup.blocksRaycasts = System.Convert.ToBoolean(parameters["isActive"]);
    }

    void OnThemeChange ()
    {
        ThemeManager.Instance.UpdateColorTheme();
    }

    void OnTopScoreChange(long newHighScore)
    {
        lblMaxScore.text = newHighScore.ToString();
        RefreshMenu();
    }

    void onScoreUpdate(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        if (scoreTween != null && lblScore.gameObject != null) {
            scoreTween.cancel(lblScore.gameObject);
        }

        targetScore = System.Convert.ToInt32(parameters["score"]);
        // A score of 0 also resets _currentScore; any other score is only displayed.
        if (targetScore == 0) {
            _currentScore = 0;
            updateScore(0);
            return;
        }
        updateScore(targetScore);
    }

    void TweenScore() {
        
    }

    void updateScore(int score)
    {
        // The sound check that follows reads targetScore, not this argument.
        lblScore.text = score.ToString();
        scoreSoundCheck();
    }

    public void OnHideGameOverDown()
    {
        GameSettingsButton.gameObject.SetActive(false);
        GameOverPanel.Instance.Container.SetActive(false);
        GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(false);
    }
    
    public void OnHideGameOverUp()
    {
        GameSettingsButton.gameObject.SetActive(true);
        GameOverPanel.Instance.Container.SetActive(true);
        // The remove-ads button shows only while banners are not removed.
        GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(!UIManager.Instance.IsBannersRemoved());
    }

    public bool IsBannersRemoved()
    {
        // Banners count as removed when the ADS_ENABLED setting is false.
        return !ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
    }

    void onGameSettingsClick ()
    {
        OnButtonClick();

        GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.PAUSE);
    }

    public void OnMenuItemClicked(ButtonType type)
    {
        // PLAY and DAILYCHALLENGE play their own effect; every other button plays the generic
        // click.
        if (type != ButtonType.PLAY && type != ButtonType.DAILYCHALLENGE) {
            Instance.OnButtonClick();
        } else {
            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.PLAY_BTN);
        }

        switch (type)
        {
            case ButtonType.REMOVEADS:
                BuyLivesPanel.Instance.Show();
                break;
            case ButtonType.FACEBOOK:
                // On success the friends menu opens and a connect event is logged, but only if the
                // main menu is still showing. On failure a connectionfail event is logged.
                ServiceLocator.GetFacebook().Login(() => {
                    if (UIManager.Instance.MainMenuContainer.activeSelf) {
                        SetBottomMenuPosition(ButtonType.FRIENDS);
                        ServiceLocator.GetAnalytics().TrackEvent("social", new Dictionary<string, string>() {
                            { "type", "connect" },
                            { "content", string.Empty },
                            { "platform", "fb" }
                        });
                    }
                },() => {
                    ServiceLocator.GetAnalytics().TrackEvent("social", new Dictionary<string, string>() {
                        { "type", "connectionfail" },
                        { "content", string.Empty },
                        { "platform", "fb" }
                    });
                });
                break;
            case ButtonType.FRIENDS:
                SetBottomMenuPosition(ButtonType.FRIENDS);
                break;
            case ButtonType.SETTINGS:
                SetBottomMenuPosition(ButtonType.SETTINGS);
                break;
            case ButtonType.THEME:
                ThemeBrowser.Instance.Show();
                break;
            case ButtonType.RATE:
                var localization = ServiceLocator.GetLocalization();
                // The store URL is the localized base URL plus the localized app id. Platforms
                // other than iOS and Android do nothing.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL(localization.GetString(Dict.RATING_IOS_URL) + localization.GetString(Dict.IOS_APP_ID));
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL(localization.GetString(Dict.RATING_ANDROID_URL) + localization.GetString(Dict.ANDROID_APP_ID));
                }
                break;
            case ButtonType.PLAY:
                TryStart();
                break;
            case ButtonType.DAILYCHALLENGE:
                TryStart(isDaily: true);
                break;
            case ButtonType.SHAREPICTURE:
                SharePicturePanel.Instance.Show();
                break;
            case ButtonType.SHAREGIF:
                ShareGifPanel.Instance.Show();
                break;
        }
    }

	private void TryStart(bool isDaily = false)
    {
        // Both share caches are cleared before starting, so the share panels begin the new game
        // empty.
        ShareGifPanel.Instance.ClearCache();
        SharePicturePanel.Instance.ClearCache();
        StartGame(isDaily);
    }


    public void StartGame(bool isDaily = false)
    {
        // The screen switches to GAME before PlayClicked is published, so listeners that check
        // CurrentScreenState already see GAME.
        SwitchScreenState(ScreenState.GAME);
        UIBridge.PublishEvent(UIEvent.PlayClicked, new Dictionary<string, object>() { { "isDaily", isDaily} } );
    }

    private void SwitchScreenState(ScreenState state)
    {
        CurrentScreenState = state;
        switch(state)
        {
            case ScreenState.GAME:
                GameScoreContainer.gameObject.SetActive(true);
                MainMenuContainer.gameObject.SetActive(false);
                TopMenuContainer.gameObject.SetActive(false);
                FriendsContainer.gameObject.SetActive(false);
                HideMenu();
                GameOverPanel.Instance.Hide();
                MainMenuPanel.Instance.UpdateMaxScore();
                break;
            case ScreenState.MAINMENU:
                ShowMainUI();
                break;
        }
    }

    public void onEndGame(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        if (scoreTween != null) {
            scoreTween.cancel(lblScore.gameObject);
        }
        // Expects a boxed int under "score". If "back" is true, BackClicked is published instead
        // of showing the game-over panel and clearing the save. The bottom panel is shown either
        // way.
        int score = Mathf.RoundToInt((int)parameters["score"]);
        updateScore(score);

        if(!parameters.ContainsKey("back") || !(bool)parameters["back"])
        {
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER, score);
            ServiceLocator.GetGameSettings().ClearSave();
        }
        else
        {
            UIBridge.PublishEvent(UIEvent.BackClicked);
        }

        GameOverBottomPanel.SetActive(true);
    }

    public void ShowMainUI()
    {
        RefreshMenu();
        GameScoreContainer.gameObject.SetActive(false);
        GameOverBottomPanel.SetActive(false);
        MainMenuContainer.gameObject.SetActive(true);
        TopMenuContainer.gameObject.SetActive(true);
        FriendsContainer.gameObject.SetActive(false);

        MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(false);

        HideMenu();
    }

    private void SetBottomMenuPosition(ButtonType type)
    {
        // Choosing the open menu again closes it.
        if (type == _selectedMenu)
        {
            HideMenu();
            return;
        }

        switch(type)
        {
            case ButtonType.FRIENDS:
                SettingsContainer.gameObject.SetActive(false);
                FriendsContainer.gameObject.SetActive(true);
                ShowFriendsMenu ();
                break;
            case ButtonType.SETTINGS:
                SettingsContainer.gameObject.SetActive(true);
                FriendsContainer.gameObject.SetActive(false);
                ShowSettingsMenu ();
                break;

        }

        // Recorded even when the slide was skipped because another slide was still running.
        _selectedMenu = type;
    }
    
    public void HideMenu()
    {
        // Returns without touching _selectedMenu while a slide is running.
        if (UIManager.Instance.IsBottomMenuAnimating) return;
        
        MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(false);
        
        UIManager.Instance.IsBottomMenuAnimating = true;
        
        // Slides to y = -1000. On completion it publishes UI disabled, releases the lock and hides
        // ButtonMenu.
        LeanTween.move (BottomMenuContainer.gameObject.GetComponent<RectTransform> (), new Vector3 (0, -1000, 0), _menuTweenDuration).setEase (LeanTweenType.easeInBack).setOnComplete (() => {
            PublishUIEnable(false);
            UIManager.Instance.IsBottomMenuAnimating = false;
            SettingsPanel.Instance.ButtonMenu.SetActive(false);
        });
        
        // Cleared at once rather than when the slide completes.
        _selectedMenu = UIManager.ButtonType.NONE;
    }
    
    private void ShowSettingsMenu ()
    {
        // The settings contents are updated before the lock check, so they change even if the
        // slide is skipped. ShowFriendsMenu checks the lock first instead.
        SettingsPanel.Instance.ButtonMenu.SetActive(true);
        SettingsPanel.Instance.SettingsButtonContainer.SetActive(true);
        SettingsPanel.Instance.updateSFXButton();
        SettingsPanel.Instance.hideRestorePurchaseButton();
        
        if (UIManager.Instance.IsBottomMenuAnimating) return;
        
        UIManager.Instance.IsBottomMenuAnimating = true;
        
        // Settings open at y = -70 and friends at y = -180. Both then publish UI enabled and show
        // the close button.
        LeanTween.move (BottomMenuContainer.gameObject.GetComponent<RectTransform> (), new Vector3 (0, -70, 0), _menuTweenDuration).setEase (LeanTweenType.easeOutBack).setOnComplete (() => {
            MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(true);
            PublishUIEnable(true);
            UIManager.Instance.IsBottomMenuAnimating = false;
        });
    }
    
    private void ShowFriendsMenu ()
    {
        if (UIManager.Instance.IsBottomMenuAnimating) return;
        
        SettingsPanel.Instance.ButtonMenu.SetActive(true);
        
        UIManager.Instance.IsBottomMenuAnimating = true;
        
        LeanTween.move (BottomMenuContainer.gameObject.GetComponent<RectTransform> (), new Vector3 (0, -180, 0), _menuTweenDuration).setEase (LeanTweenType.easeOutBack).setOnComplete (() => {
            MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(true);
            PublishUIEnable(true);
            UIManager.Instance.IsBottomMenuAnimating = false;
        });
    }

    public void OnButtonClick()
    {
        ServiceLocator.GetAudio().PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.CLICK);
    }

    public void cleanStartScoreCheck (System.Collections.Generic.Dictionary<string, object> parameters) {
        surpassedPreviousHighScore = false;
    }

    public void loadGameScoreCheck (System.Collections.Generic.Dictionary<string, object> parameters) {
        // check if the next target score is higher than the current high score
        if (targetScore > ServiceLocator.GetHighScore().GetHighScore()) {
            surpassedPreviousHighScore = true;
        } else {
            surpassedPreviousHighScore = false;
        }
    }

    public void scoreSoundCheck () {
        long highScore = ServiceLocator.GetHighScore().GetHighScore();
        // The sound plays once per game: not on the main menu, not yet played, a nonzero high
        // score, and targetScore above it. For example, with a high score of 500, a score of 520
        // plays it and sets the flag, so 530 stays silent. With a high score of 0 it never plays.
        if (CurrentScreenState != ScreenState.MAINMENU && !surpassedPreviousHighScore && highScore != 0 && targetScore > highScore) {
            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.NEW_RECORD);
            surpassedPreviousHighScore = true;
        }
    }
    
    public void RefreshMenu()
    {
        TopPanel.Instance.SetScore(ServiceLocator.GetHighScore().GetHighScore());
        // The challenge score is read from the DB, with 0 as the default.
        TopPanel.Instance.SetChallengeScore(ServiceLocator.GetDB().GetInt(AppDataKey.USER_CHALLENGE_SCORE_KEY, 0));
    }
    
    public void ShowLeaderboard()
    {
        Instance.OnButtonClick();
        ServiceLocator.GetGameService().showLeaderboard();
    }

    void Update()
    {
        TweenScore ();

        // Priority order: promo, theme browser, lives panel, closing the game-over panel in game,
        // opening pause in game, and otherwise quitting. Repeat presses within 0.3 s are ignored.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (_androidBackClicked) return;
            
            _androidBackClicked = true;
            
            LeanTween.delayedCall(0.3f, () => {
                _androidBackClicked = false;
            });

            if (PromoManager.Instance && PromoManager.Instance.isShown)
            {
                PromoManager.Instance.onCancelClick();
            }
            else if (ThemeBrowser.Instance.isShown)
            {
                ThemeBrowser.Instance.Hide();
            }
            else if (GameOverPanel.Instance.isShown && GameOverPanel.Instance.currentType == GameOverPanel.GameOverPanelType.LIVES)
            {
                GameOverPanel.Instance.onBackClick();
            }
            else if    (GameOverPanel.Instance.isShown && !UIManager.Instance.MainMenuContainer.activeSelf)
            {
                GameOverPanel.Instance.Hide();
            }
            else if(!GameOverPanel.Instance.isShown && !UIManager.Instance.MainMenuContainer.activeSelf)
            {
                GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.PAUSE);
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void PublishUIEnable(bool enabled)
    {
        // Sends the flag under "isEnabled"; the trash-video flow and the bottom-menu slides both
        // go through here.
        UIBridge.PublishEvent(UIEvent.UIEnableChanged, new Dictionary<string, object>() {{ "isEnabled", enabled } });
    }
}
