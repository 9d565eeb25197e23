/*
 * Read shape returned for an organization: the base fields plus identifiers, the three
 * contact-user IIDs, created and modified audit data and read-only user-defined-field values.
 * Implementing IModifiedAudit and ICreatedAudit lets it be handled through those audit interfaces.
 * ReadOnly is flagged only in the OpenAPI schema, and the setters stay public so server code can
 * fill them.
 */
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    /// <summary>
    /// The schema lists every property as required, including the nullable ones, so each key is
    /// documented as present even when its value is null.
    /// </summary>
    [SwaggerSchema("__Readonly_Model", Required = [nameof(Id), nameof(Iid), nameof(Name), nameof(IsInternal), 
        nameof(SiteTitle), nameof(ContactPerson), nameof(Email), nameof(Phone), nameof(AddressLineOne), 
        nameof(AddressLineTwo),nameof(City),nameof(State),nameof(PostalCode),
        nameof(WebAddress),nameof(EmailDomain),nameof(ReplyToEmailAddress),nameof(ReplyToEmailName),
        nameof(Note),nameof(Udfs),nameof(ModifiedDate), nameof(ModifiedByUserIid), nameof(ContactUserIid), 
        nameof(SecondaryContactUserIid), nameof(TertiaryContactUserIid), nameof(CreatedDate), nameof(CreatedByUserIid)])]
    public class OrganizationDTO : BaseOrganizationDTO, IModifiedAudit, ICreatedAudit
    {

        /// <summary>
        /// Iid and Id are separate integers, and each defaults to 0 when not assigned.
        /// </summary>
        [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
        public int                                  Iid                                     { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public int                                  Id                                      { get; set; }

        /// <summary>
        /// Nullable, so a contact slot can be empty. UpdateOrganizationDTO declares the same three
        /// properties without ReadOnly.
        /// </summary>
        [SwaggerSchema("IID of the user designated as this organization's contact user.", ReadOnly = true, Nullable = true)]
        public int?                                 ContactUserIid                          { get; set; }

        [SwaggerSchema("IID of the user designated as this organization's secondary contact user.", ReadOnly = true, Nullable = true)]
        public int?                                 SecondaryContactUserIid                 { get; set; }

        [SwaggerSchema("IID of the user designated as this organization's tertiary contact user.", ReadOnly = true, Nullable = true)]
        public int?                                 TertiaryContactUserIid                  { get; set; }



        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int?                                 ModifiedByUserIid                       { get; set; }

        [SwaggerSchema("__modifiedDate",ReadOnly = true, Nullable = true)]
        public DateTimeOffset?                      ModifiedDate                            { get; set; }

        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int?                                 CreatedByUserIid                        { get; set; }

        [SwaggerSchema("__createdDate",ReadOnly = true, Nullable = false)]
        public DateTimeOffset?                      CreatedDate                             { get; set; }

        /// <summary>
        /// Defaults to empty collections, so a freshly built instance never exposes a null Udfs.
        /// Text fields start as a List, while list and date fields start as zero-length arrays.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public ReadonlyOrganizationUdfValuesDTO     Udfs                                    { get; set; } = new() { ListFields = Array.Empty<ListUdfValueDTO>(), DateFields = Array.Empty<DateUdfValueDTO>(), TextFields = new List<TextUdfValueDTO>() };
    }
}
