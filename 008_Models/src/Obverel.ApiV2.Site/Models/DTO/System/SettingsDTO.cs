/*
 * System-wide feature switches and the default list page size, exchanged as one object. Each
 * switch is a plain bool, so a flag missing from a body reads as false.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.System
{
    /// <summary>
    /// The Required list only shapes the generated schema. IsSelfServicePasswordResetEnabled is not
    /// in that list, so the schema shows it as optional.
    /// </summary>
    [SwaggerSchema(Required = ["IsIdentityManagementEnabled", "IsCalendarEnabled", "IsKnowledgeBaseEnabled", 
        "IsProjectsEnabled", "IsDepartmentsEnabled", "IsLocationsEnabled", "IsOutgoingEmailEnabled", "IsRegionsEnabled", 
        "ListSize"])]
    public class SettingsDTO
    {
        [SwaggerSchema(Nullable = false)]
        public bool IsIdentityManagementEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsCalendarEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsKnowledgeBaseEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsProjectsEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsDepartmentsEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsLocationsEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsOutgoingEmailEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsRegionsEnabled { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsSelfServicePasswordResetEnabled { get; set; }

        /// <summary>
        /// Range is inclusive, so 25 and 100 pass validation while 24 or 101 fail. An omitted
        /// ListSize binds as 0 and therefore fails as well.
        /// </summary>
        [SwaggerSchema(Nullable = false, Description = "Used as the default page size on list methods when no page size is specified.")]
        [Range(25, 100)]
        public int ListSize { get; set; }
    }
}
