/*
 * Checks the remove-ads purchase panel, banner and interstitial ads, and how a purchase or a
 * stored adsDeleted flag turns ads off. Tests build data folders with PlayerPrefs.json holding a
 * dead-end saved game or flags, or buy in-process with Run.Buy before the player runs. One test
 * serves a config file with the local server and passes its port as http_proxy to the player.
 * Output is read by splitting it on "> state" or on printed prefixes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Framework.Services.Store;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class StoreAndAdsTests
    {
        // Holes at x == y and x == y + 5 (mod 10): no two touch, no line is one block short.
        // Tray: a 1x1 that fits a hole, then a 2x2 that fits nowhere.
        private static string DeadEndBoard()
        {
            // Cells are added x-major, 100 in all.
            var cells = new List<string>();
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // For each x the holes are at y = x and y = (x + 5) % 10, e.g. x = 2 gives y =
                    // 2 and 7. That makes two holes in each row and each column, never side by
                    // side.
                    cells.Add(x == y || x == (y + 5) % 10 ? "" : "COLOR0");
                }
            }
            // Score 0, then the cells and two 25-character masks, each followed by a colour: a
            // single 1 first for the 1x1, then four 1s at positions 0, 1, 5 and 6 for the 2x2.
            return "0|" + string.Join(",", cells) + "|1" + new string('0', 24) + "&COLOR5:0:0|1100011000" + new string('0', 15) + "&COLOR6:0:2";
        }

        // In a game the theme browser opens from the pause panel; the back key closes it.
        private const string ThemesInPause = "click UIManager.GameSettingsButton\nframes 30\nclick GameOverPanel.ThemeButton\nframes 5\nstate\nkey escape\nframes 30\n";

        /// <summary>
        /// Serialises the prefs, so an int such as adsDeleted 1 is stored as a JSON number.
        /// </summary>
        private static string Data(Dictionary<string, object> prefs)
        {
            var data = Run.NewData();
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), JsonConvert.SerializeObject(prefs));
            return data;
        }

        [Fact]
        public void ARefusedPurchaseShowsTheFailedTextForASecondThenThePriceAndLeavesTheAdsOn()
        {
            // While the failed text is shown, the second confirm is refused as not interactable.
            // After 70 frames the price is back, and the third confirm reaches billing again, so
            // billing refuses two purchases in all.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.RemoveAdsButton\nstate\nclick BuyLivesPanel.ConfirmButton\nstate\n"
                + "click BuyLivesPanel.ConfirmButton\nframes 70\nstate\nclick BuyLivesPanel.ConfirmButton\nclick BuyLivesPanel.BackButton\nframes 30\n"
                + "click MainMenuPanel.PlayButton\nframes 2");

            var labels = output.Split('\n').Where(l => l.StartsWith("remove ads label: ")).ToArray();
            Assert.Equal(new[] {"remove ads label: $1.99", "remove ads label: The purchase failed.", "remove ads label: $1.99"}, labels);
            Assert.Contains("refused: BuyLivesPanel.ConfirmButton is not interactable", output);
            Assert.Equal(2, output.Split("Billing: purchase remove_ads refused").Length - 1);
            Assert.Contains("Ad: banner shown", output);
        }

        [Fact]
        public void WithoutTheProductTheStoreIsNotConnected()
        {
            // BILLING_OFFLINE is set only for the child process.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.RemoveAdsButton\nstate\nclick BuyLivesPanel.ConfirmButton",
                new Dictionary<string, string> {{"BILLING_OFFLINE", "1"}});

            Assert.Contains("remove ads: True", output);
            Assert.Contains("remove ads label: The store is not available. Please try again later.", output);
            Assert.Contains("refused: BuyLivesPanel.ConfirmButton is not interactable", output);
        }

        [Theory]
        [InlineData(false, "screen: MAINMENU")]
        [InlineData(true, "game over panel: True (OVER")]
        public void BackReturnsWhereThePanelWasOpened(bool fromGameOver, string shown)
        {
            // Opening from game over needs the dead-end board, so one drag ends the game.
            var data = fromGameOver ? Data(new Dictionary<string, object> {{"saved.game", DeadEndBoard()}}) : Run.NewData();
            var open = fromGameOver ? "drag 0 0 0\nframes 30\nclick GameOverPanel.RemoveAdsButton" : "click MainMenuPanel.RemoveAdsButton";

            var output = Run.Player(data, open + "\nframes 30\nstate\nclick BuyLivesPanel.BackButton\nframes 40\nstate");

            // Piece 1 follows the first state with the panel open; piece 2 follows the second,
            // after Back.
            var states = output.Split("> state");
            Assert.Contains("remove ads: True", states[1]);
            Assert.Contains("remove ads: False", states[2]);
            Assert.Contains(shown, states[2]);
        }

        [Theory]
        [InlineData("click GameOverPanel.ResumeButton\nframes 30\ndrag 0 0 0")]
        [InlineData("click GameOverPanel.BackButton")]
        public void AGameShowsTheBannerAndEndsWithTheInterstitialAfterTheDelay(string end)
        {
            var root = Run.NewData();
            // The server is given root, and this file under it sets interstitialDelay to 1.
            var config = Path.Combine(root, "parse.example", "config");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "{\"params\": {\"interstitialDelay\": 1}}");
            var server = Run.Server(root, Path.Combine(root, "log"), out int port);
            try
            {
                // The resume-and-drag ending needs the dead-end board so the drag ends the game;
                // the Back ending starts from an empty folder.
                var data = end.EndsWith("drag 0 0 0") ? Data(new Dictionary<string, object> {{"saved.game", DeadEndBoard()}}) : Run.NewData();
                // http_proxy points at the local server's port, so the player's requests go to it.
                var output = Run.Player(data, "frames 30\nstate\nclick MainMenuPanel.PlayButton\nframes 30\n" + ThemesInPause + end + "\nframes 10\nstate\nframes 60\nstate", new Dictionary<string, string> {{"http_proxy", "http://127.0.0.1:" + port}});

                var states = output.Split("> state");
                // Piece 0 is before the first state, piece 2 covers opening the themes in pause
                // and ending the game, and piece 3 covers the following 60 frames.
                Assert.Contains("ParseConfig Loaded!", states[0]);
                Assert.Contains("Ad: banner shown", states[0] + states[1]);
                Assert.Contains("themes: True (height 1800)", states[2]);
                Assert.Contains("Ad: banner hidden", states[2]);
                Assert.DoesNotContain("Ad: interstitial shown", states[2]);
                // The interstitial is not shown in the first 10 frames after the game ends but is
                // by 60 frames later. "[^>]*" requires ad_install before the next echoed command.
                Assert.Matches("Ad: interstitial shown[^>]*ad_install", states[3]);
            }
            finally
            {
                server.Kill(true);
            }
        }

        [Fact]
        public void MigratedAdsDeletedShowsNoAdsAndHidesTheRemoveAdsButtons()
        {
            // adsDeleted is 1 and the dead-end board is saved, so one drag reaches game over.
            var data = Data(new Dictionary<string, object> {{"adsDeleted", 1}, {"saved.game", DeadEndBoard()}});

            var output = Run.Player(data, ThemesInPause + "click GameOverPanel.ResumeButton\nframes 30\ndrag 0 0 0\nframes 30\n"
                + "click GameOverPanel.RemoveAdsButton\nclick GameOverPanel.BackButton\nframes 60\nclick MainMenuPanel.RemoveAdsButton");

            // Here the theme panel reports height 1920, where the ad test sees 1800 with the
            // banner on.
            Assert.Contains("themes: True (height 1920)", output);
            // The game-over event is still tracked, yet no banner or interstitial is ever shown.
            Assert.Contains("AppLovin.TrackEvent: gameover", output);
            Assert.DoesNotContain("Ad: banner shown", output);
            Assert.DoesNotContain("Ad: interstitial shown", output);
            Assert.Contains("refused: GameOverPanel.RemoveAdsButton is not shown", output);
            Assert.Contains("refused: MainMenuPanel.RemoveAdsButton is not shown", output);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnlyABoughtRemoveAdsTurnsTheAdsOff(bool paid)
        {
            var data = Run.NewData();
            // Buys in-process in the same folder that the player then reads.
            var bought = Run.Buy(data, StoreItemType.REMOVE_ADS, paid);

            var output = Run.Player(data, "click MainMenuPanel.RemoveAdsButton\nclick MainMenuPanel.PlayButton\nframes 2");

            // Buy returns true only when paid. Only then is the remove-ads button hidden and the
            // banner left unshown.
            Assert.Equal(paid, bought);
            Assert.Equal(paid, output.Contains("refused: MainMenuPanel.RemoveAdsButton is not shown"));
            Assert.Equal(!paid, output.Contains("Ad: banner shown"));
        }
    }
}
