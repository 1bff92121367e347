/*
 * Declares the settings the client reads and writes: bearer, access and refresh tokens, a live
 * flag, server addresses, authentication state and the selected account views.
 */
using System.Collections.Generic;

namespace Questrade.Service
{
    public interface IConfiguration
    {
        string Bearer { get; set; }

        bool Live { get; set; }

        string AuthenticationServerAddress { get; }

        string RefreshToken { get; set; }

        List<Questrade.View.AccountView> AccountViewList { get; set; }

        string AccessToken { get; set; }

        bool IsAuthenticated { get; }

        string ServerAddress { get; set;  }
    }
}
