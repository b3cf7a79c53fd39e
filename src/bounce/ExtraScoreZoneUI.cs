/*
 * Controls the on-screen marker for one extra score zone. It shows the marker at a local position
 * with the OutStance animation, hides it, sets its bonus text and scale, and plays In or Out as a
 * carrier enters or leaves.
 */
using TMPro;
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class ExtraScoreZoneUI : MonoBehaviour
    {
        //------------------------------------------------------------------------------------------------------------//
        // METHODS																									  //
        //------------------------------------------------------------------------------------------------------------//
        
        public void hideExtraScoreZone()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Turning the object back on restarts the marker from the OutStance state.
        /// </summary>
        public void showExtraScoreZone(Vector2 _v2Position)
        {
            this.gameObject.SetActive(true);
            // Assigning a Vector2 to localPosition sets z to 0.
            this.transform.localPosition = _v2Position;
            Utils.play(this.m_oAnimator, "OutStance");
        }
        
        public void setExtraScoreZoneBonus(string _sBonus)
        {
            this.m_oBonus.text = _sBonus;
        }

        public void setExtraScoreZoneScale(float _fScale)
        {
            // The scale goes on the separate m_oScaler transform, equal on all three axes, so the
            // root transform carries only the position.
            this.m_oScaler.localScale = Vector3.one * _fScale;
        }

        public void playerEnter()
        {
            Utils.play(this.m_oAnimator, "In");
        }

        public void playerExit()
        {
            Utils.play(this.m_oAnimator, "Out");
        }

        //------------------------------------------------------------------------------------------------------------//
        // ATTRIBUTES																								  //
        //------------------------------------------------------------------------------------------------------------//

        [SerializeField] private TMP_Text m_oBonus = null;
        [SerializeField] private Transform m_oScaler = null;
        [SerializeField] private Animator m_oAnimator;
    }
}
