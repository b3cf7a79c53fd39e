/*
 * Base for scene components meant to exist once. Instance returns the cached object or finds the
 * first T in the scene. Awake destroys its own GameObject when more than one T is found. Otherwise
 * it caches the single T found.
 */
using UnityEngine;

namespace bounce
{
	public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		// lock
		private static object _lock = new object();
		// instance
		private static T _instance;

		//------------------------------------------------------------------
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lock)
					{
						_instance = FindFirstObjectByType<T>();
					}
				}

				return _instance;
			}
		}
		//------------------------------------------------------------------
		public virtual void Awake()
		{
			T[] aoMonoBehaviours = FindObjectsByType<T>(FindObjectsSortMode.None);
			if (aoMonoBehaviours.Length > 1)
			{
				gameObject.SetActive(false);
				Destroy(gameObject);
				return;
			}

			_instance = aoMonoBehaviours[0];
		}
	}
}
