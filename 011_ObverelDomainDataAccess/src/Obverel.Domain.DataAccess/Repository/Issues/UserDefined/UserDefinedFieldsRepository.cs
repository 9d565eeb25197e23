/*
 * Reads and writes user-defined field definitions in the UDFields table, along with the issue,
 * entity, search and list data tied to them. Each statement is built with SqlKata, compiled
 * through the base repository and run with Dapper on the shared connection. All reads go through
 * Search, which wraps a common table expression over UDFields in a filtered, paged outer query and
 * maps each row into a view model; DoesExist and GetById are thin filters over it. The
 * single-to-multi-select conversions and the DeleteExisting methods each touch one table as a
 * separate statement, so the caller decides which of them run and in what order.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Issues;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using SqlKata;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined
{
	public class UserDefinedFieldsRepository : DapperRepository, IUserDefinedFieldsRepository
	{
		/// <summary>
		/// The connection passed here becomes _connection, which every method below runs its
		/// compiled SQL on.
		/// </summary>
		public UserDefinedFieldsRepository(IDbConnection connection, ILogger<UserDefinedFieldsRepository> logger) : base(connection, logger)
		{
		}

		public async Task<Paged<ViewUserDefinedField>> Search(AdvancedUserDefinedFieldRootFilter rootFilter)
		{
			// Filters are applied to the outer query aliased mq, so they can refer to computed CTE
			// columns such as HasItemWithTaskGroup. Paging is added last so it pages the filtered
			// rows.
			var queryDefinition = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters).AddPaging(rootFilter);

			var queryResult = Compile(queryDefinition);

			// Rows are read as PagedQueriedViewUserDefinedField, which adds TotalItems to the
			// field columns, and each row is passed through ConvertQueriedToViewUserDefinedField.
			return await _connection.QueryPagedResourceAsync<PagedQueriedViewUserDefinedField, ViewUserDefinedField>(queryResult, ConvertQueriedToViewUserDefinedField);
		}

		public async Task<int> Create(UserDefinedFieldBase userDefinedFieldToInsert, string initiatingUserId)
		{
			// The true argument is SqlKata's returnId flag, so the compiled SQL also selects the
			// new identity value, which ExecuteScalarAsync returns as the new field's id.
			// CreatedDate uses local server time, not UTC.
			var query = new Query("UDFields").AsInsert(new
			{
				UDFKeyID = userDefinedFieldToInsert.KeyId,
				DisplayName = userDefinedFieldToInsert.Name,
				Private = userDefinedFieldToInsert.IsPrivate,
				TextDisplayWidth = userDefinedFieldToInsert.TextDisplayWidth,
				ReferenceNbr = userDefinedFieldToInsert.ReferenceNumber,
				ShouldDisplayOnSearchForm = userDefinedFieldToInsert.ShouldDisplayOnSearchForm,
				ToolTip = userDefinedFieldToInsert.ToolTip,
				CreatedBy = initiatingUserId,
				CreatedDate = DateTime.Now
			}, true);

			var queryResult = Compile(query);

			return await _connection.ExecuteScalarAsync<int>(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task Update(UpdateUserDefinedField userDefinedFieldToUpdate, string initiatingUserId)
		{
			// UDFKeyID is not among the updated columns, so this method cannot change a field's
			// key. An Id that matches no row updates nothing and raises no error.
			var query = new Query("UDFields").Where("UDFieldsID", userDefinedFieldToUpdate.Id).AsUpdate(new
			{
				DisplayName = userDefinedFieldToUpdate.Name,
				Private = userDefinedFieldToUpdate.IsPrivate,
				TextDisplayWidth = userDefinedFieldToUpdate.TextDisplayWidth,
				ReferenceNbr = userDefinedFieldToUpdate.ReferenceNumber,
				ShouldDisplayOnSearchForm = userDefinedFieldToUpdate.ShouldDisplayOnSearchForm,
				ToolTip = userDefinedFieldToUpdate.ToolTip,
				ModifiedBy = initiatingUserId,
				ModifiedDate = DateTime.Now
			});

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task Delete(int id, string initiatingUserId)
		{
			var query = new Query("UDFields").Where("UDFieldsID", id);

			// The delete SQL comes from CompileDeleteForAdminAuditing, which is given the key
			// column and the initiating user, instead of from AsDelete as in the DeleteExisting
			// methods.
			var queryResult = CompileDeleteForAdminAuditing(query, "UDFieldsID", initiatingUserId);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task<int> GetUserDefinedFieldCount()
		{
			// Counts every row in UDFields with no filter.
			var query = new Query("UDFields").AsCount();

			var queryResult = Compile(query);

			return await _connection.ExecuteScalarAsync<int>(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task ConvertSingleSelectToMultiSelect(int udFieldsId, string initiatingUserId)
		{
			// Changes only the definition's FieldType. Values already stored for the field are
			// moved by the ConvertExisting methods below.
			var query = new Query("UDFields").Where("UDFieldsID", udFieldsId).AsUpdate(new
			{
				FieldType = (int)UdfType.MultiTextList,
				ModifiedBy = initiatingUserId,
				ModifiedDate = DateTime.Now
			});

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task ConvertExistingIssueDataFromSingleToMultiSelect(int udFieldsId)
		{
			// The (int?) cast gives the anonymous property a type, because a bare null cannot
			// initialise an anonymous type member. The update clears ValueInt and retypes every
			// UDIssueData row of the field.
			var query = new Query("UDIssueData").Where("UDFieldsID", udFieldsId).AsUpdate(new
			{
				ValueInt = (int?)null,
				FieldType = (int)UdfType.MultiTextList
			});

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task ConvertExistingIssueListDataFromSingleToMultiSelect(int udFieldsId)
		{
			var selectSubquery = new Query("UDIssueData")
				.Select("IssueDataID", "ValueList")
				.Where("UDFieldsID", udFieldsId);

			// Compiles to INSERT ... SELECT, pairing columns by position: IssueDataID goes into
			// IssueDataId and ValueList into UdListItemId. For example, three issue rows holding
			// list items 4, 4 and 7 produce three multi-select rows.
			var query = new Query("UDIssueData_MultiSelect").AsInsert(new[] { "IssueDataId", "UdListItemId" }, selectSubquery);

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}
		public async Task ConvertExistingEntityDataFromSingleToMultiSelect(int udFieldsId)
		{
            // Same change as the issue-data conversion, applied to UDEntityData rows.
            var query = new Query("UDEntityData").Where("UDFieldsID", udFieldsId).AsUpdate(new
            {
                ValueInt = (int?)null,
                FieldType = (int)UdfType.MultiTextList
            });

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}
		public async Task ConvertExistingEntityListDataFromSingleToMultiSelect(int udFieldsId)
		{
			var selectSubquery = new Query("UDEntityData")
				.Select("EntityDataId", "ValueList")
				.Where("UDFieldsID", udFieldsId);

			// Same INSERT ... SELECT copy as for issues, moving EntityDataId and ValueList into
			// UDEntityData_MultiSelect.
			var query = new Query("UDEntityData_MultiSelect").AsInsert(new[] { "EntityDataId", "UdListItemId" }, selectSubquery);

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task ConvertExistingIssueSearchDataFromSingleToMultiSelect(int udFieldsId)
		{
			// Same change as the issue-data conversion, applied to UDSearchData rows.
			var query = new Query("UDSearchData").Where("UDFieldsID", udFieldsId).AsUpdate(new
			{
				ValueInt = (int?)null,
				FieldType = (int)UdfType.MultiTextList
			});

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task ConvertExistingIssueListSearchDataFromSingleToMultiSelect(int udFieldsId)
		{
			var selectSubquery = new Query("UDSearchData")
				.Select("UDSearchDataID", "ValueList")
				.Where("UDFieldsID", udFieldsId);

			// Copies UDSearchDataID and ValueList into UDSearchData_MultiSelect, pairing columns
			// by position.
			var query = new Query("UDSearchData_MultiSelect").AsInsert(new[] { "UDSearchDataID", "UdListItemId" }, selectSubquery);

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task DeleteExistingIssueData(int udFieldsId, string initiatingUserId)
		{
			// Plain AsDelete removes every UDIssueData row of the field in one statement.
			var query = new Query("UDIssueData").Where("UDFieldsID", udFieldsId).AsDelete();

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task DeleteExistingEntityData(int udFieldsId, string initiatingUserId)
		{
			var query = new Query("UDEntityData").Where("UDFieldsID", udFieldsId).AsDelete();

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task DeleteExistingIssueSearchData(int udFieldsId, string initiatingUserId)
		{
			var query = new Query("UDSearchData").Where("UDFieldsID", udFieldsId).AsDelete();

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task DeleteExistingAssociatedIssuesData(int udFieldsId, string initiatingUserId)
		{
			var query = new Query("UDAssociatedIssues").Where("UDFieldsID", udFieldsId).AsDelete();

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}
		public async Task DeleteExistingAssociatedEntityData(int udFieldsId, string initiatingUserId)
		{
			// Clears the field's rows from UDEntityAssociatedIssues, the entity counterpart of
			// UDAssociatedIssues.
			var query = new Query("UDEntityAssociatedIssues").Where("UDFieldsID", udFieldsId).AsDelete();

			var queryResult = Compile(query);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task DeleteListData(int udFieldsId, string initiatingUserId)
		{
			var query = new Query("UDListData").Where("UDFieldsID", udFieldsId);

			// The filter selects all list items of the field, and UDListID is passed as the key
			// column the auditing helper is given.
			var queryResult = CompileDeleteForAdminAuditing(query, "UDListID", initiatingUserId);

			await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
		}

		public async Task<bool> DoesExist(UserDefinedFieldFilter filter)
		{
			var rootFilter = new AdvancedUserDefinedFieldRootFilter { Filter = filter };

			// Runs a full Search and tests only the total match count, not the returned page.
			var result = await Search(rootFilter);

			return result.TotalItems > 0;
		}

		public async Task<ViewUserDefinedField> GetById(int iid)
		{
			var rootFilter = new AdvancedUserDefinedFieldRootFilter
			{
				Filter = new UserDefinedFieldFilter { Iid = new IntFilter { Type = IntMatchType.Equal, Values = [iid] } }
			};

			// Iid and Id both map to mq.UdFieldsID in AddSimpleFilters, so this matches on the
			// field's id. FirstOrDefault yields null when nothing matches.
			return (await Search(rootFilter)).Items.FirstOrDefault();
		}

		protected static Query AddSimpleFilters(Query queryDefinition, UserDefinedFieldFilter filter)
		{
			// Each helper adds a condition on one mq column and receives filter.IsOr for combining
			// conditions. The user filters match the joined Users columns (CU, MU) on number and
			// display name. The search text is passed through the same legacy HTML encoder whose
			// Decode is applied to names on read.
			queryDefinition = queryDefinition
				.DefaultIntFilter(filter.Id, "mq.UdFieldsID", filter.IsOr)
				.DefaultIntFilter(filter.Iid, "mq.UdFieldsID", filter.IsOr)
				.DefaultEnumFilter(filter.KeyId, "mq.UDFKeyID", filter.IsOr)
				.DefaultStringFilter(filter.Name, "mq.DisplayName", filter.IsOr)
				.DefaultBooleanFilter(filter.IsPrivate, "mq.Private", filter.IsOr)
				.DefaultEnumFilter(filter.TextDisplayWidth, "mq.TextDisplayWidth", filter.IsOr)
				.DefaultIntFilter(filter.ReferenceNumber, "mq.ReferenceNbr", filter.IsOr)
				.AddReferencedEntityStringFilter(filter.CreatedByUser, "mq.CreatedBy", "CU.UserNbr", "CU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
				.DefaultDateFilter(filter.CreatedDate, "mq.CreatedDate", filter.IsOr)
				.AddReferencedEntityStringFilter(filter.ModifiedByUser, "mq.ModifiedBy", "MU.UserNbr", "MU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
				.DefaultDateFilter(filter.ModifiedDate, "mq.ModifiedDate", filter.IsOr)
				.DefaultBooleanFilter(filter.ShouldDisplayOnSearchForm, "mq.ShouldDisplayOnSearchForm", filter.IsOr)
				.DefaultStringFilter(filter.ToolTip, "mq.ToolTip", filter.IsOr)
				.DefaultBooleanFilter(filter.HasItemWithTaskGroup, "mq.HasItemWithTaskGroup", filter.IsOr);

			return queryDefinition;
		}

		protected static Query GetBaseQuery()
		{
			// The left join to UDListData yields one row per list item. The windowed MAX sets
			// HasItemWithTaskGroup to 1 for every row of a field when any of its items has a
			// TaskGroupIid, and DISTINCT then collapses those identical rows into one. For
			// example, items with TaskGroupIid null, 5 and null give three rows with the flag 1,
			// reduced to a single row. A field with no items gives one row with the flag 0.
			var innerQueryDefinition = new Query("UDFields as UDF")
				.Select("UDF.UDFieldsID", "UDF.UDFKeyID", "UDF.DisplayName", "UDF.Private", "UDF.TextDisplayWidth", "UDF.ReferenceNbr",
					"UDF.CreatedBy", "UDF.CreatedDate", "UDF.ModifiedBy", "UDF.ModifiedDate", "UDF.ShouldDisplayOnSearchForm", "UDF.ToolTip")

				.SelectRaw("CONVERT(BIT, MAX(IIF(UDL.TaskGroupIid IS NOT NULL, 1, 0)) OVER (PARTITION BY UDF.UDFieldsID)) AS HasItemWithTaskGroup")

				.LeftJoin("UDListData AS UDL", "UDF.UDFieldsID", "UDL.UDFieldsID")

				.Distinct();

			// Wrapping the window expression in a CTE lets filters reference it, since SQL forbids
			// window functions in WHERE. Aliases match model property names for Dapper's
			// name-based mapping. The left joins keep fields whose CreatedBy or ModifiedBy match
			// no user, leaving the CU and MU columns null.
			return new Query("MainQuery as mq")
				.With("MainQuery", innerQueryDefinition)

				.Select("mq.UDFieldsID AS Id", "mq.UDFKeyID AS KeyId", "mq.DisplayName AS Name", "mq.Private AS IsPrivate",
				"mq.TextDisplayWidth", "mq.ReferenceNbr AS ReferenceNumber",
				"mq.CreatedBy AS CreatedByUserId", "CU.UserNbr AS CreatedByUserIid", "CU.DisplayName AS CreatedByUserName", "mq.CreatedDate",
				"mq.ModifiedBy AS ModifiedByUserId", "MU.UserNbr AS ModifiedByUserIid", "MU.DisplayName AS ModifiedByUserName", "mq.ModifiedDate",
				"mq.ShouldDisplayOnSearchForm", "mq.ToolTip", "mq.HasItemWithTaskGroup")

				.LeftJoin("Users AS CU", "mq.CreatedBy", "CU.UserID")
				.LeftJoin("Users AS MU", "mq.ModifiedBy", "MU.UserID");
		}

		protected ViewUserDefinedField ConvertQueriedToViewUserDefinedField(QueriedUserDefinedField queried)
		{
			// Rows with an Id of 0 or less map to null instead of a view model.
			if (queried.Id < 1)
				return null;

			// An Undefined display width is reported as Five. A user reference is built only when
			// its user id is non-empty, and its stored name is HTML-decoded.
			return new ViewUserDefinedField
			{
				Id = queried.Id,
				KeyId = queried.KeyId,
				Name = queried.Name,
				IsPrivate = queried.IsPrivate,
				TextDisplayWidth = queried.TextDisplayWidth == UdfFieldWidth.Undefined ? UdfFieldWidth.Five : queried.TextDisplayWidth,
				ReferenceNumber = queried.ReferenceNumber,
				CreatedByUser = !string.IsNullOrEmpty(queried.CreatedByUserId) ? new ReferencedEntityStringId
				{
					Id = queried.CreatedByUserId,
					Iid = queried.CreatedByUserIid,
					Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queried.CreatedByUserName)
				} : null,
				CreatedDate = queried.CreatedDate,
				ModifiedByUser = !string.IsNullOrEmpty(queried.ModifiedByUserId) ? new ReferencedEntityStringId
				{
					Id = queried.ModifiedByUserId,
					Iid = queried.ModifiedByUserIid,
					Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queried.ModifiedByUserName)
				} : null,
				ModifiedDate = queried.ModifiedDate,
				ShouldDisplayOnSearchForm = queried.ShouldDisplayOnSearchForm,
				ToolTip = queried.ToolTip,
				HasItemWithTaskGroup = queried.HasItemWithTaskGroup
			};
		}

		/// <summary>
		/// Row shape for paged queries: the field columns plus the TotalItems that IPagedSql
		/// requires. Search exposes that total, and DoesExist tests it.
		/// </summary>
		protected class PagedQueriedViewUserDefinedField : QueriedUserDefinedField, IPagedSql
		{
			public int TotalItems { get; set; }
		}
	}
}
