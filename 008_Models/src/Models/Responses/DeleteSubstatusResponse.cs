namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of the response of a delete: the IID of the deleted entity.</summary>
public class DeleteSubstatusResponse : ApiResponse<int> { }
