// Stand-in for Rewired's ReInput, players and action table: a player reads nothing until the host or a test attaches a controller to it and presses through that.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static MappingHelper mapping { get; private set; } = new MappingHelper();

        /// <summary>Stand-in only: fresh players with no controller, an empty action table, and no key pressed in UnityEngine.Input.</summary>
        public static void reset()
        {
            players = new PlayerHelper();
            mapping = new MappingHelper();
            Joystick.s_iNextId = 0;
            Input.reset();
        }
    }

    /// <summary>The players of the input setup: the pad players 0 to 3 and the keyboard player "Keyboard1" (id 4).</summary>
    public sealed class PlayerHelper
    {
        readonly List<Player> m_aoPlayers = new List<Player>();

        internal PlayerHelper()
        {
            for (int i = 0; i < 4; i++) m_aoPlayers.Add(new Player(i, "Player" + i));
            m_aoPlayers.Add(new Player(4, "Keyboard1"));
        }

        public int playerCount { get { return m_aoPlayers.Count; } }
        public Player GetPlayer(int _iId) { return m_aoPlayers[_iId]; }
        public Player GetPlayer(string _sName) { return m_aoPlayers.Find(o => o.m_sName == _sName); }
    }

    /// <summary>
    /// The action table. The setup's own table is not here: an action gets the next id the first
    /// time its name is asked for.
    /// </summary>
    public sealed class MappingHelper
    {
        readonly List<InputAction> m_aoActions = new List<InputAction>();

        internal MappingHelper() { }

        public InputAction GetAction(string _sName)
        {
            InputAction o = m_aoActions.Find(a => a.m_sName == _sName);
            if (o == null) m_aoActions.Add(o = new InputAction(m_aoActions.Count, _sName));
            return o;
        }
    }

    public sealed class InputAction
    {
        internal readonly string m_sName;
        public int id { get; }
        internal InputAction(int _iId, string _sName) { id = _iId; m_sName = _sName; }
    }

    public sealed class Player
    {
        // Button repeat: the first repeat after REPEAT_DELAY seconds held, then one every REPEAT_RATE.
        const float REPEAT_DELAY = 0.4f, REPEAT_RATE = 0.1f;

        internal readonly string m_sName;
        public readonly int id;
        public ControllerHelper controllers { get; }

        internal Player(int _iId, string _sName) { id = _iId; m_sName = _sName; controllers = new ControllerHelper(); }

        // ================================================================ //
        // READS
        // ================================================================ //

        public bool GetButton(string _sAction) { return heldSince(_sAction, Time.frameCount) != int.MaxValue; }
        public bool GetButtonDown(string _sAction) { return heldSince(_sAction, Time.frameCount) == Time.frameCount; }
        public bool GetButtonUp(string _sAction) { return !GetButton(_sAction) && heldSince(_sAction, Time.frameCount - 1) != int.MaxValue; }

        /// <summary>True on the press, then once every REPEAT_RATE seconds after REPEAT_DELAY while held.</summary>
        public bool GetButtonRepeating(string _sAction)
        {
            int iSince = heldSince(_sAction, Time.frameCount);
            if (iSince == int.MaxValue) return false;
            int iHeld = Time.frameCount - iSince;
            return iHeld == 0 || repeats(iHeld) != repeats(iHeld - 1);
        }

        /// <summary>Unscaled time of the action's last press, or negative infinity if it was never pressed.</summary>
        public float GetButtonLastTimePressed(string _sAction)
        {
            int iFrame = -1;
            foreach (Controller c in controllers.m_aoControllers) iFrame = Math.Max(iFrame, c.lastDown(this, _sAction));
            return iFrame < 0 ? float.NegativeInfinity : Time.unscaledTime - (Time.frameCount - iFrame) * EngineLoop.frameTime;
        }

        public float GetAxis(string _sAction)
        {
            float f = 0f;
            foreach (Controller c in controllers.m_aoControllers) f += c.axis(this, _sAction);
            return Mathf.Clamp(f, -1f, 1f);
        }

        public bool GetAnyButtonDown()
        {
            foreach (Controller c in controllers.m_aoControllers) if (c.anyDown()) return true;
            return false;
        }

        /// <summary>Sets every pad of the player vibrating (stand-in: the pads keep the values).</summary>
        public void SetVibration(float _fLevel, float _fSeconds)
        {
            foreach (Joystick o in controllers.Joysticks) { o.vibrationLevel = _fLevel; o.vibrationDuration = _fSeconds; }
        }

        // The frame the earliest press holding the action at _iFrame began, else int.MaxValue.
        int heldSince(string _sAction, int _iFrame)
        {
            int i = int.MaxValue;
            foreach (Controller c in controllers.m_aoControllers) i = Math.Min(i, c.heldSince(this, _sAction, _iFrame));
            return i;
        }

        static int repeats(int _iFrames)
        {
            float f = _iFrames * EngineLoop.frameTime - REPEAT_DELAY + 1e-4f;
            return f < 0f ? -1 : (int)(f / REPEAT_RATE);
        }

        // ================================================================ //
        // CONTROLLERS
        // ================================================================ //

        public sealed class ControllerHelper
        {
            internal readonly List<Controller> m_aoControllers = new List<Controller>();
            readonly List<Joystick> m_aoJoysticks = new List<Joystick>();

            internal ControllerHelper() { }

            public MapHelper maps { get; } = new MapHelper();
            public int joystickCount { get { return m_aoJoysticks.Count; } }
            public IList<Joystick> Joysticks { get { return m_aoJoysticks.AsReadOnly(); } }
            public bool hasKeyboard { get { return m_aoControllers.Contains(Keyboard.s_oKeyboard); } }

            public Controller GetController(ControllerType _eType, int _iId) { return m_aoControllers.Find(c => c.type == _eType && c.id == _iId); }

            /// <summary>The controller pressed last, or null if none of them was ever pressed.</summary>
            public Controller GetLastActiveController()
            {
                Controller oLast = null;
                int iLast = -1;
                foreach (Controller c in m_aoControllers) { int i = c.lastActive(); if (i > iLast) { iLast = i; oLast = c; } }
                return oLast;
            }

            /// <summary>Stand-in only: connects a new pad to the player.</summary>
            public Joystick attachJoystick()
            {
                var o = new Joystick();
                m_aoControllers.Add(o);
                m_aoJoysticks.Add(o);
                return o;
            }

            /// <summary>Stand-in only: gives the player the keyboard (UnityEngine.Input's keys), with an empty "Default" map the first time.</summary>
            public Keyboard attachKeyboard()
            {
                Keyboard o = Keyboard.s_oKeyboard;
                if (!hasKeyboard) m_aoControllers.Add(o);
                if (maps.GetMap(o.type, o.id, "Default", "Default") == null) maps.m_aoMaps.Add(("Default", "Default", new ControllerMap(o)));
                return o;
            }

            /// <summary>Stand-in only: disconnects the controller from the player; its maps stay.</summary>
            public void detach(Controller _o)
            {
                m_aoControllers.Remove(_o);
                if (_o is Joystick o) m_aoJoysticks.Remove(o);
            }

            public sealed class MapHelper
            {
                internal readonly List<(string sCategory, string sLayout, ControllerMap oMap)> m_aoMaps = new List<(string, string, ControllerMap)>();

                internal MapHelper() { }

                public ControllerMap GetMap(ControllerType _eType, int _iControllerId, string _sCategory, string _sLayout)
                {
                    return m_aoMaps.Find(m => m.oMap.m_oController.type == _eType && m.oMap.m_oController.id == _iControllerId && m.sCategory == _sCategory && m.sLayout == _sLayout).oMap;
                }
            }
        }
    }
}
