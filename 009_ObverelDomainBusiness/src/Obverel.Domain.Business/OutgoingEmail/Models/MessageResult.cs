namespace Obverel.Domain.Business.OutgoingEmail.Models
{
	/// <summary>
	/// An object to communicate the results of an outgoing email attempt.
	/// </summary>
	public class MessageResult
	{
		/// <summary>
		/// Indicates if the model call was successful.
		/// </summary>
		public bool IsSuccessfulResult { get; set; }

		/// <summary>
		/// Additional information related to the call result.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Create a default successful result.
		/// </summary>
		public MessageResult() : this(true, null)
		{
		}

		/// <summary>
		/// Create a result with values.
		/// </summary>
		public MessageResult(bool isSuccessfulResult, string message)
		{
			IsSuccessfulResult = isSuccessfulResult;
			Message = message;
		}

		/// <summary>
		/// Generate a success message result with an optional message.
		/// </summary>
		public static MessageResult GenerateDefaultSuccessful(string message = null)
		{
			// Unlike the parameterless constructor, which leaves Message null, these factories
			// always produce a non-null Message.
			return new MessageResult(true, message ?? string.Empty);
		}

		/// <summary>
		/// Generate a failure message result with an optional message.
		/// </summary>
		public static MessageResult GenerateDefaultFailure(string message = null)
		{
			return new MessageResult(false, message ?? string.Empty);
		}

		/// <summary>
		/// Generate a failure message result with an exception.
		/// </summary>
		public static MessageResult GenerateDefaultFailureWithExceptionMessage(System.Exception ex)
		{
			// ToString() carries the exception type, message, inner exceptions and stack trace,
			// not just ex.Message. A null ex throws here.
			return new MessageResult(false, ex.ToString());
		}
	}
}
