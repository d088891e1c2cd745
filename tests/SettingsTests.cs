/*
 * Drives the player through the settings panel and related buttons, checking the text it prints.
 * The tests cover opening and closing the menu, keeping the sound setting, link buttons, the
 * leaderboard, the credits animation and rating. Each test sends a command script through
 * Run.Player and matches lines in the returned output. Several tests split the output on "\n> " so
 * that piece i holds the output of command i, counted from 1.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        private static string[] Matches(string output, string pattern)
        {
            // Returns the first capture group of each match, in the order the matches appear in
            // the output.
            return Regex.Matches(output, pattern).Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void SettingsMenuOpensAndCloses()
        {
            // Each click is followed by 40 frames so the panel animation ends before state prints.
            // The closing click on btn_RestorePurchases is made with the panel open and must be
            // refused as not shown.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.SettingsButton\nframes 40\nstate\nclick MainMenuPanel.SettingsButton\nframes 40\nstate\n"
                + "click MainMenuPanel.SettingsButton\nframes 40\nstate\nclick MainMenuPanel.CloseMenuButton\nframes 40\nstate\n"
                + "click MainMenuPanel.SettingsButton\nframes 40\nclick SettingsPanel.btn_RestorePurchases");

            // One value per state line: open, shut by the same button, open again, shut by the
            // close button.
            Assert.Equal(new[] {"True", "False", "True", "False"}, Matches(output, @"settings: (\w+)"));
            Assert.Contains("refused: SettingsPanel.btn_RestorePurchases is not shown", output);
        }

        [Fact]
        public void SoundOffIsKeptAndShownInThePauseMenu()
        {
            var data = Run.NewData();
            var first = Run.Player(data, "click MainMenuPanel.SettingsButton\nframes 40\nclick SettingsPanel.btn_SFX\nclick SettingsPanel.btn_SFX\nclick SettingsPanel.btn_SFX\nstate");

            // The second run reuses the data folder, so it starts with the sound setting left by
            // the first run; escape opens the pause panel.
            var second = Run.Player(data, "click MainMenuPanel.PlayButton\nkey escape\nstate\nclick GameOverPanel.SFXButton\nclick GameOverPanel.BackButton\n"
                + "frames 40\nclick MainMenuPanel.SettingsButton\nframes 40\nstate");

            // Piece 0 holds output before the first echoed command. So steps[3], [4] and [5] are
            // the three btn_SFX clicks, and steps[6] is the state line.
            var steps = first.Split("\n> ");
            // The first toggle turns sound off, so its click is silent. The second turns it on and
            // plays CLICK. The third turns it off again, which the state line confirms.
            Assert.DoesNotContain("Play:", steps[3]);
            Assert.Contains("Play: CLICK", steps[4]);
            Assert.DoesNotContain("Play:", steps[5]);
            Assert.Contains("sound off icon: settings True", steps[6]);
            // Sound is still off from the first run, so pressing Play makes no PLAY_BTN sound.
            Assert.DoesNotContain("Play: PLAY_BTN", second);
            // In the pause panel both icons read True. After the pause SFXButton turns sound on,
            // both the settings and pause icons read False.
            Assert.Equal(new[] {"True  pause True", "False  pause False"}, Matches(second, @"sound off icon: settings (\w+  pause \w+)"));
        }

        [Theory]
        [InlineData("btn_Feedback", "mailto:support@example.com?subject=Block%20Puzzle%20feedback&body=Hello%2C%20", null)]
        [InlineData("btn_Facebook", "social://page/blockpuzzle", "https://social.example.com/blockpuzzle")]
        [InlineData("btn_Twitter", "microblog://user?screen_name=blockpuzzle", "https://microblog.example.com/blockpuzzle")]
        public void SettingsLinksFromTheStrings(string button, string link, string fallback)
        {
            // Commands 3, 4 and 5 are the button click and two single frames, so each gets its own
            // piece after splitting.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.SettingsButton\nframes 40\nclick SettingsPanel." + button + "\nframes 1\nframes 1");

            var steps = output.Split("\n> ");
            Assert.Equal(new[] {link}, Matches(steps[3], @"OpenURL: (.*)"));
            // The link opens on the click itself. The fallback, when the row has one, opens
            // exactly one frame later, and the frame after that opens nothing. The feedback row
            // has none, so steps[4] must hold no OpenURL line.
            Assert.Equal(fallback == null ? new string[0] : new[] {fallback}, Matches(steps[4], @"OpenURL: (.*)"));
            Assert.DoesNotContain("OpenURL", steps[5]);
        }

        [Fact]
        public void LeaderboardShown()
        {
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.SettingsButton\nframes 40\nclick SettingsPanel.btn_Leaderboard");

            // Nothing may be printed between the click sound and the leaderboard line.
            Assert.Contains("> click SettingsPanel.btn_Leaderboard\nPlay: CLICK\nGPGS: leaderboard shown (LEADERBOARD_ID_PLACEHOLDER)", output);
        }

        [Fact]
        public void CreditsTextScrollsAndCloseFadesOut()
        {
            // State is taken right after the credits open, after 30 frames of scrolling, 5 frames
            // into the close and 20 frames after that.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.SettingsButton\nframes 40\nclick SettingsPanel.btn_Credits\nstate\nframes 30\nstate\n"
                + "click CreditsPanel.CloseButton\nframes 5\nstate\nframes 20\nstate");

            var credits = Matches(output, @"credits: (\w+)");
            var y = Matches(output, @"credits text y (-?\d+)").Select(int.Parse).ToArray();
            var alpha = Matches(output, @"credits alpha ([\d.]+)").Select(double.Parse).ToArray();
            Assert.Equal(new[] {"True", "True", "True", "False"}, credits);
            // The text starts more than 1000 units below and rises between the first, second and
            // third state lines.
            Assert.True(y[0] < -1000 && y[1] > y[0] && y[2] > y[1]);
            // alpha[0] is not checked; after scrolling the panel is fully opaque, 5 frames into
            // the close it is partly faded, and 20 frames later it is at 0.
            Assert.Equal(1.0, alpha[1]);
            Assert.InRange(alpha[2], 0.01, 0.99);
            Assert.Equal(0.0, alpha[3]);
        }

        [Fact]
        public void RateOpensTheStoreRatingPage()
        {
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.RateButton");

            // The store page opens immediately after the click sound, with no other output
            // between.
            Assert.Contains("> click MainMenuPanel.RateButton\nPlay: CLICK\nOpenURL: market://details?id=com.example.blockpuzzle", output);
        }
    }
}
