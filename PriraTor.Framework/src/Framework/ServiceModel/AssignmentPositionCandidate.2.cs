/*
 * Groups the data for one candidate position in assignment: its instrument, account, tag, the
 * trades under it, whether to assign it and its direction.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ServiceModel
{
    public class AssignmentPositionCandidate
    {
        public AssignmentPositionCandidate() { }

        public InstrumentExt Instrument { get; set; }
        /// <summary>
        /// Reads through Instrument, which must be set before this is read.
        /// </summary>
        public string Ticker => Instrument.Ticker;

        public AccountExt Account { get; set; }
        public string AccountName => Account.Name;

        public TagExt Tag { get; set; }

        public List<AssignmentTrade> Trades { get; private set; } = new List<AssignmentTrade>();
        public bool Assign { get; set; }
        public PositionDirection Direction { get; set; }
    }
}
