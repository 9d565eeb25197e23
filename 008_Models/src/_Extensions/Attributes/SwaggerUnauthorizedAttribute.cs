/*
 * Shorthand Swagger response attribute documenting a 403 reply with an ApiResponse body, separate
 * from the 401 unauthenticated case.
 */
using Obverel.ApiV2.Site.Models;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Extensions.Attributes;

public class SwaggerUnauthorizedAttribute() : SwaggerResponseAttribute(403, "Unauthorized.", typeof(ApiResponse));
