/*
 * Runs the theme store popup. Start indexes the inspector's selectors by theme. Show rebuilds the
 * theme-to-store-item map, relabels each selector as buy or use, and wires its button to UseItem.
 * UseItem switches to an owned theme or starts a purchase, and the purchase's success callback
 * re-enters UseItem once without buying again. Start must run before Show, because the selector
 * map is created in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services.Store;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Theme;

public class ThemeBrowser : PopupRoot {

	public bool isShown = false;
	public static ThemeBrowser Instance;

	public RectTransform ThemeBrowserPanel;
	public RectTransform ThemeBrowserScrollContent;
	public Button CloseButton;

	public ThemeSelector[] ThemeSelectors;
	private Dictionary<Theme, ThemeSelector> ThemeSelectorDict;
	private Dictionary<Theme, StoreItem> StoreItems;

	void Awake() {
		Instance = this;
	}
	void Start () {
		// Moves the container to y = -screenHeight, one screen height down, while keeping its x
		// and z.
		UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition = new Vector3(UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition.x, 0 - UIManager.screenHeight, UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition.z);
		CloseButton.onClick.RemoveAllListeners();
		CloseButton.onClick.AddListener(Hide);
		ThemeSelectorDict = new Dictionary<Theme, ThemeSelector> ();
		foreach (var ThemeSelector in ThemeSelectors) {
			// Dictionary.Add throws if two selectors share the same theme.
			ThemeSelectorDict.Add (ThemeSelector.Theme, ThemeSelector);
		}
	}

	private void UpdateStoreItems() {
		// The map is rebuilt on every Show, so prices and exclusions follow the store's current
		// list and config.
		StoreItems = new Dictionary<Theme, StoreItem> ();
		List<StoreItem> items = ServiceLocator.GetStore ().GetStoreItems ();
		string[] exclusionTestItems;
		// Removes whichever A/B group the config's ThemePriceVariant does not select: a value of 0
		// drops ABTestItems, and any other value drops ABTestControlItems.
		if (ServiceLocator.GetGameConfig ().GetInt ("ThemePriceVariant") == 0) {
			// control
			exclusionTestItems = StoreConfig.ABTestItems;
		} else {
			// variant
			exclusionTestItems = StoreConfig.ABTestControlItems;
		}
		foreach (var item in exclusionTestItems) {
			// Find returns only the first item with a matching id, so just one item per excluded
			// id is removed.
			var itemObj = items.Find(t => t.id == item);
			if (itemObj != null) {
				items.Remove (itemObj);
			}
		}


		// Item types that are not themes fall through the switch unmapped. A second item with the
		// same theme type makes Add throw.
		for (int i = 0; i < items.Count; i++) {
			switch (items [i].Type) {
			case StoreItemType.THEME_AUTUMN:
				StoreItems.Add (Theme.AUTUMN, items [i]);
				break;
			case StoreItemType.THEME_BLACK:
				StoreItems.Add (Theme.BLACK, items [i]);
				break;
			case StoreItemType.THEME_GARRAGE:
				StoreItems.Add (Theme.GARRAGE, items [i]);
				break;
			case StoreItemType.THEME_ICE:
				StoreItems.Add (Theme.ICE, items [i]);
				break;
			case StoreItemType.THEME_PURPLE:
				StoreItems.Add (Theme.PURPLE, items [i]);
				break;
			case StoreItemType.THEME_SUMMER:
				StoreItems.Add (Theme.SUMMER, items [i]);
				break;
			}
		}
	}

	public void Show() {
		if (ServiceLocator.GetAdvertising ().IsBannerShown ()) {
			// With a banner shown, the panel is 120 units shorter (1800 instead of 1920), and the
			// content is shifted down by the same 120.
			ThemeBrowserPanel.sizeDelta = new Vector2 (0, 1800);
			ThemeBrowserScrollContent.anchoredPosition = new Vector2 (0, -120);
		} else {
			ThemeBrowserPanel.sizeDelta = new Vector2 (0, 1920);
			ThemeBrowserScrollContent.anchoredPosition = new Vector2 (0, 0);
		}
		UpdateStoreItems ();

		foreach (var keyVal in ThemeSelectorDict) {
			var theme = keyVal.Key;
			var selector = keyVal.Value;
			selector.Button.onClick.RemoveAllListeners ();
			// theme is a per-iteration local, so each closure keeps its own theme rather than the
			// last one.
			selector.Button.onClick.AddListener (delegate {
				UseItem (theme);
			});
            // Labels are reset to the buy state first and then flipped to use for owned themes.
            // Price text changes only when a store item exists; otherwise the previous text stays.
            selector.PriceLabel.gameObject.SetActive(true);
			selector.BuyLabel.gameObject.SetActive (true);
			selector.UseLabel.gameObject.SetActive (false);

			if (ServiceLocator.GetThemeService ().IsThemeAvailable (theme)) {
                selector.PriceLabel.gameObject.SetActive(false);
                selector.BuyLabel.gameObject.SetActive (false);
				selector.UseLabel.gameObject.SetActive (true);
			}

			if (StoreItems.ContainsKey (theme)) {
				var item = StoreItems [theme];
				selector.PriceLabel.text = item.Price;
			}
		}

		UIManager.Instance.ThemeBrowserContainer.SetActive(true);
		Show(UIManager.Instance.ThemeBrowserContainer, false);
		isShown = true;
	}

	/// <summary>
	/// recursive is true only when called from PurchaseSuccess, so if the theme is still
	/// unavailable after a purchase, no second purchase starts.
	/// </summary>
	private void UseItem(Theme theme, bool recursive = false) {
		if (ServiceLocator.GetThemeService ().IsThemeAvailable (theme)) {
			ServiceLocator.GetThemeService ().SwitchTheme (theme);
			Hide ();
		} else if (StoreItems.ContainsKey (theme)) {
			var item = StoreItems [theme];
			if (!recursive) {
				BuyTheme (theme, item);
			}
		}
	}

	private void BuyTheme(Theme theme, StoreItem item) {
		ServiceLocator.GetStore ().PurchaseItem (item.Type, delegate {
			PurchaseSuccess(theme, item);
		}, delegate {
			PurchaseFailed(theme, item);
		});

		// The hit event is logged as soon as the purchase is requested, before either callback
		// runs.
		ServiceLocator.GetAnalytics().TrackEvent("storeFunnel", new Dictionary<string, string>() { { "type", "hit" }});
	}

	void PurchaseSuccess(Theme theme, StoreItem item) {

		UseItem (theme, true);
		ServiceLocator.GetAnalytics().TrackEvent("storeFunnel", new Dictionary<string, string>() { { "type", "success" }});
	}

	void PurchaseFailed(Theme theme, StoreItem item) {
		ServiceLocator.GetAnalytics().TrackEvent("storeFunnel", new Dictionary<string, string>() { { "type", "fail" }});
	}

	public void Hide() {
		Hide(UIManager.Instance.ThemeBrowserContainer, true);
		// isShown drops at once, while deactivating the container waits 0.4 s.
		LeanTween.delayedCall(0.4f, delegate {
			UIManager.Instance.ThemeBrowserContainer.SetActive(false);
		});
		isShown = false;
	}
}
