/*
 * Checks features driven by a Parse remote config: the welcome popup, the update prompt, the
 * interstitial delay, the decoration, and the promo button with its downloaded images. Served lays
 * out files under a root folder named by host and path, starts Run.Server on it, and runs the
 * player with http_proxy pointing at that server. The server is killed afterwards. The player's
 * data folder is kept apart from the served root, so state stored in one run is seen by the next
 * run on the same folder. Line picks the last output line with a given prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaBex.Lib.File;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RemoteConfigTests
    {
        private const string Promo = "\"promoVersion\": 3, \"promoAndroidURL\": \"http://promo.example/page\", "
            + "\"promoIconURL\": \"http://promo.example/img/icon.png\", \"promoPictureURL\": \"http://promo.example/img/picture.png\"";

        // Runs the player once with the server up, serving {"params": {config}} as the Parse config and, if images, a promo icon and picture.
        private static string Served(string data, string config, bool images, string commands)
        {
            var root = Run.NewData();
            // Files sit at host/path under the root, matching the URLs the tests use, such as
            // parse.example/config.
            Directory.CreateDirectory(Path.Combine(root, "parse.example"));
            File.WriteAllText(Path.Combine(root, "parse.example", "config"), "{\"params\": {" + config + "}}");
            if (images)
            {
                var img = Directory.CreateDirectory(Path.Combine(root, "promo.example", "img")).FullName;
                // The sizes 6x4 and 12x9 are what the promo test later finds stored as the icon
                // and picture dimensions.
                File.WriteAllBytes(Path.Combine(img, "icon.png"), new Texture2D(6, 4).EncodeToPNG());
                File.WriteAllBytes(Path.Combine(img, "picture.png"), new Texture2D(12, 9).EncodeToPNG());
            }
            var server = Run.Server(root, Path.Combine(root, "posts.log"), out var port);
            try
            {
                // The http_proxy variable routes the player's HTTP requests to the local server on
                // the port Run.Server reported.
                return Run.Player(data, commands, new Dictionary<string, string> {{"http_proxy", "http://127.0.0.1:" + port}});
            }
            finally
            {
                // In finally, so the server process ends even when the player run throws.
                server.Kill();
            }
        }

        private static string Line(string output, string prefix)
        {
            // Last throws if no line has the prefix; Trim removes a trailing "\r" and spaces, so
            // an empty popup text reads exactly "popup text:".
            return output.Split('\n').Last(l => l.StartsWith(prefix)).Trim();
        }

        [Fact]
        public void WelcomeMessageShowsOnce()
        {
            var data = Run.NewData();
            var first = Served(data, "\"welcomeMessage\": \"Hello there\"", false, "frames 60\nstate");
            // The same message is served again, so the second run shows whether a seen message
            // stays hidden.
            var second = Served(data, "\"welcomeMessage\": \"Hello there\"", false, "frames 60\nstate");

            Assert.Equal("popup text: Hello there", Line(first, "popup text:"));
            Assert.Contains("popup: True", first);
            Assert.Equal("popup text:", Line(second, "popup text:"));
            Assert.Contains("popup: False", second);
        }

        [Theory]
        [InlineData(34, false)]
        [InlineData(35, true)]
        public void ANewerAndroidVersionShowsTheUpdatePopupWithTheStoreLink(int version, bool shown)
        {
            // Version 34 must give no popup and 35 must, fixing where the version check turns; the
            // button click must then open the store link only when shown.
            var output = Served(Run.NewData(), "\"activeAndroidVersion\": " + version, false, "frames 60\nstate\nclick PopupPanel.Button");

            Assert.Contains("popup: " + shown, output);
            Assert.Equal(shown, output.Contains("popup text: A new version is available. Update now?"));
            Assert.Equal(shown, output.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.blockpuzzle"));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(2, 0)] // any other value: no decoration
        public void InterstitialDelayAndDecorationAreTaken(int decoration, int current)
        {
            var data = Run.NewData();
            // Sixty frames let the config arrive; the back button from pause starts the
            // interstitial wait, and 110 then 20 frames give 130, past the 120 frames of a 2 s
            // delay.
            var output = Served(data, "\"interstitialDelay\": 2, \"decoration\": " + decoration, false,
                "frames 60\nclick MainMenuPanel.PlayButton\nclick UIManager.GameSettingsButton\nclick GameOverPanel.BackButton\nframes 110\nframes 20");
            var stored = -1;
            // The default -1 makes a missing key fail rather than pass as 0.
            Run.InData(data, () => stored = new DictionaryFile("db").GetInt("PromoCurrentDecoration", -1));

            // The interstitial after the back button waits 2 s (120 frames), not the default 0.1 s.
            Assert.InRange(output.IndexOf("Ad: interstitial shown"), output.IndexOf("> frames 20"), int.MaxValue);
            // A decoration of 1 is stored as 1; a decoration of 2 is stored as 0.
            Assert.Equal(current, stored);
        }

        [Fact]
        public void PromoDownloadsIsKeptAndPromoVersionZeroHidesIt()
        {
            var data = Run.NewData();
            // The promo button must be clicked after the config loads, then the URL button inside
            // the opened promo.
            const string open = "frames 60\nclick PromoManager.MainMenuPromoButton\nframes 30\nstate\nclick PromoManager.URLButton";
            var first = Served(data, Promo, true, open);
            // Read right after the first run, while the image sizes from that download are stored.
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
            var kept = Served(data, "\"promoVersion\": 0", false, open);
            var hidden = Served(data, "\"promoVersion\": 0", false, open);

            Assert.Contains("promo: True", first);
            Assert.Contains("OpenURL: http://promo.example/page", first);
            Assert.Equal("6x4 12x9", prefs["promoIcon_w"] + "x" + prefs["promoIcon_h"] + " " + prefs["promoPicture_w"] + "x" + prefs["promoPicture_h"]);
            // The next start shows the kept textures with no image served; promoVersion 0 hides the button from the start after.
            Assert.Contains("promo: True", kept);
            Assert.Contains("refused: PromoManager.MainMenuPromoButton is not shown", hidden);
            Assert.Contains("promo: False", hidden);
        }

        [Fact]
        public void PromoImagesThatFailToDownloadAreNeitherShownNorKept()
        {
            var data = Run.NewData();
            // The config names images that the server does not have, so their downloads fail.
            var output = Served(data, Promo, false, "frames 60\nclick PromoManager.MainMenuPromoButton\nframes 30\nstate");

            Assert.Contains("refused: PromoManager.MainMenuPromoButton is not shown", output);
            var prefs = Path.Combine(data, "PlayerPrefs.json");
            // The prefs file may not exist at all, so it is read only if present.
            Assert.DoesNotContain("promoIcon", File.Exists(prefs) ? File.ReadAllText(prefs) : "");
        }

        [Fact]
        public void WithoutTheServerNoPopupNoPromoNoCrash()
        {
            // No proxy and no server are given, so every remote request fails.
            var output = Run.Player(Run.NewData(), "frames 60\nstate\nclick PromoManager.MainMenuPromoButton\nclick MainMenuPanel.PlayButton\nstate");

            Assert.Contains("popup: False", output);
            Assert.Contains("refused: PromoManager.MainMenuPromoButton is not shown", output);
            Assert.Contains("screen: GAME", output);
            // FileNotFoundException is removed from the text first, so only other exceptions fail
            // the test.
            Assert.DoesNotContain("Exception", output.Replace("FileNotFoundException", ""));
        }
    }
}
