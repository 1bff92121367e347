using PriraTor.DomainControls.RepositoryEditors;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// The option type (call/put) editor under the name older grid layouts refer to.
    /// </summary>
    public class LegacyOptionTypeEditor : RepositoryItemOptionType
    {
    }
}
