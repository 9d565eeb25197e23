/*
 * Translates custom-record API DTOs to domain models and back, and turns paging and sorting
 * requests into domain filter objects. A page-and-sort DTO becomes a FilterBase by mapping the
 * whole DTO onto its Sort member through the Sort map, where the sort field passes through the
 * enum converter backed by MapCustomRecordSortOptions. CustomRecordsFilter maps reuse that base
 * setup through IncludeBase and add only their own rules. The page-and-sort map deliberately
 * leaves the filter's identity, audit and Field1 to Field50 members unset, while the full filter
 * DTO map fills them by matching names and maps Iid onto Id.
 */
using Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;
using Obverel.Domain.Models.CustomRecordTable;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters;
using AutoMapper;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// AutoMapper profile holding every map declaration for custom records; it keeps no state
    /// beyond the configuration built in its constructor.
    /// </summary>
    public class CustomRecordTableDTOMappingProfile : Profile
    {
        /// <summary>
        /// All maps are declared here, and AutoMapper reads them when the mapper configuration is
        /// built. The Sort&lt;CustomRecordSortOptions&gt; map and the enum converter are what the
        /// FilterBase map's Sort member relies on, so removing either breaks sorting for both
        /// filter maps.
        /// </summary>
        public CustomRecordTableDTOMappingProfile()
        {
            // With no ForMember rules, both directions match members by AutoMapper's name
            // conventions, so renaming a property on either side silently changes what gets
            // copied.
            CreateMap<ExistingCustomRecords, CustomRecordsDTO>().ReverseMap();
            // Same convention-only, two-way mapping for the definitions model; any name mismatch
            // needs an explicit ForMember here.
            CreateMap<CustomRecordsDefinitions, CustomRecordsDefinitionsDTO>().ReverseMap();

            // CustomRecords filter mapping - Sort properties
            CreateMap<CustomRecordsPageAndSortDTO, Sort<CustomRecordSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // CustomRecords filter mapping
            CreateMap<CustomRecordsPageAndSortDTO, FilterBase<CustomRecordSortOptions>>()
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // CustomRecordSortOptions enum mapping
            CreateMap<CustomRecordsSortOptionsDTO, CustomRecordSortOptions>()
                .ConvertUsing(value => MapCustomRecordSortOptions(value));

            // CustomRecordsPageAndSortDTO to CustomRecordsFilter - match page and sort properties
            var filterMap = CreateMap<CustomRecordsPageAndSortDTO, CustomRecordsFilter>()
                .IncludeBase<CustomRecordsPageAndSortDTO, FilterBase<CustomRecordSortOptions>>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedByUserIid, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore());

            // Ignore Field properties Field1-Field50
            for (int i = 1; i <= 50; i++)
            {
                // Members are named by string, so the compiler does not check them against
                // CustomRecordsFilter. They are ignored because a page-and-sort request carries no
                // field values, and they keep their default values on the resulting filter. The
                // CustomRecordsFilterDTO map below has no such ignores, so there Field1 to Field50
                // are filled from source members with matching names.
                filterMap.ForMember($"Field{i}", opt => opt.Ignore());
            }

            // CustomRecordsFilterDTO to CustomRecordsFilter
            CreateMap<CustomRecordsFilterDTO, CustomRecordsFilter>()
                .IncludeBase<CustomRecordsPageAndSortDTO, FilterBase<CustomRecordSortOptions>>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Iid));
        }

        /// <summary>
        /// Converts an API sort option to the domain option by matching names, except that Iid
        /// becomes Id; the audit options keep their names on both sides. For example, Field7 yields
        /// Field7 and CreatedDate yields CreatedDate. Any value not listed, such as an out-of-range
        /// number cast to the enum, becomes Id, so an unknown sort request sorts by id instead of
        /// failing.
        /// </summary>
        private static CustomRecordSortOptions MapCustomRecordSortOptions(CustomRecordsSortOptionsDTO value)
        {
            // The discard arm is what makes unmatched values fall back to Id; without it the
            // switch expression would throw at runtime for any unlisted value. A new API enum
            // member must get its own arm here, otherwise it quietly sorts by Id.
            return value switch
            {
                CustomRecordsSortOptionsDTO.Iid => CustomRecordSortOptions.Id,
                CustomRecordsSortOptionsDTO.Field1 => CustomRecordSortOptions.Field1,
                CustomRecordsSortOptionsDTO.Field2 => CustomRecordSortOptions.Field2,
                CustomRecordsSortOptionsDTO.Field3 => CustomRecordSortOptions.Field3,
                CustomRecordsSortOptionsDTO.Field4 => CustomRecordSortOptions.Field4,
                CustomRecordsSortOptionsDTO.Field5 => CustomRecordSortOptions.Field5,
                CustomRecordsSortOptionsDTO.Field6 => CustomRecordSortOptions.Field6,
                CustomRecordsSortOptionsDTO.Field7 => CustomRecordSortOptions.Field7,
                CustomRecordsSortOptionsDTO.Field8 => CustomRecordSortOptions.Field8,
                CustomRecordsSortOptionsDTO.Field9 => CustomRecordSortOptions.Field9,
                CustomRecordsSortOptionsDTO.Field10 => CustomRecordSortOptions.Field10,
                CustomRecordsSortOptionsDTO.Field11 => CustomRecordSortOptions.Field11,
                CustomRecordsSortOptionsDTO.Field12 => CustomRecordSortOptions.Field12,
                CustomRecordsSortOptionsDTO.Field13 => CustomRecordSortOptions.Field13,
                CustomRecordsSortOptionsDTO.Field14 => CustomRecordSortOptions.Field14,
                CustomRecordsSortOptionsDTO.Field15 => CustomRecordSortOptions.Field15,
                CustomRecordsSortOptionsDTO.Field16 => CustomRecordSortOptions.Field16,
                CustomRecordsSortOptionsDTO.Field17 => CustomRecordSortOptions.Field17,
                CustomRecordsSortOptionsDTO.Field18 => CustomRecordSortOptions.Field18,
                CustomRecordsSortOptionsDTO.Field19 => CustomRecordSortOptions.Field19,
                CustomRecordsSortOptionsDTO.Field20 => CustomRecordSortOptions.Field20,
                CustomRecordsSortOptionsDTO.Field21 => CustomRecordSortOptions.Field21,
                CustomRecordsSortOptionsDTO.Field22 => CustomRecordSortOptions.Field22,
                CustomRecordsSortOptionsDTO.Field23 => CustomRecordSortOptions.Field23,
                CustomRecordsSortOptionsDTO.Field24 => CustomRecordSortOptions.Field24,
                CustomRecordsSortOptionsDTO.Field25 => CustomRecordSortOptions.Field25,
                CustomRecordsSortOptionsDTO.Field26 => CustomRecordSortOptions.Field26,
                CustomRecordsSortOptionsDTO.Field27 => CustomRecordSortOptions.Field27,
                CustomRecordsSortOptionsDTO.Field28 => CustomRecordSortOptions.Field28,
                CustomRecordsSortOptionsDTO.Field29 => CustomRecordSortOptions.Field29,
                CustomRecordsSortOptionsDTO.Field30 => CustomRecordSortOptions.Field30,
                CustomRecordsSortOptionsDTO.Field31 => CustomRecordSortOptions.Field31,
                CustomRecordsSortOptionsDTO.Field32 => CustomRecordSortOptions.Field32,
                CustomRecordsSortOptionsDTO.Field33 => CustomRecordSortOptions.Field33,
                CustomRecordsSortOptionsDTO.Field34 => CustomRecordSortOptions.Field34,
                CustomRecordsSortOptionsDTO.Field35 => CustomRecordSortOptions.Field35,
                CustomRecordsSortOptionsDTO.Field36 => CustomRecordSortOptions.Field36,
                CustomRecordsSortOptionsDTO.Field37 => CustomRecordSortOptions.Field37,
                CustomRecordsSortOptionsDTO.Field38 => CustomRecordSortOptions.Field38,
                CustomRecordsSortOptionsDTO.Field39 => CustomRecordSortOptions.Field39,
                CustomRecordsSortOptionsDTO.Field40 => CustomRecordSortOptions.Field40,
                CustomRecordsSortOptionsDTO.Field41 => CustomRecordSortOptions.Field41,
                CustomRecordsSortOptionsDTO.Field42 => CustomRecordSortOptions.Field42,
                CustomRecordsSortOptionsDTO.Field43 => CustomRecordSortOptions.Field43,
                CustomRecordsSortOptionsDTO.Field44 => CustomRecordSortOptions.Field44,
                CustomRecordsSortOptionsDTO.Field45 => CustomRecordSortOptions.Field45,
                CustomRecordsSortOptionsDTO.Field46 => CustomRecordSortOptions.Field46,
                CustomRecordsSortOptionsDTO.Field47 => CustomRecordSortOptions.Field47,
                CustomRecordsSortOptionsDTO.Field48 => CustomRecordSortOptions.Field48,
                CustomRecordsSortOptionsDTO.Field49 => CustomRecordSortOptions.Field49,
                CustomRecordsSortOptionsDTO.Field50 => CustomRecordSortOptions.Field50,
                CustomRecordsSortOptionsDTO.CreatedByUserIid => CustomRecordSortOptions.CreatedByUserIid,
                CustomRecordsSortOptionsDTO.CreatedDate => CustomRecordSortOptions.CreatedDate,
                CustomRecordsSortOptionsDTO.ModifiedByUserIid => CustomRecordSortOptions.ModifiedByUserIid,
                CustomRecordsSortOptionsDTO.ModifiedDate => CustomRecordSortOptions.ModifiedDate,
                _ => CustomRecordSortOptions.Id
            };
        }
    }
}
