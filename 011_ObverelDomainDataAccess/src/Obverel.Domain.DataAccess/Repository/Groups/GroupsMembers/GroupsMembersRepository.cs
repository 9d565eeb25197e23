/*
 * Reads a user's group memberships through Dapper, using a SqlKata query compiled by the base
 * repository. It returns one row per distinct membership.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Groups.GroupsMembers.Interfaces;
using Obverel.Domain.Models.Group.GroupsMembers;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Groups.GroupsMembers
{
    public class GroupsMembersRepository(IDbConnection connection, ILogger<GroupsMembersRepository> logger)
        : DapperRepository(connection, logger), IGroupsMembersRepository
    {
        /// <summary>
        /// Group ids are looked up in the Users table through a second alias, so groups and users
        /// share that table. Because both joins are left joins, GroupIid or UserIid comes back null
        /// when no Users row matches.
        /// </summary>
        public async Task<IEnumerable<ViewGroupMember>> GetUsersGroupMemberships(string userId)
        {
            // The column aliases must match ViewGroupMember property names, since Dapper maps
            // result columns by name. Distinct collapses duplicate rows that the joins produce.
            var query = new SqlKata.Query("GroupsMembers as gm")
                .Select("gm.GroupMemberId as GroupMemberIid",
                    "gu.UserNbr as GroupIid",
                    "u.UserNbr as UserIid",
                    "gm.ModifiedBy as ModifiedBy"
                )
                .Distinct()
                .LeftJoin("Users as u", "u.UserId", "gm.UserId")
                .LeftJoin("Users as gu", "gu.UserId", "gm.GroupId")
                .Where("gm.UserID", userId);

            // Compile turns the SqlKata query into SQL text plus named parameters, so userId is
            // sent as a parameter.
            var (sql, namedBindings) = Compile(query);
            return await _connection.QueryAsync<ViewGroupMember>(sql, namedBindings);
        }
    }
}
