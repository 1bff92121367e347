/*
 * Resolves enum display text through the EnumTransformations resource manager.
 */
using System;
using PriraTor.Plugin;

namespace MT4_Connector
{
    internal class LocalizedEnumConverter : ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type, EnumTransformations.ResourceManager)
        { }
    }
}
