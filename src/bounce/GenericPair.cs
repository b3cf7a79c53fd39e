using System;

namespace bounce
{
	[Serializable]
	public class Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair() {}

		public Pair(T1 _oFirst, T2 _oSecond)
		{
			First = _oFirst;
			Second = _oSecond;
		}
	}
}
