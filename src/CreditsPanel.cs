/*
 * Shows a scrolling credits screen. show places the localized credits text just below the bottom
 * of the screen and fades the background in over 0.35 s. Update moves the text up every frame, and
 * onClose fades the background out before deactivating the panel.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour
{
    public Image Background;
    public Button CloseButton;
    public Text label;
    private Vector3 labelPos;
    // Use this for initialization
    void Start()
    {
        CloseButton.onClick.AddListener(onClose);
        label.text = ServiceLocator.GetLocalization().GetString(Dict.CREDITS_TEXT);
    }

    void Update()
    {
        // Rises a tenth of the screen height per second, e.g. 192 units per second on a 1920-high
        // screen.
        labelPos.y += Screen.height*Time.deltaTime*0.1f;
        label.transform.localPosition = labelPos;
    }

    public void onClose()
    {
        LeanTween.color(Background.GetComponent<RectTransform>(), new Color(0, 0, 0, 0), 0.35f).setOnComplete((() =>
        {
            this.gameObject.SetActive(false);
        }));
    }

    internal void show()
    {
        labelPos = new Vector3(0, -(Screen.height/2 + Screen.height*0.07f),0);
        label.transform.localPosition = labelPos;
        Background.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        LeanTween.color(Background.GetComponent<RectTransform>(),new Color(0, 0, 0, 1), 0.35f);
        this.gameObject.SetActive(true);
    }
}
