/*
 * Describes a split for one instrument on a date, with decimal From and To values as passed to
 * CreateSplitEvent, and a settable Fired flag.
 */
using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    using System;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface ISplitEvent : IEntityBase
    {
        //---------------------------------------------------------------

        DateTime Date { get; set; }

        bool Fired { get; set; }

        /// <summary>
        /// From and To are decimals, so fractional values are allowed.
        /// </summary>
        decimal From { get; set; }

        long InstrumentID { get; set; }

        decimal To { get; set; }

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
