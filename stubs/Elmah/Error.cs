// Stand-in for Elmah.Error (ELMAH is not served here): one logged error.
namespace Elmah;

public class Error
{
    /// <summary>
    /// ELMAH's Error also records message, type, source and host; this keeps none.
    /// </summary>
    public Error(Exception exception)
    {
        Exception = exception;
        Time = DateTime.Now;
    }

    public Exception Exception { get; }

    public DateTime Time { get; }
}
