/*
 * Holds one proposed position for assignment: the instrument, account and tag it belongs to, its
 * direction, an assign flag, and the list of trades that would make it up. Callers fill the
 * settable properties and add trades to the list, since the list itself can't be replaced.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ServiceModel
{
	public class AssignmentPositionCandidate
	{
		public AssignmentPositionCandidate()
		{
		}
		private InstrumentExt instrument;

		public InstrumentExt Instrument
		{
			get { return this.instrument; }
			set { this.instrument = value; }
		}

		public string Ticker
		{
			// Throws NullReferenceException if Instrument has not been set.
			get { return this.Instrument.Ticker; }
		}

		private AccountExt account;

		public AccountExt Account
		{
			get { return this.account; }
			set { this.account = value; }
		}

		public string AccountName
		{
			// Throws NullReferenceException if Account has not been set.
			get { return this.Account.Name; }
		}

		private TagExt tag;

		public TagExt Tag
		{
			get { return this.tag; }
			set { this.tag = value; }
		}

		/// <summary>
		/// Starts as an empty list, so Trades is never null for a new object.
		/// </summary>
		private List<AssignmentTrade> trades = new List<AssignmentTrade>();

		public List<AssignmentTrade> Trades
		{
			get { return this.trades; }
			private set { this.trades = value; }
		}

		private bool assign;

		public bool Assign
		{
			get { return this.assign; }
			set { this.assign = value; }
		}

		private PositionDirection direction;

		public PositionDirection Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}
	}
}
