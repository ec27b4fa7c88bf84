using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    /// <summary>
    /// The account a connector logs the user session in with.
    /// </summary>
    public interface ICredentials
    {
        /// <summary>
        /// The user name.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// The password.
        /// </summary>
        string Password { get; }

        /// <summary>
        /// The domain of the account.
        /// </summary>
        string DomainId { get; }

        /// <summary>
        /// The e-mail address.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// The account's custom fields, in order.
        /// </summary>
        IReadOnlyList<AccountCustomField> CustomFields { get; }
    }
}
