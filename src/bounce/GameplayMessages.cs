/*
 * Queues message states and shows them one at a time, oldest first. update enters the next state
 * only while ready and then blocks until setReady is called. isFinished needs both readiness and
 * an empty queue.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace bounce
{
    public class GameplayMessages : StateMachineSingleton<GameplayMessages>
    {
        public State m_oGenericState;

        public TMP_Text m_oGenericText;

        private bool m_bReady = true;

        private List<State> m_aoMessagesToShow = new List<State>();

        public void addMessage(State oMessage)
        {
            m_aoMessagesToShow.Add(oMessage);
        }

        public void setReady()
        {
            m_bReady = true;
        }

        public bool isFinished()
        {
            return m_bReady && m_aoMessagesToShow.Count == 0;
        }

        public override void update()
        {
            base.update();

            if (m_bReady && m_aoMessagesToShow.Count > 0)
            {
                FENVERIXUtils.changeLonelyState(m_aoMessagesToShow[0]);
                m_aoMessagesToShow.RemoveAt(0);
                m_bReady = false;
            }
        }

        public void showGenericMessage(string _sText)
        {
            // The shared text is written immediately, so a second generic message queued before
            // the first one shows replaces its text.
            m_oGenericText.text = _sText;
            addMessage(m_oGenericState);
        }
    }
}
