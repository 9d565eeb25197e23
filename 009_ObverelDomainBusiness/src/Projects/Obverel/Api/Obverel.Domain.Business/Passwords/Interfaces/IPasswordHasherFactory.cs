namespace Obverel.Domain.Business.Passwords.Interfaces;

public interface IPasswordHasherFactory
{
    /// <summary>
    /// Currently returns a new PasswordHasherV2 - some think this belongs as a default property on the
    /// <see cref="IPasswordHasher"/> interface, but that approach turned out to be troublesome for other
    /// services due to it being a static property that would accommodate other versions.
    /// Instead, this class simply exposes and encapsulates this decision behind a method so it can be easily
    /// changed in the future. For the same reason, its behavior is not reliant on state, hence it is
    /// implemented as a Singleton.
    /// </summary>
    IPasswordHasher GetDefaultHasher();
    /// <summary>
    /// Selects a hasher by version number. GetDefaultHasher gives whichever version is the current
    /// default.
    /// </summary>
    IPasswordHasher GetHasherForVersion(int version);
}
