/*
 * AutoMapper profile that converts service level agreement data between API DTOs and domain
 * models, and turns paging, sorting and filter request DTOs into domain filter objects. The root
 * filter maps share member rules through IncludeBase, so a page-and-sort DTO sets Filter, Sort,
 * PageNumber and PageSize the same way whichever root filter type it becomes. Sort is built by
 * mapping the whole source DTO into Sort, which reads SortField and SortDirection. Sorts and
 * ReturnAll are ignored, so they keep whatever value the destination object starts with.
 */
namespace Obverel.ApiV2.Site.Mappers;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Domain.Models.Filters;
using Domain.Models.Filters.FieldFilters;
using Domain.Models.SLA.ServiceLevelAgreements;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements;

public class ServiceLevelAgreementDTOMappingProfile : Profile
{
    public ServiceLevelAgreementDTOMappingProfile()
    {
        //Model DTO
        CreateMap<ViewServiceLevelAgreement, ServiceLevelAgreementDTO>();
        // Create maps run both ways and rely only on AutoMapper's same-name member matching.
        CreateMap<CreateServiceLevelAgreementDTO, CreateServiceLevelAgreement>();
        CreateMap<CreateServiceLevelAgreement, CreateServiceLevelAgreementDTO>();
        // Id and Iid are never copied from the update DTO, so they keep the destination's initial
        // values until set elsewhere. ClientType becomes the enum member's name as a string
        // through ToString.
        CreateMap<UpdateServiceLevelAgreementDTO, UpdateServiceLevelAgreement>()
            .ForMember(dst => dst.Id, opt => opt.Ignore())
            .ForMember(dst => dst.Iid, opt => opt.Ignore())
            .ForMember(dst => dst.ServiceLevelIid, opt => opt.MapFrom(src => src.ServiceLevelIid))
            .ForMember(dst => dst.ClientType, opt => opt.MapFrom(src => src.ClientType.ToString()))
            .ForMember(dst => dst.ClientIid, opt => opt.MapFrom(src => src.ClientIid))
            .ForMember(dst => dst.SeverityIid, opt => opt.MapFrom(src => src.SeverityIid));

        //Filter Criteria DTO
        CreateMap<SlaFilterDTO, ServiceLevelAgreementFilter>()
            .ForMember(dest => dest.ClientType, opt => opt.MapFrom(src => MapFromEnum(src.ClientType)))
            .ForMember(dest => dest.WithinDates, opt => opt.Ignore());

        // The source here is the whole page-and-sort DTO, as passed in by the Sort member rules
        // below.
        CreateMap<SlaPageAndSortDTO, Sort<ServiceLevelAgreementSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

        CreateMap<SlaPageAndSortDTO, FilterBase<ServiceLevelAgreementSortOptions>>()
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(src => src.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(src => src.PageSize, opt => opt.MapFrom(src => src.PageSize))
            .ForMember(src => src.ReturnAll, opt => opt.Ignore());

        // IncludeBase pulls in the AdvancedRootFilter map's rules, including ignoring ReturnAll,
        // which this map does not repeat. The explicit members override or restate the inherited
        // ones.
        CreateMap<AdvancedSlaFilterDTO, ServiceLevelAgreementRootFilter>()
            .IncludeBase<SlaPageAndSortDTO, AdvancedRootFilter<ServiceLevelAgreementFilter, ServiceLevelAgreementSortOptions>> ()
            .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize));

        // With no members of its own, this map uses only the inherited AdvancedRootFilter rules.
        CreateMap<SlaPageAndSortDTO, ServiceLevelAgreementRootFilter>()
            .IncludeBase<SlaPageAndSortDTO, AdvancedRootFilter<ServiceLevelAgreementFilter, ServiceLevelAgreementSortOptions>>();

        CreateMap<SlaPageAndSortDTO, AdvancedRootFilter<ServiceLevelAgreementFilter,
            ServiceLevelAgreementSortOptions>>()
            .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());
    }

    #region Helper Functions

    // Generic method to map EnumCriteriaDTO<TEnum> to StringFilter
    private static StringFilter MapFromEnum<TEnum>(EnumCriteriaDTO<TEnum> enumFilter) where TEnum : Enum
    {
        // Builds an In match over the enum names, so criteria values [A, B] become the strings
        // ["A", "B"].
        return new StringFilter
        {
            Type = StringMatchType.In,
            Values = enumFilter.Values.Select(v => v.ToString()).ToList()
        };
    }
    // Direct mapping function: string -> enum
    private static ServiceLevelAgreementClientTypeDTO MapServiceLevelAgreementClientTypeDTO(string value)
    {
        // Enum.Parse matches member names case-sensitively and also accepts numeric strings. Any
        // other text throws ArgumentException.
        return Enum.Parse<ServiceLevelAgreementClientTypeDTO>(value);
    }

    // Direct mapping function: enum DTO -> domain enum
    private static ServiceLevelAgreementSortOptions MapServiceLevelAgreementsSortOptions(ServiceLevelAgreementSortOptionsDTO value)
    {
        // Any value not listed, such as an undefined number cast to the enum, falls back to Iid
        // instead of throwing.
        return value switch
        {
            ServiceLevelAgreementSortOptionsDTO.Iid => ServiceLevelAgreementSortOptions.Iid,
            ServiceLevelAgreementSortOptionsDTO.ServiceLevelIid => ServiceLevelAgreementSortOptions.ServiceLevelIid,
            ServiceLevelAgreementSortOptionsDTO.ClientType => ServiceLevelAgreementSortOptions.ClientType,
            ServiceLevelAgreementSortOptionsDTO.ClientIid => ServiceLevelAgreementSortOptions.ClientIid,
            ServiceLevelAgreementSortOptionsDTO.SeverityIid => ServiceLevelAgreementSortOptions.SeverityIid,
            _ => ServiceLevelAgreementSortOptions.Iid
        };
    }
    #endregion

}
