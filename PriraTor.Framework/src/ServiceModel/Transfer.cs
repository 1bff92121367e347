/*
 * Wraps one imported statement transfer so it can be used through the ITransfer interface. Ticker,
 * instrument type, date, quantity and direction are read live from the wrapped object. Price and
 * the two transfer IDs are copied once in the constructor. The out and in actions start as CLOSE
 * and OPEN and can be changed later.
 */
using System;

using PriraTor;
using PriraTor.Common;
using PriraTor.Common.Import;
using PriraTor.Database.Extensibility.Extensions;


namespace PriraTor.ServiceModel
{
    public class Transfer : ITransfer
    {
        #region ITransfer Members

        private readonly Plugin.Model.Statement.Transfer transfer;
        private decimal price;

        private OAction outAction;
        private IAction inAction;

        private string transferId;
        private string transferId2;

        public Transfer(Plugin.Model.Statement.Transfer transfer)
        {
            this.transfer = transfer;
            // The price is copied once, so later changes through the Price setter apply only to
            // this wrapper.
            this.Price = transfer.Price;

            // Default pairing: the outgoing side closes its position and the incoming side opens
            // one, unless a caller sets other actions.
            this.OutAction = OAction.CLOSE;
            this.InAction = IAction.OPEN;

            this.TransferID = transfer.TransferID;
            this.TransferID2 = transfer.TransferID2;
        }

        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Gives code in the same assembly access to the wrapped statement object behind the
        /// interface.
        /// </summary>
        internal Plugin.Model.Statement.Transfer GetStatementTransfer()
        {
            return this.transfer;
        }

        public string Ticker
        {
            // Read from the wrapped instrument on each access, so it always matches the statement
            // data.
            get { return this.transfer.Instrument.Ticker; }
        }

        public InstrumentType Type
        {
            get { return this.transfer.Instrument.Type; }
        }

        public DateTime Date
        {
            get { return this.transfer.Date; }
        }

        public decimal Quantity
        {
            get { return this.transfer.Quantity; }
        }

        public InOut Direction
        {
            get 
            {
                // Only TransferType In is an inflow; every other value, including any unexpected
                // one, counts as an outflow.
                if (this.transfer.TransferType == Plugin.Model.Statement.Transfer.Type.In) 
                    return InOut.INFLOW; 
                else 
                    return InOut.OUTFLOW;
            }
        }

        public OAction OutAction
        {
            get
            {
                return outAction;
            }
            set
            {
                outAction = value;
            }
        }

        public IAction InAction
        {
            get
            {
                return inAction;
            }
            set
            {
                inAction = value;
            }
        }

        public string TransferID
        {
            get
            {
                return transferId;
            }
            set
            {
                transferId = value;
            }
        }

        public string TransferID2
        {
            get
            {
                return this.transferId2;
            }
            set
            {
                this.transferId2 = value;
            }
        }

        #endregion
    }
}
