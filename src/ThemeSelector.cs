/*
 * Pairs a theme, set in the inspector, with its button and the three labels ThemeBrowser toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services.Theme;

public class ThemeSelector : MonoBehaviour {

	public Theme Theme;
	public Button Button;
	public Text UseLabel;
	public Text BuyLabel;
	public Text PriceLabel;

}
