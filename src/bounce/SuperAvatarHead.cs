/*
 * Head component that deactivates every GameObject in its serialized list when hideStuff is
 * called; nothing here turns them back on.
 */
using UnityEngine;


namespace bounce
{
	public class SuperAvatarHead : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_stuffToHide;

		public void hideStuff()
		{
			foreach (GameObject o in m_stuffToHide)
			{
				o.SetActive(false);
			}
		}

	}
}
