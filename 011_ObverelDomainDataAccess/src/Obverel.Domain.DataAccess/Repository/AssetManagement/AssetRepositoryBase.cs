/*
 * Shared base for the asset repository, holding the base query, the simple-filter callback and the
 * row decoder. GetBaseQuery defines the InvItems query with the table aliases AI, AT, AL, AO, AD,
 * AU, CU and MU. AddSimpleFilters refers to those aliases, so it only fits a query built from
 * GetBaseQuery. Names are stored in legacy encodings, and each column is encoded by the filter and
 * decoded in DecodeAndFilterPagedSqlResultData with the same LegacyEncoding scheme. This matching
 * is what lets a filter value compare equal to the stored text.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Encoding;
using static Obverel.Domain.DataAccess.ExtensionMethods.SqlKataExtensions;
using System.Data;
using SqlKata;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Assets;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement
{
    /// <summary>
    /// Derived repositories get the connection and logger from DapperRepository and the visibility
    /// wrapper from here.
    /// </summary>
    public abstract class AssetRepositoryBase : DapperRepository
    {
        /// <summary>
        /// Used by derived classes to append the user and organization visibility tables to a
        /// query.
        /// </summary>
        protected readonly IUserAndOrgVisibilityWrapper _userAndOrgVisibilityWrapper;

        public AssetRepositoryBase(IDbConnection connection, ILogger<AssetRepositoryBase> logger, IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper) 
                : base(connection, logger) {
            _userAndOrgVisibilityWrapper = userAndOrgVisibilityWrapper;
        }

        /// <summary>
        /// Returns null for a row whose Id is 0 or whose Name is null. Every integer reference
        /// becomes null when its id is null or 0. For example, a TypeId of null becomes 0 through
        /// ?? and gives no AssetType, while a TypeId of 7 gives Id 7 and Iid 7. User references
        /// instead become null when their string id is null or empty, and take their Iid from the
        /// joined UserNbr.
        /// </summary>
        protected ViewAsset DecodeAndFilterPagedSqlResultData(QueriedAsset queriedAsset) {

            if (queriedAsset.Id == 0 || queriedAsset.Name == null) {
                return null;
            }

            var result = new ViewAsset {
                Id = queriedAsset.Id,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedAsset.Name),
                AssetType = (queriedAsset.TypeId ?? 0) == 0 ? null : new ReferencedEntity<int, int>() {
                    Id = queriedAsset.TypeId.Value,
                    Iid = queriedAsset.TypeId,
                    Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedAsset.TypeName)
                },
                InventoryNbr = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedAsset.InventoryNbr),
                AssetLocation = (queriedAsset.AssetLocationId ?? 0) == 0 ? null : new ReferencedEntity<int, int>() {
                    Id = queriedAsset.AssetLocationId.Value,
                    Iid = queriedAsset.AssetLocationId,
                    Name = LegacyEncoding.StrangeEncoderForAssetLocationName.Decode(queriedAsset.AssetLocationName)
                },
                AssignedUser = String.IsNullOrEmpty(queriedAsset.AssignedUserId) ? null : new ReferencedEntity<string, int>() {
                    Id = queriedAsset.AssignedUserId,
                    Iid = queriedAsset.AssignedUserIid,
                    Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedAsset.AssignedUserName)
                },
                Organization = (queriedAsset.OrganizationId ?? 0) == 0 ? null : new ReferencedEntity<int, int>() {
                    Id = queriedAsset.OrganizationId.Value,
                    Iid = queriedAsset.OrganizationId,
                    Name = LegacyEncoding.StringAsHtml.Decode(queriedAsset.OrganizationName)
                },
                Department = (queriedAsset.DepartmentId ?? 0) == 0 ? null : new ReferencedEntity<int, int>() {
                    Id = queriedAsset.DepartmentId.Value,
                    Iid = queriedAsset.DepartmentId,
                    Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedAsset.DepartmentName)
                },
                CreatedByUser = String.IsNullOrEmpty(queriedAsset.CreatedByUserId) ? null : new ReferencedEntity<string, int>() {
                    Id = queriedAsset.CreatedByUserId,
                    Iid = queriedAsset.CreatedByUserIid,
                    Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedAsset.CreatedByUserName)
                },
                ModifiedByUser = String.IsNullOrEmpty(queriedAsset.ModifiedByUserId) ? null : new ReferencedEntity<string, int>() {
                    Id = queriedAsset.ModifiedByUserId,
                    Iid = queriedAsset.ModifiedByUserIid,
                    Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedAsset.ModifiedByUserName)
                },
                IsActive = queriedAsset.IsActive
            };
            return result;
        }

        /// <summary>
        /// Static, so it can be passed as a delegate to AddAdvancedFilter. Every helper receives
        /// filter.IsOr. Referenced-entity filters get the id column, the name column or columns,
        /// and the encoder that the decoder uses for the same column. IsActive goes through an
        /// inverse boolean filter because the stored column is Inactive.
        /// </summary>
        protected static Query AddSimpleFilters(Query queryDefinition, AssetFilter filter) {
            return queryDefinition
                .DefaultIntFilter(filter.Id, "AI.InvItemId", filter.IsOr)
                .DefaultStringFilter(filter.Name, "AI.Item", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .AddReferencedEntityIntFilter(filter.AssetType, "AI.InvAssetTypeID", "AT.TypeName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.InventoryNbr, "AI.InventoryNbr", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .AddReferencedEntityIntFilter(filter.AssetLocation, "AI.InvLocationId", "AL.Location", LegacyEncoding.StrangeEncoderForAssetLocationName.Encode, filter.IsOr)
                .AddReferencedEntityStringFilter(filter.AssignedUser, "AI.UserID", "AU.UserNbr", "AU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
                .AddReferencedEntityIntFilter(filter.Organization, "AI.OrganizationID", "AO.OrganizationName", LegacyEncoding.StringAsHtml.Encode, filter.IsOr)
                .AddReferencedEntityIntFilter(filter.Department, "AI.DepartmentId", "AD.DepartmentName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .AddReferencedEntityStringFilter(filter.CreatedByUser, "AI.CreatedBy", "CU.UserNbr", "CU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
                .AddReferencedEntityStringFilter(filter.ModifiedByUser, "AI.ModifiedBy", "MU.UserNbr", "MU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
                .DefaultInverseBooleanFilter(filter.IsActive, "AI.Inactive", filter.IsOr)
                .DefaultStringFilter(filter.BarcodeNbr, "AI.BarcodeNbr", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.SerialNbr, "AI.SerialNbr", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultIntFilter(filter.BarcodeFieldEnum, "AT.BarcodeField", filter.IsOr);
        }

        /// <summary>
        /// Adds the TotalItems column that paged queries return on each row, so the total count can
        /// be read together with the page items.
        /// </summary>
        protected class PagedQueriedAsset : QueriedAsset, IPagedSql {
            public int TotalItems { get; set; }
        }

        /// <summary>
        /// The select aliases match the QueriedAsset property names that Dapper maps into. IsActive
        /// is computed as Inactive XOR 1, so a stored 1 reads as 0 and a stored 0 reads as 1. All
        /// joins are left joins, so an item with no type, location, organization, department or
        /// user still appears, just with null names. Users is joined three times, as AU for the
        /// assigned user, CU for the creator and MU for the modifier.
        /// </summary>
        protected Query GetBaseQuery() {
            var result = new Query("InvItems AS AI")
                .Select("AI.InvItemID AS Id", "AI.Item AS Name", "AI.InvAssetTypeID AS TypeId", "AI.InventoryNbr AS InventoryNbr",
                "AI.InvLocationID AS AssetLocationId", "AI.UserID AS AssignedUserId", "AI.OrganizationID AS OrganizationId", "AI.DepartmentID AS DepartmentId",
                "AI.CreatedBy AS CreatedByUserId", "AI.ModifiedBy AS ModifiedByUserId", "AI.CreatedDate AS CreatedDate", "AI.ModifiedDate AS ModifiedDate",
                "AT.TypeName AS TypeName", "AL.Location AS AssetLocationName", "AO.OrganizationName AS OrganizationName", "AD.DepartmentName AS DepartmentName",
                "AU.DisplayName AS AssignedUserName", "AU.UserNbr AS AssignedUserIid", "CU.DisplayName AS CreatedByUserName", "CU.UserNbr AS CreatedByUserIid",
                "MU.DisplayName AS ModifiedByUserName", "MU.UserNbr AS ModifiedByUserIid")
                .SelectRaw("AI.Inactive^1 AS IsActive")
                .LeftJoin("InvAssetTypes AS AT", "AI.InvAssetTypeId", "AT.InvAssetTypeId", "=")
                .LeftJoin("InvLocations AS AL", "AI.InvLocationID", "AL.InvLocationID", "=")
                .LeftJoin("Organizations AS AO", "AI.OrganizationID", "AO.OrganizationID", "=")
                .LeftJoin("Departments AS AD", "AI.DepartmentID", "AD.DepartmentID", "=")
                .LeftJoin("Users AS AU", "AI.UserID", "AU.UserID", "=")
                .LeftJoin("Users AS CU", "AI.CreatedBy", "CU.UserID", "=")
                .LeftJoin("Users AS MU", "AI.ModifiedBy", "MU.UserID", "=");

            return result;
        }
    }
}
