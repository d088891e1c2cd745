/*
 * Exercises the Facebook and GPGS features through the player. Tests seed a fresh data folder with
 * facebook_friends.json, facebook_scores.json, gpgs.json or PlayerPrefs.json, then read the
 * printed lines and the files the player writes back. One logged-in run is built lazily and shared
 * by the tests that only inspect its output. Run.Player's env argument switches on a failing graph
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class SocialTests
    {
        /// <summary>
        /// One click on the Facebook button, 30 frames, then state.
        /// </summary>
        private const string Login = "click MainMenuPanel.FacebookButton\nframes 30\nstate\n";

        /// <summary>
        /// Runs the player at most once, on first use, and every test reading Value shares that
        /// output. After logging in, the button is clicked twice more, closing and then reopening
        /// the friends menu.
        /// </summary>
        private static readonly Lazy<string> LoggedIn = new Lazy<string>(() =>
            Run.Player(Seeded("facebook_friends.json", "[{\"id\":\"1001\",\"name\":\"Anna Berg\",\"score\":3400},{\"id\":\"1002\",\"name\":\"Mary Ann Smith\",\"score\":2100},"
                + "{\"id\":\"1003\",\"name\":\"Tom Kowalski\",\"score\":950},{\"id\":\"1004\",\"name\":\"Cher\",\"score\":7200}]"), Login + "click MainMenuPanel.FacebookButton\nframes 30\nstate\nclick MainMenuPanel.FacebookButton\nframes 30\nstate"));

        private static string Seeded(string file, string json)
        {
            var data = Run.NewData();
            File.WriteAllText(Path.Combine(data, file), json);
            return data;
        }

        private static string[] Lines(string output, string prefix)
        {
            return output.Split('\n').Where(l => l.StartsWith(prefix)).ToArray();
        }

        private static string Best(string output)
        {
            // Uses the last score line, so it gives the best after every command has run. It
            // returns an empty string when that line has no "best:" number, and throws when there
            // is no score line at all.
            return Regex.Match(Lines(output, "score:").Last(), @"best: (\d+)").Groups[1].Value;
        }

        [Fact]
        public void FacebookButtonLogsInThenTogglesTheFriendsMenu()
        {
            var output = LoggedIn.Value;

            Assert.Contains("Facebook: logged in as Local Player", output);
            Assert.Contains("addCallbackParameter(\"type\", \"connect\")", output);
            // Three state lines: the friends menu open after login, closed after the second click,
            // open after the third.
            Assert.Equal(new[] {"True", "False", "True"}, Lines(output, "settings:").Select(l => Regex.Match(l, @"friends: (\w+)").Groups[1].Value));
            var friends = Lines(output, "friends list:");
            // Sorted by score from highest to lowest, with the local player last at 0, each friend
            // shown by first name with a 50x50 picture.
            Assert.Equal("friends list: Cher 7200 (picture 50x50), Anna 3400 (picture 50x50), Mary Ann 2100 (picture 50x50), Tom 950 (picture 50x50), Local 0 (picture 50x50)", friends[0]);
            // Closing the menu empties the list.
            Assert.Equal("friends list: ", friends[1]);
            // Reopening shows the same list as the first opening.
            Assert.Equal(friends[0], friends[2]);
        }

        [Theory]
        [InlineData("Cher 7200")] // one word: the whole name
        [InlineData("Anna 3400")] // "Anna Berg": all but the last word
        [InlineData("Mary Ann 2100")] // "Mary Ann Smith"
        public void FriendsShowTheirFirstNames(string item)
        {
            // The leading space and the trailing " (picture" keep one item from matching inside a
            // longer name.
            Assert.Contains(" " + item + " (picture", Lines(LoggedIn.Value, "friends list:")[0]);
        }

        [Theory]
        [InlineData(5000, "5000")] // a higher Facebook score replaces the local best
        [InlineData(500, "1000")] // a lower one is overwritten by the local best
        public void LoginKeepsTheHigherOfFacebookAndLocalBest(int facebook, string best)
        {
            // The Facebook score is 5000 or 500, against a local best of 1000 in PlayerPrefs.json.
            var data = Seeded("facebook_scores.json", "{\"score\":" + facebook + "}");
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"bestScore\":1000}");

            var output = Run.Player(data, Login);

            // The higher value is taken as best, written back to facebook_scores.json and shown
            // for Local in the list. For example, 500 against 1000 gives 1000 in all three places.
            Assert.Equal(best, Best(output));
            Assert.Equal(best, JObject.Parse(File.ReadAllText(Path.Combine(data, "facebook_scores.json")))["score"].ToString());
            Assert.Contains(" Local " + best + " (picture", Lines(output, "friends list:")[0]);
        }

        [Fact]
        public void NewBestIsPostedToFacebookWhileSignedIn()
        {
            var data = Run.NewData();

            // Logs in, starts a game, places a piece, pauses with escape and returns to the menu
            // before state.
            var output = Run.Player(data, Login + "menu PLAY\nframes 30\ndrag 0 4 4\nkey escape\nframes 30\nclick GameOverPanel.BackButton\nframes 30\nstate");

            var best = Best(output);
            Assert.NotEqual("0", best);
            // The whole file must be exactly this compact JSON.
            Assert.Equal("{\"score\":" + best + "}", File.ReadAllText(Path.Combine(data, "facebook_scores.json")));
        }

        [Fact]
        public void PlayGamesSignsInOnceAndTheLeaderboardButtonSignsInFirst()
        {
            // The stored leaderboard score of 12000 is above the default best of 0.
            var data = Seeded("gpgs.json", "{\"Leaderboards\":{\"LEADERBOARD_ID_PLACEHOLDER\":12000}}");
            const string leaderboard = "menu SETTINGS\nframes 30\nclick SettingsPanel.btn_Leaderboard\n";

            var first = Run.Player(data, "state\n" + leaderboard);
            var second = Run.Player(data, leaderboard + "click SettingsPanel.btn_Leaderboard");

            // On start the first run signs in once, replaces the best with 12000, and shows the
            // leaderboard once.
            Assert.Contains("GPGS top score (12000) is higher than default (0), replacing...", first);
            Assert.Equal("12000", Best(first));
            Assert.Single(Lines(first, "Succesfully authenticated"));
            Assert.Single(Lines(first, "GPGS: leaderboard shown"));
            // Piece 0 is before the first leaderboard click, so the second run does not sign in on
            // start. The first click only signs in, and the second click shows the leaderboard.
            var parts = second.Split("> click SettingsPanel.btn_Leaderboard");
            Assert.DoesNotContain("Succesfully authenticated", parts[0]);
            Assert.Contains("Succesfully authenticated", parts[1]);
            Assert.DoesNotContain("GPGS: leaderboard shown", parts[1]);
            Assert.Contains("GPGS: leaderboard shown", parts[2]);
        }

        [Theory]
        [InlineData(799, 0)]
        [InlineData(800, 1)]
        [InlineData(2000, 2)]
        [InlineData(5000, 3)]
        [InlineData(10000, 4)]
        [InlineData(18000, 5)]
        [InlineData(40000, 6)]
        [InlineData(100000, 7)]
        public void NewBestReportsEveryAchievementItReaches(int best, int achievements)
        {
            // The rows give the thresholds, e.g. best 10000 reaches four achievements, 9999 would
            // reach three. 799 reaches none and 100000 reaches all seven.
            var data = Seeded("PlayerPrefs.json", "{\"bestScore\":" + best + "}");

            Run.Player(data, "frames 1");

            // One frame is run, and afterwards gpgs.json holds the best on the leaderboard and one
            // entry per achievement reached.
            var store = JObject.Parse(File.ReadAllText(Path.Combine(data, "gpgs.json")));
            Assert.Equal(best, (int) store["Leaderboards"]["LEADERBOARD_ID_PLACEHOLDER"]);
            // The names must be exactly ACHIEVEMENT_ID_PLACEHOLDER_1 up to the count, in that
            // order.
            Assert.Equal(Enumerable.Range(1, achievements).Select(i => "ACHIEVEMENT_ID_PLACEHOLDER_" + i),
                ((JObject) store["Achievements"]).Properties().Select(p => p.Name));
        }

        [Fact]
        public void FailingGraphCallFailsTheLogin()
        {
            var data = Run.NewData();

            // FB_GRAPH_ERROR is set only in the child's environment, and the login is tried twice.
            var output = Run.Player(data, Login + Login, new Dictionary<string, string> {{"FB_GRAPH_ERROR", "1"}});

            // Both tries still log in, but each reports connectionfail and never connect, the
            // friends menu stays closed, and no scores file is written.
            Assert.Equal(2, Lines(output, "Facebook: logged in").Length);
            Assert.Equal(2, Regex.Matches(output, "\"type\", \"connectionfail\"").Count);
            Assert.DoesNotContain("\"type\", \"connect\"", output);
            Assert.All(Lines(output, "settings:"), l => Assert.Contains("friends: False", l));
            Assert.False(File.Exists(Path.Combine(data, "facebook_scores.json")));
        }
    }
}
