/*
 * Finds the out-of-office calendar entry in effect right now for a user, and returns who is
 * unavailable and where their assignments and emails are routed. GetMainQuery builds and compiles
 * the SQL and adds the user parameter. Dapper reads the first result row, and TransformQueryToView
 * folds that flat row into three referenced users, returning null when nothing matched.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;
using Obverel.Domain.Models.Automation.OutOfOffice;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.OutOfOffice;
public class OutOfOfficeRepository : DapperRepository, IOutOfOfficeRepository
{
    public OutOfOfficeRepository(IDbConnection connection, ILogger<OutOfOfficeRepository> logger) : base(connection, logger) { }

    public async Task<ViewOutOfOfficeRouting> GetOutOfOfficeRouting(string userIdToCheck)
    {
        var query = GetMainQuery(userIdToCheck);

        // Only the first returned row is read, and the query sets no ORDER BY.
        var outOfOffice = await _connection.QueryFirstOrDefaultAsync<QueriedOutOfOfficeRouting>(query.Sql, query.NamedBindings);

        return TransformQueryToView(outOfOffice);
    }

    private SqlResult GetMainQuery(string userId)
    {
        // The window is inclusive at both ends and uses database-server time: an event starting at
        // 09:00 with 480 minutes matches from 09:00 through 17:00. A user also matches when
        // UnavailableUserID holds a group they belong to in GroupsMembers. The left joins keep the
        // event when a routing target is null.
        var query = new Query("CalEvents as ce")
            .Select([
                "ceu.CalEventUnavailableID as UnavailableId",
                "ceu.EventID             as EventId",
                "ceu.UnavailableUserID   as UnavailableUserId",
                "u.UserNbr               as UnavailableUserNbr",
                "u.DisplayName           as UnavailableUserName",
                "ceu.RouteAssignmentTo   as RouteAssignmentToUserId",
                "rat.UserNbr             as RouteAssignmentToUserNbr",
                "rat.DisplayName         as RouteAssignmentToUserName",
                "ceu.RouteEmailTo        as RouteEmailToUserId",
                "reu.UserNbr             as RouteEmailToUserNbr",
                "reu.DisplayName         as RouteEmailToUserName",
                "ce.StartDate            as StartDate",
                "ce.DurationMinutes      as DurationMinutes"])
            .SelectRaw("DATEADD(MINUTE, [ce].[DurationMinutes], [ce].[StartDate]) as [OutOfOffice]")
            .Join("CalEventUnavailable as ceu", "ce.EventID", "ceu.EventID", "=", "inner join")
            .LeftJoin("Users as u", "ceu.UnavailableUserID", "u.UserID")
            .LeftJoin("Users as rat", "ceu.RouteAssignmentTo", "rat.UserID")
            .LeftJoin("Users as reu", "ceu.RouteEmailTo", "reu.UserID")
            .Where("ce.EventType", "OutOfOffice")
            .WhereRaw(@"
                        ce.StartDate <= GETDATE() 
                        AND DATEADD(MINUTE, ce.DurationMinutes, ce.StartDate) >= GETDATE()
                        AND 
                        (
                            [ceu].[UnavailableUserID] = @UserID 
                            OR EXISTS 
                            (
                                SELECT [gm].[UserID] 
                                FROM [GroupsMembers] [gm]
                                WHERE [gm].[GroupID] = [ceu].[UnavailableUserID]
                                AND [gm].[UserID] = @UserID
                            )
                        )
                    ");


        var compiled = Compile(query);
        // The raw WHERE text references @UserID, which SqlKata did not bind, so the value is added
        // to the compiled bindings after Compile.
        compiled.NamedBindings.Add("UserID", userId);

        return compiled;
    }

    private ViewOutOfOfficeRouting TransformQueryToView(QueriedOutOfOfficeRouting queried)
    {
        // No active event gives null rather than an empty view.
        if (queried == null)
        {
            return null;
        }

        // Each ReferencedUser is built even when its ids are null, for example when no email route
        // is set.
        return new ViewOutOfOfficeRouting()
        {
            UnavailableId = queried.UnavailableId,
            EventId = queried.EventId,
            DurationMinutes = queried.DurationMinutes,
            StartDate = queried.StartDate,
            EndDate = queried.EndDate,

            UnavailableUser = new ReferencedUser
            (
                name: queried.UnavailableUserName,
                systemId: queried.UnavailableUserId,
                userIid: queried.UnavailableUserNbr
            ),

            RouteAssignmentTo = new ReferencedUser
            (
                name: queried.RouteAssignmentToUserName,
                systemId: queried.RouteAssignmentToUserId,
                userIid: queried.RouteAssignmentToUserNbr
            ),

            RouteEmailTo = new ReferencedUser
            (
                name: queried.RouteEmailToUserName,
                systemId: queried.RouteEmailToUserId,
                userIid: queried.RouteEmailToUserNbr
            )
        };
    }

}
