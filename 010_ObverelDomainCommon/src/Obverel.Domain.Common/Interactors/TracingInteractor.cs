/*
 * Writes trace events to a TraceSource, by default one named through nameof of the root namespace,
 * passing the event ID enum as its integer value and formatting the message only when arguments
 * are given; the exception overload appends the exception's text on a new line.
 */
using System;
using System.Diagnostics;

namespace Obverel.Domain.Common.Interactors
{
    public class TracingInteractor : ITracingInteractor
    {
        private readonly TraceSource _traceSource;

        public TracingInteractor() : this(new TraceSource(nameof(Obverel)))
        {
        }

        public TracingInteractor(TraceSource traceSource)
        {
            _traceSource = traceSource;
        }

        public void WriteTraceEvent(string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, TraceEventType traceEventType, params object[] traceMessageArguments)
        {
            _traceSource.TraceEvent(traceEventType, (int)traceEventID, FormatMessage(traceMessageTemplate, traceMessageArguments));
        }

        public void WriteTraceEvent(string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, TraceEventType traceEventType, Exception exception, params object[] traceMessageArguments)
        {
            _traceSource.TraceEvent(traceEventType, (int)traceEventID, $"{FormatMessage(traceMessageTemplate, traceMessageArguments)}{Environment.NewLine}{exception}");
        }

        private static string FormatMessage(string traceMessageTemplate, object[] traceMessageArguments)
        {
            // Without arguments the template is returned untouched, so braces in it need no
            // escaping; with arguments, string.Format throws if a placeholder index exceeds their
            // count.
            return traceMessageArguments is { Length: > 0 } ? string.Format(traceMessageTemplate, traceMessageArguments) : traceMessageTemplate;
        }
    }
}
