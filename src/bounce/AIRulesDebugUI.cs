/*
 * Draws a fixed 100 by 90 box labelled "Rules Debug" at screen position (10, 10) on each GUI pass,
 * with nothing inside it.
 */
using UnityEngine;

namespace bounce
{
    public class AIRulesDebugUI : MonoBehaviour
    {
        private void OnGUI()
        {
            GUI.Box(new Rect(10,10,100,90), "Rules Debug");
        }
    }


}
