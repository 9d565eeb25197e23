/*
 * Enums for LDAP connection security, user account control bits and password check outcomes.
 */
using System;

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
    [Serializable]
    public enum LdapSecurity
    {
        None = 193,
        SecureSocketsLayer = 3,
        /// <summary>
        /// Default is an alias of None, so both have the value 193.
        /// </summary>
        Default = None
    }
    [Flags]
    public enum UserAccountControlFlags
    {
        AccountLockedOut = 0x0010,
        PasswordDoesNotExpire = 0x10000,
        AccountDisabled = 0x2
    }
    public enum UserPasswordStatus
    {
        Invalid,
        Valid,
        LockedOut,
        Disabled,
        PasswordExpired,
        BadConnection
    }
}
