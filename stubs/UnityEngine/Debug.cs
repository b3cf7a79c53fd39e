// Stand-in for UnityEngine.Debug: messages go to the console; the debug drawing draws nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object _oMessage) { Console.WriteLine(_oMessage); }
        public static void LogWarning(object _oMessage) { Console.WriteLine("Warning: " + _oMessage); }
        public static void LogError(object _oMessage) { Console.Error.WriteLine("Error: " + _oMessage); }
        public static void LogException(Exception _e) { Console.Error.WriteLine(_e); }
        public static void DrawLine(Vector3 _vStart, Vector3 _vEnd, Color _c = default, float _fDuration = 0f, bool _bDepthTest = true) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}
