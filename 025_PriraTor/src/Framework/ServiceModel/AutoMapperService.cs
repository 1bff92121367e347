/*
 * Builds one AutoMapper IMapper that turns database-layer entities and interfaces into their Ext
 * counterparts, and exposes it through Map and MapEnumerable. Initialize must run first: it stores
 * the database services and only then creates the mapper. Each ConstructUsing factory builds the
 * target through a constructor that takes the source ID and, for the richer types, some of the
 * stored services. Remaining members are copied by AutoMapper's name matching.
 */
using AutoMapper;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
  public class AutoMapperService : IAutoMapperService
  {
    private ITradeDatabaseService _TradeDatabaseService;
    private IPositionDatabaseService _PositionDatabaseService;
    private ICashTransactionDatabaseService _CashTransactionDatabaseService;
    private ITagDatabaseService _TagDatabaseService;
    private IDocumentDatabaseService _DocumentDatabaseService;
    private IOrderDatabaseService _OrderDatabaseService;
    private IEquityDatabaseService _EquityDatabaseService;
    private ISecureDataDatabaseService _SecureDataDatabaseService;
    private IPositionXStringDatabaseService _PositionXStringDatabaseService;
    private IPriceHistoryDatabaseService _PriceHistoryDatabaseService;
    /// <summary>
    /// Null until Initialize runs; calling Initialize again replaces it along with the services.
    /// </summary>
    private IMapper _Mapper;

    public AutoMapperService()
    {

    }

    public void Initialize(ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService,
                           ICashTransactionDatabaseService cashTransactionDatabaseService, ITagDatabaseService tagDatabaseService,
                           IDocumentDatabaseService documentDatabaseService, IOrderDatabaseService orderDatabaseService,
                           IEquityDatabaseService equityDatabaseService, ISecureDataDatabaseService secureDataDatabaseService,
                           IPositionXStringDatabaseService positionXStringDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
    {
      _TradeDatabaseService = tradeDatabaseService;
      _PositionDatabaseService = positionDatabaseService;
      _CashTransactionDatabaseService = cashTransactionDatabaseService;
      _TagDatabaseService = tagDatabaseService;
      _DocumentDatabaseService = documentDatabaseService;
      _OrderDatabaseService = orderDatabaseService;
      _EquityDatabaseService = equityDatabaseService;
      _SecureDataDatabaseService = secureDataDatabaseService;
      _PositionXStringDatabaseService = positionXStringDatabaseService;
      _PriceHistoryDatabaseService = priceHistoryDatabaseService;
      var config = SetupMappings();
      _Mapper = config.CreateMapper();
    }

    public TTarget Map<TSource, TTarget>(TSource source)
    {
      return _Mapper.Map<TSource, TTarget>(source);
    }

    /// <summary>
    /// Runs lazily through yield return: nothing is mapped until the result is enumerated, and
    /// enumerating twice maps every item again.
    /// </summary>
    public IEnumerable<TTarget> MapEnumerable<TSource, TTarget>(IEnumerable<TSource> source)
    {
      foreach (var item in source)
      {
        yield return Map<TSource, TTarget>(item);
      }
    }

    /// <summary>
    /// The factory lambdas read the service fields each time an object is constructed during
    /// mapping, not when this configuration is built, so they use whatever Initialize last stored.
    /// </summary>
    private MapperConfiguration SetupMappings()
    {
      return new MapperConfiguration(cfg =>
      {
        // ConstructUsing creates each target through its ID constructor instead of a parameterless
        // one.
        cfg.CreateMap<IFilter, FilterExt>()
            .ConstructUsing(x => new FilterExt(x.ID));

        cfg.CreateMap<ISetting, SettingExt>()
            .ConstructUsing(x => new SettingExt(x.ID));

        cfg.CreateMap<ICashTransaction, CashTransactionExt>()
            .ConstructUsing(x => new CashTransactionExt(x.ID));

        cfg.CreateMap<ITag, TagExt>()
            .ConstructUsing(x => new TagExt(x.ID));

        // TradeExt gets only the tag service, while PositionExt and AccountExt get six services
        // each.
        cfg.CreateMap<ITrade, TradeExt>()
            .ConstructUsing(x => new TradeExt(x.ID, _TagDatabaseService));

        cfg.CreateMap<Position, PositionExt>()
            .ConstructUsing(x => new PositionExt(x.ID, _DocumentDatabaseService, _TagDatabaseService,
                                                 _CashTransactionDatabaseService, _OrderDatabaseService,
                                                 _TradeDatabaseService, _PositionXStringDatabaseService));

        cfg.CreateMap<Instrument, InstrumentExt>()
            .ConstructUsing(x => new InstrumentExt(x.ID, _OrderDatabaseService, _PositionDatabaseService, _TradeDatabaseService, _PriceHistoryDatabaseService));

        cfg.CreateMap<TaxCurrencyRate, TaxCurrencyRateExt>()
            .ConstructUsing(x => new TaxCurrencyRateExt(x.ID));

        // Historical instruments map to the same InstrumentExt with the same services; Currency is
        // copied into ISOCurrencySymbol because the names differ and would not match by
        // convention.
        cfg.CreateMap<IHistoricalInstrument, InstrumentExt>()
            .ConstructUsing(x => new InstrumentExt(x.ID, _OrderDatabaseService, _PositionDatabaseService, _TradeDatabaseService, _PriceHistoryDatabaseService))
            .ForMember(dest => dest.ISOCurrencySymbol, opt => opt.MapFrom(src => src.Currency));

        cfg.CreateMap<Account, AccountExt>()
            .ConstructUsing(x => new AccountExt(x.ID, _TradeDatabaseService, _CashTransactionDatabaseService,
                                                _PositionDatabaseService, _OrderDatabaseService, _EquityDatabaseService, _SecureDataDatabaseService));
      });
    }
  }
}
