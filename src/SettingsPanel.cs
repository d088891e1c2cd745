/*
 * Wires the settings menu: the sound toggle, a support mail, credits, two social pages and the
 * leaderboard. The sound state lives in three places that must agree: the persisted SFX setting (1
 * or 0), the static SND_ENABLED read by other code, and whether the disabled icon is active, which
 * onSFXClick reads as the current state. Each social button first opens an app link, then opens a
 * web page on the next Update unless the app pauses first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using Services = Assets.Scripts.Framework.Services;


public class SettingsPanel : MonoBehaviour
{
    public Button btn_SFX, btn_Feedback, btn_Credits, btn_Facebook, btn_Twitter, btn_Leaderboard, btn_RestorePurchases;

    public Image SFX_disabledIcon;
    public Image[] Images;
    public Image SettingsDisabledIcon;
    public Image Background;

    public GameObject SettingsButtonContainer;
    public GameObject ButtonMenu;

    public static SettingsPanel Instance;

    public static bool SND_ENABLED = true;

    private static CreditsPanel creditsPanel;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The stored setting sets both the icon and SND_ENABLED at start-up; the icon shows when
        // sound is off.
        bool SFX = Services.ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);

        setSFXIcon(!SFX);
        SND_ENABLED = SFX;

        btn_SFX.onClick.AddListener(onSFXClick);
        btn_Feedback.onClick.AddListener(onFeedbackClick);
        btn_Credits.onClick.AddListener(onCreditsClick);
        btn_Facebook.onClick.AddListener(onFacebookClick);
        btn_Twitter.onClick.AddListener(onTwitterClick);
        btn_Leaderboard.onClick.AddListener(onLeaderboardClick);

        // The button container and the menu start hidden.
        SettingsButtonContainer.SetActive(false);
        ButtonMenu.SetActive(false);
    }

    public void hideRestorePurchaseButton() {
        btn_RestorePurchases.gameObject.SetActive(false);
    }

    void onSFXClick()
    {
        // The icon's active state is the toggle's source of truth, so any other code that changes
        // SND_ENABLED must also call setSFXIcon or updateSFXButton.
        if (SFX_disabledIcon.gameObject.activeSelf)
        {
            setSFXIcon(false);
            SND_ENABLED = true;
            Services.ServiceLocator.GetSettings().SetSetting(SettingsType.SFX, 1);
        }
        else
        {
            setSFXIcon(true);
            SND_ENABLED = false;
            Services.ServiceLocator.GetSettings().SetSetting(SettingsType.SFX, 0);
        }

        UIManager.Instance.OnButtonClick();
    }

    void onFeedbackClick()
    {
        UIManager.Instance.OnButtonClick();

        string subject = Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_SUBJECT);
        string body =  Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_BODY);

        // The subject and body are URI-escaped so spaces and "&" do not break the mailto query;
        // the address is inserted unescaped.
        Application.OpenURL("mailto:" + Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_ADRESS) + "?subject=" + System.Uri.EscapeDataString(subject) + "&body=" + System.Uri.EscapeDataString(body));
    }

    void onCreditsClick()
    {
        UIManager.Instance.OnButtonClick();

        UIManager.Instance.creditsPanel.show();
    }

    void onFacebookClick()
    {
        UIManager.Instance.OnButtonClick();
        StartCoroutine(OpenPage("FB"));
    }

    void onTwitterClick()
    {
        UIManager.Instance.OnButtonClick();
        StartCoroutine(OpenPage("TWITTER"));
    }

    void onLeaderboardClick()
    {
        UIManager.Instance.ShowLeaderboard();
    }

    bool openTwitterWeb;
    bool openFBWeb;
    bool leftApp;

    /// <summary>
    /// Waits one frame, opens the app link, and sets a flag so that the next Update opens the web
    /// fallback.
    /// </summary>
    IEnumerator OpenPage(string link)
    {
        yield return 0;

        if (link == "FB")
        {
            Application.OpenURL(Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_FB_ANDROID_LINK)); //fb app
            openFBWeb = true;
        }
        else
        {
            Application.OpenURL(Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_TWITTER_ANDROID_APP_LINK)); //Twitter apk
            openTwitterWeb = true;
        }
    }

    void Update()
    {
        if (openFBWeb)
        {
            openFBWeb = false;
            Application.OpenURL(Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_FB_FALLBACK_LINK)); //Fb web Page
        }
        if (openTwitterWeb)
        {
            openTwitterWeb = false;
            Application.OpenURL(Services.ServiceLocator.GetLocalization().GetString(Dict.SETTINGS_TWITTER_FALLBACK_LINK)); // Twitter Web page
        }
    }

    /// <summary>
    /// Clears both fallback flags. If a pause arrives before the next Update, the web page is not
    /// opened.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        openTwitterWeb = false;
        openFBWeb = false;
    }

    /// <summary>
    /// Sets the icon again from SND_ENABLED.
    /// </summary>
    public void updateSFXButton()
    {
        if (SND_ENABLED)
        {
            setSFXIcon(false);
        }
        else
        {
            setSFXIcon(true);
        }

    }

    /// <summary>
    /// Passing true shows the disabled icon, which means sound is off.
    /// </summary>
    public void setSFXIcon(bool value)
    {
        SFX_disabledIcon.gameObject.SetActive(value);
    }
}
