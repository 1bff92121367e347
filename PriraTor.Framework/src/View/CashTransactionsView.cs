/*
 * Wraps a cash transaction entity for grid binding, passing most properties through to the entity
 * and shifting the displayed date according to the user's general settings. BeginEdit snapshots
 * the date, value and conversion rate so that CancelEdit can write them back through the setters.
 * The nested binding list asks the cash transaction database service to create each new row, saves
 * a row when the grid commits it through EndNew, and deletes the entity as soon as a row is
 * removed from the list.
 */
using System;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
  /// <summary>
  /// Decapsulates <see cref="ICashTransaction"/> and wraps it inside a <see cref="INotifyPropertyChanged"/> object, thus allowing instances of it to be used in databinding scenarios.
  /// </summary>
  public class CashTransactionsView : ViewBase<CashTransactionExt>, IEditableObject, ISupportsCurrency, ISupportsAccountID
  {
    /// <summary>
    /// Snapshot fields filled by BeginEdit and read back by CancelEdit; they hold meaningful values
    /// only while _isEditing is true.
    /// </summary>
    private DateTime _date;
    private decimal _value;
    private decimal _conversionRate;
    private bool _isEditing;

    /// <summary>
    /// Needed on every Date read, because the date offset comes from its GeneralSettings.
    /// </summary>
    private readonly ISettingsService _settingsService;


    /// <summary>
    /// Initializes a new instance of the <see cref="CashTransactionsView"/> class.
    /// </summary>
    /// <param name="cashTransaction">The cash transaction.</param>
    /// <param name="settingsService">The settings service.</param>
    public CashTransactionsView(CashTransactionExt cashTransaction, ISettingsService settingsService)
      : base(cashTransaction)
    {
      this._settingsService = settingsService;
    }



    /// <summary>
    /// Gets or sets the <see cref="DateTime"/> of the <see cref="CashTransaction"/>.
    /// </summary>
    /// <value>The date.</value>
    public DateTime Date
    {
      get
      {
        // The getter returns the stored date shifted by DateUtil.OffsetDateTime with the current
        // settings, while the setter stores the value exactly as given, so a read right after a
        // write need not return the written value.
        return DateUtil.OffsetDateTime(_Entity.Date, _settingsService.GeneralSettings);
      }
      set { _Entity.Date = value; }
    }

    /// <summary>
    /// The value of the <see cref="CashTransaction"/>.
    /// </summary>
    /// <value>The value.</value>
    public decimal Value
    {
      get { return _Entity.Value; }
      set { _Entity.Value = value; }
    }

    /// <summary>
    /// Gets or sets the conversion rate to the base currency.
    /// </summary>
    /// <value>The conversion rate.</value>
    public decimal ConversionRate
    {
      get { return this._Entity.ExchangeRate; }
      set { this._Entity.ExchangeRate = value; }
    }

    /// <summary>
    /// Gets the value in the account's base currency.
    /// </summary>
    /// <value>The value in base currency.</value>
    public decimal ValueInBase
    {
      // Has no setter; the base-currency amount always comes from the entity.
      get { return this._Entity.ValueInBase; }
    }

    /// <summary>
    /// Gets or sets the <see cref="CashTransactionType"/> of the <see cref="CashTransaction"/>.
    /// </summary>
    /// <value>The cash transaction type.</value>
    public CashTransactionType Type
    {
      get { return _Entity.Type; }
      set { _Entity.Type = value; }
    }

    /// <summary>
    /// The optional description of the <see cref="CashTransaction"/>.
    /// </summary>
    /// <value>The description.</value>
    public string Description
    {
      get { return this._Entity.Description; }
      set { this._Entity.Description = value; }
    }

    /// <summary>
    /// Gets or sets the string representing the currency in which this <see cref="CashTransaction"/> is made.
    /// </summary>
    /// <value>The currency.</value>
    public string Currency
    {
      get { return this._Entity.ISOCurrencySymbol; }
      set { this._Entity.ISOCurrencySymbol = value; }
    }

    /// <summary>
    /// Gets or sets the open trade id if binding and nulled if not.
    /// </summary>
    /// <value>The bind open trade id.</value>
    public long? BindOpenTradeID
    {
      get { return this._Entity.BindOpenTradeID; }
      set { this._Entity.BindOpenTradeID = value; }
    }

    /// <summary>
    /// Gets or sets the Account ID.
    /// </summary>
    /// <value>
    /// The account ID.
    /// </value>
    public long AccountID
    {
      get { return this._Entity.AccountID; }
      set { this._Entity.AccountID = value; }
    }

    public DateTime? ReportDate
    {
      get { return this._Entity.ReportDate; }
      set { this._Entity.ReportDate = value; }
    }

    #region IEditableObject interface implementation

    /// <summary>
    /// This method handles the beginning of the edit operation on the instance
    /// Prepares this instance for edit.
    /// </summary>
    public void BeginEdit()
    {
      if (!_isEditing)
      {
        // Save the old values; the date is taken as stored, because the setter stores what it is
        // given and CancelEdit writes it back through that setter.
        _date = _Entity.Date;
        _value = this.Value;
        _conversionRate = this.ConversionRate;
        // A second BeginEdit while an edit is open is ignored, which keeps the first snapshot
        // across repeated calls.
        _isEditing = true;
      }
    }

    /// <summary>
    /// This method handles the cancellation of the edit operation.
    /// Cancels the edit.
    /// </summary>
    public void CancelEdit()
    {
      if (_isEditing)
      {
        // Restore the old values.
        Date = _date;
        Value = _value;
        ConversionRate = _conversionRate;
        _isEditing = false;
      }
    }

    /// <summary>
    /// This method handles the end of the edit on the instance
    /// Ends the edit.
    /// </summary>
    public void EndEdit()
    {
      if (_isEditing)
      {
        // Committing only clears the flag, because the entity already holds the edits; saving to
        // the database happens in the list's EndNew.
        _isEditing = false;
      }
    }
    #endregion


    /// <summary>
    /// Creates the specified cash transaction with its specified value and type.
    /// </summary>
    /// <param name="ct">The ct.</param>
    /// <param name="settingsService">The settings service.</param>
    /// <returns></returns>
    public static CashTransactionsView Create(CashTransactionExt ct, ISettingsService settingsService)
    {
      return new CashTransactionsView(ct, settingsService);
    }


    /// <summary>
    /// Binding list for CashTransactionsView class.
    /// </summary>
    public class CashTransactionsBindingList : BindingList<CashTransactionsView>
    {
      /// <summary>
      /// Supplied by the owner of the list; the account service provides the master account that
      /// every new row is assigned to.
      /// </summary>
      private readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
      private readonly IAccountDatabaseService _accountDatabaseService;
      private readonly ISettingsService _settingsService;

      public CashTransactionsBindingList(
        System.Collections.Generic.IList<CashTransactionsView> list,
        ICashTransactionDatabaseService cashTransactionDatabaseService,
        IAccountDatabaseService accountDatabaseService,
        ISettingsService settingsService)
        : base(list)
      {
        this._cashTransactionDatabaseService = cashTransactionDatabaseService;
        this._accountDatabaseService = accountDatabaseService;
        this._settingsService = settingsService;
        // configure defaults
        this.AllowNew = true;
        this.AllowEdit = true;
        this.AllowRemove = true;
      }
      #region base overrides

      protected override object AddNewCore()
      {
        // The base raises AddingNew, which reaches OnAddingNew below; the object supplied there is
        // added to the list and held as the pending new row.
        return base.AddNewCore();
      }

      protected override void InsertItem(int index, CashTransactionsView item)
      {
        base.InsertItem(index, item);
      }


      protected override void RemoveItem(int index)
      {
        var item = Items[index];
        // Delete runs before the row leaves the list, and BindingList.CancelNew also removes
        // through this method, so abandoning a new row deletes its entity as well.
        _cashTransactionDatabaseService.Delete(item.Entity);
        base.RemoveItem(index);
      }

      protected override void OnAddingNew(AddingNewEventArgs e)
      {
        // Each new row is built by the service with the current local time, a zero amount, type
        // Unknown, the master account's ID and base currency, and a fresh GUID string;
        // MasterAccount() is called once for each of those two values.
        var ct = this._cashTransactionDatabaseService.Create(DateTime.Now, decimal.Zero, CashTransactionType.Unknown, this._accountDatabaseService.MasterAccount().ID, "", this._accountDatabaseService.MasterAccount().BaseCurrency,null, false, decimal.One, Guid.NewGuid().ToString(),null);
        // Setting NewObject keeps the base from trying to construct the item by itself.
        e.NewObject = new CashTransactionsView(ct, this._settingsService);
      }

      public override void EndNew(int itemIndex)
      {
        if (itemIndex > -1)
        {
          // Any non-negative index triggers Update, so committing an existing row saves it too,
          // not only the pending new one.
          _cashTransactionDatabaseService.Update(this[itemIndex].Entity);
        }
        base.EndNew(itemIndex);
      }
      #endregion

    }

  }
}
