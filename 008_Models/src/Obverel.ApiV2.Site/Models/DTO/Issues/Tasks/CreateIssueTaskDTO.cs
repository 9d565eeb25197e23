/*
 * Request body for creating a task on an issue. The Swagger attributes drive the published schema,
 * which lists IssueNumber, Text and TaskType as required.
 */
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;

[SwaggerSchema("__Create_Model", Required = new[] { "IssueNumber", "Text", "TaskType" })]
public class CreateIssueTaskDTO
{
    // Hidden from the generated schema although it is named as required above, so clients are not
    // shown this field.
    [SwaggerIgnore]
    public int? IssueNumber { get; set; }

    [SwaggerSchema(Nullable = false)]
    public int? AssignedToUserIid { get; set; }


    // The MaxLength attribute rejects longer values during model validation: a 51-character Text
    // fails, and a 50-character one passes.
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Text { get; set; }

    // Limited to 1000 characters by the same validation.
    [SwaggerSchema(Nullable = true)]
    [MaxLength(1000)]
    public string Note { get; set; }

    [SwaggerSchema(Nullable = true)]
    public DateOnly? DueDate { get; set; }

    [SwaggerSchema(Nullable = false)]
    public int DisplayOrder { get; set; }

    [SwaggerSchema(Nullable = false)]
    public double DependencyOrder { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? TimeNoteIid { get; set; }


    // Declared nullable in C# but published as non-null, so a body that omits it binds to null
    // instead of a default enum value.
    [SwaggerSchema(Nullable = false)]
    public TaskType? TaskType { get; set; }

    [SwaggerSchema(Nullable = false)]
    public CreateTaskResponse Response { get; set; }

    // The fields from here on come in parallel sets, one set each for Yes, No and NA: a cancel
    // flag, a task group id, a close flag and a sub-status id.
    [SwaggerSchema(Nullable = false)]
    public bool? CancelOnYes { get; set; }

    [SwaggerSchema(Nullable = true)]
    public bool? CancelOnNo { get; set; }

    [SwaggerSchema(Nullable = true)]
    public bool? CancelOnNA { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? TaskGroupOnYesIid { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? TaskGroupOnNoIid { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? TaskGroupOnNAIid { get; set; }

    [SwaggerSchema(Nullable = true)]
    public bool? CloseOnYes { get; set; }

    [SwaggerSchema(Nullable = true)]
    public bool? CloseOnNo { get; set; }

    [SwaggerSchema(Nullable = true)]
    public bool? CloseOnNA { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? SubStatusOnYesIid { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? SubStatusOnNoIid { get; set; }

    [SwaggerSchema(Nullable = true)]
    public int? SubStatusOnNAIid { get; set; }
}
