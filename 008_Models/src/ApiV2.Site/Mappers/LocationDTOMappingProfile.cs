/*
 * Translates location data between the API's DTOs and the domain models, in both directions, for
 * create, read, update, filtering and paging. Most maps only rename members whose names differ,
 * such as AddressLineOne to Address1, PostalCode to Zip and RegionIid to RegionId; members with
 * matching names map by AutoMapper's naming convention. Filter DTOs become domain filters through
 * a chain: the sort map feeds the paging base map, which the full location filter map reuses
 * through IncludeBase. User-defined-field filters are handed off to LocationHelper with the active
 * mapper.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models.DTO.Locations;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.UserDefinedFields;
using LocationModels = Obverel.Domain.Models.Location;

namespace Obverel.ApiV2.Site.Mappers
{
    public partial class LocationDTOMappingProfile : Profile
    {
        /// <summary>
        /// Every map is registered here, so the maps take effect once this profile is added to a
        /// mapper configuration.
        /// </summary>
        public LocationDTOMappingProfile()
        {
            // Only the members whose names differ are listed; any member with the same name on
            // both types is copied by convention.
            CreateMap<CreateLocationDTO, CreateLocation>()
                //custom mapper properties:
                .ForMember(o => o.Address1, opt => opt.MapFrom(s => s.AddressLineOne))
                .ForMember(o => o.Address2, opt => opt.MapFrom(s => s.AddressLineTwo))
                .ForMember(o => o.Zip, opt => opt.MapFrom(s => s.PostalCode))
                .ForMember(o => o.Phone, opt => opt.MapFrom(s=>s.PhoneOne))
                .ForMember(o => o.Phone2, opt => opt.MapFrom(s => s.PhoneTwo))
                .ForMember(o => o.RegionId, opt => opt.MapFrom(s => s.RegionIid))
                .ForMember(o => o.OrganizationId, opt => opt.MapFrom(s => s.OrganizationIid));


            // The Udfs member is built from the three flat text columns Udf1 to Udf3. It always
            // holds exactly three text entries with Iid 1, 2 and 3, even when a column is null.
            // For example, Udf2 = "x" becomes the entry { Iid = 2, Value = "x" }.
            CreateMap<ViewLocation, LocationDTO>()
                //custom mapper properties:
                .ForMember(o => o.CreatedByUserIid, opt => opt.MapFrom(s => s.CreatedByUserNumber))
                .ForMember(o => o.ModifiedByUserIid, opt => opt.MapFrom(s => s.ModifiedByUserNumber))
                .ForMember(o => o.AddressLineOne, opt => opt.MapFrom(s => s.Address1))
                .ForMember(o => o.AddressLineTwo, opt => opt.MapFrom(s => s.Address2))
                .ForMember(o => o.PostalCode, opt => opt.MapFrom(s => s.Zip))
                .ForMember(o => o.PhoneOne, opt => opt.MapFrom(s => s.Phone))
                .ForMember(o => o.PhoneTwo, opt => opt.MapFrom(s => s.Phone2))
                .ForMember(o => o.ModifiedDate, opt => opt.MapFrom(s => s.ModifiedDate))
                .ForMember(o => o.RegionIid, opt => opt.MapFrom(s => s.RegionId))
                .ForMember(o => o.OrganizationIid, opt => opt.MapFrom(s => s.OrganizationId))
                .ForMember(o => o.Udfs, opt => opt.MapFrom(s => new ReadonlyLocationUdfValuesDTO
                {
                    TextFields = new List<TextUdfValueDTO>
                    {
                        new TextUdfValueDTO { Iid = 1, Value = s.Udf1 },
                        new TextUdfValueDTO { Iid = 2, Value = s.Udf2 },
                        new TextUdfValueDTO { Iid = 3, Value = s.Udf3 },
                    }
                }));

            // ReverseMap also registers the DTO-to-domain direction from these same renames.
            CreateMap<UpdateLocation, UpdateLocationDTO>()
                //custom mapper properties:
                .ForMember(o => o.AddressLineOne, opt => opt.MapFrom(s => s.Address1))
                .ForMember(o => o.AddressLineTwo, opt => opt.MapFrom(s => s.Address2))
                .ForMember(o => o.PostalCode, opt => opt.MapFrom(s => s.Zip))
                .ForMember(o => o.PhoneOne, opt => opt.MapFrom(s => s.Phone))
                .ForMember(o => o.PhoneTwo, opt => opt.MapFrom(s => s.Phone2))
                .ForMember(o => o.RegionIid, opt => opt.MapFrom(s => s.RegionId))
                .ForMember(o => o.OrganizationIid, opt => opt.MapFrom(s => s.OrganizationId))
                .ReverseMap();

            // Spells out the DTO-to-domain renames member by member, mirroring the map above.
            CreateMap<UpdateLocationDTO, UpdateLocation> ()
                .ForMember(o => o.Address1, opt => opt.MapFrom(s => s.AddressLineOne))
                .ForMember(o => o.Address2, opt => opt.MapFrom(s => s.AddressLineTwo))
                .ForMember(o => o.Zip, opt => opt.MapFrom(s => s.PostalCode))
                .ForMember(o => o.Phone, opt => opt.MapFrom(s => s.PhoneOne))
                .ForMember(o => o.Phone2, opt => opt.MapFrom(s => s.PhoneTwo))
                .ForMember(o => o.RegionId, opt => opt.MapFrom(s => s.RegionIid))
                .ForMember(o => o.OrganizationId, opt => opt.MapFrom(s => s.OrganizationIid));

            // The conversion is delegated to LocationHelper.MapUdfFilters. It is passed
            // context.Mapper so that any nested mapping inside the helper uses this same
            // configuration.
            CreateMap<LocationUdfFilterDTO, IEnumerable<ILocationUdfFilter>>()
                .ConvertUsing((src, destination, context) => LocationHelper.MapUdfFilters(src, context.Mapper));

            // OfType keeps only text values and drops every other kind of field value. An empty
            // input sequence gives an empty TextFields list.
            CreateMap<IEnumerable<UserDefinedFieldValue>, ReadonlyLocationUdfValuesDTO>()
                .ForMember(opt => opt.TextFields, opt => opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()));

            // MemberList.Destination makes configuration validation require that every member of
            // Sort is either mapped or ignored.
            CreateMap<LocationPageAndSortDTO, Sort<LocationModels.LocationSortOptions>>(MemberList.Destination)
                .ForMember(opt => opt.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(opt => opt.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort is mapped from the whole source object, which reuses the sort map above. Sorts
            // and ReturnAll are ignored so that destination-member validation passes and neither
            // value is set from this DTO.
            CreateMap<LocationPageAndSortDTO, FilterBase<LocationModels.LocationSortOptions>>(MemberList.Destination)
                .ForMember(opt => opt.Sort, opt => opt.MapFrom(src => src))
                .ForMember(opt => opt.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(opt => opt.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(opt => opt.Sorts, opt => opt.Ignore())
                .ForMember(opt => opt.ReturnAll, opt => opt.Ignore());
            // For a plain page-and-sort request, the listed members are ignored and receive no
            // value. Validation against the destination members would otherwise flag them as
            // unmapped, because this DTO has no matching source members.
            CreateMap<LocationPageAndSortDTO, LocationFilter>(MemberList.Destination)
                .ForMember(o => o.Iid, opt => opt.Ignore())
                .ForMember(o => o.Address1, opt => opt.Ignore())
                .ForMember(o => o.Address2, opt => opt.Ignore())
                .ForMember(o => o.Name, opt => opt.Ignore())
                .ForMember(o => o.Zip, opt => opt.Ignore())
                .ForMember(o => o.ModifiedBy, opt => opt.Ignore());

            // IncludeBase reuses the paging and sort rules of the FilterBase map, so Sort,
            // PageNumber and PageSize are filled the same way as for a plain page request. The
            // user Iid members map back to the UserNumber names, the reverse of the view map.
            CreateMap<LocationFilterDTO, LocationFilter>()
                .IncludeBase<LocationPageAndSortDTO, FilterBase<LocationModels.LocationSortOptions>>()
                .ForMember(o => o.Address1, opt => opt.MapFrom(s => s.AddressLineOne))
                .ForMember(o => o.Address2, opt => opt.MapFrom(s => s.AddressLineTwo))
                .ForMember(o => o.Zip, opt => opt.MapFrom(s => s.PostalCode))
                .ForMember(o => o.Phone, opt => opt.MapFrom(s => s.PhoneOne))
                .ForMember(o => o.Phone2, opt => opt.MapFrom(s => s.PhoneTwo))
                .ForMember(o => o.RegionId, opt => opt.MapFrom(s => s.RegionIid))
                .ForMember(o => o.OrganizationId, opt => opt.MapFrom(s => s.OrganizationIid))
                .ForMember(o => o.CreatedByUserNumber, opt => opt.MapFrom(s => s.CreatedByUserIid))
                .ForMember(o => o.ModifiedByUserNumber, opt => opt.MapFrom(s => s.ModifiedByUserIid));

        }
    }

}
