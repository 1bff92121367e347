/*
 * Runs a database consistency check; it takes no arguments and returns nothing.
 */
namespace PriraTor.Framework.ServiceModel
{
    public interface IDatabaseConsistencyChecker
    {
        void Run();
    }
}
