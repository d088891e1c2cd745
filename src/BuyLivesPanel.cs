/*
 * Shows a popup that sells the REMOVE_ADS store item. Show looks that item up in the store list,
 * puts its price in LivesLabel and enables the confirm button only when the item is found.
 * Confirming locks the button and starts a purchase. On success the main menu buttons are
 * refreshed and the popup leaves through the back path. On failure an error shows for one second,
 * then the price comes back and the button unlocks. The back path returns to the game-over panel
 * or the main menu, depending on the flag Show was given.
 */
using System;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Store;
using UnityEngine;
using UnityEngine.UI;

public class BuyLivesPanel : PopupRoot
{
    public static BuyLivesPanel Instance;
    public GameObject ButtonsContainer;
    public Button RemoveAdInfoButton;
    public Image ConfirmIcon;
    public Button ConfirmButton;
    public Image BackIcon;
    public Button BackButton;
    public Image BackGround;
    public Text LivesLabel;
    public Text RemoveAdsTitle;

	/// <summary>
	/// Set by Show; cleared by Hide, GotoMainMenu and a successful purchase.
	/// </summary>
	public bool isShown;

	/// <summary>
	/// Remembers where Show was called from, so onBackClick returns there.
	/// </summary>
	bool FromGameOver = false;
	
    void Awake()
    {
        Instance = this;  
    }

    void Start()
    {
        ConfirmButton.onClick.AddListener(onConfirmClick);
        BackButton.onClick.AddListener(onBackClick);

        // Starts the buttons one screen height below the origin, out of view until Show.
        ButtonsContainer.transform.localPosition =  new Vector2(0, 0 - UIManager.screenHeight); 

        RemoveAdsTitle.text = ServiceLocator.GetLocalization().GetString(Dict.REMOVE_ADS_PANEL_TITLE);

        Container.gameObject.SetActive (false);
    }

    public void DisableButtons()
    {
        ConfirmButton.interactable = false;
    }

    public void EnableButtons()
    {
        ConfirmButton.interactable = true;
    }

    void onConfirmClick()
    {
        UIManager.Instance.OnButtonClick();
        DisableButtons();

        ServiceLocator.GetStore().PurchaseItem(StoreItemType.REMOVE_ADS, PurchaseSuccess, PurchaseFailed);
    }

    private void PurchaseSuccess()
    {
        MainMenuPanel.Instance.SetButtons(true);
	    isShown = false;
        onBackClick();
    }

    private void PurchaseFailed()
    {
        // Keeps the price text so it can be put back once the error has shown for one second.
        var preText = LivesLabel.text;
        LivesLabel.text = ServiceLocator.GetLocalization().GetString(Dict.STORE_PURCHASE_FAILED_ERROR);
        LeanTween.delayedCall(1f,(() =>
        {
            LivesLabel.text = preText;
            EnableButtons();
        }));
    }

    void onBackClick()
    {
        UIManager.Instance.OnButtonClick();
	    if (FromGameOver)
	    {
		    this.Hide();
		    GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER,-1);
	    }
	    else
	    {
			GotoMainMenu();
		}
    }

	public void Show(bool fromGameOver = false)
	{
		this.FromGameOver = fromGameOver;
		BackGround.color = ThemeManager.Instance.getPopupBgColor();
		isShown = true;
	    // The button stays disabled unless the store list holds a REMOVE_ADS item, which also puts
	    // its price in the label in place of the loading text.
	    ConfirmButton.interactable = false;

        LivesLabel.text = ServiceLocator.GetLocalization().GetString(Dict.LOADING_STORE);

        var itemFound = false;
        var items = ServiceLocator.GetStore().GetStoreItems();
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i].Type == StoreItemType.REMOVE_ADS)
            {
                itemFound = true;
                LivesLabel.text = items[i].Price;
                ConfirmButton.interactable = true;
                break;
            }
        }
        if (!itemFound)
        {
            LivesLabel.text = ServiceLocator.GetLocalization().GetString(Dict.STORE_NOT_CONNECTED_ERROR);
        }

        Container.gameObject.SetActive(true);
		Show(ButtonsContainer.gameObject, false);
	}

	public void Hide()
	{
	    isShown = false;
		Hide(ButtonsContainer.gameObject);
		// Brings back the game-over bottom panel when the popup was opened during play.
		if (UIManager.Instance.CurrentScreenState == UIManager.ScreenState.GAME)
		{
			UIManager.Instance.GameOverBottomPanel.SetActive(true);
		}
	}

	public void GotoMainMenu()
	{
	    isShown = false;
		GotoMainMenu(ButtonsContainer.gameObject);
	}
}
