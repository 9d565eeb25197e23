/*
 * Decrypts a stored password by id, returning the text with a validity flag.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.Interactors.Interfaces;

public interface ISecurePasswordStorage
{
    Task<(string ClearTextPassword, bool IsValid)> DecryptPassword(Guid passwordId);
}
