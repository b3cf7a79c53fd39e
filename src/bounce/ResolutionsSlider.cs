/*
 * Drives a slider over the distinct resolution labels from SaveManager.getResolutions, starting at
 * the saved PC width and height. OnEnable rebuilds the range, subscribes OnSliderValueChanged and
 * invokes it once so both texts show the current choice. OnDisable removes all listeners, so
 * re-enabling does not stack them. m_justEnabled keeps that first forced call silent, so only
 * later moves play the UI move sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;
using System.Text;

namespace bounce
{
	public class ResolutionsSlider : MonoBehaviour 
	{
		public Slider m_slider;

		public RTLTextMeshPro m_text;

		public List<string> m_texts = new List<string>();

		public RTLTextMeshPro m_oSelectedText;

		private bool m_justEnabled = true;

		public void OnEnable()
		{
			m_slider.minValue = 0;

			int width = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_iResolutionWidth_pc;
			int height = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_iResolutionHeight_pc;

			// Stays 0, the first label, if no listed resolution matches the saved size.
			int currentResolutionIdx = 0;

			StringBuilder sb = new StringBuilder();

			List<Resolution> resolutions = SceneSingleton<SaveManager>.Instance.getResolutions();
			for (int i = 0; i < resolutions.Count; i++) 
			{
				Resolution r = resolutions[i];
				sb.Length = 0;
				sb.Append(r.width);
				sb.Append("x");
				sb.Append(r.height);
				// m_texts is never cleared and drops duplicates, so currentResolutionIdx is taken
				// from the m_texts position rather than the resolutions list index.
				if (!m_texts.Contains(sb.ToString()))
				{
					m_texts.Add(sb.ToString());
				}
				if (r.width == width && r.height == height)
				{
					currentResolutionIdx = m_texts.IndexOf(sb.ToString());
				}
			}

			// With labels 1280x720 and 1920x1080 the slider spans 0..1, one whole step per label.
			m_slider.maxValue = m_texts.Count - 1;

			m_slider.onValueChanged.AddListener((float _value) => { OnSliderValueChanged(); });

			m_slider.value = currentResolutionIdx;

			m_justEnabled = true;
			m_slider.onValueChanged.Invoke(m_slider.value);
		}

		private void OnDisable()
		{
			m_slider.onValueChanged.RemoveAllListeners();
		}

		private void OnSliderValueChanged()
		{
			// The range check skips the texts for a value that has no label.
			if (m_slider.value >= 0 && m_slider.value < m_texts.Count)
			{
				m_text.text = m_texts[(int)m_slider.value];
				m_oSelectedText.text = m_text.text;
			}

			if (m_justEnabled)
			{
				m_justEnabled = false;
			}
			else 
			{
				AudioHelper.PlayUIMove();
			}
		}
	}
}
