using System.Collections.Generic;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Base class for all collections of CONTEXT LEVEL objects.
    /// </summary>

    public interface IEntityCollection<TEnd> : IEnumerable<TEnd>
    {

        /// <summary>
        /// Gets an enumerator over all of the contained items
        /// </summary>
        IEnumerator<TEnd> GetEnumerator();

    }
}
