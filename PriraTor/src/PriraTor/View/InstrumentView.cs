/*
 * Adapts stored instruments to editable grid rows: each InstrumentView forwards its properties to
 * one model instance and implements IEditableObject so a grid can roll back a row edit. BeginEdit
 * copies seven fields into private fields, CancelEdit writes them back through the property
 * setters, and EndEdit just drops the copy, because edits reach the model as they are typed. The
 * nested binding list builds placeholder instruments for new rows, calls Update when a row is
 * committed and calls Delete when one is removed. The list factory drops any instrument whose
 * ticker contains the placeholder constant.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using PriraTor.ObjectModel.Plot;

namespace PriraTor.View
{
	public class InstrumentView : IEditableObject
	{
		private PriraTor.ObjectModel.Instrument instrument;
		/// <summary>
		/// True between BeginEdit and EndEdit or CancelEdit; it keeps repeated BeginEdit calls from
		/// a grid from overwriting the first saved values.
		/// </summary>
		private bool inEdit;
		/// <summary>
		/// These fields are filled only by BeginEdit and read only by CancelEdit.
		/// </summary>
		private PriraTor.ObjectModel.Instrument.InstrumentType type;
		private PriraTor.ObjectModel.Instrument.OptionType optType;
		private decimal strike;
		private string ticker;
		private string isoCurrency;
		private DateTime? expDate;
		private string underlyingSym;
		internal InstrumentView(PriraTor.ObjectModel.Instrument instrument)
		{
			this.instrument = instrument;
		}
		public string Ticker
		{
			get
			{
				return this.instrument.Ticker;
			}
			set
			{
				this.instrument.Ticker = value;
				// A blank Description, or one still equal to DummyTicker, takes the new ticker, so
				// a placeholder row gets a description on first entry; a description already set
				// by hand is kept.
				if (string.IsNullOrEmpty(this.instrument.Description) || this.instrument.Description == PriraTor.ObjectModel.Instrument.DummyTicker)
				{
					this.instrument.Description = value;
				}
				// UnderlyingSymbol follows the same rule and defaults to the instrument's own
				// ticker.
				if (string.IsNullOrEmpty(this.instrument.UnderlyingSymbol) || this.instrument.UnderlyingSymbol == PriraTor.ObjectModel.Instrument.DummyTicker)
				{
					this.instrument.UnderlyingSymbol = value;
				}
			}
		}
		public string Description
		{
			get
			{
				return this.instrument.Description;
			}
			set
			{
				this.instrument.Description = value;
			}
		}
		public string UnderlyingSymbol
		{
			get
			{
				return this.instrument.UnderlyingSymbol;
			}
			set
			{
				this.instrument.UnderlyingSymbol = value;
			}
		}
		public string ISOCurrencySymbol
		{
			get
			{
				return this.instrument.ISOCurrencySymbol;
			}
			set
			{
				this.instrument.ISOCurrencySymbol = value;
			}
		}
		public PriraTor.ObjectModel.Instrument.InstrumentType Type
		{
			get
			{
				return this.instrument.Type;
			}
			set
			{
				this.instrument.Type = value;
			}
		}
		public int TypeInt
		{
			get
			{
				return (int)this.Type;
			}
			// The enum cast does not check the value, so an int outside InstrumentType's defined
			// members is stored as is.
			set
			{
				this.Type = (PriraTor.ObjectModel.Instrument.InstrumentType)value;
			}
		}
		public decimal Multiplier
		{
			get
			{
				return this.instrument.Multiplier;
			}
			set
			{
				this.instrument.Multiplier = value;
			}
		}
		public DateTime? ExpirationDate
		{
			get
			{
				return this.instrument.ExpirationDate;
			}
			set
			{
				this.instrument.ExpirationDate = value;
			}
		}
		public PriraTor.ObjectModel.Instrument.OptionType OptType
		{
			get
			{
				return this.instrument.OptType;
			}
			set
			{
				this.instrument.OptType = value;
			}
		}
		public decimal Strike
		{
			get
			{
				return this.instrument.Strike;
			}
			set
			{
				this.instrument.Strike = value;
			}
		}
		public long? UnderlyingInstrumentID
		{
			get
			{
				return this.instrument.UnderlyingInstrumentID;
			}
			set
			{
				this.instrument.UnderlyingInstrumentID = value;
			}
		}
		public DateTime? PriceHistoryLastUpdated
		{
			get
			{
				return this.instrument.PriceHistoryLastUpdated;
			}
			set
			{
				this.instrument.PriceHistoryLastUpdated = value;
			}
		}
		public bool WatchList
		{
			get
			{
				return this.instrument.WatchList;
			}
			set
			{
				this.instrument.WatchList = value;
			}
		}
		public bool Benchmark
		{
			get
			{
				return this.instrument.Benchmark;
			}
			set
			{
				this.instrument.Benchmark = value;
			}
		}
		public bool UpdateHistory
		{
			get
			{
				return this.instrument.UpdateHistory;
			}
			set
			{
				this.instrument.UpdateHistory = value;
			}
		}
		public string PrimaryExchange
		{
			get
			{
				return this.instrument.PrimaryExchange;
			}
			set
			{
				this.instrument.PrimaryExchange = value;
			}
		}
		public string DownloadSymbol
		{
			get
			{
				return this.instrument.DownloadSymbol;
			}
			set
			{
				this.instrument.DownloadSymbol = value;
			}
		}
		public decimal TickSize
		{
			get
			{
				return this.instrument.TickSize;
			}
			set
			{
				this.instrument.TickSize = value;
			}
		}
		public long ID
		{
			get
			{
				return this.instrument.ID;
			}
		}
		public BindingList<PositionView> Positions
		{
			// Each read queries positions by ID and builds a new list; nothing is cached, so
			// repeated reads return separate lists.
			get
			{
				return PositionView.CreateBindingList(PriraTor.ObjectModel.Position.GetByInstrumentID(this.instrument.ID));
			}
		}
		public BindingList<PriraTor.ObjectModel.Plot.PriceHistoryView> PriceHistory
		{
			get
			{
				return PriceHistoryView.CreateBindingList(PriraTor.ObjectModel.PriceHistory.GetByInstrumentID(this.instrument.ID));
			}
		}
		public static InstrumentView Create(PriraTor.ObjectModel.Instrument instrument)
		{
			return new InstrumentView(instrument);
		}
		public static IEnumerable<InstrumentView> Create(IEnumerable<PriraTor.ObjectModel.Instrument> instruments)
		{
		    // The test is Contains, not equality, so any ticker with DummyTicker inside it is left
		    // out. The sequence is lazy and reruns the filter each time it is enumerated.
		    return instruments.Where(e => !e.Ticker.Contains(PriraTor.ObjectModel.Instrument.DummyTicker)).Select(e => Create(e));
		}
		public static BindingList<InstrumentView> CreateBindingList(IEnumerable<PriraTor.ObjectModel.Instrument> instruments)
		{
			return new InstrumentView.InstrumentViewBindingList(Enumerable.ToList<InstrumentView>(Create(instruments)));
		}
		/// <summary>
		/// Swaps the wrapped model while any values saved by BeginEdit stay, so a later CancelEdit
		/// writes the old values onto the new instrument.
		/// </summary>
		public void ReplaceUnderlyingInstrument(PriraTor.ObjectModel.Instrument instrument)
		{
			this.instrument = instrument;
		}
		public void Delete()
		{
			this.instrument.Delete();
		}
		public PriraTor.ObjectModel.Instrument GetInstrument()
		{
			return this.instrument;
		}
		public void Update()
		{
			this.instrument.Update();
		}
		public void RebuildPositions()
		{
			this.instrument.RepartitionPositions();
		}
		public void BeginEdit()
		{
			// Only ISOCurrencySymbol, OptType, Type, Ticker, Strike, ExpirationDate and
			// UnderlyingSymbol are saved; other fields such as Multiplier or Description are not
			// rolled back.
			if (!this.inEdit)
			{
				this.isoCurrency = this.ISOCurrencySymbol;
				this.optType = this.OptType;
				this.type = this.Type;
				this.ticker = this.Ticker;
				this.strike = this.Strike;
				this.expDate = this.ExpirationDate;
				this.underlyingSym = this.UnderlyingSymbol;
				this.inEdit = true;
			}
		}
		public void CancelEdit()
		{
			if (this.inEdit)
			{
				this.ISOCurrencySymbol = this.isoCurrency;
				this.OptType = this.optType;
				this.Strike = this.strike;
				// Ticker is restored before UnderlyingSymbol because the Ticker setter may
				// overwrite UnderlyingSymbol; restoring it afterwards puts the saved value back.
				this.Ticker = this.ticker;
				this.ExpirationDate = this.expDate;
				this.Type = this.type;
				this.UnderlyingSymbol = this.underlyingSym;
				this.inEdit = false;
			}
		}
		public void EndEdit()
		{
			// Edits were applied to the model as they happened, so ending the edit only clears the
			// flag and does not call Update.
			if (this.inEdit)
			{
				this.inEdit = false;
			}
		}

		private sealed class InstrumentViewBindingList : BindingList<InstrumentView>
		{
			protected override void OnAddingNew(AddingNewEventArgs e)
			{
				// The new instrument is built from a fresh Guid string, the DummyTicker constant
				// and fixed defaults. Base is not called, so this object is the row the list adds.
				PriraTor.ObjectModel.Instrument instrument = PriraTor.ObjectModel.Instrument.Create(Guid.NewGuid().ToString(), PriraTor.ObjectModel.Instrument.DummyTicker, null, "USD", PriraTor.ObjectModel.Instrument.InstrumentType.STK, 1.0m, null, PriraTor.ObjectModel.Instrument.OptionType.Call, 0.0m, null, 0, string.Empty, 0.01m);
				e.NewObject = new InstrumentView(instrument);
			}
			public override void EndNew(int itemIndex)
			{
				// Commits the new row by calling Update on its model; a negative index skips the
				// save.
				if (itemIndex > -1)
				{
					base[itemIndex].Update();
				}
				base.EndNew(itemIndex);
			}
			protected override void InsertItem(int index, InstrumentView item)
			{
				base.InsertItem(index, item);
			}
			protected override void RemoveItem(int index)
			{
				// Delete runs before removal, so if it throws, the row stays in the list.
				InstrumentView instrumentView = base[index];
				instrumentView.Delete();
				base.RemoveItem(index);
			}
		}
	}
}
