/*
 * Checks sharing of a board screenshot and of a replay GIF. Tests seed a data folder with a saved
 * game or a replay.json file and run the player. They then read the printed state, the ACTION_SEND
 * intent line and the image files written to the folder, loading images with ImageSharp. One test
 * drives GIFGenerator in-process to check its colours over many frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using Xunit;

namespace Tests
{
    public class SharingTests
    {
        // A board with every third cell empty and a tray of a 1x1 and a 3x3: the 1x1 goes to (0,0), then nothing fits.
        private static string NearlyFullBoard()
        {
            // Cells are added x-major, outer x then inner y, 100 in all.
            var data = Run.NewData();
            var cells = new List<string>();
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // Cells where (x + y) % 3 == 0 are empty, e.g. (0,0), (1,2) and (3,0). Every
                    // other cell gets one of nine colour names picked by (x + y) % 9.
                    cells.Add((x + y) % 3 == 0 ? "" : "COLOR" + (x + y) % 9);
                }
            }
            // Fields are joined by "|". First comes the score 120, which the test later sees
            // become 121 after the 1x1 is placed. Then come the cells and two tray pieces, each a
            // 25-character 0/1 mask followed by "&" and a colour: the first has a single 1, the
            // second nine 1s in three runs of three.
            var game = "120|" + string.Join(",", cells) + "|" + new string('0', 20) + "10000&COLOR5:0:0|"
                + new string('0', 10) + "111001110011100&COLOR7:0:4";
            // Stored under the key saved.game in PlayerPrefs.json, so the player resumes this
            // board on start.
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), JsonConvert.SerializeObject(new Dictionary<string, string> {{"saved.game", game}}));
            return data;
        }

        [Fact]
        public void SharePictureOfTheLastBoard()
        {
            var data = NearlyFullBoard();

            // After the drag nothing else fits, and 60 frames let the game-over panel come up. The
            // share panel is then opened, all three share buttons are clicked, and it is closed
            // and opened again.
            var output = Run.Player(data, "drag 0 0 0\nframes 60\nclick GameOverPanel.SharePictureButton\nframes 30\nstate\n"
                + "click SharePicturePanel.NativeShareButton\nclick SharePicturePanel.FacebookButton\nclick SharePicturePanel.TwitterButton\n"
                + "click SharePicturePanel.CloseButton\nframes 30\nstate\nclick GameOverPanel.SharePictureButton\nframes 30\nstate");

            // Both openings must report the same preview number, and only one screenshot PNG may
            // exist, so reopening does not take a second picture.
            var previews = Regex.Matches(output, @"share picture: True \(preview 600x600 (#\d+)\)");
            Assert.Equal(2, previews.Count);
            Assert.Equal(previews[0].Groups[1].Value, previews[1].Groups[1].Value);
            var png = Directory.GetFiles(data, "screenshot-*.png").Single();
            // The native share button sends an ACTION_SEND intent with the PNG's full path and the
            // text "Beat my score!".
            Assert.Contains("startActivity: action=ACTION_SEND type=image/* extras={EXTRA_STREAM=android.net.Uri.fromFile(java.io.File(\""
                + png + "\")), EXTRA_TEXT=Beat my score!}", output);
            // Identify reads only the image header; the saved PNG must be 600 pixels high, like
            // the preview.
            Assert.Equal(600, Image.Identify(png).Height);
            Assert.Contains("SharePicturePanel.OnFacebookClick\n> click SharePicturePanel.TwitterButton\nSharePicturePanel.OnTwitterClick", output);
            // The score has gone from the saved 120 to 121 with the 1x1.
            Assert.Contains("game over panel: True (OVER, score 121", output);
        }

        [Fact]
        public void ReplayActionsWrittenAndReadBackIntoTheGif()
        {
            var data = Run.NewData();
            var replay = Path.Combine(data, "replay.json");
            // replay.json holds comma-terminated JSON arrays with no outer brackets; this seeded
            // type-2 entry lets the test check what a new game does with an existing file.
            File.WriteAllText(replay, "[2,[1,[[9,9]]]],");

            Run.Player(data, "click MainMenuPanel.PlayButton\ndrag 0 2 0\ndrag 1 2 5");

            // Trim removes the leading and trailing commas before the brackets are added, so the
            // whole file parses as one array of arrays.
            var actions = JArray.Parse("[" + File.ReadAllText(replay).Trim(',') + "]").Cast<JArray>().ToList();
            // The first entry is now type 4 with three items in its payload. The filter below
            // finds only the two new placements, never [9,9], so the seeded entry is gone.
            Assert.Equal(4, (int)actions[0][0]);
            Assert.Equal(3, actions[0][1].Count());
            // For type-2 entries a[1][1][0] is the first coordinate pair; the drags to 2 0 and 2 5
            // come out as [2,0] and [2,5], in order.
            var placed = actions.Where(a => (int)a[0] == 2).Select(a => a[1][1][0].ToString(Formatting.None));
            Assert.Equal(new[] {"[2,0]", "[2,5]"}, placed);
            // Entries of types 2 to 4 are counted; the GIF must have exactly one frame more than
            // this count.
            int moves = actions.Count(a => (int)a[0] >= 2 && (int)a[0] <= 4);

            // The second run reuses the folder and opens the share-gif menu twice: once to render
            // and close, once to share.
            var output = Run.Player(data, "menu SHAREGIF\nstate\nframes 40\nstate\nclick ShareGifPanel.CloseButton\nframes 30\n"
                + "menu SHAREGIF\nstate\nclick ShareGifPanel.NativeShareButton");

            Assert.Contains("share gif: True 0%", output);
            // Two 100% lines: one after the 40 frames, and one right after reopening, without
            // waiting any frames.
            Assert.Equal(2, Regex.Matches(output, @"share gif: True 100% \(preview 505x405 #\d+\)").Count);
            var gif = Path.Combine(data, "replay.gif");
            Assert.Contains("startActivity: action=ACTION_SEND type=image/* extras={EXTRA_STREAM=android.net.Uri.fromFile(java.io.File(\""
                + gif + "\")), EXTRA_TEXT=Beat my score!}", output);
            using (var image = Image.Load(gif))
            {
                Assert.Equal(moves + 1, image.Frames.Count);
            }
            // Once the GIF is built and shared, replay.json no longer exists.
            Assert.False(File.Exists(replay));
        }

        [Fact]
        public void LongReplayGifKeepsItsColours()
        {
            var path = Path.Combine(Run.NewData(), "replay.gif");
            var gif = new GIFGenerator(path, 200, GIFGenerator.GIFRepeat.REPEAT);
            for (int i = 0; i < 60; i++)
            {
                var texture = new UnityEngine.Texture2D(505, 405);
                texture.SetPixels32(Enumerable.Repeat(new UnityEngine.Color32(40, 120, 200, 255), 505 * 405).ToArray());
                gif.AddFrame(texture, 200);
            }
            // Finish returns an enumerator that is drained by hand here. The error callback fails
            // the test whenever error is true, using result as the message.
            var finish = gif.Finish(p => { }, (error, result) => Assert.False(error, result));
            while (finish.MoveNext())
            {
            }

            using (var image = Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(path))
            {
                Assert.Equal(60, image.Frames.Count);
                // The last of 60 frames must still hold exactly the colour written, at pixel (250,
                // 200).
                Assert.Equal(new SixLabors.ImageSharp.PixelFormats.Rgba32(40, 120, 200, 255), image.Frames[59][250, 200]);
            }
        }

        [Fact]
        public void AnEmptyTraySlotInTheReplayIsSkipped()
        {
            var data = Run.NewData();
            // A type-4 entry whose three-slot tray has null in the middle, followed by one
            // placement.
            File.WriteAllText(Path.Combine(data, "replay.json"), "[4,[[1,[[0,0]]],null,[1,[[0,0]]]]],[2,[1,[[0,0]]]],");

            var output = Run.Player(data, "menu SHAREGIF\nframes 40\nstate");

            Assert.Matches(@"share gif: True 100% \(preview 505x405", output);
            // Reading the null slot must not raise a cast error while the GIF is rendered.
            Assert.DoesNotContain("InvalidCastException", output);
        }

        [Fact]
        public void CloseWhileRecordingCancelsTheGif()
        {
            var data = Run.NewData();

            // The share panel is closed right after it opens, before the 40 frames of rendering
            // run.
            var output = Run.Player(data, "click MainMenuPanel.PlayButton\ndrag 0 2 0\nmenu SHAREGIF\nclick ShareGifPanel.CloseButton\nframes 40\nstate");

            // The panel is shut, no GIF is written, and replay.json stays for a later share.
            Assert.Contains("share gif: False", output);
            Assert.False(File.Exists(Path.Combine(data, "replay.gif")));
            Assert.True(File.Exists(Path.Combine(data, "replay.json")));
        }
    }
}
