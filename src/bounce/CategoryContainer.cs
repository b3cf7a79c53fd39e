/*
 * Switches a category screen between its asset, colour, modifier and extra panels. OnEnable tells
 * TopButtons which tabs exist and registers this object as their receiver. Each handler then shows
 * one panel, hides the others, and tells AvatarEditor whether its modifiers view is visible. When
 * no modifiers panel is assigned, the modifiers tab shows the editor's own modifiers view with
 * m_iTabCount tabs.
 */
using UnityEngine;

namespace bounce
{
	public class CategoryContainer : MonoBehaviour, ITopButtonReceiver {
		public int m_iTabCount = 3;

		public GameObject main;
		public GameObject colors;
		public GameObject modifiers;
		public GameObject m_oExtra;

		void OnEnable()
		{
			var assetPanel = GetComponentInChildren<AssetPanel>(true);
			// A modifiers tab is offered if a child AssetPanel (inactive ones included) allows
			// modifiers, or if a modifiers panel is assigned.
			bool hasMods = (assetPanel != null && assetPanel.allowedModifiers.Length > 0) || modifiers != null;

			bool hasColors = colors != null;
			
			bool hasExtra = m_oExtra != null;

			SceneSingleton<TopButtons>.Instance.InitButtons( hasMods, hasColors, hasExtra, this);
		}

		public void OnAssetsPressed() {
			main.SetActive (true);

			if (colors != null)
				colors.SetActive (false);

			if (modifiers != null)
				modifiers.SetActive (false);

			if (m_oExtra != null)
			{
				m_oExtra.SetActive(false);
			}

			SceneSingleton<AvatarEditor>.Instance.SetModifiersVisible(false);
		}

		public void OnModifiersPressed() {
			main.SetActive (false);
			
			if (colors != null)
				colors.SetActive (false);

			if (m_oExtra != null)
			{
				m_oExtra.SetActive(false);
			}

			// With a dedicated panel the editor's modifiers view is left unchanged; without one,
			// that view is used in its place.
			if (modifiers != null) {
				modifiers.SetActive (true);
			} else {
				SceneSingleton<AvatarEditor>.Instance.SetModifiersVisible(true);
				SceneSingleton<AvatarEditor>.Instance.setModifiersTabs(m_iTabCount);
			}
		}
		
		public void OnColorsPressed() {
			main.SetActive (false);
			
			if (colors != null)
				colors.SetActive (true);
			
			if (modifiers != null)
				modifiers.SetActive (false);

			if (m_oExtra != null)
			{
				m_oExtra.SetActive(false);
			}

			SceneSingleton<AvatarEditor>.Instance.SetModifiersVisible(false);
		}

		public void OnExtraPressed() {
			main.SetActive (false);
			
			if (modifiers != null)
				modifiers.SetActive (false);
			
			if (colors != null)
				colors.SetActive (false);
			

			if (m_oExtra != null)
			{
				m_oExtra.SetActive(true);
			}

			SceneSingleton<AvatarEditor>.Instance.SetModifiersVisible(false);
		}
	}
}
