/*
 * Share popup for a still picture of the last board. The picture is drawn at once with
 * TenTenScreenshot from the game's saved board data, cached, and reused by later Show calls until
 * ClearCache. The share buttons do nothing while no picture is cached, and closing returns to the
 * game-over panel after 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Data;

public class SharePicturePanel : PopupRoot
{
    public static SharePicturePanel Instance;

    public Image Background;
    public Image ContainerBox;

    public RawImage Preview;

    public GameObject Buttons;

    public Button FacebookButton;
    public Button TwitterButton;
    public Button NativeShareButton;

    public Image NativeShareImage;

    public Sprite IOSShareImage;
    public Sprite AndroidShareImage;

    public Button CloseButton;

    /// <summary>
    /// A non-null Cache means a picture is ready; every share handler checks it first.
    /// </summary>
    private Texture2D Cache;

    private string GeneratedPath = null;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        FacebookButton.onClick.AddListener(OnFacebookClick);
        TwitterButton.onClick.AddListener(OnTwitterClick);
        NativeShareButton.onClick.AddListener(OnNativeShareClick);
        CloseButton.onClick.AddListener(OnCloseClick);

        NativeShareImage.SetNativeSize();
    }

    private void OnFacebookClick()
    {
        if (Cache == null)
            return;

        print("SharePicturePanel.OnFacebookClick");
    }

    private void OnTwitterClick()
    {
        if (Cache == null)
            return;

        print("SharePicturePanel.OnTwitterClick");
    }

    private void OnNativeShareClick()
    {
        if (Cache == null)
            return;

        NativeShare.ShareImage(Cache);
    }

    private void OnCloseClick()
    {
        Hide(Buttons);

        Util.DelayedCall(0.3f, () =>
        {
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER, -1);
            UIManager.Instance.GameOverBottomPanel.SetActive(true);
        });
    }

    public void ClearCache()
    {
        GeneratedPath = null;

        Cache = null;
    }

    private void GenerateScreenshot()
    {
        GameData data = Game.GetInstance().GetLastBoardGameDataForScreenshot();
        
        // Init must come first: it sets a 600×600 canvas before the score and each initial block
        // (its type and an [X, Y] pair) are drawn.
        TenTenScreenshot.Init(600, 600);

        TenTenScreenshot.Score(data.StartingScore);
        
        for (int i = 0; i < data.InitialBlocks.Length; i++)
            TenTenScreenshot.AddBlock(data.InitialBlocks[i].Type, new[] { data.InitialBlocks[i].X, data.InitialBlocks[i].Y });

        Cache = TenTenScreenshot.GetScreenshot();

        ShowScreenshot();

        // The picture is made in one call, so the buttons can be enabled straight away.
        SetButtonsEnabled(true);
    }

    private void ShowScreenshot()
    {
        Preview.texture = Cache;
    }

    private void SetButtonsEnabled(bool status)
    {
        NativeShareButton.interactable = status;
        TwitterButton.interactable = status;
        FacebookButton.interactable = status;
    }

    public void Show()
    {
        SetButtonsEnabled(false);

        // This prevents to regenerate picture when player enters share screen
        if (Cache != null)
        {
            SetButtonsEnabled(true);

            Preview.texture = Cache;
        }
        else
        {
            Preview.texture = null;

            GenerateScreenshot();
        }

        Show(Buttons);
    }
}
