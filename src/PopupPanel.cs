/*
 * Shows a themed message popup that slides in from below the screen, optionally with a button that
 * opens a link. Show decides the mode: with a link, the action and close buttons appear; without
 * one, tapping the background dismisses the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPanel : PopupRoot {


    public static PopupPanel Instance;

    public GameObject ButtonsContainer;
    public Button BackGround;
    public Button Button;
    public Image LabelBackGround;
    public Text MessageLabel;
    public Button CloseButton;

    /// <summary>
    /// Replaced on each Show; an empty string means no link.
    /// </summary>
    private string buttonLink;

    void Awake()
    {
        Instance = this;
        Container.SetActive(false);
    }

	// Use this for initialization
	void Start () {
	BackGround.onClick.AddListener(onClick);
    Button.onClick.AddListener(onButtonClick);
    CloseButton.onClick.AddListener(onCancelClick);
    // Starts one screen height below, the same off-screen position that Hide tweens to.
    ButtonsContainer.transform.localPosition = new Vector2(0, 0 - UIManager.screenHeight);
	}

    void onCancelClick()
    {
        Hide(ButtonsContainer.gameObject);
    }

    void onButtonClick()
    {
        if(buttonLink != string.Empty)
            Application.OpenURL(buttonLink);
    }

    void onClick()
    {
        // The background dismisses plain messages only; while the link button is active, the close
        // button is the way out.
        if(!Button.gameObject.activeSelf)
           Hide(ButtonsContainer.gameObject);

    }


    public void Show(string lbl, string link = "")
    {
        var theme = Assets.Scripts.Framework.Services.ServiceLocator.GetThemeService().GetCurrentDictionary();
        LabelBackGround.color = theme.GenericPopupTextBackgroundColor;
        MessageLabel.color = theme.GenericPopupTextColor;
        buttonLink = link;
        BackGround.GetComponent<Image>().color = ThemeManager.Instance.getPopupBgColor();

                MessageLabel.text = lbl;
        if (link != string.Empty) {
            Button.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(true);
        } else {
            Button.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(false);
        }
        Container.SetActive(true);
        Show(ButtonsContainer.gameObject);
    
    }
}
