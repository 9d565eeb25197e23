/*
 * Shorthand Swagger response attribute documenting a 404 reply with an ApiResponse body.
 */
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Models;

namespace Obverel.ApiV2.Site.Extensions.Attributes;

public class SwaggerNotFoundAttribute() : SwaggerResponseAttribute(404, "Entity could not be found.", typeof(ApiResponse));
