/*
 * Top-level game state machine that also counts down timed-event delays, tracks one coroutine per
 * state, links the scene's states and freezes time for a moment. Each update first counts down
 * m_aoDelayedEvents by Time.deltaTime and plays those that reach zero, and only then runs the
 * machine's own update. linkSceneStates and unlinkSceneStates graft the states of the scene's
 * statesContainer object under this machine or take them off again. The manager listens for
 * ExitGame from Awake until OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class GameStateManager : StateMachineSingleton<GameStateManager>
    {
        public const int        APPLICATION_TIMER           = 0;
        public const int        GAMEPLAY_TIMER              = 1;
        
        /// <summary>
        /// FENVERIXUtils.cancelEvents removes entries from this list directly. The list order is
        /// the order in which delays are counted down and played within a frame.
        /// </summary>
        public List<DelayedEvent> m_aoDelayedEvents = new List<DelayedEvent>(20);

        /// <summary>
        /// At most one entry per state: startCoroutine replaces the stored handle, and
        /// checkCoroutine stops the coroutine and removes the entry.
        /// </summary>
        public Dictionary<State, Coroutine> m_dCoroutines = new Dictionary<State, Coroutine>();

        public State m_oGameStateContainer;

        bool m_bGameFrozen = false;

        public override void Awake()
        {
            base.Awake();

            // OnDestroy removes this listener, so quitGame is not left subscribed on a destroyed
            // manager.
            SceneSingleton<EventManager>.Instance.StartListening("ExitGame", quitGame);
        }

        private void OnDestroy()
        {
            // With no EventManager instance there is nothing to unsubscribe from.
            if (SceneSingleton<EventManager>.Instance == null) return;

            SceneSingleton<EventManager>.Instance.StopListening("ExitGame", quitGame);
        }

        public override void update()
        {
            // The delayed events must go before the update
            updateDelayedEvents();
            // All these new states that are transited, execute the update of the state
            base.update();
        }

        //--------------------------------------------------------------//
        //									FENVERIX 2.0						//
        //--------------------------------------------------------------//

        public void startCoroutine(State _oState, IEnumerator _o)
        {
            // We change the coroutine for other one
            m_dCoroutines[_oState] = StartCoroutine(_o);
        }

        public void checkCoroutine(State _oState)
        {
            // A missing or null entry does nothing, and the key is removed only after the
            // coroutine is stopped.
            if (m_dCoroutines.ContainsKey(_oState) == true &&
                m_dCoroutines[_oState] != null)
            {
                StopCoroutine(m_dCoroutines[_oState]);
                m_dCoroutines.Remove(_oState);
            }
        }

        void updateDelayedEvents()
        {
            for (int i = 0; i < m_aoDelayedEvents.Count; i++)
            {
                // Destroyed events are dropped without playing. The --i keeps the index on the
                // element that slid into this slot.
                if (m_aoDelayedEvents[i].m_oEvent.isNullOrDestroyed())
                {
                    m_aoDelayedEvents.Remove(m_aoDelayedEvents[i]);
                    --i;
                    continue;
                }

                // Time.deltaTime is scaled, so delays pause while freezeGame holds timeScale at 0.
                // For example, a 0.5 s delay that spans a 0.2 s freeze plays about 0.7 s of real
                // time later.
                m_aoDelayedEvents[i].m_fDelay -= Time.deltaTime;
                if (m_aoDelayedEvents[i].m_fDelay <= 0)
                {
                    var oEvent = m_aoDelayedEvents[i].m_oEvent;
                    // The entry is removed before play. Entries that play adds are appended and
                    // reached later in this same loop, so they already lose this frame's
                    // deltaTime.
                    m_aoDelayedEvents.RemoveAt(i);
                    --i;

                    oEvent.play();
                }
            }
        }

        /// <summary>
        /// FENVERIXUtils.playEvent calls this when an event has a positive m_fTime. The same event
        /// can be queued more than once.
        /// </summary>
        public void addDelayedEvent(TimedEvent _oEvent, float _fDelay)
        {
            DelayedEvent oEvent = new DelayedEvent();
            oEvent.m_oEvent             = _oEvent;
            oEvent.m_fDelay             = _fDelay;
            
            m_aoDelayedEvents.Add(oEvent);
        }

        public void removeDelayedEvent(TimedEvent _oEvent)
        {
            // Only the first matching entry is removed, whereas cancelEvents removes all of them.
            DelayedEvent oDelayedEvent = null;
            foreach (var oEvent in m_aoDelayedEvents)
            {
                if (oEvent.m_oEvent == _oEvent)
                {
                    oDelayedEvent = oEvent;
                    break;
                }
            }

            if (oDelayedEvent != null)
            {
                m_aoDelayedEvents.Remove(oDelayedEvent);
            }
        }
        
        public void linkSceneStates()
        {
            // Only the first object tagged statesContainer is used, and with none found nothing is
            // linked.
            GameObject[] aoContainers = GameObject.FindGameObjectsWithTag("statesContainer");
            if (aoContainers.isNullOrEmpty() == false)
            {
                // The arguments ask linkStates to enter the first linked state without forcing the
                // change.
                FENVERIXUtils.linkStates(this, aoContainers[0], true, false);
            }
        }

        public void unlinkSceneStates()
        {
            GameObject[] aoContainers = GameObject.FindGameObjectsWithTag("statesContainer");
            // A null next state makes unlinkStates fall back to the first remaining child when a
            // linked state was running.
            if (aoContainers.isNullOrEmpty() == false) FENVERIXUtils.unlinkStates(this, aoContainers[0], false, null);
        }

        //--------------------------------------------------------------//

        public void freezeGame(float _fTimeToFreeze, float _fScaleTime = 0)
        {
            // Requests made during a running freeze are ignored, so overlapping freezes neither
            // stack nor extend.
            if (m_bGameFrozen == true) return;
            StartCoroutine(freezeCoroutine(_fTimeToFreeze, _fScaleTime));
        }
        
        public IEnumerator freezeCoroutine(float _fTimeToFreeze, float _fScaleTime)
        {
            m_bGameFrozen = true;
            // The scale saved here is put back at the end, which overwrites any timeScale change
            // made by others during the freeze.
            float fOriginalScaleTime = Time.timeScale;
            Time.timeScale = _fScaleTime;

            // Waits in real time, because scaled time stands still at a timeScale of 0.
            yield return new WaitForSecondsRealtime(_fTimeToFreeze);

            Time.timeScale = fOriginalScaleTime;
            m_bGameFrozen = false;
        }

        //--------------------------------------------------------------//
        private void quitGame()
        {
            Application.Quit();
        }
    }
}
