// Stand-in for Rewired's InputMapper: while listening it binds the first keyboard key pressed after Start to the context's action in the context's map.
using System;
using UnityEngine;

namespace Rewired
{
    public sealed class InputMapper
    {
        public enum Status { Idle, Listening }

        /// <summary>Kept as set; the stand-in listens to keyboard keys only and checks no conflicts.</summary>
        public sealed class Options
        {
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public bool checkForConflicts;
        }

        public sealed class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            /// <summary>The binding that the new key replaces; null adds a new binding.</summary>
            public ActionElementMap actionElementMapToReplace;
        }

        public sealed class InputMappedEventData
        {
            public ActionElementMap actionElementMap { get; internal set; }
        }

        Context m_oContext;
        Status m_eStatus = Status.Idle;
        int m_iStartFrame;

        public Options options { get; } = new Options();
        public event Action<InputMappedEventData> InputMappedEvent;

        /// <summary>Listening is polled when the status is read, as Rewired's own update would before the game's.</summary>
        public Status status { get { poll(); return m_eStatus; } }

        /// <summary>Listens from the next frame on, so the press that started it is not taken.</summary>
        public void Start(Context _oContext)
        {
            m_oContext = _oContext;
            m_eStatus = Status.Listening;
            m_iStartFrame = Time.frameCount;
        }

        public void RemoveAllEventListeners() { InputMappedEvent = null; }

        void poll()
        {
            if (m_eStatus != Status.Listening || Time.frameCount <= m_iStartFrame || !(m_oContext.controllerMap.m_oController is Keyboard)) return;
            foreach (KeyCode e in Enum.GetValues<KeyCode>())
            {
                if (!Keyboard.isKey(e) || !Input.s_oKeys.down(e)) continue;
                ActionElementMap o = m_oContext.actionElementMapToReplace;
                if (o == null) m_oContext.controllerMap.m_aoElementMaps.Add(o = new ActionElementMap());
                o.m_iActionId = m_oContext.actionId;
                o.keyCode = e;
                o.axisContribution = m_oContext.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
                m_eStatus = Status.Idle;
                InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = o });
                return;
            }
        }
    }
}
