using Obverel.Domain.Common.Exceptions;

namespace Obverel.Domain.Common.Utilities
{
	/// <summary>
	/// Provides a set of methods which test a given condition and will throw an exception of a given type.
	/// </summary>
	/// <remarks>
	/// The intention of this class is to serve as a static implementation for enforcing a Design By Contract
	/// architecture throughout this entire application stack.  This is instituted by calls such as:  "Throw.If...".  By virtue of this
	/// convention - it is actually intended that both internal/external object users can determine whether given objects can throw an
	/// exception.
	/// </remarks>
	public static class Throw
	{
		/// <summary>
		/// Throws when the validator returns true, so each validator tests for the failing
		/// condition.
		/// </summary>
		private static void IfTestFails<TInstanceToTest, TException>(TInstanceToTest instanceToTest, Func<TInstanceToTest, bool> testValidator, string exceptionMessageIfTestFails)
			where TException : Exception
		{
			If<TException>(testValidator(instanceToTest), exceptionMessageIfTestFails);
		}

		/// <summary>
		/// Throws an exception of a given type (with a specific message associated with it) if the given boolean value is "True".
		/// </summary>
		/// <param name="exceptionShouldBeThrown">The determination of whether the function should throw an exception.</param>
		/// <param name="exceptionMessage">The message to apply to the newly-created and thrown exception - if the predicate value is "True".</param>
		public static void If<TException>(bool exceptionShouldBeThrown, string exceptionMessage)
			where TException : Exception
		{
			// TException needs a public constructor taking one string. Without it, Activator
			// throws MissingMethodException instead of the intended exception.
			if (exceptionShouldBeThrown)
			{
				// ReSharper disable ObjectCreationAsStatement
				throw (TException)Activator.CreateInstance(typeof(TException), exceptionMessage);
				// ReSharper restore ObjectCreationAsStatement
			}
		}

		/// <summary>
		/// NullException is the default type; use the generic overload to choose another.
		/// </summary>
		public static void IfIsNull(object objectToTest, string exceptionMessageIfTestFails)
		{
			Throw.IfIsNull<NullException>(objectToTest, exceptionMessageIfTestFails);
		}

		public static void IfIsNull<TException>(object objectToTest, string exceptionMessageIfTestFails)
			where TException : Exception
		{
			IfTestFails<object, TException>(objectToTest, o => o == null, exceptionMessageIfTestFails);
		}

		/// <summary>
		/// NullOrEmptyException is the default type.
		/// </summary>
		public static void IfIsNullOrEmpty(string stringToTest, string exceptionMessageIfTestFails)
		{
			Throw.IfIsNullOrEmpty<NullOrEmptyException>(stringToTest, exceptionMessageIfTestFails);
		}

		public static void IfIsNullOrEmpty<TException>(string stringToTest, string exceptionMessageIfTestFails)
			where TException : Exception
		{
			// Null and empty fail, but whitespace passes; IfIsNullEmptyOrWhiteSpace rejects
			// whitespace too.
			IfTestFails<string, TException>(stringToTest, string.IsNullOrEmpty, exceptionMessageIfTestFails);
		}

		/// <summary>
		/// NullEmptyOrWhiteSpaceException is the default type.
		/// </summary>
		public static void IfIsNullEmptyOrWhiteSpace(string stringToTest, string exceptionMessageIfTestFails)
		{
			Throw.IfIsNullEmptyOrWhiteSpace<NullEmptyOrWhiteSpaceException>(stringToTest, exceptionMessageIfTestFails);
		}

		public static void IfIsNullEmptyOrWhiteSpace<TException>(string stringToTest, string exceptionMessageIfTestFails)
			where TException : Exception
		{
			IfTestFails<string, TException>(stringToTest, string.IsNullOrWhiteSpace, exceptionMessageIfTestFails);
		}
	}
}
