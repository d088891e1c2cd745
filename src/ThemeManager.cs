/*
 * Applies the current theme to the scene. UpdateColorTheme reads the theme service's current
 * dictionary and works in order: it copies selected colors into fields and statics, then recolors
 * buttons, icons, texts and backgrounds on the main menu, settings, friends, game over, buy lives,
 * share and generic popup panels. After that it sets the main camera's background color and swaps
 * the background canvas. All those panel singletons and Camera.main must exist before it runs. The
 * public static colors can be read without a ThemeManager reference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.Store;
using Assets.Scripts.Framework.Services.Theme;

public class ThemeManager : MonoBehaviour
{

	public static ThemeManager Instance;

	/// <summary>
	/// Holds the background canvas that SetBackground created last. It is destroyed before each
	/// replacement.
	/// </summary>
	private GameObject currentBackgroundCanvas;

	public Material gridCube;
	
	public Sprite ShareIOSIcon;
	public Sprite ShareAndroidIcon;

	/// <summary>
	/// Cached by SetDefaultColors. getPopupBgColor reads the dictionary directly instead of this
	/// field.
	/// </summary>
	Color32 popupPanelBgColor;

	Color32 mainBgColor;
	Color32 gridCubeColor;

	/// <summary>
	/// Refreshed by SetDefaultColors on every UpdateColorTheme. Until the first call they hold
	/// default(Color32), which is transparent black.
	/// </summary>
	public static Color32 MainMenuThemeButtonUp;
	public static Color32 pauseButtonIconColor;
	
	public static Color32 pauseMenuThemeButtonUpColor;
	public static Color32 pauseMenuThemeButtonDownColor;


	void Awake ()
	{
		Instance = this;	
	}

	void Start ()
	{	
	}
	
	/// <summary>
	/// Each step fetches the current dictionary itself, so calling this after the theme service
	/// changes themes repaints everything from the new entry.
	/// </summary>
	public void UpdateColorTheme(){
		SetDefaultColors();
		SetMainThemeColors();
		setColors();
		SetBackground ();
	}

	private void setColors()
	{
		// Camera.main must be non-null here. The camera's clear color becomes the theme's main
		// background color.
		Camera.main.backgroundColor = ServiceLocator.GetThemeService().GetCurrentDictionary().mainBgColor;
	}

	/// <summary>
	/// Reads the service on every call, so the result is current even before SetDefaultColors has
	/// run.
	/// </summary>
	public Color32 getPopupBgColor()
	{
		return ServiceLocator.GetThemeService().GetCurrentDictionary().popupPanelBgColor;
	}

	void SetBackground ()
	{
		ThemeDictionary dict = ServiceLocator.GetThemeService().GetCurrentDictionary();
		// Destroying the old canvas first keeps at most one background canvas alive. A theme with
		// no prefab leaves none.
		if (currentBackgroundCanvas != null) {
			Destroy (currentBackgroundCanvas);
			currentBackgroundCanvas = null;
		}
		if (dict.BackgroundPrefab == null) {
			return;
		}
		currentBackgroundCanvas = Instantiate (dict.BackgroundPrefab) as GameObject;
		// The prefab's root must have a Canvas component, or GetComponent returns null and this
		// line throws. The canvas is bound to the main camera.
		currentBackgroundCanvas.GetComponent<Canvas> ().worldCamera = Camera.main;
	}

	/// <summary>
	/// Only copies values into fields; nothing on screen changes here.
	/// </summary>
	void SetDefaultColors() {
		ThemeDictionary dict = ServiceLocator.GetThemeService().GetCurrentDictionary();
		pauseMenuThemeButtonUpColor = dict.pauseMenuThemeButtonUpColor;
		pauseMenuThemeButtonDownColor = dict.pauseMenuThemeButtonDownColor;		
		mainBgColor = dict.mainBgColor;
		gridCubeColor = dict.gridCubeColor;
		MainMenuThemeButtonUp = dict.MainMenuThemeButtonUp;
		pauseButtonIconColor = dict.pauseButtonIconColor;
		popupPanelBgColor = dict.popupPanelBgColor;
	}

	void SetMainThemeColors() {
		ThemeDictionary dict = ServiceLocator.GetThemeService().GetCurrentDictionary ();
		// Each button gets up and down colors from paired dictionary entries. Plain Image and Text
		// elements get their color directly.
		setButtonColor(MainMenuPanel.Instance.IngamePauseButton, dict.pauseButtonUpColor, dict.pauseButtonDownColor);
		MainMenuPanel.Instance.IngamePauseIcon.color = dict.pauseButtonIconColor;
		setButtonColor(MainMenuPanel.Instance.PlayButton, dict.MainMenuPlayButtonUp, dict.MainMenuPlayButtonDown);
		setButtonColor(MainMenuPanel.Instance.FacebookButton, dict.MainMenuFacebookButtonUp, dict.MainMenuFacebookButtonDown);
		setButtonColor(MainMenuPanel.Instance.RateButton, dict.MainMenuRateButtonUp, dict.MainMenuRateButtonDown);
		setButtonColor(MainMenuPanel.Instance.RemoveAdsButton, dict.MainMenuRemoveAdButtonUp, dict.MainMenuRemoveAdButtonDown);
		setButtonColor(MainMenuPanel.Instance.SettingsButton, dict.MainMenuSettingsButtonUp, dict.MainMenuSettingsButtonDown);
		setButtonColor(MainMenuPanel.Instance.CloseMenuButton, dict.MainMenuSettingsCloseButtonUp, dict.MainMenuSettingsCloseButtonDown);
		setButtonColor(MainMenuPanel.Instance.ThemeButton, dict.MainMenuThemeButtonUp, dict.MainMenuThemeButtonDown);
		MainMenuPanel.Instance.RemoveAdsIcon.color = dict.MainMenuRemoveAdButtonIconColor;
		MainMenuPanel.Instance.SettingsIcon.color = dict.MainMenuSettingsIcon;
		// Every image in the settings panel's Images list gets the same icon color, and so does
		// the disabled-state icon.
		foreach(Image image in SettingsPanel.Instance.Images){
			image.color = dict.SettingsMenuIcon;
		}
		SettingsPanel.Instance.SettingsDisabledIcon.color = dict.SettingsMenuIcon;
		SettingsPanel.Instance.Background.color = dict.SettingsMenuBackground;
		setButtonColor(SettingsPanel.Instance.btn_SFX, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_Feedback, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_Credits, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_Facebook, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_Twitter, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_Leaderboard, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		setButtonColor(SettingsPanel.Instance.btn_RestorePurchases, dict.SettingsMenuButtonUp, dict.SettingsMenuButtonDown);
		FriendsPanel.Instance.Background.color = dict.FriendsListBackground;
		MainMenuPanel.Instance.PlayIcon.color = dict.MainMenuPlayIconColor;
		MainMenuPanel.Instance.ScoreCupIcon.color = dict.MainMenuScoreCupIcon;
		MainMenuPanel.Instance.ScoreText.color = dict.MainMenuScoreTextColor;

		GameOverPanel.Instance.Score.color = dict.PauseMenuScoreBackground;
		setButtonColor(GameOverPanel.Instance.ThemeButton, dict.pauseMenuThemeButtonUpColor, dict.pauseMenuThemeButtonDownColor);
		setButtonColor(GameOverPanel.Instance.BackButton, dict.PauseMenuHomeButtonUp, dict.PauseMenuHomeButtonDown);
		setButtonColor(GameOverPanel.Instance.ResumeButton, dict.PauseMenuPlayButtonUp, dict.PauseMenuPlayButtonDown);
		setButtonColor(GameOverPanel.Instance.SFXButton, dict.PauseMenuSFXButtonUp, dict.PauseMenuSFXButtonDown);
		setButtonColor(GameOverPanel.Instance.RemoveAdsButton, dict.PauseMenuRemoveAdsButtonUp, dict.PauseMenuRemoveAdsButtonDown);

		setButtonColor(GameOverPanel.Instance.RestartButton, dict.PauseMenuRestartButtonUp, dict.PauseMenuRestartButtonDown);
		GameOverPanel.Instance.SFX_Icon.color = dict.PauseMenuSFXButtonIconColor;
		GameOverPanel.Instance.SFX_disabledIcon.color = dict.PauseMenuSFXButtonIconColor;

		setButtonColor(GameOverPanel.Instance.SharePictureButton, dict.PauseMenuSharePictureButtonBgUpColor, dict.PauseMenuSharePictureButtonBgDownColor);
		setButtonColor(GameOverPanel.Instance.ShareGifButton, dict.PauseMenuShareGifButtonBgUpColor, dict.PauseMenuShareGifButtonBgDownColor);
		// The game over theme button reuses the share-GIF button colors.
		setButtonColor(GameOverPanel.Instance.GameOverThemeButton, dict.PauseMenuShareGifButtonBgUpColor, dict.PauseMenuShareGifButtonBgDownColor);

		GameOverPanel.Instance.BackButtonIcon.color = dict.PauseMenuHomeButtonIconColor;
		GameOverPanel.Instance.RestartButtonIcon.color = dict.PauseMenuRestartButtonIconColor;
		setButtonColor(GameOverPanel.Instance.HideGameOverButton, dict.PauseMenuHideGameOverButtonUp, dict.PauseMenuHideGameOverButtonDown);
		GameOverPanel.Instance.ShareIcon.color = dict.PauseMenuShareIconColor;
		// Each small share icon takes the same color as the large share icon.
		for (int i = 0; i < GameOverPanel.Instance.ShareIconsSmall.Length; i++) {
			GameOverPanel.Instance.ShareIconsSmall[i].color = dict.PauseMenuShareIconColor;
		}
		// Popup-style backgrounds below all take their color from getPopupBgColor.
		GameOverPanel.Instance.BackGround.color = getPopupBgColor();

		setButtonColor(BuyLivesPanel.Instance.RemoveAdInfoButton, dict.RemoveAdsPriceButtonButtonUp, dict.RemoveAdsPriceButtonButtonDown);
		// Only calls that pass a third color change the disabled tint. The other calls keep
		// whatever disabled color the button already had.
		setButtonColor(BuyLivesPanel.Instance.ConfirmButton, dict.RemoveAdsAcceptButtonUp, dict.RemoveAdsAcceptButtonDown, dict.RemoveAdsAcceptButtonDisabled);
		BuyLivesPanel.Instance.ConfirmIcon.color = dict.RemoveAdsAcceptButtonIconColor;
		setButtonColor(BuyLivesPanel.Instance.BackButton, dict.RemoveAdsHomeButtonUp, dict.RemoveAdsHomeButtonDown);
		BuyLivesPanel.Instance.BackIcon.color = dict.RemoveAdsHomeButtonIconColor;

		// The in-game cup icon reuses the main menu cup color.
		MainMenuPanel.Instance.IngameScoreCupIcon.color = dict.MainMenuScoreCupIcon;
		MainMenuPanel.Instance.IngameCurrentScore.color = dict.InGameCurrentScoreTextColor;
		MainMenuPanel.Instance.IngameMaxScore.color = dict.InGameTopScoreTextColor;

		setButtonColor(PopupPanel.Instance.BackGround, getPopupBgColor(), getPopupBgColor());
		BuyLivesPanel.Instance.BackGround.color = getPopupBgColor();

		ShareGifPanel.Instance.Background.color = getPopupBgColor();
		ShareGifPanel.Instance.ContainerBox.color = dict.ShareGIFContainerBackgroundColor;
		ShareGifPanel.Instance.PercentageText.color = dict.ShareGIFPercentageTextColor;
		setButtonColor(ShareGifPanel.Instance.FacebookButton, dict.ShareGIFFacebookButtonUpColor, dict.ShareGIFFacebookButtonDownColor, dict.ShareGIFFacebookButtonDisabledColor);
		setButtonColor(ShareGifPanel.Instance.TwitterButton, dict.ShareGIFTwitterButtonUpColor, dict.ShareGIFTwitterButtonDownColor, dict.ShareGIFTwitterButtonDisabledColor);
		setButtonColor(ShareGifPanel.Instance.CloseButton, dict.ShareGIFCloseButtonUpColor, dict.ShareGIFCloseButtonDownColor);
		setButtonColor(ShareGifPanel.Instance.NativeShareButton, dict.ShareGIFNativeShareButtonUpColor, dict.ShareGIFNativeShareButtonDownColor, dict.ShareGIFNativeShareButtonDisabledColor);

		SharePicturePanel.Instance.Background.color = getPopupBgColor();
		SharePicturePanel.Instance.ContainerBox.color = dict.SharePictureContainerBackgroundColor;		
		setButtonColor(SharePicturePanel.Instance.FacebookButton, dict.SharePictureFacebookButtonUpColor, dict.SharePictureFacebookButtonDownColor, dict.SharePictureFacebookButtonDisabledColor);
		setButtonColor(SharePicturePanel.Instance.TwitterButton, dict.SharePictureTwitterButtonUpColor, dict.SharePictureTwitterButtonDownColor, dict.SharePictureTwitterButtonDisabledColor);
		setButtonColor(SharePicturePanel.Instance.CloseButton, dict.SharePictureCloseButtonUpColor, dict.SharePictureCloseButtonDownColor);
		setButtonColor(SharePicturePanel.Instance.NativeShareButton, dict.SharePictureNativeShareButtonUpColor, dict.SharePictureNativeShareButtonDownColor, dict.SharePictureNativeShareButtonDisabledColor);
	
		//generic popup panel
		setButtonColor(PopupPanel.Instance.BackGround, dict.popupPanelBgColor, dict.popupPanelBgColor);
		setButtonColor(PopupPanel.Instance.Button, dict.GenericPopupLinkButtonUpColor, dict.GenericPopupLinkButtonDownColor);

		setButtonColor(PopupPanel.Instance.CloseButton, dict.GenericPopupCloseButtonUpColor, dict.GenericPopupCloseButtonDownColor);
	}

	/// <summary>
	/// Paints the button's image white, so the ColorBlock tint, which Unity multiplies with the
	/// graphic's color, appears exactly as given. The highlighted color equals up, so hovering
	/// looks like the resting state. The disabled color is written only when a value is passed.
	/// </summary>
	void setButtonColor(Button btn, Color32 up, Color32 down, Nullable<Color32> disabled = null) {
		btn.image.color = Color.white;
		ColorBlock colors = btn.colors;
		colors.normalColor = up;
		colors.highlightedColor = up;
		colors.pressedColor = down;
		if (disabled != null && disabled.HasValue) {
			colors.disabledColor = disabled.Value;
		}
		btn.colors = colors;

	}
}
