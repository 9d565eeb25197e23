/*
 * Query shape for searching organizations. It inherits paging and sorting through
 * OrganizationPageAndSortDTO and adds one typed criterion per searchable field. Each criterion is
 * nullable, so a request sets only the fields it filters on: strings use StringCriteriaDTO,
 * identifiers use IntCriteriaDTO and IsInternal uses BooleanCriteriaDTO. It implements
 * IAddressFilter and IModifiedAuditFilter, and unlike the priority and project filters it offers
 * no created-by or created-date criteria.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    [SwaggerSchema("__Filter")]
    public class OrganizationFilterDTO : OrganizationPageAndSortDTO, IAddressFilter,IModifiedAuditFilter
    {
        /// <summary>
        /// Filters on Iid only; there is no criterion for the separate Id value that
        /// OrganizationDTO exposes.
        /// </summary>
        public IntCriteriaDTO?                      Iid                                 { get; set; }

        public StringCriteriaDTO?                   Name                                { get; set; }

        public BooleanCriteriaDTO?                  IsInternal                          { get; set; }
    
        public StringCriteriaDTO?    SiteTitle                                          { get; set; }

        public StringCriteriaDTO?    ContactPerson                                      { get; set; }

        /// <summary>
        /// These three criteria correspond to the nullable contact-user IIDs on OrganizationDTO.
        /// </summary>
        public IntCriteriaDTO?       ContactUserIid                                     { get; set; }

        public IntCriteriaDTO?       SecondaryContactUserIid                            { get; set; }

        public IntCriteriaDTO?       TertiaryContactUserIid                             { get; set; }

        public StringCriteriaDTO?    Email                                              { get; set; }

        public StringCriteriaDTO?    Phone                                              { get; set; }

        public StringCriteriaDTO?    AddressLineOne                                     { get; set; }

        public StringCriteriaDTO?    AddressLineTwo                                     { get; set; }

        public StringCriteriaDTO?    City                                               { get; set; }

        public StringCriteriaDTO?    State                                              { get; set; }

        public StringCriteriaDTO?    PostalCode                                         { get; set; }

        public StringCriteriaDTO?    WebAddress                                         { get; set; }

        public StringCriteriaDTO?    EmailDomain                                        { get; set; }

        public StringCriteriaDTO?    ReplyToEmailName                                   { get; set; }

        public StringCriteriaDTO?    ReplyToEmailAddress                                { get; set; }

        public StringCriteriaDTO?    Note                                               { get; set; }
        
        public IntCriteriaDTO?                      ModifiedByUserIid                   { get; set; }

        public DateTimeCriteriaDTO?                 ModifiedDate                        { get; set; }

        /// <summary>
        /// Unlike the other criteria, Udfs is not nullable. It starts with three empty lists, so
        /// code reading Udfs on a default instance needs no null check.
        /// </summary>
        public OrganizationUdfFilterDTO             Udfs                                { get; set; } = new() { TextFields = new List<UdfTextCriteriaDTO>(), DateFields = new List<UdfDateCriteriaDTO>(), ListFields = new List<UdfListCriteriaDTO>() };
    }
}
