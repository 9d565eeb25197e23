/*
 * AutoMapper profile that converts between the location API's DTOs and the domain's location
 * models, filters and sort settings. The domain types keep address and contact data in numbered
 * fields Udf1 to Udf11, and these maps rename them to the DTOs' named properties in both
 * directions. Create and update requests go from DTO to domain, while ViewLocation goes to
 * LocationDTO, which also collects Udf1 to Udf3 into a Udfs collection through a helper. Paging,
 * sort and filter DTOs become LocationFilter or FilterBase objects whose fields are wrapped in
 * IntFilter, StringFilter or DateFilter, and a switch helper translates the sort enum.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Locations;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// Every map is registered in the constructor, and AutoMapper reads them when this profile is
    /// added to a mapper configuration.
    /// </summary>
    public class LocationDTOMappingProfile : Profile
    {
        /// <summary>
        /// Members that a map does not configure with ForMember are filled by AutoMapper's
        /// same-name matching, so renaming a property on either side can silently change what gets
        /// copied.
        /// </summary>
        public LocationDTOMappingProfile()
        {
            // Only the three address members need explicit rules because they have no name match
            // on the domain side. For example, AddressLineOne "12 Main St" lands in Udf1. Every
            // other member copies by name.
            CreateMap<CreateLocationDTO, CreateLocation>()
                .ForMember(destination => destination.Udf1, o => o.MapFrom(s => s.AddressLineOne))
                .ForMember(destination => destination.Udf2, o => o.MapFrom(s => s.AddressLineTwo))
                .ForMember(destination => destination.Udf3, o => o.MapFrom(s => s.PostalCode));

            // Udf1 to Udf11 map in order onto the named address and contact fields. The audit
            // fields are renamed too, for example CreationDate to CreatedDate and CreatedByIid to
            // CreatedByUserIid. Udf1 to Udf3 reach the response twice: once as AddressLineOne,
            // AddressLineTwo and PostalCode, and again inside Udfs.
            CreateMap<ViewLocation, LocationDTO>()
                .ForMember(destination => destination.AddressLineOne, o => o.MapFrom(s => s.Udf1))
                .ForMember(destination => destination.AddressLineTwo, o => o.MapFrom(s => s.Udf2))
                .ForMember(destination => destination.PostalCode, o => o.MapFrom(s => s.Udf3))
                .ForMember(destination => destination.CreatedDate, o => o.MapFrom(s => s.CreationDate))
                .ForMember(destination => destination.ModifiedDate, o => o.MapFrom(s => s.ModificationDate))
                .ForMember(destination => destination.City, o => o.MapFrom(s => s.Udf4))
                .ForMember(destination => destination.StateOrProvince, o => o.MapFrom(s => s.Udf5))
                .ForMember(destination => destination.Country, o => o.MapFrom(s => s.Udf6))
                .ForMember(destination => destination.Phone1, o => o.MapFrom(s => s.Udf7))
                .ForMember(destination => destination.Phone2, o => o.MapFrom(s => s.Udf8))
                .ForMember(destination => destination.Fax, o => o.MapFrom(s => s.Udf9))
                .ForMember(destination => destination.Email, o => o.MapFrom(s => s.Udf10))
                .ForMember(destination => destination.ContactPerson, o => o.MapFrom(s => s.Udf11))
                .ForMember(destination => destination.RegionIid, o => o.MapFrom(s => s.RegionIid))
                .ForMember(destination => destination.OrganizationIid, o => o.MapFrom(s => s.OrganizationIid))
                .ForMember(destination => destination.CreatedByUserIid, o => o.MapFrom(s => s.CreatedByIid))
                .ForMember(destination => destination.ModifiedByUserIid, o => o.MapFrom(s => s.ModifiedByIid))
                .ForMember(destination => destination.Udfs, o => o.MapFrom(s => MapUdfsFromViewLocation(s)));

            // No member is configured here, so only members whose names match on both types are
            // copied. That includes Udf1 to Udf3, which both sides name the same way.
            CreateMap<ViewLocation, UpdateLocation>();

            // This map is convention only. It is a different path from the Udfs helper below,
            // which builds the same DTO type by hand.
            CreateMap<ViewLocation, ReadonlyLocationUdfValuesDTO>();

            // This map and the next one mirror each other. A round trip from UpdateLocation to the
            // DTO and back returns Udf1 to Udf3 to the same slots, as long as both rules stay in
            // sync.
            CreateMap<UpdateLocation, UpdateLocationDTO>()
                .ForMember(destination => destination.AddressLineOne, o => o.MapFrom(s => s.Udf1))
                .ForMember(destination => destination.AddressLineTwo, o => o.MapFrom(s => s.Udf2))
                .ForMember(destination => destination.PostalCode, o => o.MapFrom(s => s.Udf3));

            CreateMap<UpdateLocationDTO, UpdateLocation>()
                .ForMember(destination => destination.Udf1, o => o.MapFrom(s => s.AddressLineOne))
                .ForMember(destination => destination.Udf2, o => o.MapFrom(s => s.AddressLineTwo))
                .ForMember(destination => destination.Udf3, o => o.MapFrom(s => s.PostalCode));

            // ConvertUsing replaces member-by-member mapping entirely. The three optional filters
            // go into an array in the fixed order text, integer, date, and the nulls are dropped.
            // For example, if only TextUdf and DateUdf are set, the result is a two-item list. If
            // none are set, it is an empty list, not null.
            CreateMap<LocationUdfFilterDTO, IEnumerable<ILocationUdfFilter>>()
                .ConvertUsing((source, destination, context) =>
                    new ILocationUdfFilter[] {
                        source.TextUdf,
                        source.IntegerUdf,
                        source.DateUdf
                    }.Where(x => x != null).ToList()
                );

            // The whole source sequence is handed to TextFields, so AutoMapper converts it element
            // by element into TextFields' collection type. Nothing else on the DTO is configured.
            CreateMap<IEnumerable<Domain.Models.UserDefinedFields.UserDefinedFieldValue>, ReadonlyLocationUdfValuesDTO>()
                .ForMember(destination => destination.TextFields, o => o.MapFrom(s => s));

            // PropertyName goes through MapLocationSortOptions, so any unrecognised value still
            // yields a valid sort. Direction is copied as is.
            CreateMap<LocationPageAndSortDTO, Sort<LocationSortOptions>>()
                .ForMember(destination => destination.SortOptions, o => o.MapFrom(s => MapLocationSortOptions(s.OrderDefinitions.PropertyName)))
                .ForMember(destination => destination.Direction, o => o.MapFrom(s => s.OrderDefinitions.Direction));

            // Sorts is built from a one-element array holding OrderDefinitions, so the result
            // always starts from exactly one sort entry. Paging and AuditLevel are copied
            // directly.
            CreateMap<LocationPageAndSortDTO, FilterBase<LocationSortOptions>>()
                .ForMember(destination => destination.Sorts, o => o.MapFrom(s => new[] { s.OrderDefinitions }))
                .ForMember(destination => destination.Page, o => o.MapFrom(s => s.Page))
                .ForMember(destination => destination.RecordsPerPage, o => o.MapFrom(s => s.RecordsPerPage))
                .ForMember(destination => destination.AuditLevel, o => o.MapFrom(s => s.AuditLevel));

            // Each field gets a new filter wrapper even when the source value is null. For
            // example, a null Name still produces a StringFilter whose Filter is null, unlike the
            // LocationFilterDTO map below, which leaves that property null. Note the renames:
            // StateOrProvince becomes State, and CreatedByUserIid and ModifiedByUserIid become
            // CreatedByIid and ModifiedByIid.
            CreateMap<LocationPageAndSortDTO, LocationFilter>()
                .ForMember(destination => destination.Page, o => o.MapFrom(s => s.Page))
                .ForMember(destination => destination.RecordsPerPage, o => o.MapFrom(s => s.RecordsPerPage))
                .ForMember(destination => destination.AuditLevel, o => o.MapFrom(s => s.AuditLevel))
                .ForMember(destination => destination.Sorts, o => o.MapFrom(s => new[] { s.OrderDefinitions }))
                .ForMember(destination => destination.Iid, o => o.MapFrom(s => new IntFilter { Filter = s.Iid }))
                .ForMember(destination => destination.Name, o => o.MapFrom(s => new StringFilter { Filter = s.Name }))
                .ForMember(destination => destination.AddressLineOne, o => o.MapFrom(s => new StringFilter { Filter = s.AddressLineOne }))
                .ForMember(destination => destination.AddressLineTwo, o => o.MapFrom(s => new StringFilter { Filter = s.AddressLineTwo }))
                .ForMember(destination => destination.PostalCode, o => o.MapFrom(s => new StringFilter { Filter = s.PostalCode }))
                .ForMember(destination => destination.City, o => o.MapFrom(s => new StringFilter { Filter = s.City }))
                .ForMember(destination => destination.State, o => o.MapFrom(s => new StringFilter { Filter = s.StateOrProvince }))
                .ForMember(destination => destination.Country, o => o.MapFrom(s => new StringFilter { Filter = s.Country }))
                .ForMember(destination => destination.Phone1, o => o.MapFrom(s => new StringFilter { Filter = s.Phone1 }))
                .ForMember(destination => destination.Phone2, o => o.MapFrom(s => new StringFilter { Filter = s.Phone2 }))
                .ForMember(destination => destination.Fax, o => o.MapFrom(s => new StringFilter { Filter = s.Fax }))
                .ForMember(destination => destination.Email, o => o.MapFrom(s => new StringFilter { Filter = s.Email }))
                .ForMember(destination => destination.ContactPerson, o => o.MapFrom(s => new StringFilter { Filter = s.ContactPerson }))
                .ForMember(destination => destination.RegionIid, o => o.MapFrom(s => new IntFilter { Filter = s.RegionIid }))
                .ForMember(destination => destination.OrganizationIid, o => o.MapFrom(s => new IntFilter { Filter = s.OrganizationIid }))
                .ForMember(destination => destination.CreatedByIid, o => o.MapFrom(s => new IntFilter { Filter = s.CreatedByUserIid }))
                .ForMember(destination => destination.CreatedDate, o => o.MapFrom(s => new DateFilter { Filter = s.CreatedDate }))
                .ForMember(destination => destination.ModifiedByIid, o => o.MapFrom(s => new IntFilter { Filter = s.ModifiedByUserIid }))
                .ForMember(destination => destination.ModifiedDate, o => o.MapFrom(s => new DateFilter { Filter = s.ModifiedDate }));

            // A wrapper is created only when the source field holds a value. Nullable ids are
            // tested with HasValue and strings and dates with a null check, so an absent field
            // leaves its filter property null. For example, a request with only City "X" yields
            // City = StringFilter { Filter = "X" } and null for every other field filter. An empty
            // string is not null, so it still produces a wrapper.
            CreateMap<LocationFilterDTO, LocationFilter>()
                .ForMember(destination => destination.Sorts, o => o.MapFrom(s => new[] { s.OrderDefinitions }))
                .ForMember(destination => destination.Page, o => o.MapFrom(s => s.Page))
                .ForMember(destination => destination.RecordsPerPage, o => o.MapFrom(s => s.RecordsPerPage))
                .ForMember(destination => destination.AuditLevel, o => o.MapFrom(s => s.AuditLevel))
                .ForMember(destination => destination.Iid, o => o.MapFrom(s => s.Iid.HasValue ? new IntFilter { Filter = s.Iid } : null))
                .ForMember(destination => destination.Name, o => o.MapFrom(s => s.Name != null ? new StringFilter { Filter = s.Name } : null))
                .ForMember(destination => destination.AddressLineOne, o => o.MapFrom(s => s.AddressLineOne != null ? new StringFilter { Filter = s.AddressLineOne } : null))
                .ForMember(destination => destination.AddressLineTwo, o => o.MapFrom(s => s.AddressLineTwo != null ? new StringFilter { Filter = s.AddressLineTwo } : null))
                .ForMember(destination => destination.PostalCode, o => o.MapFrom(s => s.PostalCode != null ? new StringFilter { Filter = s.PostalCode } : null))
                .ForMember(destination => destination.City, o => o.MapFrom(s => s.City != null ? new StringFilter { Filter = s.City } : null))
                .ForMember(destination => destination.State, o => o.MapFrom(s => s.StateOrProvince != null ? new StringFilter { Filter = s.StateOrProvince } : null))
                .ForMember(destination => destination.Country, o => o.MapFrom(s => s.Country != null ? new StringFilter { Filter = s.Country } : null))
                .ForMember(destination => destination.Phone1, o => o.MapFrom(s => s.Phone1 != null ? new StringFilter { Filter = s.Phone1 } : null))
                .ForMember(destination => destination.Phone2, o => o.MapFrom(s => s.Phone2 != null ? new StringFilter { Filter = s.Phone2 } : null))
                .ForMember(destination => destination.Fax, o => o.MapFrom(s => s.Fax != null ? new StringFilter { Filter = s.Fax } : null))
                .ForMember(destination => destination.Email, o => o.MapFrom(s => s.Email != null ? new StringFilter { Filter = s.Email } : null))
                .ForMember(destination => destination.ContactPerson, o => o.MapFrom(s => s.ContactPerson != null ? new StringFilter { Filter = s.ContactPerson } : null))
                .ForMember(destination => destination.RegionIid, o => o.MapFrom(s => s.RegionIid.HasValue ? new IntFilter { Filter = s.RegionIid } : null))
                .ForMember(destination => destination.OrganizationIid, o => o.MapFrom(s => s.OrganizationIid.HasValue ? new IntFilter { Filter = s.OrganizationIid } : null))
                .ForMember(destination => destination.CreatedByIid, o => o.MapFrom(s => s.CreatedByUserIid.HasValue ? new IntFilter { Filter = s.CreatedByUserIid } : null))
                .ForMember(destination => destination.CreatedDate, o => o.MapFrom(s => s.CreatedDate != null ? new DateFilter { Filter = s.CreatedDate } : null))
                .ForMember(destination => destination.ModifiedByIid, o => o.MapFrom(s => s.ModifiedByUserIid.HasValue ? new IntFilter { Filter = s.ModifiedByUserIid } : null))
                .ForMember(destination => destination.ModifiedDate, o => o.MapFrom(s => s.ModifiedDate != null ? new DateFilter { Filter = s.ModifiedDate } : null));
        }

        /// <summary>
        /// The 19 named arms pair each DTO sort value with the domain value of the same meaning,
        /// such as PhoneOne to PhoneOne. The discard arm sends anything else, such as an
        /// out-of-range number cast to the enum, to Iid instead of throwing. A new DTO value left
        /// out of this switch therefore sorts by Iid silently.
        /// </summary>
        private static LocationSortOptions MapLocationSortOptions(LocationSortOptionsDTO value)
        {
            return value switch
            {
                LocationSortOptionsDTO.Iid => LocationSortOptions.Iid,
                LocationSortOptionsDTO.AddressLineOne => LocationSortOptions.AddressLineOne,
                LocationSortOptionsDTO.AddressLineTwo => LocationSortOptions.AddressLineTwo,
                LocationSortOptionsDTO.City => LocationSortOptions.City,
                LocationSortOptionsDTO.ContactPerson => LocationSortOptions.ContactPerson,
                LocationSortOptionsDTO.Country => LocationSortOptions.Country,
                LocationSortOptionsDTO.CreatedByUserIid => LocationSortOptions.CreatedByUserIid,
                LocationSortOptionsDTO.CreatedDate => LocationSortOptions.CreatedDate,
                LocationSortOptionsDTO.Email => LocationSortOptions.Email,
                LocationSortOptionsDTO.Fax => LocationSortOptions.Fax,
                LocationSortOptionsDTO.ModifiedByUserIid => LocationSortOptions.ModifiedByUserIid,
                LocationSortOptionsDTO.ModifiedDate => LocationSortOptions.ModifiedDate,
                LocationSortOptionsDTO.Name => LocationSortOptions.Name,
                LocationSortOptionsDTO.OrganizationIid => LocationSortOptions.OrganizationIid,
                LocationSortOptionsDTO.PhoneOne => LocationSortOptions.PhoneOne,
                LocationSortOptionsDTO.PhoneTwo => LocationSortOptions.PhoneTwo,
                LocationSortOptionsDTO.RegionIid => LocationSortOptions.RegionIid,
                LocationSortOptionsDTO.State => LocationSortOptions.State,
                LocationSortOptionsDTO.PostalCode => LocationSortOptions.PostalCode,
                _ => LocationSortOptions.Iid,
            };
        }

        /// <summary>
        /// A fresh list of exactly three text values is built with fixed Iids 1, 2 and 3 paired
        /// with Udf1, Udf2 and Udf3. For example, Udf3 "90210" becomes the third entry, { Iid = 3,
        /// Value = "90210" }. Udf4 and higher are not included here, and null Udf values are kept
        /// as null Values rather than skipped.
        /// </summary>
        private static ReadonlyLocationUdfValuesDTO MapUdfsFromViewLocation(ViewLocation source)
        {
            return new ReadonlyLocationUdfValuesDTO()
            {
                TextFields = new List<TextUdfValueDTO>
                {
                    new() { Iid = 1, Value = source.Udf1 },
                    new() { Iid = 2, Value = source.Udf2 },
                    new() { Iid = 3, Value = source.Udf3 },
                }
            };
        }
    }
}
