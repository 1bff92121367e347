/*
 * Immutable pair of two values of independent types, set only through the constructor and read
 * through Item0 and Item1.
 */
using System;

namespace PriraTor.ObjectModel
{
	public class Tuple<T1, T2>
	{
		private readonly T1 _Item0;
		private readonly T2 _Item1;

		public Tuple(T1 item0, T2 item1)
		{
			_Item0 = item0;
			_Item1 = item1;
		}
		
		public T1 Item0
		{
			get
			{
				return _Item0;
			}
		}

		public T2 Item1
		{
			get
			{
				return _Item1;
			}
		}
	}
}
