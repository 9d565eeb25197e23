/*
 * Registers AutoMapper maps that copy issue form domain models into their DTO types, matching
 * members by name through AutoMapper's conventions.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.ApiV2.Site.Mappers
{
    public class IssueFormConfigurationDTOMappingProfile : Profile
    {
        public IssueFormConfigurationDTOMappingProfile()
        {
            // Each map is one-way, so mapping a DTO back to its domain type would need its own
            // map.
            CreateMap<IssueFormConfiguration, IssueFormConfigurationDTO>();

            CreateMap<IssueFormInfo, IssueFormInfoDTO>();

            CreateMap<UdfFieldInfo, UdfFieldInfoDTO>();
        }
    }
}
