/*
 * Debug helper that registers cheat actions with CheatManager when the scene starts. It also
 * checks each frame for Ctrl+Shift+digit shortcuts that change the game speed. Both routes end in
 * setTimeScale(float), which sets Time.timeScale and changes the pitch of every AudioSource found
 * at that moment to match. The cheat route steps through a fixed table of speeds by index. The
 * shortcut route sets a speed directly and leaves that index unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace bounce
{
    public class DebugManager : SceneSingleton<DebugManager>
    {
        public const string m_sLoggers = "LOGGERS";
        public const string B_ONSCREENLOG = "bOnScreenLog";
        public const string B_DEBUG_TIME_SCALE = "bTimeScale";
        public const string I_DEBUG_TIME_SCALE = "iTimeScale";
        public string m_sOriginObjectName;
        public string m_sFromStateName;
        public string m_sTargetStateName;
        public string m_sShowOnlyCategory = "";
        public Transform m_oTextGroupParent;
        public FloatingTextGroup m_oSampleTextGroup;
        private Dictionary<string, FloatingTextGroup> m_aoTextCategories = new Dictionary<string, FloatingTextGroup>();
        /// <summary>
        /// Speed table for the cheat step buttons; the index starts at 2, which is 1.0, normal
        /// speed.
        /// </summary>
        private float[] m_afTimeScales = new float[8] { 0.1f, 0.5f, 1.0f, 1.2f, 1.33f, 2f, 5f, 20f };
        private int m_iCurrentTimeScaleIndex = 2;
        public bool m_bEnableBallTrajectoryDrawing;
        public bool m_bDrawPredictionGizmos;

        #region HOOKS
        /// <summary>
        /// Start runs after the scene objects' Awake calls, so CheatManager.Instance is ready here.
        /// Each key is an input action name, and a later addCheat with the same name replaces the
        /// earlier action.
        /// </summary>
        void Start()
        {
            #region CHEATS
            CheatManager.Instance.addCheat("UIDown", new UnityEngine.Events.UnityAction(clearConsole));
            CheatManager.Instance.addCheat("UIRight", new UnityEngine.Events.UnityAction(increaseTimeScale));
            CheatManager.Instance.addCheat("UILeft", new UnityEngine.Events.UnityAction(decreaseTimeScale));
            CheatManager.Instance.addCheat("LB", new UnityEngine.Events.UnityAction(DebugBreak));
            CheatManager.Instance.addCheat("Action1", new UnityEngine.Events.UnityAction(AIRulesAgent.ToggleAIEnable));
            CheatManager.Instance.addCheat("Action2", new UnityEngine.Events.UnityAction(TeamEntity.NextPassToOtherTeam));
            #endregion CHEATS
        }

        public void Update()
        {
            updateTimeScale();
        }
        #endregion HOOKS

        /// <summary>
        /// "OnBreak" is raised before the editor pause, so listeners get a chance to react before
        /// play stops.
        /// </summary>
        private void DebugBreak()
        {
            EventManager.Instance.TriggerEvent("OnBreak");
            UnityEngine.Debug.Break();
        }

        /// <summary>
        /// Calls to this method are left out of builds where UNITY_EDITOR is not defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void checkChangeState(State _oFrom, State _oTarget, State _oChanger)
        {
        }

        [Conditional("DEBUG")]
        public void popDebugText(Vector3 _vPosition, string _sText, string _sCategory = "default")
        {
        }

        /// <summary>
        /// With this body every filter check returns false.
        /// </summary>
        public static bool checkFilter(eLogFlags _eFilter = eLogFlags.NONE)
        {
            return false;
        }

        public static void log(string _sLog, eLogFlags _eFilter = eLogFlags.NONE)
        {
        }

        public static void logWarning(string _sLog, eLogFlags _eFilter = eLogFlags.NONE)
        {
        }

        public static void logError(string _sLog, eLogFlags _eFilter = eLogFlags.NONE)
        {
        }

        void clearConsole()
        {
        }

        /// <summary>
        /// The index is clamped to 0..7 before use. For example, index 7 (20x) plus one stays at 7,
        /// and index 2 plus one gives index 3, which is 1.2.
        /// </summary>
        public void setTimeScale(int _iIndex)
        {
            m_iCurrentTimeScaleIndex = Mathf.Clamp(_iIndex, 0, m_afTimeScales.Length - 1);
            setTimeScale(m_afTimeScales[m_iCurrentTimeScaleIndex]);
        }

        /// <summary>
        /// Sets both the game clock and the audio pitch, so sound speeds up or slows down together
        /// with the game.
        /// </summary>
        public void setTimeScale(float _fTimeScale)
        {
            DebugManager.log("Time scale: " + _fTimeScale, eLogFlags.TEMP);
            Time.timeScale = _fTimeScale;
            setAudioTimeScale(_fTimeScale);
        }

        /// <summary>
        /// Only the sources present at the time of the call are changed; sources created later keep
        /// their own pitch.
        /// </summary>
        public static void setAudioTimeScale(float _fTimeScale)
        {
            AudioSource[] aoSources = GameObject.FindObjectsByType<AudioSource>(FindObjectsSortMode.None);
            foreach (AudioSource oSource in aoSources)
            {
                oSource.pitch = _fTimeScale;
            }
        }

        private void updateTimeScale()
        {
            // Both modifiers must be held. Digits 1 to 7 map to the table values except 5x. These
            // shortcuts skip the index, so after Ctrl+Shift+7 the next UIRight step still goes
            // from the old index, for example 2 to 3, giving 1.2.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
            {
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    setTimeScale(0.1f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    setTimeScale(0.5f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    setTimeScale(1.0f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    setTimeScale(1.2f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    setTimeScale(1.33f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    setTimeScale(2.0f);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    setTimeScale(20.0f);
                }
            }
        }

        private void increaseTimeScale()
        {
            setTimeScale(m_iCurrentTimeScaleIndex + 1);
        }

        private void decreaseTimeScale()
        {
            setTimeScale(m_iCurrentTimeScaleIndex - 1);
        }
    }
}
