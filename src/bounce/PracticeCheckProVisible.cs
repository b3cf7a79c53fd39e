/*
 * Each time this object is enabled, the pro button is enabled and made interactable only if the
 * saved practice is complete. It then plays the button's normal or disabled trigger to match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace bounce
{
	public class PracticeCheckProVisible : MonoBehaviour
	{

		[SerializeField]
		private Button m_oProButton;

		private void OnEnable()
		{
			var animModes = m_oProButton.animationTriggers;
			m_oProButton.enabled = SaveManager.saveData.m_bPracticeCompleted;
			m_oProButton.interactable = SaveManager.saveData.m_bPracticeCompleted;
			Utils.play( m_oProButton.animator, SaveManager.saveData.m_bPracticeCompleted ? animModes.normalTrigger : animModes.disabledTrigger, false, 0, 0f );
		}
	}
}
