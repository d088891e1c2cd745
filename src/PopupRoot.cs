/*
 * Base for popups that tween a child object vertically over 0.4 seconds and toggle the shared
 * Container, telling UIManager whether UI input is enabled. Show activates Container first. Hide
 * and GotoMainMenu deactivate it only when the slide-out completes, and GotoMainMenu then shows
 * the main UI.
 */
using UnityEngine;

public class PopupRoot : MonoBehaviour {

    public GameObject Container;

    public void Show(GameObject obj, bool isGamePaused = false)
    {
        var x = 0;
        // Paused layouts rest 45 units above centre; all others rest at 0.
        if (isGamePaused)
            x  = 45;
        Container.gameObject.SetActive(true);
        UIManager.Instance.PublishUIEnable(true);
        LeanTween.moveLocalY(obj, x, 0.4f).setEase(LeanTweenType.easeOutBack);
    }

    public void Hide(GameObject obj, bool isUIEnabled = false)
    {
        UIManager.Instance.PublishUIEnable(isUIEnabled);
        // Slides fully below the screen by UIManager.screenHeight.
        LeanTween.moveLocalY(obj, 0 - UIManager.screenHeight, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            OnButtonsAnimFinished();
        });
    }

    public void GotoMainMenu(GameObject obj)
    {
        UIManager.Instance.PublishUIEnable(false);
        LeanTween.moveLocalY(obj, 0 - UIManager.screenHeight, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            Container.gameObject.SetActive(false);
            UIManager.Instance.ShowMainUI();
        });
    }

    void OnButtonsAnimFinished()
    {
        Container.gameObject.SetActive(false);
    }
}
