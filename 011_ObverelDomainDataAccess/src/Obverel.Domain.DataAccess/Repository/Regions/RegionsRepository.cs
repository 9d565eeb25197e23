/*
 * Searches and creates regions, storing Code and Name in an HTML-encoded form and decoding them on
 * the way out. Search starts from a base query of aliased Regions columns plus created-by and
 * modified-by user numbers. It then adds filters and paging, and QueryPagedResourceAsync reads
 * each row as PagedLocationWithOldUdfModel. TransformAndFilterPagedSqlResultData converts each row
 * into the returned ViewRegion.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Region;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Regions;

public class RegionsRepository(IDbConnection connection, ILogger<RegionsRepository> logger)
    : DapperRepository(connection, logger), IRegionsRepository
{
    public async Task<Paged<ViewRegion>> Search(RegionFilter filter)
    {
        // String filter values are encoded with the same encoder used when writing, so they match
        // the stored form. CreatedByUserNumber and ModifiedByUserNumber filter through their own
        // helpers. Paging is applied after every filter.
        var q = GetBaseQueryForOldModelVersion()
            .DefaultIntFilter(filter.Iid, "R.RegionId")
            .DefaultStringFilter(filter.Code, "R.RegionCode", HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Name, "R.RegionName", HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.CreatedBy, "R.CreatedBy", HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultDateFilter(filter.CreatedDate, "R.CreatedDate")
            .DefaultStringFilter(filter.ModifiedBy, "R.ModifiedBy", HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultDateFilter(filter.ModifiedDate, "R.ModifiedDate")
            .WithCreatedByFilter(filter.CreatedByUserNumber)
            .WithModifiedByFilter(filter.ModifiedByUserNumber)
            .AddPaging(filter);

        var n = _connection.QueryPagedResourceAsync<PagedLocationWithOldUdfModel, ViewRegion>(
            Compile(q),
            TransformAndFilterPagedSqlResultData);

        return await n;
    }

    /// <summary>
    /// Adds TotalItems to the ViewRegion columns so a row can satisfy IPagedSql for
    /// QueryPagedResourceAsync.
    /// </summary>
    private class PagedLocationWithOldUdfModel : ViewRegion, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    private static Query GetBaseQueryForOldModelVersion()
    {
        // Each alias matches a ViewRegion property name so Dapper can map the columns by name. The
        // two helpers add ModifiedByUserNumber and CreatedByUserNumber columns derived from
        // R.ModifiedBy and R.CreatedBy.
        return new Query("Regions AS R")
            .Select(
                "R.RegionID as Iid",
                "R.RegionCode AS Code",
                "R.RegionName AS Name",
                "R.CreatedBy AS CreatedBy",
                "R.CreatedDate AS CreatedDate",
                "R.ModifiedBy AS ModifiedBy",
                "R.ModifiedDate AS ModifiedDate"
            )
            .WithModifiedByUserNumber("R.ModifiedBy", "ModifiedByUserNumber")
            .WithCreatedByUserNumber("R.CreatedBy", "CreatedByUserNumber");
    }

    private static ViewRegion? TransformAndFilterPagedSqlResultData(ViewRegion oldModel)
    {
        // A row whose Iid is 0 maps to null. Otherwise a new ViewRegion is built in which Code,
        // Name, CreatedBy and ModifiedBy are decoded from their stored form, while ids, user
        // numbers and dates are copied unchanged. This also drops the TotalItems value carried by
        // the paged row type.
        return oldModel.Iid == 0 ? null : new()
        {
            Iid = oldModel.Iid,
            Code = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(oldModel.Code),
            Name = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(oldModel.Name),
            CreatedByUserNumber = oldModel.CreatedByUserNumber,
            CreatedBy = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(oldModel.CreatedBy),
            CreatedDate = oldModel.CreatedDate,
            ModifiedBy = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(oldModel.ModifiedBy),
            ModifiedByUserNumber = oldModel.ModifiedByUserNumber,
            ModifiedDate = oldModel.ModifiedDate,
        };
    }

    public async Task<int> Create(CreateRegion region, string initiatingUserId)
    {
        // Code and Name are encoded before storage to match what Search expects, while CreatedBy
        // is written as given. The true argument makes SqlKata return the inserted identity, so
        // the method yields the new RegionID.
        var sql = new Query("Regions")
            .AsInsert(new
            {
                RegionCode = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(region.Code),
                RegionName = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(region.Name),
                CreatedBy = initiatingUserId,
            }, true);

        var compiled = Compile(sql);

        return await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
    }
}
