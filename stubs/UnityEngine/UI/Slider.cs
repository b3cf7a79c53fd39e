// Stand-in for UnityEngine.UI.Slider: a value kept within [minValue, maxValue], rounded when
// wholeNumbers is set; a change calls onValueChanged. Moving left or right steps the value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_fMinValue = 0f;
        [SerializeField] float m_fMaxValue = 1f;
        [SerializeField] bool m_bWholeNumbers;
        [SerializeField] float m_fValue;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return m_fMinValue; } set { m_fMinValue = value; set(m_fValue); } }
        public float maxValue { get { return m_fMaxValue; } set { m_fMaxValue = value; set(m_fValue); } }
        public bool wholeNumbers { get { return m_bWholeNumbers; } set { m_bWholeNumbers = value; set(m_fValue); } }
        public float value { get { return m_fValue; } set { set(value); } }

        void set(float _fValue)
        {
            float fValue = Mathf.Clamp(_fValue, m_fMinValue, m_fMaxValue);
            if (m_bWholeNumbers) fValue = (float)Math.Round(fValue);
            if (fValue == m_fValue) return;
            m_fValue = fValue;
            onValueChanged.Invoke(fValue);
        }

        /// <summary>Left and right step the value (by 1 with whole numbers, else a tenth of the
        /// range); up and down move the selection.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            float fStep = m_bWholeNumbers ? 1f : (m_fMaxValue - m_fMinValue) * 0.1f;
            if (!IsActive() || !IsInteractable()) base.OnMove(eventData);
            else if (eventData.moveDir == MoveDirection.Left) value -= fStep;
            else if (eventData.moveDir == MoveDirection.Right) value += fStep;
            else base.OnMove(eventData);
        }
    }
}
