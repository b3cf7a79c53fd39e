/*
 * Base for option selectors that step an index between 0 and m_iMaxIndexValue with left and right
 * arrows, while subclasses render the value text. setup stores the match settings and game mode
 * for subclasses. changeValue moves the index, plays a select sound on a real change and refreshes
 * the arrows and text.
 */
using RTLTMPro;
using UnityEngine;

namespace bounce
{
public abstract class SideSelectorPlus : MonoBehaviour
{
    [SerializeField] protected bool m_bEnabled;
    [SerializeField] protected bool m_bSelected;

    public Animator Animator { get { return m_oAnimator; } }
    [SerializeField] private Animator m_oAnimator;

    [SerializeField] protected GameObject m_oLeftArrow;
    [SerializeField] protected GameObject m_oRightArrow;
    [SerializeField] protected RTLTextMeshPro m_oValueText;
    protected int m_iValueIndex;
    protected int m_iMaxIndexValue;

    protected BasketMatchSettings m_oSettings;
    protected eGameMode m_eGameMode;

    public virtual void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
    {
        m_oSettings = _oSettings;
        m_eGameMode = _eGameMode;
    }


    /// <summary>
    /// Steps are clamped, not wrapped: with max 2 and index 2, next leaves 2, plays no sound and
    /// still refreshes.
    /// </summary>
    public virtual void changeValue(bool _bNextOrPrevious)
    {
        int oldIndex = m_iValueIndex;

        if (_bNextOrPrevious && m_iValueIndex < m_iMaxIndexValue)
        {
            m_iValueIndex++;
        }
        else if (!_bNextOrPrevious && m_iValueIndex > 0)
        {
            m_iValueIndex--;
        }

        if (oldIndex != m_iValueIndex)
        {
            AudioHelper.PlayUISelect();
        }

        ToggleSelectionArrows();
        setFormattedText();
    }


    public virtual void enable()
    {
        m_oAnimator.SetTrigger("Selected");
    }

    public void disable()
    {
        m_oAnimator.SetTrigger("Normal");
    }

    /// <summary>
    /// Each arrow hides at its own end of the range; both hide when the max is 0.
    /// </summary>
    protected void ToggleSelectionArrows()
    {
        if (m_oRightArrow != null)
            m_oRightArrow.SetActive(!(m_iValueIndex == m_iMaxIndexValue));
        if (m_oLeftArrow != null)
            m_oLeftArrow.SetActive(!(m_iValueIndex == 0));
    }

    protected abstract void setFormattedText();
}
}
