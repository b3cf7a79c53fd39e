/*
 * Lets a GameObject tree be rechecked by calling checkActivate on every VisualSelector beneath it,
 * including inactive ones.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace bounce
{
    public class VisualSelector : MonoBehaviour
    {
        public const string      VEGUTUS            = "VegutusVisual";

        public bool              m_bVegutus;

        public void checkActivate()
        {
        }

        public static void updateSelector(GameObject _oGameObject)
        {
            // Passing true includes components on inactive children, and the root's own selector
            // is included as well.
            VisualSelector[]  aoSelectors     =_oGameObject.GetComponentsInChildren<VisualSelector>(true);
            foreach (VisualSelector oSelector in aoSelectors)
            {
                oSelector.checkActivate();
            }
        }
    }
}
