using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Models.Mfa;
using System.Text;

namespace Obverel.Domain.Business.Passwords
{
    using Encoding = System.Text.Encoding;

   using Encryption;

   // The empty byte array isn't used but it needs to meet the parameter restrictions
   public class LegacyPasswordHasher : IPasswordHasher
   {
      /// <summary>
      /// Every hash from this class is tagged with this id, and VerifyPasswordMatches rejects
      /// hashes that carry any other id.
      /// </summary>
      private const int _hasherId = (int)PasswordHasherFactory.HasherId.LegacyHasher;
      private const int _workFactor = 0;
      private static readonly byte[] _salt = [];

      public int Id => _hasherId;

      /// <summary>
      /// Hashes a password Using the internal legacy password hashing algorithm
      /// retuns the hashed password which is the encrypted input.
      /// </summary>
      /// <param name="password">The plain text password</param>
      /// <returns>The manipulated string which is the "hash" for old passwords</returns>
      public byte[] HashPassword(string password, byte[] salt, int workFactor)
         => Encoding.UTF8.GetBytes(ObverelSecurity.EncryptPlainTextObverelPassword(password.Replace("'", "''")));

      /// <summary>
      /// The shared empty salt and zero work factor are stored only to fill HashedPassword; the
      /// three-argument overload ignores both, so the result depends on the password alone.
      /// </summary>
      public HashedPassword HashPassword(string password)
         => new HashedPassword(HashPassword(password, _salt, _workFactor), _salt, _workFactor, Id);

      /// <summary>
      /// Verifies the plaintext password provided matches the one in the HashedPassword object
      /// provided
      /// </summary>
      /// <param name="password">The plaintext password to check</param>
      /// <param name="hashedPassword">The HashedPassword object containing the "hashed" password and workfactor</param>
      /// <returns>True if the passwords are the same</returns>
      /// <exception cref="ArgumentException">Thrown when the HasherId of the HashedPassword object does not match this Hasher type</exception>
      public bool VerifyPasswordMatches(string password, HashedPassword hashedPassword)
      {
         Throw.If<ArgumentException>(hashedPassword.HasherId != Id, "Trying to verify a hashed password with the wrong HasherId");

         var hashedPasswordBytes = HashPassword(password, _salt, _workFactor);
         // Quotes are doubled here exactly as in HashPassword so both byte forms are built from
         // the same text.
         var passwordBytes = Encoding.UTF8.GetBytes(password.Replace("'", "''"));

         return (hashedPassword.Hash.SequenceEqual(passwordBytes) && password.Any(char.IsAsciiLetter)) ||
                hashedPassword.Hash.SequenceEqual(hashedPasswordBytes);
      }

      /// <summary>
      /// Work factors are irrelevant for the legacy hasher.
      /// </summary>
      public int CalculateWorkFactorForDate(DateTime day)
      {
         // The date has no effect; every date gives 0.
         return CalculateWorkFactor();
      }

      /// <summary>
      /// Always zero for old hasher.
      /// </summary>
      public int CalculateWorkFactor()
      {
         return _workFactor;
      }

      public byte[] GenerateSalt() => _salt;

      /// <summary>
      /// The size is ignored and the same empty array is always returned.
      /// </summary>
      public byte[] GenerateSalt(int size) => GenerateSalt();
   }
}
