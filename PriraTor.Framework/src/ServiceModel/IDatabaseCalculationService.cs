/*
 * Declares calculation control: position assignment and calculation runs are IDisposable scopes,
 * availability checks block by default, and a wait with a timeout reports whether calculations
 * finished.
 */
namespace PriraTor.ServiceModel
{
    using System;

    public interface IDatabaseCalculationService
    {
        //---------------------------------------------------------------
        //
        //  Positions
        //
        //---------------------------------------------------------------

        IDisposable PositionAssignmentStart();


        //---------------------------------------------------------------

        bool CheckAvailability(bool block = true);
        
        IDisposable StartCalculation();

        bool WaitForCalculationsHaveFinished(int timeout);
        
    }
}
