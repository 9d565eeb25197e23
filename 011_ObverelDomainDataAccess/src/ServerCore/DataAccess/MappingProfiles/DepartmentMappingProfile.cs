/*
 * Maps a ViewDepartment to a DepartmentSpecification by passing only its Id and Name to the
 * constructor; ConvertUsing skips AutoMapper's member matching, so no other field carries over.
 */
using AutoMapper;
using Obverel.Domain.Models.Department;

namespace Obverel.Domain.DataAccess.MappingProfiles
{
    public class DepartmentMappingProfile: Profile
    {
        private static DepartmentSpecification ConstructDepartmentSpecification(ViewDepartment department) => 
            new DepartmentSpecification(department.Id, department.Name);

        public DepartmentMappingProfile()
        {
            CreateMap<ViewDepartment, DepartmentSpecification>()
                .ConvertUsing(dto => ConstructDepartmentSpecification(dto));
        }
    }
}
