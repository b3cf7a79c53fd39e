/*
 * Drives gamepad and keyboard selection for one menu canvas, keeping focus on a usable item and
 * playing click and move sounds. Every enabled canvas sits in a shared static list, and only its
 * last entry acts in Update. Pop-ups stay last, because a canvas enabled while a pop-up is on top
 * goes just below it. On its first Update as top canvas, it picks what to highlight from the last
 * pressed button, the last selected object or a first item. Later frames restore a lost or
 * unusable selection and play a move sound when the player changes selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace bounce
{
public class MenuCanvas : MonoBehaviour
{
    /// <summary>
    /// Stack of enabled canvases, shared by all instances; OnEnable adds, OnDisable removes, and
    /// Update acts only for the last entry.
    /// </summary>
    private static List<MenuCanvas> m_saoLastActivatedMenuCanvas = new List<MenuCanvas>();
    public bool m_playSounds = true;
    public bool m_bPlayClickSound = true;
    
    /// <summary>
    /// Looks up the Animator on each access; null when the object has none.
    /// </summary>
    public Animator m_oAnimator
    {
        get { return GetComponent<Animator>(); }
    }
    public Selectable firstItem;
    public bool m_alwaysHightlightFirstItem;
    public bool m_bSkipHighlightOnEnter;
    public bool m_isPopUp;

    [EnumFlags] public MenuNavigation.Button m_iNavigationButtons;

    private Selectable m_oLastPressedItem;
    private GameObject m_oLastSelected;
    private Selectable m_oFirstItemUsed;

    private bool m_bJustEnabled;

    private void Awake()
    {
        //Add onClick SFX
        Button[] tempButtons = transform.GetComponentsInChildren<Button>();
        foreach (Button tempButton in tempButtons)
        {
            // Each listener captures its own button through this local copy, so a click reports
            // the button that was clicked.
            Button b = tempButton;
            tempButton.onClick.AddListener(delegate () { OnButtonClick(b); });
        }
    }

    private void OnButtonClick(Button b)
    {
        // Clicks made while the canvas's animation runs are neither recorded nor sounded.
        if(isAnimationPlaying())
        {
            return;
        }

        if(b.interactable)
        {
            m_oLastPressedItem = b;
            if(m_playSounds && m_bPlayClickSound)
            {
                AudioHelper.PlayUISelect();
            } 
        }
    }

    /// <summary>
    /// Finds a fallback item among enabled selectables on active children. The first interactable
    /// one wins; otherwise it takes the last enabled but non-interactable one seen, else the first
    /// found, else null.
    /// </summary>
    private void AssignFirstItem()
    {
        m_oFirstItemUsed = null;

        Selectable[] selectables = transform.GetComponentsInChildren<Selectable>(false); //all the selectable children
        Selectable selectedInactive = null;
        for (int i = 0; i < selectables.Length; i++)
        {
            if (selectables[i].enabled) //first active and interactable option
            {
                if (selectables[i].GetComponent<Selectable>() != null && selectables[i].GetComponent<Selectable>().interactable)
                {
                    m_oFirstItemUsed = selectables[i];
                    break; //break if found
                }
                else
                {
                    selectedInactive = selectables[i]; //save the last inactive one in case none found
                }
            }
        }

        if (m_oFirstItemUsed == null) //choose first inactive or none in case none found
            m_oFirstItemUsed = selectedInactive != null ? selectedInactive : selectables != null && selectables.Length > 0 ? selectables[0] : null;
    }

    public void OnEnable()
    {        
        if(SceneSingleton<MenuNavigation>.Instance != null)
        {
            if(m_iNavigationButtons != MenuNavigation.Button.None)
            {
                SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtons);
            }
        }

        m_bJustEnabled = true;
        m_oFirstItemUsed = firstItem;

        // If a pop-up is on top, this canvas goes just below it so the pop-up keeps focus; e.g.
        // list [A, P] with P a pop-up becomes [A, this, P].
        if (m_saoLastActivatedMenuCanvas.Count > 0 && m_saoLastActivatedMenuCanvas[m_saoLastActivatedMenuCanvas.Count - 1].m_isPopUp)
        {
            m_saoLastActivatedMenuCanvas.Insert(m_saoLastActivatedMenuCanvas.Count - 1, this);
        }
        else
        {
            m_saoLastActivatedMenuCanvas.Add(this);
        }
    }

    public void OnDisable()
    {
        m_saoLastActivatedMenuCanvas.Remove(this);
    }

    private void Update()
    {
        // The list can't be empty here, since this canvas was added in OnEnable and is only
        // removed in OnDisable.
        if (m_saoLastActivatedMenuCanvas[m_saoLastActivatedMenuCanvas.Count - 1] != this) //ignore this menu if it is not the last one
            return;

        if(m_bJustEnabled) //IF FIRST TIME ENABLED
        {
            m_bJustEnabled = false;

            if (SceneSingleton<MenuNavigation>.Instance != null)
            {
                if (m_iNavigationButtons != MenuNavigation.Button.None)
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtons);
                }
            }

            // A missing or no longer usable first item is replaced by a search of the children.
            if (m_oFirstItemUsed == null || !IsInteractable(m_oFirstItemUsed.gameObject))
                AssignFirstItem();

            // Priority when highlighting on entry is the last pressed button, then the last
            // selection, then the first item; m_alwaysHightlightFirstItem skips straight to the
            // first item.
            if (!m_bSkipHighlightOnEnter)
            {
                EventSystem.current.SetSelectedGameObject(null); //reset
                if(!m_alwaysHightlightFirstItem && m_oLastPressedItem != null) //highlight first item if needed
                {
                    EventSystem.current.SetSelectedGameObject(m_oLastPressedItem.gameObject);
                    m_oLastPressedItem = null;
                }
                else if (!m_alwaysHightlightFirstItem && m_oLastSelected != null) //highlight first item if needed
                {
                    EventSystem.current.SetSelectedGameObject(m_oLastSelected.gameObject);
                }
                else if(m_oFirstItemUsed != null)
                {
                    EventSystem.current.SetSelectedGameObject(m_oFirstItemUsed.gameObject);
                    m_oLastPressedItem = null;
                    m_oLastSelected = m_oFirstItemUsed.gameObject;
                }
            }
        }


        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected != null && !selected.transform.IsChildOf(transform)) //current selected object no longer in table
            selected = null;

        if (!m_bSkipHighlightOnEnter)
        {
            if (selected == null || !IsInteractable(selected)) //restore the last selected    
            {
                if (m_oLastSelected != null && IsInteractable(m_oLastSelected))
                    EventSystem.current.SetSelectedGameObject(m_oLastSelected);                       
                else if (m_oLastPressedItem != null && IsInteractable(m_oLastPressedItem.gameObject))
                    EventSystem.current.SetSelectedGameObject(m_oLastPressedItem.gameObject);
                else if ((m_oFirstItemUsed != null && IsInteractable(m_oFirstItemUsed.gameObject)))                    
                    EventSystem.current.SetSelectedGameObject(m_oFirstItemUsed.gameObject);
                else
                {
                    AssignFirstItem();
                    if (m_oFirstItemUsed != null)
                        EventSystem.current.SetSelectedGameObject(m_oFirstItemUsed.gameObject);
                }
                // Returning here skips the move sound, since the canvas made this change and not
                // the player.
                return;
            }
        }

        // When the player changes selection, the move sound is skipped if there was no earlier
        // selection, so the first highlight is silent.
        if (m_oLastSelected != selected)
        {
            if (m_oLastSelected != null && m_playSounds)
            {
                AudioHelper.PlayUIMove();
            }

            m_oLastSelected = selected;
        }
    }

    /// <summary>
    /// Makes the given button the one restored on re-entry and after selection loss; a null button
    /// throws when its gameObject is read.
    /// </summary>
    public void SetLastSelected(Button _oButton)
    {
        m_oLastPressedItem = _oButton;
        m_oLastSelected = _oButton.gameObject;
    }

    /// <summary>
    /// Usable means active in the hierarchy with an enabled, interactable Selectable; null returns
    /// false.
    /// </summary>
    public bool IsInteractable(GameObject go)
    {
        return (go != null && go.activeInHierarchy && go.GetComponent<Selectable>() != null && go.GetComponent<Selectable>().enabled && go.GetComponent<Selectable>().interactable);
    }

    public GameObject GetLastSelected()
    {
        return m_oLastSelected;
    }

    public void ResetCanvas()
    {
        m_oLastSelected = null;
        m_oLastPressedItem = null;
    }

    /// <summary>
    /// Reads layer 0 only. A normalized time below 1 means the current state hasn't finished one
    /// pass, and a looping state keeps counting past 1.
    /// </summary>
    public bool isAnimationPlaying()
    {
        if(m_oAnimator == null)
        {
            return false;
        }

        return m_oAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
    }
}
}
