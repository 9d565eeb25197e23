/*
 * Carries the two organization IIDs needed to delete one organization and name the organization
 * that takes its place as users' primary organization.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;


namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    [SwaggerSchema(Required = [nameof(TargetOrganizationIId), nameof(UserReplacementPrimaryOrganizationIId)] )]
    public class DeleteOrganizationDTO
    {
        /// <summary>
        /// Both are plain ints, so an omitted value arrives as 0; the schema's Required list
        /// documents them but does not enforce them.
        /// </summary>
        [SwaggerSchema("IID of organization to delete.")]
        public int TargetOrganizationIId { get; set; }
        [SwaggerSchema("IID of the organization to replace the deleted organization with as primary organization.")]
        public int UserReplacementPrimaryOrganizationIId { get; set; }

    }
}
