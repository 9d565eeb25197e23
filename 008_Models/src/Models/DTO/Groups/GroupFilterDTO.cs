namespace Obverel.ApiV2.Site.Models.DTO.Groups;
using global::System;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Filter")]
public class GroupFilterDTO : GroupPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter {
    /// <summary>
    /// Gets or sets the 'int' property to filter on.
    /// </summary>
    /// <value>The 'int' property to filter on.</value>
    public IntCriteriaDTO Iid { get; set; }

    /// <summary>
    /// Gets or sets the 'int' property to filter on.
    /// </summary>
    /// <value>The 'int' property to filter on.</value>
    public IntCriteriaDTO PrimaryOrganizationIid { get; set; }

    /// <summary>
    /// Gets or sets the 'bool' property to filter on.
    /// </summary>
    /// <value>The 'bool' property to filter on.</value>
    public BooleanCriteriaDTO IsAgentOnly { get; set; }

    /// <summary>
    /// Gets or sets the 'string' property to filter on.
    /// </summary>
    /// <value>The 'string' property to filter on.</value>
    public StringCriteriaDTO Id { get; set; }

    /// <summary>
    /// Gets or sets the 'string' property to filter on.
    /// </summary>
    /// <value>The 'string' property to filter on.</value>
    public StringCriteriaDTO Name { get; set; }

    /// <summary>
    /// Gets or sets the 'bool' property to filter on.
    /// </summary>
    /// <value>The 'bool' property to filter on.</value>
    public BooleanCriteriaDTO IsActive { get; set; }

    /// <summary>
    /// Gets or sets the 'bool' property to filter on.
    /// </summary>
    /// <value>The 'bool' property to filter on.</value>
    public BooleanCriteriaDTO IsRoundRobin { get; set; }

    /// <summary>
    /// Gets or sets the 'int' property to filter on.
    /// </summary>
    /// <value>The 'int' property to filter on.</value>
    public IntCriteriaDTO ModifiedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the 'DateTime' property to filter on.
    /// </summary>
    /// <value>The 'DateTime' property to filter on.</value>
    public DateTimeCriteriaDTO ModifiedDate { get; set; }

    /// <summary>
    /// Gets or sets the 'int' property to filter on.
    /// </summary>
    /// <value>The 'int' property to filter on.</value>
    public IntCriteriaDTO CreatedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the 'DateTime' property to filter on.
    /// </summary>
    /// <value>The 'DateTime' property to filter on.</value>
    public DateTimeCriteriaDTO CreatedDate { get; set; }
}
