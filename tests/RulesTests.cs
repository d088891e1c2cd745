/*
 * Checks game rules through player runs, and two library types directly. Game writes an
 * earlier-version save with MigrationTests.Saved and Data, plus a bestScore of 1500. Rows and
 * Board turn compact "row:cells" specs into the board lines the player prints. States splits the
 * output per state command, and Blocks counts the placed "1" cells. Other tests cover placement at
 * the edges and between taken cells, line clears, new batches, game over, and a game that survives
 * a restart. The last two check the tamper handling of DictionaryFile and the line bonuses
 * ScoreController takes from MessageBus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using BrasaBex.Lib.File;
using Xunit;
using static Tests.MigrationTests;

namespace Tests
{
    public class RulesTests
    {
        // Board rows as the player prints them, from "row:cells" parts, e.g. "0:.1,1:11".
        private static string[] Rows(string spec)
        {
            // Ten rows of ten dots; a row given in the spec replaces its entry, and the rest stay
            // empty.
            var rows = Enumerable.Repeat(new string('.', 10), 10).ToArray();
            foreach (var part in spec.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var cells = part.Split(':')[1];
                // "1:11" sets row 1 to "11........"; the cells are padded with '.' to ten.
                rows[int.Parse(part.Split(':')[0])] = cells.PadRight(10, '.');
            }
            return rows;
        }

        // A data folder whose earlier-version save holds a block where filled(column, row) and the pieces given.
        private static string Game(Func<int, int, bool> filled, params string[] pieces)
        {
            // With bestScore 1500, a low final score is not a new high, so the game over panel
            // gives "No moves left".
            return Data(new Dictionary<string, object> {{"saved.game", Saved(0, (x, y) => filled(x, y) ? "COLOR5" : null, pieces)}, {"bestScore", 1500}});
        }

        private static string Board(string spec)
        {
            return string.Concat(Rows(spec).Select(r => "  " + r + "\n"));
        }

        private static string[] States(string output)
        {
            return output.Replace("\r", "").Split("> state").Skip(1).ToArray();
        }

        private static int Blocks(string state)
        {
            // Only board rows start with two spaces, so tray lines are never counted.
            return state.Split('\n').Where(l => l.StartsWith("  ")).Sum(l => l.Count(c => c == '1'));
        }

        [Theory]
        [InlineData("11111", "", "6 0", "5 0", "0:.....11111")]
        [InlineData("1000010000100001000010000", "", "0 6", "0 5", "5:1,6:1,7:1,8:1,9:1")]
        [InlineData("1100001000", "", "0 1", "1 0", "0:.1,1:11")]
        [InlineData("1100011000", "0:1..1,1:1..1,2:1111", "2 0", "1 0", "0:1111,1:1111,2:1111")]
        public void PieceFitsUpToTheEdgesAndBetweenTakenCells(string piece, string taken, string off, string fit, string after)
        {
            var rows = Rows(taken);
            // Spec rows are indexed by y and their characters by x; the mask is padded to the 25
            // cells of a piece.
            var data = Game((x, y) => rows[y][x] == '1', piece.PadRight(25, '0'), One);

            var output = Run.Player(data, "drag 0 " + off + "\nstate\ndrag 0 " + fit + "\nstate");

            var states = States(output);
            // The failed drop must leave the board as it was, and the good drop gives the expected
            // board.
            Assert.Equal(new[] {"MOVE_FAIL", "MOVE_SUCCESS"}, Regex.Matches(output, @"Play: (MOVE_\w+)").Select(m => m.Groups[1].Value));
            Assert.Contains(Board(taken), states[0]);
            Assert.Contains(Board(after), states[1]);
        }

        [Theory]
        [InlineData(true, -1, 11, 0)]
        [InlineData(false, -1, 11, 0)]
        [InlineData(true, 6, 1, 9)]
        public void LastLineFoundFullAndCleared(bool row, int gap, int score, int blocks)
        {
            var data = Game((x, y) => (row ? y : x) == 9 && (row ? x : y) != 4 && (row ? x : y) != gap, One, One);

            var state = States(Run.Player(data, (row ? "drag 0 4 9" : "drag 0 9 4") + "\nstate"))[0];

            Assert.Contains("score: " + score + " ", state);
            Assert.Equal(blocks, Blocks(state));
        }

        [Fact]
        public void NewBatchOnlyOnceTheTrayIsEmpty()
        {
            // Slot 0 starts empty, so placing slots 1 and 2 empties the tray; only then may a
            // batch come.
            var output = Run.Player(Game((x, y) => false, "-", One, One), "drag 1 0 0\nstate\ndrag 2 9 9\nstate");

            var states = States(output);
            Assert.DoesNotContain("NEW_BATCH", output.Substring(0, output.IndexOf("> drag 2")));
            Assert.Contains("tray 0: empty\ntray 1: empty\ntray 2: 1\n", states[0]);
            Assert.Contains("Play: NEW_BATCH", output.Substring(output.IndexOf("> drag 2")));
            Assert.Equal(3, Regex.Matches(states[1], @"tray \d: [.\d/]+\n").Count);
        }

        [Theory]
        [InlineData(false, "game over panel: False")]
        [InlineData(true, "game over panel: True (OVER, score 1, No moves left)")]
        public void GameOverFoundWhenNoPieceFitsAnywhere(bool cornerTaken, string panel)
        {
            // Odd cells are filled, except in the 2x2 corner from (8, 8), which stays free unless
            // cornerTaken puts a block at (8, 8). A free corner still fits the Square; a taken one
            // leaves no place after One drops at (0, 0).
            var data = Game((x, y) => x >= 8 && y >= 8 ? cornerTaken && x == 8 && y == 8 : (x + y) % 2 == 1, One, Square);

            var output = Run.Player(data, "drag 0 0 0\nframes 30\nstate").Replace("\r", "");

            Assert.Contains(panel, States(output)[0]);
            Assert.Equal(cornerTaken, output.Contains("Play: GAMEOVER\n"));
        }

        [Fact]
        public void GameDrawnAfterTheLastMoveSurvivesARestart()
        {
            // The diagonal is taken, so (0, 1), (0, 2) and (0, 3) are free; the third drop empties
            // the tray and draws a new batch.
            var data = Game((x, y) => x == y, One, One, One);
            // Singleline lets ".*?" span from the score line through the board to the last tray
            // line.
            var game = new Regex(@"score: .*?tray 2: [^\n]*", RegexOptions.Singleline);

            var before = Run.Player(data, "drag 0 0 1\ndrag 1 0 2\ndrag 2 0 3\nstate");
            var after = States(Run.Player(data, "state"))[0];

            Assert.Contains("Play: NEW_BATCH", before);
            Assert.Contains("score: 3 ", after);
            // The board and the new batch after the last move must match exactly what the next
            // start shows.
            Assert.Equal(game.Match(States(before)[0]).Value, game.Match(after).Value);
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("db", "other")]
        [InlineData("db.signature", "other.signature")]
        [InlineData("db.signature", null)]
        public void StoreReadBackUnlessTamperedThenEmpty(string target, string source)
        {
            var data = Run.NewData();
            Run.InData(data, () =>
            {
                // The "other" store holds the same key with a different value, so its files are
                // well formed but do not belong to db's contents.
                new DictionaryFile("other").SetString("key", "other", true);
                var file = new DictionaryFile("db");
                file.SetInt("number", 7);
                // The value holds '|', ',' and quotes, and must read back unchanged when nothing
                // was touched.
                file.SetString("key", "a|b,\"c\"", true);
                if (source != null)
                {
                    File.Copy(Path.Combine(data, source), Path.Combine(data, target), true);
                }
                else if (target != null)
                {
                    File.Delete(Path.Combine(data, target));
                }

                // A fresh instance reads the files again from disk.
                var read = new DictionaryFile("db");
                Assert.Equal(target == null ? "a|b,\"c\"" : null, read.GetString("key", null));
                Assert.Equal(target == null ? 7 : 0, read.GetInt("number", 0));
            });
        }

        [Theory]
        [InlineData(1, 10)]
        [InlineData(2, 30)]
        [InlineData(3, 60)]
        public void LineBonusOverTheMessageBus(int lines, int points)
        {
            // The controller starts at score 0 and takes its events from this bus.
            var bus = new MessageBus();
            var score = new ScoreController(bus, 0);
            // Each line is an empty list, so the bonus depends on the number of lines alone: 1
            // gives 10, 2 give 30, 3 give 60.
            var strings = new List<List<GridBlock>>();
            for (int i = 0; i < lines; i++)
            {
                strings.Add(new List<GridBlock>());
            }

            // The lines go under the "strings" key of a DestroyLine event.
            bus.Publish(new Event(Topic.DestroyLine, this, new Dictionary<string, object> {{"strings", strings}}));

            Assert.Equal(points, score.GetScore());
        }
    }
}
