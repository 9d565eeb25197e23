/*
 * Validates the generic AdvancedRootFilter for assets, which is used directly as the root type;
 * the constructor only forwards the AssetFilter validator to the base class, which supplies all
 * rules.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business.Assets.Validators
{
    public class RootAssetFilterValidator : AdvancedRootFilterValidator<
        AdvancedRootFilter<AssetFilter, AssetSortOptions>,
        AssetFilter,
        AssetSortOptions>
    {
        public RootAssetFilterValidator(IValidator<AssetFilter> advancedFilterValidator) : base(advancedFilterValidator)
        {
        }
    }
}
