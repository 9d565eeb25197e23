/*
 * Registers AutoMapper conversions between organization domain models and the API's DTOs, all
 * configured in the constructor. User-defined field (Udf) definitions and values are split into
 * date, text and list groups, while a Udf filter DTO is flattened into one sequence of typed
 * domain filters. The create DTO maps onto the domain create model and the domain update model
 * maps onto the update DTO, renaming address and zip fields on the way. Nested criteria are
 * converted through the runtime mapper, so maps to DateFilter, StringFilter and IntFilter must
 * exist somewhere in the same configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers;

public class OrganizationDTOMappingProfile : Profile
{
    /// <summary>
    /// Udf definitions are grouped two ways: dates and texts by their Type value, lists by runtime
    /// subtype ListUdfDefinition, so a definition matching neither rule is left out of the DTO.
    /// </summary>
    public OrganizationDTOMappingProfile()
    {
        // Udf mapping
        _ = CreateMap<IEnumerable<UdfDefinition>, OrganizationUdfDefinitionsDTO>()
            .ForMember(dest => dest.Dates,
                opt => opt.MapFrom(src => src.Where(s => s.Type == Obverel.Domain.Models.UserDefinedFields.UdfType.Date)))
            .ForMember(dest => dest.Lists,
                opt => opt.MapFrom(src => src.OfType<ListUdfDefinition>()))
            .ForMember(dest => dest.Texts,
                opt => opt.MapFrom(src => src.Where(s => s.Type == Obverel.Domain.Models.UserDefinedFields.UdfType.Text)));

        // The filter DTO is built by hand because one source yields filters of three generic
        // types; each criteria object is converted through mapper.Mapper so the registered filter
        // maps are reused.
        _ = CreateMap<OrganizationUdfFilterDTO, IEnumerable<IOrganizationUdfFilter>>()
            .ConvertUsing((src, _, mapper) =>
            {
                // Results are appended in a fixed order (dates, then texts, then lists); with 2
                // date fields, 1 text field and 0 list fields the output has 3 filters, two date
                // filters followed by one text filter.
                var result = new List<IOrganizationUdfFilter>();

                // Each group is enumerated directly, so a null DateFields, TextFields or
                // ListFields collection makes Select throw rather than be skipped.
                result.AddRange(src.DateFields
                    .Select(udfFilter => new UdfFilter<List<DateTime>, DateMatchType>()
                    {
                        Id = udfFilter.Iid,
                        Filter = mapper.Mapper.Map<DateFilter>(udfFilter.Criteria),
                    }));

                result.AddRange(src.TextFields
                    .Select(udfFilter => new UdfFilter<List<string>, StringMatchType>()
                    {
                        Id = udfFilter.Iid,
                        Filter =
                            mapper.Mapper.Map<StringFilter>(udfFilter.Criteria),
                    }));

                result.AddRange(src.ListFields
                    .Select(udfFilter => new UdfFilter<List<int>, IntMatchType>()
                    {
                        Id = udfFilter.Iid,
                        Filter = mapper.Mapper.Map<IntFilter>(udfFilter.Criteria),
                    }));

                // The list is returned typed as an IEnumerable; if all three groups are empty the
                // sequence is empty.
                return result.AsEnumerable();
            });

        // Values are routed by runtime subtype with OfType, so a value whose subtype is none of
        // the three is dropped.
        _ = CreateMap<IEnumerable<UserDefinedFieldValue>, ReadonlyOrganizationUdfValuesDTO>()
            .ForMember(dest => dest.Dates,
                opt => opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
            .ForMember(dest => dest.Texts,
                opt => opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
            .ForMember(dest => dest.Lists,
                opt => opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()));

        // Same subtype split as the read-only map, targeting the writable DTO.
        _ = CreateMap<IEnumerable<UserDefinedFieldValue>, WritableOrganizationUdfValuesDTO>()
            .ForMember(dest => dest.Dates,
                opt => opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
            .ForMember(dest => dest.Texts,
                opt => opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
            .ForMember(dest => dest.Lists,
                opt => opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()));

        // DTO mapping
        var createMap = CreateMap<CreateOrganizationDTO, CreateOrganization>();

        // Mapping for street field
        _ = createMap.ForMember(dest => dest.Address1, opt => opt.MapFrom(src => src.AddressLineOne));
        // City and State share names on both sides and are still mapped explicitly; Zip takes its
        // value from PostalCode.
        _ = createMap.ForMember(dest => dest.Address2, opt => opt.MapFrom(src => src.AddressLineTwo));

        // Mapping for city field
        _ = createMap.ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City));

        // Mapping for state field
        _ = createMap.ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State));

        // Mapping for zip field
        _ = createMap.ForMember(dest => dest.Zip, opt => opt.MapFrom(src => src.PostalCode));

        // Mapping for user defined fields
        _ = createMap.ForMember(dest => dest.Udf,
            opt => opt.MapFrom(src => src.Udfs));

        // Runs from domain model to DTO, the reverse direction of the create map, with Zip going
        // to PostalCode and Udf going to Udfs.
        _ = CreateMap<UpdateOrganization, UpdateOrganizationDTO>()
            .ForMember(
                dest => dest.AddressLineOne,
                opt => opt.MapFrom(src => src.Address1))
            .ForMember(
                dest => dest.AddressLineTwo,
                opt => opt.MapFrom(src => src.Address2))
            .ForMember(
                dest => dest.City,
                opt => opt.MapFrom(src => src.City))
            .ForMember(
                dest => dest.State,
                opt => opt.MapFrom(src => src.State))
            .ForMember(
                dest => dest.PostalCode,
                opt => opt.MapFrom(src => src.Zip))
            .ForMember(dest => dest.ContactUserNumber, option => option.MapFrom(source => source.ContactUserNumber))
            .ForMember(dest => dest.SecondaryContactUserNumber, option => option.MapFrom(source => source.SecondaryContactUserNumber))
            .ForMember(dest => dest.TertiaryContactUserNumber, option => option.MapFrom(source => source.TertiaryContactUserNumber))
            .ForMember(
                dest => dest.Udfs,
                opt => opt.MapFrom(src => src.Udf));
    }
}
