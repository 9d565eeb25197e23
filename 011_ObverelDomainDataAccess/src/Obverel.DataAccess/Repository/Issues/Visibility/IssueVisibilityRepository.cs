/*
 * Looks up one user's department and internal-visibility flags in a single query that joins Users
 * to Departments and to the user's primary Organization. The query is built with SqlKata, compiled
 * by the base repository and run through Dapper to map onto UserDetails.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;
using Obverel.Domain.Models.Issue.Visibility;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Issues.Visibility
{
    public class IssueVisibilityRepository : DapperRepository, IIssueVisibilityRepository
    {
        public IssueVisibilityRepository(IDbConnection connection, ILogger<IssueVisibilityRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Dapper's QuerySingleAsync throws unless exactly one row comes back, so an unknown userId
        /// surfaces as an exception rather than null.
        /// </summary>
        public async Task<UserDetails> GetRequiredUserDetails(string userId)
        {
            // Left joins keep the user row when the department or organization is missing, and
            // COALESCE turns the missing values into 0. For example, a user with no department
            // gets DepartmentId 0 and IsInInternalDepartment false, and CONVERT(BIT) lets the
            // flags map onto booleans.
            var query = new Query("Users AS u")
                .LeftJoin("Departments AS d", "d.DepartmentID", "u.DepartmentID")
                .LeftJoin("Organizations AS o", "o.OrganizationID", "u.PrimaryOrganizationId")
                .Where("u.UserID", userId)
                .Select("u.UserId")
                .SelectRaw("COALESCE([u].[DepartmentID], 0) [DepartmentId]")
                .SelectRaw("CONVERT(BIT, COALESCE([d].[Internal], 0)) [IsInInternalDepartment]")
                .SelectRaw("CONVERT(BIT, COALESCE([o].[InternalIssues], 0)) [IsInInternalPrimaryOrganization]");

            var sqlQuery = Compile(query);

            var userDetails = await _connection.QuerySingleAsync<UserDetails>(sqlQuery.Sql, sqlQuery.NamedBindings);
            return userDetails;
        }
    }
}
