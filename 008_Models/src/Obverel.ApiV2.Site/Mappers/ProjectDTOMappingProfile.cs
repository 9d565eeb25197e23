/*
 * Turns project search DTOs into a ProjectFilter, and the stored project view into a ProjectDTO.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Projects;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Projects;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// Projects: their filters (paging, sorting, criteria) and the project read back.
/// </summary>
public class ProjectDTOMappingProfile : Profile
{
    public ProjectDTOMappingProfile()
    {
        CreateMap<ViewProject, ProjectDTO>();

        CreateMap<ProjectPageAndSortDTO, Sort<ProjectSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

        // Sort is filled by mapping the whole DTO through the Sort map above, which takes
        // SortField and SortDirection. Sorts is ignored and keeps its default.
        CreateMap<ProjectPageAndSortDTO, ProjectFilter>()
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src));

        // IncludeBase reuses the page-and-sort map, so the filter gets the same Sort handling.
        // Exclusive is renamed to IsExclusiveToProjectMembers.
        CreateMap<ProjectFilterDTO, ProjectFilter>()
            .IncludeBase<ProjectPageAndSortDTO, ProjectFilter>()
            .ForMember(dest => dest.IsExclusiveToProjectMembers, opt => opt.MapFrom(src => src.Exclusive));
    }
}
