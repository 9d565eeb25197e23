/*
 * Maps a stored hasher id to an IPasswordHasher instance. Only the Inferno and Legacy ids produce
 * a hasher; the Pbkdf2 id and any other value throw NotImplementedException. New passwords use the
 * Inferno hasher.
 */
using Obverel.Domain.Business.Passwords.Interfaces;

namespace Obverel.Domain.Business.Passwords
{
   public class PasswordHasherFactory : IPasswordHasherFactory
   {
      public enum HasherId
      {
         LegacyHasher = 0,
         Pbkdf2Hasher = 2,
         InfernoHasher = 3,
      }

      public IPasswordHasher GetHasherForVersion(int version)
      {
         // The int-to-enum cast does not validate the value, so an unknown id reaches the default
         // branch and throws.
         return GetHasherForVersion((HasherId)version);
      }

      public static IPasswordHasher GetHasherForVersion(HasherId version)
      {
         switch (version)
         {
            case HasherId.InfernoHasher:
               return new InfernoPasswordHasher();
            case HasherId.LegacyHasher:
               return new LegacyPasswordHasher();
            case HasherId.Pbkdf2Hasher:
            default:
               throw new NotImplementedException();
         }
      }

      public IPasswordHasher GetDefaultHasher()
      {
         return GetHasherForVersion(HasherId.InfernoHasher);
      }
   }
}
