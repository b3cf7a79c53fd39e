/*
 * Runs a yes/no confirmation for deleting one data slot. SetOnDeleteActions shows the object,
 * stores the slot index and adds the caller's callbacks. Yes, No or the cancel action then fire
 * those callbacks and hide the object again. Yes fires before-delete, deleted(index), after(true)
 * and completed, in that order. No and cancel fire only after(true). Hiding clears every callback,
 * so each opening starts from an empty set.
 */
namespace bounce
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Sirenix.OdinInspector;
    using Rewired;

    public class DataSlotDeleterUI : MonoBehaviour
    {
        [SerializeField] private Button m_oYesButton = null;
        [SerializeField] private Button m_oNoButton = null;

        private Action<int> m_aOnSlotDeleted;
        private Action m_aOnBeforeSlotDelete;
        private Action<Boolean> m_aOnAfterSlotDelete;
        private Action m_aOnSlotDeleteCompleted;

        private MenuNavigation.Button m_iNavigationButtonsBeforeSettings;

        private int m_iSlotToDelete;

        private void OnEnable()
        {
            m_oNoButton.Select();
            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Apply);
        }

        public void SetOnDeleteActions
            (int                iSlotToDelete,
             Action<int>        OnSlotDeleted = null,
             Action             OnBeforeSlotDelete = null,
             Action<Boolean>    OnAfterSlotDelete = null,
             Action             OnSlotDeleteCompleted = null)
        {
            // Activating the object first triggers OnEnable, so focus on No and the Back/Apply
            // hints are set before the callbacks are stored.
            gameObject.SetActive(true);

            m_iSlotToDelete = iSlotToDelete;

            // Callbacks are added with +=, so a second call before the dialog closes stacks both
            // sets; null arguments add nothing.
            m_aOnSlotDeleted += OnSlotDeleted;
            m_aOnBeforeSlotDelete += OnBeforeSlotDelete;
            m_aOnAfterSlotDelete += OnAfterSlotDelete;
            m_aOnSlotDeleteCompleted += OnSlotDeleteCompleted;
        }

        private void Update()
        {
            // The cancel action behaves exactly like the No button.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
            {
                m_aOnAfterSlotDelete?.Invoke(true);
                DeactivateSlotDeleter();
            }
        }

        public void OnYesButton()
        {
            m_aOnBeforeSlotDelete?.Invoke();
            m_aOnSlotDeleted?.Invoke(m_iSlotToDelete);
            m_aOnAfterSlotDelete?.Invoke(true);
            m_aOnSlotDeleteCompleted?.Invoke();
            DeactivateSlotDeleter();
        }

        public void OnNoButton()
        {
            m_aOnAfterSlotDelete?.Invoke(true);
            DeactivateSlotDeleter();
        }

        private void DeactivateSlotDeleter()
        {
            m_aOnSlotDeleted = null;
            m_aOnBeforeSlotDelete = null;
            m_aOnAfterSlotDelete = null;
            m_aOnSlotDeleteCompleted = null;

            gameObject.SetActive(false);
        }
    }
}
