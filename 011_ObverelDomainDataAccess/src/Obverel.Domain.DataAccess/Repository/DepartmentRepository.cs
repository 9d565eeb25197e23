/*
 * Stores and reads department rows with SqlKata queries compiled by the base repository and run
 * through Dapper on the shared connection. Names are encoded with the doubled-apostrophe HTML form
 * before they are written or used in a filter, and decoded after reading, so stored and searched
 * text match. Search builds a base select, applies filters and paging, and converts each paged row
 * through DecodeAndValidateDepartment; ExistsAsync and GetById reuse Search with only an Id
 * filter. Activity is stored inverted in Inactive, so reads and filters convert it with IIF.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class DepartmentRepository : DapperRepository, IDepartmentRepository, IActivatable
    {
        public DepartmentRepository(IDbConnection connection, ILogger<DepartmentRepository> logger)
            : base(connection, logger)
        {
        }

        /// <summary>
        /// returnId: true makes the compiled insert also select the new identity value, which
        /// ExecuteScalarAsync returns as the new department id. CreatedDate uses the server's local
        /// time.
        /// </summary>
        public async Task<int> Create(CreateDepartment department, string initiatingUserId)
        {
            var query = new SqlKata.Query("Departments")
                .AsInsert(new
                {
                    DepartmentName = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(department.Name),
                    Internal = department.IsInternal,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now
                }, returnId: true);

            var result = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
        }

        /// <summary>
        /// Updates by DepartmentID, writing IsActive inverted into Inactive. If no row matches,
        /// nothing changes and no error is raised.
        /// </summary>
        public async Task Update(UpdateDepartment department, string initiatingUserId)
        {
            var query = new SqlKata.Query("Departments")
                .AsUpdate(new
                {
                    DepartmentName = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(department.Name),
                    Internal = department.IsInternal,
                    ModifiedBy = initiatingUserId,
                    Inactive = !department.IsActive,
                    ModifiedDate = DateTime.Now
                })
                .Where("DepartmentID", department.Id);

            var result = Compile(query);
            await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
        }

        /// <summary>
        /// Rows are read as PagedDepartment, whose TotalItems holds the overall match count, and
        /// each row is converted by DecodeAndValidateDepartment; the count and items are then
        /// copied into the returned page.
        /// </summary>
        public async Task<Domain.Models.Paged<ViewDepartment>> Search(DepartmentFilter filter)
        {
            var query = GetBaseQuery();
            query = AddFiltering(query, filter);
            query = query.AddPaging(filter);
            var result = Compile(query);

            var recordsWithCount = await _connection.QueryPagedResourceAsync<PagedDepartment, ViewDepartment>(result, DecodeAndValidateDepartment);
            return new Domain.Models.Paged<ViewDepartment>(
                recordsWithCount.TotalItems,
                recordsWithCount.Items);
        }

        /// <summary>
        /// The name filter value is encoded the same way stored names are, so comparisons match.
        /// IsActive is filtered on the same IIF expression the select uses, because the table only
        /// has Inactive.
        /// </summary>
        private static SqlKata.Query AddFiltering(SqlKata.Query query, DepartmentFilter filter)
        {
            return query
                .DefaultIntFilter(filter.Id, "D.DepartmentId")
                .DefaultStringFilter(filter.Name, "D.DepartmentName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultBooleanFilter(filter.IsInternal, "D.Internal")
                .DefaultBooleanFilterRaw(filter.IsActive, "IIF(D.Inactive = 0, 1, 0) = ?")
                .DefaultDateFilter(filter.CreatedDate, "D.CreatedDate")
                .DefaultDateFilter(filter.ModifiedDate, "D.ModifiedDate")
                .WithCreatedByFilter(filter.CreatedByUserNumber)
                .WithModifiedByFilter(filter.ModifiedByUserNumber);
        }

        /// <summary>
        /// Aliases match ViewDepartment property names so Dapper can map columns by name; IIF turns
        /// Inactive 0 into IsActive 1 and Inactive 1 into IsActive 0.
        /// </summary>
        private static SqlKata.Query GetBaseQuery() =>
            new SqlKata.Query("Departments AS D")
                .Select("D.DepartmentID AS Id", "D.DepartmentName AS Name", "D.Internal AS IsInternal", "D.CreatedBy", "D.CreatedDate",
                "D.ModifiedBy", "D.ModifiedDate")
                .SelectRaw("IIF(D.Inactive = 0, 1, 0) AS IsActive")
                .WithCreatedByUserNumber("D.CreatedBy", "CreatedByUserNumber")
                .WithModifiedByUserNumber("D.ModifiedBy", "ModifiedByUserNumber");

        /// <summary>
        /// A row with an Id below 1 gives null instead of a department; any other row is copied
        /// field by field, with the name decoded from its stored form.
        /// </summary>
        private static ViewDepartment? DecodeAndValidateDepartment(PagedDepartment departmentFoundByPagedQuery)
        {
            if (departmentFoundByPagedQuery.Id < 1)
            {
                return null;
            }

            return new ViewDepartment
            {
                Id = departmentFoundByPagedQuery.Id,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(departmentFoundByPagedQuery.Name),
                IsActive = departmentFoundByPagedQuery.IsActive,
                IsInternal = departmentFoundByPagedQuery.IsInternal,
                CreatedBy = departmentFoundByPagedQuery.CreatedBy,
                CreatedByUserNumber = departmentFoundByPagedQuery.CreatedByUserNumber,
                CreatedDate = departmentFoundByPagedQuery.CreatedDate,
                ModifiedBy = departmentFoundByPagedQuery.ModifiedBy,
                ModifiedByUserNumber = departmentFoundByPagedQuery.ModifiedByUserNumber,
                ModifiedDate = departmentFoundByPagedQuery.ModifiedDate,
            };
        }

        /// <summary>
        /// Writes the new status, then reads it back in a second command: 1 ^ Inactive flips the
        /// bit, so Inactive 0 returns true and Inactive 1 returns false.
        /// </summary>
        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            var query = new SqlKata.Query("Departments")
                .AsUpdate(new
                {
                    Inactive = !isActive,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now
                })
                .Where("DepartmentID", id);

            var queryResult = Compile(query);
            await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);

            var selectQuery = new SqlKata.Query("Departments")
                .SelectRaw("1 ^ Inactive")
                .Where("DepartmentID", id);

            var selectQueryResult = Compile(selectQuery);
            return await _connection.ExecuteScalarAsync<bool>(selectQueryResult.Sql, selectQueryResult.NamedBindings);
        }

        /// <summary>
        /// Deletion goes through the sp_departments_del stored procedure, which receives the id and
        /// the initiating user.
        /// </summary>
        public Task Delete(int id, string initiatingUserId) =>
            _connection.ExecuteAsync(
                "sp_departments_del",
                new { DepartmentId = id, InitiatingUserId = initiatingUserId },
                commandType: CommandType.StoredProcedure);

        /// <summary>
        /// True when a search filtered only on this id counts at least one row.
        /// </summary>
        public async Task<bool> ExistsAsync(int id) =>
            (await Search(new DepartmentFilter { Id = id })).TotalItems > 0;

        /// <summary>
        /// A null id returns null without running a query.
        /// </summary>
        public async Task<ViewDepartment?> GetById(int? id)
        {
            if (id == null)
            {
                return null;
            }

            return (await Search(new DepartmentFilter { Id = id })).Items.FirstOrDefault();
        }

        /// <summary>
        /// Adds the TotalItems column that IPagedSql requires to the view model, so a paged query
        /// can read the total count along with the department columns.
        /// </summary>
        private sealed class PagedDepartment : ViewDepartment, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
