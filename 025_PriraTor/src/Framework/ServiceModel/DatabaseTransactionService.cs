/*
 * Exposes DALHelper.Transaction through IDatabaseTransactionService; the caller owns the returned
 * scope and ends it by disposing.
 */
using System;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
  class DatabaseTransactionService : IDatabaseTransactionService
  {
    public IDisposable Transaction()
    {
      return DALHelper.Transaction();
    }
  }
}
