// Stand-in for UnityEngine.Application. Quit only raises quitRequested, which the host's frame
// loop reads; saves go under the folder named by BOUNCE_DATA, else ~/.local/share/bounce.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool quitRequested;
        public static bool isPlaying { get { return true; } }
        /// <summary>Kept only: the stand-in's frames do not wait for the clock.</summary>
        public static int targetFrameRate = -1;
        public static void Quit() { quitRequested = true; }

        public static string persistentDataPath
        {
            get
            {
                string sPath = Environment.GetEnvironmentVariable("BOUNCE_DATA");
                if (string.IsNullOrEmpty(sPath)) sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "bounce");
                Directory.CreateDirectory(sPath);
                return sPath;
            }
        }
    }
}
