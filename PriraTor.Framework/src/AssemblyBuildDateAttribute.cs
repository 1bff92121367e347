/*
 * Assembly-level attribute that stores a build year, month and day and turns them into a DateTime
 * on request.
 */
using System;

namespace PriraTor
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyBuildDateAttribute : Attribute
    {
		private int _year;
		private int _month;
		private int _day;


		public int Year
		{
			get => _year;
			set => _year = value;
		}

		public int Month
		{
			get => _month;
			set => _month = value;
		}

		public int Day
		{
			get => _day;
			set => _day = value;
		}

		/// <summary>
		/// Built on each read; unset zero fields or an impossible day make the DateTime constructor
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public virtual DateTime BuildDate => new DateTime(_year, _month, _day);
    }
}
