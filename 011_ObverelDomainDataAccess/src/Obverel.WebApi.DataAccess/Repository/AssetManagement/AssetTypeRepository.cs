/*
 * Searches asset types with paging. Search builds a query on InvAssetTypes with left joins to the
 * creator and modifier users. It applies the filter tree through AddAdvancedFilter, using
 * AddSimpleFilters for each node's filters, then pages by the root filter. Each row is mapped
 * through AssetTypeDecodeTransform into a ViewAssetType.
 */
using System.Data;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Assets;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Types;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement
{
    public class AssetTypeRepository : DapperRepository, IAssetTypeRepository
    {
		public AssetTypeRepository(IDbConnection connection, ILogger<AssetTypeRepository> logger) : base(
			connection, logger)
		{

        }
		public async Task<Paged<ViewAssetType>> Search(RootAssetTypeFilter rootFilter)
        {
			// Filtering uses the nested Filter, while paging takes the root filter itself.
			var filter = rootFilter.Filter;
			var query = GetBaseQuery()
				.AddAdvancedFilter(filter, AddSimpleFilters)
				.AddPaging(rootFilter);
			var result = Compile(query);

			return await _connection.QueryPagedResourceAsync<PagedQueriedAssetTypes, ViewAssetType>(result,
				AssetTypeDecodeTransform);
		}

		private static ViewAssetType AssetTypeDecodeTransform(QueriedAssetType encodedAssetType)
		{
			// A row with Id 0 maps to null instead of a view.
			if (encodedAssetType.Id == 0)
			{
				return null;
			}
			// Iid and Id both come from the same key, and Name is decoded from its legacy
			// encoding. A user reference is built only when its id string is non-empty, so an
			// empty CreatedBy gives a null CreatedByUser.
			return new ViewAssetType
			{
				Iid = encodedAssetType.Id,
				Id = encodedAssetType.Id,
				Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedAssetType.Name),
				IncludePcFields = encodedAssetType.IncludePcFields,
				DisplayOrder = encodedAssetType.DisplayOrder,
				CreatedByUser = string.IsNullOrEmpty(encodedAssetType.CreatedById) == false ? new ReferencedEntity<string,int>
				{
					Iid = encodedAssetType.CreatedByIid,
					Id = encodedAssetType.CreatedById,
					Name = encodedAssetType.CreatedByName
					} : null,
				CreatedDate = encodedAssetType.CreatedDate,
				ModifiedByUser = string.IsNullOrEmpty(encodedAssetType.ModifiedById) == false ? new ReferencedEntity<string,int>
				{
					Iid = encodedAssetType.ModifiedByIid,
					Id = encodedAssetType.ModifiedById,
					Name = encodedAssetType.ModifiedByName
					} : null,
				ModifiedDate = encodedAssetType.ModifiedDate,
			};
		}

		private static Query AddSimpleFilters(Query query, AssetTypeFilter filter)
		{
			// Iid and Id both test t.InvAssetTypeID. Name is encoded with the same LegacyEncoding
			// variant that decodes it on read. Each user reference filter gets the t id column,
			// the joined user number and display name columns, and an HTML encoder.
			query = query
				.DefaultIntFilter(filter.Iid, "t.InvAssetTypeID", filter.IsOr)
				.DefaultIntFilter(filter.Id, "t.InvAssetTypeID", filter.IsOr)
				.DefaultStringFilter(filter.Name, "t.TypeName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
				.DefaultBooleanFilter(filter.IncludePcFields, "t.IncludePC", filter.IsOr)
				.DefaultFloatFilter(filter.DisplayOrder, "t.DisplayOrder", filter.IsOr)
				.AddReferencedEntityStringFilter(filter.CreatedByUser, "t.CreatedBy", "cu.UserNbr", "cu.DisplayName",
					LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
				.DefaultDateFilter(filter.CreatedDate, "t.CreatedDate")
				.AddReferencedEntityStringFilter(filter.ModifiedByUser, "t.ModifiedBy", "mu.UserNbr", "mu.DisplayName",
					LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
				.DefaultDateFilter(filter.ModifiedDate, "t.ModifiedDate");
			return query;
		}

		private static Query GetBaseQuery()
		{
			// Left joins keep types whose creator or modifier has no Users row and leave those
			// columns null. The IncludePCFields alias differs in case from the property, but
			// Dapper matches column names case-insensitively.
			return new Query("InvAssetTypes AS t")
				.Select("t.{InvAssetTypeID AS Id, TypeName AS Name, IncludePC AS IncludePCFields, DisplayOrder, CreatedBy AS CreatedById, CreatedDate, ModifiedBy AS ModifiedById, ModifiedDate}")
				.Select("cu.{UserNbr AS CreatedByIid, DisplayName AS CreatedByName}")
				.Select("mu.{UserNbr AS ModifiedByIid, DisplayName AS ModifiedByName}")
				.LeftJoin("Users AS cu", "cu.UserID", "t.CreatedBy", "=")
				.LeftJoin("Users AS mu", "mu.UserID", "t.ModifiedBy", "=");
		}

		private class PagedQueriedAssetTypes : QueriedAssetType, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
