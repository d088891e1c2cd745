/*
 * Tests the game's analytics. Some tests start the player with scripted commands while a local
 * server, reached through http_proxy, logs the posted events, which are then parsed and compared
 * by event code. The other tests call Session, GA.Init and EventFactory directly inside a fresh
 * data folder. Served keeps the server up only for its runs and reads the log after all of them
 * have finished. Name reduces each event to a short string so that whole sequences compare as
 * arrays. A data folder keeps its prefs and event buffer from one run to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrasaBex;
using BrasaBex.Lib.File;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class AnalyticsTests
    {
        // A checkerboard where the 1x1 piece fits and the 2x2 piece never does: one move ends the game.
        private static string Seeded()
        {
            var data = Run.NewData();
            // Cell i sits at row i / 10 and column i % 10 and is coloured when row plus column is
            // odd: i = 1 gives (0 + 1) % 2 = 1, so "COLOR1", and i = 11 gives 2 % 2 = 0, so it
            // stays empty.
            var cells = Enumerable.Range(0, 100).Select(i => (i / 10 + i % 10) % 2 == 1 ? "COLOR1" : "");
            var save = "0|" + string.Join(",", cells) + "|1" + new string('0', 24) + "&COLOR0:0:0|1100011000" + new string('0', 15) + "&COLOR2:0:1";
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), new JObject {{"saved.game", save}}.ToString());
            return data;
        }

        // Runs the player once per commands with the server up; the endpoint takes posts once logDir exists.
        private static string[] Served(string data, string logDir, out JObject[] events, params string[] runs)
        {
            var root = Run.NewData();
            // With no logDir the log goes into the server's own folder, which already exists (as
            // File.WriteAllText into a Run.NewData folder in Seeded shows), so posts are taken
            // from the first run on.
            var log = Path.Combine(logDir ?? root, "posts.log");
            var server = Run.Server(root, log, out var port);
            try
            {
                // The player's HTTP traffic goes through the local server as its proxy, so every
                // post reaches the log instead of the real endpoints.
                var env = new Dictionary<string, string> {{"http_proxy", "http://127.0.0.1:" + port}};
                // ToArray finishes every run before the log is read. The runs go in order on the
                // same data folder, so each one starts from what the previous one left.
                var outputs = runs.Select(r => Run.Player(data, r, env)).ToArray();
                // Each log line holds one post as a JSON array of events, and these are flattened
                // in order. With no log file nothing was taken, so the result is an empty array.
                events = File.Exists(log) ? File.ReadAllLines(log).SelectMany(JArray.Parse).Cast<JObject>().ToArray() : new JObject[0];
                return outputs;
            }
            finally
            {
                // This sits in finally so that the server is stopped even when a player run
                // throws.
                server.Kill();
            }
        }

        private static string Name(JObject e)
        {
            // For a custom event {"e":"c","d":{"ev":"game"},"p":{"type":"start"}} this gives "c
            // game start". Every other code stands alone, such as "i" or "l".
            return e["e"] + (e["e"].ToString() == "c" ? " " + e["d"]["ev"] + " " + e["p"]["type"] : "");
        }

        [Fact]
        public void PlayingSendsTheTrackedEventsToGaAndAdjust()
        {
            var data = Seeded();
            var outputs = Served(data, null, out var events,
                "drag 0 0 0\nclick GameOverPanel.RestartButton\nclick UIManager.GameSettingsButton\nclick GameOverPanel.BackButton\nframes 30\n"
                + "menu FACEBOOK\nmenu THEME\nframes 30\nclick ThemeSelectorAUTUMN.Button\nframes 30",
                "frames 30");

            Assert.Equal(new[]
            {
                "i", "l", "c game start", "c game gameover", "c ad_install show", "c game start", "c game restart", "c game paused",
                "c game backtoMenu", "c ad_install show", "c social connect", "c storeFunnel hit", "c storeFunnel fail",
                "l", "c game start" // the next start: no install; the game left by the back button goes on
            }, events.Select(Name));
            // Every event carries exactly these seven keys, in this order.
            Assert.All(events, e => Assert.Equal("t u a e s d p", string.Join(" ", e.Properties().Select(p => p.Name))));
            Assert.Contains("Adjust.trackEvent(com.adjust.sdk.AdjustEvent(\"storeFunnel\"))", outputs[0]);
            Assert.Contains("AdjustEvent(\"game\").addCallbackParameter(\"type\", \"gameover\")", outputs[0]);
        }

        [Fact]
        public void OfflineEventsStayInTheBufferAndGoOutOnTheNextStart()
        {
            var data = Run.NewData();
            Run.Player(data, "frames 10");
            // No server is running, so the install and login events of this run stay in the buffer
            // file, one JSON object per line.
            var kept = File.ReadAllLines(Path.Combine(data, "brasabex_buffer")).Select(JObject.Parse).ToArray();

            Served(data, null, out var events, "frames 30");

            Assert.Equal(new[] {"i", "l"}, kept.Select(Name));
            Assert.Equal(new[] {"i", "l", "l"}, events.Select(Name));
            // The kept events are sent unchanged as the first two of the next run, ahead of that
            // run's own login.
            Assert.Equal(kept.Select(e => e.ToString()), events.Take(2).Select(e => e.ToString()));
            // The buffer file is still there after the events have been sent, but it no longer
            // holds any lines.
            Assert.Empty(File.ReadAllLines(Path.Combine(data, "brasabex_buffer")));
        }

        [Fact]
        public void PausePersistsTheBufferAndResumeSendsIt()
        {
            var data = Run.NewData();
            var logDir = Path.Combine(Run.NewData(), "later");
            var buffer = Path.Combine(data, "brasabex_buffer");
            // The buffer file is first written by the pause; the endpoint takes posts from then on.
            var opener = Task.Run(() =>
            {
                // This waits at most 3000 × 20 ms = 60 s for the buffer file. The folder is
                // created even if that time runs out.
                for (int i = 0; i < 3000 && !File.Exists(buffer); i++)
                {
                    Thread.Sleep(20);
                }
                Directory.CreateDirectory(logDir);
            });

            var output = Served(data, logDir, out var events, "frames 30\npause\nframes 120\nresume\nframes 30\npause")[0];
            opener.Wait();

            var paused = output.IndexOf("> pause", StringComparison.Ordinal);
            // InRange also requires the message to be found (index ≥ 0). The failed send must be
            // logged before the first pause command is echoed.
            Assert.InRange(output.IndexOf("[GA] Sending failed, 2 events kept", StringComparison.Ordinal), 0, paused);
            Assert.Equal(new[] {"i", "l"}, events.Select(Name));
            // Both events sent after resume keep session index 1, so the pause and resume did not
            // start a new session.
            Assert.All(events, e => Assert.Equal("1", e["s"]["i"].ToString()));
            Assert.DoesNotContain("NullReferenceException", output);
        }

        [Theory]
        [InlineData(10000, 4)] // ended 10 s ago: the same session goes on
        [InlineData(60000, 5)] // ended a minute ago: a new session, the next index
        public void SessionTakesANewIndexWhenTheLastEndedLongAgo(long ago, long index)
        {
            long got = 0;
            Run.InData(Run.NewData(), () =>
            {
                var store = new DictionaryFile("brasabex_store");
                store.SetLong("sessionIndex", 4);
                store.SetLong("sessionEnd", BrasaBex.Lib.Util.GetTime() - ago);
                got = new Session(store).GetIndex();
            });

            Assert.Equal(index, got);
        }

        // Runs GA.Init in-process and returns what it logged.
        private static string Init(string app, string user, string idfa, string version)
        {
            var output = new StringWriter();
            var old = Console.Out;
            // GA.Init writes to the console, so output is captured here. The finally block
            // restores the old writer, so later tests print normally again.
            Console.SetOut(output);
            try
            {
                Run.InData(Run.NewData(), () => GA.Init(new GAConfig().SetApplicationId(app).SetUserId(user).SetIDFA(idfa).SetApplicationVersion(version)));
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        [Theory]
        [InlineData("", "user", "idfa", "34", "an application identifier")]
        [InlineData("app", "", "idfa", "34", "a unique user identifier")]
        [InlineData("app", "user", "idfa", "", "an Application Version")]
        public void GaRefusesAConfigWithoutAnIdAUserOrAVersion(string app, string user, string idfa, string version, string reason)
        {
            var output = Init(app, user, idfa, version);

            // Each missing field produces its own message as well as the general refusal.
            Assert.Contains("does not provide " + reason, output);
            Assert.Contains("[GA] Invalid configuration provided.", output);
        }

        [Fact]
        public void GaTakesAConfigWithoutAnIdfa()
        {
            var output = Init("app", "user", "", "34");

            // A missing IDFA only produces a warning, and Init goes on.
            Assert.Contains("does not provide an IDFA/GAID", output);
            Assert.DoesNotContain("Invalid configuration", output);
        }

        [Theory]
        [InlineData(EventType.EVENT, "c", "ev", "ev", "game")]
        [InlineData(EventType.INSTALL, "i", "idfa_gaid device os app_version tz", "idfa_gaid", "idfa")]
        [InlineData(EventType.LOGIN, "l", "app_version sdk_version", "sdk_version", "0.0.6")]
        [InlineData(EventType.REVENUE, "r", "amount", "amount", "25")]
        public void EventFactoryWritesTheTypeCodeAndItsDetails(EventType type, string code, string keys, string key, string value)
        {
            Event e = null;
            var payload = new Dictionary<string, string> {{"type", "x"}};
            Run.InData(Run.NewData(), () =>
            {
                var config = new GAConfig().SetApplicationId("app").SetUserId("user").SetIDFA("idfa").SetApplicationVersion("34")
                    .AddToPayload("level", () => "7");
                var session = new Session(new DictionaryFile("brasabex_store"));
                // The caller's dictionary is taken again for a second event and stays as it was.
                e = EventFactory.CreateEvent(session, type, payload, "game", 25, config);
                e = EventFactory.CreateEvent(session, type, payload, "game", 25, config);
            });

            Assert.Equal(code, e.e);
            // The detail keys depend on the event type and come in a fixed order, e.g.
            // "app_version sdk_version" for a login.
            Assert.Equal(keys, string.Join(" ", e.d.Keys));
            Assert.Equal(value, e.d[key]);
            Assert.Equal("user app", e.u + " " + e.a);
            // A fresh store gives session index 1 with "st" 0.
            Assert.Equal("1 0", e.s["i"] + " " + e.s["st"]);
            // The config's "level" entry is evaluated through its function and merged into the
            // event payload next to the caller's "type".
            Assert.Equal("x 7", e.p["type"] + " " + e.p["level"]);
            Assert.Equal("type", string.Join(" ", payload.Keys));
        }
    }
}
