/*
 * AutoMapper profile that converts department API models to domain models and back. Create and
 * update DTOs become domain command objects. The domain view becomes the response DTO, with Id and
 * UserNumber renamed to the API's Iid naming. Paging, sorting and filter DTOs become a
 * DepartmentFilter through a chain of maps: each DepartmentFilter map includes the FilterBase map,
 * which builds Sort from the whole DTO through the Sort map, which in turn converts the sort field
 * with MapDepartmentSortOptions.
 */
using AutoMapper;
using Obverel.Domain.Models.Filters;
using DTO = Obverel.ApiV2.Site.Models.DTO;

namespace Obverel.ApiV2.Site.Mappers
{
    //View => DTO

    //Property mapping conventions: http://docs.automapper.org/en/stable/Conventions.html (no need to configure properties that exactly match the source, only ones that need adjustment)

    public class DepartmentDTOMappingProfile : Profile
    {
        public DepartmentDTOMappingProfile()
        {
            // Id is ignored here, so the mapped UpdateDepartment keeps its default Id and whatever
            // uses it must set Id separately.
            CreateMap<DTO.Departments.UpdateDepartmentDTO, Domain.Models.Department.UpdateDepartment>()
                .ForMember(dest => dest.Id, opt => opt.Ignore());

            // No member configuration, so every destination property must match a source property
            // by name or be left unmapped.
            CreateMap<DTO.Departments.CreateDepartmentDTO, Domain.Models.Department.CreateDepartment>();

            // The response carries the department key twice: Iid and Id both come from the domain
            // Id.
            CreateMap<Domain.Models.Department.ViewDepartment, DTO.Departments.DepartmentDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))// API user level property names
                    .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id)) //Just pass it through.
                    .ForMember(dest => dest.CreatedByUserIid, opt => opt.MapFrom(src => src.CreatedByUserNumber))
                    .ForMember(dest => dest.ModifiedByUserIid, opt => opt.MapFrom(src => src.ModifiedByUserNumber));

            // Reached only through the Sort member of the FilterBase map below, which passes the
            // whole DTO in; SortField goes through the enum conversion map that follows.
            CreateMap<DTO.Departments.DepartmentPageAndSortDTO, Sort<Domain.Models.Department.DepartmentSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // ConvertUsing replaces member-by-member mapping, so every DepartmentSortOptionsDTO
            // value goes through the switch below.
            CreateMap<DTO.Departments.DepartmentSortOptionsDTO, Domain.Models.Department.DepartmentSortOptions>()
                .ConvertUsing(value => MapDepartmentSortOptions(value));

            // Sorts and ReturnAll are ignored, so a filter built from a DTO keeps their defaults
            // and only the single Sort plus paging come from the request.
            CreateMap<DTO.Departments.DepartmentPageAndSortDTO, Domain.Models.Filters.FilterBase<Domain.Models.Department.DepartmentSortOptions>>()
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // A page-and-sort-only request yields a filter whose criteria are all ignored, so only
            // paging and sorting come from the DTO.
            CreateMap<DTO.Departments.DepartmentPageAndSortDTO, Domain.Models.Department.DepartmentFilter>()
                .IncludeBase<DTO.Departments.DepartmentPageAndSortDTO, Domain.Models.Filters.FilterBase<Domain.Models.Department.DepartmentSortOptions>>()
                .ForMember(src => src.Id, opt => opt.Ignore())
                .ForMember(src => src.Name, opt => opt.Ignore())
                .ForMember(src => src.IsActive, opt => opt.Ignore())
                .ForMember(src => src.IsInternal, opt => opt.Ignore())
                .ForMember(src => src.CreatedDate, opt => opt.Ignore())
                .ForMember(src => src.CreatedByUserNumber, opt => opt.Ignore())
                .ForMember(src => src.ModifiedDate, opt => opt.Ignore())
                .ForMember(src => src.ModifiedByUserNumber, opt => opt.Ignore());

            // IncludeBase supplies paging and Sort from the base map; only the key and the
            // user-number properties need renaming from their Iid names.
            CreateMap<DTO.Departments.DepartmentFilterDTO, Domain.Models.Department.DepartmentFilter>()
                .IncludeBase<DTO.Departments.DepartmentPageAndSortDTO, Domain.Models.Filters.FilterBase<Domain.Models.Department.DepartmentSortOptions>>()// This is how you map base classes https://github.com/AutoMapper/AutoMapper/issues/1650 and http://docs.automapper.org/en/v3.3.0/Inheritance-Mapping.html#jeffreys-solution
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Iid)) //On the DTO, the uniqueID Identity property is called "iid" while on the DB layer it's called "Id".
                .ForMember(dest => dest.CreatedByUserNumber, opt => opt.MapFrom(src => src.CreatedByUserIid)) //On the DTO, the UniqueID key/identity property in the Users table is "iid"
                .ForMember(dest => dest.ModifiedByUserNumber, opt => opt.MapFrom(src => src.ModifiedByUserIid)); //On the DTO, the UniqueID key/identity property in the Users table is "iid", while in the DB level it's "UserNumber"
        }

        /// <summary>
        /// Translates by matching member names case by case rather than by numeric value, so the
        /// two enums may order their members differently.
        /// </summary>
        private static Domain.Models.Department.DepartmentSortOptions MapDepartmentSortOptions(DTO.Departments.DepartmentSortOptionsDTO value)
        {
            switch (value)
            {
                case DTO.Departments.DepartmentSortOptionsDTO.Id:
                    return Domain.Models.Department.DepartmentSortOptions.Id;
                case DTO.Departments.DepartmentSortOptionsDTO.Name:
                    return Domain.Models.Department.DepartmentSortOptions.Name;
                case DTO.Departments.DepartmentSortOptionsDTO.IsActive:
                    return Domain.Models.Department.DepartmentSortOptions.IsActive;
                case DTO.Departments.DepartmentSortOptionsDTO.IsInternal:
                    return Domain.Models.Department.DepartmentSortOptions.IsInternal;
                case DTO.Departments.DepartmentSortOptionsDTO.CreatedDate:
                    return Domain.Models.Department.DepartmentSortOptions.CreatedDate;
                case DTO.Departments.DepartmentSortOptionsDTO.ModifiedDate:
                    return Domain.Models.Department.DepartmentSortOptions.ModifiedDate;
                case DTO.Departments.DepartmentSortOptionsDTO.CreatedByUserIid:
                    return Domain.Models.Department.DepartmentSortOptions.CreatedByUserIid;
                case DTO.Departments.DepartmentSortOptionsDTO.ModifiedByUserIid:
                    return Domain.Models.Department.DepartmentSortOptions.ModifiedByUserIid;
            }
            // Any value not listed above, such as an integer cast to the DTO enum, falls back to
            // sorting by Id instead of failing.
            return Domain.Models.Department.DepartmentSortOptions.Id;
        }

    }//Cls
}
