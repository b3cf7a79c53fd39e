/*
 * Forwards Unity's select event to the optional m_OnSelect callback, passing this component; with
 * no callback set, selection does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace bounce
{
    public class UISelectable : MonoBehaviour, ISelectHandler, ISelectEventHandler
    {
        public Action<ISelectEventHandler> m_OnSelect { get; set; }

        public void OnSelect(BaseEventData eventData)
        {
            m_OnSelect?.Invoke(this);
        }
    }
}
