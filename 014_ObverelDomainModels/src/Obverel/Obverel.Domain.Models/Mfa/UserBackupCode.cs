/*
 * Extends HashedPassword with a nullable id for a backup code.
 */
namespace Obverel.Domain.Models.Mfa;

public class UserBackupCode : HashedPassword
{
    public int? Id { get; set; }
}
