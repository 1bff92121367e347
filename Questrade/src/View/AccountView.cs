/*
 * Holds a per-account record copied from a service account, with an Import flag added alongside
 * the type, number, status, primary and billing flags and client type.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

using Questrade.Model;

namespace Questrade.View
{
    [Obfuscation(Feature = "properties renaming")]
    public class AccountView
    {
        public UserAccountType Type { get; set; }
        public int Number { get; set; }
        public AccountStatus Status { get; set; }

        public bool IsPrimary { get; set; }
        public bool IsBilling { get; set; }
        public ClientAccountType ClientAccountType { get; set; }

        public bool Import { get; set; }

        /// <summary>
        /// Leaves Import false, Type Undefined and Status UnAllocated, since AccountStatus gives
        /// zero to UnAllocated.
        /// </summary>
        public AccountView()
        { }
        public AccountView( Account account )
        {
            this.Type = account.type;
            this.Number = account.number;
            this.Status = account.status;

            this.IsPrimary = account.isPrimary;
            this.IsBilling = account.isBilling;
            this.ClientAccountType = account.clientAccountType;

            // Accounts copied from the service start marked for import.
            this.Import = true;
        }
    }
}
