/*
 * Maps regions between the API and the business layer. The stored region view becomes a RegionDTO,
 * and region search DTOs become a RegionFilter with its Sort. In both directions, the API's Id is
 * the region's Code and its user Iids are user numbers.
 */
using AutoMapper;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Region;
using DTO = Obverel.ApiV2.Site.Models.DTO.Locations.Regions;

namespace Obverel.ApiV2.Site.Mappers
{
    //View => DTO, filter DTO => domain filter (the regions search of RegionsController)

    public class RegionDTOMappingProfile : Profile
    {
        public RegionDTOMappingProfile()
        {
            CreateMap<ViewRegion, DTO.RegionDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.CreatedByUserIid, opt => opt.MapFrom(src => src.CreatedByUserNumber))
                .ForMember(dest => dest.ModifiedByUserIid, opt => opt.MapFrom(src => src.ModifiedByUserNumber));

            CreateMap<DTO.RegionPageAndSortDTO, Sort<RegionSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort field values go through MapRegionSortOptions rather than by name. The Sort map
            // above relies on this for its Field member.
            CreateMap<DTO.RegionSortOptionsDTO, RegionSortOptions>()
                .ConvertUsing(value => MapRegionSortOptions(value));

            // The base filter map fills Sort from the whole DTO through the Sort map. Sorts and
            // ReturnAll are ignored and keep their defaults.
            CreateMap<DTO.RegionPageAndSortDTO, FilterBase<RegionSortOptions>>()
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // CreatedBy and ModifiedBy get nothing from the DTO; only the user number criteria are
            // carried over.
            CreateMap<DTO.RegionFilterDTO, RegionFilter>()
                .IncludeBase<DTO.RegionPageAndSortDTO, FilterBase<RegionSortOptions>>()
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.CreatedBy, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedBy, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedByUserNumber, opt => opt.MapFrom(src => src.CreatedByUserIid))
                .ForMember(dest => dest.ModifiedByUserNumber, opt => opt.MapFrom(src => src.ModifiedByUserIid));
        }

        /// <summary>
        /// Id, Name and ModifiedDate are mapped by hand, with Id going to Code. Any other value
        /// falls through the switch and returns Iid.
        /// </summary>
        private static RegionSortOptions MapRegionSortOptions(DTO.RegionSortOptionsDTO value)
        {
            switch (value)
            {
                case DTO.RegionSortOptionsDTO.Id:
                    return RegionSortOptions.Code;
                case DTO.RegionSortOptionsDTO.Name:
                    return RegionSortOptions.Name;
                case DTO.RegionSortOptionsDTO.ModifiedDate:
                    return RegionSortOptions.ModifiedDate;
            }
            return RegionSortOptions.Iid;
        }
    }
}
