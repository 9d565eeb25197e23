/*
 * Base class that lets a derived class trace its own work without repeating its event id and class
 * name. The constructor captures the interactor, id and name once. Each protected helper forwards
 * to the matching TracingExtensionsMethods wrapper with those values and the compiler-supplied
 * caller member name. Trace and TraceAsync produce only before and after events, while
 * TraceWithResult and TraceWithResultAsync also log the returned value. DumpToString defers JSON
 * serialization of an object until the trace output actually asks for its text.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Text;
using Obverel.Domain.Common.Globals;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Obverel.Domain.Common.Interactors;

public abstract class TracingHelpers
{
    protected readonly ITracingInteractor TracingInteractor;
    protected readonly Globals.Globals.TraceEventID EventId;
    protected readonly string ClassName;

    protected TracingHelpers(ITracingInteractor tracingInteractor, Globals.Globals.TraceEventID eventID, string className)
    {
        EventId = eventID;
        ClassName = className;
        TracingInteractor = tracingInteractor;
    }

    /// <summary>
    /// Because callerMemberName is optional here, the name recorded is that of the derived-class
    /// method calling Trace, not of this helper.
    /// </summary>
    protected void Trace(Action methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        TracingExtensionsMethods.ExecuteActionWithBeforeAndAfterTraceSteps(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    /// <summary>
    /// Writes no result event; TraceWithResult is the variant that logs the returned value.
    /// </summary>
    protected TResult Trace<TResult>(Func<TResult> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        TracingExtensionsMethods.ExecuteResultGeneratorDelegateWithBeforeAndAfterTraceSteps(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    protected TResult TraceWithResult<TResult>(Func<TResult> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        TracingExtensionsMethods.ExecuteFuncWithBeforeAndAfterTraceSteps(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    /// <summary>
    /// Goes through the nested-task wrapper, so the supplied outer task is awaited twice before its
    /// action runs.
    /// </summary>
    protected async Task TraceAsync(Task<Task<Action>> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        await TracingExtensionsMethods.ExecuteActionWithBeforeAndAfterTraceStepsAsync(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    protected async Task<TResult> TraceAsync<TResult>(Func<Task<TResult>> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        await TracingExtensionsMethods.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    /// <summary>
    /// Takes the Func&lt;Task&gt; overload path, which also writes a result event holding the task
    /// object.
    /// </summary>
    protected async Task TraceAsync(Func<Task> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        await TracingExtensionsMethods.ExecuteFuncWithBeforeAndAfterTraceSteps(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    protected async Task<TResult> TraceWithResultAsync<TResult>(Func<Task<TResult>> methodToTrace, [CallerMemberName] string callerMemberName = "UnknownCallerMemberName") => 
        await TracingExtensionsMethods.ExecuteActionWithBeforeAfterAndResultTraceStepsAsync(TracingInteractor, methodToTrace, EventId, callerClassName: ClassName, callerMemberName: callerMemberName);

    /// <summary>
    /// Writes a plain verbose message under this class's event id, with no before/after pairing.
    /// </summary>
    protected void Trace(string message, params object[] traceMessageArguments) => 
        TracingInteractor.WriteTraceEvent(message, EventId, TraceEventType.Verbose, traceMessageArguments);

    /// <summary>
    /// Writes only whether the reference is null; the list's contents are not traced.
    /// </summary>
    protected void TraceIsListNull(object list) => 
        Trace("List is {0}", list == null ? "null" : "not null");

    protected void TraceArguments(params object[] traceMessageArguments)
    {
        // Builds one quoted placeholder per argument. For example, two arguments give the template
        // Passing in: ,'{0}','{1}'. With no arguments the template is just the prefix.
        StringBuilder template = new("Passing in: ");
        for (int argumentNumber = 0; argumentNumber < traceMessageArguments.Length; argumentNumber++)
        {
            // Doubled braces escape to literal braces, so each pass appends ,'{n}' where n is the
            // argument index.
            template.AppendFormat(",'{{{0}}}'", argumentNumber);
        }
        TracingInteractor.WriteTraceEvent(template.ToString(), EventId, TraceEventType.Verbose, traceMessageArguments);
    }

    /// <summary>
    /// Returns a wrapper instead of a string, so serialization runs only if the trace's text is
    /// requested, and at most once. A reference-type value is serialized as it stands at that first
    /// request.
    /// </summary>
    protected object DumpToString<TEntity>(TEntity value)
    {
        return new LazyToString(() =>
        {
            JsonSerializerSettings jsonSerializerSettings = new()
            {
                ContractResolver = new AllPropertiesResolver()
            };

            return JsonConvert.SerializeObject(value, jsonSerializerSettings);
        });
    }

    /// <summary>
    /// Caches the factory result in Lazy&lt;string&gt;, so repeated ToString calls reuse the first
    /// serialization.
    /// </summary>
    private class LazyToString
    {
        private readonly Lazy<string> _stringFactory;

        public LazyToString(Func<string> valueFactory)
        {
            _stringFactory = new(valueFactory);
        }

        public override string ToString()
        {
            return _stringFactory.Value;
        }
    }

    /// <summary>
    /// Clears the Ignored flag on every property the base resolver creates, so members marked to be
    /// skipped, for example with JsonIgnore, are still written.
    /// </summary>
    private class AllPropertiesResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);
            jsonProperty.Ignored = false;
            return jsonProperty;
        }
    }
}
