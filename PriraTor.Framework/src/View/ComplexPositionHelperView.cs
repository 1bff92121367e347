/*
 * Presents a recognised multi-leg strategy position to data-bound grids, reading every value from
 * the wrapped ComplexPositionHelper on each access rather than caching it. Convert is the only
 * writable property and the only one that raises PropertyChanged. The legs are turned into
 * position views through the supplied view factory every time Positions is read.
 */
using System;
using System.ComponentModel;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.StrategyRecognition;

namespace PriraTor.View
{
  /// <summary>
  /// Represents a databindable wrapper of a <see cref="ComplexPositionHelper"/>.
  /// </summary>
  public class ComplexPositionHelperView : ISupportsAccountID, INotifyPropertyChanged
  {
    /// <summary>
    /// Held by reference, so changes the caller makes to the helper show up on the next property
    /// read.
    /// </summary>
    private readonly ComplexPositionHelper positionHelper;
    private readonly IViewFactory viewFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="ComplexPositionHelperView"/> class.
    /// </summary>
    /// <param name="helper">The helper.</param>
    /// <param name="viewFactory">The view factory.</param>
    public ComplexPositionHelperView(ComplexPositionHelper helper, IViewFactory viewFactory)
    {
      this.positionHelper = helper;
      this.viewFactory = viewFactory;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ComplexPositionHelperView"/> complex positions will be converted using exchange rates.
    /// </summary>
    /// <value><c>true</c> if convert; otherwise, <c>false</c>.</value>
    public bool Convert {
      get { return this.positionHelper.Convert; }
      // Only the name Convert goes out in the event; other values read from the helper are not
      // announced after the change.
      set { this.positionHelper.Convert = value;
        OnPropertyChanged("Convert");
      }
    }

    public string StrategyName
    {
      // Reads through the helper's StrategyHelper, the same object that Positions takes its legs
      // from.
      get { return this.positionHelper.StrategyHelper.StrategyName; }
    }

    /// <summary>
    /// Gets the ticker.
    /// </summary>
    /// <value>The ticker.</value>
    public string Ticker {
      get { return this.positionHelper.Ticker; }
    }

    /// <summary>
    /// Gets the name of the underlying symbol.
    /// </summary>
    /// <value>The name of the underlying symbol.</value>
    public string UnderlyingSymbol {
      get { return this.positionHelper.UnderlyingSymbol; }
    }

    /// <summary>
    /// Gets the start date.
    /// </summary>
    /// <value>The start date.</value>
    public DateTime StartDate {
      get { return this.positionHelper.StartDate; }
    }

    /// <summary>
    /// Gets the end date or if alive this is null
    /// </summary>
    /// <value>The end date.</value>
    public DateTime? EndDate {
      get { return this.positionHelper.EndDate; }
    }

    /// <summary>
    /// Gets the complex position profit.
    /// </summary>
    /// <value>The profit of this complex position.</value>
    public decimal Profit {
      get { return this.positionHelper.Profit; }
    }

    /// <summary>
    /// Gets the profit calculated using base currency.
    /// </summary>
    /// <value>The profit in base currency.</value>
    public decimal ProfitInBase {
      get { return this.positionHelper.ProfitInBase; }
    }

    /// <summary>
    /// Gets the complex position commission.
    /// </summary>
    /// <value>The complex position commmission.</value>
    public decimal Commission {
      get { return this.positionHelper.Commission; }
    }

    /// <summary>
    /// Gets the commission calculated using base currency.
    /// </summary>
    /// <value>The commission in base currency.</value>
    public decimal CommissionInBase {
      get { return this.positionHelper.CommissionInBase; }
    }

    /// <summary>
    /// Gets a list of positions.
    /// </summary>
    /// <value>The positions.</value>
    public System.ComponentModel.BindingList<IPositionView> Positions {
      // Builds a fresh binding list from the strategy's positions on every read, so two reads
      // return different list instances and changes to one list are not reflected in the other;
      // the factory receives -1L as passed here.
      get { return this.viewFactory.CreatePositionViewBindingList(this.positionHelper.StrategyHelper.GetPositions(), -1L); }
    }

    /// <summary>
    /// Gets the Account ID.
    /// </summary>
    /// <value>
    /// The account ID.
    /// </value>
    public long AccountID
    {
      get { return this.positionHelper.AccountID; }
    }

    /// <summary>
    /// Gets the instrument's quotation currency.
    /// </summary>
    /// <value>
    /// The currency.
    /// </value>
    public string Currency
    {
      get { return this.positionHelper.Currency; }
    }

    private void OnPropertyChanged(string name) {

      // Copying the delegate to a local stops a handler removed on another thread between the null
      // check and the call from causing a null reference.
      System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null) {
        handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
      }
    }
  }
}
