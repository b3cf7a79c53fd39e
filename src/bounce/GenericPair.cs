using System;

namespace bounce
{
	/// <summary>
	/// A value pair: a field of this type holds one without being created.
	/// </summary>
	[Serializable]
	public struct Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair(T1 _oFirst, T2 _oSecond)
		{
			First = _oFirst;
			Second = _oSecond;
		}
	}
}
