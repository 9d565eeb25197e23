namespace Obverel.ApiV2.Site.Extensions.SwaggerFilters;

/// <summary>Names the localized texts of the Swagger document used by <see cref="DocumentLocalization"/>.</summary>
public class SwaggerOperations { }
