/*
 * Defines how callers obtain the framework instance currently in use.
 */
namespace PriraTor.Framework
{
    /// <summary>
    /// 提供获取当前PriraTorFramework的方法。
    /// </summary>
    public interface ICurrentFrameworkContextProvider
    {
        PriraTorFramework GetCurrentFramework();
    }
}
