/*
 * Deactivates its own GameObject at one chosen moment: in Start, or when OnPostRender runs after a
 * camera on this object renders, as m_disableOn selects.
 */
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class DisableMe : MonoBehaviour
    {
        public enum Option
        {
            Start,
            PostRender,
        }

        public Option m_disableOn;

        private void Start()
        {
            if (Option.Start == m_disableOn)
            {
                gameObject.SetActive(false);
            }
        }

        //called by the renderer
        public void OnPostRender()
        {
            if (m_disableOn == Option.PostRender)
            {
                gameObject.SetActive(false);
            }
        }

    }
}
