// The rest of GoogleDownloader's IDataFeedPlugin members (that part of the class is not in the tree).
using System.Collections.Generic;
using PriraTor.Common;

namespace YahooEOD
{
    internal partial class GoogleDownloader
    {
        public bool Hidden => false;

        public IList<InstrumentType> SupportedAssetCategories => new[] { InstrumentType.Stock };

        public void ShowSetup()
        {
        }
    }
}
