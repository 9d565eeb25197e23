/*
 * Checks a referenced-asset collection filter with the shared referenced-ID collection rules and,
 * when a name filter is given, the string filter rules.
 */
#nullable disable
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;

namespace Obverel.Domain.Business.Assets.Search.Validators
{
	public class ReferencedAssetCollectionFilterValidator : AbstractValidator<ReferencedAssetCollectionFilter>
	{
		public ReferencedAssetCollectionFilterValidator(
			IValidator<ReferencedEntityIntIdCollectionFilter> referencedEntityIntIdCollectionFilterValidator,
			IValidator<StringFilter> stringFilterValidator)
		{
			// The injected validator is cast here, so the registered instance must also implement
			// the asset-filter validator interface, or construction throws InvalidCastException.
			Include((IValidator<ReferencedAssetCollectionFilter>)referencedEntityIntIdCollectionFilterValidator);

			// A null Name is allowed and skips the string checks.
			When(t => t.Name != null,
				() =>
				{
					RuleFor(t => t.Name)
					.SetValidator(stringFilterValidator);
				});
		}
	}
}
