using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    // This component makes it possible to select a zone from the formation “ball” (which is used to visualize the current zone being edited). This is
    // necessary when zone edit mode is activated.
    public class FormationCourt : MonoBehaviour
    {
        [HideInInspector]
        public FormationEditor m_oFormationEditor;

        private void OnMouseOver()
        {
            // Right mouse button only; the editor reference is set from elsewhere and may still be
            // unset, so the null check avoids a throw before it is assigned.
            if (Input.GetMouseButtonDown(1)
                && null != m_oFormationEditor)
            {
                // ScreenToWorldPoint with the raw mouse position keeps z at the camera's near
                // distance, so the selection relies on x and z of that point.
                m_oFormationEditor.selectZoneAtPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            }
        }
    }
}
