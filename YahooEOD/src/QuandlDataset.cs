// The "dataset" object of a Quandl reply (QuandlResponse.dataset); the code in the tree reads none of its members.
namespace YahooEOD
{
    public class QuandlDataset
    {
    }
}
