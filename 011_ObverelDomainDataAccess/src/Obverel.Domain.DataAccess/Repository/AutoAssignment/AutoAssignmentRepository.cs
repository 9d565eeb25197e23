/*
 * Switches an auto-assignment on or off and asks a stored procedure which auto-assignment, if any,
 * matches a set of issue attributes. SetActiveStatus writes the flag and audit fields, then reads
 * the flag back, so the caller gets the stored value rather than the requested one.
 * CheckAutoAssignment passes the attributes to spAutoAssignments_Chk and reshapes the first row
 * returned into a ViewAutoAssignment.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AutoAssignment.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models.Automation.AutoAssignment;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.AutoAssignment;

public class AutoAssignmentRepository : DapperRepository, IAutoAssignmentRepository, IActivatable
{
    private const string _spAutoAssignmentsChk = "spAutoAssignments_Chk";

    public AutoAssignmentRepository(
        IDbConnection connection, 
        ILogger<AutoAssignmentRepository> logger) 
        : base(connection, logger)
    {
    }


    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        // ModifiedDate here is local server time from DateTime.Now.
        var updateQuery = new Query("AutoAssignments")
            .AsUpdate(new
            {
                Active = isActive, 
                ModifiedBy = initiatingUserId, 
                ModifiedDate = DateTime.Now
            })
            .Where("AutoAssignmentsID", id);
        var updateCompiledQuery = Compile(updateQuery);

        await _connection.ExecuteAsync(
            updateCompiledQuery.Sql,
            updateCompiledQuery.NamedBindings);

        // Reads Active back after the update. If no row has this id, the query returns nothing and
        // ExecuteScalarAsync<bool> yields false.
        var selectQuery = new Query("AutoAssignments")
            .SelectRaw("Active")
            .Where("AutoAssignmentsID", id);
        var selectCompiledQuery = Compile(selectQuery);

        return await _connection.ExecuteScalarAsync<bool>(
            selectCompiledQuery.Sql,
            selectCompiledQuery.NamedBindings);
    }


    /// <summary>
    /// spAutoAssignments_Chk - check if there is an autoassignment set for given parameters
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public async Task<ViewAutoAssignment?> CheckAutoAssignment(AutoAssignmentsChkParams parameters)
    {
        // The anonymous object's property names become the procedure's parameter names, so they
        // must match it exactly, LocationIid spelling included. Only the first row is used if the
        // procedure returns several.
        var autoAssignment = await _connection.QueryFirstOrDefaultAsync<QueriedAutoAssignment?>(
            _spAutoAssignmentsChk, new
            {
                parameters.OrganizationID,
                parameters.ClassID,
                parameters.DepartmentID,
                parameters.LocationIid,
                parameters.IssueTypeID,
                parameters.SubTypeID1,
                parameters.SubTypeID2,
                parameters.SubTypeID3,
                parameters.SubTypeID4,
                parameters.PriorityID,
                parameters.ProjectID,
                parameters.SubmittedDate,
                parameters.UseCalendar
            }, 
            commandType: CommandType.StoredProcedure
        );

        return ViewAutoAssignmentTransform(autoAssignment);
    }
    
    private static ViewAutoAssignment? ViewAutoAssignmentTransform(QueriedAutoAssignment? queried)
    {
        // A null row means no auto-assignment applies. Otherwise the name, AssignUser and user
        // number form the assignee, and MatchString becomes Type.
        if (queried == null)
        {
            return null;
        }
        return new ViewAutoAssignment()
        {
            AssignedTo = new ReferencedUser(queried.AutoAssignToName, queried.AssignUser, queried.AutoAssignToUserNbr),
            Type = queried.MatchString
        };
    }
}
