/*
 * Base class that converts stored records into model objects through the mapper it is given;
 * subclasses call Map for single records and MapEnumerable for sequences, and both go through the
 * same mapper instance, so its configuration decides how each record is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    /// <summary>
    /// Abstract service that relies at <see cref="IAutoMapperService"/>
    /// </summary>
    /// <typeparam name="TSource">Type from which converting is performing, usually it is <see cref="PriraTor.ObjectModel"/></typeparam>
    /// <typeparam name="TTarget">Type to which converting is performing, usually it is <see cref="PriraTor.Framework.ModelExtension"/></typeparam>
    public class ServiceBaseWithAutoMapper<TSource, TTarget>
    {
        /// <summary>
        /// Set once in the constructor and shared by every mapping call of the subclass.
        /// </summary>
        protected readonly IAutoMapperService _AutoMapperService;

        public ServiceBaseWithAutoMapper(IAutoMapperService autoMapperService)
        {
            _AutoMapperService = autoMapperService;
        }

        /// <summary>
        /// Maps value of type <typeparamref name="TSource"/> to the <typeparamref name="TTarget"/>
        /// using underlying <see cref="IAutoMapperService"/>
        /// </summary>
        /// <param name="source">Source object</param>
        /// <returns>Result of mapping.</returns>
        protected TTarget Map(TSource source) => _AutoMapperService.Map<TSource, TTarget>(source);

        /// <summary>
        /// Maps <see cref="IEnumerable{TSource}"/> to the <see cref="IEnumerable{TTarget}"/>
        /// </summary>
        /// <param name="source">
        /// Source collection that will be iterated for converting each item to
        /// the <see cref="IEnumerable{TTarget}"/> collection.
        /// </param>
        /// <returns>
        /// Returns <see cref="IEnumerable{TTarget}"/> index of currently returned yield items is
        /// exactly synchronized with index ot items returned by enumerable source
        /// </returns>
        protected IEnumerable<TTarget> MapEnumerable(IEnumerable<TSource> source)
        {
            // Runs lazily: nothing is mapped until the caller enumerates, each enumeration maps
            // every item again, and a null source fails only when enumeration starts.
            foreach (var src in source)
            {
                // One target per source item, in the same order.
                yield return Map(src);
            }
        }
    }
}
