/*
 * Stamina bar for human players only: showStamina reveals it, fadeOut schedules hiding, update
 * applies both the human check and the scheduled time, and setValue maps stamina to radial fill
 * and colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class StaminaBarUI : BarUI
    {
        [SerializeField]
        private float m_fTimeToHideBar = 2.5f;

        [SerializeField]
        private Image m_oBarImage;
        [SerializeField]
        private Color m_oBigColor;
        [SerializeField]
        private Color m_oSmallColor;

        [SerializeField]
        private float m_fStartRadialAmount = 0.6f;
        [SerializeField]
        private float m_fEndRadialAmount = 0.9f;

        /// <summary>
        /// float.MaxValue means no hide is scheduled; every setVisibility call resets to it.
        /// </summary>
        private float m_fTimeHide = float.MaxValue;

        public void setup(PlayerEntity _oPlayer)
        {
            m_oPlayer = _oPlayer;

            setVisibility(false);
        }

        public void setVisibility(bool _bValue)
        {
            gameObject.SetActive(_bValue);
            setShowing(_bValue);
            m_fTimeHide = float.MaxValue;
        }

        public void showStamina()
        {
            if (m_oPlayer.isHuman())
            {
                if (!m_bShowing)
                {
                    setVisibility(true);
                }
            }
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides BarUI.update and runs only when
        /// called through a StaminaBarUI reference.
        /// </summary>
        new public void update()
        {
            base.update();

            if (!m_oPlayer.isHuman())
            {
                if (m_bShowing)
                    setVisibility(false);
            }

            if (m_bShowing && Time.time >= m_fTimeHide)
            {
                setVisibility(false);
            }
        }

        public override void setValue(float _fValue)
        {
            m_oBarImage.color = _fValue >= 0.75f ? m_oSmallColor : m_oBigColor;
            // Fill grows as the value drops: with defaults 0.6 and 0.9, value 1 gives 0.6, 0.5
            // gives 0.75 and 0 gives 0.9.
            m_oBarImage.fillAmount = m_fStartRadialAmount + (1f - _fValue) * (m_fEndRadialAmount - m_fStartRadialAmount);
        }

        public void fadeOut()
        {
            // Min keeps an earlier deadline: a hide due at 10 stays at 10 when called at time 9
            // with the default 2.5.
            m_fTimeHide = Mathf.Min(Time.time + m_fTimeToHideBar, m_fTimeHide);
        }

        /// <summary>
        /// Empty override, so the base position update does nothing for this bar.
        /// </summary>
        override protected void updatePosition()
        {
        }
    }
}
