/*
 * Keyboard remapping screen for the Rewired player "Keyboard1", built on Rewired's InputMapper.
 * Three parallel static tables give the Rewired action, the localized prompt key and the axis pole
 * for each step. Submit starts a pass through every step in order. StartRemapping points the
 * mapper at the step's current binding, and OnInputMapped records each new distinct key in the
 * save and advances. While remapping, update calls StartRemapping again whenever the mapper is not
 * listening. After the last step the overlay closes and the key labels refresh. ApplySavedInputs
 * replays saved keys onto the map without this UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;
using Rewired;

namespace bounce
{
	public class RemapKeyboardBehavior : Behavior
	{
		[SerializeField]
		private RTLTextMeshPro[] m_inputTexts;

		[SerializeField]
		private GameObject m_remappingScreen;

		[SerializeField]
		private RTLTextMeshPro m_remappingText;

		[SerializeField]
		private Button m_oButton;

        /// <summary>
        /// Index i of m_inputs, m_inputNames and m_inputAxis describes one remapping step, so all
        /// three must keep the same length and order. Up and down share "left vertical" and differ
        /// only by pole, as do left and right.
        /// </summary>
        static public string[] m_inputs = new string[]
		{
			"left vertical",
			"left vertical",
			"left horizontal",
			"left horizontal",
			"action1",
			"action2",
			"action3",
			"action4",
			"sprint",
			"change"
		};

		static public string[] m_inputNames = new string[]
		{
			"remapUp",
			"remapDown",
			"remapLeft",
			"remapRight",
			"padPass",
			"remapShoot",
			"remapLob",
			"padThrough",
			"padSprint",
			"padChangePlayer"
		};

		static public AxisRange[] m_inputAxis = new AxisRange[]
		{
			AxisRange.Positive,
			AxisRange.Negative,
			AxisRange.Negative,
			AxisRange.Positive,
			AxisRange.Positive,
			AxisRange.Positive,
			AxisRange.Positive,
			AxisRange.Positive,
			AxisRange.Positive,
			AxisRange.Positive
		};

		public static Player player
		{
			get
			{
				return ReInput.players.GetPlayer("Keyboard1");
			}
		}
		public static Controller controller
		{
			get
			{
				return player.controllers.GetController(ControllerType.Keyboard, 0);
			}
		}

		/// <summary>
		/// Returns null when the keyboard controller is missing; otherwise returns the map for the
		/// given category and the "Default" layout.
		/// </summary>
		public static ControllerMap GetControllerMap(string category = "Default")
		{
			if(controller == null)
			{
				return null;
			}
            return player.controllers.maps.GetMap(controller.type, controller.id, category, "Default");
        }

		/// <summary>
		/// Binds each key set in the save to its control, replacing the control's binding of the
		/// same pole, as a remapping pass does.
		/// </summary>
		public static void ApplySavedInputs()
		{
			List<KeyCode> aeKeys = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aeInputs;
			ControllerMap oMap = GetControllerMap();
			// Saved index i is matched to m_inputs[i] and m_inputAxis[i], so the saved list must
			// follow the same step order.
			for (int i = 0; i < aeKeys.Count; i++)
			{
				// A None entry leaves that control's current binding unchanged.
				if (aeKeys[i] == KeyCode.None) continue;
				Pole ePole = m_inputAxis[i] == AxisRange.Positive ? Pole.Positive : Pole.Negative;
				// Finds the existing binding of this action with the same pole. Without one, the
				// id passed is −1, which makes Rewired create a new element map instead of
				// replacing one.
				ActionElementMap oOld = oMap.GetElementMapsWithAction(m_inputs[i]).FirstOrDefault(aem => aem.axisContribution == ePole);
				oMap.ReplaceOrCreateElementMap(new ElementAssignment(aeKeys[i], ModifierKeyFlags.None, ReInput.mapping.GetAction(m_inputs[i]).id, ePole, oOld == null ? -1 : oOld.id));
			}
		}

		/// <summary>
		/// True while a remapping pass is running; m_remappingIndex is the current step within that
		/// pass.
		/// </summary>
		private bool m_remapping;
		private int m_remappingIndex;

		/// <summary>
		/// Keys already taken during the current pass; a key pressed again is not saved and does
		/// not advance the step.
		/// </summary>
		private List<KeyCode> m_keys = new List<KeyCode>();

		private InputMapper inputMapper = new InputMapper();

		public override void activate()
		{
			base.activate();

			UpdateTexts();

			// Mouse axis movement is ignored so that only key presses are captured, and conflict
			// checking is off.
			inputMapper.options.ignoreMouseXAxis = true;
			inputMapper.options.ignoreMouseYAxis = true;
			inputMapper.options.checkForConflicts = false;

			// The handler is attached on each activate and removed in deactivate, so events are
			// not handled twice.
			inputMapper.InputMappedEvent += OnInputMapped;
		}

		private void UpdateTexts()
		{
			for(int i = 0; i < m_inputTexts.Length; i++)
			{
                // If several bindings match the step's pole, the label shows the last one found.
                foreach (ActionElementMap aem in GetControllerMap().GetElementMapsWithAction(m_inputs[i]))
                {
                    if ((aem.axisContribution == Pole.Positive && m_inputAxis[i] == AxisRange.Positive) || (aem.axisContribution == Pole.Negative && m_inputAxis[i] == AxisRange.Negative))
					{
						m_inputTexts[i].text = aem.elementIdentifierName;
					}
                }
            }
		}

		public override void update()
		{
			base.update();

			// The menu button stays disabled during a pass, so it cannot be pressed to start a
			// second one.
			m_oButton.interactable = !m_remapping;

			if (m_remapping)
			{
				SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.NONE);

                // The mapper stops listening after each mapping, so this restarts it for the step
                // now held in m_remappingIndex.
                if (inputMapper.status != InputMapper.Status.Listening)
                {
                    StartRemapping();
				}
			}
			else
			{
				SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectWithA);

                if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
                {
                    m_oState.BackToPreviousState();
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit"))
                {
                    // Clears the keys from the previous pass so that every key is available again.
                    m_keys.Clear();
                    ShowRemapping(true);
                    StartRemapping();
				}
			}
		}

		private void ShowRemapping(bool value)
		{
			m_remapping = value;
			m_remappingIndex = 0;
			m_remappingScreen.SetActive(value);
		}

		private void StartRemapping()
		{
			m_remappingText.text = Localization.getTranslation("menus_ui", m_inputNames[m_remappingIndex]);

			ActionElementMap oldActionElementMap = null;
			// The first binding with the matching pole becomes the one the mapper replaces; null
			// makes the mapper add a new binding.
			foreach(ActionElementMap aem in GetControllerMap().GetElementMapsWithAction(m_inputs[m_remappingIndex]))
			{
				if((aem.axisContribution == Pole.Positive && m_inputAxis[m_remappingIndex] == AxisRange.Positive) || (aem.axisContribution == Pole.Negative && m_inputAxis[m_remappingIndex] == AxisRange.Negative))
				{
					oldActionElementMap = aem;
					break;
				}
			}

			var context = new InputMapper.Context()
			{
                actionId = ReInput.mapping.GetAction(m_inputs[m_remappingIndex]).id,
                controllerMap = GetControllerMap(),
				actionRange = m_inputAxis[m_remappingIndex],
				actionElementMapToReplace = oldActionElementMap
			};

            inputMapper.Start(context);
		}

		public void OnInputMapped(InputMapper.InputMappedEventData data)
		{
			if(!m_keys.Contains(data.actionElementMap.keyCode))
			{
				m_keys.Add(data.actionElementMap.keyCode);
				SceneSingleton<SaveManager>.Instance.m_oSaveData.SetInput(m_remappingIndex, data.actionElementMap.keyCode);
				m_remappingIndex++;
				// After the tenth distinct key the pass ends and the labels show the new bindings.
				if(m_remappingIndex >= m_inputs.Length)
				{
					ShowRemapping(false);
					UpdateTexts();
				}
			}
		}

		public override void deactivate()
		{
			base.deactivate();
			AudioHelper.PlayUIBack();
            inputMapper.RemoveAllEventListeners();
		}
	}
}
