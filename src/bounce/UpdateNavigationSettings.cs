using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    /// <summary>
    /// Links the interactable selectables below it in a vertical list, in hierarchy order, so
    /// up and down skip the ones that cannot be used.
    /// </summary>
    public class UpdateNavigationSettings : MonoBehaviour
    {
        public void updateNavigation()
        {
            var aoSelectables = new List<Selectable>();
            foreach (Selectable o in GetComponentsInChildren<Selectable>()) if (o.interactable) aoSelectables.Add(o);
            for (int i = 0; i < aoSelectables.Count; i++)
            {
                Navigation oNavigation = aoSelectables[i].navigation;
                oNavigation.selectOnUp = i > 0 ? aoSelectables[i - 1] : null;
                oNavigation.selectOnDown = i < aoSelectables.Count - 1 ? aoSelectables[i + 1] : null;
                aoSelectables[i].navigation = oNavigation;
            }
        }
    }
}
