using FluentValidation;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Patch;

namespace Obverel.Domain.Business.Patch.Validators
{
   /// <summary>
   /// Reads the paths of a patch request being validated against the patch definitions of its type.
   /// </summary>
   public class PatchDefinitionHelper<TRequest, TDefinition>
      where TRequest : class, IPatch
      where TDefinition : IEnumerable<PatchDefinition>, new()
   {
      private readonly IReadOnlyList<PatchDefinition> _definitions = new TDefinition().ToList();

      public PatchDefinitionHelper(ValidationContext<TRequest> context)
      {
         Request = context.InstanceToValidate;
      }

      public TRequest Request { get; }

      /// <summary>
      /// True when there are paths and every one of them names a patch definition.
      /// </summary>
      public bool ShouldValidatePath(IList<string>? paths)
      {
         return paths is { Count: > 0 }
                && paths.All(path => PatchHelpers.TryGetDefinition(new PatchRequest { Path = path }, _definitions, out _, out _));
      }
   }
}
