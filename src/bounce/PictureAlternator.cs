using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
	/// <summary>
	/// Behavior that assings one of it's sprites random when it's enabled.
	/// </summary>
	public class PictureAlternator : MonoBehaviour 
	{
		public List<Sprite> m_oSprites;

		private Image m_oImage;
		/// <summary>
		/// Static, so the previous pick is shared by every alternator, and a new one never matches
		/// the last sprite shown by any of them.
		/// </summary>
		private static Sprite ms_oLastSprite = null;


		void Awake()
		{
			m_oImage = GetComponent<Image>();
		}

		private void OnEnable()
		{
			int idx = Random.Range(0, m_oSprites.Count);
			// Avoid the same image twice
			if(ms_oLastSprite != null && m_oSprites.Count > 1 && m_oSprites[idx] == ms_oLastSprite)
			{
				// Moving to the next slot guarantees a different sprite whenever there are at
				// least two.
				idx = (idx + 1) % (m_oSprites.Count);
			}
			ms_oLastSprite = m_oSprites[idx];
			m_oImage.sprite = ms_oLastSprite;
		}
	}
}
