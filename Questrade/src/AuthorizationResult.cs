/*
 * Lists the outcomes an authorization attempt can end with, from success to a closed browser or
 * user error.
 */
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Windows.Forms;

using Questrade.Model;
using Questrade.Service;

namespace Questrade
{
    internal enum AuthorizationResult
    {
        Success,
        UserDenied,
        RandomDoesNotMatch,
        BrowserClosed,
        UserError
    }
}
