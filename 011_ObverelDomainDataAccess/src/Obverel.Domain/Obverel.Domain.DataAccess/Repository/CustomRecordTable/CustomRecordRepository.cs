/*
 * Reads a table of generic records and a companion row of labels for their fields, building
 * SqlKata queries and running them through Dapper. Each record has an Id, fifty text fields and
 * created/modified audit data. Search builds one filtered select over the records table, adds
 * paging, compiles it with the base class's Compile, and hands the SQL to a paged query helper
 * that maps each row and passes it through a decode step. Text filter values go through the
 * encoder's Encode before they reach the query, and text results go through the same encoder's
 * Decode, so the query compares encoded values while callers get decoded text. The label lookup is
 * a separate single-row query joined to users.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.CustomRecordTables.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.CustomRecordTable;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.CustomRecordTable
{
    /// <summary>
    /// Holds no state of its own; the connection and the Compile step used by both queries come
    /// from DapperRepository, so every query runs on the connection passed in at construction.
    /// </summary>
    public class CustomRecordRepository : DapperRepository, ICustomRecordRepository
    {
        /// <summary>
        /// Forwards the connection and logger to the base class, which exposes the connection as
        /// _connection for the query methods below.
        /// </summary>
        public CustomRecordRepository(IDbConnection connection, ILogger<CustomRecordRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Returns one page of records matching the filter. The filter object supplies both the
        /// column conditions and the paging values, so a single argument drives the whole query.
        /// </summary>
        public async Task<Paged<ExistingCustomRecords>> Search(CustomRecordsFilter filter)
        {
            // Paging is appended only after every filter condition is in place, so the page is
            // taken from the already filtered set rather than from the whole table.
            var query = GetBaseQueryWithFilters(filter)
                .AddPaging(filter);

            // Compile turns the SqlKata query into SQL text plus named bindings; filter values
            // reach the database as bindings, not as text spliced into the SQL.
            var result = Compile(query);

            // Rows are read as PagedCustomRecord so that the TotalItems column can be mapped along
            // with the record columns. Each row is then passed through
            // CustomRecordTableDecodeTransform, which returns a new decoded ExistingCustomRecords,
            // or null when the row's Id is 0.
            return await _connection.QueryPagedResourceAsync<PagedCustomRecord, ExistingCustomRecords>(result, CustomRecordTableDecodeTransform);
        }

        /// <summary>
        /// Reads the single labels row: the table label, the fifty field labels, who last modified
        /// it and when, and that user's number from the Users table.
        /// </summary>
        public async Task<CustomRecordsDefinitions> GetCustomRecordsDefinitions()
        {
            // Custom Records Definitions with modified by user number
            var query = GetCustomRecordsDefinitionsQuery();

            // The labels query takes no parameters, so the named bindings are expected to be
            // empty; they are still passed so the call matches the compiled form.
            var result = Compile(query);

            // Dapper's QuerySingleAsync throws when the query returns no rows or more than one, so
            // this method requires exactly one row in the labels table.
            return await _connection.QuerySingleAsync<CustomRecordsDefinitions>(result.Sql, result.NamedBindings);
        }

        /// <summary>
        /// Combines the record shape with the IPagedSql contract so one mapped row carries both the
        /// record and the TotalItems count. It is private because only Search reads rows into it.
        /// </summary>
        private class PagedCustomRecord : ExistingCustomRecords, IPagedSql
        {
            /// <summary>
            /// Filled from a query column of the same name when the paged helper maps the row; the
            /// record fields inherited from ExistingCustomRecords are filled the same way.
            /// </summary>
            public int TotalItems { get; set; }
        }

        #region Helpers

        /// <summary>
        /// Builds a fresh record from a row as read from the database, decoding each of the fifty
        /// text fields and copying the other values as they are. The input object is not modified.
        /// </summary>
        private static ExistingCustomRecords? CustomRecordTableDecodeTransform(ExistingCustomRecords encodedCustomRecordTable)
        {

            // An Id of 0 means no real key was mapped for this row, for example a default-valued
            // result, so no record is built from it.
            if (encodedCustomRecordTable.Id == 0)
            {
                // A null here tells the paged query helper that this row yields no record.
                return null;
            }

            // Field1 through Field50 are each decoded with the same encoder whose Encode is
            // applied to filter values in GetBaseQueryWithFilters, so the two must stay paired. A
            // field added here without a matching filter, or decoded with a different encoder,
            // would not round-trip.
            var customRecordTable = new ExistingCustomRecords()
            {
                Id = encodedCustomRecordTable.Id,
                Field1 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field1),
                Field2 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field2),
                Field3 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field3),
                Field4 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field4),
                Field5 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field5),
                Field6 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field6),
                Field7 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field7),
                Field8 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field8),
                Field9 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field9),
                Field10 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field10),
                Field11 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field11),
                Field12 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field12),
                Field13 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field13),
                Field14 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field14),
                Field15 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field15),
                Field16 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field16),
                Field17 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field17),
                Field18 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field18),
                Field19 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field19),
                Field20 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field20),
                Field21 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field21),
                Field22 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field22),
                Field23 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field23),
                Field24 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field24),
                Field25 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field25),
                Field26 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field26),
                Field27 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field27),
                Field28 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field28),
                Field29 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field29),
                Field30 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field30),
                Field31 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field31),
                Field32 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field32),
                Field33 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field33),
                Field34 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field34),
                Field35 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field35),
                Field36 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field36),
                Field37 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field37),
                Field38 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field38),
                Field39 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field39),
                Field40 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field40),
                Field41 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field41),
                Field42 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field42),
                Field43 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field43),
                Field44 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field44),
                Field45 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field45),
                Field46 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field46),
                Field47 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field47),
                Field48 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field48),
                Field49 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field49),
                Field50 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedCustomRecordTable.Field50),

                CreatedBy = encodedCustomRecordTable.CreatedBy,
                CreatedByUserIid = encodedCustomRecordTable.CreatedByUserIid,
                CreatedDate = encodedCustomRecordTable.CreatedDate,
                ModifiedBy = encodedCustomRecordTable.ModifiedBy,
                ModifiedByUserIid = encodedCustomRecordTable.ModifiedByUserIid,
                ModifiedDate = encodedCustomRecordTable.ModifiedDate,
            };

            // Audit values (CreatedBy, ModifiedBy, their user numbers and the dates) are copied
            // without decoding, because only the free-text fields pass through the encoder.
            return customRecordTable;
        }

        /// <summary>
        /// Builds the select list for the fifty label columns, each aliased to its own name. For i
        /// = 1 the entry is "Field1Label AS Field1Label", and joining i = 1..50 with ", " gives
        /// "Field1Label AS Field1Label, Field2Label AS Field2Label, ..., Field50Label AS
        /// Field50Label".
        /// </summary>
        public string GenerateFiftyFieldLabelStringForQuery()
        {
            // Enumerable.Range(1, 50) yields 1 through 50 inclusive, which matches the
            // Field1..Field50 properties; changing the count here changes which columns the labels
            // query selects.
            return string.Join(", ", Enumerable.Range(1, 50).Select(i => $"Field{i}Label AS Field{i}Label"));
        }

        /// <summary>
        /// Builds the select list for the fifty value columns in the same way. For i = 7 the entry
        /// is "Field7 AS Field7", and the whole string runs from "Field1 AS Field1" to "Field50 AS
        /// Field50", joined by ", ".
        /// </summary>
        public string GenerateFiftyFieldValueStringForQuery()
        {
            // The aliases keep each column name equal to its property name, so Dapper maps
            // Field1..Field50 by name onto the record type.
            return string.Join(", ", Enumerable.Range(1, 50).Select(i => $"Field{i} AS Field{i}"));
        }

        /// <summary>
        /// Assembles the select, the user-number lookups and one condition per filter property.
        /// Each DefaultIntFilter, DefaultStringFilter and DefaultDateFilter call names the table
        /// column it applies to, and the string filters receive the encoder's Encode so that filter
        /// text is compared in encoded form against stored values.
        /// </summary>
        private SqlKata.Query GetBaseQueryWithFilters(CustomRecordsFilter filter)
        {
            // The "sf.{a, b}" form is SqlKata's column expansion, so every name inside the braces
            // gets the sf. prefix. With the generated list the select becomes sf.SpecFunc1ID AS
            // Id, sf.CreatedBy, ..., sf.Field1 AS Field1 through sf.Field50 AS Field50. The Id
            // alias is what the decode step checks against 0, and the CreatedByUserIid and
            // ModifiedByUserIid names passed below are the columns the decode step copies.
            return new SqlKata.Query("SpecialFunction1 AS sf")
                .Select("sf.{SpecFunc1ID AS Id, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, " + GenerateFiftyFieldValueStringForQuery() + "}")
                .WithCreatedByUserNumber("sf.CreatedBy", "CreatedByUserIid")
                .WithModifiedByUserNumber("sf.ModifiedBy", "ModifiedByUserIid")
                .DefaultIntFilter(filter.Id, "sf.SpecFunc1ID", false)
                .DefaultStringFilter(filter.Field1, "sf.Field1", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field2, "sf.Field2", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field3, "sf.Field3", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field4, "sf.Field4", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field5, "sf.Field5", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field6, "sf.Field6", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field7, "sf.Field7", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field8, "sf.Field8", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field9, "sf.Field9", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field10, "sf.Field10", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field11, "sf.Field11", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field12, "sf.Field12", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field13, "sf.Field13", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field14, "sf.Field14", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field15, "sf.Field15", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field16, "sf.Field16", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field17, "sf.Field17", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field18, "sf.Field18", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field19, "sf.Field19", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field20, "sf.Field20", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field21, "sf.Field21", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field22, "sf.Field22", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field23, "sf.Field23", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field24, "sf.Field24", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field25, "sf.Field25", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field26, "sf.Field26", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field27, "sf.Field27", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field28, "sf.Field28", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field29, "sf.Field29", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field30, "sf.Field30", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field31, "sf.Field31", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field32, "sf.Field32", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field33, "sf.Field33", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field34, "sf.Field34", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field35, "sf.Field35", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field36, "sf.Field36", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field37, "sf.Field37", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field38, "sf.Field38", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field38, "sf.Field38", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field39, "sf.Field39", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field40, "sf.Field40", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field41, "sf.Field41", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field42, "sf.Field42", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field43, "sf.Field43", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field44, "sf.Field44", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field45, "sf.Field45", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field46, "sf.Field46", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field47, "sf.Field47", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field48, "sf.Field48", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field49, "sf.Field49", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultStringFilter(filter.Field50, "sf.Field50", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, false)
                .DefaultDateFilter(filter.CreatedDate, "sf.CreatedDate", false)
                .DefaultDateFilter(filter.ModifiedDate, "sf.ModifiedDate", false)
                .WithCreatedByFilter(filter.CreatedByUserIid, false)
                .WithModifiedByFilter(filter.ModifiedByUserIid, false);
        }

        /// <summary>
        /// Builds the query for the single labels row. The labels table is given the alias sfl so
        /// that its columns can be told apart from the joined Users columns.
        /// </summary>
        private SqlKata.Query GetCustomRecordsDefinitionsQuery()
        {
            // The brace expansion gives sfl.TableLabel, sfl.ModifiedBy, sfl.ModifiedDate and
            // sfl.Field1Label through sfl.Field50Label. The left join keeps the labels row even
            // when ModifiedBy matches no user, and ModifiedByUserIid is then null. MBU.UserNbr is
            // aliased so it maps onto ModifiedByUserIid in CustomRecordsDefinitions.
            return new SqlKata.Query("SpecialFunction1Labels AS sfl")
                .Select("sfl.{TableLabel, ModifiedBy, ModifiedDate, " + GenerateFiftyFieldLabelStringForQuery() + "}")
                .LeftJoin("Users AS MBU", "MBU.UserID", "sfl.ModifiedBy")
                .Select("MBU.UserNbr as ModifiedByUserIid");
        }
        #endregion
    }
}
