/*
 * Collects messages down an exception's InnerException chain, and finds the first exception in
 * that chain of a given type.
 */
namespace Obverel.Domain.Common.ExtensionMethods;

public static class ExceptionExtensionMethods
{
    public static string GetAllExceptionMessages(this Exception exception)
    {
        IList<string> partList = new List<string>();
        // The outer message is always included. An outer "A" wrapping an inner "B" gives "A; B".
        do
        {
            partList.Add(exception.Message);
            exception = exception.InnerException;
        } while(exception is not null);

        return string.Join("; ", partList);
    }

    public static T? GetSelfOrFirstInnerExceptionOfType<T>(this Exception exception) where T : Exception
    {
        // Recursion walks the InnerException chain and returns null once it runs out without a
        // match.
        if (exception is null || exception is T)
        {
            return (T)exception;
        }

        return GetSelfOrFirstInnerExceptionOfType<T>(exception.InnerException);
    }
}
