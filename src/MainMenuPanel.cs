/*
 * Runs the main menu. Start hides the ad-removal buttons when banners are already removed, then
 * wires every menu button. Most buttons only pass a button type to UIManager.OnMenuItemClicked and
 * leave the action to it. The panel also exposes setters for the in-game daily-challenge label and
 * the max-score text.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;

public class MainMenuPanel : MonoBehaviour {

    public static MainMenuPanel Instance;
    public GameObject ButtonContainer;
    public Image ChallengeScoreCupIcon;
    public Text ChallengeScoreText;
    public Button CloseMenuButton;
    public Text DailyChallangeInGameLabel;
    public Button DailyChallengeButton;
    public Button FacebookButton;
    public Text IngameCurrentScore;
    public Text IngameMaxScore;
    public Button IngamePauseButton;
    public Image IngamePauseIcon;
    public Image IngameScoreCupIcon;
    public Button PlayButton;
    public Image PlayIcon;
    public Button RateButton;
    public Button RemoveAdsButton;
    public Image ScoreCupIcon;
    public Text ScoreText;
    public Button SettingsButton;
    public Image RemoveAdsIcon;
    public Image SettingsIcon;
    public Button ThemeButton;
    public Image ThemeIcon;
	public Sprite DayIcon;
	public Sprite NightIcon;

    void  Awake()
    {
        Instance  = this;
    }

    void  Start()
    {
        // SetButtons touches GameOverPanel.Instance, so that panel's Awake must already have
        // assigned it.
        SetButtons(UIManager.Instance.IsBannersRemoved());
        InitMainMenu();
    }

    private void InitMainMenu()
    {
        CloseMenuButton.gameObject.SetActive(false);
        PlayButton.onClick.AddListener(onPlayClick);
        SettingsButton.onClick.AddListener(onSettingsClick);
        RateButton.onClick.AddListener(onRateClick);
        FacebookButton.onClick.AddListener(onFriendsClick);
        RemoveAdsButton.onClick.AddListener(onRemoveADClick);
        CloseMenuButton.onClick.AddListener(onBottomMenuClose);
        ThemeButton.onClick.AddListener(onThemeClick);
        DailyChallengeButton.onClick.AddListener(onDailyChallengeClick);
        ABTestThemeManager.Instance.ThemeABTestSetup();
    }

    void onThemeClick()
    {
        // A result of 0 sends the click to the A/B test handler. Unlike the game-over panel, the
        // other path neither reports a button click nor recolours anything.
        if (ABTestThemeManager.Instance.ThemesEnabled() == 0)
        {
            ABTestThemeManager.Instance.OnABTestThemeClick();
        }else{
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.THEME);
        }
    }


    void onBottomMenuClose()
    {
        UIManager.Instance.OnButtonClick();
        UIManager.Instance.HideMenu();
    }

    void onRemoveADClick()
    {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.REMOVEADS);
    }

    public void SetButtons(bool isAdsRemoved)
    {

        // This only hides buttons: passing false leaves both remove-ads buttons as they are, so
        // nothing here shows them again.
        if (isAdsRemoved) 
        {
            RemoveAdsButton.gameObject.SetActive(false);
            GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(false);
        }
    }

    void onFriendsClick()
    {
		// Logged-in users get the FRIENDS item; everyone else gets the FACEBOOK item.
		if(ServiceLocator.GetFacebook().IsLoggedIn ())
			UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.FRIENDS);
        else
            UIManager.Instance.OnMenuItemClicked (UIManager.ButtonType.FACEBOOK);
    }

    void onRateClick()
    {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.RATE);
    }

    void onSettingsClick()
    {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SETTINGS);
    }

    void onPlayClick()
    {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.PLAY);
    }

    void onDailyChallengeClick()
    {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.DAILYCHALLENGE);
    }

    public void SetDailyChallengeInGameLabel(string text)
    {
        DailyChallangeInGameLabel.text = text;
    }

    public void UpdateMaxScore()
    {
        // Reads the stored high score on each call, so it must be called again after the high
        // score changes.
        IngameMaxScore.text = ServiceLocator.GetHighScore().GetHighScore().ToString();
    }
}
