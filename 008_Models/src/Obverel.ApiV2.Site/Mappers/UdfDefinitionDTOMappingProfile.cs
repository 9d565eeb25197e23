/*
 * Maps user defined field definitions and their list options to the definition DTOs. The first map
 * renames Id to Iid and DisplayName to Name, and every other definition map includes it, so each
 * DTO gets the same renames. Several maps share one source type; for example, eight issue DTOs are
 * built from IssueUdfBasicDefinition. The caller therefore picks the DTO by naming the destination
 * type.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// The user defined field definitions (users, organizations, issues) as the UDF definition DTOs list them.
/// </summary>
public class UdfDefinitionDTOMappingProfile : Profile
{
    public UdfDefinitionDTOMappingProfile()
    {
        CreateMap<UdfDefinition, UdfDefinitionDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));
        // Text and date definitions both come from plain UdfDefinition, with nothing beyond the
        // base renames.
        CreateMap<UdfDefinition, TextUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<UdfDefinition, DateUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<ListUdfDefinition, ListUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        // List options also rename Id to Iid and show Value as DisplayText.
        CreateMap<ListUdfOption, UdfListOptionDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.DisplayText, opt => opt.MapFrom(src => src.Value));

        CreateMap<IssueUdfBasicDefinition, IssueTextUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueDateUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueLargeTextUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueDecimalUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueNumberUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueYesNoUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueHyperlinkUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueUdfBasicDefinition, IssueAssociatedIssueUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        // Both the list and the multi-select DTOs come from IssueListUdfDefinition.
        CreateMap<IssueListUdfDefinition, IssueListUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        CreateMap<IssueListUdfDefinition, IssueMultiSelectUdfDefinitionDTO>().IncludeBase<UdfDefinition, UdfDefinitionDTO>();
        // Issue list options get the same renames as the other list options.
        CreateMap<IssueListUdfOption, IssueUdfListOptionDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.DisplayText, opt => opt.MapFrom(src => src.Value));
    }
}
