/*
 * Holds one static IB client and the import context for the process. Initialize stores the context
 * on every call and creates a new IBClient whenever _Initialized is false.
 */
using Krs.Ats.IBNet;
using System.Windows;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;

namespace InteractiveBrokers
{
    static class TWSConnectionService
    {
        static IBClient _IbClient;

        public static bool Connected { get; private set; }
        static bool _Initialized;

        static ImportContext _Context;

        public static void Initialize(ImportContext context)
        {
            _Context = context;
            if (!_Initialized)
            {
                _IbClient = new IBClient();
            }
        }

    }

   

}
