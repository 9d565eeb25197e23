/*
 * Describes a project as the API returns it. The Swagger schema lists every property as required,
 * so generated clients expect each one to be present. Identity, related-record ids, dates, effort
 * and budget figures and the four audit fields sit side by side. The schema marks the dates and
 * audit fields read-only. MaxLength caps the string lengths for validation and for the schema.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Projects
{
    /// <summary>
    /// The Required list names properties by string, so renaming a property without editing this
    /// list leaves the schema naming a property that no longer exists.
    /// </summary>
    [SwaggerSchema(Description = "__Readonly_Model", Required = ["Iid", "Id", "Code", "Title", "Description", "ManagerIid", "OrganizationIid", "LocationIid", "IsOpen", "CloseDate", "OpenDate", "TargetDate", "IsExclusiveToProjectMembers", "CategoryIid", "RequiredByDate", "EstimatedHours", "ActualHours", "EstimatedBudget", "ActualBudget", "PercentCompleted", "SubstatusIid", "CreatedByUserIid", "CreatedDate", "ModifiedByUserIid", "ModifiedDate"])]
    public class ProjectDTO: IModifiedAudit, ICreatedAudit
    {
        /// <summary>
        /// Iid is read-only in the schema and is kept apart from Id. Both are non-null ints, so an
        /// unset value serializes as 0.
        /// </summary>
        [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(30)]
        public string Code { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Title { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(256)]
        public string Description { get; set; }

        /// <summary>
        /// ManagerIid, OrganizationIid and LocationIid are plain ints, so an unset relation reads
        /// as 0 rather than null.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public int ManagerIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int OrganizationIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int LocationIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsOpen { get; set; }

        /// <summary>
        /// CloseDate, OpenDate and TargetDate are nullable and read-only, so a project without such
        /// a date sends null for it.
        /// </summary>
        [SwaggerSchema(ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CloseDate { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = true)]
        public DateTimeOffset? OpenDate { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = true)]
        public DateTimeOffset? TargetDate { get; set; }

        [SwaggerSchema("Defaults to `false`.", Nullable = false)]
        public bool IsExclusiveToProjectMembers { get; set; } = true;

        [SwaggerSchema(Nullable = false)]
        public int CategoryIid { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public DateTimeOffset? RequiredByDate { get; set; }

        /// <summary>
        /// Hours, budgets and PercentCompleted are float, which holds about seven significant
        /// digits. For example, a budget of 12345678.9 is stored as 12345679.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public float EstimatedHours { get; set; }

        [SwaggerSchema(Nullable = false)]
        public float ActualHours { get; set; }

        [SwaggerSchema(Nullable = false)]
        public float EstimatedBudget { get; set; }

        [SwaggerSchema(Nullable = false)]
        public float ActualBudget { get; set; }

        [SwaggerSchema(Nullable = false)]
        public float PercentCompleted { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int SubstatusIid { get; set; }

        /// <summary>
        /// The audit fields start as null, and the schema marks them read-only, so clients should
        /// not send them.
        /// </summary>
        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; } = null;

        [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CreatedDate { get; set; } = null;

        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; } = null;

        [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; } = null;
    }
}
