/*
 * Shows a promotional popup that a main-menu button opens, and keeps the promo settings in the DB
 * service. At Start, if the stored Version is greater than CurrentVersion, two coroutines download
 * the icon and the big picture. Otherwise the PNGs cached in PlayerPrefs by an earlier download
 * are restored. Each successful download or restore sets a ready flag and calls activateButtons,
 * which shows the button's parent once both flags are set and the store and picture URLs are
 * non-empty. Opening the popup copies Version into CurrentVersion, so ShowMainMenuPromoButton
 * stops sliding the button in for that version.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Services = Assets.Scripts.Framework.Services;

public class PromoManager : PopupRoot
{
    private static readonly bool TEST = false;

    /// <summary>
    /// Version and CurrentVersion both default to 0 and are compared as integers. A promo counts as
    /// pending only while Version is greater than CurrentVersion, which Show last set.
    /// </summary>
    private static readonly string DB_KEY_VERSION = "PromoVersion";
    private static readonly string DB_KEY_CURRENT_VERSION = "PromoCurrentVersion";
    private static readonly string DB_KEY_LAST_WELCOME_MESSAGE = "PromoLastWelcomeMessage";
    private static readonly string DB_KEY_CURRENT_DECORATION = "PromoCurrentDecoration";

    private static readonly string DB_KEY_IOS_URL = "PromoIOSURL";
    private static readonly string DB_KEY_ANDROID_URL = "PromoAndroidURL";

    private static readonly string DB_KEY_ICON_URL = "PromoIconURL";
    private static readonly string DB_KEY_PICTURE_URL = "PromoPictureURL";


    /// <summary>
    /// Every property here reads or writes the DB on each access, with nothing held in fields, so a
    /// value set elsewhere is seen at once.
    /// </summary>
    public static int Version
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetInt(DB_KEY_VERSION, 0);
        }
        set
        {
            Services.ServiceLocator.GetDB().SetInt(DB_KEY_VERSION, value);
        }
    }

    public static int CurrentVersion
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetInt(DB_KEY_CURRENT_VERSION, 0);
        }
        set
        {
            Services.ServiceLocator.GetDB().SetInt(DB_KEY_CURRENT_VERSION, value);
        }
    }

    public static int CurrentDecoration
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetInt(DB_KEY_CURRENT_DECORATION, 0);
        }
        set
        {
            Services.ServiceLocator.GetDB().SetInt(DB_KEY_CURRENT_DECORATION, value);
        }
    }

    public static string LastWelcomeMessage
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetString(DB_KEY_LAST_WELCOME_MESSAGE, string.Empty);
        }
        set
        {
            Services.ServiceLocator.GetDB().SetString(DB_KEY_LAST_WELCOME_MESSAGE, value);
        }
    }

    public static string IOSURL
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetString(DB_KEY_IOS_URL, "http://promo.example/");
        }
        set
        {
            Services.ServiceLocator.GetDB().SetString(DB_KEY_IOS_URL, value);
        }
    }

    public static string AndroidURL
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetString(DB_KEY_ANDROID_URL, "http://promo.example/");
        }
        set
        {
            Services.ServiceLocator.GetDB().SetString(DB_KEY_ANDROID_URL, value);
        }
    }

    public static string IconURL
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetString(DB_KEY_ICON_URL, "http://promo.example/img/gameplay_1.png");
        }
        set
        {
            Services.ServiceLocator.GetDB().SetString(DB_KEY_ICON_URL, value);
        }
    }

    public static string PictureURL
    {
        get
        {
            return Services.ServiceLocator.GetDB().GetString(DB_KEY_PICTURE_URL, "http://promo.example/img/gameplay_1.png");
        }
        set
        {
            Services.ServiceLocator.GetDB().SetString(DB_KEY_PICTURE_URL, value);
        }
    }


    /// <summary>
    /// Set in Awake, so the last PromoManager to wake becomes the one other code reaches.
    /// </summary>
    public static PromoManager Instance;

    public GameObject ImageContainer;
    public Button MainMenuPromoButton;

    public Image BigPicture;
    public Button CloseButton;
    public Button URLButton;

    /// <summary>
    /// loaded becomes true once a download has been started or the cache restored. loadImage uses
    /// it to skip repeat downloads when no newer version is pending.
    /// </summary>
    private bool loaded = false;
    private bool iconsReady = false;
    private bool pictureReady = false;

    public bool isShown = false;
    private bool isButtonAvailable;


    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// With a pending version, the parent is activated and the button bounces to local y 0 over 0.6
    /// s. Otherwise it eases to y -500 over 0.5 s, and the parent is deactivated only in the
    /// completion callback, so the slide-out stays visible.
    /// </summary>
    public void ShowMainMenuPromoButton(bool show)
    {
        if (show && Version > CurrentVersion)
        {
            MainMenuPromoButton.transform.parent.gameObject.SetActive(true);
            LeanTween.moveLocalY(MainMenuPromoButton.gameObject, 0f, 0.6f).setEase(LeanTweenType.easeInOutBounce);
        }
        else
        {
            LeanTween.moveLocalY(MainMenuPromoButton.gameObject, -500f, 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>
                {
                    MainMenuPromoButton.transform.parent.gameObject.SetActive(false);
                });
        }
    }


    // Use this for initialization
    void Start()
    {
        // The popup container and the menu button start hidden; activateButtons reveals the button
        // later.
        Container.gameObject.SetActive(false);
        MainMenuPromoButton.transform.parent.gameObject.SetActive(false);

        MainMenuPromoButton.onClick.AddListener(onPlayClick);
        CloseButton.onClick.AddListener(onCancelClick);
        URLButton.onClick.AddListener(onURLClick);

        // Places the image container two screen heights below centre, so it starts off screen.
        ImageContainer.transform.localPosition = new Vector2(0, 0 - (UIManager.screenHeight * 2));
        // Example: Version 3 and CurrentVersion 2 start a download; with both at 2, the cached
        // textures are used instead.
        if (Version > CurrentVersion)
            loadImage();
        else
            loadSavedTextures();

    }

    public void onCancelClick()
    {
        Hide(ImageContainer, false);
        isShown = false;
    }


    private void Show()
    {
        // Records the shown version before opening, so the promo is treated as seen even if the
        // popup is closed at once.
        CurrentVersion = Version;

        Show(ImageContainer, false);
        isShown = true;
    }


    IEnumerator loadPromoIcon(string url)
    {
        // Yielding the WWW waits for the download to finish. On an error the coroutine ends
        // quietly and iconsReady stays false, so activateButtons never reveals the button.
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) yield break;
        setButtonIconSize(www.texture.width, www.texture.height);
        MainMenuPromoButton.GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        iconsReady = true;
        // The downloaded PNG is cached so a later launch without a newer version can restore it
        // through loadSavedTextures.
        SaveTexture("promoIcon", www.texture);
        activateButtons();
    }
    IEnumerator loadPromoImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) yield break;
        setBigPictureSize(www.texture.width, www.texture.height);
        BigPicture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        pictureReady = true;
        SaveTexture("promoPicture", www.texture);
        activateButtons();
    }

    /// <summary>
    /// Both loaders call this when they finish. The first call finds one ready flag still false and
    /// does nothing; the second call can reveal the button. A Version of 0 hides the button
    /// whatever has loaded.
    /// </summary>
    private void activateButtons()
    {
        if (Version == 0)
        {
            MainMenuPromoButton.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            if (iconsReady && pictureReady)
            {
                string url = AndroidURL;

                string pictureUrl = PictureURL;

                if (url != null && url != string.Empty && pictureUrl != null && pictureUrl != string.Empty)
                {
                    MainMenuPromoButton.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// With a newer version this always downloads again; otherwise it downloads only if nothing has
    /// been loaded yet.
    /// </summary>
    public void loadImage()
    {
        if (Version > CurrentVersion)
        {
            load();
        }
        else
        {
            if (!loaded)
            {
                load();
            }
        }
    }

    /// <summary>
    /// Each URL is checked on its own, and the two coroutines run at the same time. loaded is set
    /// if at least one of them started.
    /// </summary>
    private void load()
    {
        string iconUrl = IconURL;
        if (iconUrl != null && iconUrl != string.Empty)
        {
            StartCoroutine(loadPromoIcon(iconUrl));
            loaded = true;
        }

        string pictureUrl = PictureURL;
        if (pictureUrl != null && pictureUrl != string.Empty)
        {
            StartCoroutine(loadPromoImage(pictureUrl));
            loaded = true;
        }
    }

    void onPlayClick()
    {
        Show();
    }

    void onURLClick()
    {
            Application.OpenURL(AndroidURL);
    }

    /// <summary>
    /// Stores the PNG as a Base64 string under name, with its size under name_w and name_h.
    /// PlayerPrefs.Save writes everything to disk right away.
    /// </summary>
    private void SaveTexture(string name, Texture2D tex)
    {
        byte[] b = tex.EncodeToPNG();
        string data = System.Convert.ToBase64String(b);
        PlayerPrefs.SetString(name, data);
        PlayerPrefs.SetInt(name + "_w", tex.width);
        PlayerPrefs.SetInt(name + "_h", tex.height);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Width and height only size the new texture; LoadImage then resizes it to the PNG's own
    /// dimensions.
    /// </summary>
    private Texture2D RetriveTexture(string name)
    {
        var encodedTexture = PlayerPrefs.GetString(name);
        var width = PlayerPrefs.GetInt(name+"_w");
        var height = PlayerPrefs.GetInt(name+"_h");
        var decodedTexture = System.Convert.FromBase64String(encodedTexture);
        var texture = new Texture2D(width, height);
        texture.LoadImage(decodedTexture);
        return texture;
    }

    private void loadSavedTextures()
    {
        // The stored widths serve as a presence check. PlayerPrefs.GetInt returns 0 for a missing
        // key, so both images must have been saved before anything is restored.
        if (PlayerPrefs.GetInt("promoIcon_w") > 0 && PlayerPrefs.GetInt("promoPicture_w") > 0)
        {
            Texture2D iconTex = RetriveTexture("promoIcon");
            Texture2D pictureTex = RetriveTexture("promoPicture");

            setButtonIconSize(iconTex.width, iconTex.height);
            MainMenuPromoButton.GetComponent<Image>().sprite = Sprite.Create(iconTex, new Rect(0, 0, iconTex.width, iconTex.height), new Vector2(0.5f, 0.5f));


            setBigPictureSize(pictureTex.width, pictureTex.height);
            BigPicture.sprite = Sprite.Create(pictureTex, new Rect(0, 0, pictureTex.width, pictureTex.height), new Vector2(0.5f, 0.5f));

            loaded = true;
            iconsReady = pictureReady = true;
            activateButtons();
        }
    }

    /// <summary>
    /// Sizes the button to the texture's pixel size; for example, a 256×128 texture gives sizeDelta
    /// (256, 128).
    /// </summary>
    private void setButtonIconSize(int width, int height)
    {
        MainMenuPromoButton.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);               
    }
    private void setBigPictureSize(int width, int height)
    {
        BigPicture.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
}
