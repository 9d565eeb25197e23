/*
 * Reads, creates and updates groups, which are stored as rows of the Users table whose RecordType
 * is "Group". SqlKata builds most queries, and Dapper runs them over the connection and Compile
 * helper inherited from the base class. Reads start from GroupQueryBuilder's base query plus
 * filters, and ValidateAndDecodeGroup turns the stored legacy-encoded text back into plain values.
 * Create settles the string ID, inserts the row, then writes permissions and a primary
 * organization membership. Update loads the old row first, writes encoded fields, syncs
 * permissions, primary organization and round-robin state, and then runs an auto-assignment
 * cleanup procedure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;
using SqlKata;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.QueryBuilder;

namespace Obverel.Domain.DataAccess.Repository
{
    /// <summary>
    /// Groups share the Users table with other record types, so every existence check below also
    /// requires RecordType "Group" and a null SystemUser.
    /// </summary>
    public class GroupRepository : DapperRepository, IGroupRepository
    {
        /// <summary>
        /// Read only in GetFieldsToUpdate, where the feature state decides whether DepartmentId is
        /// written on update.
        /// </summary>
        readonly ICachedParametersRepository _cachedParametersRepository;

        /// <summary>
        /// Create inserts permissions and Update replaces them, both keyed by the group's string Id
        /// rather than its number.
        /// </summary>
        readonly IPermissionsRepository _permissionsRepository;

        /// <summary>
        /// Used only by Update when the primary organization changes; Create writes
        /// OrganizationsMembers directly with its own SQL.
        /// </summary>
        readonly IOrganizationMembershipRepository _organizationMembershipRepository;

        public GroupRepository(IDbConnection connection, ILogger<GroupRepository> logger, IPermissionsRepository permissionsRepository, ICachedParametersRepository cachedParametersRepository, IOrganizationMembershipRepository organizationMembershipRepository) : base(connection, logger)
        {
            _permissionsRepository = permissionsRepository;
            _cachedParametersRepository = cachedParametersRepository;
            _organizationMembershipRepository = organizationMembershipRepository;
        }

        /// <summary>
        /// Uses a one-value Equals filter on the string Id, takes the first row and decodes it, so
        /// the result is null both when no row matches and when the row has GroupNumber 0.
        /// </summary>
        public async Task<Group> GetByIdAsync(string groupId)
        {
            GroupFilter filter = new GroupFilter
                {
                    Id = new StringFilter
                        {
                            Type = StringMatchType.Equals,
                            Values = new List<string>{ groupId }
                        }
                };
            var query = GenerateFilteredQuery(filter);
            var sqlResult = Compile(query);
            var re = await _connection.QueryFirstOrDefaultAsync<Group>(sqlResult.Sql, sqlResult.NamedBindings);
            return ValidateAndDecodeGroup(re);
        }
        
        /// <summary>
        /// Same lookup keyed by the numeric group number; Update depends on this overload to load
        /// the row it is about to change.
        /// </summary>
        public async Task<Group> GetByIdAsync(int groupNbr)
        {
            GroupFilter filter = new GroupFilter
                {
                    GroupNumber = new IntFilter
                        {
                            Type = IntMatchType.Equals,
                            Values = new List<int>{ groupNbr }
                        }
                };
            var query = GenerateFilteredQuery(filter);
            var sqlResult = Compile(query);
            var re = await _connection.QueryFirstOrDefaultAsync<Group>(sqlResult.Sql, sqlResult.NamedBindings);
            return ValidateAndDecodeGroup(re);
        }

        /// <summary>
        /// Synchronous twin of the string-Id async lookup; the filter must stay identical so both
        /// paths return the same group.
        /// </summary>
        public Group GetById(string groupId)
        {
            GroupFilter filter = new GroupFilter
            {
                Id = new StringFilter
                {
                    Type = StringMatchType.Equals,
                    Values = new List<string> { groupId }
                }
            };
            var query = GenerateFilteredQuery(filter);
            var sqlResult = Compile(query);
            var re = _connection.QueryFirstOrDefault<Group>(sqlResult.Sql, sqlResult.NamedBindings);
            return ValidateAndDecodeGroup(re);
        }

        /// <summary>
        /// Synchronous twin of the numeric lookup.
        /// </summary>
        public Group GetById(int groupNbr)
        {
            GroupFilter filter = new GroupFilter
            {
                GroupNumber = new IntFilter
                {
                    Type = IntMatchType.Equals,
                    Values = new List<int> { groupNbr }
                }
            };
            var query = GenerateFilteredQuery(filter);
            var sqlResult = Compile(query);
            var re = _connection.QueryFirstOrDefault<Group>(sqlResult.Sql, sqlResult.NamedBindings);
            return ValidateAndDecodeGroup(re);
        }

        /// <summary>
        /// Adds paging from the same filter object. Rows are read as PagedGroups so each one can
        /// also carry TotalItems, and ValidateAndDecodeGroup is passed as the per-row converter.
        /// </summary>
        public async Task<Paged<Group>> GetPaged(GroupFilter filter)
        {
            var query = GenerateFilteredQuery(filter)
                .AddPaging(filter);
            var sqlResult = Compile(query);
            return await _connection.QueryPagedResourceAsync<PagedGroups, Group>(sqlResult, ValidateAndDecodeGroup);
        }
        
        /// <summary>
        /// Builds the same query as GenerateFilteredQuery. Decoding and the null filter are
        /// deferred LINQ, so they run when the caller enumerates, and rows with GroupNumber 0
        /// silently drop out.
        /// </summary>
        public async Task<IEnumerable<Group>> Get(GroupFilter filter)
        {
            var query = GroupQueryBuilder.GetBaseQuery()
                .AddFilters(filter);
            var sqlResult = Compile(query);
            return (await _connection.QueryAsync<Group>(sqlResult.Sql,sqlResult.NamedBindings)).Select(ValidateAndDecodeGroup).Where(g => g != null);
        }
        
        /// <summary>
        /// Shared by the ID lookups and GetPaged so they all start from one base query.
        /// </summary>
        static Query GenerateFilteredQuery(GroupFilter filter)
        {
            return GroupQueryBuilder.GetBaseQuery()
                .AddFilters(filter);
        }
        
        /// <summary>
        /// Returns null for a missing row or GroupNumber 0, otherwise a new Group rather than a
        /// changed input. DisplayName uses a different decoder from Email, Id, Sms and Phone, and
        /// the names, department, permissions and audit fields are copied as stored.
        /// </summary>
        static Group ValidateAndDecodeGroup(Group encodedGroup)
        {
            if (encodedGroup == null || encodedGroup.GroupNumber == 0)
            {
                return null;
            }

            return new Group
            {
                DepartmentId = encodedGroup.DepartmentId,
                DisplayName = LegacyEncoding.DoubleApostropheAndGreaterThanLessThanSymbols.Decode(encodedGroup.DisplayName),
                Email = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedGroup.Email),
                FirstName = encodedGroup.FirstName,
                GroupNumber = encodedGroup.GroupNumber,
                Id = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedGroup.Id),
                IsActive = encodedGroup.IsActive,
                IsRoundRobin = encodedGroup.IsRoundRobin,
                LastName = encodedGroup.LastName,
                Sms = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedGroup.Sms),
                Phone = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedGroup.Phone),
                IsAgentOnly = encodedGroup.IsAgentOnly,
                PrimaryOrganizationId = encodedGroup.PrimaryOrganizationId,
                Permissions = encodedGroup.Permissions,
                ModifiedByUserNumber = encodedGroup.ModifiedByUserNumber,
                CreatedByUserNumber = encodedGroup.CreatedByUserNumber,
                CreatedDate = encodedGroup.CreatedDate,
                ModifiedDate = encodedGroup.ModifiedDate
            };
        }

        /// <summary>
        /// The ID must be settled before the insert because permissions and the membership row are
        /// keyed by it. The returned number is the identity read back by InsertGroup.
        /// </summary>
        public async Task<int> Create(AddGroup groupToCreate, string actingUserId)
        {
            await DetermineGroupIdIfNotProvided(groupToCreate);

            var groupNumber = await InsertGroup(groupToCreate, actingUserId);

            await _permissionsRepository.InsertPermissions(groupToCreate.Id, groupToCreate.Permissions, actingUserId);

            // The one membership written marks the new group's primary organization with both
            // access flags set to true.
            await ApplyOrganizationMemberships(actingUserId, new []
            {
                new OrganizationMembership {
                    AllowIssueEditingWithEditPermissions = true,
                    CanViewUsers = true,
                    Id = groupToCreate.PrimaryOrganizationId,
                    IsPrimary=true
                }
            }, groupToCreate.Id);

            return groupNumber;
        }

        /// <summary>
        /// The group number must belong to an existing group. GetByIdAsync returns null otherwise,
        /// and reading oldGroup's properties would then throw before anything is written.
        /// </summary>
        public async Task Update(UpdateGroup groupToUpdate, string initiatingUserId)
        {
            var oldGroup = await GetByIdAsync(groupToUpdate.GroupNumber);
            // Computed from the row as it was before the update, so memberships are touched only
            // when the organization actually changes.
            var didPrimaryOrganizationIdChange = oldGroup.PrimaryOrganizationId != groupToUpdate.PrimaryOrganizationId;
            var queryForUpdate = new Query("Users")
                .Where("UserNbr", groupToUpdate.GroupNumber);
            // The field list writes UserId back as oldGroup.Id, so an update never changes the
            // group's string ID. That is why the later calls key on oldGroup.Id.
            var fieldsToUpdateDictionary = await GetFieldsToUpdate(groupToUpdate, initiatingUserId, oldGroup);
            var sqlResult = Compile(queryForUpdate.AsUpdate(fieldsToUpdateDictionary));

            await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);

            await _permissionsRepository.UpdatePermissions(oldGroup.Id, groupToUpdate.Permissions, initiatingUserId);
            if (didPrimaryOrganizationIdChange)
            {
                // The old primary entry is removed before the new one is marked, so the two steps
                // run in that order.
                await _organizationMembershipRepository.RemoveOldPrimaryOrganizationFromMemberships(oldGroup.Id, oldGroup.PrimaryOrganizationId, initiatingUserId);
                await _organizationMembershipRepository.SetNewPrimaryOrganizationAsPrimaryInMemberships(
                    groupToUpdate.PrimaryOrganizationId, initiatingUserId, oldGroup.Id);
            }
            
            
            //ALso, if they were a round robin and are no longer a round robin... we have to remove all round robin entries for them.
            if (oldGroup.IsRoundRobin)
            {
                // A group that was round-robin and no longer is has all its RoundRobin rows
                // deleted.
                if (!groupToUpdate.IsRoundRobin)
                {
                    await RemoveRoundRobin(oldGroup.GroupNumber, initiatingUserId);
                }
            }
            else
            {
                // A group that becomes round-robin gets one RoundRobin row; if the flag is
                // unchanged, nothing happens.
                if (groupToUpdate.IsRoundRobin)
                {
                    await SetRoundRobin(oldGroup.GroupNumber, initiatingUserId);
                }
            }

            // Runs last so the procedure sees the group's new active state, organization and
            // round-robin rows. Only the acting user is passed, not the group.
            await InactivateInvalidAutoAssignments(initiatingUserId);
        }
        
        /// <summary>
        /// Calls the stored procedure by name. Dapper maps the anonymous object's property to a
        /// parameter named initiatingUserId.
        /// </summary>
        async Task InactivateInvalidAutoAssignments(string initiatingUserId)
        {
            var spName = "spInactivateInvalidAutoAssignments";
            await _connection.ExecuteAsync(spName, new
            {
                initiatingUserId
            }, commandType: CommandType.StoredProcedure);
        }
        
        /// <summary>
        /// UserTypeID is 1 for agent-only and 2 otherwise, Inactive is the negation of IsActive,
        /// and ModifiedDate is local server time. Text fields are encoded with the same encoders
        /// InsertGroup uses, so stored values stay in one format.
        /// </summary>
        async Task<Dictionary<string, object>> GetFieldsToUpdate(UpdateGroup groupToUpdate, string initiatingUserId, Group oldGroup)
        {
            var updateUserDictionary = new Dictionary<string, object>
            {
                {"PrimaryOrganizationId", groupToUpdate.PrimaryOrganizationId},
                {"UserId", oldGroup.Id},
                {"UserTypeID", groupToUpdate.IsAgentOnly ? 1 : 2},
                {"Inactive", !groupToUpdate.IsActive},
                {"DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(groupToUpdate.DisplayName)},
                {"Phone", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToUpdate.Phone)},
                {"EMail", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToUpdate.Email)},
                {"Pager", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToUpdate.Sms)},
                {"modifiedBy", initiatingUserId},
                {"ModifiedDate", DateTime.Now},
            };
            // DepartmentId is written only when departments are enabled, and a null department
            // becomes 0. With the feature off, the stored department is left as it was.
            var featureSettings = await _cachedParametersRepository.GetApplicationFeatureState();
            if (featureSettings.IsDepartmentsEnabled)
            {
                updateUserDictionary.Add("DepartmentId", groupToUpdate.DepartmentId ?? 0);
            }

            return updateUserDictionary;
        }

        /// <summary>
        /// Changes the passed AddGroup in place, and Create then reads that Id. When no Id is
        /// given, the method starts from the table's next identity value and prefixes zeros until
        /// the string is unused. For example, if IDENT_CURRENT is 41, it tries "42"; if that
        /// exists, it tries "042", then "0042".
        /// </summary>
        async Task DetermineGroupIdIfNotProvided(AddGroup groupToCreate)
        {
            if (string.IsNullOrWhiteSpace(groupToCreate.Id))
            {
                // IDENT_CURRENT only predicts the next identity value; it reserves nothing. The
                // number InsertGroup later receives can differ from the one used for the ID.
                var nextKeyDesired = await _connection.QueryFirstOrDefaultAsync<int>("SELECT IDENT_CURRENT('Users') + 1");
                string desiredGroupId = nextKeyDesired.ToString();
                // DoesExist(string) counts only non-system Group rows, so an ID already held by
                // another kind of Users row does not count as taken here.
                var foundAlreadyExists = await DoesExist(desiredGroupId);
                while (foundAlreadyExists)
                {
                    desiredGroupId = $"0{desiredGroupId}";
                    foundAlreadyExists = await DoesExist(desiredGroupId);
                }

                groupToCreate.Id = desiredGroupId;
            }
        }
        
        /// <summary>
        /// Dapper runs the INSERT once for each element of the sequence. The statement writes only
        /// UserId, OrganizationId, the two access flags and ModifiedBy.
        /// </summary>
        async Task ApplyOrganizationMemberships(string initiatingUserId, IEnumerable<OrganizationMembership> newMemberships, string memberUserId)
        {
            await _connection.ExecuteAsync(@"
                INSERT INTO OrganizationsMembers
                    (UserId, OrganizationId, AllowIssueEditingWithEditPermissions, CanViewUsers, ModifiedBy)
                    VALUES (@memberUserId, @Id, @AllowIssueEditingWithEditPermissions, @CanViewUsers, @initiatingUserId)",
                newMemberships.Select(membership => new {
                    memberUserId,
                    membership.Id,
                    membership.AllowIssueEditingWithEditPermissions,
                    membership.CanViewUsers,
                    initiatingUserId
                })
            );
        }

        /// <summary>
        /// With returnId set to true, SqlKata appends a select of the new identity, which is read
        /// back as the group number. Unlike the update path, DepartmentId is always written here,
        /// with null becoming 0.
        /// </summary>
        async Task<int> InsertGroup(AddGroup groupToAdd,string initiatingUserId)
        {
            var query = new Query("Users")
                .AsInsert(new
                {
                    groupToAdd.Id,
                    groupToAdd.PrimaryOrganizationId,
                    RecordType = "Group",
                    ModifiedBy = initiatingUserId,
                    UserTypeId = groupToAdd.IsAgentOnly ? 1 : 2,
                    Inactive = !groupToAdd.IsActive,
                    DisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(groupToAdd.DisplayName),
                    StartWasher = false,
                    SetDefaultForm = true,
                    Phone = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToAdd.Phone),
                    EMail = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToAdd.Email),
                    //The legacy app will throw an error due to the getpin.asp trying to read null as a value.
                    Pager = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(groupToAdd.Sms) ?? "",
                    DepartmentId = groupToAdd.DepartmentId ?? 0,
                    ReceivesWorkflowQNotificationEmails = true,
                    LTE_NbrLinesPerPage=1,
                    LTE_NbrLinesPerLine=1,
                }, returnId: true);
            var sqlResult = Compile(query);
            var groupNumber = await _connection.QueryFirstOrDefaultAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            // The RoundRobin row needs the new group number, so it can only be inserted after the
            // Users insert returns.
            if (groupToAdd.IsRoundRobin)
            {
                await SetRoundRobin(groupNumber, initiatingUserId);
            }

            return groupNumber;
        }

        /// <summary>
        /// Inserts one RoundRobin row for the group, stamped with the acting user and local time.
        /// It does not check whether a row already exists.
        /// </summary>
        async Task SetRoundRobin(int groupNumber, string initiatingUserId)
        {
            var query = new Query("RoundRobin").AsInsert(new
            {
                GroupNbr = groupNumber,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now,
            });
            var sqlResult = Compile(query);
            await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);
        }
        /// <summary>
        /// The DELETE's OUTPUT clause captures each removed row key in a table variable, which is
        /// then passed with the acting user to the audit procedure. The IF guards only the DELETE,
        /// so the procedure still runs, with an empty set, when the group has no rows.
        /// </summary>
        async Task RemoveRoundRobin(int groupNumber, string initiatingUserId)
        {
            var sql = @"DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys
    
            IF EXISTS (SELECT * FROM RoundRobin rr WHERE GroupNbr = @GroupNbr)
            DELETE FROM RoundRobin
                OUTPUT 'RoundRobin' AS ChangedTable, DELETED.id AS RowKey INTO @rowKeysDeleted
            WHERE GroupNbr = @GroupNbr

            EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
            await _connection.ExecuteAsync(sql, new { GroupNbr = groupNumber, initiatingUserId });
        }

        /// <summary>
        /// Counts non-system Group rows with this number; any count above zero means the group
        /// exists, whether active or not.
        /// </summary>
        public async Task<bool> DoesExist(int id)
        {
            var query = new Query("Users")
                .AsCount()
                .Where("RecordType", "Group")
                .WhereNull("SystemUser")
                .Where("UserNbr", id);
            var sqlResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return result > 0;
        }
        
        /// <summary>
        /// Same as the numeric check, but also requires Inactive to be false.
        /// </summary>
        public async Task<bool> DoesExistInActiveState(int id)
        {
            var query = new Query("Users")
                .AsCount()
                .Where("RecordType", "Group")
                .WhereNull("SystemUser")
                .Where("UserNbr", id)
                .Where("Inactive", false);
            var sqlResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return result > 0;
        }
        
        /// <summary>
        /// Matches on the stored UserID string. This is the check used when picking an ID in
        /// DetermineGroupIdIfNotProvided.
        /// </summary>
        public async Task<bool> DoesExist(string id)
        {
            var query = new Query("Users")
                .AsCount()
                .Where("RecordType", "Group")
                .WhereNull("SystemUser")
                .Where("UserID", id);
            var sqlResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return result > 0;
        }
        
        /// <summary>
        /// String-ID variant that also requires the group to be active.
        /// </summary>
        public async Task<bool> DoesExistInActiveState(string id)
        {
            var query = new Query("Users")
                .AsCount()
                .Where("RecordType", "Group")
                .WhereNull("SystemUser")
                .Where("UserID", id)
                .Where("Inactive", false);
            var sqlResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return result > 0;
        }

        /// <summary>
        /// Adds TotalItems to Group so one row can carry both the group and the paging total.
        /// </summary>
        class PagedGroups : Group, IPagedSql
        {
            public int TotalItems { get; set; }
        }
        
        /// <summary>
        /// Wraps the input in % wildcards, so a null or empty name becomes "%%" and matches every
        /// group with a non-null DisplayName. Any wildcard characters in the input are not escaped
        /// and act as pattern characters. Unlike DoesExist, this query does not filter on
        /// SystemUser, and groupIdsToExclude must not be null.
        /// </summary>
        public async Task<FilteredGroupIdsAndNamesWithUnfilteredTotal> GetFilteredGroupsIdAndNameWithExclusions(string partialGroupName, IEnumerable<string> groupIdsToExclude)
        {
            var sqlParameters = new
            {
                groupFilter = $"%{partialGroupName}%"
            };
            var results = await _connection.QueryAsync<GroupIdAndName>(@"
                SELECT [g].[UserID] AS [Id], [g].[DisplayName] AS [Name]
                    FROM [Users] AS [g]
                    WHERE [g].[RecordType] = 'Group' 
                        AND [g].[DisplayName] LIKE @groupFilter
                    ORDER BY [g].[DisplayName];
            ", sqlParameters);
            // Exclusion happens in memory against the stored UserID and is deferred. It is
            // evaluated when the decoded results are enumerated.
            results = results.Where(g => !groupIdsToExclude.Contains(g.Id));
            // The total counts every Group row, regardless of the name filter, minus the length of
            // the exclusion list. For example, 50 groups and 3 excluded IDs give 47, even if an
            // excluded ID is not a group. The parameters are passed, but this SQL does not use
            // them.
            var unfilteredTotal = await _connection.ExecuteScalarAsync<int>(@"
                SELECT COUNT(*) AS UnfilteredTotal
                    FROM [Users] [g]
                    WHERE [g].[RecordType] = 'Group' 
            ", sqlParameters) - groupIdsToExclude.Count();

            // Names are decoded with StringAsHtml, a different decoder from the one
            // ValidateAndDecodeGroup applies to DisplayName.
            var decodedResults = results.Select(gm=> new GroupIdAndName
            {
                Id = gm.Id,
                Name = LegacyEncoding.StringAsHtml.Decode(gm.Name)
            });
            return new FilteredGroupIdsAndNamesWithUnfilteredTotal
            {
                FilteredGroups = decodedResults,
                UnfilteredTotal = unfilteredTotal,
            };
        }
    }
}
