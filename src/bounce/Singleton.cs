/*
 * Lazily creates one shared T on first Instance access. The check and the creation both run under
 * a lock, so concurrent first calls produce only one object.
 */
using System;

namespace bounce
{
	public class Singleton<T> where T : class, new()
	{
		// lock
		private static object _lock = new object();
		// Instance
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
						_instance = Activator.CreateInstance<T>();
					}
					return _instance;
				}
			}
		}
	}
}
