// Stand-in for Elmah.ErrorLog (ELMAH is not served here): the default error log keeps the most recent errors in
// memory, as ELMAH's MemoryErrorLog does.
namespace Elmah;

public class ErrorLog
{
    /// <summary>
    /// ELMAH's MemoryErrorLog keeps 15 errors by default; this always keeps 500.
    /// </summary>
    private const int _capacity = 500;
    private static readonly ErrorLog _default = new();
    private readonly LinkedList<Error> _errors = new();

    public static ErrorLog GetDefault(object context) => _default;

    public IReadOnlyCollection<Error> Errors
    {
        get { lock (_errors) { return _errors.ToList(); } }
    }

    public string Log(Error error)
    {
        lock (_errors)
        {
            _errors.AddFirst(error);
            if (_errors.Count > _capacity)
            {
                _errors.RemoveLast();
            }
        }

        return Guid.NewGuid().ToString();
    }
}
