using Obverel.Domain.Models.Mfa;
using System;

namespace Obverel.Domain.Business.Passwords.Interfaces
{
    public interface IPasswordHasher
    {
        /// <summary>
        /// This integral value identifies the specific version of this password hashing algorithm.
        /// It will be used to choose the right algorithm when verifying existing passwords. When
        /// designing new versions, this value cannot conflict with any prior version.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Implementations should compute and return a hash of the provided password.
        /// </summary>
        /// <param name="password">Raw text password</param>
        /// <param name="salt">Random unique value to be added to the password</param>
        /// <param name="workFactor">Required by some algorithms to define the number of hasing iterations.</param>
        byte[] HashPassword(string password, byte[] salt, int workFactor);

        /// <summary>
        /// Implementations should construct a salt, compute a hash of the provided password,
        /// and encapsulate all of these details in a HashedPassword instance.
        /// </summary>
        /// <param name="password">Raw text password</param>
        HashedPassword HashPassword(string password);

        /// <summary>
        /// Implementations should compute an identical hash of the provided password
        /// and compare that to the provided hashedPassword. This comparision should be time
        /// safe when appropriate. 
        /// </summary>
        bool VerifyPasswordMatches(string password, HashedPassword hashedPassword);

        /// <summary>
        /// Computes an integral value for use as a work factor argument. As CPUs continue to get faster the
        /// work factor must be increased over time to keep pace with the cracking technology of the day.
        /// Evidence of the year is stored in the hash, so as an example. It has seemed reasonable to use the
        /// current year as the work factor.
        /// </summary>
        int CalculateWorkFactorForDate(DateTime day);

        /// <summary>
        /// Uses the CalculateWorkFactorForDateTime with the value of DateTime.UtcNow.
        /// </summary>
        int CalculateWorkFactor();

        /// <summary>
        /// Generates a salt of the default size for a hash.
        /// </summary>
        byte[] GenerateSalt();

        /// <summary>
        /// Generates a salt of the specified size for a hash.
        /// </summary>
        /// <param name="size">The desired size of the salt.</param>
        byte[] GenerateSalt(int size);
    }
}
