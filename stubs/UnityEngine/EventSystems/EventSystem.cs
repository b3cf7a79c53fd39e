// Stand-in for UnityEngine.EventSystems: the current EventSystem keeps the selected object and
// sends OnSelect to its ISelectHandler components; no input module reads devices.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public class BaseEventData { }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir = MoveDirection.None;
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    /// <summary>The base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_aoEnabled = new List<EventSystem>();
        GameObject m_oSelected;

        /// <summary>The EventSystem enabled last, or null when none is.</summary>
        public static EventSystem current { get { return s_aoEnabled.Count > 0 ? s_aoEnabled[s_aoEnabled.Count - 1] : null; } }

        public GameObject currentSelectedGameObject { get { return m_oSelected; } }

        public void SetSelectedGameObject(GameObject _oSelected)
        {
            if (_oSelected == m_oSelected) return;
            m_oSelected = _oSelected;
            if (_oSelected == null) return;
            foreach (ISelectHandler o in _oSelected.GetComponents<ISelectHandler>()) o.OnSelect(new BaseEventData());
        }

        void OnEnable() { s_aoEnabled.Add(this); }
        void OnDisable() { s_aoEnabled.Remove(this); }
    }
}
