// Stand-in for UnityEngine.Input and KeyCode: no device; a key, a virtual button or a mouse button is down only when the host or a test presses it here.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace, Delete, Return, KeypadEnter, Escape, Space,
        LeftShift, RightShift, LeftControl,
        Comma, Period, Slash, Semicolon, Underscore,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1,
    }

    public static class Input
    {
        internal static Presses<KeyCode> s_oKeys = new Presses<KeyCode>();
        static Presses<string> s_oButtons = new Presses<string>();

        public static bool GetKey(KeyCode _eKey) { return s_oKeys.held(_eKey); }
        public static bool GetKeyDown(KeyCode _eKey) { return s_oKeys.down(_eKey); }
        public static bool GetKeyUp(KeyCode _eKey) { return s_oKeys.up(_eKey); }
        public static bool GetButton(string _sButton) { return s_oButtons.held(_sButton); }
        public static bool GetButtonDown(string _sButton) { return s_oButtons.down(_sButton); }
        public static bool GetButtonUp(string _sButton) { return s_oButtons.up(_sButton); }
        public static bool GetMouseButtonDown(int _iButton) { return s_oKeys.down(KeyCode.Mouse0 + _iButton); }

        /// <summary>Screen position of the mouse; stand-in: the host or a test sets it.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Stand-in only: holds the key (a mouse button is KeyCode.Mouse0 + n) down from the next frame on.</summary>
        public static void press(KeyCode _eKey) { s_oKeys.press(_eKey); }
        /// <summary>Stand-in only: lets the key go from the next frame on.</summary>
        public static void release(KeyCode _eKey) { s_oKeys.release(_eKey); }
        /// <summary>Stand-in only: holds the virtual button of the input settings down from the next frame on.</summary>
        /// <summary>Stand-in only: lets the virtual button go from the next frame on.</summary>
        /// <summary>Stand-in only: nothing pressed, as after the engine starts.</summary>
        public static void reset() { s_oKeys = new Presses<KeyCode>(); s_oButtons = new Presses<string>(); mousePosition = Vector3.zero; }
    }

    /// <summary>
    /// Press state of a set of device elements (stand-in helper, shared with Rewired): each holds
    /// the frame its last press began and the frame it was let go (int.MaxValue while held).
    /// </summary>
    internal sealed class Presses<T>
    {
        readonly Dictionary<T, (int iDown, int iUp)> m_d = new Dictionary<T, (int iDown, int iUp)>();

        public IEnumerable<T> keys { get { return m_d.Keys; } }

        public void press(T _k)
        {
            if (!m_d.TryGetValue(_k, out var p) || p.iUp != int.MaxValue) m_d[_k] = (Time.frameCount + 1, int.MaxValue);
        }

        public void release(T _k)
        {
            if (m_d.TryGetValue(_k, out var p) && p.iUp == int.MaxValue) m_d[_k] = (p.iDown, Time.frameCount + 1);
        }

        /// <summary>The frame the press holding the element at frame _iFrame began, else int.MaxValue.</summary>
        public int heldSince(T _k, int _iFrame)
        {
            return m_d.TryGetValue(_k, out var p) && p.iDown <= _iFrame && _iFrame < p.iUp ? p.iDown : int.MaxValue;
        }

        /// <summary>The frame of the last press that has begun, else -1.</summary>
        public int lastDown(T _k) { return m_d.TryGetValue(_k, out var p) && p.iDown <= Time.frameCount ? p.iDown : -1; }

        public bool held(T _k) { return heldSince(_k, Time.frameCount) != int.MaxValue; }
        public bool down(T _k) { return heldSince(_k, Time.frameCount) == Time.frameCount; }
        public bool up(T _k) { return !held(_k) && heldSince(_k, Time.frameCount - 1) != int.MaxValue; }
    }
}
