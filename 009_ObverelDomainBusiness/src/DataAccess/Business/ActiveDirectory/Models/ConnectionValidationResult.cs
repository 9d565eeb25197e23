/*
 * Reports the outcome of a connection check: connection id, user DN, password status and validity,
 * all set once in the constructor.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public class ConnectionValidationResult
	{
		 public ConnectionValidationResult(int connectionId, string userDn, UserPasswordStatus passwordStatus, bool isValidConnection)
		 {
			 ConnectionId = connectionId;
			 UserDn = userDn;
			 PasswordStatus = passwordStatus;
			 IsValidConnection = isValidConnection;
		 }

		 public int ConnectionId { get; }
		 public string UserDn { get; }
		 public UserPasswordStatus PasswordStatus { get; }
		 public bool IsValidConnection { get; }

		 /// <summary>
		 /// Lets a result be tested directly as a condition; converting a null result throws.
		 /// </summary>
		 public static implicit operator bool(ConnectionValidationResult result) => result.IsValidConnection;
	}
}
