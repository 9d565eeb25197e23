/*
 * Shorthand Swagger response attribute documenting a 401 token failure, with no body type.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Extensions.Attributes;

public class SwaggerUnauthenticatedAttribute() : SwaggerResponseAttribute(401, "Missing or invalid authentication token.");
