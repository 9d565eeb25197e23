/*
 * Reads admin audit data with SqlKata queries that the base repository's Compile turns into SQL
 * and Dapper runs on the shared connection. Lookup methods return table and field presentation
 * names and the audit change types. SearchAudits joins audit history to change-type descriptions,
 * table and field display names and the initiating user, then pages the result and maps each row
 * through AuditRecordDecodeTransform.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AdminAuditing.Interfaces;
using Obverel.Domain.Models.AdminAuditing;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using static Dapper.SqlMapper;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.AdminAuditing
{
	public class AdminAuditingRepository : DapperRepository, IAdminAuditingRepository
	{
		public AdminAuditingRepository(IDbConnection connection, ILogger<DapperRepository> logger) : base(connection, logger)
		{

		}


		public Task<IEnumerable<FieldPresentationName>> SearchFieldPresentationNames(FieldPresentationFilter filter)
		{

			// Sort and filter may be added in either order, because SqlKata puts ORDER BY and
			// WHERE in their SQL positions when it compiles.
			var query = new Query("FieldPresentationNames")
				.Select("Id", "TableId", "PresentationName")
				.IncludeSort(filter.Sort)
				.DefaultIntFilter(filter.TableId, "TableId");

			var compiledQuery = Compile(query);

			return _connection.QueryAsync<FieldPresentationName>(compiledQuery.Sql, compiledQuery.NamedBindings);
		}

		public Task<IEnumerable<AreaPresentationName>> SearchAreaPresentationNames(AreaPresentationFilter filter)
		{

			var query = new Query("TablePresentationNames")
				.Select("Id", "PresentationName")
				.IncludeSort(filter.Sort)
				.DefaultIntFilter(filter.Id, "Id");

			var compiledQuery = Compile(query);

			return _connection.QueryAsync<AreaPresentationName>(compiledQuery.Sql, compiledQuery.NamedBindings);
		}
		// Method that will query the audit change types from the database
		public Task<IEnumerable<ChangeType>> GetChangeTypes()
		{
			var query = new Query("Lookup_AdminAuditHistory_ChangeTypeId")
				.Select(
					"ChangeTypeId as Id",
					"ChangeTypeDescription as Description"
				)
				// Filters out the deprecated ChangeTypeId 4.
				.Where("ChangeTypeId", "!=", 4);

			var compiledQuery = Compile(query);

			return _connection.QueryAsync<ChangeType>(compiledQuery.Sql, compiledQuery.NamedBindings);
		}

		public Task<Paged<AuditRecord>> SearchAudits(AuditFilter filter)
		{
			// ItemChanged uses RowKey for rows in the Parameters table. Otherwise it uses the
			// field's presentation name, falling back to the raw ChangedField when no name is
			// found. AreaChanged likewise falls back to ChangedTable. The TableAndFieldData join
			// needs both the table name and the field name to match. The TableId and FieldId
			// filters test that CTE's columns, not the aah columns.
			var query = new Query("AdminAuditHistory as aah")
				.SelectRaw("CASE tfd.TableName WHEN 'Parameters' THEN aah.RowKey ELSE COALESCE(tfd.FieldPresentationName, aah.ChangedField) END AS [ItemChanged]")
				.Select(
					"aah.{Id, AuditDate, RowKey, OldValue, NewValue, InitiatingUserId AS InitiatingUser}"
				)
				.Select("laahcti.{ChangeTypeDescription AS ActionPerformed}")
				.Select("Users.DisplayName AS InitiatingUserName")
				.SelectRaw("COALESCE(tfd.TablePresentationName, aah.ChangedTable) [AreaChanged]")
				.Join("Lookup_AdminAuditHistory_ChangeTypeId as laahcti", "aah.CHangeTypeId", "laahcti.ChangeTypeId", "=", "inner join")
				.LeftJoin("TableAndFieldData as tfd", j => j
					.WhereColumns("tfd.TableName", "=", "aah.ChangedTable").WhereColumns("tfd.FieldName", "=", "aah.ChangedField"))
				.LeftJoin("Users", "aah.InitiatingUserId", "Users.UserID", "=")
				.DefaultStringFilter(filter.InitiatingUserId, "aah.InitiatingUserId")
				.DefaultIntFilter(filter.TableId, "tfd.TableId")
				.DefaultIntFilter(filter.FieldId, "tfd.FieldId")
				.DefaultIntFilter(filter.ChangeTypeId, "aah.ChangeTypeId")
				.DefaultDateFilter(filter.AuditDate, "aah.AuditDate")
				.DefaultStringFilter(filter.OldValue, "aah.OldValue")
				.DefaultStringFilter(filter.NewValue, "aah.NewValue")
				.With("TableAndFieldData", TableAndFieldDataWith)
				.AddPaging(filter);

			var compiledQuery = Compile(query);

			return _connection.QueryPagedResourceAsync<PagedAuditRecord, AuditRecord>(compiledQuery, AuditRecordDecodeTransform);
		}

		private AuditRecord AuditRecordDecodeTransform(PagedAuditRecord auditRecord)
		{	
			// A null, empty or whitespace RowKey maps the row to null; any other row is returned
			// unchanged as an AuditRecord.
			if (string.IsNullOrWhiteSpace(auditRecord.RowKey))
			{
				return null;
			}

			return auditRecord;
		}

		private Query TableAndFieldDataWith(Query withQuery)
		{
			// Each table appears once per field presentation name, or once with null field columns
			// when it has none. These are the table-and-field pairs that SearchAudits joins on.
			return withQuery
				.From("TablePresentationNames as tpn")
				.LeftJoin("FieldPresentationNames as fpn", "fpn.TableId", "tpn.Id")
				.Select(
					"tpn.Id as TableId",
					"tpn.TableName",
					"tpn.PresentationName as TablePresentationName"
				)
				.Select(
					"fpn.Id as FieldId",
					"fpn.FieldName",
					"fpn.PresentationName as FieldPresentationName"
				);
		}




		/// <summary>
		/// Adds TotalItems so the row type meets IPagedSql for QueryPagedResourceAsync; it is
		/// private because only SearchAudits reads rows through it.
		/// </summary>
		private class PagedAuditRecord: AuditRecord, IPagedSql
		{
			public int TotalItems { get; set; }
		}
	}
}
