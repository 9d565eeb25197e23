/*
 * Wraps a synchronous or awaited step between two verbose trace events, Before and After, each
 * carrying the step description and the caller's member, file and line. All three public methods
 * build their messages through TraceStep.
 */
using System.Diagnostics;

namespace Obverel.Domain.Common.ExtensionMethods;

/// <summary>
/// Writes a trace event before and after a step, naming the step and the member that runs it.
/// </summary>
public static class TracingUtilities
{
    /// <summary>
    /// The caller-info parameters are plain optional values, so they stay empty or 0 unless passed;
    /// if step throws, the After event is not written and the exception propagates.
    /// </summary>
    public static void TraceBeforeAndAfterStep(this TraceSource traceSource, Action step, string stepDescription,
        string callingMemberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
    {
        TraceStep(traceSource, "Before", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
        step();
        TraceStep(traceSource, "After", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
    }

    public static async Task TraceBeforeAndAfterStepAsync(this TraceSource traceSource, Func<Task> stepAsync, string stepDescription,
        string callingMemberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
    {
        TraceStep(traceSource, "Before", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
        await stepAsync();
        TraceStep(traceSource, "After", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
    }

    public static async Task<TResult> TraceBeforeAndAfterStepAsync<TResult>(this TraceSource traceSource, Func<Task<TResult>> stepAsync, string stepDescription,
        string callingMemberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
    {
        TraceStep(traceSource, "Before", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
        // The result is held until the After event is written, then returned.
        TResult result = await stepAsync();
        TraceStep(traceSource, "After", stepDescription, callingMemberName, sourceFilePath, sourceLineNumber);
        return result;
    }

    /// <summary>
    /// A null traceSource writes nothing. Events use Verbose level and the DomainCommonTraceEvent
    /// id, giving messages such as Before Load rows (Run in Worker.cs:42).
    /// </summary>
    private static void TraceStep(TraceSource traceSource, string when, string stepDescription, string callingMemberName, string sourceFilePath, int sourceLineNumber)
        => traceSource?.TraceEvent(TraceEventType.Verbose, (int)Globals.Globals.TraceEventID.DomainCommonTraceEvent,
            $"{when} {stepDescription} ({callingMemberName} in {sourceFilePath}:{sourceLineNumber})");
}
