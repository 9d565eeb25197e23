/*
 * Validates patch requests by rejecting any request in which two operations target the same path,
 * ignoring case. Subclasses add their own rules. They use ValidateProperty to run a check on the
 * first add or replace operation for a path, and HasAnyAddReplaceWithPath to test whether such an
 * operation exists. Remove and other operations never reach those checks.
 */
using FluentValidation;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Base.Validators
{
    public abstract class PatchValidatorBase<TEntity> : AbstractValidator<TEntity>
        where TEntity : IPatch
    {
        protected PatchValidatorBase()
        {
            RuleFor(p => p.Operations)
                .Must((request, operations, context) =>
                {
                    // The duplicate check writes its failure straight into the context, so the
                    // Must always returns true and the failure message is the only one reported.
                    ValidateNoDuplicates(operations, context);
                    return true;
                });
        }

        /// <summary>
        /// Returns true if there is a valid replace or add operation on the given path.
        /// </summary>
        protected bool HasAnyAddReplaceWithPath(IEnumerable<PatchRequest> operations, string path)
        {
            return operations.Any(r => r.Path.Equals(path, StringComparison.OrdinalIgnoreCase) &&
                (r.Op == PatchOperation.Replace || r.Op == PatchOperation.Add));
        }

        private static void ValidateNoDuplicates(IEnumerable<PatchRequest> operations, ValidationContext<TEntity> context)
        {
            // Paths are grouped by their lower-cased form, so "/Name" and "/name" count as
            // duplicates and are reported once as "/name".
            var duplicates = operations
                .GroupBy(r => r.Path.ToLower())
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicates.Any())
            {
                context.AddFailure($"Duplicate paths found: {string.Join(", ", duplicates)}");
            }
        }

        protected void ValidateProperty(IEnumerable<PatchRequest> operations, string path, Action<PatchRequest> action)
        {
            // Only the first add or replace operation on the path is passed to the action, and the
            // action does not run if there is none.
            var operation = operations.FirstOrDefault(r => r.Path.Equals(path, StringComparison.OrdinalIgnoreCase) &&
                (r.Op == PatchOperation.Replace || r.Op == PatchOperation.Add));

            if (operation is not null)
            {
                action(operation);
            }
        }

        protected async Task ValidateProperty(IEnumerable<PatchRequest> operations, string path, Func<PatchRequest, Task> action)
        {
            var operation = operations.FirstOrDefault(r => r.Path.Equals(path, StringComparison.OrdinalIgnoreCase) &&
                (r.Op == PatchOperation.Replace || r.Op == PatchOperation.Add));
            if (operation is not null)
            {
                await action(operation);
            }
        }
    }
}
