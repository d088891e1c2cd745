/*
 * Launches the player and server as child dotnet processes, and runs in-process game code against
 * a per-test data folder. NewData makes a fresh temp folder. Player feeds a command script to the
 * player's standard input and returns what it printed. Server picks a free loopback port and waits
 * for the server's first output line. InData points the process-wide PERSISTENT_DATA_PATH variable
 * at a folder under a lock, and Buy uses it to boot the services and make one purchase before a
 * player run reads the same folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.GameConfig;
using Assets.Scripts.Framework.Services.Store;

namespace Tests
{
    // Runs the player (example/) or the local server (stubs/Server) as the README does.
    public static class Run
    {
        public static string NewData()
        {
            // The "N" format writes the GUID as 32 hex digits with no hyphens, so every call gets
            // its own folder under the system temp path.
            var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Guards the process-wide environment variable, so two tests in parallel cannot swap or
        /// restore each other's data path halfway through an action.
        /// </summary>
        private static readonly object DataLock = new object();

        // Runs in-process game code (DictionaryFile, PlayerPrefs...) against the data folder of a test.
        public static void InData(string data, Action action)
        {
            // The variable is restored in finally even when the action throws; if it was unset
            // before, old is null, and setting null removes it again.
            lock (DataLock)
            {
                var old = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
                try
                {
                    action();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", old);
                }
            }
        }

        // Buys in the store in-process; the billing stand-in answers paid only here, in test code.
        public static bool Buy(string data, StoreItemType type, bool paid)
        {
            // Boots the three services, installs the engine, starts the purchase, runs one frame
            // and destroys the locator. bought stays false unless the success callback has run
            // before Destroy. Billing.Paid is reset in finally so a throw cannot leave later
            // purchases paid.
            var bought = false;
            InData(data, () =>
            {
                Billing.Paid = paid;
                try
                {
                    ServiceLocator.Boot(new Dictionary<Service, Provider>
                    {
                        {Service.DB, new FilePersistence()},
                        {Service.GameConfig, new GameConfigProvider()},
                        {Service.Store, new StoreProvider()}
                    });
                    UnityEngine.Engine.Install();
                    ServiceLocator.GetStore().PurchaseItem(type, () => bought = true, () => { });
                    UnityEngine.Engine.Frame();
                    ServiceLocator.Destroy();
                }
                finally
                {
                    Billing.Paid = false;
                }
            });
            return bought;
        }

        /// <summary>
        /// Returns standard output followed by all of standard error, so lines of the two streams
        /// are not interleaved by time.
        /// </summary>
        public static string Player(string data, string commands, Dictionary<string, string> env = null)
        {
            var p = Start("Player.dll", "--data " + data, env);
            // Carriage returns are stripped so scripts split on \n alone, and the appended quit
            // ends the player after the last command. Closing stdin tells it no more input
            // follows.
            p.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            // Both pipes are drained asynchronously before waiting, so a child that fills one pipe
            // buffer cannot stall while the test waits for it to exit.
            var output = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            // After 120 seconds the whole process tree is killed; whatever was printed up to then
            // is still returned.
            if (!p.WaitForExit(120000))
            {
                p.Kill(true);
            }
            return output.Result + error.Result;
        }

        public static Process Server(string root, string log, out int port)
        {
            // Port 0 makes the OS choose a free loopback port; the listener is stopped again so
            // the server can bind that number itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            var p = Start("Server.dll", "--port " + port + " --root " + root + " --log " + log, null);
            // Blocks until the server prints its first line, so the caller only gets the process
            // once the server has started writing output.
            p.StandardOutput.ReadLine();
            return p;
        }

        private static Process Start(string dll, string args, Dictionary<string, string> env)
        {
            // Uses DOTNET_HOST_PATH when it is set, else dotnet from the PATH, and runs the DLL
            // from the test output folder.
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
                Path.Combine(AppContext.BaseDirectory, dll) + " " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // An inherited http_proxy is dropped, so a child only gets a proxy when a test passes
            // one in env, as the interstitial test does with the local server's port.
            info.Environment.Remove("http_proxy");
            if (env != null)
            {
                foreach (var pair in env)
                {
                    info.Environment[pair.Key] = pair.Value;
                }
            }
            return Process.Start(info);
        }
    }
}
