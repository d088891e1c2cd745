/*
 * Sets up data folders holding an earlier version's PlayerPrefs.json, runs the player with a
 * command script, and checks both the printed state and what is left in the file afterwards. Saved
 * builds the old "saved.game" string. Data creates a fresh folder and writes the prefs through
 * Prefs. Stored reads the file back after a run. The tests cover the best score, theme, ads and
 * sound flags carrying over, a saved game reopening as the running game, colour mapping, and a
 * malformed save that leaves the player on the menu while the promo keys move into the "db"
 * DictionaryFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaBex.Lib.File;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    // Issue 4: the earlier version's PlayerPrefs carried over on the first start.
    public class MigrationTests
    {
        /// <summary>
        /// A 25-character piece mask with only its first cell set, printed by the player as a
        /// single block "1"; Square sets two cells in each of the first two five-cell rows, a 2x2
        /// block printed "11/11".
        /// </summary>
        internal static readonly string One = "1" + new string('0', 24);
        internal static readonly string Square = "1100011000" + new string('0', 15);

        // The earlier version's save: score, the colour of each cell (column, row), one piece per slot ("-": none).
        internal static string Saved(int score, Func<int, int, string> cell, params string[] pieces)
        {
            // Cells are listed column by column: i = 13 gives column 1, row 3. A null colour
            // becomes an empty entry, which is an empty cell.
            var cells = Enumerable.Range(0, 100).Select(i => cell(i / 10, i % 10) ?? "");
            // A piece without '&' gets "&COLOR5:0:" plus twice its slot, so slot 1 gets
            // "&COLOR5:0:2". A "-" adds nothing at all, yet later pieces keep their slot-based
            // numbers.
            var tray = pieces.Select((p, slot) => p == "-" ? "" : "|" + p + (p.Contains('&') ? "" : "&COLOR5:0:" + slot * 2));
            // The layout is the score, "|", the 100 comma-separated cells, then one "|piece" part
            // per filled slot.
            return score + "|" + string.Join(",", cells) + string.Concat(tray);
        }

        /// <summary>
        /// Returns the new folder's path with the given object already written as its
        /// PlayerPrefs.json.
        /// </summary>
        internal static string Data(object prefs)
        {
            var data = Run.NewData();
            Prefs(data, prefs);
            return data;
        }

        private static void Prefs(string data, object prefs)
        {
            // Json.NET writes both dictionaries and anonymous objects as JSON objects, so each key
            // becomes a property name in the prefs file.
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), JsonConvert.SerializeObject(prefs));
        }

        private static string Stored(string data)
        {
            return File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
        }

        [Fact]
        public void OldSettingsCarryOverOnceAndTheirKeysGo()
        {
            // Odd cells hold COLOR5 blocks, so no 2x2 space is free; after One drops on the free
            // cell (0, 0), the Square pieces cannot fit and the game ends.
            var data = Data(new Dictionary<string, object>
            {
                {"bestScore", 1500}, {"selectedTheme", 1}, {"adsDeleted", 1}, {"sndEnabled", 0},
                {"saved.game", Saved(0, (x, y) => (x + y) % 2 == 1 ? "COLOR5" : null, One, Square)}
            });

            var first = Run.Player(data, "state\ndrag 0 0 0\nframes 30\nstate\nclick GameOverPanel.RemoveAdsButton\n"
                + "click GameOverPanel.BackButton\nframes 30\nclick MainMenuPanel.RemoveAdsButton");
            // The file is captured right after the first run, before the next line overwrites it.
            var keys = Stored(data);
            // A fresh old-style bestScore written before the second run shows whether migration
            // runs again; the menu must still show 1500, and the file must keep 3000 untouched.
            Prefs(data, new {bestScore = 3000});
            var second = Run.Player(data, "click MainMenuPanel.PlayButton\nstate");

            Assert.Contains("menu best: 1500", first);
            Assert.Contains("theme: NIGHT  background: RGBA(30, 36, 48, 255)", first);
            Assert.Contains("game over panel: True (OVER", first);
            Assert.Contains("refused: GameOverPanel.RemoveAdsButton is not shown", first);
            Assert.Contains("refused: MainMenuPanel.RemoveAdsButton is not shown", first);
            // adsDeleted 1 and sndEnabled 0 must hold across both runs, so no ad line and no
            // "Play: " sound line may appear.
            Assert.DoesNotContain("Ad: ", first + second);
            Assert.DoesNotContain("Play: ", first + second);
            // "{}" means every old key was removed after carrying over.
            Assert.Equal("{}", keys);
            Assert.Contains("menu best: 1500", second);
            Assert.Contains("theme: NIGHT", second);
            Assert.Contains("\"bestScore\":3000", Stored(data));
        }

        [Fact]
        public void SavedGameOpensIntoThatGame()
        {
            // Row 0, columns 0 to 8, gets COLOR0 to COLOR8; each piece carries its own colour and
            // position part, so Saved adds no suffix.
            var data = Data(new Dictionary<string, object>
            {
                {"saved.game", Saved(120, (x, y) => y == 0 && x < 9 ? "COLOR" + x : null,
                    One + "&COLOR5:0:0", "1100010000" + new string('0', 15) + "&COLOR4:0:2.5", "11111" + new string('0', 20) + "&COLOR0:0:4")}
            });

            var output = Run.Player(data, "state").Replace("\r", "");

            // The saved score 120 is restored and the player opens straight onto the game screen.
            Assert.Contains("screen: GAME\nscore: 120 ", output);
            // Each printed digit is the block type the player gives that COLORx, so row 0 reads
            // 543281679 with column 9 empty.
            Assert.Contains("  543281679.\n" + string.Concat(Enumerable.Repeat("  ..........\n", 9)) + "tray 0: 1\ntray 1: 8./88\ntray 2: 55555\n", output);
            // The save key is removed once the game has been taken over.
            Assert.DoesNotContain("saved.game", Stored(data));
        }

        [Fact]
        public void HexColoursMapToTypes()
        {
            // Nine colours go across row 1; two more, FFFFFF and 123456, go in row 2, and both are
            // expected to print as type 1.
            var hex = new[] {"5C6BC0", "4D4D4DFF", "ED9B33", "98DC55", "DCDC00", "FF8800", "E7E700", "5959FF", "7E7E7E"};
            var data = Data(new Dictionary<string, object>
            {
                {"saved.game", Saved(0, (x, y) => y == 1 && x < 9 ? hex[x] : y == 2 && x < 2 ? new[] {"FFFFFF", "123456"}[x] : null, One)}
            });

            var output = Run.Player(data, "state").Replace("\r", "");

            // Row 1 shows the type for each hex colour in column order; the unlisted colours in
            // row 2 read "11".
            Assert.Contains("  ..........\n  973652481.\n  11........\n  ..........\n", output);
        }

        [Fact]
        public void MalformedSaveOpensTheMenuAndPromoKeysLand()
        {
            // The only tray entry is "1&COLOR9": a one-character mask with no position part,
            // because Saved adds no suffix once '&' is present.
            var prefs = new Dictionary<string, object>
            {
                {"saved.game", Saved(5, (x, y) => x == y ? "COLOR1" : null, "1&COLOR9")},
                {"promoVersion", 3}, {"promoCurrentVersion", 2}, {"currentDecoration", 1}, {"lastWelcome", "hello"},
                {"promoIOSURL", "http://promo.example/ios"}, {"promoAndroidURL", "http://promo.example/android"},
                {"promoIconURL", "http://promo.example/img/icon.png"}, {"promoPictureURL", "http://promo.example/img/picture.png"}
            };
            var data = Data(prefs);

            var output = Run.Player(data, "state").Replace("\r", "");

            Assert.Contains("screen: MAINMENU\n", output);
            Assert.Contains("board: none", output);
            Assert.DoesNotContain("Unhandled", output);
            // Every old key, promo keys included, must be gone from the prefs file.
            Assert.All(prefs.Keys, key => Assert.DoesNotContain("\"" + key + "\"", Stored(data)));
            // While Run.InData runs, DictionaryFile("db") works on the store kept in this data
            // folder.
            Run.InData(data, () =>
            {
                var db = new DictionaryFile("db");
                // A default of 0 makes a missing key fail; currentDecoration is expected under
                // PromoCurrentDecoration.
                Assert.Equal(new[] {3, 2, 1}, new[] {"PromoVersion", "PromoCurrentVersion", "PromoCurrentDecoration"}.Select(k => db.GetInt(k, 0)));
                // The welcome text and all four URLs must come through unchanged under their new
                // key names.
                Assert.Equal(new[] {"hello", "http://promo.example/ios", "http://promo.example/android", "http://promo.example/img/icon.png", "http://promo.example/img/picture.png"},
                    new[] {"PromoLastWelcomeMessage", "PromoIOSURL", "PromoAndroidURL", "PromoIconURL", "PromoPictureURL"}.Select(k => db.GetString(k, null)));
            });
        }
    }
}
