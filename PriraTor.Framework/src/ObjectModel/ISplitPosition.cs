/*
 * Describes a split position for one account and instrument, running from a start date to an
 * optional end date, with a read-only IsClosed flag.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface ISplitPosition : IEntityBase
    {
        //---------------------------------------------------------------
        long AccountID { get; set; }
        /// <summary>
        /// EndDate is nullable, and CreateSplitPosition takes only the start date.
        /// </summary>
        DateTime? EndDate { get; set; }
        long InstrumentID { get; set; }
        bool IsClosed { get; }
        DateTime StartDate { get; set; }

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
