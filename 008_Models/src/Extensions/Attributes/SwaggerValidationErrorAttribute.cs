/*
 * Shorthand Swagger response attribute documenting a 400 validation failure with an ApiResponse
 * body.
 */
using Obverel.ApiV2.Site.Models;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Extensions.Attributes;

public class SwaggerValidationErrorAttribute() : SwaggerResponseAttribute(400, "One or more properties are invalid.", typeof(ApiResponse));
