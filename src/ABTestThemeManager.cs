/*
 * Runs a day/night theme toggle. When the game config value "Themes" is 0, setup refreshes three
 * icons on the game-over and main-menu panels. Each click flips the theme service between DAY and
 * NIGHT and then refreshes the same icons.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Theme;
using UnityEngine;
using UnityEngine.UI;

public class ABTestThemeManager : MonoBehaviour
{
	public static ABTestThemeManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public int ThemesEnabled()
	{
		return ServiceLocator.GetGameConfig().GetInt("Themes");
	}

	public void ThemeABTestSetup()
	{
		if (ThemesEnabled() == 0)
		{
			UpdateABTestThemeIcon(GameOverPanel.Instance.ThemeIcon);
			UpdateABTestThemeIcon(MainMenuPanel.Instance.ThemeIcon);
			UpdateABTestThemeIcon(GameOverPanel.Instance.GameOverThemeIcon);
		}
	}

	/// <summary>
	/// Each icon shows the theme a click switches to: under NIGHT it gets the day sprite, and under
	/// any other theme the night sprite.
	/// </summary>
	void UpdateABTestThemeIcon(Image icon)
	{
		if (ServiceLocator.GetThemeService().GetCurrentTheme() == Theme.NIGHT)
		{
			icon.sprite = MainMenuPanel.Instance.DayIcon;
			icon.SetNativeSize();
		}
		else
		{
			icon.sprite = MainMenuPanel.Instance.NightIcon;
			icon.SetNativeSize();
		}
	}

	public void OnABTestThemeClick()
	{
		if (ServiceLocator.GetThemeService().GetCurrentTheme() == Theme.NIGHT)
		{
			ServiceLocator.GetThemeService().SwitchTheme(Theme.DAY);
		}
		else
		{
			ServiceLocator.GetThemeService().SwitchTheme(Theme.NIGHT);
		}

		UpdateABTestThemeIcon(GameOverPanel.Instance.ThemeIcon);
		UpdateABTestThemeIcon(MainMenuPanel.Instance.ThemeIcon);
		UpdateABTestThemeIcon(GameOverPanel.Instance.GameOverThemeIcon);
	}
}
