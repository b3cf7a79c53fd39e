// Stand-in for Rewired's controllers and maps: a pad (Joystick) is pressed by action name through the stand-in; the keyboard reads UnityEngine.Input's keys through the player's keyboard map.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Joystick }
    public enum AxisRange { Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum ModifierKeyFlags { None }

    public abstract class Controller
    {
        public int id { get; }
        public ControllerType type { get; }

        internal Controller(ControllerType _eType, int _iId) { type = _eType; id = _iId; }

        /// <summary>The frame the press holding the action at _iFrame began, else int.MaxValue.</summary>
        internal abstract int heldSince(Player _oPlayer, string _sAction, int _iFrame);
        /// <summary>The frame of the action's last press, else -1.</summary>
        internal abstract int lastDown(Player _oPlayer, string _sAction);
        internal abstract float axis(Player _oPlayer, string _sAction);
        internal abstract bool anyDown();
        /// <summary>The frame of the controller's last press of anything, else -1.</summary>
        internal abstract int lastActive();
    }

    /// <summary>A pad. No elements are rebuilt: the stand-in presses its actions by name and sets its axes.</summary>
    public sealed class Joystick : Controller
    {
        internal static int s_iNextId;

        readonly Presses<string> m_oActions = new Presses<string>();
        readonly Dictionary<string, float> m_dAxes = new Dictionary<string, float>();

        internal Joystick() : base(ControllerType.Joystick, s_iNextId++) { }

        /// <summary>Stand-in only: the last vibration set on the pad, its strength and its seconds.</summary>
        public float vibrationLevel { get; internal set; }
        public float vibrationDuration { get; internal set; }

        /// <summary>Stand-in only: holds the action down from the next frame on.</summary>
        public void press(string _sAction) { m_oActions.press(_sAction); }
        /// <summary>Stand-in only: lets the action go from the next frame on.</summary>
        public void release(string _sAction) { m_oActions.release(_sAction); }
        /// <summary>Stand-in only: sets the axis action's value, from -1 to 1.</summary>
        public void setAxis(string _sAction, float _fValue) { m_dAxes[_sAction] = _fValue; }

        internal override int heldSince(Player _oPlayer, string _sAction, int _iFrame) { return m_oActions.heldSince(_sAction, _iFrame); }
        internal override int lastDown(Player _oPlayer, string _sAction) { return m_oActions.lastDown(_sAction); }
        internal override float axis(Player _oPlayer, string _sAction) { return m_dAxes.TryGetValue(_sAction, out float f) ? f : 0f; }

        internal override bool anyDown()
        {
            foreach (string s in m_oActions.keys) if (m_oActions.down(s)) return true;
            return false;
        }

        internal override int lastActive()
        {
            int iLast = -1;
            foreach (string s in m_oActions.keys) iLast = Math.Max(iLast, m_oActions.lastDown(s));
            return iLast;
        }
    }

    /// <summary>The one keyboard: its keys are UnityEngine.Input's; an action is held while a key bound to it in the player's keyboard maps is.</summary>
    public sealed class Keyboard : Controller
    {
        internal static readonly Keyboard s_oKeyboard = new Keyboard();

        Keyboard() : base(ControllerType.Keyboard, 0) { }

        /// <summary>The keyboard's own keys: not None and not the mouse buttons.</summary>
        internal static bool isKey(KeyCode _eKey) { return _eKey != KeyCode.None && _eKey < KeyCode.Mouse0; }

        IEnumerable<ActionElementMap> bindings(Player _oPlayer, string _sAction)
        {
            foreach (var m in _oPlayer.controllers.maps.m_aoMaps)
            {
                if (m.oMap.m_oController != this) continue;
                foreach (ActionElementMap o in m.oMap.GetElementMapsWithAction(_sAction)) yield return o;
            }
        }

        internal override int heldSince(Player _oPlayer, string _sAction, int _iFrame)
        {
            int i = int.MaxValue;
            foreach (ActionElementMap o in bindings(_oPlayer, _sAction)) i = Math.Min(i, Input.s_oKeys.heldSince(o.keyCode, _iFrame));
            return i;
        }

        internal override int lastDown(Player _oPlayer, string _sAction)
        {
            int i = -1;
            foreach (ActionElementMap o in bindings(_oPlayer, _sAction)) i = Math.Max(i, Input.s_oKeys.lastDown(o.keyCode));
            return i;
        }

        internal override float axis(Player _oPlayer, string _sAction)
        {
            float f = 0f;
            foreach (ActionElementMap o in bindings(_oPlayer, _sAction))
            {
                if (Input.s_oKeys.held(o.keyCode)) f += o.axisContribution == Pole.Positive ? 1f : -1f;
            }
            return f;
        }

        internal override bool anyDown()
        {
            foreach (KeyCode e in Input.s_oKeys.keys) if (isKey(e) && Input.s_oKeys.down(e)) return true;
            return false;
        }

        internal override int lastActive()
        {
            int iLast = -1;
            foreach (KeyCode e in Input.s_oKeys.keys) if (isKey(e)) iLast = Math.Max(iLast, Input.s_oKeys.lastDown(e));
            return iLast;
        }
    }

    /// <summary>The bindings of one controller for a player: which element drives which action.</summary>
    public sealed class ControllerMap
    {
        internal readonly Controller m_oController;
        internal readonly List<ActionElementMap> m_aoElementMaps = new List<ActionElementMap>();

        internal ControllerMap(Controller _oController) { m_oController = _oController; }

        public IEnumerable<ActionElementMap> GetElementMapsWithAction(string _sAction)
        {
            int iId = ReInput.mapping.GetAction(_sAction).id;
            return m_aoElementMaps.FindAll(o => o.m_iActionId == iId);
        }

        /// <summary>Binds the assignment's key to its action and pole in the binding of its elementMapId, else in a new one.</summary>
        public bool ReplaceOrCreateElementMap(ElementAssignment _oAssignment)
        {
            ActionElementMap o = m_aoElementMaps.Find(m => m.id == _oAssignment.elementMapId);
            if (o == null) m_aoElementMaps.Add(o = new ActionElementMap());
            o.m_iActionId = _oAssignment.actionId;
            o.keyCode = _oAssignment.keyboardKey;
            o.axisContribution = _oAssignment.axisContribution;
            return true;
        }
    }

    /// <summary>A binding to make in a map: a keyboard key (modifiers are not kept) to an action's pole, replacing the binding elementMapId.</summary>
    public struct ElementAssignment
    {
        internal readonly KeyCode keyboardKey;
        internal readonly int actionId;
        internal readonly Pole axisContribution;
        internal readonly int elementMapId;

        public ElementAssignment(KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, int elementMapId)
        {
            this.keyboardKey = keyboardKey;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementMapId = elementMapId;
        }
    }

    /// <summary>One binding: a keyboard key to an action, on the positive or negative side of it.</summary>
    public sealed class ActionElementMap
    {
        static int s_iNextId;
        internal int m_iActionId;

        public int id { get; } = s_iNextId++;
        public KeyCode keyCode { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public string elementIdentifierName { get { return keyCode.ToString(); } }
    }
}
