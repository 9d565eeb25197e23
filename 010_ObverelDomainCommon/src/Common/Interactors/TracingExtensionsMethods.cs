/*
 * Adds tracing to any ITracingInteractor in two ways: severity shortcuts that all end in
 * WriteTraceEvent, and wrappers that run a delegate between a before event and an after event.
 * Every wrapper funnels into one of two cores:
 * ExecuteResultGeneratorDelegateWithBeforeAndAfterTraceSteps for synchronous work, and
 * ExecuteFuncWithBeforeAndAfterTraceStepsAsync for awaited work. Both cores can time the call with
 * a Stopwatch that the pre-action event starts and the post-action event stops. Void actions are
 * adapted into result-returning delegates with a dummy value, and the result-writing variants add
 * a third event carrying the value. When the delegate throws, an error event is written under
 * TracingInteractorTraceEvent and the exception is rethrown unchanged.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Obverel.Domain.Common.Globals;

namespace Obverel.Domain.Common.Interactors;

public static class TracingExtensionsMethods
{
    /// <summary>
    /// Each of these shortcuts fixes only the TraceEventType and forwards the template, id and
    /// arguments unchanged.
    /// </summary>
    public static void WriteInformationTraceEvent(this ITracingInteractor tracingInteractor, string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, params object[] traceMessageArguments)
    {
        tracingInteractor.WriteTraceEvent(traceMessageTemplate, traceEventID, TraceEventType.Information, traceMessageArguments);
    }

    public static void WriteVerboseTraceEvent(this ITracingInteractor tracingInteractor, string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, params object[] traceMessageArguments)
    {
        tracingInteractor.WriteTraceEvent(traceMessageTemplate, traceEventID, TraceEventType.Verbose, traceMessageArguments);
    }

    public static void WriteWarningTraceEvent(this ITracingInteractor tracingInteractor, string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, params object[] traceMessageArguments)
    {
        tracingInteractor.WriteTraceEvent(traceMessageTemplate, traceEventID, TraceEventType.Warning, traceMessageArguments);
    }

    public static void WriteErrorTraceEvent(this ITracingInteractor tracingInteractor, string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, params object[] traceMessageArguments)
    {
        tracingInteractor.WriteTraceEvent(traceMessageTemplate, traceEventID, TraceEventType.Error, traceMessageArguments);
    }

    /// <summary>
    /// Passes the exception to WriteTraceEvent separately from the message arguments. A call whose
    /// third argument is not statically typed as Exception binds to the params overload above
    /// instead.
    /// </summary>
    public static void WriteErrorTraceEvent(this ITracingInteractor tracingInteractor, string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, Exception exception, params object[] traceMessageArguments)
    {
        tracingInteractor.WriteTraceEvent(traceMessageTemplate, traceEventID, TraceEventType.Error, exception, traceMessageArguments);
    }

    /// <summary>
    /// The exception's full ToString text becomes the message template itself, with no arguments.
    /// It is written under the tracing interactor's own event id, not one chosen by the caller.
    /// </summary>
    public static void WriteExceptionEvent<TException>(this ITracingInteractor tracingInteractor, TException exception) where TException : Exception
    {
        tracingInteractor.WriteErrorTraceEvent(exception.ToString(), Globals.Globals.TraceEventID.TracingInteractorTraceEvent);
    }

    /// <summary>
    /// The action is wrapped to return true so the synchronous core can run it; that dummy result
    /// is discarded and no result event is written. The compiler fills callerMemberName with the
    /// calling member's name unless it is passed explicitly, while callerClassName must be supplied
    /// or stays empty.
    /// </summary>
    public static void ExecuteActionWithBeforeAndAfterTraceSteps(this ITracingInteractor tracingInteractor,
                                                                 Action actionToExecute,
                                                                 Globals.Globals.TraceEventID traceEventID,
                                                                 bool shouldAddActionTimingInformation = false,
                                                                 TraceEventType traceEventType = TraceEventType.Verbose,
                                                                 string callerClassName = "",
                                                                 [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        ExecuteResultGeneratorDelegateWithBeforeAndAfterTraceSteps(tracingInteractor,
            () =>
            {
                actionToExecute();
                return true;
            },
            traceEventID,
            shouldAddActionTimingInformation,
            traceEventType,
            callerClassName,
            callerMemberName);
    }

    /// <summary>
    /// The outer task yields an inner task, which yields the action; both are awaited and then the
    /// action is invoked inside the traced region. Because the outer task is already created when
    /// passed in, its work may be under way before the before event is written.
    /// </summary>
    public static async Task ExecuteActionWithBeforeAndAfterTraceStepsAsync(this ITracingInteractor tracingInteractor,
                                                                            Task<Task<Action>> actionToExecuteAsync,
                                                                            Globals.Globals.TraceEventID traceEventID,
                                                                            bool shouldAddActionTimingInformation = false,
                                                                            TraceEventType traceEventType = TraceEventType.Verbose,
                                                                            string callerClassName = "",
                                                                            [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        await ExecuteFuncWithBeforeAndAfterTraceStepsAsync(tracingInteractor,
            async () =>
            {
                (await await actionToExecuteAsync)();
                return true;
            },
            traceEventID,
            shouldAddActionTimingInformation,
            traceEventType,
            callerClassName,
            callerMemberName);
    }

    /// <summary>
    /// After the before/after pair, writes a third event carrying the result. If the delegate
    /// throws, the exception leaves the core first and no result event is written.
    /// </summary>
    public static TResult ExecuteFuncWithBeforeAndAfterTraceSteps<TResult>(this ITracingInteractor tracingInteractor,
                                                                           Func<TResult> funcToExecute,
                                                                           Globals.Globals.TraceEventID traceEventID,
                                                                           bool shouldAddActionTimingInformation = false,
                                                                           TraceEventType traceEventType = TraceEventType.Verbose,
                                                                           string callerClassName = "",
                                                                           [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        TResult result = tracingInteractor.ExecuteResultGeneratorDelegateWithBeforeAndAfterTraceSteps(funcToExecute,
            traceEventID,
            shouldAddActionTimingInformation,
            traceEventType,
            callerClassName,
            callerMemberName);

        tracingInteractor.WriteActionExecutionResultTraceEvent(traceEventID,
            traceEventType,
            result);

        return result;
    }

    /// <summary>
    /// Adapts the task into one returning 0, starts the async core, and returns that task without
    /// awaiting it. The result event is therefore written immediately with the Task&lt;int&gt;
    /// object as its argument. Completion and any exception reach the caller through the returned
    /// task.
    /// </summary>
    public static Task ExecuteFuncWithBeforeAndAfterTraceSteps(this ITracingInteractor tracingInteractor,
                                                               Func<Task> funcToExecute,
                                                               Globals.Globals.TraceEventID traceEventID,
                                                               bool shouldAddActionTimingInformation = false, TraceEventType traceEventType = TraceEventType.Verbose,
                                                               string callerClassName = "",
                                                               [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        Task<int> returnValue = tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(
            async () =>
            {
                await funcToExecute();
                return 0;
            },
            traceEventID,
            shouldAddActionTimingInformation,
            traceEventType,
            callerClassName,
            callerMemberName);

        tracingInteractor.WriteActionExecutionResultTraceEvent(traceEventID,
            traceEventType,
            returnValue);

        return returnValue;
    }

    /// <summary>
    /// Awaits the async core, then writes the result event with the awaited value.
    /// </summary>
    public static async Task<TResult> ExecuteActionWithBeforeAfterAndResultTraceStepsAsync<TResult>(this ITracingInteractor tracingInteractor,
                                                                                                    Func<Task<TResult>> actionToExecute,
                                                                                                    Globals.Globals.TraceEventID traceEventID,
                                                                                                    bool shouldAddActionTimingInformation = false,
                                                                                                    TraceEventType traceEventType = TraceEventType.Verbose,
                                                                                                    string callerClassName = "",
                                                                                                    [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        TResult result = await ExecuteFuncWithBeforeAndAfterTraceStepsAsync(tracingInteractor,
            actionToExecute,
            traceEventID,
            shouldAddActionTimingInformation,
            traceEventType,
            callerClassName,
            callerMemberName);

        tracingInteractor.WriteActionExecutionResultTraceEvent(traceEventID,
            traceEventType,
            result);

        return result;
    }

    /// <summary>
    /// The Stopwatch exists only when timing is requested and is created stopped. Because
    /// WritePreActionTraceEvent starts it, the measured time includes writing the before event but
    /// not the after event.
    /// </summary>
    public static async Task<TResult> ExecuteFuncWithBeforeAndAfterTraceStepsAsync<TResult>(this ITracingInteractor tracingInteractor,
                                                                                                Func<Task<TResult>> delegateToExecuteAsync,
                                                                                                Globals.Globals.TraceEventID traceEventID,
                                                                                                bool shouldAddActionTimingInformation = false,
                                                                                                TraceEventType traceEventType = TraceEventType.Verbose,
                                                                                                string callerClassName = "",
                                                                                                [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        Stopwatch? stopwatch = shouldAddActionTimingInformation
            ? new()
            : null;

        TResult result;

        try
        {
            tracingInteractor.WritePreActionTraceEvent(traceEventID,
                traceEventType,
                callerClassName,
                callerMemberName,
                stopwatch);

            result = await delegateToExecuteAsync();

            tracingInteractor.WritePostActionTraceEvent(traceEventID,
                traceEventType,
                callerClassName,
                callerMemberName,
                stopwatch);
        }
        catch (Exception exception)
        {
            // Logs the failure and rethrows with the original stack. On this path the stopwatch is
            // left running and no after event is written.
            tracingInteractor.TraceExceptionDuringBeforeAfterCall(traceEventID,
                callerClassName,
                callerMemberName,
                exception);

            throw;
        }

        return result;
    }

    /// <summary>
    /// Mirrors the async core step for step: start timing and write the before event, run the
    /// delegate, then stop timing and write the after event. On an exception it writes the error
    /// event and rethrows instead.
    /// </summary>
    public static TResult ExecuteResultGeneratorDelegateWithBeforeAndAfterTraceSteps<TResult>(this ITracingInteractor tracingInteractor,
                                                                                              Func<TResult> resultGeneratorDelegate,
                                                                                              Globals.Globals.TraceEventID traceEventID,
                                                                                              bool shouldAddActionTimingInformation = false,
                                                                                              TraceEventType traceEventType = TraceEventType.Verbose,
                                                                                              string callerClassName = "",
                                                                                              [CallerMemberName] string callerMemberName = "UnknownCallerMemberName")
    {
        Stopwatch? stopwatch = shouldAddActionTimingInformation
            ? new()
            : null;

        TResult result;

        try
        {
            tracingInteractor.WritePreActionTraceEvent(traceEventID,
                traceEventType,
                callerClassName,
                callerMemberName,
                stopwatch);

            result = resultGeneratorDelegate();

            tracingInteractor.WritePostActionTraceEvent(traceEventID,
                traceEventType,
                callerClassName,
                callerMemberName,
                stopwatch);
        }
        catch (Exception exception)
        {
            tracingInteractor.TraceExceptionDuringBeforeAfterCall(traceEventID,
                callerClassName,
                callerMemberName,
                exception);

            throw;
        }

        return result;
    }

    /// <summary>
    /// The result is the single argument of a fixed template, so it appears however WriteTraceEvent
    /// renders its arguments.
    /// </summary>
    public static void WriteActionExecutionResultTraceEvent<TResult>(this ITracingInteractor tracingInteractor,
                                                                     Globals.Globals.TraceEventID traceEventID,
                                                                     TraceEventType traceEventType,
                                                                     TResult result)
    {
        tracingInteractor.WriteTraceEvent("Action execution result: {0}",
            traceEventID,
            traceEventType,
            result);
    }

    /// <summary>
    /// Returns Class.Member when a class name is given, otherwise just the member name. For
    /// example, ("Orders", "Save") gives Orders.Save, and ("", "Save") or a whitespace class name
    /// gives Save.
    /// </summary>
    private static string FormatClassAndMemberName(string className, string membername)
    {
        return !string.IsNullOrWhiteSpace(className)
            ? $"{className}.{membername}"
            : membername;
    }

    /// <summary>
    /// The third argument is a string, so this binds to the params overload of
    /// WriteErrorTraceEvent. The formatted caller, the original event id and the exception fill
    /// placeholders 0, 1 and 2, and the event itself is filed under TracingInteractorTraceEvent.
    /// </summary>
    public static void TraceExceptionDuringBeforeAfterCall(this ITracingInteractor tracingInteractor, Globals.Globals.TraceEventID traceEventID, string callerClassName, string callerMemberName, Exception exception)
    {
        tracingInteractor.WriteErrorTraceEvent("An exception occurred during the execution of the traced operation:  {0}.  Original Trace Event:  {1}. Exception:  {2}",
            Globals.Globals.TraceEventID.TracingInteractorTraceEvent, FormatClassAndMemberName(callerClassName, callerMemberName), traceEventID, exception);
    }

    public static void WritePreActionTraceEvent(this ITracingInteractor tracingInteractor, Globals.Globals.TraceEventID traceEventID, TraceEventType traceEventType, string callerClassName, string callerMemberName, Stopwatch? stopwatch)
    {
        // Timing starts here, not in the caller, so the stopwatch passed in should be fresh. A
        // null stopwatch skips timing.
        stopwatch?.Start();

        tracingInteractor.WriteTraceEvent("Before action execution in {0}.",
            traceEventID,
            traceEventType,
            FormatClassAndMemberName(callerClassName, callerMemberName));
    }

    public static void WritePostActionTraceEvent(this ITracingInteractor tracingInteractor,
                                                 Globals.Globals.TraceEventID traceEventID,
                                                 TraceEventType traceEventType,
                                                 string callerClassName,
                                                 string callerMemberName,
                                                 Stopwatch? stopwatch)
    {
        // Only when timing was requested does the after event use the alternate template carrying
        // the elapsed milliseconds.
        if (stopwatch != null)
        {
            stopwatch.Stop();

            tracingInteractor.WriteTraceEvent("After action execution in {0}.  Total action execution time:  {1} (ms)",
                traceEventID,
                traceEventType,
                FormatClassAndMemberName(callerClassName, callerMemberName),
                stopwatch.ElapsedMilliseconds);
        }
        else
        {
            tracingInteractor.WriteTraceEvent("After action execution in {0}.",
                traceEventID,
                traceEventType,
                FormatClassAndMemberName(callerClassName, callerMemberName));
        }
    }
}
