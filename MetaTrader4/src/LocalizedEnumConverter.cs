/*
 * Passes the given enum type and the EnumTransformations resource manager to the
 * ResourceEnumConverter base.
 */
using System;

using PriraTor.Plugin;

namespace PriraTor.MetaTrader4
{
    internal class LocalizedEnumConverter : ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type)
          : base(type, global::MetaTrader4.EnumTransformations.ResourceManager)
        {
        }
    }
}
