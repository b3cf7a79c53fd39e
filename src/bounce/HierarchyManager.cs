using UnityEngine;
using UnityEngine.Events;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace bounce
{
	public class HierarchyIconConfig
	{
		public string m_sType;
		public bool m_bRightOrLeft;
		public Texture2D m_oIcon;
	}

	public class HierarchyManager : SceneSingleton<HierarchyManager>
	{

	}
}
