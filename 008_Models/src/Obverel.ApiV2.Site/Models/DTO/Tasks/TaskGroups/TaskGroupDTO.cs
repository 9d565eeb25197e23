/*
 * Read-only view of a task group. It holds identifiers, display and dependency ordering, an active
 * flag, and audit data whose creator and modifier are strings rather than user ids.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups
{
    public class TaskGroupDTO
    {
        [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
        public int Iid { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public int Id { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string Name { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public double DisplayOrder { get; set; }

        /// <summary>
        /// DependencyOrder is a separate double from DisplayOrder. Both are non-nullable, so an
        /// unset value reads as 0.
        /// </summary>
        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public double DependencyOrder { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public bool IsActive { get; set; }

        /// <summary>
        /// CreatedBy and ModifiedBy are strings, unlike the integer user ids on the other read
        /// models.
        /// </summary>
        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string CreatedBy { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public DateTimeOffset? CreatedDate { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string ModifiedBy { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public DateTimeOffset? ModifiedDate { get; set; }
    }
}
