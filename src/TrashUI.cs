/*
 * Drives the trash-can button in the game screen. It listens for trash-drop, load-from-save and
 * clean-start events through UIBridge, and for changes from the piece trash service. SetState
 * combines the game phase with whether the service reports free space to pick a display mode,
 * which Configure applies. In PlayVideo mode a click consumes the video and shows a placeholder,
 * and clicking the placeholder grants full space. UpdateTrashCanFiller copies the used-space count
 * into the button's Animator. Pointer enter and exit tween and recolor the button from the current
 * theme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Bridge;
using Assets.Scripts.Framework.Services;

/// <summary>
/// Triggers Play Video For Trash Usage and Updates Trash Can State and Can Levels
/// </summary>
public class TrashUI : MonoBehaviour
{
    /// <summary>
    /// Points at the most recently awakened instance.
    /// </summary>
    public static TrashUI Instance;

    /// <summary>
    /// Set only by Configure and read by Click. It starts as Normal, the enum's first value, so
    /// taps do nothing until Configure switches to PlayVideo.
    /// </summary>
    private TrashStatus Mode;
    public GameObject TrashContainer;
    public Button TrashButton;
    public GameObject TrashIcon;
    public Image[] TrashImages = new Image[5];
    public Image Background;
    public Image PlayImage;
    public Button VideoPlaceHolder;
    /// <summary>
    /// True after a clean start and false after a load from save. Configure uses it to hide the
    /// container either at once or after 1.3 s when no video is available.
    /// </summary>
    private bool isCleanStart;

    private enum TrashStatus
    {
        Normal,
        PlayVideo,
        Hide
    }

    /// <summary>
    /// Game phase passed to SetState, which combines it with the service's free-space answer to
    /// choose a TrashStatus.
    /// </summary>
    public enum TrashUIState
    {
        GameStarted,
        GameLoaded,
        GameOver
    }


    void Awake()
    {
        Instance = this;

        // The listeners are registered in Awake and removed in OnDestroy, so they stay paired for
        // the object's lifetime.
        UIBridge.AddListener(UIEvent.TrashDrop, OnVideoTrashDrop);
        UIBridge.AddListener(UIEvent.LoadFromSave, OnLoadFromSave);
        UIBridge.AddListener(UIEvent.GameCleanStart, OnCleanStart);

    }

    void Start()
    {
        // remove all prior listeners so we don't double text
        // multiple instances when we return to main menu
        TrashButton.onClick.RemoveAllListeners();

        TrashButton.onClick.AddListener(Click);
        VideoPlaceHolder.onClick.AddListener(VideoClick);

        // After subscribing, the handler is called once with the current values, so the button
        // matches the service without waiting for the first change.
        ServiceLocator.GetPieceTrashService().AddListener(OnPieceTrashUpdated);
        OnPieceTrashUpdated(ServiceLocator.GetPieceTrashService().GetMaxSpace(), ServiceLocator.GetPieceTrashService().GetUsedSpace());

        // The placeholder starts hidden; Click shows it and VideoClick hides it again.
        VideoPlaceHolder.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        UIBridge.RemoveListener(UIEvent.TrashDrop, OnVideoTrashDrop);
        UIBridge.RemoveListener(UIEvent.LoadFromSave, OnLoadFromSave);
        UIBridge.RemoveListener(UIEvent.GameCleanStart, OnCleanStart);
        ServiceLocator.GetPieceTrashService().RemoveListener(OnPieceTrashUpdated);
    }

    void OnLoadFromSave(Dictionary<string, object> dict)
    {
        isCleanStart = false;
        OnPieceTrashUpdated(ServiceLocator.GetPieceTrashService().GetMaxSpace(), ServiceLocator.GetPieceTrashService().GetUsedSpace());
    }

    void OnCleanStart(Dictionary<string, object> dict)
    {
        isCleanStart = true;
        // Video availability is reset through the service before the refresh, so the PlayVideo
        // branch of Configure reads the new availability.
        ServiceLocator.GetPieceTrashService().SetVideoAvailable();
        OnPieceTrashUpdated(ServiceLocator.GetPieceTrashService().GetMaxSpace(), ServiceLocator.GetPieceTrashService().GetUsedSpace());
    }

    public void OnPointerEnter()
    {
        UIBridge.PublishEvent(UIEvent.TrashEnter);

        var theme = ServiceLocator.GetThemeService().GetCurrentDictionary();

        // Running tweens are cancelled first, so enter and exit animations cannot fight over the
        // same objects when the pointer moves quickly.
        LeanTween.cancel(Background.gameObject);
        LeanTween.cancel(PlayImage.gameObject);
        LeanTween.cancel(TrashIcon.gameObject);

        // On hover the background scales to 2x and both icons move to (90, 90) over 0.2 s.
        // OnPointerExit reverses this to scale 1 and (0, 30).
        LeanTween.scale(Background.gameObject, new Vector2(2, 2), .2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(PlayImage.GetComponent<RectTransform>(), new Vector2(90, 90), .2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(TrashIcon.GetComponent<RectTransform>(), new Vector2(90, 90), .2f).setEase(LeanTweenType.easeOutQuad);

        // The "Over" theme colors are used while hovering. Exit restores the plain colors, which
        // are the same ones Configure applies.
        Background.color = theme.TrashButtonOverBGColor;
        foreach (var image in TrashImages)
        {
            image.color = theme.TrashButtonOverTrashIconColor;
        }
        PlayImage.color = theme.TrashButtonOverPlayIconColor;
    }

    public void OnPointerExit()
    {
        UIBridge.PublishEvent(UIEvent.TrashExit);
        var theme = ServiceLocator.GetThemeService().GetCurrentDictionary();

        LeanTween.cancel(Background.gameObject);
        LeanTween.cancel(PlayImage.gameObject);
        LeanTween.cancel(TrashIcon.gameObject);

        LeanTween.scale(Background.gameObject, Vector2.one, .2f).setEase(LeanTweenType.easeInQuad);
        LeanTween.move(PlayImage.GetComponent<RectTransform>(), new Vector2(0, 30), .2f).setEase(LeanTweenType.easeInQuad);
        LeanTween.move(TrashIcon.GetComponent<RectTransform>(), new Vector2(0, 30), .2f).setEase(LeanTweenType.easeInQuad);

        Background.color = theme.TrashButtonBGColor;

        foreach (var image in TrashImages)
        {
            image.color = theme.TrashButtonTrashIconColor;
        }

        PlayImage.color = theme.TrashButtonPlayIconColor;
    }

    public void Click ()
    {
        // Only PlayVideo acts on a tap; Normal returns here and Hide falls through both checks.
        if (Mode == TrashStatus.Normal) {
            return;
        }

        if (Mode == TrashStatus.PlayVideo) {
            // The video is consumed and the UI is flagged enabled, but no space is given yet. That
            // happens only when the placeholder is clicked in VideoClick.
            ServiceLocator.GetPieceTrashService().UseVideo();
            UIManager.Instance.PublishUIEnable(true);
            VideoPlaceHolder.gameObject.SetActive(true);
        }
    }

    void VideoClick()
    {
        // This completes the flow Click started: full space is granted, the UI is flagged
        // disabled, and the placeholder is hidden.
        ServiceLocator.GetPieceTrashService().GiveFullSpace();
        UIManager.Instance.PublishUIEnable(false);
        VideoPlaceHolder.gameObject.SetActive(false);
    }

    public void OnVideoTrashDrop(Dictionary<string, object> dict)
    {
        // A trash drop goes through the same path as a click, so a drop starts the video flow only
        // in PlayVideo mode.
        Click();
    }

    public void OnPieceTrashUpdated (int max, int used)
    {
        // The mode is recomputed (as GameLoaded) only while the GAME screen is active, but the
        // filler is updated on every call.
        if (UIManager.Instance.CurrentScreenState == UIManager.ScreenState.GAME) {
            SetState(TrashUIState.GameLoaded);
        }
        UpdateTrashCanFiller(used);
    }

    /// <summary>
    /// Example: with free space and GameStarted, UseVideo is called and the mode becomes Normal.
    /// With no free space and GameLoaded, the mode becomes PlayVideo. GameOver hides the button in
    /// both branches.
    /// </summary>
    public void SetState (TrashUIState mode)
    {
        // Depending on current gamestate and whether the player has a free space, we set the mode to one of three:
        //     Normal
        //     PlayVideo
        //     Hide
        if (ServiceLocator.GetPieceTrashService().HasFreeSpace()) {
            // While space is free, each phase first calls UseVideo on the service and then
            // configures Normal, or Hide at game over.
            if (mode == TrashUIState.GameStarted) {
                ServiceLocator.GetPieceTrashService().UseVideo();
                Configure(TrashStatus.Normal);
            } else if (mode == TrashUIState.GameOver) {
                ServiceLocator.GetPieceTrashService().UseVideo();
                Configure(TrashStatus.Hide);
            } else if (mode == TrashUIState.GameLoaded) {
                ServiceLocator.GetPieceTrashService().UseVideo();
                Configure(TrashStatus.Normal);
            }
        } else {
            // With no free space, a started or loaded game offers the video; game over hides the
            // button.
            if (mode == TrashUIState.GameStarted) {
                Configure(TrashStatus.PlayVideo);
            } else if (mode == TrashUIState.GameOver) {
                Configure(TrashStatus.Hide);
            } else if (mode == TrashUIState.GameLoaded) {
                Configure(TrashStatus.PlayVideo);
            }
        }
    }

    private void Configure (TrashStatus mode)
    {
        // hide completely if TrashCan feature is disabled
        if (ServiceLocator.GetGameConfig().GetInt(ConfigKeys.TrashCanEnabled) == 0) {
            TrashContainer.gameObject.SetActive (false);
            return;
        }

        // normal state
        if (mode == TrashStatus.Normal) {
            Mode = TrashStatus.Normal;
            TrashContainer.gameObject.SetActive(true);
            PlayImage.gameObject.SetActive(false);
        }

        // play video button
        if (mode == TrashStatus.PlayVideo) {
            Mode = TrashStatus.PlayVideo;
            // When a video is available, the container shows at once and the play icon appears
            // after a 1.3 s delay.
            if (ServiceLocator.GetPieceTrashService().IsVideoAvailable()) {
                TrashContainer.gameObject.SetActive (true);
                LeanTween.delayedCall(1.3f, () => {
                    PlayImage.gameObject.SetActive(true);
                });
            } else {
                // With no video, a loaded game hides the container immediately, while a clean
                // start hides it after 1.3 s.
                if (!isCleanStart) {
                    TrashContainer.gameObject.SetActive(false);
                } else {
                    LeanTween.delayedCall(1.3f, () => {
                        TrashContainer.gameObject.SetActive(false);
                    });
                }
            }
        }

        // hidden state
        if (mode == TrashStatus.Hide) {
            Mode = TrashStatus.Hide;
            TrashContainer.gameObject.SetActive(false);
        }

        // configure colors
        var theme = ServiceLocator.GetThemeService().GetCurrentDictionary();
        PlayImage.color = theme.TrashButtonPlayIconColor;
        foreach (var image in TrashImages)
        {
            image.color = theme.TrashButtonTrashIconColor;
        }
        Background.color = theme.TrashButtonBGColor;
    }

    private void UpdateTrashCanFiller (int used)
    {
        // hide completely if TrashCan feature is disabled
        if (ServiceLocator.GetGameConfig().GetInt(ConfigKeys.TrashCanEnabled) == 0) {
            TrashContainer.gameObject.SetActive (false);
            return;
        }

        // Visibility follows the screen: the container shows only while the GAME screen is active.
        if (UIManager.Instance.CurrentScreenState == UIManager.ScreenState.GAME) {
            TrashContainer.gameObject.SetActive (true);
        } else {
            TrashContainer.gameObject.SetActive (false);
        }

        // The used count is mapped to the Animator's "Count" parameter. Values outside 0–3 leave
        // it unchanged. For example, used = 3 sets Count to 3, and 1.2 s later sets it to -1.
        switch (used)
        {
            case 0:
                TrashButton.GetComponent<Animator>().SetInteger("Count", 0);
                break;
            case 1:
                TrashButton.GetComponent<Animator>().SetInteger("Count", 1);
                break;
            case 2:
                TrashButton.GetComponent<Animator>().SetInteger("Count", 2);
                break;
            case 3:
                TrashButton.GetComponent<Animator>().SetInteger("Count", 3);
                LeanTween.delayedCall(1.2f, () => {
                    TrashButton.GetComponent<Animator>().SetInteger("Count", -1);
                });
                break;
        }
    }
}
