/*
 * Thrown when a password to hash is null or empty; the constructors forward an optional message
 * and inner exception.
 */
namespace Obverel.Domain.Business.Passwords
{
   public class PasswordNullOrEmptyException : System.Exception
   {
      public PasswordNullOrEmptyException()
      {
      }

      public PasswordNullOrEmptyException(string message)
        : base(message)
      {
      }

      public PasswordNullOrEmptyException(string message, System.Exception inner)
          : base(message, inner)
      {
      }
   }
}
