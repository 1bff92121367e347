/*
 * A generic base class that gives subclasses typed Map and MapEnumerable helpers, fixed to one
 * source and target type pair, using the injected auto-mapper service.
 */
using System.Collections.Generic;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class ServiceBaseWithAutoMapper<TSource, TTarget>
    {
        protected readonly IAutoMapperService _AutoMapperService;

        public ServiceBaseWithAutoMapper(IAutoMapperService autoMapperService)
        {
            _AutoMapperService = autoMapperService;
        }

        protected TTarget Map(TSource source)
        {
            return _AutoMapperService.Map<TSource, TTarget>(source);
        }

        /// <summary>
        /// This is an iterator: nothing is mapped until the result is enumerated, and each new
        /// enumeration maps the items again. A null source throws only at enumeration.
        /// </summary>
        protected IEnumerable<TTarget> MapEnumerable(IEnumerable<TSource> source)
        {
            foreach (var item in source)
            {
                yield return Map(item);
            }
        }
    }
}
