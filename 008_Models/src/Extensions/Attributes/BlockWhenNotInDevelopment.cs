/*
 * Provides an attribute that hides an action unless the in-development feature flag is set.
 * TypeFilterAttribute builds BlockWhenNotInDevelopmentAction through dependency injection so it
 * can read the flags.
 */
using Obverel.Domain.Business;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Obverel.ApiV2.Site.Extensions.Attributes;

public class BlockWhenNotInDevelopment() : TypeFilterAttribute(typeof(BlockWhenNotInDevelopmentAction));

public class BlockWhenNotInDevelopmentAction : IAuthorizationFilter
{
    private readonly IFeatureFlags _featureFlags;

    public BlockWhenNotInDevelopmentAction(IFeatureFlags featureFlags)
    {
        _featureFlags = featureFlags;
    }

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        if (!_featureFlags.IsFlagSet(Flags.FEATURE_INDEV))
        {
            // Setting Result ends the pipeline before the action runs, and answers 404 instead of
            // the action's response.
            context.Result = new NotFoundResult();
        }
    
    }
}
