/*
 * Serves quick pick records in three ways. A LIKE search runs over a stored procedure's combo
 * list, and plain reads cover the whole table, one id or a set of ids. A paged, filtered listing
 * is built with SqlKata. That listing clones a shared base select, adds at most one filter and
 * wraps the result in CTEs that count the rows and work out page figures. It then compiles for SQL
 * Server and has Dapper split each row into the record and its pagination data. Rows per page
 * comes from the parameters repository, with 25 as the fallback. Names and descriptions are
 * HTML-decoded with the legacy encoders before they are returned.
 */
using Dapper;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.QuickPick;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class QuickPickRepository : DapperRepository, IQuickPickRepository
    {
        /// <summary>
        /// Source of the RowsPerPage application parameter used to size pages.
        /// </summary>
        private readonly IParametersRepository _parameterRepository;
        /// <summary>
        /// The procedure's output is captured into a table variable so it can be filtered with
        /// LIKE. SET NOCOUNT ON keeps the INSERT's row-count message out of the result stream.
        /// DisplayText holds at most 50 characters.
        /// </summary>
        private const string _sqlQuickPickSearch = @"
            SET NOCOUNT ON
            DECLARE @QuickPicks TABLE (DisplayText VARCHAR(50), [Value] INT)
            INSERT INTO @QuickPicks ([DisplayText], [Value])
            EXEC [sp_QuickPick_Combo] 
                @UserID = @UserID,
                @IncludePrivate = @IncludePrivate

            SELECT
                [Value],
                [DisplayText]
            FROM @QuickPicks
            WHERE [DisplayText] LIKE @SearchText";
        private const string _sqlGetAllQuickPicks = "SELECT * FROM QuickPick";

        /// <summary>
        /// Base select for the paged listing. SqlKata methods add clauses to the instance they are
        /// called on, so callers must Clone it before filtering, or filters would pile up across
        /// calls. A null DisplayOrder reads as 0. The two left joins keep quick picks whose creator
        /// or modifier has no Users row; that display name is then null.
        /// </summary>
        private readonly Query _quickPickQuery = new Query("QuickPick as qp")
            .Select(
                "qp.QuickPickID",
                "qp.QuickPickName",
                "qp.Private",
                "qp.CreatedBy",
                "qp.CreatedDate",
                "qp.ModifiedBy",
                "qp.ModifiedDate",
                "qp.IssueDescription"
            )
            .SelectRaw("COALESCE([qp].[DisplayOrder], 0) [DisplayOrder]")
            .Select("created.DisplayName as CreatedByDisplayName", "modified.DisplayName as ModifiedByDisplayName")
            .LeftJoin("Users as created", "qp.CreatedBy", "created.UserID", "=")
            .LeftJoin("Users as modified", "qp.ModifiedBy", "modified.UserID", "=");

        /// <summary>
        /// ListAllData is the filtered subquery. RecordTotals counts its rows, and PaginationData
        /// turns that count into page figures. The cross join attaches PaginationData's single row
        /// to every record, after all ListAllData columns. Ordering is by display order, with null
        /// as 0, then by name.
        /// </summary>
        private readonly Func<Query, Query> _fullQuery = subQuery =>
            new Query("ListAllData as ld")
                .With("ListAllData", subQuery)
                .With("RecordTotals", _recordTotalsQuery)
                .With("PaginationData", _paginationDataQuery)
                .CrossJoin("PaginationData as pd")
                .OrderByRaw("COALESCE([ld].[DisplayOrder], 0) ASC")
                .OrderBy("ld.QuickPickName");

        public QuickPickRepository(IDbConnection connection, ILogger<QuickPickRepository> logger,
            IParametersRepository parameterRepository) : base(connection, logger)
        {
            _parameterRepository = parameterRepository;
        }
        /// <summary>
        /// The search text is wrapped in % to match anywhere. Any % or _ inside it is not escaped,
        /// so those act as wildcards.
        /// </summary>
        public async Task<IList<ComboBoxItem>?> GetQuickPicksForNonSubmitIssueDropDown(string userId,
            bool includePrivate, string searchText)
        {
            var results = await _connection.QueryAsync<ComboBoxItem>(_sqlQuickPickSearch, new
            {
                UserID = userId,
                IncludePrivate = includePrivate,
                SearchText = $"%{searchText}%"
            });

            return results?
                .Select(q => new ComboBoxItem(q.Value, LegacyEncoding.StringAsHtml.Decode(q.DisplayText)))
                .ToList();
        }

        /// <summary>
        /// Columns map to QuickPick by name. Unlike the other readers in this class, no decoding is
        /// applied.
        /// </summary>
        public async Task<IList<QuickPick>?> GetQuickPicks()
        {
            var results = await _connection.QueryAsync<QuickPick>(_sqlGetAllQuickPicks);

            return results?
                .ToList();
        }

        /// <summary>
        /// Returns the requested page plus, on every row, the page figures for the whole filtered
        /// set. A page past the end gives an empty list.
        /// </summary>
        public async Task<IList<QuickPickListAll>?> GetQuickPickListAll(int pageNumber, KeyValuePair<QuickPickSearchField, object> filter)
        {
            // Compiler that outputs SQL Server syntax
            var compiler = new SqlServerCompiler() { UseLegacyPagination = false };

            var parameterValue = await GetParameterValue(Globals.ApplicationParameter.RowsPerPage);
            // A missing or non-numeric value, such as null or "abc", falls back to 25.
            int rowsPerPage = int.TryParse(parameterValue, out int parsedRowsPerPage) ? parsedRowsPerPage : 25; // default if not set or invalid
            // Zero or negative page numbers become 1; for example, -3 becomes 1.
            pageNumber = pageNumber <= 0 ? 1 : pageNumber;

            // The clone keeps the shared _quickPickQuery free of this call's filter.
            var queryWithWhere = AddWhereClause(_quickPickQuery.Clone(), filter);
            // With legacy pagination off, ForPage emits OFFSET/FETCH. Page 2 at 25 rows skips 25
            // rows and takes the next 25, applied after the ordering in _fullQuery.
            var paginatedQuery = _fullQuery(queryWithWhere)
                .ForPage(pageNumber, rowsPerPage);

            // Compile puts SqlKata's own bindings into NamedBindings. The raw @PageNumber and
            // @RowsPerPage inside _paginationDataQuery are not among them, so they are added after
            // compiling.
            var compiled = compiler.Compile(paginatedQuery);

            // Add pagination parameters manually
            compiled.NamedBindings.Add("PageNumber", pageNumber);
            compiled.NamedBindings.Add("RowsPerPage", rowsPerPage);

            // splitOn "RecordCount" sends every column from RecordCount onward to PaginationData.
            // This works because it is the first column PaginationData contributes after the
            // ListAllData columns.
            var results = await _connection.QueryAsync<QuickPickListAll, PaginationData, QuickPickListAll>(
                compiled.Sql,
                map: (q, p) =>
                {
                    // Each record gets its own copy of the page figures, which are the same on
                    // every row.
                    q.PaginationData = new PaginationData
                    {
                        CurrentPageNumber = p.CurrentPageNumber,
                        MaxPageNumber = p.MaxPageNumber,
                        RecordCount = p.RecordCount,
                        RowsPerPage = p.RowsPerPage,
                    };

                    // Decode the quick pick name
                    q.QuickPickName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(q.QuickPickName);

                    // Decode the HTML encoded text within the issue description.
                    q.IssueDescription = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(q.IssueDescription);

                    return q;
                },
                param: compiled.NamedBindings,
                splitOn: "RecordCount");

            return results?.ToList();
        }

        /// <summary>
        /// Applies one filter chosen by the key. A null value becomes an empty string, so Name with
        /// null gives LIKE '%%', which matches every non-null name. IsPrivate and IsNotPrivate
        /// ignore the value. An unknown key, or a DisplayOrder value that will not parse, returns
        /// the query unfiltered.
        /// </summary>
        private Query AddWhereClause(Query query, KeyValuePair<QuickPickSearchField, object> filter)
        {
            var valueString = filter.Value?.ToString() ?? string.Empty;

            switch (filter.Key)
            {
                case QuickPickSearchField.Name:
                    return query.WhereLike("qp.QuickPickName", $"%{valueString}%");

                case QuickPickSearchField.Subject:
                    return query.WhereLike("qp.IssueDescription", $"%{valueString}%");

                case QuickPickSearchField.DisplayOrder:
                    // Parsing uses the current culture. The value "2" compares as 2.0 against
                    // COALESCE, so a null DisplayOrder matches only 0.
                    if (double.TryParse(valueString, out var displayOrderValue))
                    {
                        return query.WhereRaw("COALESCE(qp.DisplayOrder, 0) = ?", displayOrderValue);
                    }
                    break;

                case QuickPickSearchField.IsPrivate:
                    return query.WhereTrue("qp.Private");

                case QuickPickSearchField.IsNotPrivate:
                    return query.WhereFalse("qp.Private");

                default:
                    return query;
            }

            return query;
        }

        private async Task<string?> GetParameterValue(Globals.ApplicationParameter parameterName)
        {
            return await _parameterRepository.GetParameterValueAsString(parameterName);
        }
        /// <summary>
        /// The count runs over the filtered CTE. Paging applies only to the outer query, so this is
        /// the total of all matching rows, not the page size.
        /// </summary>
        private static readonly Query _recordTotalsQuery = new Query()
                .From("ListAllData")
                .SelectRaw("COUNT(*) [RecordCount]");
        /// <summary>
        /// The DECIMAL conversion avoids integer division. With 51 records and 25 per page,
        /// CEILING(51 / 25.0) gives 3, where integer division would give 2. Zero records give 0.
        /// </summary>
        private static readonly Query _paginationDataQuery = new Query("RecordTotals as rt")
            .Select("rt.RecordCount")
            .SelectRaw("@PageNumber [CurrentPageNumber]")
            .SelectRaw("@RowsPerPage [RowsPerPage]")
            .SelectRaw("CEILING(rt.RecordCount / CONVERT(DECIMAL, @RowsPerPage)) [MaxPageNumber]");
        /// <summary>
        /// Ids of zero or below return null without a query. Only Id and Name are filled, through
        /// the aliases, and no match also gives null.
        /// </summary>
        public async Task<QuickPick> GetById(int id)
        {
            if (id <= 0)
            {
                return null;
            }

            const string sql = @"
                    SELECT QuickPickID AS Id, QuickPickName AS Name
                        FROM QuickPick
                        WHERE QuickPickID = @id
                ";
            var entry = await _connection.QueryFirstOrDefaultAsync<QuickPick>(sql, new { id });
            return entry;
        }

        /// <summary>
        /// A null or empty list gives false. Duplicates make the counts differ: [5, 5] with quick
        /// pick 5 present counts 1, which is not 2, so the result is false.
        /// </summary>
        public async Task<bool> DoAllExist(List<int> issueFormIds)
        {
            if (issueFormIds == null || issueFormIds.Count == 0)
            {
                return false;
            }

            // Count number of quick picks from the Id list that exist
            var query = new Query("QuickPick").AsCount().WhereIn("QuickPickID", issueFormIds);
            // The SQL is built by the base class's Compile, and its named bindings are passed
            // straight to Dapper.
            var sqlResult = Compile(query);
            var numOfIssueFormsFound = await _connection.ExecuteScalarAsync<int>(
                sqlResult.Sql,
                sqlResult.NamedBindings);

            return numOfIssueFormsFound == issueFormIds.Count;
        }

    }
}
