using Obverel.Domain.Business.Patch;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public static class PatchIssueRequestExtensions
{
    /// <summary>
    /// Writes each operation's path the way its patch definition writes it (the path matching is case-insensitive),
    /// so that the later steps can compare the paths as they stand.
    /// </summary>
    public static void SetOriginalPathValues(this PatchIssueRequest request)
    {
        foreach (var operation in request.Operations ?? [])
        {
            if (PatchHelpers.TryGetDefinition(operation, PatchIssueRequest.Definitions, out var definition, out var indexSegment))
            {
                operation.Path = definition!.Index == null ? definition.BasePath : $"{definition.BasePath}/{indexSegment}";
            }
        }
    }
}
