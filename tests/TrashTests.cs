/*
 * Xunit tests that run scripted player sessions against fresh data with the TrashCan config
 * setting, then check the trash part of each state dump and the sounds played. One test instead
 * drives the trash provider directly, recording what its listener receives.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.PieceTrashService;
using BrasaBex.Lib.File;
using Xunit;

namespace Tests
{
    public class TrashTests
    {
        /// <summary>
        /// Makes fresh data and writes TrashCan into gameConfig inside it, so each session starts
        /// from that setting.
        /// </summary>
        private static string TrashData(int trashCan)
        {
            var data = Run.NewData();
            Run.InData(data, () => new DictionaryFile("gameConfig", "", "").SetInt("TrashCan", trashCan, true));
            return data;
        }

        // The trash part of each state: "True (count N, play B, video B)".
        private static string[] Trash(string output)
        {
            // The minus sign is allowed because the expected states include count -1.
            return Regex.Matches(output, @"trash: (\w+ \(count -?\d, play \w+, video \w+\))").Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TrashTakesPiecesAndTheTrayRefills()
        {
            var data = TrashData(1);

            var output = Run.Player(data, "click MainMenuPanel.PlayButton\nframes 10\nstate\ndrag 0 trash\nstate\ndrag 1 trash\ndrag 2 trash\nstate");

            Assert.Equal(new[] {"True (count 0, play False, video False)", "True (count 1, play False, video False)",
                "True (count 3, play False, video False)"}, Trash(output));
            // Splitting on the prompt gives one chunk per command after the text before the first
            // prompt, so steps[4] is the first drag, steps[5] the state after it, steps[7] the
            // third drag and steps[8] the last state.
            var steps = output.Split("\n> ");
            Assert.Contains("Play: CLICK", steps[4]);
            Assert.Contains("tray 0: empty", steps[5]);
            Assert.Contains("Play: NEW_BATCH\nPlay: CLICK", steps[7]);
            Assert.DoesNotContain("empty", steps[8]);
        }

        [Fact]
        public void FullTrashOffersTheVideoOncePerGame()
        {
            var data = TrashData(1);

            var output = Run.Player(data, "click MainMenuPanel.PlayButton\ndrag 0 trash\ndrag 1 trash\ndrag 2 trash\nframes 90\nstate\n"
                + "key escape\nclick GameOverPanel.RestartButton\nframes 90\nstate\ndrag 0 trash\nstate\nclick TrashUI.VideoPlaceHolder\nstate\n"
                + "drag 0 trash\ndrag 1 trash\ndrag 2 trash\nframes 90\nstate\ndrag 0 trash");

            // By these states, three drags fill the trash and hide it, and after a restart it
            // shows with play offered. A video click resets the count to 0, and filling it again
            // hides it with no second offer.
            Assert.Equal(new[] {"False (count -1, play False, video False)", "True (count -1, play True, video False)",
                "True (count -1, play True, video True)", "True (count 0, play False, video False)",
                "False (count -1, play False, video False)"}, Trash(output));
            // A drag while the count is -1 must fail with MOVE_FAIL.
            Assert.Contains("> drag 0 trash\nPlay: MOVE_FAIL", output);
            // Cutting at the quit prompt leaves the output up to the last command, so that final
            // drag must end in the refusal.
            Assert.EndsWith("> drag 0 trash\nrefused: the trash is not shown", output.Split("\n> quit")[0]);
        }

        [Fact]
        public void TrashCanOffNeverShows()
        {
            var data = TrashData(0);

            var output = Run.Player(data, "click MainMenuPanel.PlayButton\nframes 10\nstate\ndrag 0 trash\nkey escape\nclick GameOverPanel.RestartButton\nframes 90\nstate");

            Assert.All(Trash(output), t => Assert.StartsWith("False", t));
            // Both state commands must report the trash as hidden.
            Assert.Equal(2, Trash(output).Length);
            Assert.Contains("refused: the trash is not shown", output);
        }

        [Fact]
        public void UseSpaceClampsAtTheMaximum()
        {
            var data = Run.NewData();
            var calls = new List<string>();
            var trash = new PieceTrashProvider();
            Run.InData(data, () =>
            {
                ServiceLocator.Boot(new Dictionary<Service, Provider> {{Service.DB, new FilePersistence()}, {Service.PieceTrash, trash}});
                trash.AddListener((max, used) => calls.Add(max + "/" + used));
                trash.UseSpace(2);
                trash.UseSpace(2);
            });

            // With a maximum of 3, the first UseSpace(2) reports 3/2. The second would reach 4,
            // but it is clamped to 3, which leaves no free space.
            Assert.Equal(new[] {"3/2", "3/3"}, calls);
            Assert.False(trash.HasFreeSpace());
        }
    }
}
