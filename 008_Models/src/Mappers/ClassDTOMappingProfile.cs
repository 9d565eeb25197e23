/*
 * An AutoMapper profile that converts the API's class DTOs to and from domain class models. It
 * covers views, create and update payloads, and paging, sorting and filtering queries. The filter
 * maps use IncludeBase so the ClassFilter and ClassRootFilter maps reuse the rules set on the base
 * AdvancedFilter and AdvancedRootFilter maps. Each root filter gets its Sort from the Sort map,
 * which converts the sort field through MapClassSortOptions.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Classes;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.Filters;

namespace Obverel.ApiV2.Site.Mappers
{
    public class ClassDTOMappingProfile : Profile
    {
        public ClassDTOMappingProfile()
        {
            // ReverseMap also lets a ClassDTO be mapped back into a ViewClass.
            CreateMap<ViewClass, ClassDTO>().ReverseMap();
            CreateMap<CreateClass, CreateClassDTO>();
            CreateMap<CreateClassDTO, CreateClass>();

            // SortField becomes Field and SortDirection becomes Direction, and the sort field's
            // enum is converted by the ConvertUsing map below.
            CreateMap<ClassPageAndSortDTO, Sort<ClassSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            CreateMap<ClassSortOptionsDTO, ClassSortOptions>()
            .ConvertUsing(value => MapClassSortOptions(value));

            // A page-and-sort DTO carries no field criteria, so the ClassFilter field members are
            // ignored here. This means they are not mapped and configuration validation does not
            // report them as unmapped.
            CreateMap<ClassPageAndSortDTO, ClassFilter>()
            .IncludeBase<ClassPageAndSortDTO, AdvancedFilter<ClassFilter>>()
            .ForMember(src => src.Iid, opt => opt.Ignore())
            .ForMember(src => src.Id, opt => opt.Ignore())
            .ForMember(src => src.Name, opt => opt.Ignore())
            .ForMember(src => src.DisplayOrder, opt => opt.Ignore())
            .ForMember(src => src.CreatedByUserIid, opt => opt.Ignore())
            .ForMember(src => src.CreatedDate, opt => opt.Ignore())
            .ForMember(src => src.ModifiedByUserIid, opt => opt.Ignore())
            .ForMember(src => src.ModifiedDate, opt => opt.Ignore())
            .ForMember(src => src.IsActive, opt => opt.Ignore());

            // This map ignores none of the ClassFilter field members, so AutoMapper fills any of
            // them by matching member names on ClassFilterDTO.
            CreateMap<ClassFilterDTO, ClassFilter>()
            .IncludeBase<ClassPageAndSortDTO, AdvancedFilter<ClassFilter>>();

            CreateMap<ClassPageAndSortDTO, ClassRootFilter>()
            .IncludeBase<ClassPageAndSortDTO, AdvancedRootFilter<ClassFilter, ClassSortOptions>>();

            // Mapping Filter from the whole source uses the ClassFilterDTO-to-ClassFilter map, so
            // the root filter carries both the sort and the criteria.
            CreateMap<ClassFilterDTO, ClassRootFilter>()
            .IncludeBase<ClassPageAndSortDTO, AdvancedRootFilter<ClassFilter, ClassSortOptions>>()
            .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));

            // Sort is built from the same DTO through the Sort map. Filter is ignored in this base
            // map, and the ClassFilterDTO root map supplies it.
            CreateMap<ClassPageAndSortDTO, AdvancedRootFilter<ClassFilter, ClassSortOptions>>()
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
            .ForMember(dest => dest.Filter, opt => opt.Ignore());

            // These members are ignored, so a query built from these DTOs never sets them.
            CreateMap<ClassPageAndSortDTO, AdvancedFilter<ClassFilter>>()
            .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
            .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
            .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

            // Update Mapping...

            CreateMap<UpdateClassDTO, UpdateClass>()
            .ForMember(dst => dst.Id, opt => opt.Ignore())
            .ForMember(dst => dst.Iid, opt => opt.Ignore())
            .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));
        }

        /// <summary>
        /// Each named DTO value returns the domain value with the same name.
        /// </summary>
        private static ClassSortOptions MapClassSortOptions(ClassSortOptionsDTO value)
        {
            switch (value)
            {
                case ClassSortOptionsDTO.Iid:
                    return ClassSortOptions.Iid;

                case ClassSortOptionsDTO.Name:
                    return ClassSortOptions.Name;

                case ClassSortOptionsDTO.DisplayOrder:
                    return ClassSortOptions.DisplayOrder;

                case ClassSortOptionsDTO.CreatedByUserIid:
                    return ClassSortOptions.CreatedByUserIid;

                case ClassSortOptionsDTO.CreatedDate:
                    return ClassSortOptions.CreatedDate;

                case ClassSortOptionsDTO.ModifiedByUserIid:
                    return ClassSortOptions.ModifiedByUserIid;

                case ClassSortOptionsDTO.ModifiedDate:
                    return ClassSortOptions.ModifiedDate;

                // Any other value, such as an undefined integer cast to the enum, sorts by Iid.
                default:
                    return ClassSortOptions.Iid;
            }
        }
    }
}
