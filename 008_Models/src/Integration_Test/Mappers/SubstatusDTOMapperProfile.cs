/*
 * An AutoMapper profile that translates substatus API DTOs into domain models and, for view and
 * create models, back again. The page-and-sort DTO and the filter DTO become domain filter and
 * root-filter objects through a chain of IncludeBase calls. The base maps further down supply the
 * sort and filter-combination members, and each derived map adds or ignores only its own members.
 * Sort-field enums pass through an explicit switch converter.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.SubStatus;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.ApiV2.Site.Mappers
{
  public class SubstatusDTOMappingProfile : Profile
  {
    public SubstatusDTOMappingProfile() : base()
    {
      CreateMap<ViewSubstatus, SubstatusDTO>().ReverseMap();

      CreateMap<CreateSubstatus, CreateSubstatusDTO>();
      CreateMap<CreateSubstatusDTO, CreateSubstatus>();

      // Builds one Sort from the page-and-sort DTO; the root-filter base map uses it by mapping
      // Sort from the whole source object.
      CreateMap<SubstatusPageAndSortDTO, Sort<SubstatusSortOptions>>()
        .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
        .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

      // ConvertUsing replaces AutoMapper's default enum conversion with the switch in
      // MapSubstatusSortOptions.
      CreateMap<SubstatusSortOptionsDTO, SubstatusSortOptions>()
        .ConvertUsing(value => MapSubstatusSortOptions(value));

      // The page-and-sort DTO carries no filter criteria, so every criterion member is ignored
      // explicitly; otherwise configuration validation would report them as unmapped.
      CreateMap<SubstatusPageAndSortDTO, SubstatusFilter>()
        .IncludeBase<SubstatusPageAndSortDTO, AdvancedFilter<SubstatusFilter>>()
        .ForMember(dest => dest.Id, opt => opt.Ignore())
        .ForMember(dest => dest.Iid, opt => opt.Ignore())
        .ForMember(dest => dest.Name, opt => opt.Ignore())
        .ForMember(dest => dest.DisplayOrder, opt => opt.Ignore())
        .ForMember(dest => dest.CreatedByUserIid, opt => opt.Ignore())
        .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
        .ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore())
        .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore());

      CreateMap<SubstatusFilterDTO, SubstatusFilter>()
        .IncludeBase<SubstatusPageAndSortDTO, AdvancedFilter<SubstatusFilter>>();

      CreateMap<SubstatusPageAndSortDTO, SubstatusRootFilter>()
        .IncludeBase<SubstatusPageAndSortDTO, AdvancedRootFilter<SubstatusFilter, SubstatusSortOptions>>();

      // Filter is mapped from the whole DTO, which reuses the
      // SubstatusFilterDTO-to-SubstatusFilter map for the nested filter. This overrides the Ignore
      // inherited from the base map.
      CreateMap<SubstatusFilterDTO, SubstatusRootFilter>()
        .IncludeBase<SubstatusPageAndSortDTO, AdvancedRootFilter<SubstatusFilter, SubstatusSortOptions>>()
        .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));

      // Shared base for both root-filter maps; Sorts, ReturnAll and Filter stay at destination
      // defaults unless a derived map overrides them.
      CreateMap<SubstatusPageAndSortDTO, AdvancedRootFilter<SubstatusFilter, SubstatusSortOptions>>()
        .ForMember(dest => dest.Sorts, opt => opt.Ignore())
        .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
        .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
        .ForMember(dest => dest.Filter, opt => opt.Ignore());

      // Negation, query operator and nested filters are not taken from the DTO and stay at
      // destination defaults.
      CreateMap<SubstatusPageAndSortDTO, AdvancedFilter<SubstatusFilter>>()
        .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
        .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
        .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

      // Id and Iid are ignored, so the resulting UpdateSubstatus carries only Name and
      // DisplayOrder from the DTO.
      CreateMap<UpdateSubstatusDTO, UpdateSubstatus>()
        .ForMember(dst => dst.Id, opt => opt.Ignore())
        .ForMember(dst => dst.Iid, opt => opt.Ignore())
        .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
        .ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));
    }


    private static Obverel.Domain.Models.Substatuses.SubstatusSortOptions MapSubstatusSortOptions(Obverel.ApiV2.Site.Models.DTO.SubStatus.SubstatusSortOptionsDTO value)
    {
      // Any unlisted value, such as an integer cast outside the enum's defined members, falls back
      // to sorting by Iid instead of throwing.
      return value switch
      {
        SubstatusSortOptionsDTO.Iid => SubstatusSortOptions.Iid,
        SubstatusSortOptionsDTO.Name => SubstatusSortOptions.Name,
        SubstatusSortOptionsDTO.DisplayOrder => SubstatusSortOptions.DisplayOrder,
        SubstatusSortOptionsDTO.CreatedByUserIid => SubstatusSortOptions.CreatedByUserIid,
        SubstatusSortOptionsDTO.CreatedDate => SubstatusSortOptions.CreatedDate,
        SubstatusSortOptionsDTO.ModifiedByUserIid => SubstatusSortOptions.ModifiedByUserIid,
        SubstatusSortOptionsDTO.ModifiedDate => SubstatusSortOptions.ModifiedDate,
        _ => SubstatusSortOptions.Iid,
      };
    }
  }
}
