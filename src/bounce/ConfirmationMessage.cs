/*
 * A queued modal message box with Yes/No, Ok or Save/Ignore/Cancel buttons. AddMessage shows a
 * message at once when the screen is hidden, and otherwise queues it. The button handlers record
 * the answer and schedule the hide for a later frame. HideNow then runs the message's action and
 * shows the next queued message. Callers read GetResult, GetSave and GetCancel inside that action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using RTLTMPro;

namespace bounce {
	public class ConfirmationMessage : SceneSingleton<ConfirmationMessage> {
		public enum ConfirmationButtons
		{
			YesNo,
			Ok,
			SaveIgnoreCancel,
			None,
		};

		[SerializeField] private GameObject m_screen;
		[SerializeField] private RTLTextMeshPro m_message;
		[SerializeField] private GameObject m_buttonsYesNo;
		[SerializeField] private GameObject m_buttonsOk;
		[SerializeField] private GameObject m_buttonsSaveIgnoreCancel;

		private UnityEvent m_event = new UnityEvent();
		/// <summary>
		/// Hide countdown, where -1 means idle. Hide sets 1. The next Update lowers it to 0 and
		/// returns, and the Update after that calls HideNow, then sets -1 and lowers it to -2,
		/// which also counts as idle.
		/// </summary>
		private int m_iHideCowntDown = -1;

		private bool m_result = false;
		private bool m_canceled = false;
		private bool m_save = false;

		private List<MessageToShow> m_messages = new List<MessageToShow>();

		private ConfirmationButtons m_lastMessageMode = ConfirmationButtons.None;

		public void AddMessage(string message, ConfirmationButtons mode)
		{
			AddMessage(message, null, mode);
		}

		public void AddMessage (string message, UnityAction action)
		{
			AddMessage( message, action, ConfirmationButtons.YesNo );
		}

		public void AddMessage (string message, UnityAction action = null, ConfirmationButtons mode = ConfirmationButtons.YesNo)
		{
			// IsFinished is true while the screen is inactive, so a message added while another is
			// showing waits in the queue.
			if (IsFinished ()) {
				ShowMessage(new MessageToShow(message, action, mode));
			} else {
				m_messages.Add( new MessageToShow(message, action, mode) );
			}
		}

		private void ShowMessage(MessageToShow _oMessage) {
			if (_oMessage.m_action != null) {
				// The action joins the shared event and runs only after the buttons hide.
				m_event.AddListener (_oMessage.m_action);
			}
			
			m_buttonsYesNo.SetActive( _oMessage.m_mode == ConfirmationButtons.YesNo );
			m_buttonsOk.SetActive( _oMessage.m_mode == ConfirmationButtons.Ok );

			if (m_buttonsSaveIgnoreCancel != null)
				m_buttonsSaveIgnoreCancel.SetActive( _oMessage.m_mode == ConfirmationButtons.SaveIgnoreCancel );
			
			m_screen.SetActive (true);
			m_message.text = _oMessage.m_message;

			m_lastMessageMode = _oMessage.m_mode;
		}

		private void Hide() {
			//hide next frame to let OdinSerializer closes before hiding it
			m_iHideCowntDown = 1;
		}

		private void HideNow()
		{
			// While messages are queued the screen stays active, and the next message replaces the
			// current one in place.
			if (m_messages.Count == 0)
			{
				m_screen.SetActive (false);
			}

			// A fresh event is swapped in before the old one is invoked. An action that queues a
			// new message then adds its listener to the new event, not to the one being cleared.
			UnityEvent oEvent = m_event;
			m_event = new UnityEvent();
			oEvent.Invoke();
			oEvent.RemoveAllListeners ();

			CheckMoreMessages ();
		}

		public bool IsFinished() {
			return !m_screen.activeSelf;
		}

		//buttons
		public void Accept()
		{
			m_result = true;
			Hide ();
		}
		
		public void Cancel()
		{
			m_result = false;
			m_save = false;
			m_canceled = true;
			Hide ();
		}

		public void Save() {
			m_save = true;
			m_canceled = false;
			Hide();
		}

		public void Ignore() {
			m_save = false;
			m_canceled = false;
			Hide();
		}

		//getters
		public bool GetResult() {
			return m_result;
		}

		public bool GetSave() {
			return m_save;
		}

		public bool GetCancel() {
			return m_canceled;
		}

		public void Update ()
		{
			//hide next frame to let OdinSerializer closes before hiding it
			if (m_iHideCowntDown >= 0)
			{
				if (m_iHideCowntDown == 0)
				{
					m_iHideCowntDown = -1;
					HideNow();
				}
				m_iHideCowntDown--;

				return;
			}

			// UI cancel counts as Cancel only for YesNo messages. Ok and Save/Ignore/Cancel
			// messages ignore it.
			if (!IsFinished ()) {
				if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown(RewiredConsts.Action.UICancel))
				{
					//exclude required consents
					if( m_lastMessageMode == ConfirmationButtons.YesNo )
					{
						Cancel();
					}
				}
			} else {
				// While the screen is hidden, shows any message still in the queue.
				CheckMoreMessages ();
			}
		}

		public void CheckMoreMessages ()
		{
			if (m_messages.Count > 0) {
				// Messages are shown in the order they were queued, then removed from the front.
				ShowMessage(m_messages[0]);
				m_messages.RemoveAt (0);
			}
		}

		private struct MessageToShow
		{
			public string m_message;
			public UnityAction m_action;
			public ConfirmationButtons m_mode;
			
			public MessageToShow (string message, UnityAction action, ConfirmationButtons mode)
			{
				m_message = message;
				m_action = action;
				m_mode = mode;
			}
		}
	}
}
