/*
 * Single-instance base for StateMachine subclasses. Awake runs the StateMachine setup first, then
 * destroys its own GameObject if more than one T exists, otherwise it caches the one found.
 * Instance looks up the first T lazily. Both the lookup and the return happen under a lock.
 */
using UnityEngine;

namespace bounce
{
	public class StateMachineSingleton<T> : StateMachine where T : StateMachine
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
				lock (_lock)
				{
					if (_instance == null)
					{
						_instance = FindFirstObjectByType<T>();
					}
					return _instance;
				}
			}
		}
		//------------------------------------------------------------------
		public override void Awake()
		{
			base.Awake();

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
