/*
 * Converts the API's collection match type into the domain enum of the same name, as a private
 * static helper inside a partial AutoMapper profile.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Common;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Grids;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.ApiV2.Site.Models.DTO.SecurityAdmin;
using Obverel.Domain.Business;
using Obverel.Domain.Common;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Udfs;
using Obverel.Domain.Models.Security;
using System;
using System.Linq.Expressions;

namespace Obverel.ApiV2.Site.Mappers
{
    public partial class IssueDTOMappingProfile : Profile
    {
        /// <summary>
        /// Matches members by name in an explicit switch rather than casting, so the result stays
        /// correct even if the two enums give their members different numeric values.
        /// </summary>
        private static Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters.CollectionMatchType MapCollectionMatchType(Models.DTO.Filters.ReferencedCollectionFilters.CollectionMatchType source)
        {
            // Any, All and None each map to their domain counterpart. Any other value, such as an
            // undefined integer cast to the enum, throws; for example, 7 gives "Unsupported
            // collection match type mapping for '7'."
            return source switch
            {
                Models.DTO.Filters.ReferencedCollectionFilters.CollectionMatchType.Any => Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters.CollectionMatchType.Any,
                Models.DTO.Filters.ReferencedCollectionFilters.CollectionMatchType.All => Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters.CollectionMatchType.All,
                Models.DTO.Filters.ReferencedCollectionFilters.CollectionMatchType.None => Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters.CollectionMatchType.None,
                _ => throw new NotSupportedException($"Unsupported collection match type mapping for '{source}'.")
            };
        }
    }
}
