/*
 * Settings entry contract; Description and Name are hidden from property grids by
 * Browsable(false), while Index carries no such attribute.
 */
using System;
using System.ComponentModel;

namespace PriraTor.Common.Settings
{
    public interface ISettingsEntry
    {
        [Browsable(false)]
        string Description { get;}

        [Browsable(false)]
        string Name { get; }
        
        [Browsable(false)]
        void SetDefault();
    
        int Index {get;}

    }
}
