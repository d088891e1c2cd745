// Stand-in for the Unity engine: Application, Screen, SystemInfo and Debug (messages go to stdout, one a line).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever the host; Unity reports the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The PERSISTENT_DATA_PATH setting, ./data by default; created if missing.
        public static string persistentDataPath
        {
            get
            {
                var path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints; Unity opens the URL on the device.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Quit");
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>
        /// Applies at once and ignores fullscreen; Unity switches resolution at the end of the
        /// frame and also sets the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Stand-in Android Device"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 14 / API-34"; }
        }

        // Stable for a data path.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Line(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine(Line(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine(Line(message));
        }

        // One line on stdout; the stack trace goes to stderr.
        public static void LogException(Exception exception)
        {
            Console.WriteLine(Line(exception));
            Console.Error.WriteLine(exception);
        }

        private static string Line(object message)
        {
            if (message is Exception e)
            {
                return e.GetType().Name + ": " + e.Message;
            }
            return message == null ? "Null" : message.ToString();
        }
    }
}
