/*
 * Registers the AutoMapper maps that turn API severity DTOs into domain models and back.
 * Page-and-sort requests become domain filters through layered maps: the generic base maps near
 * the end hold shared member rules, and the severity-specific maps inherit them through
 * IncludeBase. Sort field values go through a single enum conversion, and create and update DTOs
 * map to domain commands.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Severities;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.ApiV2.Site.Mappers;

public class SeverityDTOMappingProfile : Profile
{
	public SeverityDTOMappingProfile()
	{
		CreateMap<ViewSeverity, SeverityDTO>();

		CreateMap<SeverityPageAndSortDTO, Sort<SeveritySortOptions>>()
			.ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
			.ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

		// Applies wherever AutoMapper must turn a SeveritySortOptionsDTO into a
		// SeveritySortOptions, including members inside other maps.
		CreateMap<SeveritySortOptionsDTO, SeveritySortOptions>()
			.ConvertUsing(value => MapSeveritySortOptions(value));

		// A page-and-sort DTO carries no filter criteria, so every field filter is ignored. This
		// keeps configuration validation from reporting those members as unmapped.
		CreateMap<SeverityPageAndSortDTO, SeverityFilter>()
			.IncludeBase<SeverityPageAndSortDTO, AdvancedFilter<SeverityFilter>>()
			.ForMember(dest => dest.Id, opt => opt.Ignore())
			.ForMember(dest => dest.Iid, opt => opt.Ignore())
			.ForMember(dest => dest.Name, opt => opt.Ignore())
			.ForMember(dest => dest.Description, opt => opt.Ignore())
			.ForMember(dest => dest.DisplayOrder, opt => opt.Ignore())
			.ForMember(dest => dest.CreatedByUserIid, opt => opt.Ignore())
			.ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
			.ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore())
			.ForMember(dest => dest.ModifiedDate, opt => opt.Ignore());

		// Unlike the map above, it ignores no fields, so SeverityFilterDTO members are copied to
		// SeverityFilter members of the same name.
		CreateMap<SeverityFilterDTO, SeverityFilter>()
			.IncludeBase<SeverityPageAndSortDTO, AdvancedFilter<SeverityFilter>>();

		CreateMap<SeverityPageAndSortDTO, SeverityRootFilter>()
			.IncludeBase<SeverityPageAndSortDTO, AdvancedRootFilter<SeverityFilter, SeveritySortOptions>>();

		CreateMap<SeverityFilterDTO, SeverityRootFilter>()
			.IncludeBase<SeverityPageAndSortDTO, AdvancedRootFilter<SeverityFilter, SeveritySortOptions>>()
			.ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));

		CreateMap<SeverityPageAndSortDTO, AdvancedRootFilter<SeverityFilter, SeveritySortOptions>>()
			.ForMember(dest => dest.Sorts, opt => opt.Ignore())
			.ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
			.ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
			.ForMember(dest => dest.Filter, opt => opt.Ignore());

		CreateMap<SeverityPageAndSortDTO, AdvancedFilter<SeverityFilter>>()
			.ForMember(dest => dest.NegateAll, opt => opt.Ignore())
			.ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
			.ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

		CreateMap<CreateSeverityDTO, CreateSeverity>()
			.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
			.ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
			.ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));

		CreateMap<UpdateSeverityDTO, UpdateSeverity>()
			.ForMember(dst => dst.Id, opt => opt.Ignore())
			.ForMember(dst => dst.Iid, opt => opt.Ignore())
			.ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
			.ForMember(dst => dst.Description, opt => opt.MapFrom(src => src.Description))
			.ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));
	}

	/// <summary>
	/// A value with no matching case, such as an out-of-range integer cast to the DTO enum, falls
	/// back to sorting by Iid instead of throwing.
	/// </summary>
	private static SeveritySortOptions MapSeveritySortOptions(SeveritySortOptionsDTO value) => value switch
	{
		SeveritySortOptionsDTO.Iid => SeveritySortOptions.Iid,
		SeveritySortOptionsDTO.Name => SeveritySortOptions.Name,
		SeveritySortOptionsDTO.Description => SeveritySortOptions.Description,
		SeveritySortOptionsDTO.DisplayOrder => SeveritySortOptions.DisplayOrder,
		SeveritySortOptionsDTO.CreatedByUserIid => SeveritySortOptions.CreatedByUserIid,
		SeveritySortOptionsDTO.CreatedDate => SeveritySortOptions.CreatedDate,
		SeveritySortOptionsDTO.ModifiedByUserIid => SeveritySortOptions.ModifiedByUserIid,
		SeveritySortOptionsDTO.ModifiedDate => SeveritySortOptions.ModifiedDate,
		_ => SeveritySortOptions.Iid
	};
}
