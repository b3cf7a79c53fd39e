// Stand-in for Rewired, the input-device layer: its players and their action reads. No device is
// here; an action is down only when the host or a test presses it through Player.press.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
    }

    public sealed class PlayerHelper
    {
        readonly List<Player> m_aoPlayers = new List<Player>();

        internal PlayerHelper() { for (int i = 0; i < 4; i++) m_aoPlayers.Add(new Player(i)); }

        public int playerCount { get { return m_aoPlayers.Count; } }
        public Player GetPlayer(int _iId) { return m_aoPlayers[_iId]; }
    }

    public sealed class Player
    {
        // Frame in which each held action went down.
        readonly Dictionary<string, int> m_dHeld = new Dictionary<string, int>();
        readonly Dictionary<string, int> m_dReleased = new Dictionary<string, int>();

        public readonly int id;
        internal Player(int _iId) { id = _iId; }

        /// <summary>Stand-in only: holds the action down from the next frame on.</summary>
        public void press(string _sAction) { if (!m_dHeld.ContainsKey(_sAction)) m_dHeld[_sAction] = Time.frameCount + 1; }
        /// <summary>Stand-in only: lets the action go from the next frame on.</summary>
        public void release(string _sAction) { if (m_dHeld.Remove(_sAction)) m_dReleased[_sAction] = Time.frameCount + 1; }

        public bool GetButton(string _sAction) { return m_dHeld.TryGetValue(_sAction, out int iFrame) && iFrame <= Time.frameCount; }
        public bool GetButtonDown(string _sAction) { return m_dHeld.TryGetValue(_sAction, out int iFrame) && iFrame == Time.frameCount; }
        public bool GetButtonUp(string _sAction) { return m_dReleased.TryGetValue(_sAction, out int iFrame) && iFrame == Time.frameCount; }
        public bool GetAnyButtonDown() { foreach (int iFrame in m_dHeld.Values) if (iFrame == Time.frameCount) return true; return false; }
    }
}
