using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	/// <summary>
	/// Contains the list of customization controls and the dictionary. Used in several places
	/// </summary>
	[ExecuteInEditMode]
	public class AvatarControls : MonoBehaviour
	{
		public List<CustomizationControl> m_controlList;// used to set through editor

		/// <summary>
		/// Linear search over the list, which is separate from m_controlsDict and does not read it;
		/// null when no control has that name.
		/// </summary>
		public CustomizationControl? GetControl(string name)
		{
			for(int i = 0; i < m_controlList.Count; i++)
			{
				if (m_controlList[i].m_name == name)
				{
					return m_controlList[i];
				}
			}
			return null;
		}

		public Dictionary<string, CustomizationControl> m_controlsDict = new Dictionary<string, CustomizationControl>();
	}
}
