using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Patch;

namespace Obverel.Domain.Business.Patch
{
   /// <summary>
   /// The patch definitions of an issue, as <see cref="PatchIssueRequest.Definitions"/> lists them.
   /// </summary>
   public class IssuePatchDefinition : List<PatchDefinition>
   {
      public IssuePatchDefinition() : base(PatchIssueRequest.Definitions)
      {
      }
   }
}
