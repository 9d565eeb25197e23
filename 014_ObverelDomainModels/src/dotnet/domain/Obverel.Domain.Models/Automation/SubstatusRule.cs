/*
 * Immutable substatus rule: its order, event, substatus id and condition id are fixed once the
 * four-argument constructor assigns them, since the properties have no setters.
 */
namespace Obverel.Domain.Models.Automation;


public class SubstatusRule
{
        public short SubstatusProcessOrder { get; }
        public string SubstatusEvent { get; }
        public int SubstatusID { get; }
        public int SubstatusConditionID { get; }

        public SubstatusRule(short substatusProcessOrder, string substatusEvent, int substatusId,
                             int substatusConditionId) {
            SubstatusProcessOrder = substatusProcessOrder;
            SubstatusEvent = substatusEvent;
            SubstatusID = substatusId;
            SubstatusConditionID = substatusConditionId;
                             }

        /// <summary>
        /// Leaves every property at its default: zero for the numbers and null for SubstatusEvent.
        /// </summary>
        public SubstatusRule() { }
}
