/*
 * Holds the organization fields shared by the create, update and read shapes, which all derive
 * from it. Each string carries DataAnnotations limits that ASP.NET Core model validation can
 * check, plus a SwaggerSchema mark that only shapes the generated OpenAPI document. Name is the
 * sole member marked required, so any object initializer must set it. Every other string starts as
 * null behind the null! suppression until it is assigned.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;


namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    /// <summary>
    /// Implements IOrganizationAddress, so any derived organization DTO can be passed wherever that
    /// interface is expected.
    /// </summary>
    public class BaseOrganizationDTO : IOrganizationAddress
    {
        /// <summary>
        /// Capped at 100 characters. The required modifier is a compile-time rule for object
        /// initializers and is separate from the schema's Required lists on the derived classes.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(100)]
        public required string      Name                              { get; set; }

        [SwaggerSchema(Nullable = false)]

        public bool                 IsInternal                        { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(500)]
        public string              SiteTitle                          { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]

        public string              ContactPerson                      { get; set; } = null!;

        /// <summary>
        /// EmailAddress treats a null value as valid, as do Phone and Url below, so a null passes
        /// validation and only a string that is present gets its format checked.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(100)]
        [EmailAddress]

        public string              Email                              { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        [Phone]

        public string              Phone                              { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]

        public string              AddressLineOne                     { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]

        public string              AddressLineTwo                     { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]

        public string              City                               { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(20)]

        public string              State                              { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(20)]

        public string              PostalCode                         { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(1000)]
        [Url]

        public string              WebAddress                         { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]

        public string              EmailDomain                        { get; set; } = null!;

        /// <summary>
        /// The pairing with ReplyToEmailAddress is stated only in the schema text; no attribute in
        /// this class checks it.
        /// </summary>
        [SwaggerSchema("Required if \"ReplyToEmailAddress\" is set.", Nullable = false)]
        [MaxLength(50)]

        public string              ReplyToEmailName                   { get; set; } = null!;

        [SwaggerSchema("Required if \"ReplyToEmailName\" is set", Nullable = false)]
        [MaxLength(50)]
        [EmailAddress]

        public string              ReplyToEmailAddress                { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        [MaxLength(1000)]
        public string              Note                               { get; set; } = null!;
    }
}
