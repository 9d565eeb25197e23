/*
 * Maps an ExistingOrganization to an OrganizationSpecification by passing only its Id and Name to
 * the constructor. The conversion lambda calls an instance helper, so it keeps a reference to this
 * profile.
 */
using AutoMapper;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.DataAccess.MappingProfiles
{
    public class OrganizationMappingProfile : Profile
    {
        private OrganizationSpecification ConstructDepartmentSpecification(ExistingOrganization organization) => 
            new OrganizationSpecification(organization.Id, organization.Name);

        public OrganizationMappingProfile()
        {
            CreateMap<ExistingOrganization, OrganizationSpecification>()
                .ConvertUsing(dto => ConstructDepartmentSpecification(dto));
        }
    }
}
