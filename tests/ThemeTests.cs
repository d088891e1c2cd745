/*
 * Checks the theme browser, the persistence of the chosen theme, purchases and the config switches
 * that change them. Config writes one int into gameConfig through DictionaryFile inside
 * Run.InData, so the value lands in the test's own data folder. Run.Buy buys a theme in-process
 * before the player runs. Tests compare the printed theme, sprite, selector and panel lines,
 * trimmed of trailing whitespace.
 */
using System.Linq;
using Assets.Scripts.Framework.Services.Store;
using BrasaBex.Lib.File;
using Xunit;

namespace Tests
{
    public class ThemeTests
    {
        /// <summary>
        /// The six paid themes, in alphabetical order, locked at $1.99; DAY and NIGHT are always
        /// usable.
        /// </summary>
        private const string Locked = "AUTUMN Buy $1.99, BLACK Buy $1.99, GARRAGE Buy $1.99, ICE Buy $1.99, PURPLE Buy $1.99, SUMMER Buy $1.99";
        private const string DayBackground = "background: RGBA(244, 241, 234, 255)  popup background: RGBA(244, 241, 234, 240)";
        private const string NightBackground = "background: RGBA(30, 36, 48, 255)  popup background: RGBA(30, 36, 48, 240)";

        private static string Config(string key, int value)
        {
            var data = Run.NewData();
            Run.InData(data, () => new DictionaryFile("gameConfig", "", "").SetInt(key, value, true));
            return data;
        }

        private static string[] Lines(string output, string prefix)
        {
            // TrimEnd drops trailing spaces and any carriage return, so the lines can be compared
            // exactly.
            return output.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.TrimEnd()).ToArray();
        }

        [Theory]
        [InlineData("click MainMenuPanel.ThemeButton")]
        [InlineData("click MainMenuPanel.PlayButton\nframes 30\nclick UIManager.GameSettingsButton\nframes 30\nclick GameOverPanel.ThemeButton")]
        public void ThemeButtonsOpenTheBrowserAndNightIsKept(string open)
        {
            var data = Run.NewData();

            // Opens the browser, picks NIGHT, then presses Play with 30 frames after each step
            // before state.
            var output = Run.Player(data, open + "\nframes 30\nstate\nclick ThemeSelectorNIGHT.Button\nframes 30\n"
                + "click MainMenuPanel.PlayButton\nframes 30\nstate");
            // A second run on the same folder shows which theme is kept after a restart.
            var restarted = Run.Player(data, "state");

            Assert.Equal("theme selectors: DAY Use, NIGHT Use, " + Locked, Lines(output, "theme selectors:")[0]);
            Assert.Contains("themes: True", Lines(output, "game over panel:")[0]);
            Assert.StartsWith("theme: DAY  " + DayBackground, Lines(output, "theme:")[0]);
            Assert.Contains("themes: False", Lines(output, "game over panel:")[1]);
            Assert.StartsWith("theme: NIGHT  " + NightBackground, Lines(output, "theme:")[1]);
            // The last sprites line shows the board and all three tray blocks drawn with NIGHT
            // sprites.
            Assert.Matches("^sprites: board NIGHT_Base  blocks NIGHT_Piece_\\w+ NIGHT_Piece_\\w+ NIGHT_Piece_\\w+$", Lines(output, "sprites:").Last());
            Assert.StartsWith("theme: NIGHT  " + NightBackground, Lines(restarted, "theme:")[0]);
            Assert.StartsWith("sprites: board NIGHT_Base", Lines(restarted, "sprites:")[0]);
        }

        [Fact]
        public void RefusedPurchaseKeepsTheThemeLocked()
        {
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.ThemeButton\nframes 30\nclick ThemeSelectorAUTUMN.Button\nframes 30\nstate");

            // The refused purchase logs a storeFunnel hit and then a fail, and the theme stays
            // locked with DAY in use.
            Assert.Contains("Billing: purchase theme_autumn_b refused", output);
            Assert.Contains("\"d\":{\"ev\":\"storeFunnel\"},\"p\":{\"type\":\"hit\"}", output);
            Assert.Contains("\"d\":{\"ev\":\"storeFunnel\"},\"p\":{\"type\":\"fail\"}", output);
            Assert.Equal("theme selectors: DAY Use, NIGHT Use, " + Locked, Lines(output, "theme selectors:")[0]);
            Assert.StartsWith("theme: DAY", Lines(output, "theme:")[0]);
            Assert.Contains("themes: True", Lines(output, "game over panel:")[0]);
        }

        [Fact]
        public void ABoughtThemeIsAvailable()
        {
            var data = Run.NewData();
            // ICE is bought in-process before the player starts.
            Run.Buy(data, StoreItemType.THEME_ICE, true);

            var output = Run.Player(data, "click MainMenuPanel.ThemeButton\nframes 30\nstate\nclick ThemeSelectorICE.Button\nframes 30\nstate");

            Assert.Equal("theme selectors: DAY Use, NIGHT Use, AUTUMN Buy $1.99, BLACK Buy $1.99, GARRAGE Buy $1.99, ICE Use, PURPLE Buy $1.99, SUMMER Buy $1.99",
                Lines(output, "theme selectors:")[0]);
            // ICE is already owned, so choosing it makes no billing call.
            Assert.DoesNotContain("Billing: purchase theme_ice", output);
            Assert.StartsWith("theme: ICE", Lines(output, "theme:")[1]);
            Assert.DoesNotContain(DayBackground, Lines(output, "theme:")[1]);
        }

        [Fact]
        public void WithoutThemesTheButtonsToggleDayAndNight()
        {
            // With Themes set to 0, each theme button switches straight between DAY and NIGHT
            // instead of opening the browser.
            var output = Run.Player(Config("Themes", 0), "state\nclick MainMenuPanel.ThemeButton\nstate\nclick MainMenuPanel.PlayButton\nframes 30\n"
                + "click UIManager.GameSettingsButton\nframes 30\nclick GameOverPanel.ThemeButton\nstate");

            var themes = Lines(output, "theme:");
            // The icon always shows the other theme. The main menu button goes DAY to NIGHT, and
            // the pause button goes back to DAY.
            Assert.Equal("theme: DAY  " + DayBackground + "  theme icon: NightIcon", themes[0]);
            Assert.Equal("theme: NIGHT  " + NightBackground + "  theme icon: DayIcon", themes[1]);
            Assert.Equal("theme: DAY  " + DayBackground + "  theme icon: NightIcon", themes[2]);
            Assert.DoesNotContain(Lines(output, "game over panel:"), l => l.Contains("themes: True"));
            Assert.StartsWith("sprites: board DAY_Base", Lines(output, "sprites:")[0]);
        }

        [Theory]
        [InlineData(0, "$0.99", "theme_autumn")]
        [InlineData(1, "$1.99", "theme_autumn_b")]
        public void ThemePriceVariantPicksTheProducts(int variant, string price, string product)
        {
            // ThemePriceVariant 0 or 1 picks both the price shown and the product bought.
            var output = Run.Player(Config("ThemePriceVariant", variant), "click MainMenuPanel.ThemeButton\nframes 30\nstate\nclick ThemeSelectorAUTUMN.Button");

            // Replace changes every price in the locked list, e.g. all six read $0.99 for variant
            // 0.
            Assert.Equal("theme selectors: DAY Use, NIGHT Use, " + Locked.Replace("$1.99", price), Lines(output, "theme selectors:")[0]);
            Assert.Contains("Billing: purchase " + product + " refused", output);
        }
    }
}
