/*
 * Builds an account's total equity series up to a settable end date, either on demand or
 * automatically.
 */
using System;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Calculations
{
    public interface ITotalEquityGenerator
    {
        DateTime EndDate { get; set; }
        void AutoGenerate(AccountExt account);
        void Generate(AccountExt account);
    }
}
