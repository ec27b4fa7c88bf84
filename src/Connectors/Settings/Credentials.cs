/*
 * Carries the account a connector logs in with as read-only properties that only the constructor
 * sets. It stores each argument as given, with no null checks, and keeps CustomFields in the order
 * passed. AccountCustomField is a mutable name and value pair for the account's other fields.
 */
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public class Credentials : ICredentials
    {
        public Credentials(string username, string password, string domainId, string email, IReadOnlyList<AccountCustomField> customFields)
        {
            Username = username;
            Password = password;
            DomainId = domainId;
            Email = email;
            CustomFields = customFields;
        }

        public string Username { get; }

        public string Password { get; }

        public string DomainId { get; }

        public string Email { get; }

        public IReadOnlyList<AccountCustomField> CustomFields { get; }
    }

    /// <summary>
    /// A named value of an account beside its user name and password.
    /// </summary>
    public class AccountCustomField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
