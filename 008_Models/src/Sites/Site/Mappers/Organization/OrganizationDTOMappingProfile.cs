/*
 * AutoMapper configuration that converts organization request DTOs into domain update and sort
 * objects, and converts organization entities to and from the API-facing DTO. Fields whose names
 * differ, such as PostalCode and Zip, are paired explicitly, and same-named fields are matched by
 * AutoMapper's name convention. The reverse map from OrganizationDTO to ExistingOrganization
 * leaves the creator, modifier and Udf members untouched, so whatever sets them must do so after
 * mapping.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Filters;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// AutoMapper runs the constructor once when the profile is registered, and the maps it declares
/// are then shared by every IMapper call.
/// </summary>
public class OrganizationDTOMappingProfile : Profile
{
    public OrganizationDTOMappingProfile()
    {

        // The contact "Iid" values from the request are stored in the domain's "Number" fields,
        // and Udfs become OrganizationUdfValues. Number is ignored, so mapping into a new
        // UpdateOrganization leaves it at its default, and mapping onto an existing instance keeps
        // that instance's value.
        CreateMap<UpdateOrganizationDTO, UpdateOrganization>()
            .ForMember(x => x.AddressLine1, opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(x => x.AddressLine2, opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(x => x.City, opt => opt.MapFrom(src => src.City))
            .ForMember(x => x.State, opt => opt.MapFrom(src => src.State))
            .ForMember(x => x.ZipCode, opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(x => x.PrimaryContactNumber, option => option.MapFrom(source => source.ContactUserIid))
            .ForMember(x => x.SecondaryContactNumber, option => option.MapFrom(source => source.SecondaryContactUserIid))
            .ForMember(x => x.TertiaryContactNumber, option => option.MapFrom(source => source.TertiaryContactUserIid))
            .ForMember(x => x.OrganizationUdfValues, opt => opt.MapFrom(src => src.Udfs))
            .ForMember(x => x.Number, opt => opt.Ignore())
            ;

        // No members are configured here, so only properties whose names match on both types are
        // copied.
        CreateMap<OrganizationSortOptionsDTO, OrganizationSortOptions>();

        // This fills the generic Sort with the organization sort-option type. For example, a DTO
        // with SortField and SortDirection set yields a Sort whose Field and Direction hold those
        // values. Any other Sort members are left to name matching.
        CreateMap<OrganizationPageAndSortDTO, Domain.Models.Filters.Sort<Domain.Models.Organization.OrganizationSortOptions>>()
            .ForMember(x => x.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(x => x.Direction, opt => opt.MapFrom(src => src.SortDirection));

        // Id becomes Iid, and the single Udf member becomes Udfs. The audit dates and user numbers
        // are listed explicitly even though their names match on both sides.
        CreateMap<ExistingOrganization, OrganizationDTO>()
            .ForMember(s => s.Iid, option => option.MapFrom(src => src.Id))
            .ForMember(s => s.CreatedDate, option => option.MapFrom(src => src.CreatedDate))
            .ForMember(s => s.CreatedByUserNumber, option => option.MapFrom(src => src.CreatedByUserNumber))
            .ForMember(s => s.ModifiedDate, option => option.MapFrom(src => src.ModifiedDate))
            .ForMember(s => s.ModifiedByUserNumber, opt => opt.MapFrom(src => src.ModifiedByUserNumber))
            .ForMember(s => s.AddressLineOne, opt => opt.MapFrom(src => src.Address1))
            .ForMember(s => s.AddressLineTwo, opt => opt.MapFrom(src => src.Address2))
            .ForMember(s => s.City, opt => opt.MapFrom(src => src.City))
            .ForMember(s => s.State, opt => opt.MapFrom(src => src.State))
            .ForMember(s => s.PostalCode, opt => opt.MapFrom(src => src.Zip))
            .ForMember(s => s.ContactUserIid, option => option.MapFrom(source => source.ContactUserNumber))
            .ForMember(s => s.SecondaryContactUserIid, option => option.MapFrom(source => source.SecondaryContactUserNumber))
            .ForMember(s => s.TertiaryContactUserIid, option => option.MapFrom(source => source.TertiaryContactUserNumber))
            .ForMember(s => s.Udfs, option => option.MapFrom(src => src.Udf))
            ;

        //This is OrganizationDTO being turned into a full entity so that it can have Udfs added and be
        //sent to the repository layer for a create operation.
        CreateMap<OrganizationDTO, ExistingOrganization>()
            .ForMember(x => x.Address1, opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(x => x.Address2, opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(x => x.City, opt => opt.MapFrom(src => src.City))
            .ForMember(x => x.State, opt => opt.MapFrom(src => src.State))
            .ForMember(x => x.Zip, opt => opt.MapFrom(src => src.PostalCode))

            .ForMember(x => x.Id, opt => opt.MapFrom(s => s.Iid))


            .ForMember(x => x.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(x => x.Email, opt => opt.MapFrom(src => src.Email))
            .ForMember(x => x.Description, opt => opt.MapFrom(src => src.Description))
            .ForMember(x => x.ContactUserNumber, opt => opt.MapFrom(src => src.ContactUserIid))
            .ForMember(x => x.SecondaryContactUserNumber, opt => opt.MapFrom(src => src.SecondaryContactUserIid))
            .ForMember(x => x.TertiaryContactUserNumber, opt => opt.MapFrom(src => src.TertiaryContactUserIid))

            //Ignored.
            .ForMember(x => x.CreatedByUserNumber, opt => opt.Ignore())
            .ForMember(x => x.ModifiedByUserNumber, opt => opt.Ignore())
            .ForMember(x => x.Udf, opt => opt.Ignore())
            ;
    }
}
