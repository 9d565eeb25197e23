/*
 * Validates the root asset location filter by giving the injected location filter validator to the
 * base class; this constructor adds no rules itself.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset.Locations;


namespace Obverel.Domain.Business.Assets.Location.Validators
{
    public class RootAssetLocationFilterValidator : AdvancedRootFilterValidator<RootAssetLocationFilter, AssetLocationFilter, AssetLocationSortOptions>
    {
        public RootAssetLocationFilterValidator(IValidator<AssetLocationFilter>? advancedFilterValidator) : base(advancedFilterValidator)
        {
        }
    }
}
