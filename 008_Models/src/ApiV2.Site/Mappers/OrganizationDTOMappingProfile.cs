/*
 * Converts organization data between the API's DTO shapes and the domain models in both
 * directions, and describes the conversions to AutoMapper as maps registered in one profile. Most
 * maps rename fields, such as AddressLineOne to Address1, PostalCode to Zip and the *Iid members
 * to Id or the *Number members. The user-defined field maps split flat collections into date, text
 * and list groups, or join grouped DTOs back into one collection. The paging and sort DTO is
 * mapped to a filter base, and two organization filter maps reuse that map through IncludeBase, as
 * the organization patch map reuses the generic patch map. Some conversions are handed to
 * MapUserDefinedFieldValues, MapOrganizationSortOptions and AdjustPatchPath.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.ApiV2.Site.Mappers;

public partial class OrganizationDTOMappingProfile : Profile
{
    /// <summary>
    /// Every map is registered when the profile is constructed. Each Ignore marks a destination
    /// member that the map leaves alone. With UpdateOrganizationDTO to UpdateOrganization, Id is
    /// not written, so it keeps whatever value the destination already holds, or its default when
    /// AutoMapper creates a new object. Members that are neither configured nor ignored are filled
    /// by AutoMapper's name matching.
    /// </summary>
    public OrganizationDTOMappingProfile()
    {
        // Definitions are sorted into buckets by two different tests. Date and text definitions
        // are chosen by their Type value, while list definitions are chosen by runtime class
        // through OfType. A definition whose Type is neither Date nor Text, and that is not a
        // ListUdfDefinition, ends up in no bucket. Each selected element is then mapped by
        // whatever map the configuration holds for that element and target type.
        this.CreateMap<IEnumerable<UdfDefinition>, OrganizationUdfDefinitionsDTO>()
            .ForMember(dest => dest.DateFields, opt =>
                opt.MapFrom(src => src.Where(s => s.Type == UdfType.Date)))
            .ForMember(dest => dest.ListFields, opt =>
                opt.MapFrom(src => src.OfType<ListUdfDefinition>()))
            .ForMember(dest => dest.TextFields, opt =>
                opt.MapFrom(src => src.Where(s => s.Type == UdfType.Text)));

        // The whole result comes from MapUserDefinedFieldValues. This map adds no member rules of
        // its own, so the behaviour on empty or partly filled groups depends on that method.
        this.CreateMap<WritableOrganizationUdfValuesDTO, IEnumerable<UserDefinedFieldValue>>()
            .ConstructUsing(src => MapUserDefinedFieldValues(src));

        // Builds the domain filter list by hand, not by member mapping, so that each criteria
        // object goes through the configuration's DateFilter, StringFilter or IntFilter map.
        // Because Select throws on a null source, DateFields, TextFields and ListFields must each
        // be non-null, although they may be empty. For example, two date criteria, one text
        // criterion and no list criteria give three filters: the two date filters first, then the
        // text filter.
        this.CreateMap<OrganizationUdfFilterDTO, IEnumerable<IOrganizationUdfFilter>>()
            .ConstructUsing((src, mapper) =>
            {
                // Collects filters of three different generic shapes under the one interface type,
                // so the caller gets a single sequence to apply.
                List<IOrganizationUdfFilter> returnValue = new();

                // The explicit type arguments fix the projected element type to the concrete
                // UdfFilter, and AddRange accepts it as a sequence of the interface. Each
                // criterion's Iid becomes the filter's Id, and the criteria are mapped through the
                // context's mapper so that the configured DateFilter map is used.
                returnValue.AddRange(src.DateFields.Select<UdfDateCriteriaDTO, UdfFilter<List<DateTime>, DateMatchType>>(udfFilter => new UdfFilter<List<DateTime>, DateMatchType>
                {
                    Id = udfFilter.Iid,
                    Filter = mapper.Mapper.Map<DateFilter>(udfFilter.Criteria)
                }));

                // Text criteria are handled like the date ones, but with string values and
                // StringMatchType, and they go through the StringFilter map.
                returnValue.AddRange(src.TextFields.Select<UdfTextCriteriaDTO, UdfFilter<List<string>, StringMatchType>>(udfFilter => new UdfFilter<List<string>, StringMatchType>
                {
                    Id = udfFilter.Iid,
                    Filter = mapper.Mapper.Map<StringFilter>(udfFilter.Criteria)
                }));

                // List criteria carry integer values with IntMatchType and go through the
                // IntFilter map. They are added last, so they always follow the date and text
                // filters in the result.
                returnValue.AddRange(src.ListFields.Select<UdfListCriteriaDTO, UdfFilter<List<int>, IntMatchType>>(udfFilter => new UdfFilter<List<int>, IntMatchType>
                {
                    Id = udfFilter.Iid,
                    Filter = mapper.Mapper.Map<IntFilter>(udfFilter.Criteria)
                }));

                // Returns the same list object typed only as an enumerable. Nothing is copied, and
                // a caller could still cast it back to a list.
                return returnValue.AsEnumerable();
            });

        // Splits the values by runtime subtype for read responses. A value of any subtype other
        // than the three listed is dropped from the DTO.
        this.CreateMap<IEnumerable<UserDefinedFieldValue>, ReadonlyOrganizationUdfValuesDTO>()
            .ForMember(d => d.DateFields, opt =>
                opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
            .ForMember(d => d.TextFields, opt =>
                opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
            .ForMember(d => d.ListFields, opt =>
                opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()));

        // Splits the values the same way as the read-only DTO, with the same three OfType filters.
        // The two maps only differ in their target type, so a change to the grouping usually has
        // to be made in both.
        this.CreateMap<IEnumerable<UserDefinedFieldValue>, WritableOrganizationUdfValuesDTO>()
            .ForMember(d => d.DateFields, opt =>
                opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
            .ForMember(d => d.TextFields, opt =>
                opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
            .ForMember(d => d.ListFields, opt =>
                opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()));

        // Map CreateOrganizationDTO to CreateOrganization
        this.CreateMap<CreateOrganizationDTO, CreateOrganization>()
            .ForMember(dest => dest.Address1, opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.Address2, opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip, opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.Udf, opt => opt.MapFrom(src => src.Udfs));

        // Map UpdateOrganization domain entity to UpdateOrganizationDTO
        this.CreateMap<UpdateOrganization, UpdateOrganizationDTO>()
            .ForMember(dest => dest.AddressLineOne, opt => opt.MapFrom(src => src.Address1))
            .ForMember(dest => dest.AddressLineTwo, opt => opt.MapFrom(src => src.Address2))
            .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.PostalCode, opt => opt.MapFrom(src => src.Zip))
            .ForMember(destination => destination.ContactUserIid, option => option.MapFrom(source => source.ContactUserNumber))
            .ForMember(destination => destination.SecondaryContactUserIid, option => option.MapFrom(source => source.SecondaryContactUserNumber))
            .ForMember(destination => destination.TertiaryContactUserIid, option => option.MapFrom(source => source.TertiaryContactUserNumber))
            .ForMember(dest => dest.Udfs, opt => opt.MapFrom(src => src.Udf));

        // Map UpdateOrganizationDTO to UpdateOrganization domain entity
        this.CreateMap<UpdateOrganizationDTO, UpdateOrganization>()
            .ForMember(dest => dest.Address1, opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.Address2, opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip, opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(destination => destination.ContactUserNumber, option => option.MapFrom(source => source.ContactUserIid))
            .ForMember(destination => destination.SecondaryContactUserNumber, option => option.MapFrom(source => source.SecondaryContactUserIid))
            .ForMember(destination => destination.TertiaryContactUserNumber, option => option.MapFrom(source => source.TertiaryContactUserIid))
            .ForMember(dest => dest.Udf, opt => opt.MapFrom(src => src.Udfs))
            .ForMember(dest => dest.Id, opt => opt.Ignore());

        // Map ExistingOrganization domain entity to OrganizationDTO
        this.CreateMap<ExistingOrganization, OrganizationDTO>()
            .ForMember(dest => dest.AddressLineOne, opt => opt.MapFrom(src => src.Address1))
            .ForMember(dest => dest.AddressLineTwo, opt => opt.MapFrom(src => src.Address2))
            .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.PostalCode, opt => opt.MapFrom(src => src.Zip))
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(s => s.Id))
            .ForMember(dest => dest.ModifiedByUserIid, opt => opt.MapFrom(src => src.ModifiedByUserNumber))
            .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
            .ForMember(destination => destination.ContactUserIid, option => option.MapFrom(source => source.ContactUserNumber))
            .ForMember(destination => destination.SecondaryContactUserIid, option => option.MapFrom(source => source.SecondaryContactUserNumber))
            .ForMember(destination => destination.TertiaryContactUserIid, option => option.MapFrom(source => source.TertiaryContactUserNumber))
            .ForMember(destination => destination.Udfs, option => option.MapFrom(source => source.Udf))
            .ForMember(destination => destination.CreatedDate, option => option.MapFrom(src => src.CreatedDate))
            .ForMember(destination => destination.CreatedByUserIid, option => option.MapFrom(src => src.CreatedByUserNumber));

        // Map OrganizationDTO to ExistingOrganization domain entity
        this.CreateMap<OrganizationDTO, ExistingOrganization>()
            .ForMember(dest => dest.Address1, opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.Address2, opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip, opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.Id, opt => opt.MapFrom(s => s.Iid))
            .ForMember(dest => dest.ContactUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedBy, opt => opt.Ignore())
            .ForMember(src => src.ServiceLevel, opt => opt.Ignore())
            .ForMember(dest => dest.ServiceLevelId, opt => opt.Ignore())
            .ForMember(src => src.ContactUserDisplayName, opt => opt.Ignore())
            .ForMember(dest => dest.Udf, opt => opt.Ignore())
            .ForMember(dest => dest.SecondaryContactUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.SecondaryContactUserDisplayName, opt => opt.Ignore())
            .ForMember(dest => dest.TertiaryContactUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.TertiaryContactUserDisplayName, opt => opt.Ignore())
            .ForMember(dest => dest.TitleBarLogo, opt => opt.Ignore())
            .ForMember(dest => dest.LeftMenuLogo, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedBy, opt => opt.Ignore());

        // The FilterBase map below uses this map by passing the whole page-and-sort DTO as the
        // source for its Sort member. SortField and SortDirection therefore become a single Sort,
        // and Sorts is left untouched.
        this.CreateMap<OrganizationPageAndSortDTO, Sort<OrganizationSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

        // Map OrganizationPageAndSortDTO to FilterBase<OrganizationSortOptions>
        this.CreateMap<OrganizationPageAndSortDTO, FilterBase<OrganizationSortOptions>>()
            .ForMember(
                dest => dest.Sorts,
                opt => opt.Ignore())
            .ForMember(
                dest => dest.Sort,
                opt => opt.MapFrom(src => src))
            .ForMember(
                dest => dest.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(
                dest => dest.PageSize,
                opt => opt.MapFrom(src => src.PageSize))
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

        // Map OrganizationPageAndSortDTO to OrganizationFilter
        this.CreateMap<OrganizationPageAndSortDTO, OrganizationFilter>()
            .IncludeBase<OrganizationPageAndSortDTO, FilterBase<OrganizationSortOptions>>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Name, opt => opt.Ignore())
            .ForMember(dest => dest.IsInternal, opt => opt.Ignore())
            .ForMember(dest => dest.SiteTitle, opt => opt.Ignore())
            .ForMember(dest => dest.ContactPerson, opt => opt.Ignore())
            .ForMember(dest => dest.ContactUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.Email, opt => opt.Ignore())
            .ForMember(dest => dest.Address1, opt => opt.Ignore())
            .ForMember(dest => dest.Address2, opt => opt.Ignore())
            .ForMember(dest => dest.City, opt => opt.Ignore())
            .ForMember(dest => dest.State, opt => opt.Ignore())
            .ForMember(dest => dest.Zip, opt => opt.Ignore())
            .ForMember(dest => dest.WebAddress, opt => opt.Ignore())
            .ForMember(dest => dest.EmailDomain, opt => opt.Ignore())
            .ForMember(dest => dest.ReplyToEmailName, opt => opt.Ignore())
            .ForMember(dest => dest.ReplyToEmailAddress, opt => opt.Ignore())
            .ForMember(dest => dest.Note, opt => opt.Ignore())
            .ForMember(dest => dest.Udfs, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.Phone, opt => opt.Ignore())
            .ForMember(dest => dest.SecondaryContactUserNumber, opt => opt.Ignore())
            .ForMember(dest => dest.TertiaryContactUserNumber, opt => opt.Ignore());

        // Unlike the OrganizationPageAndSortDTO to OrganizationFilter map, which ignores every
        // criteria field, this map fills them. It renames the address, contact, id and modified-by
        // fields and takes the remaining members by name. IncludeBase brings in the paging and
        // Sort rules of the FilterBase map, including its ignored Sorts and ReturnAll. AutoMapper
        // accepts this only when OrganizationFilterDTO derives from OrganizationPageAndSortDTO and
        // OrganizationFilter derives from FilterBase<OrganizationSortOptions>.
        this.CreateMap<OrganizationFilterDTO, OrganizationFilter>()
            .IncludeBase<OrganizationPageAndSortDTO, FilterBase<OrganizationSortOptions>>()
            .ForMember(dest => dest.Address1, options => options.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.Address2, options => options.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City, options => options.MapFrom(src => src.City))
            .ForMember(dest => dest.State, options => options.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip, options => options.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.ContactUserNumber, options => options.MapFrom(source => source.ContactUserIid))
            .ForMember(dest => dest.SecondaryContactUserNumber, options => options.MapFrom(source => source.SecondaryContactUserIid))
            .ForMember(dest => dest.TertiaryContactUserNumber, options => options.MapFrom(source => source.TertiaryContactUserIid))
            .ForMember(dest => dest.Id, options => options.MapFrom(source => source.Iid))
            .ForMember(dest => dest.ModifiedByUserNumber, options => options.MapFrom(src => src.ModifiedByUserIid))
            .ForMember(dest => dest.Udfs, options => options.MapFrom(src => src.Udfs));

        // Map OrganizationSortOptionsDTO to OrganizationSortOptions domain
        this.CreateMap<OrganizationSortOptionsDTO, OrganizationSortOptions>()
            .ConvertUsing(value => MapOrganizationSortOptions(value));
        // Maps the generic patch DTO by member names. The organization patch map below includes it
        // as a base, so it inherits these member rules and replaces only Path with the result of
        // AdjustPatchPath.
        this.CreateMap<PatchRequestDTO, PatchRequest>();
        // Map PatchOrganizationDTO to PatchRequest domain entity
        this.CreateMap<PatchOrganizationDTO, PatchRequest>()
            .IncludeBase<PatchRequestDTO, PatchRequest>()
            .ForMember(dest => dest.Path, opt => opt.MapFrom(src => AdjustPatchPath(src.Path)));
    }
}
