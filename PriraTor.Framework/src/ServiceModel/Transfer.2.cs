/*
 * Wraps a plugin statement transfer for the service layer. Ticker, type, date and quantity are
 * read live from the wrapped object. Price and the two transfer IDs are copied at construction and
 * can then change independently of it. The in and out actions start as Ignore until callers set
 * them.
 */
using System;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Common.Services;
using PriraTor.Common.Settings;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model.Statement;

namespace PriraTor.ServiceModel
{
	public class Transfer : ITransfer
	{
		private readonly PriraTor.Plugin.Model.Statement.Transfer _transfer;

		private decimal _price;

		private OAction _outAction;

		private IAction _inAction;

		private string _transferId;

		private string _transferId2;

		public decimal Price
		{
			get
			{
				return _price;
			}
			set
			{
				_price = value;
			}
		}

		/// <summary>
		/// Returns the wrapped object itself, so changes made through it show up in the live
		/// properties here.
		/// </summary>
		internal PriraTor.Plugin.Model.Statement.Transfer GetStatementTransfer()
		{
			return _transfer;
		}

		public string Ticker => _transfer.Instrument.Ticker;

		public InstrumentType Type => _transfer.Instrument.Type;

		public DateTime Date => _transfer.Date;

		public decimal Quantity => _transfer.Quantity;

		/// <summary>
		/// Every transfer type other than Out maps to In, not only an explicit In.
		/// </summary>
		public InOut Direction
		{
			get
			{
				if (_transfer.TransferType != PriraTor.Plugin.Model.Statement.Transfer.Type.Out)
				{
					return InOut.In;
				}
				return InOut.Out;
			}
		}

		public OAction OutAction
		{
			get
			{
				return _outAction;
			}
			set
			{
				_outAction = value;
			}
		}

		public IAction InAction
		{
			get
			{
				return _inAction;
			}
			set
			{
				_inAction = value;
			}
		}

		public string TransferID
		{
			get
			{
				return _transferId;
			}
			set
			{
				_transferId = value;
			}
		}

		public string TransferID2
		{
			get
			{
				return _transferId2;
			}
			set
			{
				_transferId2 = value;
			}
		}

		public Transfer(PriraTor.Plugin.Model.Statement.Transfer transfer)
		{
			_transfer = transfer;
			// Copied once, so later changes to Price are not written back to the wrapped transfer.
			Price = transfer.Price;
			OutAction = OAction.Ignore;
			InAction = IAction.Ignore;
			TransferID = transfer.TransferID;
			TransferID2 = transfer.TransferID2;
		}
	}
}
