using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueHub
{
    /// <summary>
    /// A view (tab) of the issue hub.
    /// </summary>
    [SwaggerSchema(Description = "__Readonly_Model")]
    public class IssueHubViewDTO
    {
        [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
        public Guid Iid { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public Guid Id { get; set; }

        public string Name { get; set; }

        public double DisplayOrder { get; set; }

        public bool IsSystem { get; set; }

        public bool IsActive { get; set; }

        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; }

        [SwaggerSchema("__modifiedDate", ReadOnly = true)]
        public DateTime ModifiedDate { get; set; }

        /// <summary>Gets or sets the groups and organizations the view is shared with.</summary>
        public RestrictionsDTO Restrictions { get; set; }
    }
}
