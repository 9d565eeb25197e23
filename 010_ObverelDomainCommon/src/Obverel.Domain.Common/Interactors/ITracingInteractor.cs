/*
 * Contract for writing trace events from a message template and its arguments, tagged with an
 * application event ID and a System.Diagnostics event type; the second overload also takes an
 * exception.
 */
using Obverel.Domain.Common.Globals;
using System;
using System.Diagnostics;

namespace Obverel.Domain.Common.Interactors
{
    public interface ITracingInteractor
    {
        void WriteTraceEvent(string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, TraceEventType traceEventType, params object[] traceMessageArguments);
        void WriteTraceEvent(string traceMessageTemplate, Globals.Globals.TraceEventID traceEventID, TraceEventType traceEventType, Exception exception, params object[] traceMessageArguments);
    }
}
