/*
 * Drives one popup that serves as both the pause menu and the end-of-game screen. The
 * GameOverPanelType given to Show decides which buttons, score and reason text are visible. Start
 * wires every button and hides Container, so nothing appears until Show slides ButtonsContainer in
 * through the PopupRoot helpers. Handlers that open another screen call Hide first, then wait 0.3
 * seconds before asking UIManager or another panel to open it, so the 0.4-second slide-out is
 * already under way. Show sets currentType, which the back and theme handlers read later, and
 * isShown tracks whether the panel is up.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;
using AudioService = Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Bridge;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;

public class GameOverPanel : PopupRoot {

    /// <summary>
    /// Assigned in Awake; MainMenuPanel.SetButtons reaches RemoveAdsButton through it.
    /// </summary>
    public static GameOverPanel Instance;
    public Image BackButtonIcon;
    public Button BackButton;
    public Image BackGround;
    public GameObject ButtonsContainer;
    public Text ReasonLabel;
    /// <summary>
    /// True after Show, false after Hide or onBackClick; GotoMainMenu alone does not clear it.
    /// </summary>
    public bool isShown;
    public Button RemoveAdsButton;
    public Image RestartButtonIcon;
    public Button RestartButton;
    public Button ResumeButton;
    public Image Score;
    public Text ScoreLabel;
    public Image SFX_Icon;
    public Image SFX_disabledIcon;
    public Button SFXButton;
    /// <summary>
    /// Stays PAUSE until Show sets it; UpdateThemeButton and onBackClick both read it.
    /// </summary>
    public GameOverPanelType currentType = GameOverPanelType.PAUSE;
    public Button ThemeButton, GameOverThemeButton;
    public Image ThemeIcon, GameOverThemeIcon;

    public Button SharePictureButton;
    public Button ShareGifButton;

    public Image ShareIcon;
    public Image[] ShareIconsSmall;
    public Sprite ShareIconAndroid;
    public Sprite ShareIconIOS;
    public Button HideGameOverButton;

    void Awake()
    {
        Instance  = this;
    }        

    // Use this for initialization
    void Start () {
        RestartButton.onClick.AddListener(onRestartClick);
        ThemeButton.onClick.AddListener(onThemeClick);
        GameOverThemeButton.onClick.AddListener(onThemeClick);
        BackButton.onClick.AddListener(onBackClick);
        ResumeButton.onClick.AddListener(onResumeClick);
        SFXButton.onClick.AddListener(onSFXClick);
        RemoveAdsButton.onClick.AddListener(onRemoveAdsClick);
        SharePictureButton.onClick.AddListener(onSharePictureClick);
        ShareGifButton.onClick.AddListener(onShareGifClick);
        // Centres the buttons before Container is switched off; Show later tweens their local Y to
        // 0 or 45.
        ButtonsContainer.transform.localPosition = new Vector2(0, 0);
        Container.SetActive(false);
        ReasonLabel.gameObject.SetActive(false);
        ABTestThemeManager.Instance.ThemeABTestSetup();
	}

    void onSharePictureClick()
    {
        // Slides the panel out, then after 0.3 seconds routes to the share-picture item through
        // UIManager; onShareGifClick does the same for the GIF item.
        Hide();
        Util.DelayedCall(0.3f, () =>
        {
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SHAREPICTURE);
        });
    }
    void onShareGifClick()
    {
        Hide();
        Util.DelayedCall(0.3f, () =>
        {
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SHAREGIF);
        });
    }

    void onRemoveAdsClick()
    {
        // Unlike the share handlers, this reports a button click to UIManager before hiding, then
        // opens BuyLivesPanel with true after the delay.
        UIManager.Instance.OnButtonClick();
        Hide();
        Util.DelayedCall(0.3f, () =>
        {
            BuyLivesPanel.Instance.Show(true);
        });
    }
    /// <summary>
    /// Score from the last Show call that passed one; calls with the default -1 keep it, so
    /// Show(OVER, 120) followed by Show(PAUSE) still labels 120.
    /// </summary>
    private int LastScore;

    void onThemeClick()
    {
        // A result of 0 hands the click to the A/B test manager. Otherwise the theme item opens,
        // and the popup background and pause theme button are recoloured from the current theme at
        // once.
        if (ABTestThemeManager.Instance.ThemesEnabled() == 0){
            ABTestThemeManager.Instance.OnABTestThemeClick();
        }else{
            UIManager.Instance.OnButtonClick();
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.THEME);
            BackGround.color = ServiceLocator.GetThemeService().GetPopUpBackgroundColor();
            UpdateThemeButton();
        }
    }



    private void onRestartClick()
    {
        PromoManager.Instance.ShowMainMenuPromoButton(false);
        ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.PLAY_BTN);

        // Listeners of PlayClicked receive whether a challenge is in progress, plus a restart
        // flag.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("isDaily", ServiceLocator.GetChallenge().IsInChallenge());
        param.Add("restart", true);
        UIBridge.PublishEvent(UIEvent.PlayClicked, param);
        TrashUI.Instance.SetState(TrashUI.TrashUIState.GameStarted);
        Hide();
        // A restart reports empty strings for score, duration and move count.
        ServiceLocator.GetAnalytics().TrackEvent ("game", new Dictionary<string, string> {
            { "type", "restart" },
            { "score", string.Empty },
            { "duration", string.Empty },
            { "moveCount", string.Empty }
        });

    }


    /// <summary>
    /// Publishes EndGame with gameOver true only when the panel was opened as OVER. GotoMainMenu
    /// then slides the buttons out and, once the tween ends, deactivates Container and shows the
    /// main UI.
    /// </summary>
    public void onBackClick()
    {
        TrashUI.Instance.SetState(TrashUI.TrashUIState.GameOver);

        UIManager.Instance.GameOverBottomPanel.SetActive(false);
        PromoManager.Instance.ShowMainMenuPromoButton(true);
        UIManager.Instance.OnButtonClick();
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("back", true);
        param.Add("gameOver", currentType == GameOverPanelType.OVER);
        UIBridge.PublishEvent(UIEvent.EndGame,  param);
        isShown = false;
        GotoMainMenu();


    }
    void onSFXClick()
    {
        // The disabled icon's active state is the toggle's source of truth. If it is hidden, sound
        // is on, so this click turns sound off and stores false in both SettingsPanel.SND_ENABLED
        // and the SFX setting; otherwise both become true.
        if(!SFX_disabledIcon.gameObject.activeSelf)
        {
            setSFXIcon(true);
            SettingsPanel.SND_ENABLED = false;
            ServiceLocator.GetSettings().SetSetting(SettingsType.SFX, false);
        }else
        {
            setSFXIcon(false);
            SettingsPanel.SND_ENABLED = true;
            ServiceLocator.GetSettings().SetSetting(SettingsType.SFX, true);
        }
        UIManager.Instance.OnButtonClick();
    }

    /// <summary>
    /// True shows the disabled overlay, meaning sound is off.
    /// </summary>
    public void setSFXIcon( bool value)
    {
        SFX_disabledIcon.gameObject.SetActive(value);
    }

    void onResumeClick()
    {
        PromoManager.Instance.ShowMainMenuPromoButton(false);
        UIManager.Instance.OnButtonClick();
        Hide();
    }

    /// <summary>
    /// A score of -1 (the default) keeps LastScore, while 0 or more replaces it before ScoreLabel
    /// is set.
    /// </summary>
    public void Show(GameOverPanelType type = GameOverPanelType.OVER, int score = -1)
    {
        PromoManager.Instance.ShowMainMenuPromoButton(true);
        BackGround.color = ThemeManager.Instance.getPopupBgColor();
        currentType = type;
        if (score > -1)
            LastScore = score;
        ScoreLabel.text = LastScore + string.Empty;

        // The reason is chosen in this order. A max-score label of "0" gives the no-moves text for
        // any type. Otherwise an OVER call whose passed score is at or above the stored high score
        // gives the new-high-score text, e.g. 150 against a high score of 150. Any other OVER call
        // gives the no-moves text, and other types hide the label. The comparison uses the passed
        // score, not LastScore.
        if (UIManager.Instance.lblMaxScore.text == "0")
        {
            ReasonLabel.text = ServiceLocator.GetLocalization().GetString(Dict.GAMEOVER_NO_MOVES_LEFT);
            ReasonLabel.gameObject.SetActive(true);
        }
        else
        if ((score >= ServiceLocator.GetHighScore().GetHighScore()) && type == GameOverPanelType.OVER)
        {
            ReasonLabel.text = ServiceLocator.GetLocalization().GetString(Dict.GAMEOVER_NEW_HIGH_SCORE);
            ReasonLabel.gameObject.SetActive(true);
        }
        else
        if (type == GameOverPanelType.OVER) {
            ReasonLabel.text = ServiceLocator.GetLocalization().GetString(Dict.GAMEOVER_NO_MOVES_LEFT);
            ReasonLabel.gameObject.SetActive(true);
        } else {
            ReasonLabel.gameObject.SetActive(false);
        }

        if (type == GameOverPanelType.OVER) {
            TrashUI.Instance.SetState(TrashUI.TrashUIState.GameOver);
#region share
            // Share caches are cleared only when a new score arrives, so reopening OVER with the
            // default score keeps the cached share data.
            if (score > -1)
            {
                ShareGifPanel.Instance.ClearCache();
                SharePicturePanel.Instance.ClearCache();
            }
#endregion
            ResumeButton.gameObject.SetActive(false);
            SFXButton.gameObject.SetActive(false);
            Score.gameObject.SetActive(true);

            SharePictureButton.gameObject.SetActive(true);
            ShareGifButton.gameObject.SetActive(false);

            GameOverThemeButton.gameObject.SetActive(true);
            // Remove-ads is offered only while banners have not been removed.
            RemoveAdsButton.gameObject.SetActive(!UIManager.Instance.IsBannersRemoved());
            Show(ButtonsContainer.gameObject);
        }
        else
        if (type == GameOverPanelType.PAUSE) {


            // Pause re-reads the stored SFX setting, so the icon and SettingsPanel.SND_ENABLED
            // match it each time the menu opens. A LIVES type matches neither branch and does not
            // slide the buttons in.
            bool isSfxEnabled = ServiceLocator.GetSettings ().GetSettingBool (SettingsType.SFX);
            setSFXIcon(!isSfxEnabled);
            SettingsPanel.SND_ENABLED = isSfxEnabled;
            ResumeButton.gameObject.SetActive(true);
            SFXButton.gameObject.SetActive(true);
            Score.gameObject.SetActive(false);
            RemoveAdsButton.gameObject.SetActive(false);
            SharePictureButton.gameObject.SetActive(false);
            ShareGifButton.gameObject.SetActive(false);
            GameOverThemeButton.gameObject.SetActive(false);
            // The pause layout rests 45 units higher than the OVER layout.
            Show(ButtonsContainer.gameObject, true);
            ServiceLocator.GetAnalytics().TrackEvent ("game", new Dictionary<string, string> {
                { "type", "paused" },
                { "score", string.Empty },
                { "duration", string.Empty },
                { "moveCount", string.Empty }
            });

        }
        // Runs for every type, so ThemeButton follows currentType.
        UpdateThemeButton();
        isShown = true;
    }


        /// <summary>
        /// Only the pause layout shows ThemeButton, tinted with ThemeManager's pause-menu up and
        /// down colours. ColorBlock is a struct, so it is copied, edited and assigned back for the
        /// change to take effect.
        /// </summary>
        private void UpdateThemeButton()
        {
            if (currentType == GameOverPanelType.PAUSE)
            {
                ThemeButton.gameObject.SetActive(true);
                ThemeButton.image.color = Color.white;
                ColorBlock tmpColors = ThemeButton.colors;
                tmpColors.normalColor = ThemeManager.pauseMenuThemeButtonUpColor;
                tmpColors.highlightedColor = ThemeManager.pauseMenuThemeButtonUpColor;
                tmpColors.pressedColor = ThemeManager.pauseMenuThemeButtonDownColor;
                ThemeButton.colors = tmpColors;
            }
            else
            {
                ThemeButton.gameObject.SetActive(false);
            }
        }


    /// <summary>
    /// Publishes UI enable as false and deactivates Container when the slide-out ends; isShown
    /// drops at once, before the animation finishes.
    /// </summary>
    public void Hide()
    {
        UIManager.Instance.GameOverBottomPanel.SetActive(false);
        Hide(ButtonsContainer.gameObject);

        isShown = false;
    }

    public void GotoMainMenu()
    {
        GotoMainMenu(ButtonsContainer.gameObject);
    }

    /// <summary>
    /// LIVES is accepted by Show but has no button layout branch of its own.
    /// </summary>
    public enum GameOverPanelType
    {
        OVER,
        PAUSE,
        LIVES
    }
}
