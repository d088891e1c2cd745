/*
 * Plays the game through the player by command scripts. "drag slot column row" drops a tray piece,
 * "click" presses a named button, "key" sends a key, "frames" advances time, and "state" prints
 * the screen, score, board and tray. Saved makes a data folder holding an earlier-version save, so
 * each test can start from a chosen board. States splits the output into one chunk per state
 * command. Some tests run the player twice on the same folder, checking what persists between
 * starts: best scores, an unfinished game and the mute setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrasaBex.Lib.File;
using Xunit;

namespace Tests
{
    // Issue 3: the game started by the start code and played through in the player.
    public class PlayTests
    {
        /// <summary>
        /// One printed empty board row: a two-space indent, ten cells and a newline.
        /// </summary>
        private const string Empty = "  ..........\n";
        private static readonly string One = "1" + new string('0', 24);
        private static readonly string Square = "1100011000" + new string('0', 15);
        private const string Pause = "click UIManager.GameSettingsButton\n";
        private const string Back = "key escape\nframes 20\n"; // the game takes the back key once in 0.3 s

        // A data folder holding the earlier version's save: the score, a block where filled(column, row), one piece per tray slot.
        private static string Saved(int score, Func<int, int, bool> filled, params string[] pieces)
        {
            var data = Run.NewData();
            // Filled cells get COLOR5, which the player prints as "1"; the order is column by
            // column, so i / 10 is the column.
            var cells = Enumerable.Range(0, 100).Select(i => filled(i / 10, i % 10) ? "COLOR5" : "");
            // Every slot gets a piece; the number after the second colon is twice the slot index.
            var tray = pieces.Select((p, slot) => "|" + p + "&COLOR5:0:" + slot * 2);
            // The JSON is built by hand; the save string holds only digits, letters, commas,
            // pipes, '&' and ':', so nothing needs escaping.
            Prefs(data, "{\"saved.game\": \"" + score + "|" + string.Join(",", cells) + string.Concat(tray) + "\"}");
            return data;
        }

        private static void Prefs(string data, string json)
        {
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), json);
        }

        // The output of each "state" command, in order.
        private static string[] States(string output)
        {
            // The player echoes each command after "> ". Skip(1) drops the text before the first
            // state. Each chunk runs on to the next state echo, so it also holds the output of any
            // commands that follow. Removing "\r" lets the "\n" patterns match on any platform.
            return output.Replace("\r", "").Split("> state").Skip(1).ToArray();
        }

        [Fact]
        public void LaunchShowsTheBestScoresAndMigratesOnce()
        {
            var data = Run.NewData();
            Prefs(data, "{\"bestScore\": 50}");
            // The challenge best is stored directly in the new "db" store, because the old prefs
            // file has no such key.
            Run.InData(data, () => new DictionaryFile("db").SetInt("bestChallengeScore", 40, true));

            var first = Run.Player(data, "state");
            Prefs(data, "{\"bestScore\": 70}");
            // A changed old bestScore must be ignored on the second start: 50 still shows, and the
            // prefs file keeps 70 as written.
            var second = Run.Player(data, "state");

            Assert.Contains("screen: MAINMENU\nscore:   best: 50  menu best: 50  challenge best: 40\nboard: none", first.Replace("\r", ""));
            Assert.Contains("best: 50  menu best: 50  challenge best: 40", second);
            Assert.Contains("\"bestScore\": 70", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
        }

        [Fact]
        public void PlayGivesAnEmptyBoardAndThreePieces()
        {
            // A fresh folder with no prefs at all.
            var state = States(Run.Player(Run.NewData(), "click MainMenuPanel.PlayButton\nstate"))[0];

            Assert.Contains("screen: GAME\nscore: 0 ", state);
            Assert.Contains(string.Concat(Enumerable.Repeat(Empty, 10)) + "tray 0: ", state);
            // Only slots holding a piece match, because "empty" falls outside the character class.
            Assert.Equal(3, Regex.Matches(state, @"tray \d: [.\d/]+\n").Count);
        }

        [Fact]
        public void PieceLocksOnFreeCellsAndGoesBackElsewhere()
        {
            // Only (0, 0) is taken. Slot 0 holds the Square.
            var data = Saved(0, (x, y) => x == 0 && y == 0, Square, One, One);

            // Three drops of the Square: (0, 0) is taken, (9, 9) would need column and row 10, and
            // (4, 4) is free, giving fail, fail, success.
            var output = Run.Player(data, "drag 0 0 0\nstate\ndrag 0 9 9\nstate\ndrag 0 4 4\nstate");

            var states = States(output);
            Assert.Equal(new[] { "MOVE_FAIL", "MOVE_FAIL", "MOVE_SUCCESS" }, Regex.Matches(output, @"Play: (MOVE_\w+)").Select(m => m.Groups[1].Value));
            // states[1] follows the second failed drop: the score is unchanged and the piece is
            // back in slot 0.
            Assert.Contains("score: 0 ", states[1]);
            Assert.Contains("tray 0: 11/11", states[1]);
            // Four placed cells give 4 points, and no line clears.
            Assert.Contains("score: 4 ", states[2]);
            Assert.Contains("  1.........\n" + Empty + Empty + Empty + "  ....11....\n  ....11....\n", states[2]);
            Assert.Contains("tray 0: empty", states[2]);
        }

        [Fact]
        public void RowAndColumnClearTogetherAndANewBatchComesAfterTheThirdPiece()
        {
            // Column 0 and row 0 are filled except their shared corner, so a single block at (0,
            // 0) completes both lines.
            var data = Saved(0, (x, y) => (x == 0) != (y == 0), One, One, One);

            var output = Run.Player(data, "drag 0 0 0\nstate\ndrag 1 5 5\ndrag 2 6 6\nstate");

            var states = States(output);
            Assert.Contains("Play: BRICK_EXPLODE_23", output);
            // Score 31 is 1 for the placed block plus 30 for clearing two lines at once; all 19
            // cells of the two lines leave the board empty.
            Assert.Contains("score: 31 ", states[0]);
            Assert.Contains(string.Concat(Enumerable.Repeat(Empty, 10)), states[0]);
            // NEW_BATCH must wait until the third piece is placed, since slots 1 and 2 still hold
            // pieces before then.
            Assert.DoesNotContain("NEW_BATCH", output.Substring(0, output.IndexOf("> drag 2")));
            Assert.Contains("Play: NEW_BATCH", output.Substring(output.IndexOf("> drag 2")));
            Assert.Equal(3, Regex.Matches(states[1], @"tray \d: [.\d/]+\n").Count);
        }

        [Fact]
        public void GameOverShowsTheScoreSavesTheBestAndClearsTheGame()
        {
            // No 2x2 space exists among the free even cells, so after One lands at (0, 0), the two
            // Squares left cannot fit; the score goes from 100 to 101, above any stored best.
            var data = Saved(100, (x, y) => (x + y) % 2 == 1, One, Square, Square);

            var states = States(Run.Player(data, "drag 0 0 0\nstate\nclick GameOverPanel.BackButton\nframes 30\nstate"));
            // A separate start on the same folder shows whether the best score was saved and the
            // finished game was dropped.
            var next = Run.Player(data, "state");

            Assert.Contains("game over panel: True (OVER, score 101, New high score!)", states[0]);
            Assert.Contains("board: none", states[1]);
            Assert.Contains("menu best: 101", states[1]);
            Assert.Contains("screen: MAINMENU\nscore:   best: 101  menu best: 101 ", next.Replace("\r", ""));
            Assert.Contains("board: none", next);
        }

        [Fact]
        public void PauseMenuResumesMutesGoesHomeAndRestarts()
        {
            // An empty board with three single blocks in the tray.
            var data = Saved(0, (x, y) => false, One, One, One);

            // The sequence is: place, pause, resume, pause and mute, go home, play again (this
            // must continue the same game: score 1, slot 0 used), then pause and restart, which
            // must give score 0 on an empty board.
            var states = States(Run.Player(data, "drag 0 4 4\n" + Pause + "state\nclick GameOverPanel.ResumeButton\nframes 30\nstate\n"
                + Pause + "click GameOverPanel.SFXButton\nclick GameOverPanel.BackButton\nframes 30\nstate\n"
                + "click MainMenuPanel.PlayButton\nframes 30\nstate\n" + Pause + "click GameOverPanel.RestartButton\nframes 30\nstate"));
            // Exactly one sound line, CLICK, is expected across the pause press and the SFX
            // toggle, so the mute set in the previous run must still hold when this run starts.
            var next = Run.Player(data, Pause + "click GameOverPanel.SFXButton");

            Assert.Contains("game over panel: True (PAUSE", states[0]);
            Assert.Contains("game over panel: False", states[1]);
            Assert.Contains("board: none", states[2]);
            Assert.Contains("score: 1 ", states[3]);
            Assert.Contains("  ....1.....\n", states[3]);
            Assert.Contains("tray 0: empty\ntray 1: 1\n", states[3]);
            Assert.Contains("score: 0 ", states[4]);
            Assert.Contains(string.Concat(Enumerable.Repeat(Empty, 10)), states[4]);
            Assert.Equal(new[] { "CLICK" }, Regex.Matches(next, @"Play: (\w+)").Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void QuitMidGameAndTheNextStartResumesIt()
        {
            var data = Run.NewData();
            // Keeps only the score, the ten board rows and the tray lines, so the two runs compare
            // on game content alone.
            Func<string, string> game = state => string.Concat(Regex.Matches(state, @"score: \d+ |  [.\d]{10}\n|tray \d: .*").Select(m => m.Value));

            var before = States(Run.Player(data, "click MainMenuPanel.PlayButton\nframes 30\ndrag 0 4 4\nstate"))[0];
            var after = States(Run.Player(data, "state"))[0];

            // Ten board rows must follow a score of at least 1, proving the drop happened.
            Assert.Matches(@"^score: [1-9]\d* (  [.\d]{10}\n){10}tray 0: ", game(before));
            Assert.Equal(game(before), game(after));
            Assert.Contains("screen: GAME", after);
        }

        [Fact]
        public void DailyChallengeStartsAGameAndTheBackKeyPausesClosesAndQuits()
        {
            // At 60 frames per second, Back's 20 frames are about 0.33 s, just past the 0.3 s
            // guard. Back presses in order: open pause, close pause, reopen pause before the theme
            // list opens, close only the theme list (pause stays), then escape on the menu quits.
            var output = Run.Player(Run.NewData(), "click MainMenuPanel.DailyChallengeButton\nframes 30\nstate\n"
                + Back + "state\n" + Back + "frames 10\nstate\n" + Back + "click GameOverPanel.ThemeButton\nstate\n" + Back + "state\n"
                + "click GameOverPanel.BackButton\nframes 30\nkey escape");

            var states = States(output);
            Assert.Contains("screen: GAME", states[0]);
            Assert.Contains(Empty, states[0]);
            Assert.Contains("game over panel: True (PAUSE", states[1]);
            Assert.Contains("game over panel: False", states[2]);
            Assert.Contains("themes: True", states[3]);
            Assert.Contains("game over panel: True (PAUSE", states[4]);
            Assert.Contains("themes: False", states[4]);
            Assert.Contains("> key escape\nQuit", output.Replace("\r", ""));
        }
    }
}
