/*
 * Declares two internal enums: API versions and authorization outcomes.
 */
namespace Oanda
{
    internal enum ApiType
    {
        V1,
        V2
    }

    internal enum AuthorizationResult
    {
        Success,
        UserDenied,
        RandomDoesNotMatch,
        BrowserClosed
    }
}
