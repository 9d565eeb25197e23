/*
 * Validates a root asset-type filter; the constructor only passes the injected AssetTypeFilter
 * validator to AdvancedRootFilterValidator, so every rule comes from that base type.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset.Types;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business.Assets.Type.Validators
{
    public class RootAssetTypeFilterValidator : AdvancedRootFilterValidator<
        RootAssetTypeFilter,
        AssetTypeFilter,
        AssetTypeSortOptions>
    {
        public RootAssetTypeFilterValidator(IValidator<AssetTypeFilter> advancedFilterValidator) : base(advancedFilterValidator)
        {
        }
    }
}
