/*
 * Base class for a bar widget that follows a player, with animated events for showing, fading out
 * and cancelling. Subclasses supply the value display and the positioning. setShowing(true) resets
 * the fade flag and plays the show events. After that, fadeOut plays its events at most once, and
 * cancel plays its events at any time while showing. Setting showing to false only clears the flag
 * and plays no events.
 */
using UnityEngine;

namespace bounce
{
    abstract public class BarUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject  m_oEventsShow;
        [SerializeField]
        private GameObject  m_oEventsFadeOut;
        [SerializeField]
        private GameObject  m_oEventsCancel;

        /// <summary>
        /// The player set through setPlayer, available to subclasses for positioning.
        /// </summary>
        protected PlayerEntity  m_oPlayer;

        protected bool          m_bShowing;
        /// <summary>
        /// Set by the first fadeOut while showing and cleared only by setShowing(true), so repeated
        /// fadeOut calls do not replay the fade.
        /// </summary>
        protected bool          m_bFadingOut;

        public void setPlayer(PlayerEntity _oPlayer)
        {
            m_oPlayer           = _oPlayer;
        }

        public abstract void    setValue(float _fValue);

        protected abstract void updatePosition();

        public void fadeOut()
        {
            if (m_bShowing && !m_bFadingOut)
            {
                FENVERIXUtils.playEvents(m_oEventsFadeOut, false);
                m_bFadingOut    = true;
            }
        }

        public void cancel()
        {
            if (m_bShowing)
            {
                FENVERIXUtils.playEvents(m_oEventsCancel, false);
            }
        }

        /// <summary>
        /// Lowercase name, so Unity does not call this on its own. Position updates happen only
        /// while the bar is showing.
        /// </summary>
        public void update()
        {
            if (m_bShowing)
            {
                updatePosition();
            }
        }

        public void setShowing(bool _bValue)
        {
            m_bShowing          = _bValue;
            if (_bValue)
            {
                m_bFadingOut    = false;
                FENVERIXUtils.playEvents(m_oEventsShow, false);
            }
        }
    }
}
