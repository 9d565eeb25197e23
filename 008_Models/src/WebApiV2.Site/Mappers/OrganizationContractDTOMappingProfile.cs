/*
 * AutoMapper profile that turns service contract entities into response DTOs and turns a
 * paging-and-sorting request into the contract filter, layering the filter map on the base filter
 * map, which reuses the sort map.
 */
using System;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.Filters;

namespace Obverel.ApiV2.Site.Mappers
{
    public class OrganizationContractDTOMappingProfile : Profile
    {
        public OrganizationContractDTOMappingProfile()
        {
            // The entity's Id surfaces as Iid; other members map by matching names.
            CreateMap<OrganizationServiceContract, OrganizationContractDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id));

            CreateMap<OrganizationContractPageAndSortDTO, Sort<OrganizationServiceContractSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort maps from the whole request object through the Sort map above; Sorts and
            // ReturnAll are not filled.
            CreateMap<OrganizationContractPageAndSortDTO, FilterBase<OrganizationServiceContractSortOptions>>()
                .ForMember(d => d.Sorts, o => o.Ignore())
                .ForMember(d => d.Sort, o => o.MapFrom(src => src))
                .ForMember(d => d.PageNumber, o => o.MapFrom(src => src.PageNumber))
                .ForMember(d => d.PageSize, o => o.MapFrom(src => src.PageSize))
                .ForMember(d => d.ReturnAll, o => o.Ignore());

            // IncludeBase applies the base filter's member rules here; Id and OrganizationId are
            // skipped, so they never come from the request.
            CreateMap<OrganizationContractPageAndSortDTO, OrganizationServiceContractFilter>()
                .IncludeBase<OrganizationContractPageAndSortDTO, FilterBase<OrganizationServiceContractSortOptions>>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.OrganizationId, o => o.Ignore());
        }
    }
}
