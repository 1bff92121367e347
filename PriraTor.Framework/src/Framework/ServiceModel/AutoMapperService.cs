/*
 * Turns stored journal records into model objects that carry the database services they need.
 * Initialize stores the nine services and builds one mapper. Each of the mapper's construction
 * rules creates the new object from the record's ID and the services that kind of object uses. Map
 * and MapEnumerable run every conversion through that mapper, so Initialize must be called before
 * either of them.
 */
using AutoMapper;
using Autofac;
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
        #region DB services

        /// <summary>
        /// These fields are read by the construction lambdas in CreateMapperConfig at the moment
        /// each object is built, not when the configuration is created.
        /// </summary>
        private ITradeDatabaseService tradeDatabaseService;

        private IPositionDatabaseService positionDatabaseService;

        private ICashTransactionDatabaseService cashTransactionDatabaseService;

        private ITagDatabaseService tagDatabaseService;

        private IDocumentDatabaseService documentDatabaseService;

        private IOrderDatabaseService orderDatabaseService;

        private IEquityDatabaseService equityDatabaseService;

        private ISecureDataDatabaseService secureDataDatabaseService;

        private IPositionXStringDatabaseService positionXStringDatabaseService;

        /// <summary>
        /// Null until Initialize runs; Map dereferences it directly.
        /// </summary>
        private IMapper mapper;

        #endregion

        public void Initialize(ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService, ITagDatabaseService tagDatabaseService, IDocumentDatabaseService documentDatabaseService, IOrderDatabaseService orderDatabaseService, IEquityDatabaseService equityDatabaseService, ISecureDataDatabaseService secureDataDatabaseService, IPositionXStringDatabaseService positionXStringDatabaseService)
        {
            this.tradeDatabaseService = tradeDatabaseService;
            this.positionDatabaseService = positionDatabaseService;
            this.cashTransactionDatabaseService = cashTransactionDatabaseService;
            this.tagDatabaseService = tagDatabaseService;
            this.documentDatabaseService = documentDatabaseService;
            this.orderDatabaseService = orderDatabaseService;
            this.equityDatabaseService = equityDatabaseService;
            this.secureDataDatabaseService = secureDataDatabaseService;
            this.positionXStringDatabaseService = positionXStringDatabaseService;

            // Each Initialize call replaces both the stored services and the mapper, so objects
            // created afterwards receive the new services.
            var mapperConfig = CreateMapperConfig();

            mapper = mapperConfig.CreateMapper();
        }

        public TTarget Map<TSource, TTarget>(TSource source)
        {
            return mapper.Map<TSource, TTarget>(source);
        }

        public IEnumerable<TTarget> MapEnumerable<TSource, TTarget>(IEnumerable<TSource> source)
        {
            // Mapping is deferred, so nothing is converted until the result is enumerated. Each
            // enumeration maps every item again and creates fresh objects. A null source fails
            // only when enumeration starts, not at the call.
            foreach (TSource item in source)
                yield return Map<TSource, TTarget>(item);
        }

        private MapperConfiguration CreateMapperConfig()
        {
            // Each ConstructUsing factory replaces the default constructor, building the target
            // from the record's ID plus the services it needs. AutoMapper then copies the
            // remaining matching members onto that object.
            var mapperConfig = new MapperConfiguration(expression =>
            {
                expression.CreateMap<IFilter, FilterExt>().ConstructUsing((e) => new FilterExt(e.ID));
                expression.CreateMap<ISetting, SettingExt>().ConstructUsing( (e) => new SettingExt(e.ID) );
                expression.CreateMap<ICashTransaction, CashTransactionExt>().ConstructUsing((e) => new CashTransactionExt(e.ID));
                expression.CreateMap<ITag, TagExt>().ConstructUsing((e) => new TagExt(e.ID));
                // Trades receive only the tag service, while positions, instruments and accounts
                // receive the services for their related records.
                expression.CreateMap<ITrade, TradeExt>().ConstructUsing((e) => new TradeExt(e.ID, tagDatabaseService));
                expression.CreateMap<Position, PositionExt>().ConstructUsing((o) => new PositionExt(o.ID, documentDatabaseService, tagDatabaseService, cashTransactionDatabaseService, orderDatabaseService, tradeDatabaseService, positionXStringDatabaseService));
                expression.CreateMap<PriraTor.ObjectModel.Instrument, InstrumentExt>().ConstructUsing((o) => new InstrumentExt(o.ID, orderDatabaseService, positionDatabaseService, tradeDatabaseService));
                expression.CreateMap<TaxCurrencyRate, TaxCurrencyRateExt>().ConstructUsing((e) => new TaxCurrencyRateExt(e.ID));
                // Historical instruments map to the same InstrumentExt as stored instruments.
                // Their Currency is copied into ISOCurrencySymbol explicitly, because the
                // differing names would not be matched by convention.
                expression.CreateMap<IHistoricalInstrument, InstrumentExt>().ConstructUsing((e) => new InstrumentExt(e.ID, orderDatabaseService, positionDatabaseService, tradeDatabaseService)).ForMember(dest => dest.ISOCurrencySymbol, opts => opts.MapFrom(src => src.Currency));
                // Account and IAccount each need their own rule, with identical construction, so
                // that either source type can map to AccountExt.
                expression.CreateMap<Account, AccountExt>().ConstructUsing((e) => new AccountExt(e.ID, tradeDatabaseService, cashTransactionDatabaseService, positionDatabaseService, orderDatabaseService, equityDatabaseService, secureDataDatabaseService));
                expression.CreateMap<IAccount, AccountExt>().ConstructUsing((e) => new AccountExt(e.ID, tradeDatabaseService, cashTransactionDatabaseService, positionDatabaseService, orderDatabaseService, equityDatabaseService, secureDataDatabaseService));
            });

            return mapperConfig;
        }
    }
}
