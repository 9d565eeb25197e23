using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Models.Mfa;

using SecurityDriven.Inferno;
using SecurityDriven.Inferno.Kdf;
using SecurityDriven.Inferno.Mac;

namespace Obverel.Domain.Business.Passwords
{
   public class InfernoPasswordHasher : IPasswordHasher
   {
      private const int _workfactorEpoch = 2000;
      private const int _currentHasherId = (int)PasswordHasherFactory.HasherId.InfernoHasher;
      private const double _workFactorInitialPower = 3.1;
      private const double _workFactorPowerRateLimiter = 32.0;

      private static readonly CryptoRandom _cryptoRandom = new();

      public int Id => _currentHasherId;

      /// <summary>
      /// Hashes a password PBKDF2 using HMACSHA512, generates a
      /// 64 byte hash which is returned to the caller
      /// </summary>
      /// <param name="password">The plain text password</param>
      /// <param name="salt">A salt to be used int he hash</param>
      /// <param name="workFactor">The number of hash iterations</param>
      /// <returns>Hashed password bytes</returns>
      /// <exception cref="PasswordNullOrEmptyException">Thrown when password is null or empty</exception>
      public byte[] HashPassword(string password, byte[] salt, int workFactor)
      {
         if (string.IsNullOrEmpty(password))
         {
            throw new PasswordNullOrEmptyException();
         }

         var kdf = new PBKDF2(HMACFactories.HMACSHA512, password, salt, workFactor);
         return kdf.GetBytes(64);
      }

      /// <summary>
      /// Overload providing salt and work factor with all other values calculated
      /// </summary>
      /// <param name="password">The plain text password</param>
      /// <returns>A hashed password object</returns>
      public HashedPassword HashPassword(string password)
      {
         var salt = GenerateSalt();
         var workFactor = CalculateWorkFactor();
         return new HashedPassword(HashPassword(password, salt, workFactor), salt, workFactor, Id);
      }

      /// <summary>
      /// Verifies the plaintext password provided matches the one in the HashedPassword object
      /// provided
      /// </summary>
      /// <param name="password">The plaintextpassword to check</param>
      /// <param name="hashedPassword">The HashedPassword object containing the hashed password, salt and workfactor</param>
      /// <returns>True if the password are the same</returns>
      /// <exception cref="ArgumentException">Thrown when the HasherId of the HashedPassword object does not match this Hasher type</exception>
      public bool VerifyPasswordMatches(string password, HashedPassword hashedPassword)
      {
         Throw.If<ArgumentException>(hashedPassword.HasherId != Id, "Trying to verify a hashed password with the wrong HasherId");
         return HashPassword(password, hashedPassword.Salt, hashedPassword.WorkFactor).SequenceEqual(hashedPassword.Hash);
      }

      /// <summary>
      /// Calculates the work factor to be used to hash a password based on the year provided
      /// the year is taken as the difference to the epoch
      /// hashcost(year) = floor((year - epoch)^(3.1 + (year - epoch)/32))
      /// with an epoch of 2000
      /// </summary>
      /// <param name="day">The DateTime of the day to be used for calculation</param>
      /// <returns>A integer workfactor</returns>
      public int CalculateWorkFactorForDate(DateTime day)
      {
         var year = day.Year - _workfactorEpoch;
         return (int)Math.Pow(year, _workFactorInitialPower + (year / _workFactorPowerRateLimiter));
      }

      /// <summary>
      /// Calculates the work factor to be used to hash a password using the
      /// current Date
      /// </summary>
      /// <returns>A integer workfactor</returns>
      public int CalculateWorkFactor() => CalculateWorkFactorForDate(DateTime.Now);

      public byte[] GenerateSalt() => GenerateSalt(64);

      public byte[] GenerateSalt(int size) => _cryptoRandom.NextBytes(size);
   }
}
