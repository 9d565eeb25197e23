/*
 * Looks up and applies issue substatus rules. One lookup calls a stored procedure. The other
 * builds a SqlKata query over the event and rule tables, compiles it through the base class and
 * runs it with Dapper. ApplySubstatusRule then writes a chosen substatus onto an issue through
 * another stored procedure.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Automation;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class SubstatusRulesRepository : DapperRepository, ISubstatusRulesRepository
    {
        public SubstatusRulesRepository(IDbConnection connection, ILogger<SubstatusRulesRepository> logger) : base(connection, logger) { }

        public async Task<SubstatusRule?> GetApplicableSubstatusRule(int issueNbr, string userId, int? substatus, bool assignmentChanged, bool nextActionChanged, bool isWithNote, bool issueClosed)
        {
            var param = new DynamicParameters();
            // Closing an issue selects the CloseCustom action; every other edit uses EditCustom.
            param.Add("Action", issueClosed ? "CloseCustom" : "EditCustom");
            param.Add("IssueNbr", issueNbr);
            param.Add("UserID", userId);
            param.Add("SubStatusID", substatus);
            param.Add("AssignChange", assignmentChanged);
            param.Add("NAChange", nextActionChanged);
            param.Add("WithNote", isWithNote);

            // Returns the first row from the procedure, or null when it returns none.
            return await _connection.QueryFirstOrDefaultAsync<SubstatusRule?>("sp_SubstatusRuleProcess_Sel", param, null, null, CommandType.StoredProcedure);
        }

        public async Task<SubstatusRule?> GetApplicableSubstatusRule(
            int newSubStatusId,
            bool hasAssignedChanged,
            bool hasNextActionChanged,
            bool hasNoteBeenAdded,
            bool submitterIsInitiatingUser,
            bool submitterOrgIsInitiatingUserOrg,
            int eventTypeId = 5 // There are no substatus events for this type but we need access to the process orders in the substatus rules
            )
        {
            var query = new Query("SubstatusEvents as e")
                .Take(1)
                .Select(
                    "r.SubstatusProcessOrder",
                    "e.SubstatusEvent",
                    "r.SubstatusID",
                    "r.SubstatusConditionID")
                .LeftJoin("SubstatusRules as r", "r.SubstatusEventID", "e.SubstatusEventID")
                .WhereNotNull("r.SubstatusId")
                .Where(q1 => q1.Where("r.SubstatusConditionID", newSubStatusId).OrWhere("r.SubstatusConditionID", -1))
                .Where(q1 => q1
                    .When(hasAssignedChanged, q2 => q2.Where("e.SubstatusEventID", 2))
                    .When(hasNextActionChanged, q2 => q2.OrWhere("e.SubstatusEventID", 6))
                    .OrWhere("e.SubstatusEventID", eventTypeId)
                    .When(hasNoteBeenAdded, q2 => q2.OrWhere("e.SubstatusEventId", 1))
                    .When(hasNoteBeenAdded && submitterIsInitiatingUser, q2 => q2.OrWhere("e.SubstatusEventId", 7))
                    .When(hasNoteBeenAdded && submitterOrgIsInitiatingUserOrg, q2 => q2.OrWhere("e.SubstatusEventId", 8))
                )
                .OrderBy("r.SubStatusProcessOrder");

            var compiled = Compile(query);

            return await _connection.QueryFirstOrDefaultAsync<SubstatusRule?>(compiled.Sql, compiled.NamedBindings);
        }

        public async Task ApplySubstatusRule(int issueNbr, int substatus)
        {
            var param = new DynamicParameters();
            // The update is recorded under the fixed user ID System and without a note.
            param.Add("UserID", "System");
            param.Add("IssueNbr", issueNbr);
            param.Add("SubStatusID", substatus);
            param.Add("WithNote", false);

            await _connection.ExecuteAsync("sp_Issue_SubStatusID_Upd", param, null, null, CommandType.StoredProcedure);
        }
    }
}
