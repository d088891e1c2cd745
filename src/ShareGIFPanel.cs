/*
 * Share popup for a GIF replay. Show either replays frames already cached or starts
 * TenTenReplay.RecordGIF, which updates the percentage text and the preview as frames arrive. On
 * success it stores the frames and file path, enables the share buttons and loops the preview. The
 * share buttons do nothing until Generated is true. Closing stops the preview, cancels a recording
 * still in progress, and brings back the game-over panel after 0.3 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using Assets.Scripts.Framework.Util;

public class ShareGifPanel : PopupRoot
{
    public static ShareGifPanel Instance;

    public Image Background;
    public Image ContainerBox;

    public RawImage Preview;
    public Text PercentageText;

    public GameObject Buttons;

    public Button FacebookButton;
    public Button TwitterButton;
    public Button NativeShareButton;

    public Image NativeShareImage;

    public Sprite IOSShareImage;
    public Sprite AndroidShareImage;

    public Button CloseButton;

    /// <summary>
    /// Generated and Path are set together, only when a recording succeeds; Generating is true
    /// while RecordGIF is running.
    /// </summary>
    private bool Generated;
    private string Path = string.Empty;

    private bool Generating;

    private bool Playing;
    private int CurrentFrame;
    private List<Texture2D> Cache;
    private LTDescr GIFPlayer;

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

    /// <summary>
    /// The Facebook and Twitter handlers only print a message once a GIF exists.
    /// </summary>
    private void OnFacebookClick()
    {
        if (!Generated)
            return;

        print("ShareGifPanel.OnFacebookClick");
    }

    private void OnTwitterClick()
    {
        if (!Generated)
            return;

        print("ShareGifPanel.OnTwitterClick");
    }

    private void OnNativeShareClick()
    {
        if (!Generated)
            return;

        NativeShare.GIF(Path);
    }

    private void OnCloseClick()
    {
        Playing = false;

        if (GIFPlayer != null)
            GIFPlayer.cancel();
        
        if (Generating)
        {
            // Cancels the running recording and clears the cache, so the next Show records again.
            StartCoroutine(TenTenReplay.CancelRecording());
            ClearCache();
        }

        Hide(Buttons);

        Util.DelayedCall(0.3f, () =>
        {
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER, -1);
            UIManager.Instance.GameOverBottomPanel.SetActive(true);
        });
    }

    public void ClearCache()
    {
        Generated = false;
        Path = string.Empty;

        // A null Cache makes the next Show generate a new GIF.
        Cache = null;
    }

    private void SetButtonsEnabled(bool status)
    {
        NativeShareButton.interactable = status;
        TwitterButton.interactable = status;
        FacebookButton.interactable = status;
    }

    private void PlayPreview()
    {
        Playing = true;
        // Starting at -1 lets the first NextFrame step to index 0.
        CurrentFrame = -1;

        NextFrame();
    }

    /// <summary>
    /// Shows the next frame and schedules itself 0.2 s later, about 5 frames per second, until
    /// Playing is false. Example: with 12 frames, index 12 wraps to 0. The previous tween is
    /// cancelled first, so only one chain runs.
    /// </summary>
    private void NextFrame()
    {
        if (!Playing)
            return;

        ++CurrentFrame;

        if (Cache == null || CurrentFrame >= Cache.Count)
            CurrentFrame = 0;

        if (Cache != null)
        {
            Preview.texture = Cache[CurrentFrame];
        }
            
        if (GIFPlayer != null)
            GIFPlayer.cancel();

        GIFPlayer = LeanTween.delayedCall(0.2f, NextFrame);
    }

    private void GenerateGIF()
    {
        Path = string.Empty;
        Generated = false;
        Generating = true;

        Cache = new List<Texture2D>();

        Preview.texture = null;

        // Three callbacks handle progress, each new frame, and completion. On error, Generating is
        // cleared but Cache stays an empty list and the buttons stay disabled, so the next Show
        // records again.
        StartCoroutine(TenTenReplay.RecordGIF(progress => PercentageText.text = (int)progress + "%", (index, texture, last) => Preview.texture = texture, (error, path) =>
        {
            Generating = false;
            if (error)
                return;

            // Copies the recorder's frames into a list of the panel's own for the preview loop.
            Cache = new List<Texture2D>(TenTenReplay.GetFrames());
            Generated = true;
            Path = path;
            SetButtonsEnabled(true);
            PlayPreview();
        }));
    }

    public void Show()
    {
        // The buttons start disabled and are enabled only once frames are available.
        SetButtonsEnabled(false);

        // This prevents to regenerate gif when player enters share screen
        if (Cache != null && Cache.Count > 0)
        {
            SetButtonsEnabled(true);

            PlayPreview();
        }
        else
        {
            Preview.texture = null;

            GenerateGIF();
        }

        Show(Buttons);
    }
}
