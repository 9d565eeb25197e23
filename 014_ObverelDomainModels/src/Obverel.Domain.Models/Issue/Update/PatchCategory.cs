namespace Obverel.Domain.Models.Issue.Update
{
    public enum PatchCategory
    {
        BaseIssue,
        Description,
        Asset,
        Sla,
        Note,
        UdfText,
        UdfLargeText,
        UdfDate,
        UdfNumber,
        UdfDecimal,
        UdfYesNo,
        UdfList,
        UdfHyperlink,
        MultiSelectUdf,
        AssociatedIssueUdf
    }
}
